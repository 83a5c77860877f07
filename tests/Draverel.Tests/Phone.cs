/*
 * Runs the console device in-process for the tests and serves their HTML pages over HTTP on the
 * loopback address. The static constructor finds a free port and starts a background thread that
 * answers each request from the pages dictionary. RunIn points DEVICE_DIR at a folder, runs
 * Device.Run with the actions as input lines and returns the printed lines, failing on any crash.
 * Parallel runs are turned off because Device.Current and DEVICE_DIR are shared by the whole
 * process.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Draverel.Tests
{
    /// <summary>
    /// Drives the console device in-process, and serves the test's own pages on 127.0.0.1.
    /// </summary>
    static class Phone
    {
        static readonly ConcurrentDictionary<string, string> pages = new ConcurrentDictionary<string, string>();
        static readonly string address;

        static Phone()
        {
            // Port 0 lets the system choose a free port. The probe is stopped right after, so
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            address = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new HttpListener();
            server.Prefixes.Add("http://" + address + "/");
            server.Start();
            new System.Threading.Thread(() =>
            {
                while (true)
                {
                    var context = server.GetContext();
                    // A null page, a missing path or a method other than GET all answer 404 with
                    // an empty body; the RuleTests 404 toast depends on this.
                    bool found = pages.TryGetValue(context.Request.Url.AbsolutePath, out string html) && html != null && context.Request.HttpMethod == "GET";
                    context.Response.StatusCode = found ? 200 : 404;
                    byte[] body = Encoding.UTF8.GetBytes(found ? html : "");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Serves the HTML at the path to GET (null, or another method: answers 404) and gives the
        /// address to type, without http://.
        /// </summary>
        public static string Serve(string path, string html)
        {
            pages[path] = html;
            return address + path;
        }

        public static string NewFolder()
        {
            return Directory.CreateTempSubdirectory("device").FullName;
        }

        public static string[] Run(params string[] actions)
        {
            return RunIn(NewFolder(), actions);
        }

        public static string[] RunIn(string folder, params string[] actions)
        {
            // Device reads DEVICE_DIR in its constructor, so it must be set before Device.Run.
            Environment.SetEnvironmentVariable("DEVICE_DIR", folder);
            var output = new StringWriter();
            // Device reads one action a line, and stops at the input's end.
            Device.Run(new StringReader(string.Join("\n", actions)), output);
            // RemoveEmptyEntries drops the empty piece after the last newline.
            string[] lines = output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
            Assert.DoesNotContain(lines, l => l.StartsWith("crash:"));
            return lines;
        }

        public static int Count(string[] lines, string line)
        {
            return lines.Count(l => l == line);
        }

        /// <summary>
        /// The text of the last What I'm Reading page, read back from the file the device saved.
        /// </summary>
        public static string Reading(string[] lines)
        {
            string saved = lines.Last(l => l.StartsWith("page: html")).Split("saved to ")[1];
            // Singleline lets the capture span newlines. The greedy group runs to the last "
            // </textarea>", so the space before that tag is not part of the text. HtmlDecode turns
            // entities back into characters.
            return WebUtility.HtmlDecode(Regex.Match(File.ReadAllText(saved), "<textarea>(.*) </textarea>", RegexOptions.Singleline).Groups[1].Value);
        }
    }
}
