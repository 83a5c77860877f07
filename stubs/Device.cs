// Stand-in for the Android device itself: a console "phone" that launches the app's activities,
// runs their code on one UI thread, takes the user's actions from a reader (one a line) and prints
// what a user would see or hear, one line an event. Not Android: only what src/ needs.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Draverel
{
    public class Device
    {
        /// <summary>
        /// How long the UI thread must stay idle before the next action is read.
        /// </summary>
        const int SettleMilliseconds = 250;

        internal static Device Current;
        internal static readonly XNamespace AndroidXml = "http://schemas.android.com/apk/res/android";

        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly System.Collections.Generic.List<Activity> activities = new System.Collections.Generic.List<Activity>();
        readonly TextWriter output;
        readonly Thread uiThread;
        int pending;
        long lastWork = System.Environment.TickCount64;
        volatile bool ended;
        string systemScreen;
        int pages;

        /// <summary>
        /// The device's folder (external storage, preferences, saved pages): $DEVICE_DIR, else a
        /// folder under the system temp folder.
        /// </summary>
        internal readonly string Folder;
        internal Android.Content.Context App;

        Device(TextWriter output)
        {
            this.output = output;
            this.Folder = System.Environment.GetEnvironmentVariable("DEVICE_DIR") ?? Path.Combine(Path.GetTempPath(), "draverel-device");
            Directory.CreateDirectory(this.Folder);
            this.uiThread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new UiContext(this));
                foreach (var work in this.queue.GetConsumingEnumerable())
                {
                    this.Guard(work);
                    Interlocked.Decrement(ref this.pending);
                    this.lastWork = System.Environment.TickCount64;
                }
            });
            this.uiThread.IsBackground = true;
            this.uiThread.Start();
        }

        public static void Main()
        {
            Run(Console.In, Console.Out);
        }

        /// <summary>
        /// Launches the app, then runs the actions read from input until its end, "quit", a crash or
        /// the last activity closing.
        /// </summary>
        public static void Run(System.IO.TextReader input, TextWriter output)
        {
            var device = Current = new Device(output);
            device.App = new Android.Content.Context();
            var launcher = typeof(Device).Assembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            device.Act(() => device.Launch(launcher, new Android.Content.Intent()));
            string line;
            while (!device.ended && (line = input.ReadLine()) != null && line.Trim() != "quit")
            {
                string[] words = line.Trim().Split(' ', 2);
                string argument = words.Length > 1 ? words[1] : "";
                if (words[0] == "wait")
                {
                    Thread.Sleep((int)(double.Parse(argument, System.Globalization.CultureInfo.InvariantCulture) * 1000));
                    device.Settle();
                }
                else if (words[0].Length > 0)
                {
                    device.Act(() => device.Perform(words[0], argument));
                }
            }
            device.Act(() => device.Top?.PerformPause());
            device.ended = true;
            lock (device.queue)
            {
                device.queue.CompleteAdding();
            }
        }

        internal Activity Top
        {
            get { return this.activities.LastOrDefault(); }
        }

        void Perform(string verb, string argument)
        {
            Activity top = this.Top;
            switch (verb)
            {
                case "menu":
                    var item = top.Menu.Items.FirstOrDefault(i => i.TitleFormatted.ToString() == argument);
                    if (item == null)
                    {
                        Print("device", "no menu item " + argument);
                        return;
                    }
                    top.OnOptionsItemSelected(item);
                    break;
                case "type":
                    var address = top.FindViewById<EditText>(ResourceId("Id", "editText1"));
                    address?.SetTextFromUser(argument);
                    address?.RaiseKey(KeyEventActions.Down, Keycode.Enter);
                    address?.RaiseKey(KeyEventActions.Up, Keycode.Enter);
                    break;
                case "tap":
                    var page = top.Views().OfType<WebView>().FirstOrDefault();
                    if (page != null && !page.Client.ShouldOverrideUrlLoading(page, argument))
                    {
                        page.LoadUrl(argument);
                    }
                    break;
                case "back":
                    if (this.systemScreen != null)
                    {
                        this.systemScreen = null;
                        top.PerformResume();
                    }
                    else
                    {
                        top.OnBackPressed();
                    }
                    break;
                case "leave":
                    top.PerformPause();
                    break;
                case "return":
                    top.PerformResume();
                    break;
                case "dismiss":
                    SharpShowcaseView.ShowcaseView.ClickOutside();
                    break;
                case "start":
                    string[] parts = argument.Split(' ', 2);
                    var intent = new Android.Content.Intent();
                    if (parts.Length > 1)
                    {
                        string[] extra = parts[1].Split('=', 2);
                        intent.PutExtra(extra[0], extra.Length > 1 ? extra[1] : "");
                    }
                    var type = typeof(Device).Assembly.GetTypes().FirstOrDefault(t => t.Name == parts[0] && typeof(Activity).IsAssignableFrom(t));
                    if (type == null)
                    {
                        Print("device", "no activity " + parts[0]);
                        return;
                    }
                    top.PerformPause();
                    this.Launch(type, intent);
                    break;
                default:
                    Print("device", "unknown action " + verb);
                    break;
            }
            if (top.Finishing)
            {
                top.PerformPause();
                Print("activity", top.GetType().Name + " finished");
                this.activities.Remove(top);
                if (this.Top == null)
                {
                    this.ended = true;
                }
                else
                {
                    this.Top.PerformResume();
                }
            }
        }

        void Launch(Type type, Android.Content.Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            this.activities.Add(activity);
            activity.PerformCreate();
            activity.PerformResume();
            activity.PerformCreateOptionsMenu();
        }

        /// <summary>
        /// An intent with only an action opens a system screen over the app until Back.
        /// </summary>
        internal void OpenSystemScreen(string action)
        {
            this.systemScreen = action;
            Print("intent", action);
            this.Top.PerformPause();
        }

        /// <summary>
        /// Runs an action on the UI thread, then waits until the device settles.
        /// </summary>
        void Act(Action action)
        {
            this.Post(action);
            this.Settle();
        }

        void Settle()
        {
            while (!this.ended && (Volatile.Read(ref this.pending) > 0 || System.Environment.TickCount64 - this.lastWork < SettleMilliseconds))
            {
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Queues work for the UI thread, as a Handler post does.
        /// </summary>
        internal void Post(Action work)
        {
            lock (this.queue)
            {
                if (!this.queue.IsAddingCompleted)
                {
                    Interlocked.Increment(ref this.pending);
                    this.lastWork = System.Environment.TickCount64;
                    this.queue.Add(work);
                }
            }
        }

        internal void RunOnUiThread(Action work)
        {
            if (Thread.CurrentThread == this.uiThread)
            {
                work();
            }
            else
            {
                this.Post(work);
            }
        }

        /// <summary>
        /// Runs platform work off the UI thread; the device counts it as busy until it ends.
        /// </summary>
        internal void Background(Action work)
        {
            Interlocked.Increment(ref this.pending);
            new Thread(() =>
            {
                this.Guard(work);
                Interlocked.Decrement(ref this.pending);
                this.lastWork = System.Environment.TickCount64;
            }).Start();
        }

        /// <summary>
        /// An exception that escapes the app's code ends the run, as it ends an app's process.
        /// </summary>
        void Guard(Action work)
        {
            if (this.ended)
            {
                return;
            }
            try
            {
                work();
            }
            catch (Exception e)
            {
                e = (e as TargetInvocationException)?.InnerException ?? e;
                Print("crash", e.GetType().Name + ": " + e.Message);
                this.ended = true;
            }
        }

        /// <summary>
        /// The UI thread's context, as Android's main looper gives one: an await there resumes on
        /// the UI thread, and an async void method keeps the device busy until it ends.
        /// </summary>
        class UiContext : SynchronizationContext
        {
            readonly Device device;

            internal UiContext(Device device)
            {
                this.device = device;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                this.device.Post(() => d(state));
            }

            public override void OperationStarted()
            {
                Interlocked.Increment(ref this.device.pending);
            }

            public override void OperationCompleted()
            {
                Interlocked.Decrement(ref this.device.pending);
            }
        }

        internal static void Print(string kind, string detail)
        {
            var device = Current;
            lock (device.output)
            {
                if (!device.ended)
                {
                    device.output.WriteLine(kind + ": " + detail.Replace("\r", "").Replace('\n', ' '));
                }
            }
        }

        internal string SavePage(string html)
        {
            string path = Path.Combine(this.Folder, "page" + Interlocked.Increment(ref this.pages) + ".html");
            File.WriteAllText(path, html);
            return path;
        }

        static Type ResourceClass(string kind)
        {
            var assembly = typeof(Device).Assembly;
            return assembly.GetType(assembly.GetCustomAttribute<ResourceDesignerAttribute>().FullName + "+" + kind);
        }

        internal static int ResourceId(string kind, string name)
        {
            return (int)ResourceClass(kind).GetField(name).GetValue(null);
        }

        internal static string ResourceName(string kind, int id)
        {
            return ResourceClass(kind).GetFields().First(f => (int)f.GetValue(null) == id).Name;
        }

        /// <summary>
        /// Loads a file of Resources/, which the build copies beside the assembly.
        /// </summary>
        internal static XElement ResourceXml(string folder, string file)
        {
            return XElement.Load(Path.Combine(AppContext.BaseDirectory, "Resources", folder, file));
        }
    }
}
