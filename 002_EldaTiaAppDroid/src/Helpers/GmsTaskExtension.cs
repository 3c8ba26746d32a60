/*
 * Bridges a Google Play services task to a .NET Task by attaching a listener that completes a
 * TaskCompletionSource, so callers can await its result, cancellation or failure.
 */
using System;
using System.Threading.Tasks;
using EldaTia.App.Droid.Src.Messaging;
using Android.Gms.Tasks;

namespace EldaTia.App.Droid.Src.Helpers
{
    public static class GmsTaskExtension
    {
        public static Task<Java.Lang.Object> ToAwaitableTask(this global::Android.Gms.Tasks.Task task)
        {
            var tcs = new TaskCompletionSource<Java.Lang.Object>();
            var listener = new TaskCompleteListener(tcs);
            task.AddOnCompleteListener(listener);

            return tcs.Task;
        }
    }
}
