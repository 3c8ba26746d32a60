namespace EldaTia.App.Droid.Views.SwipeMenuListview
{
    /**
	 * 
	 * the state of SwipeMenuLayout
	 *
	 */
    public enum SwipeMenuLayoutState
    {
        Close = 0,
        /// <summary>
        /// Open is bit 0, so it can be tested as a flag.
        /// </summary>
        Open  = 1 << 0
    }
}
