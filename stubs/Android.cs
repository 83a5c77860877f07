// Stand-in for the Android platform (Mono.Android): only the types and members that src/ calls,
// each doing what a device visibly does with it on the console device (Draverel.Device).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Draverel;

namespace Android
{
    public static class Resource
    {
        public static class Drawable
        {
            public const int IcMediaPause = 17301539;
            public const int IcMediaPlay = 17301540;
            public const int IcMediaStop = 17301541;
            public const int IcMenuHelp = 17301568;
        }
    }
}

namespace Android.Runtime
{
    /// <summary>
    /// Names the app's generated Resource class; the device finds resource names through it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            this.FullName = fullName;
        }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public interface ICharSequence
    {
    }

    /// <summary>
    /// What the platform's Java code throws into C#: a System.Exception, but no SystemException.
    /// </summary>
    public class Exception : System.Exception
    {
        public Exception(string message) : base(message)
        {
        }
    }

    public class IllegalStateException : Exception
    {
        public IllegalStateException() : base(null)
        {
        }
    }

    public class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return this.value;
        }
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }

    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            this.AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }
    }
}

namespace Java.Util.Regex
{
    public class Pattern : Java.Lang.Object
    {
        readonly System.Text.RegularExpressions.Regex regex;

        public Pattern(string regex)
        {
            this.regex = new System.Text.RegularExpressions.Regex("^(?:" + regex + ")$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        public Matcher Matcher(string input)
        {
            return new Matcher(this.regex.IsMatch(input));
        }
    }

    public class Matcher : Java.Lang.Object
    {
        readonly bool matches;

        internal Matcher(bool matches)
        {
            this.matches = matches;
        }

        public bool Matches()
        {
            return this.matches;
        }
    }
}

namespace Android.Util
{
    /// <summary>
    /// WebUrl here is a much shorter pattern than Android's, which also accepts non-ASCII (IRI)
    /// host names, so some addresses a device accepts fail to match here.
    /// </summary>
    public static class Patterns
    {
        /// <summary>
        /// A web URL: optional http/https scheme, a host name with a dot, localhost or an IPv4
        /// address, optional port, then optional path, query and fragment, no spaces.
        /// </summary>
        public static readonly Java.Util.Regex.Pattern WebUrl = new Java.Util.Regex.Pattern(@"(?:https?://)?(?:[a-z0-9-]+(?:\.[a-z0-9-]+)+|localhost)(?::\d{1,5})?(?:[/?#]\S*)?");
    }

    public enum ComplexUnitType
    {
        Sp = 2,
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        /// <summary>
        /// Black and White are both the struct's default value here, so they are equal; on Android
        /// they are opaque black and opaque white.
        /// </summary>
        public static readonly Color Black = new Color();
        public static readonly Color White = new Color();
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly System.Uri uri;

        Uri(string uriString)
        {
            this.uri = new System.Uri(uriString);
        }

        /// <summary>
        /// Unlike Android's Uri.Parse, which does not check its input, this builds a System.Uri at
        /// once and so throws on a relative or malformed string.
        /// </summary>
        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public string Path
        {
            get { return this.uri.LocalPath; }
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public string GetString(string key)
        {
            return this.Values.TryGetValue(key, out string value) ? value : null;
        }
    }

    public enum BuildVersionCodes
    {
        Honeycomb = 11,
        M = 23,
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt
            {
                // Always reports M (23), whatever system runs the code; on a device this is the
                // platform's real API level.
                get { return BuildVersionCodes.M; }
            }
        }
    }

    public static class Environment
    {
        /// <summary>
        /// External storage is the device's folder.
        /// </summary>
        public static Java.IO.File ExternalStorageDirectory
        {
            get { return new Java.IO.File(Device.Current.Folder); }
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024,
    }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
    }

    public class Resources : Java.Lang.Object
    {
        public string GetString(int id)
        {
            string name = Device.ResourceName("String", id);
            // A name with no string in Strings.xml makes First throw InvalidOperationException,
            // where Android throws Resources.NotFoundException.
            return (string)Device.ResourceXml("values", "Strings.xml").Elements("string").First(s => (string)s.Attribute("name") == name);
        }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";

        internal readonly Device Host = Device.Current;

        public Resources Resources { get; } = new Resources();

        public object GetSystemService(string name)
        {
            // Only the layout inflater service is known here; every other name gives null, where a
            // device returns the named service.
            return name == LayoutInflaterService ? new LayoutInflater() : null;
        }

        /// <summary>
        /// Preferences are kept in the device's folder, one file a name, a "key=value" line a key.
        /// </summary>
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return new SharedPreferences(Path.Combine(this.Host.Folder, name + ".prefs"));
        }
    }

    public enum FileCreationMode
    {
        Private = 0,
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 268435456,
    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        bool Commit();
    }

    class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        readonly string path;
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        internal SharedPreferences(string path)
        {
            this.path = path;
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    string[] pair = line.Split('=', 2);
                    this.values[pair[0]] = pair[1];
                }
            }
        }

        public bool GetBoolean(string key, bool defValue)
        {
            return this.values.TryGetValue(key, out string value) ? bool.Parse(value) : defValue;
        }

        public ISharedPreferencesEditor Edit()
        {
            // The editor is the preferences object itself, so PutBoolean is seen by GetBoolean
            // before Commit; on Android, edits stay in the editor until commit or apply.
            return this;
        }

        public ISharedPreferencesEditor PutBoolean(string key, bool value)
        {
            this.values[key] = value.ToString();
            return this;
        }

        public bool Commit()
        {
            File.WriteAllLines(this.path, this.values.Select(pair => pair.Key + "=" + pair.Value));
            return true;
        }
    }

    public class Intent : Java.Lang.Object
    {
        public string Action { get; private set; }
        public Bundle Extras { get; private set; }

        public Intent SetAction(string action)
        {
            this.Action = action;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            // Flags are ignored here; on Android NewTask starts the activity in a new task.
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            this.Extras = this.Extras ?? new Bundle();
            this.Extras.Values[name] = value;
            return this;
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public string Label { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Context
    {
        public static Context Context
        {
            get { return Device.Current.App; }
        }
    }

    public class Activity : Context
    {
        View content;
        internal readonly Menu Menu = new Menu();
        internal bool Finishing;

        public Intent Intent { get; set; }
        public ActionBar ActionBar { get; } = new ActionBar();
        public Window Window { get; } = new Window();

        public MenuInflater MenuInflater
        {
            get { return new MenuInflater(); }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu)
        {
            return true;
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }

        public virtual void OnBackPressed()
        {
            this.Finish();
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public void Finish()
        {
            this.Finishing = true;
        }

        internal void PerformCreate()
        {
            this.OnCreate(null);
        }

        internal void PerformResume()
        {
            this.OnResume();
            Device.Print("activity", this.GetType().Name + " resumed");
        }

        internal void PerformPause()
        {
            this.OnPause();
            Device.Print("activity", this.GetType().Name + " paused");
        }

        internal void PerformCreateOptionsMenu()
        {
            // The menu is printed even when OnCreateOptionsMenu returns false; Android shows no
            // menu then.
            this.OnCreateOptionsMenu(this.Menu);
            if (this.Menu.Items.Count > 0)
            {
                Device.Print("menu", string.Join(" | ", this.Menu.Items.Select(i => i.TitleFormatted.ToString())));
            }
        }

        public void SetContentView(int layoutResID)
        {
            this.SetContentView(new LayoutInflater().Inflate(layoutResID, null));
        }

        public void SetContentView(View view)
        {
            this.content = view;
            foreach (View each in view.All())
            {
                Device.Print("view", each.Describe());
            }
        }

        /// <summary>
        /// Searches the content view and the action bar's custom view.
        /// </summary>
        public T FindViewById<T>(int id) where T : View
        {
            return (T)this.Views().FirstOrDefault(v => v.Id == id);
        }

        internal IEnumerable<View> Views()
        {
            return (this.content?.All() ?? Enumerable.Empty<View>()).Concat(this.ActionBar.CustomView?.All() ?? Enumerable.Empty<View>());
        }

        public void RunOnUiThread(Action action)
        {
            this.Host.RunOnUiThread(action);
        }

        public void StartActivity(Intent intent)
        {
            // Only the action is passed on; extras and flags set on the intent are not used here.
            this.Host.OpenSystemScreen(intent.Action);
        }
    }

    public class ActionBar : Java.Lang.Object
    {
        internal View CustomView;

        /// <summary>
        /// These display options do nothing here; on Android they show or hide the home icon, the
        /// custom view and the title.
        /// </summary>
        public void SetDisplayShowHomeEnabled(bool showHome)
        {
        }

        public void SetDisplayShowCustomEnabled(bool showCustom)
        {
        }

        public void SetDisplayShowTitleEnabled(bool showTitle)
        {
        }

        public void SetCustomView(View view, LayoutParams layoutParams)
        {
            this.CustomView = view;
        }

        public class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height)
            {
            }
        }
    }

    public enum ProgressDialogStyle
    {
        Spinner = 0,
    }

    public class ProgressDialog : Java.Lang.Object
    {
        string message;
        bool showing;

        public ProgressDialog(Context context)
        {
        }

        public void SetCancelable(bool flag)
        {
        }

        public void SetProgressStyle(ProgressDialogStyle style)
        {
        }

        public void SetMessage(string message)
        {
            this.message = message;
        }

        public void Show()
        {
            this.showing = true;
            Device.Print("dialog", this.message);
        }

        public void Dismiss()
        {
            if (this.showing)
            {
                this.showing = false;
                Device.Print("dialog", "dismissed");
            }
        }

        public void Hide()
        {
            // Hide here dismisses the dialog and prints that it was dismissed; on Android hide
            // only hides it, and Show can bring it back.
            this.Dismiss();
        }
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
        }

        public int Id { get; set; }
        /// <summary>
        /// Alpha starts at 0 here; an Android view starts fully opaque, at 1.
        /// </summary>
        public float Alpha { get; set; }

        public event EventHandler<KeyEventArgs> KeyPress;

        public void SetBackgroundColor(Color color)
        {
        }

        internal void RaiseKey(KeyEventActions action, Keycode keyCode)
        {
            this.KeyPress?.Invoke(this, new KeyEventArgs(keyCode, new KeyEvent(action)));
        }

        internal virtual IEnumerable<View> All()
        {
            yield return this;
        }

        internal string Name
        {
            get { return this.Id == 0 ? this.GetType().Name : Device.ResourceName("Id", this.Id); }
        }

        internal virtual string Describe()
        {
            return this.GetType().Name + (this.Id == 0 ? "" : " #" + this.Name);
        }

        public class KeyEventArgs : EventArgs
        {
            internal KeyEventArgs(Keycode keyCode, KeyEvent keyEvent)
            {
                this.KeyCode = keyCode;
                this.Event = keyEvent;
            }

            public bool Handled { get; set; }
            public Keycode KeyCode { get; }
            public KeyEvent Event { get; }
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public void AddView(View child)
        {
            this.children.Add(child);
        }

        internal override IEnumerable<View> All()
        {
            return base.All().Concat(this.children.SelectMany(c => c.All()));
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int WrapContent = -2;
        }
    }

    public class KeyEvent : Java.Lang.Object
    {
        internal KeyEvent(KeyEventActions action)
        {
            this.Action = action;
        }

        public KeyEventActions Action { get; }
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
    }

    public enum Keycode
    {
        Enter = 66,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 128,
    }

    public class Window : Java.Lang.Object
    {
        public void AddFlags(WindowManagerFlags flags)
        {
        }
    }

    /// <summary>
    /// Builds views from Resources/layout: the element name gives the view type, "@+id/NAME" the
    /// id Resource.Id.NAME.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        public View Inflate(int resource, ViewGroup root)
        {
            // The root argument is ignored and the new view is returned unattached, where Android
            // adds the inflated view to a non-null root and returns the root.
            return Build(Device.ResourceXml("layout", Device.ResourceName("Layout", resource) + ".axml"));
        }

        static View Build(XElement element)
        {
            var type = typeof(View).Assembly.GetTypes().First(t => t.Name == element.Name.LocalName && typeof(View).IsAssignableFrom(t));
            var view = (View)Activator.CreateInstance(type, Android.App.Application.Context);
            string id = (string)element.Attribute(Device.AndroidXml + "id");
            if (id != null)
            {
                view.Id = Device.ResourceId("Id", id.Substring(id.IndexOf('/') + 1));
            }
            foreach (XElement child in element.Elements())
            {
                ((ViewGroup)view).AddView(Build(child));
            }
            return view;
        }
    }

    public interface IMenu
    {
        IMenuItem Add(Java.Lang.ICharSequence title);
    }

    public interface IMenuItem
    {
        Java.Lang.ICharSequence TitleFormatted { get; }
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetTitle(string title);
    }

    class Menu : IMenu
    {
        internal readonly List<IMenuItem> Items = new List<IMenuItem>();

        public IMenuItem Add(Java.Lang.ICharSequence title)
        {
            var item = new MenuItem { TitleFormatted = title };
            this.Items.Add(item);
            return item;
        }
    }

    class MenuItem : IMenuItem
    {
        public Java.Lang.ICharSequence TitleFormatted { get; set; }

        public IMenuItem SetIcon(int iconRes)
        {
            // The icon is ignored; only titles are kept and printed.
            return this;
        }

        public IMenuItem SetTitle(string title)
        {
            this.TitleFormatted = new Java.Lang.String(title);
            return this;
        }
    }

    /// <summary>
    /// Adds the items of a Resources/menu file, by their android:title.
    /// </summary>
    public class MenuInflater : Java.Lang.Object
    {
        public void Inflate(int menuRes, IMenu menu)
        {
            foreach (XElement item in Device.ResourceXml("menu", Device.ResourceName("Menu", menuRes) + ".xml").Elements("item"))
            {
                menu.Add(new Java.Lang.String((string)item.Attribute(Device.AndroidXml + "title")));
            }
        }
    }
}

namespace Android.Views.Animations
{
}

namespace Android.Views.InputMethods
{
}

namespace Android.Database.Sqlite
{
}

namespace Android.Locations
{
}

namespace Android.Widget
{
    public class TextView : View
    {
        string text = "";

        public TextView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Text set by the app's code is printed; the user's typing is not.
        /// </summary>
        public string Text
        {
            get { return this.text; }
            set
            {
                this.text = value;
                Device.Print("text " + this.Name, value);
            }
        }

        internal void SetTextFromUser(string value)
        {
            this.text = value;
        }

        public void SetTextColor(Color color)
        {
        }

        public void SetTextSize(Android.Util.ComplexUnitType unit, float size)
        {
        }

        internal override string Describe()
        {
            return base.Describe() + " \"" + this.text + "\"";
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }
    }

    public enum Orientation
    {
        Vertical = 1,
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public Orientation Orientation { get; set; }
    }

    public enum ToastLength
    {
        Short = 0,
    }

    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            Device.Print("toast", this.text);
        }
    }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool AllowFileAccess { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        /// <summary>
        /// DefaultFontSize starts at 0 and LoadsImagesAutomatically at false here; Android's
        /// defaults are 16 and true.
        /// </summary>
        public int DefaultFontSize { get; set; }
        public bool LoadsImagesAutomatically { get; set; }
        public bool SupportZoom { get; private set; }
        public PluginState Plugins { get; private set; }

        public void SetSupportZoom(bool support)
        {
            this.SupportZoom = support;
        }

        public void SetPluginState(PluginState state)
        {
            this.Plugins = state;
        }

        public enum PluginState
        {
            On = 0,
        }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            return false;
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual void OnLoadResource(WebView view, string url)
        {
        }
    }

    public class WebChromeClient : Java.Lang.Object
    {
    }

    /// <summary>
    /// Keeps the address and history of what it is asked to load and prints each load; it fetches
    /// and renders nothing.
    /// </summary>
    public class WebView : View
    {
        readonly List<(string Url, string Shown)> history = new List<(string Url, string Shown)>();
        int current = -1;

        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();
        internal WebViewClient Client { get; private set; } = new WebViewClient();
        WebChromeClient chromeClient;

        public string Url
        {
            get { return this.current < 0 ? null : this.history[this.current].Url; }
        }

        public void SetWebViewClient(WebViewClient client)
        {
            this.Client = client;
        }

        public void SetWebChromeClient(WebChromeClient client)
        {
            this.chromeClient = client;
        }

        /// <summary>
        /// Null is ignored; "" blanks the page and keeps the address and history; loading the
        /// current address again reloads it without a new history entry.
        /// </summary>
        public void LoadUrl(string url)
        {
            if (url == "")
            {
                Device.Print("page", "blank");
            }
            else if (url != null)
            {
                this.Load(url, url);
            }
        }

        /// <summary>
        /// The HTML is saved to a file in the device's folder so that it can be opened.
        /// </summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            this.Load(baseUrl, "html " + data.Length + " chars, saved to " + Device.Current.SavePage(data));
        }

        void Load(string url, string shown)
        {
            if (this.current < 0 || this.history[this.current] != (url, shown))
            {
                this.history.RemoveRange(this.current + 1, this.history.Count - this.current - 1);
                this.history.Add((url, shown));
                this.current++;
            }
            this.Show();
        }

        void Show()
        {
            string url = this.Url;
            Device.Print("page", this.history[this.current].Shown);
            Device.Current.Post(() =>
            {
                this.Client.OnLoadResource(this, url);
                this.Client.OnPageFinished(this, url);
            });
        }

        public bool CanGoBack()
        {
            return this.current > 0;
        }

        public void GoBack()
        {
            if (this.CanGoBack())
            {
                this.current--;
                this.Show();
            }
        }
    }
}
