// Stands in for Android.Content (+ .PM, .Res): contexts, intents, shared preferences, resources read from 002's res/ folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0, WorldReadable = 1, WorldWriteable = 2, Append = 32768, MultiProcess = 4 }

    /// <summary>Everything an app asks of its surroundings; on the stand-in the answers come from the <see cref="Device"/>.</summary>
    public partial class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string InputMethodService = "input_method";
        public const string AlarmService = "alarm";
        public const string CameraService = "camera";
        public const string NotificationService = "notification";
        public const string WindowService = "window";
        public const string ConnectivityService = "connectivity";
        public const string LocationService = "location";
        public const string VibratorService = "vibrator";
        public const string ClipboardService = "clipboard";

        Android.Content.Res.Resources resources;
        Android.Content.Res.Resources.Theme theme;
        /// <summary>Resources of a context made for another configuration (CreateConfigurationContext).</summary>
        internal Android.Content.Res.Resources ConfigurationResources;

        public virtual Android.Content.Res.Resources Resources => ConfigurationResources ?? (resources ??= new Android.Content.Res.Resources(null));
        public virtual Android.Content.Res.Resources.Theme Theme => theme ??= new Android.Content.Res.Resources.Theme(Resources);
        public virtual void SetTheme(int resid) => Theme.ApplyStyle(resid, true);
        public virtual Android.Content.Res.AssetManager Assets => Device.Assets;
        public virtual ContentResolver ContentResolver { get; } = new ContentResolver();
        public virtual string PackageName => Device.PackageName;
        public virtual Android.Content.PM.PackageManager PackageManager => Device.PackageManager;
        public virtual Context ApplicationContext => (Context)Device.Application ?? this;
        public virtual Android.Views.LayoutInflater LayoutInflater => new Android.Views.LayoutInflater(this);

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
        public string GetText(int resId) => Resources.GetString(resId);
        public Drawable GetDrawable(int id) => Resources.GetDrawable(id, Theme);
        public Color GetColor(int id) => Resources.GetColor(id, Theme);
        public Android.Content.Res.ColorStateList GetColorStateList(int id) => Resources.GetColorStateList(id, Theme);
        public Android.Content.Res.TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs) => Theme.ObtainStyledAttributes(set, attrs, 0, 0);

        public virtual Java.Lang.Object GetSystemService(string name) => Device.GetSystemService(this, name);

        /// <summary>
        /// The mode is ignored.
        /// </summary>
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => Device.GetPreferences(name);

        public virtual Android.Content.PM.Permission CheckSelfPermission(string permission) => Device.CheckPermission(permission);

        public virtual void StartActivity(Intent intent) => Device.StartActivity(this, intent, -1, null);
        public virtual void StartActivity(Type type) => StartActivity(new Intent(this, type));
        /// <summary>
        /// options are dropped.
        /// </summary>
        public virtual void StartActivity(Intent intent, Bundle options) => StartActivity(intent);
        public virtual void SendBroadcast(Intent intent) => Device.SendBroadcast(this, intent);

        /// <summary>
        /// The override replaces the whole configuration, so a field it leaves unset (such as
        /// Locale) stays unset, whereas Android lays only the override's set fields over the base
        /// configuration.
        /// </summary>
        public virtual Context CreateConfigurationContext(Android.Content.Res.Configuration overrideConfiguration)
        {
            return new ContextWrapper(this) { ConfigurationResources = new Android.Content.Res.Resources(overrideConfiguration) };
        }

        public virtual string FilesDirPath => Device.FilesFolder;
        public virtual string CacheDirPath => Device.CacheFolder;
    }

    public partial class ContextWrapper : Context
    {
        Context baseContext;
        public ContextWrapper() { }
        public ContextWrapper(Context @base) { baseContext = @base; }
        public Context BaseContext => baseContext;
        protected virtual void AttachBaseContext(Context @base) => baseContext = @base;
        internal void AttachBase(Context @base) => AttachBaseContext(@base);
        public override Android.Content.Res.Resources Resources => ConfigurationResources ?? (baseContext != null && baseContext != this ? baseContext.Resources : base.Resources);
    }

    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000, SingleTop = 0x20000000, NewTask = 0x10000000, ClearTop = 0x04000000,
        ClearTask = 0x00008000, ReorderToFront = 0x00020000, NoAnimation = 0x00010000, GrantReadUriPermission = 1,
    }

    /// <summary>A message to start something: the activity type (or an action and data for other apps) plus extras.</summary>
    public partial class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionInsert = "android.intent.action.INSERT";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionEdit = "android.intent.action.EDIT";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        /// <summary>
        /// The context is not used, so Package stays null; Android takes the package from the
        /// context.
        /// </summary>
        public Intent(Context packageContext, Type type) { ComponentType = type; }
        /// <summary>
        /// Package is not copied, unlike Android's copy constructor.
        /// </summary>
        public Intent(Intent o)
        {
            Action = o.Action; Data = o.Data; ComponentType = o.ComponentType; Flags = o.Flags; Type = o.Type;
            Extras = o.Extras == null ? null : new Bundle(o.Extras);
            foreach (var c in o.Categories) Categories.Add(c);
        }

        /// <summary>The activity/service/receiver class this intent names explicitly.</summary>
        public Type ComponentType { get; set; }
        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        public Bundle Extras { get; private set; }
        public ICollection<string> Categories { get; } = new List<string>();
        public string DataString => Data?.ToString();

        Bundle E => Extras ??= new Bundle();

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { Categories.Add(category); return this; }
        public Intent SetClass(Context packageContext, Type type) { ComponentType = type; return this; }
        public Intent SetPackage(string packageName) { Package = packageName; return this; }
        public string Package { get; private set; }

        public Intent PutExtra(string name, string value) { E.PutString(name, value); return this; }
        public Intent PutExtra(string name, bool value) { E.PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, int value) { E.PutInt(name, value); return this; }
        public Intent PutExtra(string name, long value) { E.PutLong(name, value); return this; }
        public Intent PutExtra(string name, double value) { E.PutDouble(name, value); return this; }
        public Intent PutExtra(string name, float value) { E.PutFloat(name, value); return this; }
        public Intent PutExtra(string name, int[] value) { E.PutIntArray(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { E.PutStringArray(name, value); return this; }
        public Intent PutExtra(string name, Bundle value) { E.PutBundle(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { E.PutParcelable(name, value); return this; }
        public Intent PutExtras(Bundle extras) { E.PutAll(extras); return this; }

        public bool HasExtra(string name) => Extras?.ContainsKey(name) ?? false;
        public string GetStringExtra(string name) => Extras?.GetString(name);
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras?.ContainsKey(name) == true ? Extras.GetBoolean(name) : defaultValue;
        public int GetIntExtra(string name, int defaultValue) => Extras?.ContainsKey(name) == true ? Extras.GetInt(name) : defaultValue;
        public long GetLongExtra(string name, long defaultValue) => Extras?.ContainsKey(name) == true ? Extras.GetLong(name) : defaultValue;
        public double GetDoubleExtra(string name, double defaultValue) => Extras?.ContainsKey(name) == true ? Extras.GetDouble(name) : defaultValue;
        public int[] GetIntArrayExtra(string name) => Extras?.GetIntArray(name);
        public string[] GetStringArrayExtra(string name) => Extras?.GetStringArray(name);
        public Bundle GetBundleExtra(string name) => Extras?.GetBundle(name);
        public Java.Lang.Object GetParcelableExtra(string name) => Extras?.GetParcelable(name);
        public void RemoveExtra(string name) => Extras?.Remove(name);

        public static Intent CreateChooser(Intent target, string title)
        {
            var i = new Intent(ActionChooser);
            i.PutExtra(ExtraIntent, target);
            i.PutExtra(ExtraTitle, title);
            return i;
        }

        public override string ToString()
        {
            var parts = new List<string>();
            if (ComponentType != null) parts.Add(ComponentType.Name);
            if (Action != null) parts.Add(Action);
            if (Data != null) parts.Add(Data.ToString());
            if (Type != null) parts.Add(Type);
            return "Intent{" + string.Join(" ", parts) + "}";
        }
    }

    public interface ISharedPreferences : IDisposable
    {
        IDictionary<string, object> All { get; }
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
        bool GetBoolean(string key, bool defValue);
        float GetFloat(string key, float defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        string GetString(string key, string defValue);
        ICollection<string> GetStringSet(string key, ICollection<string> defValues);
    }

    public interface ISharedPreferencesEditor : IDisposable
    {
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);
        ISharedPreferencesEditor Remove(string key);
    }

    public interface IDialogInterface : IDisposable
    {
        void Cancel();
        void Dismiss();
    }

    public interface IDialogInterfaceOnClickListener
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public DialogClickEventArgs(DialogButtonType which) { Which = (int)which; }
        public int Which { get; }
    }

    /// <summary>Answers queries on content providers; the stand-in device has none, so queries come back empty.</summary>
    public partial class ContentResolver : Java.Lang.Object
    {
        public System.IO.Stream OpenInputStream(Android.Net.Uri uri) => Device.OpenContent(uri);

        /// <summary>
        /// Rows of the device's content table at the uri (Device.ContentTables; "…/ID" picks the row whose _id is ID),
        /// filtered by a "column = ?" selection, with the projection's columns (all when null).
        /// </summary>
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var key = uri?.ToString() ?? "";
            string idFilter = null;
            if (!Device.ContentTables.TryGetValue(key, out var table))
            {
                int slash = key.LastIndexOf('/');
                if (slash > 0 && Device.ContentTables.TryGetValue(key.Substring(0, slash), out table)) idFilter = key.Substring(slash + 1);
            }
            var columns = projection ?? table?.Columns ?? Array.Empty<string>();
            var cursor = new Android.Database.MatrixCursor(columns);
            if (table == null) return cursor;
            IEnumerable<object[]> rows = table.Rows;
            if (idFilter != null) rows = rows.Where(r => Equals(Cell(table, r, "_id")?.ToString(), idFilter));
            var m = selection == null ? null : System.Text.RegularExpressions.Regex.Match(selection, @"^\s*(\w+)\s*=\s*\?\s*$");
            if (m != null && m.Success && selectionArgs?.Length > 0) rows = rows.Where(r => Equals(Cell(table, r, m.Groups[1].Value)?.ToString(), selectionArgs[0]));
            foreach (var r in rows) cursor.AddRow(columns.Select(c => Cell(table, r, c)).ToArray());
            return cursor;
        }

        static object Cell(Device.ContentTable t, object[] row, string column)
        {
            int i = Array.IndexOf(t.Columns, column);
            return i >= 0 && i < row.Length ? row[i] : null;
        }
    }

    public partial class BroadcastReceiver : Java.Lang.Object
    {
        public virtual void OnReceive(Context context, Intent intent) { }
    }

    public class ComponentName : Java.Lang.Object
    {
        /// <summary>
        /// PackageName stays null here, while Android takes it from the context.
        /// </summary>
        public ComponentName(Context context, Type type) { ClassName = type.FullName; }
        public ComponentName(string package, string className) { PackageName = package; ClassName = className; }
        public string PackageName { get; }
        public string ClassName { get; }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum ConfigChanges
    {
        Mcc = 1, Mnc = 2, Locale = 4, Touchscreen = 8, Keyboard = 16, KeyboardHidden = 32, Navigation = 64,
        Orientation = 128, ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048,
        Density = 4096, LayoutDirection = 8192, FontScale = 1073741824,
    }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5, FullSensor = 10, Locked = 14 }

    [Flags]
    public enum PackageInfoFlags { None = 0, Activities = 1, MetaData = 128, Permissions = 4096 }

    public partial class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
        /// <summary>
        /// Only VersionCode is returned; Android puts the major version code in the high 32 bits.
        /// </summary>
        public long LongVersionCode => VersionCode;
    }

    public class NameNotFoundException : Java.Lang.Exception
    {
        public NameNotFoundException(string message) : base(message) { }
    }

    public partial class PackageManager : Java.Lang.Object
    {
        public const string FeatureCamera = "android.hardware.camera";
        public const string FeatureCameraFlash = "android.hardware.camera.flash";

        /// <summary>The app's own package answers from AndroidManifest.xml; other packages are not installed.</summary>
        public virtual PackageInfo GetPackageInfo(string packageName, int flags)
        {
            if (packageName == Device.PackageName)
                return new PackageInfo { PackageName = packageName, VersionName = Device.VersionName, VersionCode = Device.VersionCode };
            throw new NameNotFoundException(packageName);
        }
        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => GetPackageInfo(packageName, (int)flags);
        /// <summary>
        /// Always false, whereas Android reports the features the device has.
        /// </summary>
        public virtual bool HasSystemFeature(string name) => false;
        /// <summary>
        /// Always null, even for this app's own package, whereas Android returns a launch intent
        /// when the package has a launcher activity.
        /// </summary>
        public virtual Intent GetLaunchIntentForPackage(string packageName) => null;
    }
}
