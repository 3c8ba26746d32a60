// Stands in for Android.Widget: text fields, buttons, lists and their adapters, pickers, toasts — each keeps its state and raises its events.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Imitates Android's widget classes: text fields, buttons, pickers, layouts and adapter-backed
    /// lists keep their state in plain properties. Setters and driver methods such as Drag, Pick
    /// and PerformItemClick raise the same events a user action would. Layout, drawing and
    /// animation are not modeled.
    /// </summary>
    public enum Orientation { Horizontal = 0, Vertical = 1 }
    public enum ChoiceMode { None = 0, Single = 1, Multiple = 2, MultipleModal = 3 }
    public enum ToastLength { Short = 0, Long = 1 }
    public enum ScrollState { Idle = 0, TouchScroll = 1, Fling = 2 }
    public enum LayoutRules
    {
        LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignBaseline = 4, AlignLeft = 5, AlignTop = 6, AlignRight = 7, AlignBottom = 8,
        AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12, CenterInParent = 13, CenterHorizontal = 14,
        CenterVertical = 15, StartOf = 16, EndOf = 17, AlignStart = 18, AlignEnd = 19, AlignParentStart = 20, AlignParentEnd = 21,
    }

    public partial class TextView : View
    {
        string text = "";
        Java.Lang.ICharSequence formatted;
        float textSize = 14;

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { ReadText(attrs); }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { ReadText(attrs); }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { ReadText(attrs); }
        protected TextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        void ReadText(IAttributeSet attrs)
        {
            if (attrs is not XmlAttributeSet x) return;
            if (x["text"] is string t) text = Device.ResolveText(Context, t) ?? "";
            if (x["hint"] is string h) Hint = Device.ResolveText(Context, h);
            if (x["checked"] == "true" && this is CompoundButton cb) cb.InitChecked(true);
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, Android.Views.InputMethods.ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public Android.Views.InputMethods.ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }

        /// <summary>Setting the text raises TextChanged and AfterTextChanged as typing would.</summary>
        public string Text
        {
            get => formatted?.ToString() ?? text;
            set
            {
                var old = Text;
                var nv = value ?? "";
                BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(old), 0, old.Length, nv.Length));
                formatted = null;
                text = nv;
                if (old != nv) RequestLayout();
                TextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(nv), 0, old.Length, nv.Length));
                // AfterTextChanged gets a null Editable in this stub, unlike Android, which passes
                // the view's editable text.
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(null));
            }
        }
        public Java.Lang.ICharSequence TextFormatted
        {
            get => formatted ?? new Java.Lang.String(text);
            set { Text = value?.ToString(); formatted = value; }
        }
        public void SetText(int resid) => Text = Context.GetString(resid);
        public void SetText(string text, BufferType type) => Text = text;
        public int Length() => Text.Length;
        public void Append(string more) => Text += more;
        public virtual string Hint { get; set; }
        public Color CurrentTextColor { get; private set; } = Color.Black;
        public ColorStateList TextColors { get; private set; }
        public void SetTextColor(Color color) { CurrentTextColor = color; TextColors = ColorStateList.ValueOf(color); }
        public void SetTextColor(ColorStateList colors) { TextColors = colors; if (colors != null) CurrentTextColor = new Color(colors.DefaultColor); }
        /// <summary>
        /// The hint color is ignored in this stub, while Android applies it to the hint.
        /// </summary>
        public void SetHintTextColor(Color color) { }
        /// <summary>
        /// This setter stores the value as given. Android's setter treats it as scaled pixels (sp)
        /// and stores the converted pixel size, so on a device a set followed by a get can return a
        /// different number.
        /// </summary>
        public virtual float TextSize { get => textSize; set => textSize = value; }
        public virtual void SetTextSize(ComplexUnitType unit, float size) => textSize = TypedValue.ApplyDimension(unit, size, Device.DisplayMetrics);
        public Typeface Typeface { get; set; }
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf, style);
        public GravityFlags Gravity { get; set; }
        public int MaxLines { get; private set; } = int.MaxValue;
        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
        /// <summary>
        /// Only MaxLines is set in this stub. Android's setLines fixes both the minimum and the
        /// maximum line count.
        /// </summary>
        public void SetLines(int lines) => MaxLines = lines;
        public void SetSingleLine(bool singleLine) => MaxLines = singleLine ? 1 : int.MaxValue;
        public void SetHeight(int pixels) => Height = pixels;
        public void SetWidth(int pixels) => Width = pixels;
        public TextUtils.TruncateAt Ellipsize { get; set; }
        public InputTypes InputType { get; set; }
        public Android.Text.Method.IMovementMethod MovementMethod { get; set; }
        public TextPaint Paint { get; } = new TextPaint();
        public bool AllCaps { get; set; }
        public void SetAllCaps(bool allCaps) => AllCaps = allCaps;
        public Android.Views.InputMethods.ImeAction ImeOptions { get; set; }
        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) => CompoundDrawables = new[] { left, top, right, bottom };
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
            => CompoundDrawables = new[] { left, top, right, bottom }.Select(i => i == 0 ? null : Context.GetDrawable(i)).ToArray();
        public Drawable[] CompoundDrawables { get; private set; } = new Drawable[4];
        public void SetScroller(Scroller s) { }
        /// <summary>
        /// Ignored in this stub. Android makes the text selectable.
        /// </summary>
        public void SetTextIsSelectable(bool selectable) { }
        public void SetError(string error) => Error = error;
        public string Error { get; set; }
        internal bool RaiseEditorAction(Android.Views.InputMethods.ImeAction action)
        {
            if (EditorAction == null) return false;
            var e = new EditorActionEventArgs(true, action, null);
            EditorAction(this, e);
            return e.Handled;
        }

        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }
    }

    public partial class EditText : TextView
    {
        public EditText(Context context) : base(context) { Focusable = FocusableInTouchMode = true; }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = FocusableInTouchMode = true; }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Focusable = FocusableInTouchMode = true; }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { Focusable = FocusableInTouchMode = true; }
        protected EditText(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual bool OnKeyPreIme(Keycode keyCode, KeyEvent e) => false;
        /// <summary>
        /// Only a start is tracked and no range check is made. Android throws
        /// IndexOutOfBoundsException for an index outside the text, and its SelectAll selects from
        /// 0 to the text's end.
        /// </summary>
        public void SetSelection(int index) => SelectionStart = index;
        public void SelectAll() => SelectionStart = 0;
        public int SelectionStart { get; private set; }
    }

    public partial class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context) : base(context) { }
        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public IListAdapter Adapter { get; set; }
        public int Threshold { get; set; } = 2;
        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;
        public event EventHandler<AdapterView.ItemSelectedEventArgs> ItemSelected;
        /// <summary>
        /// No dropdown exists in this stub. On Android, ShowDropDown and DismissDropDown open and
        /// close the suggestion popup.
        /// </summary>
        public void ShowDropDown() { }
        public void DismissDropDown() { }
        /// <summary>Picking a suggestion: its text goes into the field and ItemClick is raised.</summary>
        public void PerformItemClick(int position)
        {
            Text = Adapter?.GetItem(position)?.ToString();
            ItemClick?.Invoke(this, new AdapterView.ItemClickEventArgs(null, null, position, Adapter?.GetItemId(position) ?? position));
        }
    }

    public partial class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { Clickable = true; }
        protected Button(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public partial class CompoundButton : Button
    {
        bool isChecked;
        public CompoundButton(Context context) : base(context) { }
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        internal void InitChecked(bool value) => isChecked = value;

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
        public interface IOnCheckedChangeListener { void OnCheckedChanged(CompoundButton buttonView, bool isChecked); }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        IOnCheckedChangeListener listener;
        public void SetOnCheckedChangeListener(IOnCheckedChangeListener l) => listener = l;

        public virtual bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                listener?.OnCheckedChanged(this, value);
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                (Parent as RadioGroup)?.ChildChecked(this);
            }
        }
        public virtual void Toggle() => Checked = !Checked;
        public void SetButtonDrawable(Drawable d) => ButtonDrawable = d;
        public void SetButtonDrawable(int resId) => ButtonDrawable = resId == 0 ? null : Context.GetDrawable(resId);
        public Drawable ButtonDrawable { get; private set; }
        public ColorStateList ButtonTintList { get; set; }

        /// <summary>A tap toggles (a radio button only checks) and then runs the click handlers.</summary>
        public override bool PerformClick()
        {
            if (this is RadioButton) Checked = true; else Toggle();
            base.PerformClick();
            // Always true in this stub. Android returns what View.performClick returned, which is
            // false when no click listener is set.
            return true;
        }
    }

    public partial class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class CheckedTextView : TextView
    {
        public CheckedTextView(Context context) : base(context) { }
        public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool Checked { get; set; }
    }

    public partial class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string TextOn { get; set; }
        public string TextOff { get; set; }
    }

    public partial class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context) { }
        public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { ReadSrc(attrs); }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { ReadSrc(attrs); }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { ReadSrc(attrs); }
        protected ImageView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        void ReadSrc(IAttributeSet attrs)
        {
            if (attrs is XmlAttributeSet x && (x["src"] ?? x["srcCompat"]) is string s && s.StartsWith("@")) Drawable = Device.DrawableFromReference(Context, s);
        }

        public sealed partial class ScaleType : Java.Lang.Object
        {
            ScaleType(string name) { Name = name; }
            public string Name { get; }
            public static ScaleType Center { get; } = new ScaleType("CENTER");
            public static ScaleType CenterCrop { get; } = new ScaleType("CENTER_CROP");
            public static ScaleType CenterInside { get; } = new ScaleType("CENTER_INSIDE");
            public static ScaleType FitCenter { get; } = new ScaleType("FIT_CENTER");
            public static ScaleType FitXy { get; } = new ScaleType("FIT_XY");
            public static ScaleType Matrix { get; } = new ScaleType("MATRIX");
            public override string ToString() => Name;
        }

        public Drawable Drawable { get; private set; }
        public Bitmap Bitmap => (Drawable as BitmapDrawable)?.Bitmap;
        public ScaleType Scale { get; private set; } = ScaleType.FitCenter;
        public bool AdjustViewBounds { get; private set; }
        public ColorStateList ImageTintList { get; set; }
        public void SetImageResource(int resId) => Drawable = resId == 0 ? null : Context.GetDrawable(resId);
        public void SetImageBitmap(Bitmap bm) => Drawable = bm == null ? null : new BitmapDrawable(bm);
        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;
        /// <summary>
        /// Only the URI string is recorded and no image is loaded. A null URI still yields a new
        /// drawable here, whereas Android clears the image.
        /// </summary>
        public void SetImageURI(Android.Net.Uri uri) => Drawable = new Drawable { Source = uri?.ToString() };
        public void SetScaleType(ScaleType scaleType) => Scale = scaleType;
        public void SetAdjustViewBounds(bool adjustViewBounds) => AdjustViewBounds = adjustViewBounds;
        /// <summary>
        /// The filter goes onto the current drawable only, so it is lost when there is none or when
        /// a new image is set. Android keeps it on the ImageView and applies it to later drawables
        /// too.
        /// </summary>
        public void SetColorFilter(Color color) => Drawable?.SetColorFilter(new PorterDuffColorFilter(color, PorterDuff.Mode.SrcAtop));
        public void SetColorFilter(ColorFilter cf) => Drawable?.SetColorFilter(cf);
        public void ClearColorFilter() => Drawable?.ClearColorFilter();
    }

    public partial class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Clickable = Focusable = true; }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = Focusable = true; }
        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = Focusable = true; }
    }

    public partial class FrameLayout : ViewGroup
    {
        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected FrameLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    public partial class LinearLayout : ViewGroup
    {
        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);
        /// <summary>
        /// Always wrap-content here. Android's vertical LinearLayout gives children match-parent
        /// width by default.
        /// </summary>
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { if (attrs is XmlAttributeSet x && x["orientation"] == "vertical") Orientation = Orientation.Vertical; }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }
        protected LinearLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Orientation Orientation { get; set; }
        public float WeightSum { get; set; }
        public GravityFlags Gravity { get; set; }
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }
    }

    public partial class RelativeLayout : ViewGroup
    {
        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected RelativeLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public GravityFlags Gravity { get; set; }
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;
        // a child added without RelativeLayout parameters gets them, as generateLayoutParams does
        protected override void OnChildAdded(View child) { if (child.LayoutParameters is not LayoutParams) child.LayoutParameters = child.LayoutParameters == null ? new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent) : new LayoutParams(child.LayoutParameters); }

        public new partial class LayoutParams : MarginLayoutParams
        {
            readonly Dictionary<LayoutRules, int> rules = new();
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public void AddRule(LayoutRules verb) => rules[verb] = -1;
            public void AddRule(LayoutRules verb, int subject) => rules[verb] = subject;
            public void RemoveRule(LayoutRules verb) => rules.Remove(verb);
            public int[] GetRules() { var r = new int[22]; foreach (var kv in rules) r[(int)kv.Key] = kv.Value; return r; }
        }
    }

    public partial class GridLayout : ViewGroup
    {
        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams();
        public GridLayout(Context context) : base(context) { }
        public GridLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int ColumnCount { get; set; }
        public int RowCount { get; set; }
        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams() : base(WrapContent, WrapContent) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
        }
    }

    public partial class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public bool FullScroll(FocusSearchDirection direction) { ScrollTo(0, direction == FocusSearchDirection.Down ? int.MaxValue / 2 : 0); return true; }
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
        public bool FillViewport { get; set; }
    }

    public enum FocusSearchDirection { Backward = 1, Forward = 2, Left = 17, Up = 33, Right = 66, Down = 130 }

    public partial class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
    }

    public partial class Scroller : Java.Lang.Object
    {
        public Scroller(Context context) { }
    }

    public partial class ProgressBar : View
    {
        int progress;
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { if (attrs is XmlAttributeSet x && int.TryParse(x["max"], out var max)) Max = max; }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        /// <summary>
        /// The value is stored even while Indeterminate is true; Android ignores progress changes
        /// in that state.
        /// </summary>
        public virtual int Progress { get => progress; set => progress = Math.Max(Min, Math.Min(Max, value)); }
        /// <summary>
        /// Lowering Max here does not pull a larger current Progress down, as Android's setMax
        /// does.
        /// </summary>
        public int Max { get; set; } = 100;
        public int Min { get; set; }
        public bool Indeterminate { get; set; }
        public ColorStateList ProgressTintList { get; set; }
        public ColorStateList IndeterminateTintList { get; set; }
        public void SetProgress(int value, bool animate) => Progress = value;
    }

    public partial class SeekBar : ProgressBar
    {
        public SeekBar(Context context) : base(context) { }
        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
            public SeekBar SeekBar { get; }
            public int Progress { get; }
            public bool FromUser { get; }
        }
        public class StartTrackingTouchEventArgs : EventArgs
        {
            public StartTrackingTouchEventArgs(SeekBar seekBar) { SeekBar = seekBar; }
            public SeekBar SeekBar { get; }
        }
        public class StopTrackingTouchEventArgs : EventArgs
        {
            public StopTrackingTouchEventArgs(SeekBar seekBar) { SeekBar = seekBar; }
            public SeekBar SeekBar { get; }
        }
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;
        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;
        public override int Progress
        {
            get => base.Progress;
            // The comparison uses the unclamped value, so setting 150 when Progress is already 100
            // with Max 100 stores 100 again and still raises ProgressChanged. Android clamps first
            // and raises nothing when the stored value stays the same.
            set { if (base.Progress == value) return; base.Progress = value; ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, base.Progress, false)); }
        }
        /// <summary>What dragging the thumb to a value does.</summary>
        public void Drag(int value)
        {
            StartTrackingTouch?.Invoke(this, new StartTrackingTouchEventArgs(this));
            base.Progress = value;
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, base.Progress, true));
            StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this));
        }
    }

    public partial class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { }
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
            public int CheckedId { get; }
        }
        public interface IOnCheckedChangeListener { void OnCheckedChanged(RadioGroup group, int checkedId); }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        IOnCheckedChangeListener listener;
        bool updating;
        public void SetOnCheckedChangeListener(IOnCheckedChangeListener l) => listener = l;
        public int CheckedRadioButtonId { get; private set; } = NoId;

        public void Check(int id)
        {
            if (id == CheckedRadioButtonId) return;
            updating = true;
            foreach (var rb in Descendants().OfType<RadioButton>()) rb.Checked = rb.Id == id && id != NoId;
            updating = false;
            SetChecked(id);
        }
        public void ClearCheck() => Check(NoId);
        internal void ChildChecked(CompoundButton button)
        {
            if (updating || !button.Checked) return;
            updating = true;
            foreach (var rb in Descendants().OfType<RadioButton>()) if (rb != button) rb.Checked = false;
            updating = false;
            SetChecked(button.Id);
        }
        void SetChecked(int id)
        {
            CheckedRadioButtonId = id;
            listener?.OnCheckedChanged(this, id);
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }
        protected override void OnChildAdded(View child)
        {
            // A checked button added here only records its id. Android also unchecks the group's
            // previously checked button.
            if (child is RadioButton rb && rb.Checked) { CheckedRadioButtonId = rb.Id; }
        }
    }

    public partial class NumberPicker : LinearLayout
    {
        public interface IOnValueChangeListener { void OnValueChange(NumberPicker picker, int oldVal, int newVal); }
        public class ValueChangeEventArgs : EventArgs
        {
            public ValueChangeEventArgs(int oldVal, int newVal) { OldVal = oldVal; NewVal = newVal; }
            public int OldVal { get; }
            public int NewVal { get; }
        }
        int value, min, max;
        IOnValueChangeListener listener;
        public NumberPicker(Context context) : base(context) { }
        public NumberPicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public event EventHandler<ValueChangeEventArgs> ValueChanged;
        /// <summary>
        /// Negative bounds are accepted here. Android throws IllegalArgumentException for a
        /// negative minimum or maximum.
        /// </summary>
        public int MinValue { get => min; set { min = value; if (this.value < min) this.value = min; } }
        public int MaxValue { get => max; set { max = value; if (this.value > max) this.value = max; } }
        /// <summary>
        /// Out-of-range values are always clamped, whatever WrapSelectorWheel says. Android wraps
        /// them around the range when wrapping is on.
        /// </summary>
        public int Value { get => value; set => this.value = Math.Max(min, Math.Min(max, value)); }
        public bool WrapSelectorWheel { get; set; } = true;
        public DescendantFocusability DescendantFocusability { get; set; }
        public string[] DisplayedValues { get; private set; }
        public void SetDisplayedValues(string[] displayedValues) => DisplayedValues = displayedValues;
        public void SetOnValueChangedListener(IOnValueChangeListener l) => listener = l;
        /// <summary>What scrolling the wheel to a value does.</summary>
        public void Pick(int newValue)
        {
            int old = value;
            Value = newValue;
            if (old == value) return;
            listener?.OnValueChange(this, old, value);
            ValueChanged?.Invoke(this, new ValueChangeEventArgs(old, value));
        }
        public string DisplayedValue => DisplayedValues != null && value - min >= 0 && value - min < DisplayedValues.Length ? DisplayedValues[value - min] : value.ToString();
    }

    public enum DescendantFocusability { BeforeDescendants = 131072, AfterDescendants = 262144, BlockDescendants = 393216 }

    public partial class TimePicker : FrameLayout
    {
        public TimePicker(Context context) : base(context) { }
        public TimePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int Hour { get; set; }
        public int Minute { get; set; }
        public Java.Lang.Integer CurrentHour { get => new Java.Lang.Integer(Hour); set => Hour = value.IntValue; }
        public Java.Lang.Integer CurrentMinute { get => new Java.Lang.Integer(Minute); set => Minute = value.IntValue; }
        /// <summary>
        /// The 24-hour setting is ignored in this stub.
        /// </summary>
        public void SetIs24HourView(Java.Lang.Boolean is24) { }
    }

    public partial class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { }
        public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int Year { get; private set; } = DateTime.Today.Year;
        public int Month { get; private set; } = DateTime.Today.Month - 1;
        public int DayOfMonth { get; private set; } = DateTime.Today.Day;
        public DateTime DateTime => new DateTime(Year, Month + 1, DayOfMonth);
        public long MinDate { get; set; }
        public long MaxDate { get; set; }
        /// <summary>
        /// The date is stored as given, and MinDate and MaxDate do not limit it here. Android's
        /// DatePicker keeps the date within them.
        /// </summary>
        public void UpdateDate(int year, int month, int dayOfMonth) { Year = year; Month = month; DayOfMonth = dayOfMonth; }
    }

    public partial class Space : View
    {
        public Space(Context context) : base(context) { }
        public Space(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>A short message; Show records it on the device.</summary>
    public partial class Toast : Java.Lang.Object
    {
        Toast(Context context, string text, ToastLength duration) { Context = context; Text = text; Duration = duration; }
        public Context Context { get; }
        public string Text { get; private set; }
        public ToastLength Duration { get; set; }
        public View View { get; set; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context, text, duration);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context, context.GetString(resId), duration);
        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => new Toast(context, text?.ToString(), duration);
        public void SetText(string s) => Text = s;
        /// <summary>
        /// Gravity and offsets are ignored in this stub, and Cancel below does nothing.
        /// </summary>
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { }
        public void Show() => Device.AddMessage("toast", Text);
        public void Cancel() { }
    }

    // ---- adapters and the views that show them ----

    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        int GetItemViewType(int position);
        int ViewTypeCount { get; }
        bool HasStableIds { get; }
        bool IsEmpty { get; }
        void RegisterDataSetObserver(Android.Database.DataSetObserver observer);
        void UnregisterDataSetObserver(Android.Database.DataSetObserver observer);
    }
    public interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();
        bool IsEnabled(int position);
    }
    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    /// <summary>Holds a .NET value where Java expects an object.</summary>
    public sealed class ObjectHolder : Java.Lang.Object
    {
        public ObjectHolder(object instance) { Instance = instance; }
        public object Instance { get; }
        public override string ToString() => Instance?.ToString();
        internal static Java.Lang.Object Wrap(object o) => o switch { null => null, Java.Lang.Object j => j, string s => new Java.Lang.String(s), _ => new ObjectHolder(o) };
    }

    public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<Android.Database.DataSetObserver> observers = new();
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        public virtual int GetItemViewType(int position) => 0;
        public virtual int ViewTypeCount => 1;
        public virtual bool HasStableIds => false;
        public virtual bool IsEmpty => Count == 0;
        public virtual bool AreAllItemsEnabled() => true;
        public virtual bool IsEnabled(int position) => true;
        public void RegisterDataSetObserver(Android.Database.DataSetObserver observer) => observers.Add(observer);
        public void UnregisterDataSetObserver(Android.Database.DataSetObserver observer) => observers.Remove(observer);
        public virtual void NotifyDataSetChanged() { foreach (var o in observers.ToArray()) o.OnChanged(); }
        public virtual void NotifyDataSetInvalidated() { foreach (var o in observers.ToArray()) o.OnInvalidated(); }
    }

    public abstract partial class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => ObjectHolder.Wrap(this[position]);
    }

    /// <summary>Shows each item's ToString in a TextView (the layout's text1, or the whole row when it is a TextView).</summary>
    public partial class ArrayAdapter : BaseAdapter
    {
        protected readonly List<object> items;
        readonly Context context;
        readonly int resource, textViewResourceId;
        public ArrayAdapter(Context context, int resource) : this(context, resource, 0, new List<object>()) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId) : this(context, resource, textViewResourceId, new List<object>()) { }
        protected ArrayAdapter(Context context, int resource, int textViewResourceId, List<object> items)
        { this.context = context; this.resource = resource; this.textViewResourceId = textViewResourceId; this.items = items; }
        public Context Context => context;
        public int DropDownViewResource { get; private set; }
        public override int Count => items.Count;
        public override Java.Lang.Object GetItem(int position) => ObjectHolder.Wrap(items[position]);
        public override long GetItemId(int position) => position;
        public void SetDropDownViewResource(int resource) => DropDownViewResource = resource;
        /// <summary>
        /// Android turns NotifyOnChange back on after each NotifyDataSetChanged call. This stub
        /// keeps it off until it is set again.
        /// </summary>
        public void SetNotifyOnChange(bool notifyOnChange) => NotifyOnChange = notifyOnChange;
        public bool NotifyOnChange { get; private set; } = true;
        protected void Changed() { if (NotifyOnChange) NotifyDataSetChanged(); }
        public void Clear() { items.Clear(); Changed(); }
        public override View GetView(int position, View convertView, ViewGroup parent) => MakeRow(resource, position, convertView, parent);
        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => MakeRow(DropDownViewResource != 0 ? DropDownViewResource : resource, position, convertView, parent);
        View MakeRow(int res, int position, View convertView, ViewGroup parent)
        {
            var v = convertView ?? LayoutInflater.From(context).Inflate(res, parent, false);
            // If the row is not a TextView or the given id is not found, this stub just leaves the
            // row unfilled, and with no id given it falls back to text1. Android's ArrayAdapter
            // throws an exception in those cases and has no text1 fallback.
            var tv = textViewResourceId != 0 ? v.FindViewById<TextView>(textViewResourceId) : v as TextView ?? v.FindViewById<TextView>(Android.Resource.Id.Text1);
            if (tv != null) tv.Text = items[position]?.ToString();
            return v;
        }
    }

    public partial class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource) : base(context, resource) { }
        /// <summary>
        /// The items are copied into a new list here, so later changes to the caller's list or
        /// array are not seen. Android keeps the passed list itself, and it backs an array with a
        /// fixed-size list on which Add throws UnsupportedOperationException.
        /// </summary>
        public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, 0, objects.Cast<object>().ToList()) { }
        public ArrayAdapter(Context context, int resource, T[] objects) : base(context, resource, 0, objects.Cast<object>().ToList()) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId, objects.Cast<object>().ToList()) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, T[] objects) : base(context, resource, textViewResourceId, objects.Cast<object>().ToList()) { }
        public void Add(T @object) { items.Add(@object); Changed(); }
        public void AddAll(ICollection<T> collection) { items.AddRange(collection.Cast<object>()); Changed(); }
        public void AddAll(params T[] values) { items.AddRange(values.Cast<object>()); Changed(); }
        public void Insert(T @object, int index) { items.Insert(index, @object); Changed(); }
        public void Remove(T @object) { items.Remove(@object); Changed(); }
        public new T GetItem(int position) => (T)items[position];
        public int GetPosition(T item) => items.IndexOf(item);
    }

    /// <summary>Wraps a list adapter with header and footer rows (what ListView.Adapter returns once headers were added).</summary>
    public partial class HeaderViewListAdapter : BaseAdapter
    {
        readonly IList<ListView.FixedViewInfo> headers, footers;
        public HeaderViewListAdapter(IList<ListView.FixedViewInfo> headerViewInfos, IList<ListView.FixedViewInfo> footerViewInfos, IListAdapter adapter)
        { headers = headerViewInfos ?? new List<ListView.FixedViewInfo>(); footers = footerViewInfos ?? new List<ListView.FixedViewInfo>(); WrappedAdapter = adapter; }
        public IListAdapter WrappedAdapter { get; }
        public int HeadersCount => headers.Count;
        public int FootersCount => footers.Count;
        int WrappedCount => WrappedAdapter?.Count ?? 0;
        public override int Count => headers.Count + WrappedCount + footers.Count;
        public override Java.Lang.Object GetItem(int position)
            => position < headers.Count ? headers[position].Data : position < headers.Count + WrappedCount ? WrappedAdapter.GetItem(position - headers.Count) : footers[position - headers.Count - WrappedCount].Data;
        public override long GetItemId(int position) => position >= headers.Count && position < headers.Count + WrappedCount ? WrappedAdapter.GetItemId(position - headers.Count) : -1;
        public override View GetView(int position, View convertView, ViewGroup parent)
            => position < headers.Count ? headers[position].View : position < headers.Count + WrappedCount ? WrappedAdapter.GetView(position - headers.Count, convertView, parent) : footers[position - headers.Count - WrappedCount].View;
        public override bool IsEnabled(int position)
            => position < headers.Count ? headers[position].IsSelectable : position < headers.Count + WrappedCount ? WrappedAdapter.IsEnabled(position - headers.Count) : footers[position - headers.Count - WrappedCount].IsSelectable;
    }

    /// <summary>Base of the views that show an adapter's items.</summary>
    public abstract partial class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) { Handled = handled; Parent = parent; View = view; Position = position; Id = id; }
            public bool Handled { get; set; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
        public class NothingSelectedEventArgs : EventArgs
        {
            public NothingSelectedEventArgs(AdapterView parent) { Parent = parent; }
            public AdapterView Parent { get; }
        }
        public interface IOnItemClickListener { void OnItemClick(AdapterView parent, View view, int position, long id); }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<NothingSelectedEventArgs> NothingSelected;
        IOnItemClickListener itemClickListener;
        public IOnItemClickListener OnItemClickListener { get => itemClickListener; set => itemClickListener = value; }

        /// <summary>The adapter as the base sees it (ListView/GridView/Spinner type it).</summary>
        public abstract IAdapter RawAdapter { get; }
        public View EmptyView { get; set; }
        public int SelectedItemPosition { get; protected set; } = InvalidPosition;
        public Java.Lang.Object SelectedItem => SelectedItemPosition >= 0 && SelectedItemPosition < Count ? RawAdapter.GetItem(SelectedItemPosition) : null;
        public long SelectedItemId => SelectedItemPosition >= 0 && SelectedItemPosition < Count ? RawAdapter.GetItemId(SelectedItemPosition) : long.MinValue;
        public int Count => RawAdapter?.Count ?? 0;
        /// <summary>
        /// In this stub every row counts as visible, from 0 to Count - 1. On Android these
        /// positions depend on layout and scroll position.
        /// </summary>
        public int FirstVisiblePosition => 0;
        public int LastVisiblePosition => Count - 1;
        public Java.Lang.Object GetItemAtPosition(int position) => RawAdapter?.GetItem(position);
        /// <summary>
        /// Gives -1 when there is no adapter. Android returns Long.MinValue (INVALID_ROW_ID) in
        /// that case.
        /// </summary>
        public long GetItemIdAtPosition(int position) => RawAdapter?.GetItemId(position) ?? -1;

        /// <summary>The row view for a position, as the adapter makes it.</summary>
        public View GetRowView(int position) => RawAdapter?.GetView(position, null, this);

        /// <summary>What tapping a row does: ItemClick (and the listener) with the row's view.</summary>
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            bool handled = false;
            if (itemClickListener != null) { itemClickListener.OnItemClick(this, view, position, id); handled = true; }
            if (ItemClick != null) { ItemClick(this, new ItemClickEventArgs(this, view, position, id)); handled = true; }
            return handled;
        }
        public bool PerformItemLongClick(View view, int position, long id)
        {
            if (ItemLongClick == null) return false;
            var e = new ItemLongClickEventArgs(true, this, view, position, id);
            ItemLongClick(this, e);
            return e.Handled;
        }
        protected void RaiseItemSelected(int position)
        {
            SelectedItemPosition = position;
            if (position >= 0 && position < Count) ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, null, position, RawAdapter.GetItemId(position)));
            else NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
        }
        public virtual void SetSelection(int position) => SelectedItemPosition = position;
    }

    public abstract partial class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public abstract T Adapter { get; set; }
        public override IAdapter RawAdapter => Adapter;
    }

    public abstract partial class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
            { View = view; FirstVisibleItem = firstVisibleItem; VisibleItemCount = visibleItemCount; TotalItemCount = totalItemCount; }
            public AbsListView View { get; }
            public int FirstVisibleItem { get; }
            public int VisibleItemCount { get; }
            public int TotalItemCount { get; }
        }
        public class ScrollStateChangedEventArgs : EventArgs
        {
            public ScrollStateChangedEventArgs(AbsListView view, ScrollState scrollState) { View = view; ScrollState = scrollState; }
            public AbsListView View { get; }
            public ScrollState ScrollState { get; }
        }
        public event EventHandler<ScrollEventArgs> Scroll;
        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;
        IListAdapter adapter;
        public override IListAdapter Adapter { get => adapter; set { adapter = value; OnAdapterSet(); } }
        protected virtual void OnAdapterSet() { }
        public ChoiceMode ChoiceMode { get; set; }
        public bool FastScrollEnabled { get; set; }
        public bool SmoothScrollbarEnabled { get; set; }
        public bool TextFilterEnabled { get; set; }
        public Drawable Selector { get; set; }
        public void SetSelector(int resID) { }
        public int CheckedItemPosition { get; private set; } = InvalidPosition;
        /// <summary>
        /// Only one checked position is kept whatever the ChoiceMode, and the call also works in
        /// ChoiceMode.None. Android keeps a set of checked positions in the multiple modes and
        /// ignores the call when the mode is None.
        /// </summary>
        public void SetItemChecked(int position, bool value) { if (value) CheckedItemPosition = position; else if (CheckedItemPosition == position) CheckedItemPosition = InvalidPosition; }
        public bool IsItemChecked(int position) => CheckedItemPosition == position;
        public void SmoothScrollToPosition(int position) => ScrollToItem(position);
        /// <summary>What scrolling so the row at position is first does: Scroll is raised.</summary>
        public void ScrollToItem(int position)
        {
            ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(this, ScrollState.TouchScroll));
            Scroll?.Invoke(this, new ScrollEventArgs(this, position, Math.Max(0, Count - position), Count));
            ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(this, ScrollState.Idle));
        }
        public override bool PerformItemClick(View view, int position, long id)
        {
            if (ChoiceMode == ChoiceMode.Single) CheckedItemPosition = position;
            return base.PerformItemClick(view, position, id);
        }
    }

    public partial class ListView : AbsListView
    {
        public sealed class FixedViewInfo : Java.Lang.Object
        {
            public View View { get; set; }
            public Java.Lang.Object Data { get; set; }
            public bool IsSelectable { get; set; }
        }
        readonly List<FixedViewInfo> headers = new(), footers = new();
        IListAdapter inner;
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected ListView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(null) { }

        public override IListAdapter Adapter
        {
            get => base.Adapter;
            set { inner = value; base.Adapter = value != null && (headers.Count > 0 || footers.Count > 0) ? new HeaderViewListAdapter(headers, footers, value) : value; }
        }
        public Drawable Divider { get; set; }
        public int DividerHeight { get; set; }
        public int HeaderViewsCount => headers.Count;
        public int FooterViewsCount => footers.Count;
        public void AddHeaderView(View v) => AddHeaderView(v, null, true);
        public void AddHeaderView(View v, Java.Lang.Object data, bool isSelectable) { v.Parent ??= this; headers.Add(new FixedViewInfo { View = v, Data = data, IsSelectable = isSelectable }); if (inner != null) Adapter = inner; }
        public void AddFooterView(View v) => AddFooterView(v, null, true);
        public void AddFooterView(View v, Java.Lang.Object data, bool isSelectable) { v.Parent ??= this; footers.Add(new FixedViewInfo { View = v, Data = data, IsSelectable = isSelectable }); if (inner != null) Adapter = inner; }
        public bool RemoveHeaderView(View v) => headers.RemoveAll(h => h.View == v) > 0;
        public bool RemoveFooterView(View v) => footers.RemoveAll(h => h.View == v) > 0;
        public void SetHeaderDividersEnabled(bool headerDividersEnabled) { }

        /// <summary>Header and footer views are searched too (they may be scrolled off).</summary>
        internal override View FindViewTraversal(int id)
        {
            var v = base.FindViewTraversal(id);
            if (v != null) return v;
            foreach (var f in headers.Concat(footers))
                if (f.View?.FindViewTraversal(id) is View found) return found;
            return null;
        }
        internal override IEnumerable<View> Descendants() => base.Descendants().Concat(headers.Concat(footers).Where(f => f.View != null).SelectMany(f => f.View.Descendants()));
        public void SetFooterDividersEnabled(bool footerDividersEnabled) { }
        public override void SetSelection(int position) => SelectedItemPosition = position;
    }

    public partial class GridView : AbsListView
    {
        public GridView(Context context) : base(context) { }
        public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int NumColumns { get; set; } = 1;
        public void SetNumColumns(int numColumns) => NumColumns = numColumns;
    }

    public abstract partial class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        protected AbsSpinner(Context context) : base(context) { }
        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        ISpinnerAdapter adapter;
        public override ISpinnerAdapter Adapter
        {
            get => adapter;
            set { adapter = value; if (value != null && value.Count > 0) Device.Post(() => RaiseItemSelected(SelectedItemPosition < 0 ? 0 : SelectedItemPosition)); else SelectedItemPosition = InvalidPosition; }
        }
        /// <summary>Choosing a row raises ItemSelected when it changes the selection.</summary>
        public override void SetSelection(int position) { if (position != SelectedItemPosition) RaiseItemSelected(position); }
        public void SetSelection(int position, bool animate) => SetSelection(position);
    }

    public partial class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string Prompt { get; set; }
    }

}

namespace Android.Views.InputMethods
{
    public enum ImeAction { ImeNull = 0, Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7 }
}

namespace Android.Database
{
    public abstract partial class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
        public virtual void OnInvalidated() { }
    }
}
