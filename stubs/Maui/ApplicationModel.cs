// Stands in for Microsoft.Maui (device APIs): AppInfo, MainThread, Browser, Launcher, Permissions, Platform.
using Microsoft.Maui.Storage;

namespace Microsoft.Maui.ApplicationModel
{
    public interface IAppInfo
    {
        string VersionString { get; }
    }

    public static class AppInfo
    {
        public static IAppInfo Current { get; } = new StandInAppInfo();

        private class StandInAppInfo : IAppInfo
        {
            public string VersionString => "1.0.0";
        }
    }

    public static class MainThread
    {
        /// <summary>
        /// Runs an action on the phone's main thread; null (default) runs it inline on the caller.
        /// </summary>
        public static Action<Action> Dispatcher { get; set; }

        public static void BeginInvokeOnMainThread(Action action)
        {
            var dispatcher = Dispatcher;
            if (dispatcher == null)
                action();
            else
                dispatcher(action);
        }
    }

    public enum BrowserLaunchMode
    {
        External
    }

    public static class Browser
    {
        /// <summary>Every address the app opened in the browser, oldest first.</summary>
        public static List<string> OpenedAddresses { get; } = new List<string>();

        public static string LastOpenedAddress
        {
            get { lock (OpenedAddresses) return OpenedAddresses.Count == 0 ? null : OpenedAddresses[^1]; }
        }

        public static Task<bool> OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            lock (OpenedAddresses) OpenedAddresses.Add(uri);
            return Task.FromResult(true);
        }
    }

    public class OpenFileRequest
    {
        public OpenFileRequest(string title, ReadOnlyFile file)
        {
            Title = title;
            File = file;
        }

        public string Title { get; }
        public ReadOnlyFile File { get; }
    }

    public static class Launcher
    {
        /// <summary>Every file the app handed to another app, oldest first.</summary>
        public static List<OpenFileRequest> OpenedFiles { get; } = new List<OpenFileRequest>();

        public static Task<bool> OpenAsync(OpenFileRequest request)
        {
            lock (OpenedFiles) OpenedFiles.Add(request);
            return Task.FromResult(true);
        }
    }

    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    /// <summary>The user of the stand-in phone grants every permission.</summary>
    public static class Permissions
    {
        public abstract class BasePermission { }

        public class LocationWhenInUse : BasePermission { }

        public class LocationAlways : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
            => Task.FromResult(PermissionStatus.Granted);

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
            => Task.FromResult(PermissionStatus.Granted);

        public static bool ShouldShowRationale<TPermission>() where TPermission : BasePermission, new()
            => false;
    }

    /// <summary>The stand-in phone needs no activity hook-up: both calls have nothing to do.</summary>
    public static class Platform
    {
        public static void Init(object activity, object bundle) { }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Array grantResults) { }
    }
}
