// Stands in for Android.OS and Android.Util: bundles, the main looper and handlers on the device's UI thread, build info, logging, attribute sets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;

namespace Android.OS
{
    public interface IParcelable { }
    public interface IBinder { }

    internal sealed class Binder : Java.Lang.Object, IBinder { }

    /// <summary>Key/value bag handed between activities.</summary>
    public partial class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> map = new();
        public Bundle() { }
        public Bundle(Bundle b) { if (b != null) foreach (var kv in b.map) map[kv.Key] = kv.Value; }
        public ICollection<string> KeySet() => map.Keys.ToList();
        public bool ContainsKey(string key) => map.ContainsKey(key);
        public bool IsEmpty => map.Count == 0;
        public int Size() => map.Count;
        public void Remove(string key) => map.Remove(key);
        public void Clear() => map.Clear();
        public void PutAll(Bundle b) { if (b != null) foreach (var kv in b.map) map[kv.Key] = kv.Value; }
        public object Get(string key) => map.TryGetValue(key, out var v) ? v : null;

        T Get<T>(string key, T def) => map.TryGetValue(key, out var v) && v is T t ? t : def;

        public void PutString(string key, string value) => map[key] = value;
        public void PutBoolean(string key, bool value) => map[key] = value;
        public void PutInt(string key, int value) => map[key] = value;
        public void PutLong(string key, long value) => map[key] = value;
        public void PutFloat(string key, float value) => map[key] = value;
        public void PutDouble(string key, double value) => map[key] = value;
        public void PutIntArray(string key, int[] value) => map[key] = value;
        public void PutStringArray(string key, string[] value) => map[key] = value;
        public void PutStringArrayList(string key, IList<string> value) => map[key] = value;
        public void PutBundle(string key, Bundle value) => map[key] = value;
        public void PutParcelable(string key, IParcelable value) => map[key] = value;
        internal void PutObject(string key, object value) => map[key] = value;

        public string GetString(string key) => Get<string>(key, null);
        public string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public bool GetBoolean(string key) => Get(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Get(key, defaultValue);
        public int GetInt(string key) => Get(key, 0);
        public int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public long GetLong(string key) => Get(key, 0L);
        public long GetLong(string key, long defaultValue) => Get(key, defaultValue);
        public float GetFloat(string key) => Get(key, 0f);
        public double GetDouble(string key) => Get(key, 0d);
        public int[] GetIntArray(string key) => Get<int[]>(key, null);
        public string[] GetStringArray(string key) => Get<string[]>(key, null);
        public IList<string> GetStringArrayList(string key) => Get<IList<string>>(key, null);
        public Bundle GetBundle(string key) => Get<Bundle>(key, null);
        public Java.Lang.Object GetParcelable(string key) => Get<Java.Lang.Object>(key, null);
    }

    public enum BuildVersionCodes
    {
        Base = 1, IceCreamSandwich = 14, JellyBean = 16, Kitkat = 19, Lollipop = 21, M = 23, N = 24, O = 26, P = 28,
        Q = 29, R = 30, S = 31, SV2 = 32, Tiramisu = 33, UpsideDownCake = 34, VanillaIceCream = 35,
    }

    public static partial class Build
    {
        public static string Manufacturer => Device.Manufacturer;
        public static string Model => Device.Model;
        public static string Brand => Device.Manufacturer;
        public static string Product => Device.Model;
        public static partial class VERSION
        {
            public static BuildVersionCodes SdkInt => Device.SdkInt;
            /// <summary>
            /// Release is SdkInt less 20, so level 34 gives "14". Android reports the device's own
            /// release string.
            /// </summary>
            public static string Release => ((int)Device.SdkInt - 20).ToString();
        }
    }

    /// <summary>The message loop of a thread; the stand-in has one, the device's UI thread.</summary>
    public sealed partial class Looper : Java.Lang.Object
    {
        internal Looper() { }
        public static Looper MainLooper { get; } = new Looper();
        public static Looper MyLooper() => Device.IsUiThread ? MainLooper : null;
        public static void Prepare() { }
        public bool IsCurrentThread => Device.IsUiThread;
        /// <summary>
        /// This is always null, unlike Android, which returns the looper's thread.
        /// </summary>
        public Java.Lang.Thread Thread => null;
    }

    /// <summary>Posts work to the device's UI thread.</summary>
    public partial class Handler : Java.Lang.Object
    {
        public Handler() { }
        public Handler(Looper looper) { Looper = looper; }
        public Handler(Looper looper, Action<Message> callback) { Looper = looper; }
        public Looper Looper { get; } = Looper.MainLooper;
        public bool Post(Action action) { Device.Post(action); return true; }
        public bool Post(Java.Lang.IRunnable r) { Device.Post(r.Run); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Device.PostDelayed(action, delayMillis); return true; }
        public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis) { Device.PostDelayed(r.Run, delayMillis); return true; }
        /// <summary>
        /// Posts are never removed here: an action already handed to Post or PostDelayed still
        /// runs. On Android these calls drop the pending callbacks.
        /// </summary>
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) { }
        public void RemoveCallbacks(Java.Lang.IRunnable r) { }
    }

    public partial class Message : Java.Lang.Object
    {
        public int What { get; set; }
        public Java.Lang.Object Obj { get; set; }
    }

    public static partial class Process
    {
        public static int MyPid() => System.Environment.ProcessId;
        /// <summary>Killing the own process ends the app on the device (activities destroyed); the host keeps running.</summary>
        public static void KillProcess(int pid) { if (pid == System.Environment.ProcessId) Device.KillApp(); }
    }

    /// <summary>Runs RunInBackground on a worker thread, then OnPostExecute on the UI thread.</summary>
    public abstract partial class AsyncTask<TParams, TProgress, TResult> : Java.Lang.Object
    {
        protected abstract TResult RunInBackground(params TParams[] @params);
        protected virtual void OnPreExecute() { }
        protected virtual void OnPostExecute(TResult result) { }
        protected virtual void OnProgressUpdate(params TProgress[] values) { }
        public bool IsCancelled { get; private set; }
        /// <summary>
        /// This always returns true and ignores mayInterruptIfRunning. Android returns false when
        /// the task has already finished or was already cancelled.
        /// </summary>
        public bool Cancel(bool mayInterruptIfRunning) { IsCancelled = true; return true; }
        protected void PublishProgress(params TProgress[] values) => Device.Post(() => OnProgressUpdate(values));
        public AsyncTask<TParams, TProgress, TResult> Execute(params TParams[] @params)
        {
            OnPreExecute();
            Task.Run(() =>
            {
                TResult r = default;
                try { r = RunInBackground(@params); }
                catch (Exception ex) { Device.ReportError(ex); return; }
                if (!IsCancelled) Device.Post(() => OnPostExecute(r));
            });
            return this;
        }
    }

}

namespace Java.Lang
{
    public partial class Thread : Object
    {
        public Thread(Action action) { this.action = action; }
        readonly Action action;
        public void Start() => System.Threading.Tasks.Task.Run(action);
        public static void Sleep(long millis) => System.Threading.Thread.Sleep((int)millis);
    }
}

namespace Android.Util
{
    /// <summary>The attributes of one element of a layout file.</summary>
    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceUri, string name);
        int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue);
        bool GetAttributeBooleanValue(string namespaceUri, string attribute, bool defaultValue);
        int GetAttributeIntValue(string namespaceUri, string attribute, int defaultValue);
    }

    /// <summary>Attributes of a layout element, read by local name whatever their prefix (android:, app:, res-auto).</summary>
    public sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        readonly List<(string Name, string Value)> attributes;
        public XmlAttributeSet(string elementName, IEnumerable<(string Name, string Value)> attributes) { ElementName = elementName; this.attributes = attributes.ToList(); }
        public string ElementName { get; }
        public IReadOnlyList<(string Name, string Value)> Attributes => attributes;
        public string this[string name] => attributes.FirstOrDefault(a => a.Name == name).Value;
        public int AttributeCount => attributes.Count;
        public string GetAttributeName(int index) => attributes[index].Name;
        public string GetAttributeValue(int index) => attributes[index].Value;
        /// <summary>
        /// The namespace is ignored and only the local name is matched. Android looks the attribute
        /// up in the given namespace.
        /// </summary>
        public string GetAttributeValue(string namespaceUri, string name) => this[name];
        public int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue)
        {
            var v = this[attribute];
            return v != null && v.StartsWith("@") ? Device.IdFromReference(v) : defaultValue;
        }
        public bool GetAttributeBooleanValue(string namespaceUri, string attribute, bool defaultValue) => this[attribute] is string v ? v == "true" : defaultValue;
        public int GetAttributeIntValue(string namespaceUri, string attribute, int defaultValue) => int.TryParse(this[attribute], out var i) ? i : defaultValue;
    }

    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public partial class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 1;
        public float ScaledDensity { get; set; } = 1;
        public int DensityDpi { get; set; } = 160;
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Xdpi { get; set; } = 160;
        public float Ydpi { get; set; } = 160;
        public void SetTo(DisplayMetrics o) { Density = o.Density; ScaledDensity = o.ScaledDensity; DensityDpi = o.DensityDpi; WidthPixels = o.WidthPixels; HeightPixels = o.HeightPixels; Xdpi = o.Xdpi; Ydpi = o.Ydpi; }
    }

    public static partial class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit switch
        {
            ComplexUnitType.Px => value,
            ComplexUnitType.Dip => value * metrics.Density,
            ComplexUnitType.Sp => value * metrics.ScaledDensity,
            ComplexUnitType.Pt => value * metrics.Xdpi / 72f,
            ComplexUnitType.In => value * metrics.Xdpi,
            ComplexUnitType.Mm => value * metrics.Xdpi / 25.4f,
            _ => value,
        };
    }

    public sealed partial class Size : Java.Lang.Object
    {
        public Size(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
        public override string ToString() => Width + "x" + Height;
    }

    /// <summary>Log lines go to the device's log (kept, and written to Device.Log when a host set one).</summary>
    public static partial class Log
    {
        public static int Verbose(string tag, string msg) => Device.WriteLog("V", tag, msg);
        public static int Debug(string tag, string msg) => Device.WriteLog("D", tag, msg);
        public static int Info(string tag, string msg) => Device.WriteLog("I", tag, msg);
        public static int Warn(string tag, string msg) => Device.WriteLog("W", tag, msg);
        public static int Error(string tag, string msg) => Device.WriteLog("E", tag, msg);
        public static int Wtf(string tag, string msg) => Device.WriteLog("F", tag, msg);
        public static int Error(string tag, Java.Lang.Throwable tr, string msg) => Device.WriteLog("E", tag, msg + " " + tr);
    }
}
