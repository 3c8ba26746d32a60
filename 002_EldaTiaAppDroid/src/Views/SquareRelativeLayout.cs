/*
 * Relative layout that always takes a square size equal to the width its parent allows and lays
 * its children out inside that square.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EldaTia.App.Droid.Src.Views
{
    public class SquareRelativeLayout : RelativeLayout
    {
        public SquareRelativeLayout(Context context) : base(context)
        {
            Initialize();
        }

        public SquareRelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public SquareRelativeLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
        }

        /// <summary>
        /// Height is forced to the measured width. Children are then measured again against
        /// the square size.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The first pass only learns the width from the parent's real constraints; the second
            // uses an exact spec, so a 300 px width gives the children a 300 by 300 area.
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            int squareSpec = View.MeasureSpec.MakeMeasureSpec(MeasuredWidth, MeasureSpecMode.Exactly);
            base.OnMeasure(squareSpec, squareSpec);
            SetMeasuredDimension(MeasuredWidth, MeasuredWidth);
        }
    }
}
