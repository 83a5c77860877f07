// Stand-in for the SharpShowcaseView library, the help overlay: inserting it prints its title and
// text; the device's "dismiss" action is a tap outside it.
using Android.App;

namespace SharpShowcaseView
{
    public interface IOnShowcaseEventListener
    {
        void OnShowcaseViewHide(ShowcaseView showcaseView);
        void OnShowcaseViewDidHide(ShowcaseView showcaseView);
        void OnShowcaseViewShow(ShowcaseView showcaseView);
    }

    public class ShowcaseView : Java.Lang.Object
    {
        static ShowcaseView open;
        ConfigOptions options;
        IOnShowcaseEventListener listener;

        public bool Activated { get; set; }

        public static ShowcaseView InsertShowcaseView(Targets.ActionViewTarget target, Activity activity, int title, int detailText, ConfigOptions options)
        {
            Draverel.Device.Print("help", activity.Resources.GetString(title) + " | " + activity.Resources.GetString(detailText));
            // Adds no view to the activity, where the library inserts the overlay over its window.
            // This stub only prints the texts.
            open = new ShowcaseView { options = options };
            return open;
        }

        public void SetOnShowcaseEventListener(IOnShowcaseEventListener listener)
        {
            this.listener = listener;
        }

        /// <summary>
        /// Empty in this stub, while the library animates a hand gesture between the offsets.
        /// </summary>
        public void AnimateGesture(float offsetStartX, float offsetStartY, float offsetEndX, float offsetEndY)
        {
        }

        /// <summary>
        /// A tap outside the open overlay hides it when its options say so.
        /// </summary>
        internal static void ClickOutside()
        {
            var view = open;
            if (view != null && view.options.HideOnClickOutside)
            {
                open = null;
                Draverel.Device.Print("help", "hidden");
                view.listener?.OnShowcaseViewHide(view);
                view.listener?.OnShowcaseViewDidHide(view);
            }
        }

        public class ConfigOptions
        {
            public bool HideOnClickOutside;
            public bool NoButton;
        }
    }
}

namespace SharpShowcaseView.Targets
{
    public class ActionViewTarget
    {
        public ActionViewTarget(Activity activity, Type type)
        {
        }

        public enum Type
        {
            Overflow,
        }
    }
}
