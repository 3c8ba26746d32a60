using Android.Content;
using Android.Database;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;

namespace EldaTia.App.Droid.Views.SwipeMenuListview
{
    /// <summary>
    /// List whose rows open a menu of buttons when swiped to the left. Each row gets its own
    /// SwipeMenu from MenuCreator, built with the row's view type; a tap on a menu button calls
    /// MenuItemClickListener with the row position and the button index. Row taps, long presses
    /// and scrolling work as in a plain ListView.
    /// </summary>
    public class SwipeMenuListView : ListView
    {
        public ISwipeMenuCreator MenuCreator { get; set; }
        public IOnMenuItemClickListener MenuItemClickListener { get; set; }
        public IOnSwipeListener SwipeListener { get; set; }

        /// <summary>
        /// At most one row has its menu open; opening another closes it.
        /// </summary>
        private SwipeRow openRow;

        public SwipeMenuListView(Context context) : base(context)
        {
        }

        public SwipeMenuListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// The given adapter is wrapped so that each row view carries its menu; reading Adapter
        /// gives the wrapper.
        /// </summary>
        public override IListAdapter Adapter
        {
            get { return base.Adapter; }
            set
            {
                openRow = null;
                base.Adapter = value == null ? null : new MenuAdapter(this, value);
            }
        }

        private void OnMenuItemClick(SwipeRow row, int index)
        {
            // A listener that returns true keeps the menu open; false, or no listener, closes it.
            var keepOpen = MenuItemClickListener?.OnMenuItemClick(row.Position, row.Menu, index) ?? false;
            if (!keepOpen)
                CloseMenu(row);
        }

        private void OpenMenu(SwipeRow row)
        {
            if (openRow != null && openRow != row)
                CloseMenu(openRow);
            row.MenuView.Visibility = ViewStates.Visible;
            openRow = row;
        }

        private void CloseMenu(SwipeRow row)
        {
            row.MenuView.Visibility = ViewStates.Gone;
            if (openRow == row)
                openRow = null;
        }

        /// <summary>
        /// Passes everything to the given adapter; only the row views are wrapped.
        /// </summary>
        private class MenuAdapter : BaseAdapter
        {
            private SwipeMenuListView listView;
            private IListAdapter adapter;

            public MenuAdapter(SwipeMenuListView listView, IListAdapter adapter)
            {
                this.listView = listView;
                this.adapter = adapter;
                // The list keeps watching the wrapper, so changes announced by the wrapped adapter
                // are passed on.
                adapter.RegisterDataSetObserver(new ChangeForwarder(this));
            }

            public override int Count => adapter.Count;
            public override Java.Lang.Object GetItem(int position) => adapter.GetItem(position);
            public override long GetItemId(int position) => adapter.GetItemId(position);
            public override int GetItemViewType(int position) => adapter.GetItemViewType(position);
            public override int ViewTypeCount => adapter.ViewTypeCount;
            public override bool HasStableIds => adapter.HasStableIds;
            public override bool AreAllItemsEnabled() => adapter.AreAllItemsEnabled();
            public override bool IsEnabled(int position) => adapter.IsEnabled(position);

            /// <summary>
            /// A recycled row gives its content view back to the wrapped adapter only when it was
            /// made for the same view type, since the menu depends on it.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var viewType = adapter.GetItemViewType(position);
                var oldRow = convertView as SwipeRow;
                var content = adapter.GetView(position, oldRow != null && oldRow.Menu.GetViewType() == viewType ? oldRow.Content : null, parent);

                var menu = new SwipeMenu(viewType);
                listView.MenuCreator?.Create(menu);

                return new SwipeRow(listView, content, menu, position);
            }

            private class ChangeForwarder : DataSetObserver
            {
                private MenuAdapter owner;

                public ChangeForwarder(MenuAdapter owner)
                {
                    this.owner = owner;
                }

                public override void OnChanged()
                {
                    owner.NotifyDataSetChanged();
                }

                public override void OnInvalidated()
                {
                    owner.NotifyDataSetInvalidated();
                }
            }
        }

        /// <summary>
        /// A row: the adapter's view with the menu buttons beside it. The buttons stay hidden until
        /// the row is swiped left past the slop; a swipe right closes them again.
        /// </summary>
        private class SwipeRow : LinearLayout
        {
            private SwipeMenuListView listView;
            private float downX;
            private bool swiping;

            public SwipeRow(SwipeMenuListView listView, View content, SwipeMenu menu, int position) : base(listView.Context)
            {
                this.listView = listView;
                Content = content;
                Menu = menu;
                Position = position;
                Orientation = Orientation.Horizontal;

                // The content may still sit in a row that was recycled.
                (content.Parent as ViewGroup)?.RemoveView(content);
                AddView(content, new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f));

                MenuView = new LinearLayout(Context) { Orientation = Orientation.Horizontal, Visibility = ViewStates.Gone };
                for (int i = 0; i < menu.MenuItems.Count; i++)
                {
                    MenuView.AddView(CreateItemView(menu.MenuItems[i], i));
                }
                AddView(MenuView, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent));

                Touch += SwipeRow_Touch;
            }

            public View Content { get; }
            public SwipeMenu Menu { get; }
            public int Position { get; }
            public LinearLayout MenuView { get; }

            private View CreateItemView(SwipeMenuItem item, int index)
            {
                var itemView = new LinearLayout(Context) { Orientation = Orientation.Vertical, Background = item.Background };
                itemView.SetGravity(GravityFlags.Center);
                itemView.LayoutParameters = new LinearLayout.LayoutParams(item.Width, ViewGroup.LayoutParams.MatchParent);

                if (item.Icon != null)
                {
                    var icon = new ImageView(Context);
                    icon.SetImageDrawable(item.Icon);
                    itemView.AddView(icon);
                }

                if (!string.IsNullOrEmpty(item.Title))
                {
                    var title = new TextView(Context) { Text = item.Title, Gravity = GravityFlags.Center };
                    if (item.TitleSize > 0)
                        title.SetTextSize(ComplexUnitType.Sp, item.TitleSize);
                    if (item.TitleColor != 0)
                        title.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(Context, item.TitleColor)));
                    itemView.AddView(title);
                }

                itemView.Click += (sender, e) => listView.OnMenuItemClick(this, index);
                return itemView;
            }

            private void SwipeRow_Touch(object sender, TouchEventArgs e)
            {
                // A disabled list, e.g. under an overlay, takes no swipes.
                if (!listView.Enabled)
                {
                    e.Handled = false;
                    return;
                }

                var slop = 20 * Resources.DisplayMetrics.Density;
                var dx = e.Event.X - downX;
                // Only a swipe is taken here; a plain tap still reaches the list as a row click.
                var handled = swiping;
                switch (e.Event.Action)
                {
                    case MotionEventActions.Down:
                        downX = e.Event.X;
                        swiping = false;
                        break;
                    case MotionEventActions.Move:
                        if (!swiping && System.Math.Abs(dx) > slop)
                        {
                            swiping = handled = true;
                            listView.SwipeListener?.OnSwipeStart(Position);
                        }
                        break;
                    case MotionEventActions.Up:
                    case MotionEventActions.Cancel:
                        if (swiping)
                        {
                            if (dx < 0)
                                listView.OpenMenu(this);
                            else
                                listView.CloseMenu(this);
                            swiping = false;
                            listView.SwipeListener?.OnSwipeEnd(Position);
                        }
                        break;
                }
                e.Handled = handled;
            }
        }
    }
}
