using System.Linq;
using Xunit;

namespace Draverel.Tests
{
    /// <summary>
    /// The rules that Play rests on: turning a page into text and trimming it per site.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// The text is wrapped in a bare &lt;p&gt;, so the conversion adds nothing around it.
        /// </summary>
        static string ReadAfterPlay(string path, string text)
        {
            string page = Phone.Serve(path, "<p>" + text + "</p>");
            return Phone.Reading(Phone.Run("type " + page, "menu Play Button", "menu What I'm Reading"));
        }

        [Theory]
        [InlineData("/cnn/highlights", 0, "Top of the page. STORY HIGHLIGHTS The story.", "STORY HIGHLIGHTS The story.")]
        [InlineData("/cnn/plain", 300, " The story.", " The story.")]
        [InlineData("/jw.org/article", 960, "Article.", "Article.")]
        [InlineData("/reuters/article", 31, "Body. Next Article Other.", "Body. ")]
        [InlineData("/amerikanki/post", 0, "Menu Diet Post body.", " Post body.")]
        [InlineData("/other", 34, "Rest.", "Rest.")]
        public void PlayTrimsTheTextPerSite(string path, int skipped, string text, string expected)
        {
            // skipped is how many padding x's the row expects to be dropped. For example, the
            // Reuters row drops 31 x's and cuts from "Next Article" on, leaving "Body. ".
            Assert.Equal(expected, ReadAfterPlay(path, new string('x', skipped) + text));
        }

        [Fact]
        public void PlayEndsTheTextAtTheEngineLimit()
        {
            // 34 + 2500 × 2 = 5034 characters. The expected 4000 − 34 = 3966 means the cap at 4000
            // comes before the 34 leading characters are dropped.
            string text = ReadAfterPlay("/capped", new string('x', 34) + string.Concat(Enumerable.Repeat("y ", 2500)));

            Assert.Equal(4000 - 34, text.Length);
        }

        [Fact]
        public void HtmlToTextKeepsOnlyTheReadableText()
        {
            string html = "<html><head><style>p { color: red }</style><script>var a = '<p>';</script></head><body><h1>Title</h1><p>Fish &amp; chips&nbsp;&lt;today&gt;</p>  <div>two   <b>bold</b> words</div></body></html>";

            // Style and script contents are dropped, even the '<p>' inside the script string.
            // Entities are decoded, with &nbsp; becoming a space, each block starts a line, and
            // runs of spaces collapse to one.
            Assert.Equal("Title\nFish & chips <today>\ntwo bold words", new HtmlToText().Convert(html));
        }

        [Fact]
        public void PlayToastsWhenThereIsNothingToReadOrTheFetchFailsAndPlaysOn()
        {
            string page = Phone.Serve("/again", "<h1>A headline for the local news test</h1><p>An article that is read aloud for a few seconds.</p>");
            string empty = Phone.Serve("/empty", "<html><body></body></html>");
            string[] lines = Phone.Run("type " + empty, "menu Play Button", "type " + page, "menu Play Button", "menu Pause Button", "type " + Phone.Serve("/missing", null), "menu Play Button", "menu Pause Button", "type " + page, "menu Play Button");

            // Only the empty page and the 404 give toasts; the 404 toast carries the fetch
            // exception's message.
            Assert.Equal(new[] { "toast: Nothing to read.", "toast: The remote server returned an error: (404) Not Found." }, lines.Where(l => l.StartsWith("toast:")));
            // Of the four Play presses, two synthesize, none of them on the empty or missing page.
            Assert.Equal(2, lines.Count(l => l.StartsWith("tts: wrote")));
        }
    }
}
