/*
 * Wraps the Android speech engine and a MediaPlayer so text can be spoken or synthesized and then
 * played back from a fixed wav file. Text given to Speak before the engine exists is stored and
 * spoken from OnInit once initialization succeeds. When an utterance finishes, OnDone marks it
 * processed, loads the file into the player and starts it, dismissing the progress dialog. The
 * player's completion handler stops speech, resets the player and clears the processed flag, ready
 * for the next round.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Android.Content;
using Android.Speech.Tts;
using Java.Util;
using Android.Media;
using Android.Views;
using Android.App;
using Android.OS;
using Android.Net;
using Android.Webkit;

namespace Draverel
{

	public class TextToSpeech_Android : UtteranceProgressListener, TextToSpeech.IOnInitListener

	{

		TextToSpeech speaker;
		string toSpeak;
		WebView _WebView;
		ProgressDialog _ProgDiag;
		const string FILENAME = "/wpta_tts.wav" ;
		MediaPlayer mMediaPlayer;
		/// <summary>
		/// Set by OnDone when an utterance finishes, cleared when playback completes, and also
		/// writable through Processed.
		/// </summary>
		bool bProcessed = false;

		/// <summary>
		/// This object is passed as both init and progress listener, so OnInit, OnDone, OnStart and
		/// OnError all call back here.
		/// </summary>
		public TextToSpeech_Android(MediaPlayer mp, ProgressDialog pd, IMenuItem actionStop)
		{
			speaker = new TextToSpeech(Application.Context, this);
			speaker.SetOnUtteranceProgressListener(this);
			_ProgDiag = pd;
			mMediaPlayer = mp;
			mMediaPlayer.Completion += HandleCompletion;
		}

		/// <summary>
		/// Leaves every field null; Speak creates the engine on first use, but members touching the
		/// player or dialog need those set.
		/// </summary>
		public TextToSpeech_Android()
		{
		}
		/// <summary>
		/// Reset returns the player to idle, so initializeMediaPlayer must set the source and
		/// prepare again before the next Start.
		/// </summary>
		void HandleCompletion (object sender, EventArgs e)
		{
			speaker.Stop();
			mMediaPlayer.Reset();
			bProcessed = false;
		}
		protected override void Dispose(bool disposing)
		{
			speaker?.Stop();
			speaker?.Shutdown();
			mMediaPlayer?.Stop();
			mMediaPlayer?.Release();
			_ProgDiag?.Dismiss();
			base.Dispose(disposing);
		}

		/// <summary>
		/// With no engine yet, the text is only stored and OnInit speaks it after a successful
		/// start.
		/// </summary>
		public void Speak(string text)
		{
			toSpeak = text;
			if (speaker == null)
			{
				speaker = new TextToSpeech(Application.Context, this);
			}
			else
			{
				speaker.Speak(toSpeak, QueueMode.Flush, new Dictionary<String, String>());
			}
				}

		/// <summary>
		/// Fires for any finished utterance and always plays the file at FILENAME, so that file
		/// must hold what was synthesized.
		/// </summary>
		public override void OnDone(string utteranceId)
		{
			bProcessed = true;
			initializeMediaPlayer();
			playMediaPlayer(0); // 0=play, 1=pause
		}

		public MediaPlayer Player 
		{
			get
			{
				return mMediaPlayer;
			}
		}

		public bool Processed
		{
			get
			{
				return bProcessed;
			}
			set
			{
				bProcessed=value;
			}
		}
		public override void OnError(string utteranceID)
		{
		}

		public override void OnStart(string utteranceID)
		{
		}

		public void initializeMediaPlayer()
		{
			string path =Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + FILENAME  ;
			
			Android.Net.Uri myUri = Android.Net.Uri.Parse("file://" + path );
			
			mMediaPlayer.SetAudioStreamType(Android.Media.Stream.Music);
			try
			{
				// Android's SetDataSource and Prepare throw Java exceptions, which are no
				// SystemException; a failure here leaves the player unprepared, so the Start call
				// that follows may not play.
				mMediaPlayer.SetDataSource(Application.Context, myUri);
				mMediaPlayer.Prepare();
			}
			catch (Exception)
			{
				
			}
		}

		/// <summary>
		/// Only 0 starts and 1 pauses; any other value just dismisses the dialog.
		/// </summary>
		public void playMediaPlayer(int status)
		{
			_ProgDiag.Dismiss();
			if (status == 0)
				mMediaPlayer.Start();
			if (status == 1)
				mMediaPlayer.Pause();
		}

		public void Stop()
		{
			if (speaker != null)
				speaker.Stop();
		}
		public WebView GetWebView()
		{
			if (_WebView == null)
			{
				_WebView = new WebView(Application.Context);	
			}
			return _WebView;
		}

		public void GoBack()
		{
			if (_WebView != null)
				_WebView.GoBack();
		}

		public void Silence()
		{
			if (speaker != null)
			{
				// Flush drops queued speech before adding 1250 ms of silence.
				speaker.PlaySilence (1250, QueueMode.Flush, new Dictionary<String, String>());
			}
		}

		public bool isSpeaking ()
		{
			return speaker.IsSpeaking;
		}

		public OperationResult SynToFile (string text, Dictionary<string, string> hashTable, string filename)
		{
			try 
			{
				toSpeak = text;
				return speaker.SynthesizeToFile (text, hashTable, filename);
			}
			catch (SystemException) 
			{
				return OperationResult.Error;
			}
		}


		/// <summary>
		/// Only a Success status speaks; otherwise stored text stays pending.
		/// </summary>
		public void OnInit(OperationResult status)
		{
	        if (status.Equals(OperationResult.Success)) 
			{
				if (toSpeak != null)
					speaker.Speak(toSpeak, QueueMode.Flush, new Dictionary<String, String>());
				}
		}
	}
}
