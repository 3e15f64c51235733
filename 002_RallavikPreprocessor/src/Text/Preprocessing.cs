using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Rallavik.Text
{
    /// <summary>
    /// Turns text and identifiers into lowercase terms. No stop words are removed and no stemming
    /// is done.
    /// </summary>
    static class Preprocessing
    {
        private static readonly Regex word = new Regex(@"[\p{L}\p{Nd}]+");

        // An acronym ends where a capitalized word starts ("XMLReader" gives XML and Reader);
        // underscores and other signs separate parts, and a run of digits is a part of its own.
        private static readonly Regex identifierPart = new Regex(@"\p{Lu}+(?=\p{Lu}\p{Ll})|\p{Lu}?\p{Ll}+|\p{Lu}+|\p{Nd}+");

        /// <summary>
        /// The runs of letters and digits of the text, lowercased; null gives no terms.
        /// </summary>
        public static IEnumerable<string> PreprocessPlainText(string text)
        {
            return Split(word, text ?? string.Empty);
        }

        /// <summary>
        /// Each name split at underscores and changes of case, lowercased: MAX_VALUE gives max
        /// and value, Utf8Reader gives utf, 8 and reader.
        /// </summary>
        public static IEnumerable<string> PreprocessIdentifiers(IEnumerable<string> identifiers)
        {
            return identifiers.SelectMany(identifier => Split(identifierPart, identifier));
        }

        private static IEnumerable<string> Split(Regex pattern, string text)
        {
            return pattern.Matches(text).Cast<Match>().Select(m => m.Value.ToLowerInvariant());
        }
    }
}
