using Android.Content;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;

namespace EldaTia.App.Droid.Views.SwipeMenuListview
{
    /// <summary>
    /// One button of a row's swipe menu: a coloured box of Width pixels with an icon above a
    /// title.
    /// </summary>
    public class SwipeMenuItem
    {
        private Context context;
        private int iconRes;

        public SwipeMenuItem(Context context)
        {
            this.context = context;
        }

        /// <summary>
        /// Width in pixels, not dp.
        /// </summary>
        public int Width { get; set; }
        public Drawable Background { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// A colour resource id such as Resource.Color.white, not a colour value.
        /// </summary>
        public int TitleColor { get; set; }
        /// <summary>
        /// Title size in sp.
        /// </summary>
        public int TitleSize { get; set; }
        public Drawable Icon { get; set; }

        /// <summary>
        /// Setting the drawable resource loads Icon at once, so the icon can be tinted right after
        /// the item is built.
        /// </summary>
        public int IconRes
        {
            get { return iconRes; }
            set
            {
                iconRes = value;
                Icon = ContextCompat.GetDrawable(context, value);
            }
        }
    }
}
