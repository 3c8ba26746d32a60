/*
 * Text view that centres its text and draws it with the Eldatia font from the app assets, set up
 * in both constructors through createView.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EldaTia.App.Droid.Src.Views
{
    public class IconTextView : TextView
    {
        private Context context;

        public IconTextView(Context context) : base(context)
        {
            this.context = context;
            createView();
        }

        public IconTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.context = context;
            createView();
        }
        
        private void createView() 
        {
            Gravity = GravityFlags.Center;
            // The font file is loaded on every construction, using the assets of the context
            // stored by the constructor.
            Typeface typeface = Typeface.CreateFromAsset(context.Assets, "Fonts/Eldatia.ttf");
            Typeface = typeface;
        }
    }
}
