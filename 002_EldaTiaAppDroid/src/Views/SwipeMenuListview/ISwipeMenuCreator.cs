namespace EldaTia.App.Droid.Views.SwipeMenuListview
{
	#region ISwipeMenuCreator


	/**
	 * 
	 * when create menu come to call back
	 *
	 */
	public interface ISwipeMenuCreator
	{
        /// <summary>
        /// Called to fill a row's swipe menu with its items.
        /// </summary>
        void Create(SwipeMenu menu);
	}
	#endregion
}
