namespace EldaTia.App.Droid.Views.SwipeMenuListview
{
	#region interfaces


	/*
	 * if you want enable/disable scroll when user slide left/right, you can try it 
	 */
	public interface IOnSwipeListener
	{
		/// <summary>
		/// Start and end of a horizontal swipe on a row, for example to block list scrolling while
		/// the swipe lasts.
		/// </summary>
		void OnSwipeStart(int position);
		void OnSwipeEnd(int position);
	}
	#endregion
}
