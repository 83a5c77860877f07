// Stand-in for Android's text-to-speech engine (Android.Speech.Tts) and media player
// (Android.Media) on the console device: speech is printed, files are synthesized by Debian's
// espeak-ng, and playback takes the WAV file's length in real time.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Android.Content;
using Draverel;

namespace Android.Speech.Tts
{
    public enum OperationResult
    {
        Error = -1,
        Success = 0,
    }

    public enum QueueMode
    {
        Flush = 0,
    }

    public abstract class UtteranceProgressListener : Java.Lang.Object
    {
        public abstract void OnDone(string utteranceId);
        public abstract void OnError(string utteranceId);
        public abstract void OnStart(string utteranceId);
    }

    public class TextToSpeech : Java.Lang.Object
    {
        readonly Device host = Device.Current;
        UtteranceProgressListener listener;
        bool ready;

        /// <summary>
        /// The engine binds later, on the UI thread, and then reports that it is ready; until then
        /// it speaks nothing.
        /// </summary>
        public TextToSpeech(Context context, IOnInitListener listener)
        {
            this.host.Post(() =>
            {
                this.ready = true;
                listener.OnInit(OperationResult.Success);
            });
        }

        public static int MaxSpeechInputLength
        {
            get { return 4000; }
        }

        public bool IsSpeaking
        {
            // Always false here, even right after Speak; Android reports true while speech is
            // queued or playing.
            get { return false; }
        }

        public OperationResult SetOnUtteranceProgressListener(UtteranceProgressListener listener)
        {
            this.listener = listener;
            return OperationResult.Success;
        }

        public OperationResult Speak(string text, QueueMode queueMode, IDictionary<string, string> @params)
        {
            if (!this.ready)
            {
                return OperationResult.Error;
            }
            // Queue mode and params are ignored, and the progress listener hears nothing of spoken
            // text, where Android reports start and done for an utteranceId.
            Device.Print("tts", "speak " + text);
            return OperationResult.Success;
        }

        public OperationResult PlaySilence(long durationInMs, QueueMode queueMode, IDictionary<string, string> @params)
        {
            // No pause is queued here; on Android this queues silence of the given length.
            return OperationResult.Success;
        }

        public OperationResult Stop()
        {
            Device.Print("tts", "stop");
            return OperationResult.Success;
        }

        public void Shutdown()
        {
        }

        /// <summary>
        /// espeak-ng writes the WAV off the UI thread; the listener hears of it only when the
        /// params name an utteranceId.
        /// </summary>
        public OperationResult SynthesizeToFile(string text, IDictionary<string, string> @params, string filename)
        {
            @params.TryGetValue("utteranceId", out string utteranceId);
            this.host.Background(() =>
            {
                if (utteranceId != null)
                {
                    this.listener?.OnStart(utteranceId);
                }
                File.Delete(filename);
                var espeak = Process.Start(new ProcessStartInfo("espeak-ng", "--stdin -w \"" + filename + "\"") { RedirectStandardInput = true, RedirectStandardError = true });
                espeak.StandardInput.Write(text);
                espeak.StandardInput.Close();
                espeak.WaitForExit();
                if (espeak.ExitCode == 0 && File.Exists(filename))
                {
                    Device.Print("tts", "wrote " + filename);
                    if (utteranceId != null)
                    {
                        this.listener?.OnDone(utteranceId);
                    }
                }
                else if (utteranceId != null)
                {
                    this.listener?.OnError(utteranceId);
                }
            });
            return OperationResult.Success;
        }

        public interface IOnInitListener
        {
            void OnInit(OperationResult status);
        }
    }
}

namespace Android.Media
{
    public enum Stream
    {
        Music = 3,
    }

    public class MediaPlayer : Java.Lang.Object
    {
        readonly Device host = Device.Current;
        readonly object gate = new object();
        string path;
        bool prepared;
        long length;
        long position;
        long startedAt;
        int playing;

        public event EventHandler Completion;

        public bool IsPlaying { get; private set; }

        public void SetAudioStreamType(Stream streamtype)
        {
        }

        /// <summary>
        /// Takes a source only when idle (new or reset), as Android's player does.
        /// </summary>
        public void SetDataSource(Context context, Android.Net.Uri uri)
        {
            if (this.path != null)
            {
                throw new Java.Lang.IllegalStateException();
            }
            if (!File.Exists(uri.Path))
            {
                throw new Java.IO.IOException("No audio file at " + uri.Path);
            }
            this.path = uri.Path;
        }

        /// <summary>
        /// Reads the playing time from the WAV header: the data chunk's size over the byte rate.
        /// </summary>
        public void Prepare()
        {
            // Only WAV files are read here; Android's player also prepares other formats such as
            // MP3.
            byte[] wav = File.ReadAllBytes(this.path);
            int byteRate = 0;
            for (int chunk = 12; chunk + 8 <= wav.Length; chunk += 8 + BitConverter.ToInt32(wav, chunk + 4))
            {
                string id = Encoding.ASCII.GetString(wav, chunk, 4);
                if (id == "fmt ")
                {
                    byteRate = BitConverter.ToInt32(wav, chunk + 16);
                }
                if (id == "data" && byteRate > 0)
                {
                    this.length = Math.Min(BitConverter.ToUInt32(wav, chunk + 4), wav.Length - chunk - 8) * 1000L / byteRate;
                    this.position = 0;
                    this.prepared = true;
                    return;
                }
            }
            throw new Java.IO.IOException("Not a WAV file: " + this.path);
        }

        /// <summary>
        /// Plays from the kept position for the rest of the file's length, then raises Completion
        /// on the UI thread.
        /// </summary>
        public void Start()
        {
            lock (this.gate)
            {
                if (!this.prepared || this.IsPlaying)
                {
                    return;
                }
                this.IsPlaying = true;
                this.startedAt = System.Environment.TickCount64;
                int run = ++this.playing;
                Device.Print("player", "start " + this.path);
                Task.Delay((int)(this.length - this.position)).ContinueWith(_ => this.host.Post(() =>
                {
                    lock (this.gate)
                    {
                        if (run != this.playing || !this.IsPlaying)
                        {
                            return;
                        }
                        this.IsPlaying = false;
                        this.position = 0;
                    }
                    Device.Print("player", "completed");
                    this.Completion?.Invoke(this, EventArgs.Empty);
                }));
            }
        }

        public void Pause()
        {
            lock (this.gate)
            {
                if (this.IsPlaying)
                {
                    this.IsPlaying = false;
                    this.position += System.Environment.TickCount64 - this.startedAt;
                    Device.Print("player", "pause");
                }
            }
        }

        public void Stop()
        {
            lock (this.gate)
            {
                if (this.prepared)
                {
                    this.IsPlaying = false;
                    this.prepared = false;
                    Device.Print("player", "stop");
                }
            }
        }

        public void Reset()
        {
            lock (this.gate)
            {
                this.IsPlaying = false;
                this.prepared = false;
                this.path = null;
            }
        }

        public void Release()
        {
            this.Reset();
        }
    }
}
