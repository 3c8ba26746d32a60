// Stands in for Google.Android.Material (Chip, FloatingActionButton, NavigationView, Snackbar, TabLayout, TextInputLayout, BottomSheet) on the stand-in device.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.Chip
{
    public partial class Chip : CheckBox
    {
        View.IOnClickListener closeListener;
        public Chip(Context context) : base(context) { Checkable = false; }
        public Chip(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string ChipText { get => Text; set => Text = value; }
        public ColorStateList ChipBackgroundColor { get; set; }
        public bool CloseIconVisible { get; set; }
        public bool Checkable { get; set; }
        public bool CheckedIconVisible { get; set; }
        public bool ChipIconVisible { get; set; }
        public ColorStateList CloseIconTint { get; set; }
        public Drawable ChipIcon { get; set; }
        public event EventHandler CloseIconClick;
        public void SetOnCloseIconClickListener(View.IOnClickListener listener) => closeListener = listener;
        /// <summary>What tapping the close icon does.</summary>
        public bool PerformCloseIconClick()
        {
            if (closeListener == null && CloseIconClick == null) return false;
            closeListener?.OnClick(this);
            CloseIconClick?.Invoke(this, EventArgs.Empty);
            return true;
        }
        /// <summary>A chip that is not checkable only runs its click handlers when tapped.</summary>
        public override bool PerformClick() => Checkable ? base.PerformClick() : ClickOnly();
    }

    public partial class ChipGroup : ViewGroup
    {
        public ChipGroup(Context context) : base(context) { }
        public ChipGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// Only stored here; the library's group also unchecks the other chips when this is true
        /// and one is checked.
        /// </summary>
        public bool SingleSelection { get; set; }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    public partial class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void Show() => Visibility = ViewStates.Visible;
        public void Hide() => Visibility = ViewStates.Gone;
        public int Size { get; set; }
    }
}

namespace Google.Android.Material.Navigation
{
    /// <summary>The drawer's menu (app:menu) and header (app:headerLayout); the host picks items by id name or title.</summary>
    public partial class NavigationView : FrameLayout
    {
        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem) { Handled = handled; MenuItem = menuItem; }
            public bool Handled { get; set; }
            public IMenuItem MenuItem { get; }
        }
        public interface IOnNavigationItemSelectedListener { bool OnNavigationItemSelected(IMenuItem menuItem); }

        readonly AndroidX.AppCompat.View.Menu.MenuBuilder menu;
        readonly List<View> headers = new();
        readonly LinearLayout headerContainer;
        IOnNavigationItemSelectedListener listener;
        public NavigationView(Context context) : this(context, null) { }
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            menu = new AndroidX.AppCompat.View.Menu.MenuBuilder(context);
            headerContainer = new LinearLayout(context) { Orientation = Orientation.Vertical };
            AddView(headerContainer);
            if (attrs is XmlAttributeSet x)
            {
                if (x["headerLayout"] is string h && h.StartsWith("@")) InflateHeaderView(Device.IdFromReference(h));
                if (x["menu"] is string m && m.StartsWith("@")) InflateMenu(Device.IdFromReference(m));
            }
        }
        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;
        public void SetNavigationItemSelectedListener(IOnNavigationItemSelectedListener l) => listener = l;
        public IMenu Menu => menu;
        public int HeaderCount => headers.Count;
        public View GetHeaderView(int index) => index >= 0 && index < headers.Count ? headers[index] : null;
        public View InflateHeaderView(int res) { var v = LayoutInflater.From(Context).Inflate(res, headerContainer, false); AddHeaderView(v); return v; }
        public void AddHeaderView(View view) { headers.Add(view); headerContainer.AddView(view); }
        public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, menu);
        public void SetCheckedItem(int id) => menu.FindItem(id)?.SetChecked(true);
        public ColorStateList ItemTextColor { get; set; }
        public ColorStateList ItemIconTintList { get; set; }
        /// <summary>What tapping a drawer item does.</summary>
        public bool PerformItemSelected(IMenuItem item)
        {
            bool handled = false;
            if (listener != null) handled = listener.OnNavigationItemSelected(item);
            if (NavigationItemSelected != null) { var e = new NavigationItemSelectedEventArgs(true, item); NavigationItemSelected(this, e); handled |= e.Handled; }
            return handled;
        }
    }
}

namespace Google.Android.Material.Snackbar
{
    /// <summary>A message at the bottom of the screen: Show records it on the device.</summary>
    public partial class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2, LengthShort = -1, LengthLong = 0;

        public class SnackbarLayout : FrameLayout
        {
            public SnackbarLayout(Context context) : base(context) { }
        }

        readonly TextView message;
        Snackbar(View anchor, string text, int duration)
        {
            // A null anchor falls back to the current activity here, where the library's Make
            // throws because it finds no parent to attach to.
            var ctx = anchor?.Context ?? Device.CurrentActivity;
            View = new SnackbarLayout(ctx) { LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, GravityFlags.Bottom) };
            message = new TextView(ctx) { Id = Device.IdFromReference("@+id/snackbar_text"), Text = text };
            ((ViewGroup)View).AddView(message);
            Duration = duration;
        }
        public View View { get; }
        public int Duration { get; private set; }
        public static Snackbar Make(View view, string text, int duration) => new(view, text, duration);
        public static Snackbar Make(View view, int resId, int duration) => new(view, view.Context.GetString(resId), duration);
        public Snackbar SetDuration(int duration) { Duration = duration; return this; }
        public Snackbar SetText(string text) { message.Text = text; return this; }
        /// <summary>
        /// The stored action is never run in this stub, whereas the library runs it when the action
        /// button is tapped.
        /// </summary>
        public Snackbar SetAction(string text, Action<View> action) { ActionText = text; this.action = action; return this; }
        /// <summary>
        /// The color is ignored here; the library applies it to the action text.
        /// </summary>
        public Snackbar SetActionTextColor(Color color) => this;
        public string ActionText { get; private set; }
        Action<View> action;
        /// <summary>
        /// Duration is not used and nothing is drawn; the library shows the bar and hides it after
        /// that duration unless it is indefinite.
        /// </summary>
        public void Show() => Device.AddMessage("snackbar", message.Text + (ActionText != null ? " [" + ActionText + "]" : ""));
        /// <summary>
        /// Empty in this stub, where the library hides a shown bar.
        /// </summary>
        public void Dismiss() { }
    }
}

namespace Google.Android.Material.Tabs
{
    /// <summary>Tabs; with a ViewPager they follow its pages.</summary>
    public partial class TabLayout : HorizontalScrollView
    {
        public partial class Tab : Java.Lang.Object
        {
            internal TabLayout Parent;
            public int Position { get; internal set; }
            public string Text { get; private set; }
            public Tab SetText(string text) { Text = text; return this; }
            public Tab SetText(int resId) { Text = Parent.Context.GetString(resId); return this; }
            /// <summary>
            /// The icon resource is ignored here, while the library sets it as the tab's icon.
            /// </summary>
            public Tab SetIcon(int resId) => this;
            public Tab SetCustomView(View view) { CustomView = view; return this; }
            public View CustomView { get; private set; }
            public Java.Lang.Object Tag { get; set; }
            public bool IsSelected => Parent.SelectedTabPosition == Position;
            public void Select() => Parent.SelectTab(this);
            public override string ToString() => Text;
        }
        public class TabSelectedEventArgs : EventArgs
        {
            public TabSelectedEventArgs(Tab tab) { Tab = tab; }
            public Tab Tab { get; }
        }
        public class TabUnselectedEventArgs : EventArgs
        {
            public TabUnselectedEventArgs(Tab tab) { Tab = tab; }
            public Tab Tab { get; }
        }
        public class TabReselectedEventArgs : EventArgs
        {
            public TabReselectedEventArgs(Tab tab) { Tab = tab; }
            public Tab Tab { get; }
        }

        readonly List<Tab> tabs = new();
        AndroidX.ViewPager.Widget.ViewPager pager;
        public TabLayout(Context context) : base(context) { }
        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public event EventHandler<TabSelectedEventArgs> TabSelected;
        public event EventHandler<TabUnselectedEventArgs> TabUnselected;
        public event EventHandler<TabReselectedEventArgs> TabReselected;
        public int TabCount => tabs.Count;
        public int SelectedTabPosition { get; private set; } = -1;
        public int TabMode { get; set; }
        public int TabGravity { get; set; }
        public IReadOnlyList<Tab> Tabs => tabs;
        public Tab NewTab() => new Tab { Parent = this };
        public void AddTab(Tab tab) { tab.Parent = this; tab.Position = tabs.Count; tabs.Add(tab); if (SelectedTabPosition < 0) SelectTab(tab); }
        public void RemoveAllTabs() { tabs.Clear(); SelectedTabPosition = -1; }
        public Tab GetTabAt(int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;

        internal void SelectTab(Tab tab)
        {
            if (SelectedTabPosition == tab.Position) { TabReselected?.Invoke(this, new TabReselectedEventArgs(tab)); return; }
            var old = GetTabAt(SelectedTabPosition);
            SelectedTabPosition = tab.Position;
            if (old != null) TabUnselected?.Invoke(this, new TabUnselectedEventArgs(old));
            TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
            if (pager != null && pager.CurrentItem != tab.Position) pager.CurrentItem = tab.Position;
        }

        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager)
        {
            pager = viewPager;
            void Fill()
            {
                RemoveAllTabs();
                var a = pager?.Adapter;
                if (a == null) return;
                for (int i = 0; i < a.Count; i++) { var t = NewTab().SetText(a.GetPageTitle(i)); t.Parent = this; t.Position = i; tabs.Add(t); }
                SelectedTabPosition = tabs.Count > 0 ? pager.CurrentItem : -1;
            }
            Fill();
            if (viewPager != null)
            {
                viewPager.AdapterChanged += Fill;
                viewPager.CurrentChanged += i => { if (GetTabAt(i) is Tab t && SelectedTabPosition != i) SelectTab(t); };
            }
        }
    }
}

namespace Google.Android.Material.TextField
{
    public partial class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context) : base(context) { }
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// Setting this only stores the text, while the library also displays it and turns
        /// ErrorEnabled on for non-empty text.
        /// </summary>
        public string Error { get; set; }
        public bool ErrorEnabled { get; set; }
        public string Hint { get; set; }
        public EditText EditText => Descendants().OfType<EditText>().FirstOrDefault();
    }

    public partial class TextInputEditText : EditText
    {
        public TextInputEditText(Context context) : base(context) { }
        public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.BottomSheet
{
    public partial class BottomSheetDialog : Dialog
    {
        public BottomSheetDialog(Context context) : base(context) { }
        public BottomSheetDialog(Context context, int theme) : base(context, theme) { }
    }
}

namespace Google.Android.Material.Button
{
    public partial class MaterialButton : global::Android.Widget.Button
    {
        public MaterialButton(Context context) : base(context) { }
        public MaterialButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.Card
{
    public partial class MaterialCardView : AndroidX.CardView.Widget.CardView
    {
        public MaterialCardView(Context context) : base(context) { }
        public MaterialCardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.AppBar
{
    public partial class AppBarLayout : LinearLayout
    {
        public AppBarLayout(Context context) : base(context) { }
        public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
