using Android.Content;
using Android.Util;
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

        /// <summary>
        /// Empty, though every constructor calls it.
        /// </summary>
        private void Initialize()
        {
        }

        /// <summary>
        /// Height is forced to the measured width. Children were measured against the original
        /// height spec, so they may not match the square.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            SetMeasuredDimension(MeasuredWidth, MeasuredWidth);
        }
    }
}
