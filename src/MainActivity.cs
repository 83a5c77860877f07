/*
 * Runs a single-screen browser that reads web pages aloud. A WebView shows the page, the address
 * field loads typed URLs or searches, and the options menu switches sites, shows generated pages
 * and controls speech. On Play, getText downloads the current URL again and StripHTML turns it
 * into plain text. A site-specific slice of that text, capped at the engine's maximum input
 * length, is kept in WebPageString and synthesized to a wav file by TextToSpeech_Android, which
 * shares the MediaPlayer, progress dialog and Stop item; Pause, Stop, Settings and the error
 * handlers reset that shared state. The nested HybridWebViewClient handles hybrid: links and keeps
 * the address field in step with the loaded URL.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Util;
using Android.Webkit;
using Android.Views;       
using Android.Views.InputMethods;
using System.Threading.Tasks;
using Android.Content;
using SharpShowcaseView;
using SharpShowcaseView.Targets;
using Android.Content.PM;
using Android.Media;
using Android.Speech.Tts;
using Android.Support.V4.View;
using System.Text.RegularExpressions;
using Android.Graphics;
using Android.Gms.Ads;
using NorraLor;

namespace Draverel
{
	/// <summary>
	/// Because orientation and screen size changes are declared here, rotation calls
	/// OnConfigurationChanged instead of recreating the activity, so the page and any playback
	/// carry on.
	/// </summary>
	[Activity (MainLauncher=true,
		Theme="@style/Theme.AppCompat",
		ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class MainActivity : Activity, IOnShowcaseEventListener
	{
        /// <summary>
        /// Static so the nested HybridWebViewClient can write the current address into the field
        /// through MainActivity.edittext.
        /// </summary>
        protected static EditText edittext;
        protected static WebView webView;
        protected static ImageView readButton;
        private const string MY_AD_UNIT_ID = "ca-app-pub-7349126561016995/1170354060";
        /// <summary>
        /// Matches a '&lt;' through the next '&gt;' with no '&gt;' in between.
        /// </summary>
        private const string HTML_TAG_PATTERN = "<[^>]*>";
        /// <summary>
        /// Character offsets into the stripped page text where reading starts in the matching site
        /// branch of getText; START_POSITION serves any page that no branch matches.
        /// </summary>
        private const int REUTERS_START_POSITION = 31;
        private const int START_POSITION = 34;
        private const int CNN_START_POSITION = 300;
        private const int JW_START_POSITION = 960;
        private const string FILENAME = "/wpta_tts.wav";

		protected TextToSpeech_Android speak;
		protected MediaPlayer mPlayer;
		protected IMenuItem actionStop;
		protected IMenuItem actionItem;
		protected Android.App.ProgressDialog mProgressDialog;
        /// <summary>
        /// Upper bound for the text kept for synthesis; every trimming branch in getText ends at or
        /// before this offset, so the request fits the engine's input limit.
        /// </summary>
        protected int END_POSITION = TextToSpeech.MaxSpeechInputLength;
        /// <summary>
        /// Opacity applied by DimView: one tenth of full.
        /// </summary>
        static float ALPHA_DIM_VALUE = 0.1f;
        protected ManualResetEvent allDone = new ManualResetEvent(false);         
        /// <summary>
        /// Mirrors the FIRST_TIME preference read in OnCreateOptionsMenu.
        /// </summary>
        private bool firstTime = true;
        private InterstitialAd interstitial;
        protected Button buttonBlocked;
        protected Model1 model;
        protected string _SavedURL;

        private string WebPageString = "";  //Web page string for output as raw text masked to starting and stopping points
        private string RawText = ""; //Raw text from web page before HTML is stripped


        public MainActivity()
            : base()
        {
            
        }

        protected override void OnPause()
        {
            base.OnPause();

            if (speak != null)
            {
                // While synthesized audio is playing, leaving the activity pauses playback
                // (argument 1, as the Pause button uses) and keeps the page, so there is nothing to
                // reload. Otherwise the URL is remembered and the WebView is blanked, and OnResume
                // reloads it.
                if ((speak.Processed == true) && (mPlayer != null) && (mPlayer.IsPlaying == true))
                {
                    speak.playMediaPlayer(1);
                    mProgressDialog.Dismiss();
                    _SavedURL = null;
                }
                else
                {                    
                    _SavedURL = webView.Url;
                    webView.LoadUrl("");
                }
            }
            else
            {
                _SavedURL = webView.Url;
                webView.LoadUrl("");

            }

        }

        protected override void OnResume()
        {
            base.OnResume();

            // Reloads the address saved in OnPause when it blanked the page. Every branch of OnPause
            // sets _SavedURL; it is null on the first start and when the page was kept.
            if (_SavedURL != null)
            {
                webView.LoadUrl(_SavedURL);
            }
        }

        /// <summary>
        /// Builds the UI: the action bar with a custom view, the interstitial ad, the player and
        /// dialog later shared with the speech helper, the WebView and the address field's key
        /// handler. The menu and the speech helper are created later, in OnCreateOptionsMenu.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);


            // Set our view from the "main" layout resource
            SetContentView(Resource.Layout.Main);
            ActionBar.SetDisplayShowHomeEnabled(false);
            ActionBar.SetDisplayShowCustomEnabled(true);
            ActionBar.SetDisplayShowTitleEnabled(false);
           
            // The listener attached below shows the ad as soon as it finishes loading.
            this.interstitial = new InterstitialAd(this);
            this.interstitial.AdUnitId = MY_AD_UNIT_ID;

            this.interstitial.LoadAd(new AdRequest.Builder().Build());
            this.interstitial.AdListener = new DraverelAddListner(interstitial);
            LayoutInflater inflator = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
            View templateview = inflator.Inflate(Resource.Layout.CustomActionBar, null);

            // Created once and shared: the speech helper, Play, Pause and StopSpeaking all act on
            // this player, and StopSpeaking resets it instead of replacing it.
            mPlayer = new MediaPlayer();
			mProgressDialog = new Android.App.ProgressDialog (this);
			// Not cancelable, so it stays up until code dismisses or hides it, as Pause and the
			// error handlers do.
			mProgressDialog.SetCancelable (false);
			mProgressDialog.SetProgressStyle (Android.App.ProgressDialogStyle.Spinner);
			mProgressDialog.SetMessage ("Creating wav file. Please wait.");

            ActionBar.SetCustomView(templateview, new ActionBar.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));
            
            webView = FindViewById<WebView>(Resource.Id.webivew_result);
            webView.Settings.SetSupportZoom(true);
            webView.SetBackgroundColor(Color.White);
            webView.Settings.JavaScriptEnabled = true;
   
            // File access is off, so pages cannot open local files; the About and reading pages
            // are passed in as strings through LoadDataWithBaseURL instead.
            webView.Settings.AllowFileAccess = false;
            webView.Settings.AllowFileAccessFromFileURLs = false;
            webView.Settings.AllowUniversalAccessFromFileURLs = false;
            webView.Settings.DefaultFontSize = 15;
            webView.Settings.LoadsImagesAutomatically = true;
            webView.Settings.SetPluginState(WebSettings.PluginState.On);
            webView.SetWebChromeClient(new WebChromeClient());
            // Intercepts hybrid: links and updates the address field as resources load.
            webView.SetWebViewClient(new HybridWebViewClient());
            webView.LoadUrl("http://bloomberg.com");

            edittext = FindViewById<EditText>(Resource.Id.editText1);
            
            // Handled starts false so keys other than Enter still reach the field as typing; only
            // the Enter key-down is consumed.
            edittext.KeyPress += (object sender, View.KeyEventArgs e) => {
                e.Handled = false;

                if ((e.Event.Action == KeyEventActions.Down) && (e.KeyCode == Keycode.Enter))
                {
                    string searchString;

                    if ((edittext.Text.LastIndexOf("http://") == -1) && (edittext.Text.LastIndexOf("https://") == -1))
                    {
                        searchString = "http://" + edittext.Text;
                    }
                    else
                    {
                        searchString = edittext.Text;
                    }

                        
                    // Text that fails the platform's web URL pattern is sent to Google as a
                    // search, using the typed text, URL-encoded, as the query.
                    if (Android.Util.Patterns.WebUrl.Matcher(searchString).Matches())
                    {
                        webView.LoadUrl(searchString);
                    }
                    else
                    {
                        webView.LoadUrl("https://www.google.com/search?q=" + WebUtility.UrlEncode(edittext.Text));
                    }

                    e.Handled = true;
                }
               

              };

        }

        /// <summary>
        /// Dims the view to ALPHA_DIM_VALUE; before Honeycomb the view is left unchanged, since the
        /// Alpha property needs API level 11.
        /// </summary>
        static void DimView(View view)
        {
            if (IsHoneycombOrAbove())
            {
                view.Alpha = ALPHA_DIM_VALUE;
            }
        }

        public static bool IsHoneycombOrAbove()
        {
            return Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb;
        }
        /// <summary>
        /// Only passes the change on; with ConfigurationChanges set, the activity instance, the
        /// WebView page and the player survive rotation.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }
        /// <summary>
        /// Shows the interstitial only when it has finished loading; otherwise the call does
        /// nothing.
        /// </summary>
        public void displayInterstitial()
        {
            if (this.interstitial.IsLoaded)
            {
                this.interstitial.Show();
            }
        }

		//menu
		public override bool OnCreateOptionsMenu(IMenu menu)
		{		
            // Items are added by title, and OnOptionsItemSelected dispatches by comparing these
            // exact strings, so a title changed here must change there too.
            var playButton = menu.Add(new Java.Lang.String("Play Button"));
            var pauseButton = menu.Add(new Java.Lang.String("Pause Button"));
            // Kept in a field because the error handlers set its title and icon back to their
            // defaults.
            actionStop = menu.Add (new Java.Lang.String ("Stop Button"));
            var baseballBlogCom = menu.Add(new Java.Lang.String("Amerikanki Blog"));
            var bloombergBusiness = menu.Add(new Java.Lang.String("Bloomberg Business"));
            var cnnCom = menu.Add(new Java.Lang.String("CNN"));
            var googleCom = menu.Add(new Java.Lang.String("Google"));
            var handelsblattCom = menu.Add(new Java.Lang.String("Handelsblatt"));
            var reutersEuropeCom = menu.Add(new Java.Lang.String("Reuters UK"));
            var reutersCom = menu.Add(new Java.Lang.String("Reuters US"));
            var wikiCom = menu.Add(new Java.Lang.String("Wikipedia"));
            var readTablet = menu.Add(new Java.Lang.String("What I'm Reading"));
            var setting = menu.Add(new Java.Lang.String("Settings"));
            actionItem = menu.Add(new Java.Lang.String("About Draverel"));

            // Created here because it takes the Stop item, which exists only after the lines
            // above; ShowHelp and Play rebuild it with the same arguments when it is null.
            speak = new TextToSpeech_Android(mPlayer, mProgressDialog, actionStop);

            MenuItemCompat.SetShowAsAction(actionItem, MenuItemCompat.ShowAsActionWithText);  
            MenuItemCompat.SetShowAsAction(playButton, MenuItemCompat.ShowAsActionAlways);
            MenuItemCompat.SetShowAsAction(pauseButton, MenuItemCompat.ShowAsActionAlways);  
            MenuItemCompat.SetShowAsAction(actionStop, MenuItemCompat.ShowAsActionAlways);
            MenuItemCompat.SetShowAsAction(setting, MenuItemCompat.ShowAsActionWithText);          
            MenuItemCompat.SetShowAsAction(baseballBlogCom, MenuItemCompat.ShowAsActionWithText);
            MenuItemCompat.SetShowAsAction(readTablet, MenuItemCompat.ShowAsActionWithText);
            MenuItemCompat.SetShowAsAction(wikiCom, MenuItemCompat.ShowAsActionWithText);
            MenuItemCompat.SetShowAsAction(reutersEuropeCom, MenuItemCompat.ShowAsActionWithText);
            MenuItemCompat.SetShowAsAction(reutersCom, MenuItemCompat.ShowAsActionWithText);
            MenuItemCompat.SetShowAsAction(cnnCom, MenuItemCompat.ShowAsActionWithText);
            MenuItemCompat.SetShowAsAction(googleCom, MenuItemCompat.ShowAsActionWithText);       
            MenuItemCompat.SetShowAsAction(bloombergBusiness, MenuItemCompat.ShowAsActionWithText);
            MenuItemCompat.SetShowAsAction(handelsblattCom, MenuItemCompat.ShowAsActionWithText);

            actionItem.SetIcon(Android.Resource.Drawable.IcMenuHelp);
            playButton.SetIcon(Android.Resource.Drawable.IcMediaPlay);
            pauseButton.SetIcon(Android.Resource.Drawable.IcMediaPause);
            actionStop.SetIcon(Android.Resource.Drawable.IcMediaStop);

			// Items from the menu resource are inflated into the same menu alongside the ones
			// added above.
			MenuInflater.Inflate (Resource.Menu.main_options_menu, menu);

            //Display help at first startup of app
            var prefs = Android.App.Application.Context.GetSharedPreferences("Draverel", FileCreationMode.Private);

            // Defaults to true, so a missing preference counts as the first run.
            this.firstTime = prefs.GetBoolean("FIRST_TIME", true);

            //Set Tooltip for first run
            if (this.firstTime == true)
            {
                // The flag is cleared before the help is shown, so the help appears on one start
                // only, even if it is closed early; Commit writes the change synchronously.
                var editor = prefs.Edit();
                editor.PutBoolean("FIRST_TIME", false);
                editor.Commit();

                // A black, empty page sits behind the overlay; OnShowcaseViewHide restores the
                // white background and loads the home page.
                webView.SetBackgroundColor(Color.Black);
                webView.LoadUrl("");
                ShowHelp();
            }

            return true;
        }
        /// <summary>
        /// Points a showcase overlay at the action bar's overflow button and speaks its text aloud.
        /// It has no button and closes on a click outside; because the activity is its listener,
        /// closing it runs OnShowcaseViewHide.
        /// </summary>
        public void ShowHelp()
        {
            ShowcaseView.ConfigOptions co = new ShowcaseView.ConfigOptions();
            co.HideOnClickOutside = true;
            co.NoButton = true;

            var target = new ActionViewTarget(this, ActionViewTarget.Type.Overflow);
            ShowcaseView sv = ShowcaseView.InsertShowcaseView(
                target,
                this,
                NorraLor.Resource.String.demoViewStructureTitle,
                NorraLor.Resource.String.demoShowcaseView1,
                co);
            sv.Activated = true;

            sv.SetOnShowcaseEventListener(this);
            sv.AnimateGesture(1000,200, 200, 200);

            // Rebuilds the helper if Settings cleared it, so the help text can still be spoken.
            if (speak == null)
            {
                speak = new TextToSpeech_Android(mPlayer, mProgressDialog, actionStop);
            }

            speak.Speak(this.Resources.GetString(NorraLor.Resource.String.demoShowcaseView1));
        }

 

        /// <summary>
        /// Undoes the first-run setup: white background and the home page again.
        /// </summary>
        public void OnShowcaseViewHide(ShowcaseView showcaseView)
        {

            webView.SetBackgroundColor(Color.White);
            webView.LoadUrl("http://bloomberg.com");

            if (IsHoneycombOrAbove()) { };
        }

        public void OnShowcaseViewDidHide(ShowcaseView showcaseView)
        {
        }
        public void OnShowcaseViewShow(ShowcaseView showcaseView)
        {
        }

        private async Task CallgetText()
        {
            await getText(webView.Url.ToString());
        }

		//Menu Options Handler
		public override bool OnOptionsItemSelected (IMenuItem item)
		{
            // Items are matched by title. The first three checks are separate ifs; from Pause
            // onward the checks form an else-if chain, so at most one of those branches runs. Most
            // branches start a thread that only posts the work back to the UI thread, so the
            // action runs after this handler returns. Any exception lands in the catch at the end,
            // which resets speech state.
            try
            {
                if (item.TitleFormatted.ToString() == "About Draverel")
                {
                    var razorView = new RazorView();
                    razorView.Model = this.model;
                    string page = razorView.GenerateString();

                    new Thread(new ThreadStart(delegate
                    {

                        // The asset base lets relative references in the generated HTML resolve to
                        // files packaged with the app.
                        RunOnUiThread(() => webView.LoadDataWithBaseURL("file:///android_asset/", page, "text/html", "UTF-8", null));
                    })).Start();
                }
                if (item.TitleFormatted.ToString() == "What I'm Reading")
                {
                    // WebPageString is filled only by getText, so this shows the text last
                    // prepared for Play, or a notice if Play has produced none.
                    if (WebPageString != "")
                    {
                        this.model = new Model1 { Text = WebPageString };

                        var razorView = new RazorReading();
                        razorView.Model = this.model;
                        string page = razorView.GenerateString();

                        new Thread(new ThreadStart(delegate
                        {

                            RunOnUiThread(() => webView.LoadDataWithBaseURL("file:///android_asset/", page, "text/html", "UTF-8", null));
                        })).Start();
                    }
                    else
                    {
                        new Thread(new ThreadStart(delegate
                        {

                            RunOnUiThread(() => Toast.MakeText(this, "Nothing to read.", ToastLength.Short).Show());
                        })).Start();
                    }
                }    

                if (item.TitleFormatted.ToString() == "Play Button")
                {
                    // Play does nothing while audio is already playing.
                    if (mPlayer.IsPlaying == false)
                    {
                        // Keeps the screen awake from this point on, so the display does not time
                        // out during playback.
                        Window.AddFlags(WindowManagerFlags.KeepScreenOn);

						if (speak == null) {
							speak = new TextToSpeech_Android (mPlayer, mProgressDialog, actionStop);
						}
                        
                           new Thread(new ThreadStart(delegate
                          {
                              RunOnUiThread(async () =>
                              {
                                try
                                {
                                    // Clears the previous article so stale text is never
                                    // synthesized if extraction produces nothing. The page is
                                    // fetched without blocking the UI thread.
                                    WebPageString = "";
                                    await getText(webView.Url.ToString());

                                    var myTTS = new Dictionary<string, string>();
                                    // The utterance ID tags the synthesis request passed to
                                    // SynToFile.
                                    const string ttsID = "wpta";
                                    myTTS.Add("utteranceId", ttsID);
                                    // Every synthesis writes to the same fixed wav path at the
                                    // root of external storage.
                                    string path = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + FILENAME;

                                    // A fresh synthesis happens only when no processed audio
                                    // exists, nothing is playing and the page gave text to read.
                                    // The progress dialog shows only if the engine accepted the
                                    // request. Otherwise the existing file is resumed with
                                    // argument 0.
                                    if ((speak.Processed == false) && (mPlayer.IsPlaying == false))
                                    {
                                        if (WebPageString == "")
                                        {
                                            return;
                                        }
                                        if (speak.SynToFile(WebPageString, myTTS, path) == OperationResult.Success)
                                        {
                                              mProgressDialog.Show();
                                        }
                                    }
                                    else
                                    {
                                        speak.playMediaPlayer(0);
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    // Hides the dialog in case synthesis had started before the
                                    // failure, then shows the message.
                                    mProgressDialog.Hide();
                                    Toast.MakeText(this, ex.Message, ToastLength.Short).Show();

                                }


                              });
                          })).Start();
                        

                    }

                }

                //pause media
                if (item.TitleFormatted.ToString() == "Pause Button")
                {
                    if (speak != null)
                    {
                        // Dismissing the dialog here also clears it if a synthesis is still
                        // showing it.
                        speak.playMediaPlayer(1);
                        mProgressDialog.Dismiss();

                    }

                }
                //stop media
                else if (item.TitleFormatted.ToString() == "Stop Button")
                {
                    StopSpeaking();
                }

                /********** Menu Options Handler Controls **************/
				else if (item.TitleFormatted.ToString () == "Wikipedia")
				{
				
					// Each site shortcut follows the same pattern: a thread posts a LoadUrl call
					// to the UI thread.
					new Thread (new ThreadStart (delegate {		
					RunOnUiThread (() => webView.LoadUrl ("http://en.wikipedia.com"));	
					})) .Start();
			
				}
				else if (item.TitleFormatted.ToString () == "CNN")
				{
				new Thread (new ThreadStart (delegate {
				RunOnUiThread (() => webView.LoadUrl ("http://www.cnn.com"));	
				})) .Start();
				}
				else if (item.TitleFormatted.ToString () == "Reuters US")
				{
				new Thread (new ThreadStart (delegate {
				RunOnUiThread (() => webView.LoadUrl ("http://reuters.com"));	
				})) .Start();
				}
				else if (item.TitleFormatted.ToString () == "Reuters UK")
				{
				new Thread (new ThreadStart (delegate {
					RunOnUiThread (() => webView.LoadUrl ("http://uk.reuters.com"));	
				})) .Start();
				}
				else if (item.TitleFormatted.ToString () == "Google")
				{
				new Thread (new ThreadStart (delegate {
					RunOnUiThread (() => webView.LoadUrl ("http://www.google.com"));	
				})) .Start();
				}
				else if (item.TitleFormatted.ToString () == "Amerikanki Blog")
				{
				new Thread (new ThreadStart (delegate {
					RunOnUiThread (() => webView.LoadUrl ("http://en.amerikanki.com"));		
				})) .Start();
				}
				else if (item.TitleFormatted.ToString () == "Bloomberg Business")
				{			
					new Thread (new ThreadStart (delegate {
					RunOnUiThread (() => webView.LoadUrl ("http://bloomberg.com"));	})) .Start();
				
				}
				else if (item.TitleFormatted.ToString () == "Handelsblatt")
				{
					new Thread (new ThreadStart (delegate {		
					RunOnUiThread (() => webView.LoadUrl ("http://app.handelsblatt.com/bilder/"));
					})) .Start();

				}
				else if (item.TitleFormatted.ToString () == "Settings")
				{
				// Stops audio and drops the helper, so Play or ShowHelp builds a new one after the
				// user returns from the engine settings.
				StopSpeaking();
				speak = null;

					new Thread (new ThreadStart (delegate {		
					RunOnUiThread (() => {  

						Intent intent = new Intent();
						// Opens the system text-to-speech settings; NewTask starts them as a
						// separate task.
						intent.SetAction("com.android.settings.TTS_SETTINGS");
						intent.SetFlags(ActivityFlags.NewTask);
						StartActivity(intent);	
					});
					})) .Start();

				}

            }
            catch (System.Exception ex)
            {
                // Shows the error and returns speech to a stopped state: Processed is set false so
                // the next Play synthesizes again, and the Stop item gets its default title and
                // icon back.
                new Thread(new ThreadStart(delegate
                {
                    RunOnUiThread(() =>
                    {
                        Toast.MakeText(this, ex.Message, ToastLength.Short).Show();

                        if (speak != null)
                        {
                            speak.Processed = false;
                            speak.Stop();
                            actionStop.SetTitle("Stop Button");
                            actionStop.SetIcon(Android.Resource.Drawable.IcMediaStop);
                            mProgressDialog.Dismiss();

                        }



                    });
                })).Start();

            }

            // Returns true for every item, matched or not, marking the selection as handled.
            return true;
        }

        
		public override void OnBackPressed()
		{
			// Back walks the WebView history first and leaves the activity only when there is no
			// page to go back to.
			if (webView.CanGoBack())
			{
				webView.GoBack();
			}
			else
			{
				base.OnBackPressed();
			}
		}


        //Gets text to read from site
		private async Task getText(string url)
		{		
			// Downloads the URL with its own request, separate from the WebView, strips the HTML
			// and keeps a slice of the plain text in WebPageString. The slice is chosen by
			// substrings of the WebView's current URL rather than the url argument. Each branch
			// starts at a marker or a fixed offset and ends no later than END_POSITION. If the
			// text is shorter than a branch's start offset, Substring throws and the catch below
			// clears WebPageString.
			try
			{	
                HttpWebRequest requestReader = (HttpWebRequest)WebRequest.Create(url);
				requestReader.Method = "GET";

				using HttpWebResponse responseReader = (HttpWebResponse)await requestReader.GetResponseAsync();

				using StreamReader streamRead = new StreamReader (responseReader.GetResponseStream());

                //Retrieve full text from URL
                RawText = await streamRead.ReadToEndAsync();
                // RawText keeps the full download; only the stripped copy is trimmed below.
                WebPageString = StripHTML(RawText);

                if (WebPageString.Length > 0)
                {
                    if (webView.Url.ToString().Contains("cnn"))
                    {
                        if (WebPageString.Length > END_POSITION)
                        {
                            // STORY HIGHLIGHTS - CNN.com
                            if (WebPageString.IndexOf("STORY HIGHLIGHTS") > 0)
                            {
                                // Starts at the marker and ends at END_POSITION. Example: a marker
                                // at 500 keeps characters 500 up to END_POSITION. A marker at
                                // index 0 fails the > 0 test, so the fixed offset is used instead.
                                WebPageString = WebPageString.Substring(WebPageString.IndexOf("STORY HIGHLIGHTS"), END_POSITION - WebPageString.IndexOf("STORY HIGHLIGHTS"));
                            }
                            else
                            {
                                // Without the marker, reading starts at character
                                // CNN_START_POSITION (300).
                                WebPageString = WebPageString.Substring(CNN_START_POSITION, END_POSITION - CNN_START_POSITION);
                            }
                        }
                        else
                        {
                            // STORY HIGHLIGHTS - CNN.com
                            if (WebPageString.IndexOf("STORY HIGHLIGHTS") > 0)
                            {
                                // Shorter text is read from the marker to its end.
                                WebPageString = WebPageString.Substring(WebPageString.IndexOf("STORY HIGHLIGHTS"), WebPageString.Length - WebPageString.IndexOf("STORY HIGHLIGHTS"));
                            }
                            else
                            {
                                WebPageString = WebPageString.Substring(CNN_START_POSITION, WebPageString.Length - CNN_START_POSITION);
                            }
                        }

                    }
                    else
                    {
                        if (webView.Url.ToString().Contains("jw.org"))
                        {
                            //JW.org article page
                            if (WebPageString.Length > END_POSITION)
                            {
                                // Reads from the fixed offset JW_START_POSITION (960); in the
                                // shorter case, text under 960 characters throws into the catch
                                // below.
                                WebPageString = WebPageString.Substring(JW_START_POSITION, END_POSITION - JW_START_POSITION);
                            }
                            else
                            {
                                WebPageString = WebPageString.Substring(JW_START_POSITION, WebPageString.Length - JW_START_POSITION);
                            }
                        }
                        else
                        { // All others
                            if (webView.Url.ToString().Contains("reuters"))
                            {
                                // Reuters.com start after photo disclaimer - For Longer articles; Continue to NEXT Article limit
                                if ((WebPageString.LastIndexOf("Next Article") < END_POSITION) && (WebPageString.LastIndexOf("Next Article") > 0))
                                {
                                    // Example: "Next Article" last found at 2500 keeps characters
                                    // 31 to 2499, 2469 in all. The > 0 test treats a missing
                                    // marker (-1) as absent.
                                    WebPageString = WebPageString.Substring(REUTERS_START_POSITION, WebPageString.LastIndexOf("Next Article") - REUTERS_START_POSITION);
                                }
                                else
                                {
                                    if (WebPageString.Length > END_POSITION)
                                    {
                                        WebPageString = WebPageString.Substring(REUTERS_START_POSITION, END_POSITION - REUTERS_START_POSITION);
                                    }
                                    else
                                    {
                                        // Short pages end at the first "Tomcat"; when it is
                                        // absent, IndexOf gives -1, the length goes negative and
                                        // Substring throws into the catch below.
                                        WebPageString = WebPageString.Substring(REUTERS_START_POSITION, WebPageString.IndexOf("Tomcat") - REUTERS_START_POSITION);
                                    }
                                }
                            }
                            else
                            {
                                if (webView.Url.ToString().Contains("amerikanki"))
                                {
                                    if (WebPageString.Length > END_POSITION)
                                    {
                                        // Reading starts just past the first "Diet", the + 4
                                        // skipping its four letters; if it is absent, IndexOf
                                        // gives -1 and reading starts at offset 3.
                                        WebPageString = WebPageString.Substring(WebPageString.IndexOf("Diet") + 4, END_POSITION - (WebPageString.IndexOf("Diet") + 4));
                                    }
                                    else
                                    {
                                        WebPageString = WebPageString.Substring(WebPageString.IndexOf("Diet") + 4, WebPageString.Length - (WebPageString.IndexOf("Diet") + 4));
                                    }

                                }
                                else
                                {
                                    if (WebPageString.Length > END_POSITION)
                                    {
                                        // Any other site: from START_POSITION (34) up to
                                        // END_POSITION.
                                        WebPageString = WebPageString.Substring(START_POSITION, END_POSITION - START_POSITION);
                                    }
                                    else
                                    {
                                        // Example: 1000 characters of text yields characters 34 to
                                        // 999, 966 in all.
                                        WebPageString = WebPageString.Substring(START_POSITION, WebPageString.Length - START_POSITION);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A page with no text after stripping only shows a notice; WebPageString stays
                    // empty, so Play returns without synthesizing.
                    new Thread(new ThreadStart(delegate
                    {

                        RunOnUiThread(() => Toast.MakeText(this, "Nothing to read.", ToastLength.Short).Show());
                    })).Start();
                }
            }
			catch (SystemException ex)
			{
                // Nothing is read from a page that failed to load or trim.
                WebPageString = "";
                // Same reset as the catch in OnOptionsItemSelected, posted through RunOnUiThread.
                new Thread(new ThreadStart(delegate
                {

                    RunOnUiThread(() =>
                    {
                        Toast.MakeText(this, ex.Message, ToastLength.Short).Show();

                        if (speak != null)
                        {
                            speak.Processed = false;
                            speak.Stop();
                            actionStop.SetTitle("Stop Button");
                            actionStop.SetIcon(Android.Resource.Drawable.IcMediaStop);
                            mProgressDialog.Dismiss();

                        }



                    });
                })).Start();
			}

		}

        //Strip out all HTML leaving raw text for reading
		private static string StripHTML(string inputString)
		{            
            // Static, so the nested HybridWebViewClient can also strip the text it speaks.
            HtmlToText converter = new HtmlToText();
            // HTML_TAG_PATTERN removes any tag left in the converted text, such as one that was
            // written with entities in the page.
            return Regex.Replace(converter.Convert(inputString), HTML_TAG_PATTERN, string.Empty);

        }

		/// <summary>
		/// Stops and resets the shared player; when the helper exists, it also clears Processed and
		/// stops it, so the next Play synthesizes anew instead of resuming the old file. Reset
		/// returns the player to its idle state so it can be loaded again.
		/// </summary>
		public void StopSpeaking()
		{
			//If TTS has been created stop
			if(speak!= null)
			{
               speak.Processed = false;
               mPlayer.Stop();
               mPlayer.Reset();
               speak.Stop();
				
			}
			else
			{
				mPlayer.Stop();
				mPlayer.Reset();
			}

		}

        /// <summary>
        /// Interstitial listener that shows the ad as soon as it loads and records the load in
        /// loaded.
        /// </summary>
        public class DraverelAddListner : AdListener
        {
            InterstitialAd _interstitialAd;
            bool _loaded;

            public DraverelAddListner(InterstitialAd ad)
            {
                this._interstitialAd = ad;
            }

            public bool loaded
            {
                get { return this._loaded; }
                set { this._loaded = value; }
            }

            /// <summary>
            /// Runs when the ad request completes, so the ad appears right after the load started
            /// in OnCreate finishes, without a call to displayInterstitial.
            /// </summary>
            public override void OnAdLoaded()
            {
                this._loaded = true;
                this._interstitialAd.Show();
                base.OnAdLoaded();
            }
        }

	//Client for handling hybrid: URLs, speaking submitted text, stopping TTS and updating the address bar
        public class HybridWebViewClient : WebViewClient
        {      
            /// <summary>
            /// This client's own helper, built with no arguments and separate from the activity's,
            /// so a stop link only affects speech started by a submit link.
            /// </summary>
            private TextToSpeech_Android speak;

            public HybridWebViewClient()
            {
            }

            /// <summary>
            /// Only hybrid: links are handled here. Returning false lets the WebView load every
            /// other URL itself; returning true for each hybrid: link, whatever its action, keeps
            /// the WebView from navigating to it.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView webView, string url)
            {
                string scheme = "hybrid:";

                if (!url.StartsWith(scheme))
                {
                    return false;
                }

                // The action is the text between the scheme and the first '?'. Example:
                // hybrid:submit?intro=Hello gives the action submit, and parts[1] is intro=Hello.
                string[] parts = url.Substring(scheme.Length).Split('?');
                string action = parts[0];

                if (action == "submit")
                {
                    // Takes everything after the last intro=, the + 6 skipping those six
                    // characters; in the example this is Hello.
                    string introText = parts[1].Substring(parts[1].LastIndexOf("intro=") + 6);

                    if (speak == null)
                    {
                        speak = new TextToSpeech_Android();
                    }

                    speak.Speak(StripHTML(introText));

                }

                if ((action == "stop") && (speak != null))
                {
                    speak.Stop();
                }

                if (action == "close")
                {
                    // close leaves the rendered page for the home page.
                    webView.LoadUrl("http://bloomberg.com");
                }

                return true;
            }


            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
   
            }

            public override void OnLoadResource(WebView view, string url)
            {
                base.OnLoadResource(view, url);

                if (view.Url != null)
                {
                    if (view.Url.LastIndexOf("http://") > -1)
                    {
                        MainActivity.edittext.Text = view.Url.Substring(7);
                    }
                    else
                    {
                        if (view.Url.LastIndexOf("https://") > -1)
                        {
                            MainActivity.edittext.Text = view.Url.Substring(8);
                        }
                        else
                        {

                            MainActivity.edittext.Text = view.Url;

                        }
                    }

                }
            }

        }
    }
}
