/*
 * Image view whose height always equals its measured width, giving a square box.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace EldaTia.App.Droid.Src.Views
{
    public class SquaredImageView : ImageView
    {
        public SquaredImageView(Context context) : base(context)
        {
        }

        public SquaredImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            // Height is replaced after the normal measure, so a view 200 px wide is 200 px high,
            // whatever its content or height spec asks.
            SetMeasuredDimension(MeasuredWidth, MeasuredWidth);
        }
    }
}
