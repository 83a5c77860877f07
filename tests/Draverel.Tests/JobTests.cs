using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Draverel.Tests
{
    /// <summary>
    /// One test a job of the app, run as a user would on the device.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void LaunchOpensBloombergWithTheMenuAndShowsTheAd()
        {
            string[] lines = Phone.Run();

            Assert.Contains("page: http://bloomberg.com", lines);
            // The launch prints the whole options menu on one "menu: " line, items joined by " |
            // ", and the test expects 14 of them.
            Assert.Equal(14, lines.Single(l => l.StartsWith("menu: ")).Split(" | ").Length);
            Assert.Contains("ad: shown", lines);
        }

        [Fact]
        public void FirstLaunchOnlyShowsAndSpeaksTheHelp()
        {
            string folder = Phone.NewFolder();
            // Both runs share one device folder, which holds the preferences, so the second run is
            // a second launch of the same install.
            string[] first = Phone.RunIn(folder, "dismiss");
            string[] second = Phone.RunIn(folder);

            string help = "Pick a site from the menu, then press Play to hear the page read aloud.";
            Assert.Contains("help: Welcome to Draverel | " + help, first);
            Assert.Contains("tts: speak " + help, first);
            // Dismissing the overlay must be followed directly by the Bloomberg page load.
            Assert.Equal(new[] { "help: hidden", "page: http://bloomberg.com" }, first.SkipWhile(l => l != "help: hidden").Take(2));
            Assert.DoesNotContain(second, l => l.StartsWith("help:"));
        }

        [Fact]
        public void AddressBarLoadsUrlsAndSearchesOtherText()
        {
            // The first two addresses end as the same kind of http URL, with or without a typed
            // scheme, while text that is not an address becomes a Google search with spaces as
            // "+".
            string[] lines = Phone.Run("type example.com/a", "type http://example.com/b", "type cats and dogs");

            Assert.Contains("page: http://example.com/a", lines);
            Assert.Contains("page: http://example.com/b", lines);
            Assert.Contains("page: https://www.google.com/search?q=cats+and+dogs", lines);
        }

        [Fact]
        public void AddressBarFollowsThePageWithoutScheme()
        {
            string[] lines = Phone.Run("menu CNN", "type cats");

            // The line right after the CNN page load must show the address bar updated to the page
            // without its scheme.
            Assert.Equal("text editText1: www.cnn.com", lines.SkipWhile(l => l != "page: http://www.cnn.com").ElementAt(1));
            Assert.Equal("text editText1: www.google.com/search?q=cats", lines.Last(l => l.StartsWith("text editText1")));
        }

        [Fact]
        public void SiteMenuLoadsEachSite()
        {
            string[] lines = Phone.Run("menu Wikipedia", "menu CNN", "menu Reuters US", "menu Reuters UK", "menu Google", "menu Amerikanki Blog", "menu Bloomberg Business", "menu Handelsblatt");

            string[] sites = { "http://en.wikipedia.com", "http://www.cnn.com", "http://reuters.com", "http://uk.reuters.com", "http://www.google.com", "http://en.amerikanki.com", "http://bloomberg.com", "http://app.handelsblatt.com/bilder/" };
            // Skip(1) drops the launch load, leaving one load per menu item in the order picked.
            Assert.Equal(sites.Select(s => "page: " + s), lines.Where(l => l.StartsWith("page: http")).Skip(1));
        }

        [Fact]
        public void PlaySynthesizesThePageAndPlaysIt()
        {
            string page = Phone.Serve("/play", "<h1>A headline for the local news test</h1><p>Short article.</p>");
            // "wait 3" sleeps three seconds and then settles, which gives the first playback time
            // to end before the second Play.
            string[] lines = Phone.Run("type " + page, "menu Play Button", "wait 3", "menu Play Button");

            string wav = Path.Combine(Environment.GetEnvironmentVariable("DEVICE_DIR"), "wpta_tts.wav");
            Assert.Contains("dialog: Creating wav file. Please wait.", lines);
            // Take(3) after the first "tts: wrote" line means the progress dialog closes and
            // playback starts right after the file is written.
            Assert.Equal(new[] { "tts: wrote " + wav, "dialog: dismissed", "player: start " + wav }, lines.SkipWhile(l => !l.StartsWith("tts: wrote")).Take(3));
            Assert.Contains("player: completed", lines);
            // The second Play, after playback completed, must synthesize the file again rather
            // than replay it.
            Assert.Equal(2, Phone.Count(lines, "tts: wrote " + wav));
        }

        [Fact]
        public void PauseThenPlayResumesAndStopMakesTheNextPlaySynthesize()
        {
            string page = Phone.Serve("/pause", "<h1>A headline for the local news test</h1><p>A somewhat longer article that takes a few seconds to read aloud.</p>");
            string[] lines = Phone.Run("type " + page, "menu Play Button", "menu Pause Button", "menu Play Button", "menu Stop Button", "menu Play Button");

            // Each line is cut to its first two words, so "player: start <path>" becomes "player:
            // start" and paths don't matter.
            var events = lines.Where(l => l.StartsWith("player:") || l.StartsWith("tts: wrote") || l == "tts: stop").Select(l => l.Split(' ')[0] + " " + l.Split(' ')[1]);
            // The closing "player: pause" is expected from the pause that Device.Run sends to the
            // top activity once input runs out.
            Assert.Equal(new[] { "tts: wrote", "player: start", "player: pause", "player: start", "player: stop", "tts: stop", "tts: wrote", "player: start", "player: pause" }, events);
        }

        [Fact]
        public void WhatImReadingShowsTheExtractedText()
        {
            string page = Phone.Serve("/reading", "<h1>A headline for the local news test</h1><p>The reading text.</p>");
            string[] lines = Phone.Run("menu What I'm Reading", "type " + page, "menu Play Button", "menu Stop Button", "menu What I'm Reading");

            Assert.Equal("toast: Nothing to read.", lines.SkipWhile(l => !l.StartsWith("menu:")).First(l => l.StartsWith("toast:") || l.StartsWith("page: html")));
            Assert.Equal("\nThe reading text.", Phone.Reading(lines));
        }

        [Fact]
        public void AboutPageReadsStopsAndCloses()
        {
            // Each tap goes to the WebView client's ShouldOverrideUrlLoading first, so these
            // hybrid: links reach the app's handler instead of loading.
            string[] lines = Phone.Run("dismiss", "menu About Draverel", "tap hybrid:submit?submit=Read&stop=Stop&close=Close&intro=Hello <b>there</b>", "tap hybrid:stop?submit=Read&stop=Stop&close=Close&intro=x", "tap hybrid:submit?submit=Read&intro=Hello", "tap hybrid:close?submit=Read&stop=Stop&close=Close&intro=x");

            // The About page is loaded as saved HTML, and its "page: html" line ends with " saved
            // to " and the file path.
            Assert.Contains("Draverel", File.ReadAllText(lines.Single(l => l.StartsWith("page: html")).Split("saved to ")[1]));
            var after = lines.SkipWhile(l => !l.StartsWith("page: html")).Where(l => l.StartsWith("tts:") || l.StartsWith("page: http"));
            Assert.Equal(new[] { "tts: speak Hello there", "tts: stop", "tts: speak Hello", "page: http://bloomberg.com" }, after);
        }

        [Fact]
        public void SettingsStopsSpeechAndOpensTheSystemScreen()
        {
            string[] lines = Phone.Run("menu Settings", "back");

            // Lines starting with "text" are filtered out. Back with the system screen open
            // resumes MainActivity instead of calling OnBackPressed.
            Assert.Equal(new[] { "tts: stop", "intent: com.android.settings.TTS_SETTINGS", "page: blank", "activity: MainActivity paused", "page: http://bloomberg.com", "activity: MainActivity resumed" }, lines.SkipWhile(l => l != "tts: stop").Where(l => !l.StartsWith("text")).Take(6));
        }

        [Fact]
        public void BackGoesThroughHistoryThenClosesTheApp()
        {
            string[] lines = Phone.Run("type example.com/a", "type example.com/b", "back", "back", "back", "menu CNN");

            // Back steps b, then a, then the launch page; the third Back leaves no history.
            Assert.Equal(new[] { "page: http://example.com/a", "page: http://example.com/b", "page: http://example.com/a", "page: http://bloomberg.com" }, lines.Where(l => l.StartsWith("page: http")).Skip(1));
            // Closing the last activity ends the device, so "menu CNN" is never read and
            // "finished" stays the last line.
            Assert.Equal("activity: MainActivity finished", lines.Last());
        }

        [Fact]
        public void LeaveAndReturnPausesAudioOrReloadsThePage()
        {
            string first = Phone.Serve("/first", "<h1>A headline for the local news test</h1><p>First page.</p>");
            string second = Phone.Serve("/second", "<h1>A headline for the local news test</h1><p>Second page, read aloud for a few seconds.</p>");
            string[] lines = Phone.Run("type " + first, "leave", "return", "type " + second, "menu Play Button", "leave", "return");

            var afterFirst = lines.SkipWhile(l => l != "page: http://" + first).Where(l => l.StartsWith("page:") || l.StartsWith("player: pause"));
            // After Play, leave pauses the audio and blanks the page, and the expected list ends
            // there: return reloads nothing.
            Assert.Equal(new[] { "page: http://" + first, "page: blank", "page: http://" + first, "page: http://" + second, "player: pause", "page: blank" }, afterFirst);
        }

        [Fact]
        public void TextReaderShowsItsText()
        {
            // The device splits this into activity name TextReader and one extra, text_to_read
            // with value "Hello there", and pauses MainActivity before launching it.
            string[] lines = Phone.Run("start TextReader text_to_read=Hello there");

            Assert.Contains("view: EditText \"Hello there\"", lines);
            Assert.Contains("activity: TextReader resumed", lines);
        }
    }
}
