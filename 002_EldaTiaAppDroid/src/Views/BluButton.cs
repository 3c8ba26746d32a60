/*
 * Button that paints itself with the VividBlue colour resource and white text, whether it is
 * created in code or inflated from a layout.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using AndroidX.Core.Content;

namespace EldaTia.App.Droid.Src.Views
{
    /// <summary>
    /// Button in the app's blue: white text on a VividBlue background.
    /// </summary>
    public class BluButton : Button
    {
        private Context context;

        public BluButton(Context context) : base(context)
        {
            this.context = context;
            createView();
        }

        public BluButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.context = context;
            createView();
        }

        /// <summary>
        /// Both constructors call this after storing the context, because the colour resource is
        /// resolved through that context.
        /// </summary>
        private void createView()
        {
            SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.VividBlue)));
            SetTextColor(Color.White);
        }
    }
}
