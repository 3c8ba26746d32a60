// Stands in for AndroidX (AppCompat, Fragment, Core, DrawerLayout, RecyclerView, ViewPager, CardView, CoordinatorLayout, Preference): plain views and helpers on the stand-in device.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.Activity
{
    public partial class ComponentActivity : Android.App.Activity
    {
        public ComponentActivity() { }
        protected ComponentActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace AndroidX.Fragment.App
{
    public partial class FragmentActivity : AndroidX.Activity.ComponentActivity
    {
        FragmentManager fm;
        public FragmentActivity() { }
        protected FragmentActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public FragmentManager SupportFragmentManager => fm ??= new FragmentManager(this);
    }

    /// <summary>A piece of a screen: its view (OnCreateView) goes into the container it was added to.</summary>
    public partial class Fragment : Java.Lang.Object
    {
        public Fragment() { }
        protected Fragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public FragmentActivity Activity { get; internal set; }
        public Context Context => Activity;
        public View View { get; internal set; }
        public Bundle Arguments { get; set; }
        public string Tag { get; internal set; }
        public int Id { get; internal set; }
        public bool IsAdded { get; internal set; }
        /// <summary>
        /// Visibility here only checks that the fragment is added and its view is not known to be
        /// hidden; the AndroidX property also requires the fragment to be not hidden and its view
        /// attached to a window.
        /// </summary>
        public bool IsVisible => IsAdded && View?.IsShown != false;
        /// <summary>
        /// This is true whenever the fragment is not added, so a removed or never-added fragment
        /// counts as detached; in AndroidX it is true only after an explicit detach.
        /// </summary>
        public bool IsDetached => !IsAdded;
        public FragmentManager FragmentManager { get; internal set; }
        public FragmentManager ParentFragmentManager => FragmentManager;
        /// <summary>
        /// The child manager is built on the activity, so child fragments' containers are looked up
        /// in the activity's whole view tree; AndroidX looks them up inside this fragment's own
        /// view.
        /// </summary>
        public FragmentManager ChildFragmentManager => childFm ??= new FragmentManager(Activity);
        FragmentManager childFm;
        /// <summary>
        /// An unattached fragment gets an empty Resources object here; AndroidX throws
        /// IllegalStateException, because its Resources goes through RequireContext.
        /// </summary>
        public Resources Resources => Activity?.Resources ?? new Resources(null);
        public LayoutInflater LayoutInflater => LayoutInflater.From(Activity);
        public FragmentActivity RequireActivity() => Activity ?? throw new Java.Lang.IllegalStateException("Fragment not attached to an activity.");
        public Context RequireContext() => RequireActivity();
        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
        public void StartActivityForResult(Intent intent, int requestCode) => Activity.StartActivityForResult(intent, requestCode);
        public bool RetainInstance { get; set; }
        public bool HasOptionsMenu { get; private set; }
        public void SetHasOptionsMenu(bool hasMenu) => HasOptionsMenu = hasMenu;

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }
    }

    /// <summary>A fragment shown as a dialog: Show calls OnCreateDialog and shows what it returns.</summary>
    public partial class DialogFragment : Fragment
    {
        public DialogFragment() { }
        protected DialogFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;
        public bool ShowsDialog { get; set; } = true;
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);
        /// <summary>
        /// This runs the whole lifecycle synchronously, from attach through resume, before
        /// returning; AndroidX Show only commits a transaction, which runs later.
        /// </summary>
        public virtual void Show(FragmentManager manager, string tag)
        {
            FragmentManager = manager;
            Activity = manager.Activity;
            Tag = tag;
            IsAdded = true;
            manager.Added.Add(this);
            OnAttach(Activity);
            OnCreate(null);
            Dialog = OnCreateDialog(null);
            var v = OnCreateView(LayoutInflater, null, null);
            if (v != null) { View = v; Dialog.SetContentView(v); OnViewCreated(v, null); }
            Dialog.SetCancelable(Cancelable);
            // Dismissing only removes the fragment and runs its teardown callbacks; OnDismiss and
            // OnCancel are never called, unlike AndroidX, which calls OnDismiss when the dialog
            // goes away.
            Dialog.DismissEvent += (s, e) => { if (IsAdded) Remove(); };
            Dialog.Show();
            OnStart();
            OnResume();
        }
        public int Show(FragmentTransaction transaction, string tag) { Show(transaction.Manager, tag); return 0; }
        public void ShowNow(FragmentManager manager, string tag) => Show(manager, tag);
        public virtual void Dismiss() { Dialog?.Dismiss(); if (IsAdded) Remove(); }
        public void DismissAllowingStateLoss() => Dismiss();
        /// <summary>
        /// The style and theme are ignored, so OnCreateDialog always builds a plain Dialog;
        /// AndroidX applies them to the dialog it creates.
        /// </summary>
        public void SetStyle(int style, int theme) { }
        void Remove()
        {
            IsAdded = false;
            FragmentManager?.Added.Remove(this);
            OnPause(); OnStop(); OnDestroyView(); OnDestroy(); OnDetach();
        }
        public virtual void OnDismiss(IDialogInterface dialog) { }
        public virtual void OnCancel(IDialogInterface dialog) { }
    }

    public partial class FragmentManager : Java.Lang.Object
    {
        internal FragmentManager(Android.App.Activity activity) { Activity = activity as FragmentActivity; }
        internal FragmentActivity Activity { get; }
        internal readonly List<Fragment> Added = new();
        public IList<Fragment> Fragments => Added.ToList();
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public Fragment FindFragmentByTag(string tag) => Added.LastOrDefault(f => f.Tag == tag);
        public Fragment FindFragmentById(int id) => Added.LastOrDefault(f => f.Id == id);
        public bool ExecutePendingTransactions() { Device.WaitIdle(0, 0); return true; }
        /// <summary>
        /// There is no back stack, because AddToBackStack records nothing. Popping does nothing and
        /// returns false, and the entry count stays 0, whereas AndroidX reverses the last recorded
        /// transaction.
        /// </summary>
        public bool PopBackStackImmediate() => false;
        public void PopBackStack() { }
        public int BackStackEntryCount => 0;
        /// <summary>
        /// This is always false; AndroidX returns true once the host has saved its state, and plain
        /// Commit then throws.
        /// </summary>
        public bool IsStateSaved => false;

        internal void Attach(int containerId, Fragment f, string tag)
        {
            f.Activity = Activity; f.FragmentManager = this; f.Tag = tag; f.Id = containerId; f.IsAdded = true;
            Added.Add(f);
            f.OnAttach(Activity);
            f.OnCreate(null);
            var container = containerId == 0 ? null : Activity.FindViewById<ViewGroup>(containerId);
            var v = f.OnCreateView(LayoutInflater.From(Activity), container, null);
            if (v != null)
            {
                f.View = v;
                if (container != null && v.Parent == null) container.AddView(v);
                f.OnViewCreated(v, null);
            }
            f.OnActivityCreated(null);
            f.OnStart();
            f.OnResume();
        }

        internal void Detach(Fragment f)
        {
            if (!Added.Remove(f)) return;
            f.OnPause(); f.OnStop();
            if (f.View?.Parent is ViewGroup p) p.RemoveView(f.View);
            f.OnDestroyView(); f.OnDestroy(); f.OnDetach();
            f.IsAdded = false;
        }
    }

    /// <summary>Queued fragment changes; Commit applies them on the UI thread (CommitNow at once).</summary>
    public partial class FragmentTransaction : Java.Lang.Object
    {
        readonly List<Action> ops = new();
        internal FragmentTransaction(FragmentManager manager) { Manager = manager; }
        internal FragmentManager Manager { get; }
        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { ops.Add(() => Manager.Attach(containerViewId, fragment, tag)); return this; }
        public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            ops.Add(() =>
            {
                foreach (var f in Manager.Added.Where(x => x.Id == containerViewId).ToList()) Manager.Detach(f);
                Manager.Attach(containerViewId, fragment, tag);
            });
            return this;
        }
        public FragmentTransaction Remove(Fragment fragment) { ops.Add(() => Manager.Detach(fragment)); return this; }
        public FragmentTransaction Show(Fragment fragment) { ops.Add(() => { if (fragment.View != null) fragment.View.Visibility = ViewStates.Visible; }); return this; }
        public FragmentTransaction Hide(Fragment fragment) { ops.Add(() => { if (fragment.View != null) fragment.View.Visibility = ViewStates.Gone; }); return this; }
        /// <summary>
        /// The name and the transaction are dropped, so nothing can be popped later. The transition
        /// and animation setters below are also no-ops.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name) => this;
        public FragmentTransaction SetTransition(int transit) => this;
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
        /// <summary>
        /// The queued operations run later on the UI thread and 0 is returned. AndroidX returns a
        /// negative number when AddToBackStack was not called, and it throws if the same
        /// transaction is committed twice; this stub allows a second commit.
        /// </summary>
        public int Commit() { var list = ops.ToList(); Device.Post(() => list.ForEach(o => o())); return 0; }
        public int CommitAllowingStateLoss() => Commit();
        public void CommitNow() => Device.Run(() => ops.ForEach(o => o()));
        public void CommitNowAllowingStateLoss() => CommitNow();
    }
}

namespace AndroidX.AppCompat.App
{
    public partial class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public AppCompatActivity() { }
        protected AppCompatActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public ActionBar SupportActionBar { get; private set; }
        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) => SupportActionBar = toolbar == null ? null : new ActionBar(toolbar);
        public virtual bool OnSupportNavigateUp() { OnBackPressed(); return true; }
    }

    public partial class ActionBar : Java.Lang.Object
    {
        readonly AndroidX.AppCompat.Widget.Toolbar toolbar;
        internal ActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) { this.toolbar = toolbar; }
        public string Title { get => toolbar.Title; set => toolbar.Title = value; }
        public string Subtitle { get => toolbar.Subtitle; set => toolbar.Subtitle = value; }
        /// <summary>
        /// These three display setters are no-ops, so no up arrow or title toggling happens; only
        /// SetHomeAsUpIndicator changes the toolbar's navigation icon.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        public void SetHomeButtonEnabled(bool enabled) { }
        public void SetDisplayShowTitleEnabled(bool showTitle) { }
        public void SetHomeAsUpIndicator(int resId) => toolbar.SetNavigationIcon(resId);
        public void Hide() => toolbar.Visibility = ViewStates.Gone;
        public void Show() => toolbar.Visibility = ViewStates.Visible;
    }

    /// <summary>Ties a drawer to the toolbar's navigation button: tapping it opens or closes the drawer.</summary>
    public partial class ActionBarDrawerToggle : Java.Lang.Object
    {
        readonly AndroidX.DrawerLayout.Widget.DrawerLayout drawer;
        public ActionBarDrawerToggle(Android.App.Activity activity, AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes) { drawer = drawerLayout; }
        public ActionBarDrawerToggle(Android.App.Activity activity, AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout, AndroidX.AppCompat.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            drawer = drawerLayout;
            if (toolbar != null) toolbar.NavigationClick += (s, e) => { if (DrawerIndicatorEnabled) { if (drawer.IsDrawerOpen((int)GravityFlags.Start)) drawer.CloseDrawers(); else drawer.OpenDrawer((int)GravityFlags.Start); } };
        }
        public bool DrawerIndicatorEnabled { get; set; } = true;
        /// <summary>
        /// This does nothing. AndroidX SyncState sets the hamburger or arrow indicator to match the
        /// drawer state.
        /// </summary>
        public void SyncState() { }
    }
}

namespace AndroidX.AppCompat.View.Menu
{
    /// <summary>A menu: items kept in order; the host picks one by id name or title.</summary>
    public partial class MenuBuilder : Java.Lang.Object, ISubMenu
    {
        internal readonly List<MenuItemImpl> items = new();
        public MenuBuilder(Context context) { Context = context; }
        /// <summary>Raised when items are added, removed or changed (the toolbar's item views follow).</summary>
        internal event Action Changed;
        internal void OnChanged() => Changed?.Invoke();
        public Context Context { get; }
        public IMenuItem Item { get; internal set; }
        public IReadOnlyList<IMenuItem> Items => items;
        public IMenuItem Add(string title) => Add(0, 0, 0, title);
        public IMenuItem Add(int titleRes) => Add(0, 0, 0, Context.GetString(titleRes));
        public IMenuItem Add(int groupId, int itemId, int order, int titleRes) => Add(groupId, itemId, order, Context.GetString(titleRes));
        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItemImpl(this, groupId, itemId, order, title);
            int at = items.FindIndex(i => i.Order > order);
            if (at < 0) items.Add(item); else items.Insert(at, item);
            OnChanged();
            return item;
        }
        public ISubMenu AddSubMenu(string title) => AddSubMenu(0, 0, 0, title);
        public ISubMenu AddSubMenu(int groupId, int itemId, int order, string title)
        {
            var item = (MenuItemImpl)Add(groupId, itemId, order, title);
            var sub = new MenuBuilder(Context) { Item = item };
            item.Sub = sub;
            return sub;
        }
        /// <summary>
        /// The header title is ignored and this same menu is returned.
        /// </summary>
        public ISubMenu SetHeaderTitle(string title) => this;
        public void Clear() { items.Clear(); OnChanged(); }
        public IMenuItem FindItem(int id)
        {
            foreach (var i in items)
            {
                if (i.ItemId == id) return i;
                if (i.Sub?.FindItem(id) is IMenuItem f) return f;
            }
            return null;
        }
        public IMenuItem GetItem(int index) => items[index];
        public bool HasVisibleItems => items.Any(i => i.IsVisible);
        public void RemoveItem(int id) { items.RemoveAll(i => i.ItemId == id); OnChanged(); }
        public void RemoveGroup(int groupId) { items.RemoveAll(i => i.GroupId == groupId); OnChanged(); }
        public void SetGroupVisible(int group, bool visible) { foreach (var i in items.Where(i => i.GroupId == group)) i.SetVisible(visible); }
        public void SetGroupCheckable(int group, bool checkable, bool exclusive) { foreach (var i in items.Where(i => i.GroupId == group)) { i.SetCheckable(checkable); i.Exclusive = exclusive; } }
        public int Size() => items.Count;
        /// <summary>All items, submenus' items included.</summary>
        public IEnumerable<MenuItemImpl> AllItems() => items.SelectMany(i => i.Sub == null ? new[] { i } : new[] { i }.Concat(i.Sub.AllItems()));
    }

    public partial class MenuItemImpl : Java.Lang.Object, IMenuItem
    {
        readonly MenuBuilder menu;
        internal MenuItemImpl(MenuBuilder menu, int groupId, int itemId, int order, string title) { this.menu = menu; GroupId = groupId; ItemId = itemId; Order = order; TitleFormatted = title; }
        internal MenuBuilder Sub;
        internal bool Exclusive;
        public int ItemId { get; }
        public int GroupId { get; }
        public int Order { get; }
        public string TitleFormatted { get; private set; }
        public string Title => TitleFormatted;
        public bool IsVisible { get; private set; } = true;
        public bool IsChecked { get; private set; }
        public bool IsCheckable { get; private set; }
        public bool IsEnabled { get; private set; } = true;
        public bool HasSubMenu => Sub != null;
        public ISubMenu SubMenu => Sub;
        public global::Android.Views.View ActionView { get; private set; }
        public Drawable Icon { get; private set; }
        public ShowAsAction ShowAsAction { get; private set; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; menu.OnChanged(); return this; }
        public IMenuItem SetChecked(bool @checked)
        {
            if (@checked && Exclusive) foreach (var i in menu.items.Where(i => i.GroupId == GroupId)) i.IsChecked = false;
            IsChecked = @checked; return this;
        }
        public IMenuItem SetCheckable(bool checkable) { IsCheckable = checkable; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetTitle(string title) { TitleFormatted = title; menu.OnChanged(); return this; }
        public IMenuItem SetTitle(int title) => SetTitle(menu.Context.GetString(title));
        public IMenuItem SetIcon(int iconRes) { Icon = iconRes == 0 ? null : menu.Context.GetDrawable(iconRes); return this; }
        public IMenuItem SetIcon(Drawable icon) { Icon = icon; return this; }
        public IMenuItem SetActionView(int resId) => SetActionView(LayoutInflater.From(menu.Context).Inflate(resId, null));
        public IMenuItem SetActionView(global::Android.Views.View view) { ActionView = view; menu.OnChanged(); return this; }
        public void SetShowAsAction(ShowAsAction actionEnum) => ShowAsAction = actionEnum;
        public IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum) { ShowAsAction = actionEnum; return this; }
        public override string ToString() => TitleFormatted;
    }

    public partial class ActionMenuItemView : TextView
    {
        public ActionMenuItemView(Context context) : base(context) { }
        public ActionMenuItemView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public IMenuItem ItemData { get; internal set; }
    }
}

namespace AndroidX.AppCompat.Widget
{
    /// <summary>The app bar: a title, a navigation button and a menu whose items the host can pick.</summary>
    public partial class Toolbar : ViewGroup
    {
        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }
        public class NavigationClickEventArgs : EventArgs { }
        public interface IOnMenuItemClickListener { bool OnMenuItemClick(IMenuItem item); }

        AndroidX.AppCompat.View.Menu.MenuBuilder menu;
        ActionMenuView menuView;
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is XmlAttributeSet x)
            {
                if (x["title"] is string t) Title = Device.ResolveText(context, t);
                if (x["menu"] is string m && m.StartsWith("@")) InflateMenu(Device.IdFromReference(m));
            }
        }
        public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public event EventHandler<NavigationClickEventArgs> NavigationClick;
        IOnMenuItemClickListener menuItemClickListener;
        public void SetOnMenuItemClickListener(IOnMenuItemClickListener listener) => menuItemClickListener = listener;
        global::Android.Views.View.IOnClickListener navigationListener;
        public void SetNavigationOnClickListener(global::Android.Views.View.IOnClickListener listener) => navigationListener = listener;

        public IMenu Menu => EnsureMenu();
        AndroidX.AppCompat.View.Menu.MenuBuilder EnsureMenu()
        {
            if (menu != null) return menu;
            menu = new AndroidX.AppCompat.View.Menu.MenuBuilder(Context);
            menuView = new ActionMenuView(Context, menu);
            AddView(menuView);
            return menu;
        }
        public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, EnsureMenu());
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public void SetTitle(int resId) => Title = Context.GetString(resId);
        public void SetTitleTextColor(Color color) { }
        public void SetSubtitleTextColor(Color color) { }
        public Drawable NavigationIcon { get; set; }
        public Drawable OverflowIcon { get; set; }
        public Drawable Logo { get; set; }
        public void SetNavigationIcon(int resId) => NavigationIcon = resId == 0 ? null : Context.GetDrawable(resId);
        public void SetNavigationIcon(Drawable icon) => NavigationIcon = icon;
        public void SetContentInsetsAbsolute(int left, int right) { }

        /// <summary>What tapping a menu item does: its action view's click if it has one, else MenuItemClick.</summary>
        public bool PerformMenuItemClick(IMenuItem item)
        {
            if (item.ActionView != null && item.ActionView.HasOnClickListeners) return item.ActionView.PerformClick();
            bool handled = false;
            if (menuItemClickListener != null) handled = menuItemClickListener.OnMenuItemClick(item);
            if (MenuItemClick != null) { var e = new MenuItemClickEventArgs(true, item); MenuItemClick(this, e); handled |= e.Handled; }
            if (!handled && Context is Android.App.Activity a) handled = a.OnOptionsItemSelected(item);
            return handled;
        }
        /// <summary>What tapping the navigation button (menu / back arrow) does.</summary>
        public bool PerformNavigationClick()
        {
            if (navigationListener == null && NavigationClick == null) return false;
            navigationListener?.OnClick(this);
            NavigationClick?.Invoke(this, new NavigationClickEventArgs());
            return true;
        }
    }

    /// <summary>The row of menu item buttons inside a Toolbar: one view per visible item (its action view, or an ActionMenuItemView), kept in step with the menu.</summary>
    public partial class ActionMenuView : LinearLayout
    {
        readonly AndroidX.AppCompat.View.Menu.MenuBuilder menu;
        readonly Dictionary<IMenuItem, global::Android.Views.View> itemViews = new();
        public ActionMenuView(Context context) : base(context) { }
        public ActionMenuView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        internal ActionMenuView(Context context, AndroidX.AppCompat.View.Menu.MenuBuilder menu) : base(context)
        {
            this.menu = menu;
            menu.Changed += Refresh;
        }
        public IMenu Menu => menu;
        internal void Refresh()
        {
            if (menu == null) return;
            RemoveAllViews();
            // Every visible item gets a button in order, whatever its ShowAsAction says. There is
            // no overflow menu and no icon, only the item's action view or its title as text;
            // AndroidX moves non-action items into an overflow menu.
            foreach (var item in menu.Items.Where(i => i.IsVisible))
            {
                if (!itemViews.TryGetValue(item, out var v) || (item.ActionView != null && v != item.ActionView))
                    itemViews[item] = v = item.ActionView ?? new AndroidX.AppCompat.View.Menu.ActionMenuItemView(Context) { Id = item.ItemId, ItemData = item };
                if (v is AndroidX.AppCompat.View.Menu.ActionMenuItemView iv && iv.Text != item.TitleFormatted) iv.Text = item.TitleFormatted;
                if (v.Parent is ViewGroup p) p.RemoveView(v);
                AddView(v);
            }
        }
    }

    public partial class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context context) : base(context) { }
        public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
    public partial class AppCompatButton : Button
    {
        public AppCompatButton(Context context) : base(context) { }
        public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
    public partial class AppCompatEditText : EditText
    {
        public AppCompatEditText(Context context) : base(context) { }
        public AppCompatEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
    public partial class AppCompatImageView : ImageView
    {
        public AppCompatImageView(Context context) : base(context) { }
        public AppCompatImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
    public partial class AppCompatCheckBox : CheckBox
    {
        public AppCompatCheckBox(Context context) : base(context) { }
        public AppCompatCheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
    public partial class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context) : base(context) { }
        public SwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.Core.App
{
    public static partial class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) => activity.ShouldShowRequestPermissionRationale(permission);
        public static void FinishAffinity(Android.App.Activity activity) => activity.FinishAffinity();
    }

    public partial class NotificationCompat
    {
        public const int PriorityHigh = 1, PriorityDefault = 0, PriorityLow = -1, PriorityMax = 2, PriorityMin = -2;

        public abstract partial class Style : Java.Lang.Object
        {
            internal virtual void Apply(Notification n) { }
        }
        public partial class BigTextStyle : Style
        {
            string text;
            public BigTextStyle() { }
            public BigTextStyle BigText(string cs) { text = cs; return this; }
            /// <summary>
            /// The big content title is dropped; only the big text reaches the notification through
            /// Apply.
            /// </summary>
            public BigTextStyle SetBigContentTitle(string title) => this;
            internal override void Apply(Notification n) => n.BigText = text;
        }
        public partial class BigPictureStyle : Style
        {
            public BigPictureStyle() { }
            public Bitmap Picture { get; private set; }
            public BigPictureStyle BigPicture(Bitmap b) { Picture = b; return this; }
            public BigPictureStyle BigLargeIcon(Bitmap b) => this;
        }

        /// <summary>Collects a notification's parts; Build gives the Notification the device records when notified.</summary>
        public partial class Builder : Java.Lang.Object
        {
            readonly Notification n = new();
            Style style;
            public Builder(Context context, string channelId) { n.ChannelId = channelId; }
            public Builder(Context context) { }
            public Builder SetContentTitle(string title) { n.Title = title; return this; }
            public Builder SetContentText(string text) { n.Text = text; return this; }
            public Builder SetSubText(string text) { n.SubText = text; return this; }
            public Builder SetSmallIcon(int icon) { n.SmallIcon = icon; return this; }
            public Builder SetLargeIcon(Bitmap icon) => this;
            public Builder SetStyle(Style s) { style = s; return this; }
            public Builder SetAutoCancel(bool autoCancel) { n.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(PendingIntent intent) { n.ContentIntent = intent; return this; }
            /// <summary>
            /// Priority, sound, vibration, color, defaults, ongoing, time and number are all
            /// ignored by this builder; only the fields that set n above reach the Notification.
            /// </summary>
            public Builder SetPriority(int pri) => this;
            public Builder SetChannelId(string channelId) { n.ChannelId = channelId; return this; }
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetVibrate(long[] pattern) => this;
            public Builder SetColor(int argb) => this;
            public Builder SetDefaults(int defaults) => this;
            public Builder SetOngoing(bool ongoing) => this;
            public Builder SetWhen(long when) => this;
            public Builder SetShowWhen(bool show) => this;
            public Builder SetNumber(int number) => this;
            public Notification Build() { style?.Apply(n); return n; }
        }
    }

    public partial class NotificationManagerCompat : Java.Lang.Object
    {
        public static NotificationManagerCompat From(Context context) => new();
        public void Notify(int id, Notification notification) => new NotificationManager().Notify(id, notification);
        public void Cancel(int id) => new NotificationManager().Cancel(id);
        /// <summary>
        /// This is always true; AndroidX reports whether the user has allowed notifications for the
        /// app.
        /// </summary>
        public bool AreNotificationsEnabled() => true;
    }
}

namespace AndroidX.Core.Content
{
    public static partial class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id, context.Theme).ToArgb();
        public static Drawable GetDrawable(Context context, int id) => context.GetDrawable(id);
        public static ColorStateList GetColorStateList(Context context, int id) => context.GetColorStateList(id);
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
        /// <summary>
        /// The options bundle is ignored and the intent is started as it is.
        /// </summary>
        public static void StartActivity(Context context, Intent intent, Bundle options) => context.StartActivity(intent);
    }
}

namespace AndroidX.Core.Graphics
{
    public sealed partial class BlendModeCompat : Java.Lang.Object
    {
        BlendModeCompat(string name) { Name = name; }
        public string Name { get; }
        public static BlendModeCompat SrcIn { get; } = new("SRC_IN");
        public static BlendModeCompat SrcAtop { get; } = new("SRC_ATOP");
        public static BlendModeCompat Multiply { get; } = new("MULTIPLY");
        public static BlendModeCompat Clear { get; } = new("CLEAR");
        public override string ToString() => Name;
    }

    public static partial class BlendModeColorFilterCompat
    {
        public static ColorFilter CreateBlendModeColorFilterCompat(int color, BlendModeCompat blendModeCompat)
            => new PorterDuffColorFilter(color, blendModeCompat.Name switch { "SRC_ATOP" => PorterDuff.Mode.SrcAtop, "MULTIPLY" => PorterDuff.Mode.Multiply, "CLEAR" => PorterDuff.Mode.Clear, _ => PorterDuff.Mode.SrcIn });
    }

    namespace Drawable
    {
        public static partial class DrawableCompat
        {
            public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) => drawable;
            public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint) => drawable.SetTint(tint);
        }
    }
}

namespace AndroidX.Core.View
{
    public static partial class ViewCompat
    {
        public static void SetBackgroundTintList(Android.Views.View view, ColorStateList tintList) => view.BackgroundTintList = tintList;
        public static void SetElevation(Android.Views.View view, float elevation) => view.Elevation = elevation;
        public static int GenerateViewId() => Device.Res.DynamicId("generated_" + Guid.NewGuid().ToString("N"));
    }
}

namespace AndroidX.Core.Widget
{
    public partial class NestedScrollView : FrameLayout
    {
        public NestedScrollView(Context context) : base(context) { }
        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// This jumps straight to the position without animating.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
    }
}

namespace AndroidX.ConstraintLayout.Widget
{
    public partial class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context) { }
        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    /// <summary>Holds the screen and a side drawer (a NavigationView); remembers whether the drawer is open.</summary>
    public partial class DrawerLayout : ViewGroup
    {
        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool IsOpen { get; private set; }
        public event EventHandler DrawerOpened;
        public event EventHandler DrawerClosed;
        public void OpenDrawer(int gravity) { if (IsOpen) return; IsOpen = true; DrawerOpened?.Invoke(this, EventArgs.Empty); }
        public void OpenDrawer(Android.Views.View drawerView) => OpenDrawer((int)GravityFlags.Start);
        public void CloseDrawer(int gravity) => CloseDrawers();
        public void CloseDrawer(Android.Views.View drawerView) => CloseDrawers();
        public void CloseDrawers() { if (!IsOpen) return; IsOpen = false; DrawerClosed?.Invoke(this, EventArgs.Empty); }
        /// <summary>
        /// The gravity or view argument is ignored, and one flag stands for all drawers; AndroidX
        /// checks the drawer at that edge.
        /// </summary>
        public bool IsDrawerOpen(int drawerGravity) => IsOpen;
        public bool IsDrawerOpen(Android.Views.View drawer) => IsOpen;
        /// <summary>
        /// Lock modes are ignored, so a drawer can still be opened in code or from the toolbar
        /// toggle while locked closed.
        /// </summary>
        public void SetDrawerLockMode(int lockMode) { }
        public const int LockModeUnlocked = 0, LockModeLockedClosed = 1;
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    public partial class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.CardView.Widget
{
    public partial class CardView : FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CardView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected CardView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public ColorStateList CardBackgroundColor { get; set; } = ColorStateList.ValueOf(Color.White);
        public void SetCardBackgroundColor(int color) => CardBackgroundColor = ColorStateList.ValueOf(new Color(color));
        public void SetCardBackgroundColor(Color color) => CardBackgroundColor = ColorStateList.ValueOf(color);
        public float Radius { get; set; }
        public float CardElevation { get; set; }
        public bool UseCompatPadding { get; set; }
        public bool PreventCornerOverlap { get; set; }
    }
}

namespace AndroidX.Preference
{
    public static partial class PreferenceManager
    {
        /// <summary>The app's default preferences file (PACKAGE_preferences).</summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => Device.GetPreferences(Device.PackageName + "_preferences");
    }
}

namespace AndroidX.RecyclerView.Widget
{
    /// <summary>A list whose rows come from an Adapter of ViewHolders; rows are made when asked for (screen print, host tap).</summary>
    public partial class RecyclerView : ViewGroup
    {
        public abstract partial class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(Android.Views.View itemView) { ItemView = itemView; }
            public Android.Views.View ItemView { get; }
            public int AdapterPosition { get; internal set; } = -1;
            public int BindingAdapterPosition => AdapterPosition;
            public int AbsoluteAdapterPosition => AdapterPosition;
            public int LayoutPosition => AdapterPosition;
            public int ItemViewType { get; internal set; }
        }

        public abstract partial class Adapter : Java.Lang.Object
        {
            internal event Action Changed;
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => -1;
            public bool HasStableIds { get; set; }
            public void NotifyDataSetChanged() => Changed?.Invoke();
            public void NotifyItemChanged(int position) => Changed?.Invoke();
            public void NotifyItemInserted(int position) => Changed?.Invoke();
            public void NotifyItemRemoved(int position) => Changed?.Invoke();
            public void NotifyItemRangeChanged(int positionStart, int itemCount) => Changed?.Invoke();
            public void NotifyItemRangeInserted(int positionStart, int itemCount) => Changed?.Invoke();
            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => Changed?.Invoke();
            /// <summary>Makes and binds the row for a position.</summary>
            public ViewHolder Row(ViewGroup parent, int position)
            {
                int type = GetItemViewType(position);
                var h = OnCreateViewHolder(parent, type);
                h.AdapterPosition = position; h.ItemViewType = type;
                OnBindViewHolder(h, position);
                return h;
            }
        }

        public abstract partial class LayoutManager : Java.Lang.Object
        {
            public virtual void ScrollToPosition(int position) { }
        }
        public abstract partial class ItemAnimator : Java.Lang.Object { }
        public abstract partial class ItemDecoration : Java.Lang.Object { }
        public abstract partial class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState) { }
        }

        Adapter adapter;
        LayoutManager layout;
        ItemAnimator animator = new DefaultItemAnimator();
        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs) { }
        /// <summary>
        /// Setting the adapter neither subscribes to its Changed event nor builds any rows; rows
        /// exist only when Adapter.Row is called.
        /// </summary>
        public void SetAdapter(Adapter adapter) => this.adapter = adapter;
        public Adapter GetAdapter() => adapter;
        public void SetLayoutManager(LayoutManager layout) => this.layout = layout;
        public LayoutManager GetLayoutManager() => layout;
        public ItemAnimator GetItemAnimator() => animator;
        public void SetItemAnimator(ItemAnimator a) => animator = a;
        public bool HasFixedSize { get; set; }
        /// <summary>
        /// Decorations and scroll listeners are dropped and never called.
        /// </summary>
        public void AddItemDecoration(ItemDecoration decor) { }
        public void AddOnScrollListener(OnScrollListener listener) { }
        public void ScrollToPosition(int position) => layout?.ScrollToPosition(position);
        public void SmoothScrollToPosition(int position) => ScrollToPosition(position);
        public bool NestedScrollingEnabled { get; set; } = true;
    }

    public partial class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0, Vertical = 1;
        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; ReverseLayout = reverseLayout; }
        public int Orientation { get; set; }
        public bool ReverseLayout { get; set; }
        /// <summary>
        /// This is always 0, even with an empty list; AndroidX returns the first visible position,
        /// or -1 when nothing is shown.
        /// </summary>
        public int FindFirstVisibleItemPosition() => 0;
    }

    public partial class GridLayoutManager : LinearLayoutManager
    {
        /// <summary>
        /// The span count is only stored and never affects layout.
        /// </summary>
        public GridLayoutManager(Context context, int spanCount) : base(context) { SpanCount = spanCount; }
        public int SpanCount { get; set; }
    }

    public abstract partial class SimpleItemAnimator : RecyclerView.ItemAnimator
    {
        public bool SupportsChangeAnimations { get; set; } = true;
    }

    public partial class DefaultItemAnimator : SimpleItemAnimator
    {
        public DefaultItemAnimator() { }
    }
}

namespace AndroidX.ViewPager.Widget
{
    /// <summary>Supplies the pages of a ViewPager.</summary>
    public abstract partial class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1, PositionNone = -2;
        internal event Action Changed;
        public abstract int Count { get; }
        public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object);
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new Java.Lang.IllegalStateException("Required method instantiateItem was not overridden");
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => throw new Java.Lang.IllegalStateException("Required method destroyItem was not overridden");
        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public string GetPageTitle(int position) => GetPageTitleFormatted(position)?.ToString();
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
        public virtual void StartUpdate(ViewGroup container) { }
        public virtual void FinishUpdate(ViewGroup container) { }
    }

    /// <summary>Shows one page at a time; pages around the current one are instantiated through the adapter.</summary>
    public partial class ViewPager : ViewGroup
    {
        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }
        public interface IOnPageChangeListener
        {
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
            void OnPageScrollStateChanged(int state);
        }

        PagerAdapter adapter;
        int current;
        readonly Dictionary<int, Java.Lang.Object> pages = new();
        readonly List<IOnPageChangeListener> listeners = new();
        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public event EventHandler<PageSelectedEventArgs> PageSelected;
        /// <summary>
        /// Any value is accepted, so 0 keeps only the current page; AndroidX raises values below 1
        /// to 1.
        /// </summary>
        public int OffscreenPageLimit { get; set; } = 1;
        public void AddOnPageChangeListener(IOnPageChangeListener listener) => listeners.Add(listener);
        public void RemoveOnPageChangeListener(IOnPageChangeListener listener) => listeners.Remove(listener);

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null) { adapter.Changed -= Populate; foreach (var kv in pages.ToList()) adapter.DestroyItem(this, kv.Key, kv.Value); pages.Clear(); }
                adapter = value;
                current = 0;
                if (adapter != null) { adapter.Changed += Populate; Populate(); }
                AdapterChanged?.Invoke();
            }
        }
        internal event Action AdapterChanged;

        public int CurrentItem { get => current; set => SetCurrentItem(value, true); }
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adapter == null) return;
            item = Math.Max(0, Math.Min(adapter.Count - 1, item));
            if (item == current) return;
            current = item;
            Populate();
            // Only OnPageSelected reaches the listeners. OnPageScrolled and
            // OnPageScrollStateChanged are never called, and smoothScroll is ignored, unlike
            // AndroidX, which reports scroll progress and state during the move.
            foreach (var l in listeners.ToArray()) l.OnPageSelected(item);
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
            CurrentChanged?.Invoke(item);
        }
        internal event Action<int> CurrentChanged;

        void Populate()
        {
            if (adapter == null) return;
            adapter.StartUpdate(this);
            foreach (var kv in pages.ToList())
            {
                int np = adapter.GetItemPosition(kv.Value);
                if (np == PagerAdapter.PositionNone || kv.Key >= adapter.Count || Math.Abs(kv.Key - current) > OffscreenPageLimit)
                { adapter.DestroyItem(this, kv.Key, kv.Value); pages.Remove(kv.Key); }
            }
            for (int p = Math.Max(0, current - OffscreenPageLimit); p <= Math.Min(adapter.Count - 1, current + OffscreenPageLimit); p++)
                if (!pages.ContainsKey(p)) pages[p] = adapter.InstantiateItem(this, p);
            adapter.FinishUpdate(this);
        }

        /// <summary>The view of the page on screen.</summary>
        public Android.Views.View CurrentPageView
            => adapter != null && pages.TryGetValue(current, out var o) ? Children.FirstOrDefault(c => adapter.IsViewFromObject(c, o)) : null;
    }
}
