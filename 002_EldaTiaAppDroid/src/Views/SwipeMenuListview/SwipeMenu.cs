using System.Collections.Generic;

namespace EldaTia.App.Droid.Views.SwipeMenuListview
{
    /// <summary>
    /// The swipe menu of one row. The list builds it with the row's adapter view type and hands it
    /// to the ISwipeMenuCreator, which adds the items; item indexes follow the order of
    /// AddMenuItem.
    /// </summary>
    public class SwipeMenu
    {
        private int viewType;
        private List<SwipeMenuItem> menuItems = new List<SwipeMenuItem>();

        public SwipeMenu(int viewType)
        {
            this.viewType = viewType;
        }

        public IReadOnlyList<SwipeMenuItem> MenuItems => menuItems;

        public void AddMenuItem(SwipeMenuItem item)
        {
            menuItems.Add(item);
        }

        /// <summary>
        /// The adapter's GetItemViewType for the row, so a creator can give different rows
        /// different menus.
        /// </summary>
        public int GetViewType()
        {
            return viewType;
        }
    }
}
