/*
 * Text view that multiplies every text size it is given by the shared static factor
 * constantSizeFont, so changing that one value rescales all instances sized afterwards.
 */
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
        /// Shared by all instances and read at each size change; a value of 1 leaves sizes passed
        /// to SetTextSize unchanged.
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

        private void Initialize()
        {
            // Feeds the current pixel size plus the factor back through the override, so with the
            // default factor of 1 a 42 px size becomes 43 px.
            SetTextSize(ComplexUnitType.Px, TextSize + constantSizeFont);
        }

        public override float TextSize
        {
            get { return base.TextSize; }
            set { base.TextSize = value; }
        }

        /// <summary>
        /// The size is scaled and applied in the unit that is passed: 14 sp with a
        /// factor of 1.2 becomes 16.8 sp.
        /// </summary>
        public override void SetTextSize([GeneratedEnum] ComplexUnitType unit, float size)
        {
            base.SetTextSize(unit, size * constantSizeFont);
        }
    }
}
