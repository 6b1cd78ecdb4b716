/*
 * Rewrites HTML for e-mail and display: local image files are inlined as base64 data by walking a
 * hidden WebBrowser DOM, plain-text URLs and e-mail addresses become anchors while tag text is
 * left alone, and overflow:auto is made visible on certain tags. The image pass shares the static
 * parserState between the public entry and its recursive walk, so the entry resets it before
 * walking and reads it afterwards. The regex methods keep no state and can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace DorsaVio.Functions
{
    static public class HtmlParserHelper
    {
        /// <summary>
        /// Set to parseElements once any src is replaced and to error on an exception; error makes
        /// the walk stop descending.
        /// </summary>
        static private ParserState parserState = ParserState.noParseElements;

        public static string _parseToValidEMailHTML(string html)
        {
            // Defaults to the input, so empty input, a missing body, no replaced image or any
            // exception all return the original string.
            string result = html;
            try
            {
                if (!String.IsNullOrEmpty(html))
                {
                    var webBrowser = new System.Windows.Forms.WebBrowser();
                    webBrowser.Navigate("about:blank;");
                    webBrowser.ScriptErrorsSuppressed = true;
                    // Opening a new document and writing the HTML into it builds a DOM that the
                    // recursive overload can walk and edit in place.
                    webBrowser.Document.OpenNew(false);
                    webBrowser.Document.Write(html);
                    if (webBrowser.Document.Body != null)
                    {
                        parserState = ParserState.noParseElements;
                        _parseToValidEMailHTML(webBrowser.Document.Body);
                        if (parserState == ParserState.parseElements)
                        {
                            // The page is reserialized from the root HTML element only when an
                            // image was replaced; otherwise the browser's normalized markup is
                            // discarded.
                            result = webBrowser.Document.Window.Document.GetElementsByTagName("HTML")[0].OuterHtml;
                        }
                    }
                    webBrowser.Dispose();
                }
            }
            catch
            {
                result = html;
            }
            return result;
        }

        static private void _parseToValidEMailHTML(System.Windows.Forms.HtmlElement htmlElement)
        {
            // Any exception here marks the state as error, so the public method falls back to the
            // unchanged input even if earlier images were replaced.
            try {
                if (htmlElement != null && parserState != ParserState.error)
                {
                    if (htmlElement.TagName.Equals("img", StringComparison.InvariantCultureIgnoreCase) 
                        && htmlElement.GetAttribute("src") != null)
                    {
                        try
                        {
                            string basePath = htmlElement.GetAttribute("src");
                            string basePathParsed = Uri.UnescapeDataString(basePath.ToLower().Replace("file:///", "").Replace("/", @"\"));
                            // Data URIs are skipped, and only paths that exist on disk are
                            // converted.
                            if (basePath.IndexOf("data:image/", StringComparison.InvariantCultureIgnoreCase) < 0 && !String.IsNullOrEmpty(basePathParsed) && File.Exists(basePathParsed))
                            {
                                basePath = ImageFunctions._imageToBase64(basePathParsed);
                                // An empty conversion result leaves the src as it was and does not
                                // mark the state.
                                if (!String.IsNullOrEmpty(basePath)) {
                                    htmlElement.SetAttribute("src", basePath);
                                    parserState = ParserState.parseElements;
                                }
                            }
                        }catch{}
                    }

                    // Children are visited depth first; once the state is error, each further call
                    // returns at its first check.
                    if(htmlElement.Children != null && htmlElement.Children.Count > 0 && parserState != ParserState.error)
                    {
                        foreach (System.Windows.Forms.HtmlElement child in htmlElement.Children)
                        {
                            _parseToValidEMailHTML(child);
                        }
                    }
                }
            }
            catch { parserState = ParserState.error; }
        }

        /// <summary>
        /// Tracks one image pass: nothing replaced, at least one src replaced, or failed.
        /// </summary>
        public enum ParserState
        {
            error,
            parseElements,
            noParseElements,
        }

        public static string _convertUrlsToLinks(string input)
        {
            // Regular expression for an HTTPS, or HTTP URL.
            string httpsPattern = @"(https?://[^\s<]+)";

            // Regular expression to match HTML tags
            string htmlTagPattern = @"(<[^>]+>)";

            // Split the input by html areas and tags
            string[] tagSplit = Regex.Split(input, htmlTagPattern);

            // Replace URLs with anchor links, but exclude URLs inside HTML tags
            for (int i = 0; i < tagSplit.Length; i++)
            {
                // Split with a capturing group keeps each tag as its own element, so every element
                // is either a whole tag or the text between tags, and only text is rewritten.
                if (!Regex.IsMatch(tagSplit[i], htmlTagPattern))
                {
                    // A URL runs until whitespace or "<". Decoding before encoding keeps "&amp;"
                    // from becoming "&amp;amp;" in the href, while the link text keeps the matched
                    // value.
                    tagSplit[i] = Regex.Replace(tagSplit[i], httpsPattern, match => $"<a href=\"{WebUtility.HtmlEncode(WebUtility.HtmlDecode(match.Value))}\">{match.Value}</a>");
                }
            }

            // Join the parts together
            string replacedInput = string.Join("", tagSplit);

            return replacedInput;
        }

        public static string _convertEmailAddressesToMailToLinks(string input, bool forKUNOMAILNewEMail = false)
        {
            // Regular expression for email addresses.
            string emailAddressPattern = @"([a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,})";

            // Regular expression to match HTML tags
            string htmlTagPattern = @"(<[^>]+>)";

            // Split the input by html areas and tags
            string[] tagSplit = Regex.Split(input, htmlTagPattern);

            // Replace email addresses with mailto links, but exclude email addresses inside HTML tags
            for (int i = 0; i < tagSplit.Length; i++)
            {
                if (!Regex.IsMatch(tagSplit[i], htmlTagPattern))
                {
                    tagSplit[i] = Regex.Replace(tagSplit[i], emailAddressPattern, match =>
                    {
                        string href = $"<a href=\"mailto:{match.Value}\">{match.Value}</a>";

                        // With the flag set, the link posts "mailto|address" to a WebView2 host
                        // through script instead of using a mailto URL.
                        if (forKUNOMAILNewEMail)
                            href = $"<a href=\"javascript:window.chrome.webview.postMessage('mailto|{match.Value}');\">{match.Value}</a>";

                        return href;
                    });
                }
            }

            // Join the parts together
            string replacedInput = string.Join("", tagSplit);

            return replacedInput;
        }

        /// <summary>
        /// Matches tags whose attribute text contains the word dragable before overflow, so &lt;div
        /// dragable style="overflow:auto;"&gt; becomes &lt;div dragable style="overflow:
        /// visible;"&gt;.
        /// </summary>
        public static string _overflowStyleVisible(string input)
        {
            // Regular expression to match HTML tags with the style overflow
            string htmlTagPattern = @"<(\w+)([^>]*\bdragable\b[^>]*\boverflow\b[^>]*)>";

            // Function to handle the matching and replacing process
            string ReplaceOverflowStyle(Match match)
            {
                // Only "overflow:" followed by "auto;" is replaced, so a value without the
                // trailing semicolon is left as it is.
                return Regex.Replace(match.Value, @"overflow:\s*auto;", "overflow: visible;", RegexOptions.IgnoreCase);
            }

            // Replace 'overflow:auto' with 'overflow:visible' in the matched tags
            string replacedInput = Regex.Replace(input, htmlTagPattern, ReplaceOverflowStyle, RegexOptions.IgnoreCase);

            return replacedInput;
        }

        public class ValidEMailHTMLReturnObject
        {
            public string __body { get; set; }
            public List<string> __base64Images { get; set; }
            /// <summary>
            /// Returns 0 when the image list is null.
            /// </summary>
            public int __countBase64Images
            {
                get
                {
                    int result = 0;
                    if (__base64Images != null)
                        result = __base64Images.Count;
                    return result;
                }
            }
            public const string __cid = "Image";
            /// <summary>
            /// The same name as __cid with the cid: scheme prefix.
            /// </summary>
            public const string __cidFull = "cid:Image";
            public ValidEMailHTMLReturnObject() { }
        }

    }
}
