namespace EldaTia.App.Droid.Views.SwipeMenuListview
{
    #region IOnMenuItemClickListener


    /**
     * Callback
	 * if you want add open/close anime or other
	 * change View's LayoutParam in this call back
	 *  
     */
    public interface IOnMenuItemClickListener
    {
        /**
         * Callback method to be invoked when an item in this view has been click.
         * 
         * @param position
         *           position in list
         * @param menu
         *           the menu which click
         * @param index
         *           index of item click in the menu
         * @return Return false to close the menu, return true to remember the state
         */
        bool OnMenuItemClick(int position, SwipeMenu menu, int index);
    }
    #endregion
}
