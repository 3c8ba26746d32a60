// Stands in for the phone itself (no Android counterpart): the device that runs the app — its one UI thread, activity stack, dialogs, messages, preferences — and the host's controls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    /// <summary>
    /// The stand-in phone. A host starts the app with <see cref="Start"/>, launches the launcher activity with <see cref="Launch"/>,
    /// then acts like a user: <see cref="Tap"/>, <see cref="Type"/>, <see cref="TapItem"/>, <see cref="PickMenu"/>,
    /// <see cref="AnswerDialog"/>, <see cref="Back"/>, and reads the screen with <see cref="Screen"/>.
    /// Every app callback runs on the device's one UI thread.
    /// </summary>
    public static partial class Device
    {
        // ------------------------------------------------------------------ settings

        /// <summary>Language of the resources (values-xx/ first, then values/) and of the culture the phone's threads run in.</summary>
        public static string Language { get; set; } = "it";
        public static string PackageName { get; set; } = "com.eldatia.app";
        public static string VersionName { get; set; } = "1.0";
        public static int VersionCode { get; set; } = 1;
        public static string Manufacturer { get; set; } = "EldaTia";
        public static string Model { get; set; } = "Stand-in phone";
        public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu;
        public static int ScreenWidth { get; set; } = 1080;
        public static int ScreenHeight { get; set; } = 2340;
        public static Android.Util.DisplayMetrics DisplayMetrics { get; } = new() { Density = 2.75f, ScaledDensity = 2.75f, DensityDpi = 440, WidthPixels = 1080, HeightPixels = 2340, Xdpi = 440, Ydpi = 440 };

        /// <summary>Folder for the app's private data: shared_prefs/*.json (persisted preferences), files/, cache/. Null = preferences only in memory.</summary>
        public static string DataFolder { get; set; }
        public static string FilesFolder => Dir(DataFolder != null ? Path.Combine(DataFolder, "files") : Path.Combine(Path.GetTempPath(), "eldatia-device", "files"));
        public static string CacheFolder => Dir(DataFolder != null ? Path.Combine(DataFolder, "cache") : Path.Combine(Path.GetTempPath(), "eldatia-device", "cache"));
        static string Dir(string d) { Directory.CreateDirectory(d); return d; }

        /// <summary>Where the device writes what happens (activities, toasts, dialogs, log lines, errors). Null = silent.</summary>
        public static TextWriter Log { get; set; }

        /// <summary>Permissions the user grants when asked (all, unless the host removes some).</summary>
        public static Func<string, bool> GrantPermission { get; set; } = _ => true;

        internal static void Note(string what) { var l = Log; if (l != null) lock (l) l.WriteLine("[device] " + what); }

        internal static int WriteLog(string level, string tag, string msg)
        {
            LogLines.Enqueue($"{level}/{tag}: {msg}");
            var l = Log; if (l != null) lock (l) l.WriteLine($"[log {level}/{tag}] {msg}");
            return 0;
        }
        public static ConcurrentQueue<string> LogLines { get; } = new();

        // ------------------------------------------------------------------ UI thread

        static readonly BlockingCollection<Action> queue = new();
        static Thread uiThread;
        static int pending, asyncOps;
        static long lastDelayedKey;
        static long lastWork = Stopwatch.GetTimestamp();
        static readonly object startLock = new();
        internal static volatile bool LayoutRequested;

        /// <summary>Errors thrown by app code on the UI thread (the device keeps running; a phone would crash).</summary>
        public static ConcurrentQueue<Exception> Errors { get; } = new();
        public static event Action<Exception> UnhandledException;

        public static bool IsUiThread => Thread.CurrentThread == uiThread;

        static void EnsureThread()
        {
            if (uiThread != null) return;
            lock (startLock)
            {
                if (uiThread != null) return;
                var t = new Thread(Loop) { IsBackground = true, Name = "device-ui" };
                uiThread = t;
                t.Start();
            }
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            // The phone's culture follows its language; work the app starts from here (tasks, awaits) carries it along.
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.CurrentUICulture = System.Globalization.CultureInfo.CreateSpecificCulture(Language);
            foreach (var a in queue.GetConsumingEnumerable())
            {
                try
                {
                    a();
                    // Once what was posted has run and a view changed, a layout pass raises GlobalLayout on the screen in front.
                    if (LayoutRequested && queue.Count == 0 && Top() is { Activity.IsResumed: true } top) DispatchGlobalLayout(top.Activity);
                }
                catch (Exception ex) { ReportError(ex); }
                finally { Interlocked.Exchange(ref lastWork, Stopwatch.GetTimestamp()); Interlocked.Decrement(ref pending); }
            }
        }

        sealed class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Device.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Device.Run(() => d(state));
            public override void OperationStarted() => Interlocked.Increment(ref asyncOps);
            public override void OperationCompleted() => Interlocked.Decrement(ref asyncOps);
            public override SynchronizationContext CreateCopy() => this;
        }

        internal static void ReportError(Exception ex)
        {
            if (ex is TargetInvocationException { InnerException: not null } tie) ex = tie.InnerException;
            Errors.Enqueue(ex);
            Note("error on UI thread: " + ex);
            UnhandledException?.Invoke(ex);
        }

        /// <summary>Queues work on the UI thread.</summary>
        public static void Post(Action action)
        {
            EnsureThread();
            Interlocked.Increment(ref pending);
            queue.Add(action);
        }

        /// <summary>Queues work on the UI thread after a delay.</summary>
        public static void PostDelayed(Action action, long delayMillis)
        {
            if (delayMillis <= 0) { Post(action); return; }
            long key = Interlocked.Increment(ref lastDelayedKey);
            dueAt[key] = Stopwatch.GetTimestamp() + delayMillis * Stopwatch.Frequency / 1000;
            Task.Delay(TimeSpan.FromMilliseconds(delayMillis)).ContinueWith(_ => { Post(action); dueAt.TryRemove(key, out long _); });
        }
        static readonly ConcurrentDictionary<long, long> dueAt = new();

        internal static void RunOnUiThread(Action action) { if (IsUiThread) action(); else Post(action); }

        /// <summary>Runs work on the UI thread and waits for it; its exception is rethrown to the caller.</summary>
        public static void Run(Action action) => Run<object>(() => { action(); return null; });

        public static T Run<T>(Func<T> func)
        {
            if (IsUiThread) return func();
            T result = default;
            ExceptionDispatchInfo error = null;
            using var done = new ManualResetEventSlim();
            Post(() =>
            {
                try { result = func(); }
                catch (Exception ex) { error = ExceptionDispatchInfo.Capture(ex is TargetInvocationException { InnerException: not null } t ? t.InnerException : ex); }
                finally { done.Set(); }
            });
            done.Wait();
            error?.Throw();
            return result;
        }

        /// <summary>
        /// Waits until the UI thread has nothing queued, no async handler is still running, no delayed post falls due within
        /// the next 2 s, and it has been quiet for quietMs. False if that did not happen within timeoutMs.
        /// </summary>
        public static bool WaitIdle(int quietMs = 150, int timeoutMs = 20000)
        {
            // On the UI thread (a WaitFor condition reading Screen) the running work itself is never idle: waiting would only block it.
            if (IsUiThread) return false;
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < timeoutMs)
            {
                var quiet = Stopwatch.GetElapsedTime(Interlocked.Read(ref lastWork)).TotalMilliseconds;
                long soon = Stopwatch.GetTimestamp() + 2 * Stopwatch.Frequency;
                if (Volatile.Read(ref pending) == 0 && !dueAt.Values.Any(d => d <= soon) && Volatile.Read(ref asyncOps) <= 0 && quiet >= quietMs)
                    return true;
                Thread.Sleep(10);
            }
            return false;
        }

        /// <summary>Polls a condition on the UI thread until it holds (true) or the time is up (false); the device is let settle first.</summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 20000)
        {
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < timeoutMs)
            {
                WaitIdle(50, Math.Max(1, timeoutMs - (int)sw.ElapsedMilliseconds));
                if (Run(condition)) return true;
                Thread.Sleep(20);
            }
            return false;
        }

        /// <summary>
        /// Puts the device back as new (for a fresh run in the same process): every activity destroyed, no application,
        /// dialogs, messages, errors, notifications, alarms, intents, focus and in-memory preferences cleared. Resources stay registered.
        /// </summary>
        public static void Reset()
        {
            WaitIdle(50, 5000);
            Run(() =>
            {
                List<Record> all; lock (stack) all = stack.ToList();
                foreach (var r in all) r.Activity.IsFinishing = true;
                foreach (var r in Enumerable.Reverse(all)) { try { Destroy(r); } catch (Exception ex) { ReportError(ex); } }
                lock (stack) stack.Clear();
                lock (openDialogs) openDialogs.Clear();
                Application = null;
                FocusedView = null;
                KeyboardShown = false;
            });
            WaitIdle(50, 5000);
            while (Messages.TryDequeue(out _)) { }
            while (unread.TryDequeue(out _)) { }
            while (Errors.TryDequeue(out _)) { }
            while (ExternalIntents.TryDequeue(out _)) { }
            while (LogLines.TryDequeue(out _)) { }
            lock (Notifications) Notifications.Clear();
            lock (Alarms) Alarms.Clear();
            permissionState.Clear();
            preferences.Clear();
            ContentTables.Clear();
        }

        // ------------------------------------------------------------------ application and activities

        sealed class Record
        {
            public Activity Activity;
            public Activity Caller;
            public int RequestCode = -1;
            public bool NoHistory;
            public bool Started, Stopped;
            /// <summary>Results of activities it started, delivered when it next comes to the front (before OnResume).</summary>
            public readonly List<(int RequestCode, Result Result, Intent Data)> PendingResults = new();
        }

        static void DeliverResults(Record r)
        {
            var list = r.PendingResults.ToList();
            r.PendingResults.Clear();
            foreach (var (code, result, data) in list) r.Activity.PerformActivityResult(code, result, data);
        }

        static readonly List<Record> stack = new();
        static Context systemContext;

        public static Application Application { get; private set; }
        /// <summary>The activity on top (the one the user sees), or null.</summary>
        public static Activity CurrentActivity { get { lock (stack) return stack.LastOrDefault(r => !r.Activity.IsFinishing)?.Activity; } }
        /// <summary>The activity stack, bottom first.</summary>
        public static IReadOnlyList<Activity> Activities { get { lock (stack) return stack.Select(r => r.Activity).ToList(); } }

        internal static Context SystemContext => systemContext ??= new Context();

        /// <summary>Creates the application (the app's Application subclass unless one is given) and calls its OnCreate on the UI thread.</summary>
        public static Application Start(Type applicationType = null)
        {
            applicationType ??= FindAppType(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract && t.Assembly != typeof(Device).Assembly && !t.ContainsGenericParameters)
                ?? throw new InvalidOperationException("No Application subclass is loaded; pass its type to Device.Start");
            Run(() =>
            {
                var app = (Application)Create(applicationType);
                Application = app;
                app.AttachBase(SystemContext);
                Note("application " + applicationType.Name + " created");
                app.OnCreate();
                // Firebase makes the phone's messaging token on the app's first run and hands it to the app's messaging service.
                var firebase = GetPreferences("com.google.firebase.messaging");
                if (firebase.GetString("token", null) == null && FindAppType(t => typeof(Firebase.Messaging.FirebaseMessagingService).IsAssignableFrom(t) && t.Assembly != typeof(Device).Assembly) is Type fcm)
                {
                    // The token here is a random GUID string, while Firebase issues it from its
                    // servers.
                    firebase.Edit().PutString("token", Guid.NewGuid().ToString("N")).Commit();
                    ((Firebase.Messaging.FirebaseMessagingService)Create(fcm)).OnNewToken(firebase.GetString("token", null));
                }
            });
            WaitIdle();
            return Application;
        }

        /// <summary>A push arrives: Firebase creates the app's messaging service and hands it the data message on a worker thread.</summary>
        public static void ReceiveMessage(IDictionary<string, string> data)
        {
            var fcm = FindAppType(t => typeof(Firebase.Messaging.FirebaseMessagingService).IsAssignableFrom(t) && t.Assembly != typeof(Device).Assembly)
                ?? throw new InvalidOperationException("No FirebaseMessagingService subclass is loaded");
            var service = Run(() => { var s = (Firebase.Messaging.FirebaseMessagingService)Create(fcm); s.AttachBase(Application); s.OnCreate(); return s; });
            System.Threading.Tasks.Task.Run(() => service.OnMessageReceived(new Firebase.Messaging.RemoteMessage(data))).Wait();
            WaitIdle();
        }

        /// <summary>Starts an activity as the launcher does (the MainLauncher activity when no type is given) and waits until the device is idle.</summary>
        public static Activity Launch(Type activityType = null, Intent intent = null)
        {
            activityType ??= intent?.ComponentType ?? FindAppType(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("No activity has [Activity(MainLauncher = true)]");
            intent ??= new Intent(Intent.ActionMain);
            intent.ComponentType = activityType;
            intent.AddCategory(Intent.CategoryLauncher);
            Post(() => LaunchNow(Application ?? SystemContext, intent, null, -1));
            WaitIdle();
            return CurrentActivity;
        }

        static Type FindAppType(Func<Type, bool> pred) => FindIn(pred) ?? (LoadAppAssemblies() ? FindIn(pred) : null);

        /// <summary>Loads the assemblies beside the host that are built against this stand-in (the app may not be loaded yet).</summary>
        static bool LoadAppAssemblies()
        {
            bool any = false;
            var loaded = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name).ToHashSet();
            foreach (var dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try
                {
                    var name = AssemblyName.GetAssemblyName(dll);
                    if (loaded.Contains(name.Name)) continue;
                    var asm = Assembly.Load(name);
                    if (asm.GetReferencedAssemblies().Any(r => r.Name == typeof(Device).Assembly.GetName().Name)) any = true;
                }
                catch (Exception) { }
            }
            return any;
        }

        static Type FindIn(Func<Type, bool> pred)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                var t = types.FirstOrDefault(x => x.IsClass && !x.IsAbstract && pred(x));
                if (t != null) return t;
            }
            return null;
        }

        static object Create(Type t)
        {
            var c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
            if (c != null) return c.Invoke(null);
            c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) }, null);
            if (c != null) return c.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer });
            throw new MissingMethodException(t.FullName + " has no constructor the device can call");
        }

        internal static void StartActivity(Context from, Intent intent, int requestCode, Bundle options)
        {
            // An intent that names no activity of the app is only queued and reported as a message
            // here, while Android hands it to another app's activity or throws
            // ActivityNotFoundException when nothing resolves it.
            if (intent?.ComponentType == null || !typeof(Activity).IsAssignableFrom(intent.ComponentType))
            {
                if (from is Activity requester && requestCode >= 0) lock (stack) pendingExternal = (requester, requestCode);
                ExternalIntents.Enqueue(intent);
                AddMessage("intent", intent?.ToString());
                return;
            }
            var caller = from as Activity;
            Post(() => LaunchNow(from, intent, caller, requestCode));
        }

        static (Activity Requester, int RequestCode)? pendingExternal;

        /// <summary>
        /// Answers the last intent for another app that asked for a result (a contact or image picker…): the requesting
        /// activity gets OnActivityResult(requestCode, result, data), as when the user comes back from that app.
        /// </summary>
        public static void AnswerExternal(Result result, Intent data = null)
        {
            (Activity Requester, int RequestCode)? p;
            lock (stack) { p = pendingExternal; pendingExternal = null; }
            if (p == null) throw new InvalidOperationException("No intent for another app is waiting for a result");
            var (a, code) = p.Value;
            Post(() =>
            {
                if (a.IsDestroyed) return;
                bool resumed = a.IsResumed;
                if (resumed) a.PerformPause();
                a.PerformActivityResult(code, result, data);
                if (resumed) a.PerformResume();
            });
            WaitIdle();
        }

        /// <summary>Intents for other apps (browser, dialer, share, pickers) the app sent; nothing on the device handles them.</summary>
        public static ConcurrentQueue<Intent> ExternalIntents { get; } = new();

        static Record Top() { lock (stack) return stack.LastOrDefault(r => !r.Activity.IsFinishing); }

        static void LaunchNow(Context from, Intent intent, Activity caller, int requestCode)
        {
            var type = intent.ComponentType;
            var attr = type.GetCustomAttribute<ActivityAttribute>();
            bool singleTop = (intent.Flags & ActivityFlags.SingleTop) != 0 || attr?.LaunchMode == LaunchMode.SingleTop;
            var top = Top();

            if ((intent.Flags & ActivityFlags.ClearTask) != 0 && (intent.Flags & ActivityFlags.NewTask) != 0)
            {
                List<Record> all; lock (stack) all = stack.Where(r => !r.Activity.IsFinishing).ToList();
                foreach (var r in all) r.Activity.IsFinishing = true;
                foreach (var r in Enumerable.Reverse(all)) Destroy(r);
                top = null;
            }
            else if ((intent.Flags & ActivityFlags.ClearTop) != 0)
            {
                Record existing; lock (stack) existing = stack.LastOrDefault(r => r.Activity.GetType() == type && !r.Activity.IsFinishing);
                if (existing != null)
                {
                    List<Record> above; lock (stack) above = stack.Skip(stack.IndexOf(existing) + 1).Where(r => !r.Activity.IsFinishing).ToList();
                    foreach (var r in above) r.Activity.IsFinishing = true;
                    if (singleTop)
                    {
                        if (top != null && top.Activity.IsResumed) top.Activity.PerformPause();
                        foreach (var r in Enumerable.Reverse(above)) Destroy(r);
                        Bring(existing, intent);
                        return;
                    }
                    existing.Activity.IsFinishing = true;
                    foreach (var r in Enumerable.Reverse(above)) Destroy(r);
                    if (existing.Activity.IsResumed) existing.Activity.PerformPause();
                    Destroy(existing);
                    top = Top();
                }
            }
            else if (singleTop && top != null && top.Activity.GetType() == type)
            {
                top.Activity.PerformPause();
                top.Activity.PerformNewIntent(intent);
                top.Activity.PerformResume();
                return;
            }

            Record resumed; lock (stack) resumed = stack.LastOrDefault(r => r.Activity.IsResumed);
            if (resumed != null)
            {
                if (!resumed.Activity.IsFinishing) resumed.Activity.PerformUserLeaveHint();
                resumed.Activity.PerformPause();
                Lifecycle(resumed.Activity, c => c.OnActivityPaused(resumed.Activity));
            }

            var a = (Activity)Create(type);
            a.Intent = intent;
            a.AttachBase(Application ?? SystemContext);
            if (attr?.Label != null) a.Title = attr.Label;
            var rec = new Record { Activity = a, Caller = requestCode >= 0 ? caller : null, RequestCode = requestCode, NoHistory = attr?.NoHistory == true || (intent.Flags & ActivityFlags.NoHistory) != 0 };
            lock (stack) stack.Add(rec);
            Note("start " + type.Name);
            // Each activity is created with a null saved state, so the bundle filled in Stop is
            // never given back, while Android passes the saved state when it recreates an
            // activity.
            a.PerformCreate(null);
            Lifecycle(a, c => c.OnActivityCreated(a, null));
            if (!a.IsFinishing)
            {
                a.PerformStart(); rec.Started = true;
                Lifecycle(a, c => c.OnActivityStarted(a));
                a.PerformResume();
                Lifecycle(a, c => c.OnActivityResumed(a));
                CreateOptionsMenu(a);
                DispatchGlobalLayout(a);
            }
            var previous = resumed ?? top;
            if (previous != null && !previous.Activity.IsFinishing)
            {
                if (previous.NoHistory) { previous.Activity.IsFinishing = true; Destroy(previous); }
                else Stop(previous);
            }
        }

        static void Bring(Record r, Intent intent)
        {
            var a = r.Activity;
            if (r.Stopped) { a.PerformRestart(); a.PerformStart(); r.Stopped = false; }
            a.PerformNewIntent(intent);
            DeliverResults(r);
            a.PerformResume();
            CreateOptionsMenu(a);
        }

        static void Stop(Record r)
        {
            if (!r.Started || r.Stopped) return;
            if (!r.Activity.IsFinishing) r.Activity.PerformSaveInstanceState(new Bundle());
            r.Activity.PerformStop();
            foreach (var sv in r.Activity.DecorView.Descendants().OfType<SurfaceView>().ToList()) sv.ShowSurface(false);
            r.Stopped = true;
            Lifecycle(r.Activity, c => c.OnActivityStopped(r.Activity));
        }

        static void Destroy(Record r)
        {
            var a = r.Activity;
            if (a.IsResumed) { a.PerformPause(); Lifecycle(a, c => c.OnActivityPaused(a)); }
            Stop(r);
            foreach (var d in OpenDialogs.Where(d => OwnerOf(d) == a).ToList()) { d.IsShowing = false; CloseDialog(d); }
            lock (stack) stack.Remove(r);
            a.PerformDestroy();
            Lifecycle(a, c => c.OnActivityDestroyed(a));
            Note("destroyed " + a.GetType().Name);
        }

        static void Lifecycle(Activity a, Action<Application.IActivityLifecycleCallbacks> call)
        {
            if (Application == null) return;
            foreach (var c in Application.LifecycleCallbacks.ToArray()) call(c);
        }

        internal static void Finish(Activity a)
        {
            if (a.IsFinishing) return;
            a.IsFinishing = true;
            Post(() => FinishNow(a));
        }

        static void FinishNow(Activity a)
        {
            Record rec; Record below;
            lock (stack)
            {
                rec = stack.FirstOrDefault(r => r.Activity == a);
                if (rec == null) return;
                below = stack.Take(stack.IndexOf(rec)).LastOrDefault(r => !r.Activity.IsFinishing);
            }
            bool wasTop = a.IsResumed || Top() == below;
            if (a.IsResumed) { a.PerformPause(); Lifecycle(a, c => c.OnActivityPaused(a)); }
            if (wasTop && below != null && below == Top())
            {
                var b = below.Activity;
                if (below.Stopped) { b.PerformRestart(); b.PerformStart(); below.Stopped = false; Lifecycle(b, c => c.OnActivityStarted(b)); }
                if (rec.Caller == b && rec.RequestCode >= 0) below.PendingResults.Add((rec.RequestCode, (Result)a.ResultCode, a.ResultData));
                DeliverResults(below);
                if (!b.IsFinishing)
                {
                    b.PerformResume();
                    Lifecycle(b, c => c.OnActivityResumed(b));
                    CreateOptionsMenu(b);
                    DispatchGlobalLayout(b);
                }
            }
            else if (rec.Caller != null && rec.RequestCode >= 0 && !rec.Caller.IsDestroyed)
            {
                Record callerRec; lock (stack) callerRec = stack.FirstOrDefault(r => r.Activity == rec.Caller);
                callerRec?.PendingResults.Add((rec.RequestCode, (Result)a.ResultCode, a.ResultData));
            }
            Destroy(rec);
            if (Top() == null) Note("no activity left: the app is closed");
        }

        internal static void FinishAffinity(Activity a)
        {
            List<Record> all; lock (stack) all = stack.Where(r => !r.Activity.IsFinishing).ToList();
            foreach (var r in all) r.Activity.IsFinishing = true;
            Post(() => { foreach (var r in Enumerable.Reverse(all)) Destroy(r); Note("all activities finished"); });
        }

        /// <summary>The process ends: every activity is destroyed, the application is gone.</summary>
        internal static void KillApp()
        {
            List<Record> all; lock (stack) all = stack.ToList();
            foreach (var r in all) r.Activity.IsFinishing = true;
            Post(() => { foreach (var r in Enumerable.Reverse(all)) Destroy(r); Application = null; Note("process killed"); });
        }

        internal static void CreateOptionsMenu(Activity a)
        {
            var menu = new AndroidX.AppCompat.View.Menu.MenuBuilder(a);
            if (a.OnCreateOptionsMenu(menu) && a.OnPrepareOptionsMenu(menu) && menu.Size() > 0) a.SetOptionsMenu(menu);
            else a.SetOptionsMenu(null);
        }

        /// <summary>A layout pass: it answers every layout request made so far (a start or resume makes one of its own).</summary>
        static void DispatchGlobalLayout(Activity a)
        {
            LayoutRequested = false;
            foreach (var v in a.DecorView.Descendants().ToList())
            {
                // A view that was never laid out gets the screen's width and a height of 0, not a
                // measured size as in Android's layout pass.
                if (v.Width == 0 && v.Height == 0) v.Layout(0, 0, ScreenWidth, 0);
                v.ViewTreeObserver.DispatchGlobalLayout();
                if (v is SurfaceView sv) sv.ShowSurface(v.IsShown);
            }
        }

        internal static void RequestPermissions(Activity a, string[] permissions, int requestCode)
        {
            // Each answer comes from GrantPermission at once, with no dialog shown to the user as
            // on Android.
            var results = permissions.Select(p => GrantPermission(p) ? Permission.Granted : Permission.Denied).ToArray();
            for (int i = 0; i < permissions.Length; i++) permissionState[permissions[i]] = results[i];
            Post(() => a.OnRequestPermissionsResult(requestCode, permissions, results));
        }
        static readonly ConcurrentDictionary<string, Permission> permissionState = new();
        /// <summary>
        /// A permission that was never requested also follows GrantPermission, so by default it
        /// counts as granted, while on Android a runtime permission stays denied until the user
        /// grants it.
        /// </summary>
        internal static Permission CheckPermission(string permission) => permissionState.TryGetValue(permission, out var p) ? p : (GrantPermission(permission) ? Permission.Granted : Permission.Denied);

        // ------------------------------------------------------------------ system services, broadcasts, alarms, notifications

        internal static Java.Lang.Object GetSystemService(Context ctx, string name)
        {
            switch (name)
            {
                case Context.LayoutInflaterService: return new LayoutInflater(ctx);
                case Context.InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
                case Context.AlarmService: return new AlarmManager();
                case Context.NotificationService: return new NotificationManager();
                case Context.WindowService: return new WindowManagerImpl();
            }
            var typeName = name switch
            {
                Context.CameraService => "Android.Hardware.Camera2.CameraManager",
                Context.ConnectivityService => "Android.Net.ConnectivityManager",
                Context.LocationService => "Android.Locations.LocationManager",
                Context.VibratorService => "Android.OS.Vibrator",
                Context.ClipboardService => "Android.Content.ClipboardManager",
                _ => null,
            };
            var t = typeName == null ? null : typeof(Device).Assembly.GetType(typeName);
            return t == null ? null : (Java.Lang.Object)Create(t);
        }

        internal static void SendBroadcast(Context from, Intent intent)
        {
            // Only a broadcast that names a BroadcastReceiver class is delivered here, while
            // Android also delivers broadcasts to receivers registered at run time and to those
            // matched by action.
            if (intent?.ComponentType == null || !typeof(BroadcastReceiver).IsAssignableFrom(intent.ComponentType)) { AddMessage("broadcast", intent?.ToString()); return; }
            Post(() => ((BroadcastReceiver)Create(intent.ComponentType)).OnReceive(Application ?? from, intent));
        }

        public sealed class Alarm
        {
            public AlarmType Type { get; init; }
            public long TriggerAtMillis { get; init; }
            public PendingIntent Operation { get; init; }
            public override string ToString() => $"{DateTimeOffset.FromUnixTimeMilliseconds(TriggerAtMillis).LocalDateTime:g} {Operation.Intent}";
        }
        /// <summary>Alarms the app set; <see cref="FireAlarm"/> delivers one.</summary>
        public static List<Alarm> Alarms { get; } = new();
        internal static void SetAlarm(AlarmType type, long at, PendingIntent op) { lock (Alarms) { Alarms.RemoveAll(a => a.Operation.Equals(op)); Alarms.Add(new Alarm { Type = type, TriggerAtMillis = at, Operation = op }); } Note("alarm set: " + Alarms.Last()); }
        internal static void CancelAlarm(PendingIntent op) { lock (Alarms) Alarms.RemoveAll(a => a.Operation.Equals(op)); }
        /// <summary>
        /// An alarm goes off only when the host calls FireAlarm, while Android's AlarmManager fires
        /// it when its trigger time comes.
        /// </summary>
        public static void FireAlarm(Alarm alarm) { lock (Alarms) Alarms.Remove(alarm); alarm.Operation.Send(); WaitIdle(); }

        internal static void SendPending(PendingIntent p)
        {
            switch (p.Kind)
            {
                case PendingIntentKind.Activity:
                    var i = new Intent(p.Intent);
                    Post(() => LaunchNow(Application ?? SystemContext, i, null, -1));
                    break;
                case PendingIntentKind.Broadcast: SendBroadcast(p.Context, p.Intent); break;
                // A service PendingIntent is only recorded as a message here, while Android starts
                // the service.
                default: AddMessage("service", p.Intent?.ToString()); break;
            }
        }

        public static Dictionary<string, NotificationChannel> NotificationChannels { get; } = new();
        /// <summary>Notifications posted by the app, by id; <see cref="TapNotification"/> opens one.</summary>
        public static Dictionary<int, Notification> Notifications { get; } = new();
        internal static void PostNotification(int id, Notification n) { lock (Notifications) Notifications[id] = n; AddMessage("notification", n.ToString()); }
        public static void TapNotification(int id)
        {
            Notification n; lock (Notifications) { n = Notifications[id]; if (n.AutoCancel) Notifications.Remove(id); }
            n.ContentIntent?.Send();
            WaitIdle();
        }

        /// <summary>A content provider's table (e.g. the phone's contacts) that ContentResolver.Query reads.</summary>
        public sealed class ContentTable
        {
            public ContentTable(params string[] columns) { Columns = columns; }
            public string[] Columns { get; }
            public List<object[]> Rows { get; } = new();
        }
        /// <summary>Content tables by uri ("content://com.android.contacts/contacts" …); empty unless the host fills them.</summary>
        public static ConcurrentDictionary<string, ContentTable> ContentTables { get; } = new();

        internal static Stream OpenContent(Android.Net.Uri uri)
        {
            var s = uri?.ToString() ?? "";
            if (s.StartsWith("file://")) return File.OpenRead(new Uri(s).LocalPath);
            if (File.Exists(s)) return File.OpenRead(s);
            throw new FileNotFoundException(s);
        }

        // ------------------------------------------------------------------ messages (toasts, snackbars) and dialogs

        public sealed record Message(string Kind, string Text);
        /// <summary>Toasts, snackbars, notifications and intents the device showed or received, oldest first.</summary>
        public static ConcurrentQueue<Message> Messages { get; } = new();
        static readonly ConcurrentQueue<Message> unread = new();
        internal static void AddMessage(string kind, string text)
        {
            var m = new Message(kind, text);
            Messages.Enqueue(m); unread.Enqueue(m);
            Note(kind + ": " + text);
        }
        /// <summary>Messages since the last call (also what Screen prints at its end).</summary>
        public static List<Message> TakeMessages() { var l = new List<Message>(); while (unread.TryDequeue(out var m)) l.Add(m); return l; }

        static readonly List<Dialog> openDialogs = new();
        /// <summary>Dialogs on screen, the top one last.</summary>
        public static IReadOnlyList<Dialog> OpenDialogs { get { lock (openDialogs) return openDialogs.ToList(); } }
        public static Dialog TopDialog { get { lock (openDialogs) return openDialogs.LastOrDefault(); } }
        internal static void ShowDialog(Dialog d) { lock (openDialogs) openDialogs.Add(d); Note("dialog: " + Describe(d).Replace("\n", " ")); }
        internal static void CloseDialog(Dialog d) { lock (openDialogs) openDialogs.Remove(d); }
        static Activity OwnerOf(Dialog d) { var c = d.Context; while (c is ContextWrapper w && c is not Activity) c = w.BaseContext; return c as Activity; }

        // ------------------------------------------------------------------ focus, keyboard, window

        public static View FocusedView { get; private set; }
        internal static void SetFocus(View v)
        {
            var old = FocusedView;
            if (old == v) return;
            FocusedView = v;
            old?.RaiseFocusChange(false);
            v?.RaiseFocusChange(true);
        }
        public static bool KeyboardShown { get; internal set; }
        internal static IBinder WindowToken { get; } = new Android.OS.Binder();
        internal static bool IsAttached(View root)
        {
            lock (stack) if (stack.Any(r => r.Activity.DecorView == root)) return true;
            return OpenDialogs.Any(d => d.ContentView?.RootView == root);
        }

        internal static T CastView<T>(View v, int id) where T : View
        {
            if (v == null || v is T t) return (T)v;
            throw new InvalidCastException($"View {Res.NameOf(id) ?? id.ToString()} is a {v.GetType().FullName}, not a {typeof(T).FullName}");
        }
    }
}
