namespace EldaTia.App.Droid.Views.SwipeMenuListview
{
    /**
	 * the type of swipe direction
	 *
	 */
    public enum SwipeDirection
    {
        /// <summary>
        /// The values are signs, -1 and 1, so they can be used as multipliers for an offset.
        /// </summary>
        Right = -1,
        Left  = 1
    }
}
