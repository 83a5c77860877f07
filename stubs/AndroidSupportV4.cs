// Stand-in for the Android Support Library v4 (Xamarin.Android.Support.v4): the menu item
// helper that src/ calls.
using Android.Views;

namespace Android.Support.V4.View
{
    public static class MenuItemCompat
    {
        public const int ShowAsActionAlways = 2;
        public const int ShowAsActionWithText = 4;

        public static void SetShowAsAction(IMenuItem item, int actionEnum)
        {
        }
    }
}

namespace Android.Support.V4.App
{
}

namespace Android.Support.V4.Widget
{
}
