/*
 * Feeds markup strings to HtmlTokenizer and flattens each token to a string, so that a whole token
 * sequence compares in one assert. The tests cover open, close and empty tags, null input, and
 * quoted attribute values that hold a greater-than sign or the other quote character.
 */
using System.Linq;
using Solrelio.UI.Components.Controls.Text;
using Xunit;

namespace Solrelio.Tests
{
    /// <summary>
    /// HtmlTextBlock's tokenizer on the markup that SubscriptionViewModel sends to the accessory
    /// panels; the TextBlock that turns the tokens into runs is WPF.
    /// </summary>
    public class HtmlTokenizerTests
    {
        /// <summary>
        /// Text tokens become quoted text and element tokens become type:name. For example,
        /// "&lt;b&gt;3&lt;/b&gt;" gives ElementOpen:b, '3', ElementClose:b.
        /// </summary>
        private static string[] Tokens(string html) =>
            new HtmlTokenizer(html).GetNextToken()
                .Select(t => t.Type == HtmlToken.TokenType.Text ? "'" + t.Value + "'" : t.Type + ":" + t.ElementName)
                .ToArray();

        [Fact]
        public void PanelMarkupGivesTextBetweenOpenAndCloseTags()
        {
            Assert.Equal(new[]
            {
                "'Month '", "ElementOpen:b", "'3'", "ElementClose:b", "' of '", "ElementOpen:b", "'12'", "ElementClose:b",
                "ElementEmpty:br", "ElementOpen:i", "'to'", "ElementClose:i", "' '", "ElementOpen:u", "'Expiration'", "ElementClose:u"
            }, Tokens("Month <b>3</b> of <b>12</b><br /><i>to</i> <u>Expiration</u>"));
            // Null markup yields no tokens rather than throwing.
            Assert.Empty(Tokens(null));
        }

        [Fact]
        public void LinkKeepsItsHrefWithAGreaterThanAndTheOtherQuoteInside()
        {
            const string html = "<a href=\"https://typeshop.example/help?a>b\" title='Say \"hi\"'>Help</a>";
            var link = new HtmlTokenizer(html).GetNextToken().First();

            Assert.Equal(new[] { "ElementOpen:a", "'Help'", "ElementClose:a" }, Tokens(html));
            // The '>' inside the double-quoted href does not end the tag, and the double quotes
            // inside the single-quoted title are kept.
            Assert.Equal("https://typeshop.example/help?a>b", link.Attributes["href"]);
            Assert.Equal("Say \"hi\"", link.Attributes["title"]);
        }
    }
}
