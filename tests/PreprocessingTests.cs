/*
 * Checks the two term splitters of Preprocessing on plain text, null input and identifiers.
 */
using Rallavik.Text;
using Xunit;

namespace Rallavik.Preprocessor.Tests
{
    public class PreprocessingTests
    {
        [Fact]
        public void SplitsTextAndIdentifiers()
        {
            Assert.Equal(new[] { "error", "parsing", "arguments", "v2" },
                Preprocessing.PreprocessPlainText("Error parsing_arguments. V2"));
            Assert.Empty(Preprocessing.PreprocessPlainText(null));
            // Underscores and case changes split identifiers, so XMLReader gives xml and reader
            // and Utf8Reader gives utf, 8 and reader.
            Assert.Equal(new[] { "total", "count", "xml", "reader", "max", "value", "utf", "8", "reader" },
                Preprocessing.PreprocessIdentifiers(new[] { "totalCount", "XMLReader", "MAX_VALUE", "Utf8Reader" }));
        }
    }
}
