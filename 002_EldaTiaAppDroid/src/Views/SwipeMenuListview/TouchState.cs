namespace EldaTia.App.Droid.Views.SwipeMenuListview
{
	/**
	 * the touch state of SwipeMenuLayout
	 *
	 */
	public enum TouchState
	{
		/// <summary>
		/// Whether a touch has been fixed to an axis yet; None means still undecided.
		/// </summary>
		None,
		X,
		Y
	}
}
