// Stand-in for Google Mobile Ads (Android.Gms.Ads), an ad service: no network; an ad "loads"
// later on the UI thread and showing it prints "ad: shown".
using Android.Content;
using Draverel;

namespace Android.Gms.Ads
{
    public class AdListener : Java.Lang.Object
    {
        public virtual void OnAdLoaded()
        {
        }
    }

    public class AdRequest : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class InterstitialAd : Java.Lang.Object
    {
        readonly Device host = Device.Current;

        public InterstitialAd(Context context)
        {
        }

        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public bool IsLoaded { get; private set; }

        public void LoadAd(AdRequest request)
        {
            this.host.Post(() =>
            {
                this.IsLoaded = true;
                this.AdListener?.OnAdLoaded();
            });
        }

        public void Show()
        {
            Device.Print("ad", "shown");
        }
    }
}
