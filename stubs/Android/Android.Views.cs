// Stands in for Android.Views (+ .InputMethods): views that keep what is set on them and raise their events, the layout inflater, menus.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Center = 17, Top = 48, Bottom = 80,
        FillHorizontal = 7, FillVertical = 112, Fill = 119, Start = 8388611, End = 8388613,
    }

    public enum TextAlignment { Inherit = 0, Gravity = 1, TextStart = 2, TextEnd = 3, Center = 4, ViewStart = 5, ViewEnd = 6 }

    public enum Keycode { Unknown = 0, Back = 4, Enter = 66, Del = 67, Menu = 82, Search = 84 }

    public enum KeyEventActions { Down = 0, Up = 1, Multiple = 2 }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    public class MotionEvent : Java.Lang.Object
    {
        /// <summary>
        /// Unlike Android, where X and Y are relative to the view and RawX and RawY are screen
        /// coordinates, this stub sets both pairs to the same values.
        /// </summary>
        public MotionEvent(MotionEventActions action, float x, float y) { Action = action; RawX = X = x; RawY = Y = y; }
        public MotionEventActions Action { get; }
        public float X { get; }
        public float Y { get; }
        public float RawX { get; }
        public float RawY { get; }
    }

    [Flags]
    public enum SoftInput { StateUnspecified = 0, StateHidden = 2, StateAlwaysHidden = 3, AdjustResize = 16, AdjustPan = 32 }

    [Flags]
    public enum WindowManagerFlags { KeepScreenOn = 128, Fullscreen = 1024, Secure = 8192, TranslucentStatus = 67108864, DrawsSystemBarBackgrounds = int.MinValue }

    public interface IViewParent
    {
        IViewParent Parent { get; }
        void BringChildToFront(View child);
        void RequestLayout();
    }

    /// <summary>A view keeps what is set on it and raises its events when the host taps or types.</summary>
    public partial class View : Java.Lang.Object
    {
        public const int NoId = -1;

        public interface IOnClickListener { void OnClick(View v); }
        public interface IOnLongClickListener { bool OnLongClick(View v); }
        public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }
        public interface IOnFocusChangeListener { void OnFocusChange(View v, bool hasFocus); }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }
        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }
        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }
        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
            public bool Handled { get; set; }
            public Keycode KeyCode { get; }
            public KeyEvent Event { get; }
        }
        public class ScrollChangeEventArgs : EventArgs
        {
            public ScrollChangeEventArgs(View v, int scrollX, int scrollY, int oldScrollX, int oldScrollY)
            { V = v; ScrollX = scrollX; ScrollY = scrollY; OldScrollX = oldScrollX; OldScrollY = oldScrollY; }
            public View V { get; }
            public int ScrollX { get; }
            public int ScrollY { get; }
            public int OldScrollX { get; }
            public int OldScrollY { get; }
        }

        public static class MeasureSpec
        {
            public const int Unspecified = 0, Exactly = 1 << 30, AtMost = 2 << 30;
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;
            public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000));
        }

        Context context;
        ViewStates visibility;
        IOnClickListener clickListener;
        ViewTreeObserver viewTreeObserver;

        public View(Context context) { this.context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { ApplyAttributes(attrs); }
        /// <summary>
        /// The style attribute and style resource arguments are ignored here, while Android would
        /// apply their default attribute values.
        /// </summary>
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }
        protected View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context Context => context;
        public virtual int Id { get; set; } = NoId;
        public Java.Lang.Object Tag { get; set; }
        public virtual ViewStates Visibility { get => visibility; set { if (visibility != value) { visibility = value; RequestLayout(); } } }
        public virtual bool Enabled { get; set; } = true;
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public virtual bool Selected { get; set; }
        public bool Pressed { get; set; }
        public bool Activated { get; set; }
        public bool SaveEnabled { get; set; } = true;
        public float Alpha { get; set; } = 1;
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }
        public float ScaleX { get; set; } = 1;
        public float ScaleY { get; set; } = 1;
        public float Rotation { get; set; }
        public float Elevation { get; set; }
        public string ContentDescription { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public bool VerticalScrollBarEnabled { get; set; } = true;
        public bool HorizontalScrollBarEnabled { get; set; } = true;
        public Drawable Background { get; set; }
        public Android.Content.Res.ColorStateList BackgroundTintList { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public IViewParent Parent { get; internal set; }
        public int Width { get; protected set; }
        public int Height { get; protected set; }
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Right => Left + Width;
        public int Bottom => Top + Height;
        public int ScrollX { get; protected set; }
        public int ScrollY { get; protected set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public int MinimumHeight { get; private set; }
        public int MinimumWidth { get; private set; }
        public bool IsFocused => Device.FocusedView == this;
        /// <summary>
        /// In this stub only this view's own focus counts, whereas Android's HasFocus is also true
        /// when any descendant holds focus.
        /// </summary>
        public bool HasFocus => IsFocused;
        public bool IsShown { get { for (View v = this; v != null; v = v.Parent as View) if (v.Visibility != ViewStates.Visible) return false; return true; } }
        public bool IsAttachedToWindow => RootView is View r && Device.IsAttached(r);
        public IBinder WindowToken => IsAttachedToWindow ? Device.WindowToken : null;
        public IBinder ApplicationWindowToken => WindowToken;
        public View RootView { get { View v = this; while (v.Parent is View p) v = p; return v; } }
        public ViewTreeObserver ViewTreeObserver => viewTreeObserver ??= new ViewTreeObserver();
        public Android.Content.Res.Resources Resources => Context?.Resources ?? new Android.Content.Res.Resources(null);
        public bool HasOnClickListeners => clickListener != null || click != null;
        /// <summary>What the screen print shows for this view (views that show something special override it).</summary>
        internal virtual string ScreenText => null;

        EventHandler click;
        public event EventHandler Click { add { click += value; Clickable = true; } remove { click -= value; } }
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<KeyEventArgs> KeyPress;
        public event EventHandler<ScrollChangeEventArgs> ScrollChange;

        public virtual void SetOnClickListener(IOnClickListener l) { clickListener = l; Clickable = true; }

        /// <summary>What a tap does: the listener and the Click handlers run; true if anything handled it.</summary>
        public virtual bool PerformClick() => ClickOnly();
        internal bool ClickOnly()
        {
            bool handled = false;
            if (clickListener != null) { clickListener.OnClick(this); handled = true; }
            if (click != null) { click(this, EventArgs.Empty); handled = true; }
            return handled;
        }
        public bool CallOnClick() => PerformClick();
        public virtual bool PerformLongClick()
        {
            if (LongClick == null) return false;
            var e = new LongClickEventArgs(true);
            LongClick(this, e);
            return e.Handled;
        }
        internal bool DispatchTouch(MotionEvent e)
        {
            if (Touch == null) return false;
            var a = new TouchEventArgs(true, e);
            Touch(this, a);
            return a.Handled;
        }
        internal bool DispatchKey(Keycode code, KeyEvent e)
        {
            if (KeyPress == null) return false;
            var a = new KeyEventArgs(true, code, e);
            KeyPress(this, a);
            return a.Handled;
        }

        public virtual bool RequestFocus()
        {
            // Only IsShown is checked here; Android also refuses focus, returning false, when the
            // view is not focusable or is disabled.
            if (!IsShown) return false;
            Device.SetFocus(this);
            return true;
        }
        public virtual void ClearFocus() { if (Device.FocusedView == this) Device.SetFocus(null); }
        internal void RaiseFocusChange(bool hasFocus) => FocusChange?.Invoke(this, new FocusChangeEventArgs(hasFocus));

        protected void RaiseScrollChange(int x, int y)
        {
            int ox = ScrollX, oy = ScrollY;
            ScrollX = x; ScrollY = y;
            ScrollChange?.Invoke(this, new ScrollChangeEventArgs(this, x, y, ox, oy));
        }
        public virtual void ScrollTo(int x, int y) => RaiseScrollChange(x, y);

        public View FindViewById(int id) => FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View => Device.CastView<T>(FindViewTraversal(id), id);
        internal virtual View FindViewTraversal(int id) => id != NoId && Id == id ? this : null;
        public View FindViewWithTag(Java.Lang.Object tag) => Descendants().FirstOrDefault(v => Equals(v.Tag, tag));
        internal virtual IEnumerable<View> Descendants() { yield return this; }

        public virtual void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public virtual void SetBackgroundResource(int resid) => Background = resid == 0 ? null : Resources.GetDrawable(resid, null);
        public void SetBackgroundDrawable(Drawable d) => Background = d;
        /// <summary>
        /// Padding is only stored here, while Android's SetPadding also requests a new layout when
        /// the values change.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
        public void SetMinimumHeight(int h) => MinimumHeight = h;
        public void SetMinimumWidth(int w) => MinimumWidth = w;

        /// <summary>
        /// This stub does nothing here, whereas Android schedules a redraw of the view.
        /// </summary>
        public virtual void Invalidate() { }
        /// <summary>The next time the UI thread is free, a layout pass runs (GlobalLayout is raised), as on Android.</summary>
        public virtual void RequestLayout() => Device.LayoutRequested = true;
        public virtual void BringToFront() => Parent?.BringChildToFront(this);
        public void ClearAnimation() { }
        /// <summary>
        /// Each call builds a new animator, unlike Android, which keeps and returns one animator
        /// per view.
        /// </summary>
        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);

        public bool Post(Action action) { Device.Post(action); return true; }
        public bool Post(Java.Lang.IRunnable action) { Device.Post(action.Run); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Device.PostDelayed(action, delayMillis); return true; }
        public bool PostDelayed(Java.Lang.IRunnable action, long delayMillis) { Device.PostDelayed(action.Run, delayMillis); return true; }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
            => SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) { MeasuredWidth = measuredWidth; MeasuredHeight = measuredHeight; }
        public void Layout(int l, int t, int r, int b) { Left = l; Top = t; Width = r - l; Height = b - t; }

        protected virtual IParcelable OnSaveInstanceState() => null;
        protected virtual void OnRestoreInstanceState(IParcelable state) { }

        public static View Inflate(Context context, int resource, ViewGroup root) => LayoutInflater.From(context).Inflate(resource, root);

        /// <summary>Reads the android: attributes every view understands from the layout element.</summary>
        void ApplyAttributes(IAttributeSet attrs)
        {
            if (attrs is not XmlAttributeSet x) return;
            foreach (var (name, value) in x.Attributes)
            {
                switch (name)
                {
                    case "id": Id = Device.IdFromReference(value); break;
                    case "visibility": Visibility = value == "gone" ? ViewStates.Gone : value == "invisible" ? ViewStates.Invisible : ViewStates.Visible; break;
                    case "enabled": Enabled = value != "false"; break;
                    case "clickable": Clickable = value == "true"; break;
                    case "focusable": Focusable = value == "true"; break;
                    case "tag": Tag = Device.ResolveText(Context, value); break;
                    case "contentDescription": ContentDescription = Device.ResolveText(Context, value); break;
                    case "alpha": if (float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var a)) Alpha = a; break;
                    case "background": if (value.StartsWith("#")) Background = new ColorDrawable(Color.ParseColor(value)); else if (value.StartsWith("@")) Background = Device.DrawableFromReference(Context, value); break;
                }
            }
        }
    }

    public enum MeasureSpecMode { Unspecified = 0, Exactly = 1 << 30, AtMost = unchecked((int)0x80000000) }

    /// <summary>A view that holds other views.</summary>
    public partial class ViewGroup : View, IViewParent
    {
        public partial class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;
            public LayoutParams() : this(WrapContent, WrapContent) { }
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) { Width = source.Width; Height = source.Height; }
            /// <summary>
            /// The attribute set is ignored and both sizes become WrapContent; Android reads
            /// layout_width and layout_height from the attributes instead.
            /// </summary>
            public LayoutParams(Context c, IAttributeSet attrs) : this(WrapContent, WrapContent) { }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public partial class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams m) { LeftMargin = m.LeftMargin; TopMargin = m.TopMargin; RightMargin = m.RightMargin; BottomMargin = m.BottomMargin; }
            }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public int MarginStart { get => LeftMargin; set => LeftMargin = value; }
            public int MarginEnd { get => RightMargin; set => RightMargin = value; }
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }

        readonly List<View> children = new();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected ViewGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        public int IndexOfChild(View child) => children.IndexOf(child);
        public IReadOnlyList<View> Children => children;

        public virtual void AddView(View child) => AddView(child, -1);
        public virtual void AddView(View child, int index)
        {
            if (child.Parent != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            var p = child.LayoutParameters;
            child.LayoutParameters = p == null ? GenerateDefaultLayoutParams() : CheckLayoutParams(p) ? p : GenerateLayoutParams(p);
            if (index < 0 || index > children.Count) children.Add(child); else children.Insert(index, child);
            child.Parent = this;
            OnChildAdded(child);
            RequestLayout();
        }
        public virtual void AddView(View child, LayoutParams @params) { child.LayoutParameters = @params; AddView(child, -1); }
        public virtual void AddView(View child, int index, LayoutParams @params) { child.LayoutParameters = @params; AddView(child, index); }
        public virtual void AddView(View child, int width, int height) { child.LayoutParameters = new LayoutParams(width, height); AddView(child, -1); }
        public virtual void RemoveView(View view) { if (children.Remove(view)) { view.Parent = null; RequestLayout(); if (Device.FocusedView != null && view.Descendants().Contains(Device.FocusedView)) Device.SetFocus(null); } }
        public virtual void RemoveViewAt(int index) => RemoveView(children[index]);
        public virtual void RemoveAllViews() { foreach (var c in children.ToArray()) RemoveView(c); }
        protected virtual void OnChildAdded(View child) { }

        /// <summary>A child added here gets this layout's kind of layout parameters (made from the ones it had).</summary>
        protected virtual bool CheckLayoutParams(LayoutParams p) => p != null;
        protected virtual LayoutParams GenerateLayoutParams(LayoutParams p) => p;
        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        /// <summary>The layout parameters a view inflated for this parent gets.</summary>
        internal LayoutParams LayoutParamsFor(LayoutParams p) => CheckLayoutParams(p) ? p : GenerateLayoutParams(p);

        public virtual void BringChildToFront(View child)
        {
            if (children.Remove(child)) children.Add(child);
        }

        internal override View FindViewTraversal(int id)
        {
            if (id != NoId && Id == id) return this;
            foreach (var c in children)
            {
                var v = c.FindViewTraversal(id);
                if (v != null) return v;
            }
            return null;
        }

        internal override IEnumerable<View> Descendants()
        {
            yield return this;
            foreach (var c in children.ToArray())
                foreach (var d in c.Descendants()) yield return d;
        }
    }

    public partial class ViewTreeObserver : Java.Lang.Object
    {
        public event EventHandler GlobalLayout;
        /// <summary>
        /// Nothing in this stub raises PreDraw, and IsAlive is always true, while Android's
        /// observer becomes dead once it is replaced.
        /// </summary>
        public event EventHandler<PreDrawEventArgs> PreDraw;
        public class PreDrawEventArgs : EventArgs { public bool Handled { get; set; } = true; }
        public bool IsAlive => true;
        internal void DispatchGlobalLayout() => GlobalLayout?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Animations end at once: the target values are set on the view on the next turn of the UI thread.</summary>
    public partial class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View view;
        readonly List<Action<View>> changes = new();
        Android.Animation.Animator.IAnimatorListener listener;
        Action endAction;
        bool scheduled, started;

        internal ViewPropertyAnimator(View view) { this.view = view; }

        ViewPropertyAnimator Change(Action<View> change) { changes.Add(change); Schedule(); return this; }
        public ViewPropertyAnimator Alpha(float value) => Change(v => v.Alpha = value);
        public ViewPropertyAnimator AlphaBy(float value) => Change(v => v.Alpha += value);
        public ViewPropertyAnimator TranslationX(float value) => Change(v => v.TranslationX = value);
        public ViewPropertyAnimator TranslationY(float value) => Change(v => v.TranslationY = value);
        public ViewPropertyAnimator TranslationXBy(float value) => Change(v => v.TranslationX += value);
        public ViewPropertyAnimator TranslationYBy(float value) => Change(v => v.TranslationY += value);
        public ViewPropertyAnimator ScaleX(float value) => Change(v => v.ScaleX = value);
        public ViewPropertyAnimator ScaleY(float value) => Change(v => v.ScaleY = value);
        public ViewPropertyAnimator Rotation(float value) => Change(v => v.Rotation = value);
        public ViewPropertyAnimator RotationBy(float value) => Change(v => v.Rotation += value);
        /// <summary>
        /// The duration is only stored, and the start delay and interpolator are ignored, because
        /// changes apply all at once on the next turn of the UI thread rather than over time.
        /// </summary>
        public ViewPropertyAnimator SetDuration(long duration) { Duration = duration; return this; }
        public ViewPropertyAnimator SetStartDelay(long delay) => this;
        public ViewPropertyAnimator SetInterpolator(Java.Lang.Object interpolator) => this;
        public ViewPropertyAnimator SetListener(Android.Animation.Animator.IAnimatorListener listener) { this.listener = listener; return this; }
        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable runnable) { endAction = runnable.Run; Schedule(); return this; }
        public ViewPropertyAnimator WithEndAction(Action action) { endAction = action; Schedule(); return this; }
        public long Duration { get; private set; } = 300;
        public void Start() => Schedule();
        /// <summary>
        /// Unlike Android, Cancel does not call the listener's OnAnimationCancel or OnAnimationEnd
        /// here, and the listener callbacks in Run receive null instead of an Animator.
        /// </summary>
        public void Cancel() { changes.Clear(); endAction = null; }

        void Schedule()
        {
            if (scheduled) return;
            scheduled = true;
            Device.Post(Run);
        }

        void Run()
        {
            if (started) return;
            started = true;
            listener?.OnAnimationStart(null);
            foreach (var c in changes) c(view);
            listener?.OnAnimationEnd(null);
            endAction?.Invoke();
        }
    }

    public partial class LayoutInflater : Java.Lang.Object
    {
        internal LayoutInflater(Context context) { Context = context; }
        public Context Context { get; }
        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        /// <summary>Builds the views that res/layout/NAME.xml declares.</summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Inflater.Inflate(Context, resource, root, attachToRoot);
    }

    public partial class MenuInflater : Java.Lang.Object
    {
        readonly Context context;
        public MenuInflater(Context context) { this.context = context; }
        /// <summary>Adds the items that res/menu/NAME.xml declares.</summary>
        public void Inflate(int menuRes, IMenu menu) => Inflater.InflateMenu(context, menuRes, menu);
    }

    [Flags]
    public enum ShowAsAction { Never = 0, IfRoom = 1, Always = 2, WithText = 4, CollapseActionView = 8 }

    public interface IMenu : IDisposable
    {
        IMenuItem Add(string title);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem Add(int titleRes);
        IMenuItem Add(int groupId, int itemId, int order, int titleRes);
        ISubMenu AddSubMenu(string title);
        ISubMenu AddSubMenu(int groupId, int itemId, int order, string title);
        void Clear();
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        bool HasVisibleItems { get; }
        void RemoveItem(int id);
        void RemoveGroup(int groupId);
        void SetGroupVisible(int group, bool visible);
        void SetGroupCheckable(int group, bool checkable, bool exclusive);
        int Size();
    }

    public interface ISubMenu : IMenu
    {
        IMenuItem Item { get; }
        ISubMenu SetHeaderTitle(string title);
    }

    public interface IMenuItem : IDisposable
    {
        int ItemId { get; }
        int GroupId { get; }
        int Order { get; }
        string TitleFormatted { get; }
        bool IsVisible { get; }
        bool IsChecked { get; }
        bool IsCheckable { get; }
        bool IsEnabled { get; }
        bool HasSubMenu { get; }
        ISubMenu SubMenu { get; }
        View ActionView { get; }
        Drawable Icon { get; }
        IMenuItem SetVisible(bool visible);
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetCheckable(bool checkable);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetTitle(string title);
        IMenuItem SetTitle(int title);
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetIcon(Drawable icon);
        IMenuItem SetActionView(int resId);
        IMenuItem SetActionView(View view);
        void SetShowAsAction(ShowAsAction actionEnum);
        IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum);
    }

    public partial class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }
        public ContextThemeWrapper(Context @base, int themeResId) : base(@base) { if (themeResId != 0) SetTheme(themeResId); }
    }

    public partial class Display : Java.Lang.Object
    {
        public int Width => Device.ScreenWidth;
        public int Height => Device.ScreenHeight;
        public int DisplayId => 0;
        /// <summary>
        /// The rotation is always Rotation0 here, whatever the screen.
        /// </summary>
        public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;
        public void GetRealSize(Point outSize) { outSize.X = Device.ScreenWidth; outSize.Y = Device.ScreenHeight; }
        /// <summary>
        /// This stub gives the full screen size, while Android's GetSize leaves out areas taken by
        /// system decorations such as the navigation bar.
        /// </summary>
        public void GetSize(Point outSize) => GetRealSize(outSize);
        public void GetMetrics(DisplayMetrics outMetrics) => outMetrics.SetTo(Device.DisplayMetrics);
        public void GetRealMetrics(DisplayMetrics outMetrics) => outMetrics.SetTo(Device.DisplayMetrics);
    }

    public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }

    public partial class WindowMetrics : Java.Lang.Object
    {
        public Rect Bounds => new Rect(0, 0, Device.ScreenWidth, Device.ScreenHeight);
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
        WindowMetrics CurrentWindowMetrics { get; }
    }

    internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
        public WindowMetrics CurrentWindowMetrics => new WindowMetrics();
    }

    public partial class Window : Java.Lang.Object
    {
        internal Window(Activity activity) { Activity = activity; }
        internal Activity Activity { get; }
        public View DecorView => Activity.DecorView;
        public SoftInput SoftInputMode { get; private set; }
        public WindowManagerFlags Flags { get; private set; }
        public Color StatusBarColor { get; private set; }
        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);
        public void SetStatusBarColor(Color color) => StatusBarColor = color;
    }

    public interface ISurfaceHolderCallback
    {
        void SurfaceCreated(ISurfaceHolder holder);
        void SurfaceChanged(ISurfaceHolder holder, Android.Graphics.Format format, int width, int height);
        void SurfaceDestroyed(ISurfaceHolder holder);
    }

    public interface ISurfaceHolder
    {
        void AddCallback(ISurfaceHolderCallback callback);
        void RemoveCallback(ISurfaceHolderCallback callback);
        Surface Surface { get; }
    }

    public partial class Surface : Java.Lang.Object { public bool IsValid => true; }

    /// <summary>A drawing surface; there is no screen, but its holder tells callbacks it was created once the view is attached.</summary>
    public partial class SurfaceView : View
    {
        sealed class SurfaceHolderImpl : Java.Lang.Object, ISurfaceHolder
        {
            readonly List<ISurfaceHolderCallback> callbacks = new();
            public Surface Surface { get; } = new Surface();
            public void AddCallback(ISurfaceHolderCallback callback) => callbacks.Add(callback);
            public void RemoveCallback(ISurfaceHolderCallback callback) => callbacks.Remove(callback);
            internal IReadOnlyList<ISurfaceHolderCallback> Callbacks => callbacks;
        }
        readonly SurfaceHolderImpl holder = new();
        public SurfaceView(Context context) : base(context) { }
        public SurfaceView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ISurfaceHolder Holder => holder;

        bool created;
        /// <summary>The surface is made when the view is shown on a window (its callbacks are told) and given up when the window goes.</summary>
        internal void ShowSurface(bool shown)
        {
            if (created == shown) return;
            created = shown;
            // Only SurfaceCreated and SurfaceDestroyed are called here, while Android also calls
            // SurfaceChanged at least once after the surface is created.
            foreach (var c in holder.Callbacks.ToList()) if (shown) c.SurfaceCreated(holder); else c.SurfaceDestroyed(holder);
        }
    }
}

namespace Android.Graphics
{
    public enum Format { Unknown = 0, Rgba8888 = 1, Rgb565 = 4, Opaque = -1, Transparent = -2, Translucent = -3 }
}

namespace Android.Views.InputMethods
{
    [Flags] public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }
    [Flags] public enum ShowFlags { None = 0, Implicit = 1, Forced = 2 }
    [Flags] public enum ShowSoftInputFlags { None = 0, Implicit = 1, Forced = 2 }

    /// <summary>The soft keyboard: it only remembers whether it is up.</summary>
    public partial class InputMethodManager : Java.Lang.Object
    {
        public bool IsAcceptingText => Device.KeyboardShown;
        /// <summary>
        /// The window token and flags are ignored; the only effect is clearing the shared keyboard
        /// flag, and the result reports whether the keyboard was up.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) { bool was = Device.KeyboardShown; Device.KeyboardShown = false; return was; }
        public bool HideSoftInputFromWindow(IBinder windowToken, int flags) => HideSoftInputFromWindow(windowToken, (HideSoftInputFlags)flags);
        /// <summary>
        /// The view and flags are ignored, and this always returns true.
        /// </summary>
        public bool ShowSoftInput(View view, ShowFlags flags) { Device.KeyboardShown = true; return true; }
        public bool ShowSoftInput(View view, int flags) => ShowSoftInput(view, (ShowFlags)flags);
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) => Device.KeyboardShown = !Device.KeyboardShown;
    }
}
