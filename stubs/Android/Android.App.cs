// Stands in for Android.App: activities run by the stand-in device (lifecycle, results, menus), the application, dialogs, alarms, notifications.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    /// <summary>One screen. The <see cref="Device"/> creates it and calls its lifecycle; it keeps its views, menus and result.</summary>
    public partial class Activity : ContextThemeWrapper
    {
        View content;
        FrameLayout decor;
        Window window;
        IMenu optionsMenu;
        Intent intent;

        public Activity() { }
        protected Activity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        public Intent Intent { get => intent ??= new Intent(); set => intent = value; }
        public bool IsFinishing { get; internal set; }
        public bool IsDestroyed { get; internal set; }
        public bool IsResumed { get; internal set; }
        public Application Application => Device.Application;
        public override Android.Views.LayoutInflater LayoutInflater => new Android.Views.LayoutInflater(this);
        public MenuInflater MenuInflater => new MenuInflater(this);
        public IWindowManager WindowManager { get; } = new WindowManagerImpl();
        public Window Window => window ??= new Window(this);
        public View CurrentFocus => Device.FocusedView is View f && f.RootView == decor ? f : null;
        public string Title { get; set; }
        public IMenu OptionsMenu => optionsMenu;
        public Activity Parent => null;
        public ComponentName ComponentName => new ComponentName(this, GetType());
        public string LocalClassName => GetType().Name;
        public ScreenOrientation RequestedOrientation { get; set; }

        /// <summary>The window's root view: what SetContentView put there.</summary>
        public View DecorView => decor ??= new FrameLayout(this);
        /// <summary>What SetContentView set, or null.</summary>
        public View ContentView => content;

        internal int ResultCode { get; private set; } = (int)Result.Canceled;
        internal Intent ResultData { get; private set; }

        public virtual void SetContentView(int layoutResID)
        {
            ((FrameLayout)DecorView).RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, (FrameLayout)DecorView, true);
            content = ((FrameLayout)DecorView).GetChildAt(0);
            OnContentChanged();
        }
        public virtual void SetContentView(View view)
        {
            ((FrameLayout)DecorView).RemoveAllViews();
            ((FrameLayout)DecorView).AddView(view);
            content = view;
            OnContentChanged();
        }
        public virtual void OnContentChanged() { }

        public View FindViewById(int id) => DecorView.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => DecorView.FindViewById<T>(id);

        /// <summary>Runs at once when called on the UI thread, otherwise queued on it.</summary>
        public void RunOnUiThread(Action action) => Device.RunOnUiThread(action);
        public void RunOnUiThread(Java.Lang.IRunnable action) => Device.RunOnUiThread(action.Run);

        public virtual void Finish() => Device.Finish(this);
        public void FinishAffinity() => Device.FinishAffinity(this);
        /// <summary>
        /// Does the same as FinishAffinity here, whereas on Android it finishes the whole task and
        /// also removes it from the recent tasks.
        /// </summary>
        public void FinishAndRemoveTask() => Device.FinishAffinity(this);
        public void SetResult(Result resultCode) { ResultCode = (int)resultCode; ResultData = null; }
        public void SetResult(Result resultCode, Intent data) { ResultCode = (int)resultCode; ResultData = data; }

        public virtual void StartActivityForResult(Intent intent, int requestCode) => Device.StartActivity(this, intent, requestCode, null);
        public virtual void StartActivityForResult(Type activityType, int requestCode) => StartActivityForResult(new Intent(this, activityType), requestCode);
        /// <summary>
        /// The options bundle is dropped here, while Android applies it to the launch.
        /// </summary>
        public virtual void StartActivityForResult(Intent intent, int requestCode, Bundle options) => StartActivityForResult(intent, requestCode);

        public void RequestPermissions(string[] permissions, int requestCode) => Device.RequestPermissions(this, permissions, requestCode);
        /// <summary>
        /// Always false here; Android returns true after the user has denied the permission once
        /// without choosing not to be asked again.
        /// </summary>
        public bool ShouldShowRequestPermissionRationale(string permission) => false;

        public void InvalidateOptionsMenu() => Device.Post(() => Device.CreateOptionsMenu(this));
        internal void SetOptionsMenu(IMenu menu) => optionsMenu = menu;
        public void SetTitle(int titleId) => Title = GetString(titleId);

        public virtual void OnBackPressed() => Finish();
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        /// <summary>
        /// Back reaches OnBackPressed as soon as the key goes down here, whereas Android calls it
        /// when the key comes back up.
        /// </summary>
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) { if (keyCode == Keycode.Back) { OnBackPressed(); return true; } return false; }
        /// <summary>
        /// Does nothing and reports the touch as unhandled here, unlike Android, where the default
        /// passes the event on to the window's views.
        /// </summary>
        public virtual bool DispatchTouchEvent(MotionEvent ev) => false;
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual void OnAttachedToWindow() { }
        public virtual void OnUserInteraction() { }
        public virtual void OnLowMemory() { }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        protected virtual void OnUserLeaveHint() { }

        internal void PerformCreate(Bundle b) { OnCreate(b); OnPostCreate(b); }
        internal void PerformStart() => OnStart();
        internal void PerformRestart() => OnRestart();
        internal void PerformResume() { IsResumed = true; OnResume(); OnPostResume(); }
        internal void PerformPause() { IsResumed = false; OnPause(); }
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() { IsDestroyed = true; OnDestroy(); }
        internal void PerformNewIntent(Intent i) => OnNewIntent(i);
        internal void PerformSaveInstanceState(Bundle b) => OnSaveInstanceState(b);
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
        internal void PerformUserLeaveHint() => OnUserLeaveHint();
    }

    /// <summary>The app; the device creates one and calls OnCreate before the first activity.</summary>
    public partial class Application : ContextWrapper
    {
        public Application() { }
        protected Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
        public static Context Context => Device.Application;
        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public virtual void OnLowMemory() { }
        public override Context ApplicationContext => this;

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityDestroyed(Activity activity);
        }
        internal readonly List<IActivityLifecycleCallbacks> LifecycleCallbacks = new();
        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => LifecycleCallbacks.Add(callback);
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => LifecycleCallbacks.Remove(callback);
    }

    /// <summary>A background service; the stand-in only creates it (OnCreate) when asked.</summary>
    public partial class Service : ContextWrapper
    {
        public Service() { }
        protected Service(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
        public virtual IBinder OnBind(Intent intent) => null;
        /// <summary>
        /// Calls OnDestroy at once here, whereas on Android stopSelf asks the system to stop the
        /// service, which calls onDestroy later and not while it is still bound.
        /// </summary>
        public void StopSelf() => OnDestroy();
    }

    /// <summary>A window over the activity. Show puts it on the device's list of open dialogs; the host answers it.</summary>
    public partial class Dialog : Java.Lang.Object, IDialogInterface
    {
        View content;
        public Dialog(Context context) { Context = context; }
        /// <summary>
        /// The theme is ignored here.
        /// </summary>
        public Dialog(Context context, int themeResId) { Context = context; }
        public Context Context { get; }
        public bool IsShowing { get; internal set; }
        public bool Cancelable { get; private set; } = true;
        public string TitleText { get; protected set; }
        public Window Window => (Context as Activity)?.Window;
        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;
        public event EventHandler ShowEvent;
        /// <summary>Root of the dialog's own views (what SetContentView/SetView gave it).</summary>
        public View ContentView => content;

        public virtual void SetTitle(string title) => TitleText = title;
        public void SetCancelable(bool flag) => Cancelable = flag;
        /// <summary>
        /// Ignored here, unlike Android, where a touch outside then cancels the dialog.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public void SetContentView(View view) => content = view;
        public void SetContentView(int layoutResID) => content = Android.Views.LayoutInflater.From(Context).Inflate(layoutResID, null);
        public View FindViewById(int id) => content?.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => content == null ? null : content.FindViewById<T>(id);

        public virtual void Show()
        {
            // OnCreate runs again on every Show that follows a Dismiss, whereas Android creates a
            // dialog only once.
            if (IsShowing) return;
            OnCreate(null);
            IsShowing = true;
            Device.ShowDialog(this);
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            Device.CloseDialog(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
            OnDismissed?.Invoke();
        }
        /// <summary>
        /// Here Hide dismisses the dialog and fires the dismiss handlers, whereas Android's hide
        /// only hides the window and keeps the dialog ready to show again.
        /// </summary>
        public void Hide() => Dismiss();
        public virtual void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }
        internal Action OnDismissed;
    }

    /// <summary>Title, message, up to three buttons, a list of items or a custom view; the host picks a button or item.</summary>
    public partial class AlertDialog : Dialog
    {
        internal sealed class ButtonInfo
        {
            public string Text;
            public EventHandler<DialogClickEventArgs> Handler;
            public Button View;
        }

        internal readonly Dictionary<DialogButtonType, ButtonInfo> Buttons = new();
        internal string[] Items;
        internal int CheckedItem = -1;
        internal bool SingleChoice;
        internal EventHandler<DialogClickEventArgs> ItemHandler;
        internal View CustomView;
        public string Message { get; private set; }

        protected AlertDialog(Context context) : base(context) { }
        protected AlertDialog(Context context, int themeResId) : base(context, themeResId) { }
        internal static AlertDialog Make(Context context) => new AlertDialog(context);

        public override void SetTitle(string title) => TitleText = title;
        public void SetMessage(string message) => Message = message;
        public void SetView(View view) { CustomView = view; SetContentView(view); }
        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => SetButton((DialogButtonType)whichButton, text, handler);
        public void SetButton(DialogButtonType whichButton, string text, EventHandler<DialogClickEventArgs> handler)
        {
            if (text == null) { Buttons.Remove(whichButton); return; }
            Buttons[whichButton] = new ButtonInfo { Text = text, Handler = handler };
        }
        public IReadOnlyList<string> ListItems => Items ?? Array.Empty<string>();
        public IEnumerable<string> ButtonTexts => Buttons.OrderBy(b => (int)b.Key).Select(b => b.Value.Text);

        /// <summary>The button view (it runs its handler and closes the dialog when tapped).</summary>
        public Button GetButton(int whichButton)
        {
            if (!Buttons.TryGetValue((DialogButtonType)whichButton, out var info)) return null;
            if (info.View == null)
            {
                info.View = new Button(Context) { Text = info.Text };
                info.View.Click += (s, e) => Device.Run(() => Press((DialogButtonType)whichButton));
            }
            return info.View;
        }

        internal void Press(DialogButtonType which)
        {
            if (!Buttons.TryGetValue(which, out var info)) throw new InvalidOperationException("The dialog has no " + which + " button");
            info.Handler?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }

        internal void PickItem(int index)
        {
            if (Items == null || index < 0 || index >= Items.Length) throw new InvalidOperationException("The dialog has no item " + index);
            CheckedItem = index;
            // A plain list dismisses before its item handler runs here, whereas Android runs the
            // handler first and dismisses after it.
            if (!SingleChoice) Dismiss();
            ItemHandler?.Invoke(this, new DialogClickEventArgs(index));
        }

        public partial class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;
            public Builder(Context context) { dialog = new AlertDialog(context); Context = context; }
            public Builder(Context context, int themeResId) { dialog = new AlertDialog(context, themeResId); Context = context; }
            public Context Context { get; }

            public Builder SetTitle(string title) { dialog.SetTitle(title); return this; }
            public Builder SetTitle(int titleId) { dialog.SetTitle(Context.GetString(titleId)); return this; }
            public Builder SetMessage(string message) { dialog.SetMessage(message); return this; }
            public Builder SetMessage(int messageId) { dialog.SetMessage(Context.GetString(messageId)); return this; }
            /// <summary>
            /// All icon setters are ignored here.
            /// </summary>
            public Builder SetIcon(int iconId) => this;
            public Builder SetIcon(Android.Graphics.Drawables.Drawable icon) => this;
            public Builder SetIconAttribute(int attrId) => this;
            public Builder SetCancelable(bool cancelable) { dialog.SetCancelable(cancelable); return this; }
            public Builder SetView(View view) { dialog.SetView(view); return this; }
            public Builder SetView(int layoutResId) { dialog.SetView(Android.Views.LayoutInflater.From(Context).Inflate(layoutResId, null)); return this; }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton(DialogButtonType.Positive, text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton(DialogButtonType.Negative, text, handler); return this; }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton(DialogButtonType.Neutral, text, handler); return this; }
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(Context.GetString(textId), handler);
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(Context.GetString(textId), handler);
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(Context.GetString(textId), handler);
            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => SetPositiveButton(text, listener == null ? null : (s, e) => listener.OnClick((IDialogInterface)s, e.Which));
            public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => SetNegativeButton(text, listener == null ? null : (s, e) => listener.OnClick((IDialogInterface)s, e.Which));

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { dialog.Items = items; dialog.ItemHandler = handler; return this; }
            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            { dialog.Items = items; dialog.CheckedItem = checkedItem; dialog.SingleChoice = true; dialog.ItemHandler = handler; return this; }
            public Builder SetSingleChoiceItems(IListAdapter adapter, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            {
                var items = new string[adapter.Count];
                for (int i = 0; i < items.Length; i++) items[i] = adapter.GetItem(i)?.ToString();
                return SetSingleChoiceItems(items, checkedItem, handler);
            }
            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { dialog.OnDismissed = () => listener.OnDismiss(dialog); return this; }

            /// <summary>
            /// Create and Show hand back the same dialog on every call, whereas Android's Builder
            /// makes a new dialog on each create.
            /// </summary>
            public AlertDialog Create() => dialog;
            public AlertDialog Show() { dialog.Show(); return dialog; }
        }
    }

    public interface IDialogInterfaceOnDismissListener { void OnDismiss(IDialogInterface dialog); }

    /// <summary>Shows a time; the host answers it with "HH:mm".</summary>
    public partial class TimePickerDialog : AlertDialog
    {
        public interface IOnTimeSetListener { void OnTimeSet(TimePicker view, int hourOfDay, int minute); }
        readonly IOnTimeSetListener listener;
        /// <summary>
        /// The 24-hour flag and the theme are ignored, and the two button texts are fixed strings
        /// rather than the system's localized ones.
        /// </summary>
        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : this(context, 0, listener, hourOfDay, minute, is24HourView) { }
        public TimePickerDialog(Context context, int themeResId, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context, themeResId)
        {
            this.listener = listener;
            Hour = hourOfDay; Minute = minute;
            SetButton(DialogButtonType.Positive, "OK", (s, e) => listener?.OnTimeSet(new TimePicker(context) { Hour = Hour, Minute = Minute }, Hour, Minute));
            SetButton(DialogButtonType.Negative, "Annulla", null);
        }
        public int Hour { get; private set; }
        public int Minute { get; private set; }
        public void UpdateTime(int hourOfDay, int minuteOfHour) { Hour = hourOfDay; Minute = minuteOfHour; }
    }

    /// <summary>Shows a date; the host answers it with "yyyy-MM-dd".</summary>
    public partial class DatePickerDialog : AlertDialog
    {
        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DatePicker view, int year, int monthOfYear, int dayOfMonth) { View = view; Year = year; Month = monthOfYear; DayOfMonth = dayOfMonth; }
            public DatePicker View { get; }
            public int Year { get; }
            public int Month { get; }
            public int DayOfMonth { get; }
            public DateTime Date => new DateTime(Year, Month + 1, DayOfMonth);
        }
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            Year = year; Month = monthOfYear; Day = dayOfMonth;
            DatePicker = new DatePicker(context);
            DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
            SetButton(DialogButtonType.Positive, "OK", (s, e) => callBack?.Invoke(this, new DateSetEventArgs(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth)));
            SetButton(DialogButtonType.Negative, "Annulla", null);
        }
        public int Year { get; }
        /// <summary>
        /// These values are fixed at construction; the OK button reads the date from DatePicker
        /// instead.
        /// </summary>
        public int Month { get; }
        public int Day { get; }
        public DatePicker DatePicker { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public string Name { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public Android.Views.SoftInput WindowSoftInputMode { get; set; }
        public string ParentActivity { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public bool ClearTaskOnLaunch { get; set; }
        public bool ExcludeFromRecents { get; set; }
        public string TaskAffinity { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public string Name { get; set; }
        public bool AllowBackup { get; set; }
        public bool Debuggable { get; set; }
        public bool UsesCleartextTraffic { get; set; }
        public bool LargeHeap { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string[] DataSchemes { get; set; }
        public string DataHost { get; set; }
        public string[] DataHosts { get; set; }
        public string DataPathPrefix { get; set; }
        public string DataPath { get; set; }
        public string DataMimeType { get; set; }
        public bool AutoVerify { get; set; }
        public string Label { get; set; }
        public int Priority { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; } = true;
        public string Permission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Exported { get; set; }
        public bool Enabled { get; set; } = true;
        public string Name { get; set; }
        public string Label { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { Name = name; }
        public string Name { get; }
        public string Value { get; set; }
        public string Resource { get; set; }
    }

    public enum AlarmType { RtcWakeup = 0, Rtc = 1, ElapsedRealtimeWakeup = 2, ElapsedRealtime = 3 }

    /// <summary>Alarms are kept on the device (Device.Alarms); the host may fire them.</summary>
    public partial class AlarmManager : Java.Lang.Object
    {
        /// <summary>
        /// All three setters go to the device in the same way, so the exact and idle-allowed
        /// variants behave like Set here.
        /// </summary>
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => Device.SetAlarm(type, triggerAtMillis, operation);
        public void SetExact(AlarmType type, long triggerAtMillis, PendingIntent operation) => Device.SetAlarm(type, triggerAtMillis, operation);
        public void SetExactAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation) => Device.SetAlarm(type, triggerAtMillis, operation);
        public void Cancel(PendingIntent operation) => Device.CancelAlarm(operation);
    }

    [Flags]
    public enum PendingIntentFlags { OneShot = 1073741824, NoCreate = 536870912, CancelCurrent = 268435456, UpdateCurrent = 134217728, Immutable = 67108864, Mutable = 33554432 }

    public enum PendingIntentKind { Activity, Broadcast, Service }

    /// <summary>An intent to send later (alarm, notification tap).</summary>
    public partial class PendingIntent : Java.Lang.Object
    {
        internal PendingIntent(Context context, PendingIntentKind kind, int requestCode, Intent intent, PendingIntentFlags flags)
        { Context = context; Kind = kind; RequestCode = requestCode; Intent = intent; Flags = flags; }
        public Context Context { get; }
        public PendingIntentKind Kind { get; }
        public int RequestCode { get; }
        public Intent Intent { get; }
        public PendingIntentFlags Flags { get; }
        /// <summary>
        /// A new object is returned on every call, even with NoCreate, whereas Android hands back a
        /// matching existing PendingIntent and returns null for NoCreate when there is none.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, PendingIntentKind.Activity, requestCode, intent, flags);
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, PendingIntentKind.Broadcast, requestCode, intent, flags);
        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, PendingIntentKind.Service, requestCode, intent, flags);
        /// <summary>Delivers the intent: starts the activity or calls the receiver.</summary>
        public void Send() => Device.SendPending(this);
        public void Cancel() => Device.CancelAlarm(this);
        /// <summary>
        /// Only the kind, request code and component type are compared here, whereas Android also
        /// compares the intent's action, data, type and categories.
        /// </summary>
        public override bool Equals(object obj) => obj is PendingIntent p && p.Kind == Kind && p.RequestCode == RequestCode && p.Intent?.ComponentType == Intent?.ComponentType;
        public override int GetHashCode() => HashCode.Combine(Kind, RequestCode, Intent?.ComponentType);
    }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }
    public enum NotificationPriority { Min = -2, Low = -1, Default = 0, High = 1, Max = 2 }

    /// <summary>A posted notification as the device records it.</summary>
    public partial class Notification : Java.Lang.Object
    {
        public string ChannelId { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public string SubText { get; internal set; }
        public string BigText { get; internal set; }
        public int SmallIcon { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public override string ToString() => $"{Title}: {BigText ?? Text}";
    }

    public partial class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
        /// <summary>
        /// Vibration, lights and badge settings are ignored here.
        /// </summary>
        public void EnableVibration(bool vibration) { }
        public void EnableLights(bool lights) { }
        public void SetShowBadge(bool showBadge) { }
    }

    public partial class NotificationManager : Java.Lang.Object
    {
        public void CreateNotificationChannel(NotificationChannel channel) => Device.NotificationChannels[channel.Id] = channel;
        public void Notify(int id, Notification notification) => Device.PostNotification(id, notification);
        /// <summary>
        /// The tag is ignored here, so two notifications with different tags but the same id
        /// replace each other, unlike Android, which keys them by tag and id together.
        /// </summary>
        public void Notify(string tag, int id, Notification notification) => Device.PostNotification(id, notification);
        public void Cancel(int id) => Device.Notifications.Remove(id);
        public void CancelAll() => Device.Notifications.Clear();
        /// <summary>
        /// Always true here, whatever the user or the channel settings.
        /// </summary>
        public bool AreNotificationsEnabled() => true;
    }
}
