using System.Net;
using System.Text.RegularExpressions;

namespace Draverel
{
    /// <summary>
    /// Turns a page's HTML into its readable text: script and style contents are dropped, block
    /// tags become line breaks, other tags are removed, entities are decoded and runs of white
    /// space are folded.
    /// </summary>
    public class HtmlToText
    {
        public string Convert(string html)
        {
            string text = Regex.Replace(html, @"<(script|style)\b.*?</\1\s*>|<!--.*?-->", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</?(p|div|br|h[1-6]|li|ul|ol|tr|table|title|blockquote|pre|section|article|header|footer)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", "");
            text = WebUtility.HtmlDecode(text);
            text = Regex.Replace(text, @"[^\S\n]+", " ");
            text = Regex.Replace(text, @" ?\n\s*", "\n");
            return text.Trim();
        }
    }
}
