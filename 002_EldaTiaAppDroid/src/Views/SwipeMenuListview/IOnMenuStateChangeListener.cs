namespace EldaTia.App.Droid.Views.SwipeMenuListview
{
    /// <summary>
    /// Both callbacks run after the open or close animation has finished, and they pass the row
    /// position in the list.
    /// </summary>
    public interface IOnMenuStateChangeListener
    {
        /**
         * 
         * call when a menu open finish
         * 
         * @param position
         */
        void OnMenuOpen(int position);


        /**
		 *
		 * call when a menu close finish
		 *
		 * @param position
		 */
        void OnMenuClose(int position);
    }
}
