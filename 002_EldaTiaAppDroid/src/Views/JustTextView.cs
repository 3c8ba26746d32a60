using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace EldaTia.App.Droid.Src.Views
{
    public class
        JustTextView : TextView
    {
        /// <summary>
        /// Static, so it is shared by every instance and affects only sizes set after a change.
        /// </summary>
        public static float constantSizeFont = 1;

        public JustTextView(Context context) : base(context)
        {
            Initialize();
        }

        public JustTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public JustTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// Runs in every constructor, after XML attributes have set the initial size.
        /// </summary>
        private void Initialize()
        {
            TextSize = TextSize + constantSizeFont;
        }

        public override float TextSize
        {
            get { return base.TextSize; }
            set { base.TextSize = value; }
        }

        /// <summary>
        /// The size is scaled and always applied in pixels, whatever unit is passed: 14 with a
        /// factor of 1.2 becomes 16.8 px.
        /// </summary>
        public override void SetTextSize([GeneratedEnum] ComplexUnitType unit, float size)
        {
            base.SetTextSize(ComplexUnitType.Px, size * constantSizeFont);
        }
    }
}
