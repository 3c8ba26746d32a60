using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;

namespace EldaTia.App.Droid.Src.Utilities
{
    /// <summary>
    /// Screen helpers: icon tinting, dp to pixel conversion and the status bar colour.
    /// </summary>
    public class JustScreen
    {
        private Context context;

        public JustScreen(Context context)
        {
            this.context = context;
        }

        /// <summary>
        /// Tints the icon with a colour resource, e.g. Resource.Color.grayColor; the resource id is
        /// resolved here, not a colour value.
        /// </summary>
        public void SetIconColor(ImageView imageView, int colorResId)
        {
            imageView.SetColorFilter(new Color(ContextCompat.GetColor(context, colorResId)));
        }

        /// <summary>
        /// Converts dp to pixels with the screen density, rounded: 30 dp at density 2.0 gives 60 px.
        /// </summary>
        public int Dp2Px(int dp)
        {
            return (int)(dp * context.Resources.DisplayMetrics.Density + 0.5f);
        }

        /// <summary>
        /// Gives the status bar a darker shade (80 %) of the colour resource, as the toolbar below
        /// it uses the colour itself. Before Lollipop the status bar cannot be coloured.
        /// </summary>
        public static void DarkenStatusBar(Activity activity, int colorResId)
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
                return;

            var color = new Color(ContextCompat.GetColor(activity, colorResId));
            var darker = Color.Argb(color.A, (int)(color.R * 0.8f), (int)(color.G * 0.8f), (int)(color.B * 0.8f));

            activity.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            activity.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            activity.Window.SetStatusBarColor(darker);
        }
    }
}
