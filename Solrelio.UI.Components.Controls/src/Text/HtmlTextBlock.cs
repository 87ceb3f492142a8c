/*
 * Renders a small subset of HTML as TextBlock inlines. Setting HtmlText clears the inlines, strips
 * line-break characters and feeds the string to HtmlTokenizer, which yields text and element
 * tokens lazily from one shared position. The property callback keeps bold, italic and underline
 * flags plus at most one open hyperlink, and styles each text run from the flags in force when it
 * arrives. b, strong, i, em, u, br and a are recognised; other elements are skipped, and any
 * exception replaces the content with its message in red. All hyperlinks share one command that
 * opens only absolute http, https and mailto addresses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Belvodex.Commons.Collections;
using Belvodex.MVVM.Core;

namespace Solrelio.UI.Components.Controls.Text
{
    /// <summary>
    ///     A TextBlock supporting HTML text markup
    /// </summary>
    public class HtmlTextBlock : TextBlock
    {
        /// <summary>
        /// A null or unset value, which is the default, produces no tokens and leaves the block
        /// empty.
        /// </summary>
        public static readonly DependencyProperty HtmlTextProperty =
            DependencyProperty.Register("HtmlText",
                typeof(string),
                typeof(HtmlTextBlock),
                new FrameworkPropertyMetadata(HtmlTextProperty_PropertyChanged));

        /// <summary>
        /// One command serves all links; each hyperlink passes its href as the parameter, or null
        /// when the anchor has none.
        /// </summary>
        private static readonly ICommand HyperlinkNavigateToUrlCommand =
            new DelegatingCommand<string>(HyperlinkNavigateToUrlCommand_ExecuteAction);

        public string HtmlText
        {
            get => (string) GetValue(HtmlTextProperty);
            set => SetValue(HtmlTextProperty, value);
        }

        /// <summary>
        /// Formatting flags are plain booleans, not nesting counts: in
        /// "&lt;b&gt;&lt;b&gt;x&lt;/b&gt;y&lt;/b&gt;" the first closing tag already makes y
        /// regular.
        /// </summary>
        private static void HtmlTextProperty_PropertyChanged(DependencyObject depObj,
            DependencyPropertyChangedEventArgs eventArgs)
        {
            if (depObj is HtmlTextBlock tb)
            {
                tb.Inlines.Clear();

                var isBold = false;
                var isItalic = false;
                var isUnderline = false;
                Hyperlink hyperlink = null;

                try
                {
                    var tokenizer = new HtmlTokenizer(StripNewlineCharacters(eventArgs.NewValue as string));

                    foreach (var token in tokenizer.GetNextToken())
                    {
                        // A null token comes from an element the tokenizer failed to scan, and it
                        // is skipped.
                        if (token == null)
                        {
                            continue;
                        }

                        switch (token.Type)
                        {
                            case HtmlToken.TokenType.Text:
                                // Each run takes the flags in force at the moment its text
                                // arrives.
                                var run = new Run(token.Value);

                                if (isBold)
                                {
                                    run.FontWeight = FontWeights.Bold;
                                }

                                if (isItalic)
                                {
                                    run.FontStyle = FontStyles.Italic;
                                }

                                if (isUnderline)
                                {
                                    run.TextDecorations.Add(System.Windows.TextDecorations.Underline);
                                }

                                if (hyperlink != null)
                                {
                                    hyperlink.Inlines.Add(run);
                                }
                                else
                                {
                                    tb.Inlines.Add(run);
                                }

                                break;

                            case HtmlToken.TokenType.ElementOpen:
                            case HtmlToken.TokenType.ElementClose:
                            case HtmlToken.TokenType.ElementEmpty: // An HTML element.
                                // An element with no name gives null here and falls to default,
                                // like any unknown element; that continue moves on to the next
                                // token.
                                switch (token.ElementName?.ToLowerInvariant())
                                {
                                    default:
                                        continue;

                                    case "b":
                                    case "strong":
                                        // An opening tag turns the flag on, and a closing or
                                        // self-closing tag turns it off, so "<b/>" ends bold.
                                        isBold = ElementTokenTypeToBoolean(token.Type);
                                        break;

                                    case "br":
                                        // Real newlines were stripped before tokenizing, so br is
                                        // the only way to get a line break. Inside an open anchor
                                        // it goes into the hyperlink, like text.
                                        (hyperlink?.Inlines ?? tb.Inlines).Add("\n");
                                        break;

                                    case "em":
                                    case "i":
                                        isItalic = ElementTokenTypeToBoolean(token.Type);
                                        break;

                                    case "u":
                                        isUnderline = ElementTokenTypeToBoolean(token.Type);
                                        break;

                                    case "a":
                                        if (token.Type == HtmlToken.TokenType.ElementOpen)
                                        {
                                            // An empty decoration collection removes the default
                                            // underline. A second opening anchor before a closing
                                            // one replaces this hyperlink, and its collected text
                                            // is lost.
                                            hyperlink = new Hyperlink
                                            {
                                                TextDecorations = new TextDecorationCollection(),
                                                Command = HyperlinkNavigateToUrlCommand,
                                                CommandParameter = token.Attributes.GetOrDefault("href", null)
                                            };
                                        }
                                        else
                                        {
                                            // Only the closing tag attaches the hyperlink, so an
                                            // anchor that is never closed drops its text; a closing
                                            // tag with no open anchor is ignored.
                                            if (hyperlink != null)
                                            {
                                                tb.Inlines.Add(hyperlink);
                                            }

                                            hyperlink = null;
                                        }

                                        break;
                                }

                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during parsing discards the partly built content and shows
                    // only its message in red.
                    tb.Inlines.Clear();
                    tb.Inlines.Add(new Run(ex.Message)
                    {
                        Foreground = new SolidColorBrush(Colors.Red)
                    });
                }
            }
        }

        /// <summary>
        /// ElementOpen falls to default and yields true; Text and None never reach here.
        /// </summary>
        private static bool ElementTokenTypeToBoolean(HtmlToken.TokenType tokenType)
        {
            switch (tokenType)
            {
                default:
                    return true;

                case HtmlToken.TokenType.ElementClose:
                case HtmlToken.TokenType.ElementEmpty:
                    return false;
            }
        }

        private static void HyperlinkNavigateToUrlCommand_ExecuteAction(string urlString)
        {
            // Only absolute http, https and mailto URLs are passed to Process.Start; anything
            // else, including null, is ignored without feedback.
            if (!string.IsNullOrWhiteSpace(urlString)
                && Uri.TryCreate(urlString, UriKind.Absolute, out var uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps ||
                    uri.Scheme == Uri.UriSchemeMailto))
            {
                var info = new ProcessStartInfo(urlString);

                Process.Start(info);
            }
        }

        /// <summary>
        /// Null passes through as null.
        /// </summary>
        private static string StripNewlineCharacters(string s) => s?.Replace("\n", "").Replace("\r", "");
    }

    /// <summary>
    /// A basic HTML tokenizer.
    /// This may not be full-featured and it has not been tested extensively.
    /// One of the restrictions is that attributes must be enclosed by double-quotes.
    /// </summary>
    internal class HtmlTokenizer
    {
        /// <summary>
        /// Shared by GetNextToken and ScanHtmlElement and never reset, so each tokenizer yields its
        /// tokens once; enumerating again yields nothing.
        /// </summary>
        private int _pos;
        private readonly string _htmlString;

        public HtmlTokenizer(string htmlString)
        {
            _pos = 0;
            _htmlString = htmlString;
        }

        /// <summary>
        /// Lazy: scanning advances only as the caller enumerates. Text between tags is collected in
        /// sb and flushed as one token before each element and at the end.
        /// </summary>
        public IEnumerable<HtmlToken> GetNextToken()
        {
            var sb = new StringBuilder();

            // Nullable length: for a null string the comparison below is false and no tokens are
            // produced.
            var stringLength = _htmlString?.Length;
            
            while (_pos < stringLength)
            {
                if (_htmlString[_pos] == '<') // Element open or close
                {
                    if (sb.Length > 0)
                    {
                        yield return new HtmlToken { Type = HtmlToken.TokenType.Text, Value = sb.ToString() };
                        sb.Clear();
                    }

                    // ScanHtmlElement leaves _pos on the closing '>', or at the end for an
                    // unclosed tag, and the increment below steps over it; a '>' outside any tag
                    // is kept as text.
                    yield return ScanHtmlElement();
                }
                else
                {
                    sb.Append(_htmlString[_pos]);
                }

                _pos++;
            }

            if (sb.Length > 0)
            {
                yield return new HtmlToken { Type = HtmlToken.TokenType.Text, Value = sb.ToString() };
            }
        }

        /// <summary>
        /// Trace of &lt;a href="x"&gt;: the leading '&lt;' is skipped, and the space splits off the
        /// name "a". The '=' then turns the collected " href" into the trimmed name "href", the
        /// quotes store x under it, and '&gt;' ends the loop with an ElementOpen token.
        /// </summary>
        private HtmlToken ScanHtmlElement()
        {
            try
            {
                var tk = new HtmlToken
                {
                    Type = HtmlToken.TokenType.ElementOpen
                };

                var isAttributeOpen = false;
                var attributeOpenChar = '\0';
                var sb = new StringBuilder();
                string attributeName = null;

                // While a quoted value is open, '>' does not end the element, and '/', '=' and
                // spaces are kept as value text.
                while (_htmlString.Length > _pos && (_htmlString[_pos] != '>' || isAttributeOpen))
                {
                    switch (_htmlString[_pos])
                    {
                        case '/': // slash
                            if (!isAttributeOpen)
                            {
                                // A slash before any name is split off marks a closing tag, so
                                // both "</b>" and "<br/>" become ElementClose, while "<br />"
                                // becomes ElementEmpty.
                                tk.Type = string.IsNullOrWhiteSpace(tk.ElementName)
                                    ? HtmlToken.TokenType.ElementClose
                                    : HtmlToken.TokenType.ElementEmpty;
                                _pos++;
                                continue;
                            }

                            break;

                        case ' ':
                            if (!isAttributeOpen)
                            {
                                // Only the first space sets the name; it and later spaces still
                                // fall through to the append, which is why attribute names are
                                // trimmed.
                                if (string.IsNullOrWhiteSpace(tk.ElementName))
                                {
                                    tk.ElementName = sb.ToString().Trim();
                                    sb.Clear();
                                }
                            }

                            break;

                        case '=':
                            if (!isAttributeOpen)
                            {
                                if (attributeName == null)
                                {
                                    if (sb.Length > 0)
                                    {
                                        attributeName = sb.ToString().Trim();
                                        sb.Clear();
                                    }
                                }

                                _pos++;
                                continue;
                            }

                            break;

                        // Single or double quotes open a value, which ends only at the same quote
                        // character; an unquoted value is never stored.
                        case '"':
                        case '\'':
                            if (!isAttributeOpen)
                            {
                                attributeOpenChar = _htmlString[_pos];
                                isAttributeOpen = true;
                                _pos++;
                                continue;
                            }

                            if (attributeOpenChar == _htmlString[_pos])
                            {
                                isAttributeOpen = false;
                                if (attributeName != null)
                                {
                                    tk.Attributes[attributeName] = sb.ToString();
                                    attributeName = null;
                                    sb.Clear();
                                }

                                _pos++;
                                continue;
                            }

                            break;

                        // Every '<' is dropped, including one inside a quoted value.
                        case '<':
                            _pos++;
                            continue;
                    }

                    sb.Append(_htmlString[_pos]);
                    _pos++;
                }

                // A tag with no space, such as "b" in "</b>", gets its name from what remains
                // collected.
                if (string.IsNullOrWhiteSpace(tk.ElementName) && sb.Length > 0)
                {
                    tk.ElementName = sb.ToString();
                }

                return tk;
            }
            catch (Exception ex)
            {
                // A scan failure yields a null token, which HtmlTextBlock skips.
                Debug.WriteLine(ex.Message);
                
                return null;
            }
        }
    }

    /// <summary>
    /// An HTML text token
    /// </summary>
    internal class HtmlToken
    {
        public string ElementName { get; set; }
        public TokenType Type { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// Keys are stored as written and matched with the dictionary's default case-sensitive
        /// comparer; a repeated attribute keeps its last value.
        /// </summary>
        public Dictionary<string, string> Attributes { get; } = new Dictionary<string, string>();

        public override string ToString() => Type == TokenType.Text
            ? $"({Type}) '{Value}'"
            : $"({Type}) '{ElementName}'";

        /// <summary>
        /// None is the enum's default value, and the tokenizer never assigns it.
        /// </summary>
        public enum TokenType
        {
            None,
            Text,
            ElementOpen,
            ElementClose,
            ElementEmpty
        }
    }
}
