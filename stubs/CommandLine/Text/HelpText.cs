// Stand-in for the 1.9 API of the NuGet package CommandLineParser, which is not served here:
// only the members that the Preprocessor calls.
using System;
using System.Collections.Generic;

namespace CommandLine.Text
{
    /// <summary>
    /// The usage text: a heading, then the lines added to it.
    /// </summary>
    public class HelpText
    {
        private readonly List<string> lines = new List<string>();

        public string Heading { get; set; }

        /// <summary>
        /// Lists every option of the object in the order declared. onError is called only when
        /// the last parse of that object failed.
        /// </summary>
        public static HelpText AutoBuild(object options, Action<HelpText> onError)
        {
            var help = new HelpText();
            List<string> errors;
            if (Parser.LastErrors.TryGetValue(options, out errors) && errors.Count > 0)
            {
                onError(help);
            }
            foreach (var option in OptionAttribute.Of(options))
            {
                help.lines.Add(string.Format("  {0,-28}{1}{2}", option.Value.Names,
                    option.Value.Required ? "Required. " : string.Empty, option.Value.HelpText));
            }
            return help;
        }

        /// <summary>
        /// Adds a line for each error of the last parse of the options object.
        /// </summary>
        public static void DefaultParsingErrorsHandler(object options, HelpText current)
        {
            List<string> errors;
            if (Parser.LastErrors.TryGetValue(options, out errors) && errors.Count > 0)
            {
                current.lines.Add("ERROR(S):");
                foreach (string error in errors)
                {
                    current.lines.Add("  " + error);
                }
                current.lines.Add(string.Empty);
            }
        }

        public override string ToString()
        {
            return Heading + Environment.NewLine + string.Join(Environment.NewLine, lines);
        }
    }
}
