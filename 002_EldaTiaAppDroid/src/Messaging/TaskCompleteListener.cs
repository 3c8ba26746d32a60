/*
 * Completes a TaskCompletionSource from a Play services task; GmsTaskExtension uses it to expose
 * that task as an awaitable .NET Task.
 */
using Android.Gms.Tasks;
using Java.Lang;
using System;
using System.Threading.Tasks;

namespace EldaTia.App.Droid.Src.Messaging
{
    class TaskCompleteListener : Java.Lang.Object, IOnCompleteListener
    {
        private readonly TaskCompletionSource<Java.Lang.Object> taskCompletionSource;

        public TaskCompleteListener(TaskCompletionSource<Java.Lang.Object> tcs)
        {
            this.taskCompletionSource = tcs;
        }

        /// <summary>
        /// Cancellation is checked first. On success the task's Result is passed on, and any other
        /// outcome faults the .NET task with the task's exception.
        /// </summary>
        public void OnComplete(global::Android.Gms.Tasks.Task task)
        {
            if (task.IsCanceled)
                this.taskCompletionSource.SetCanceled();
            else if (task.IsSuccessful)
            {
                this.taskCompletionSource.SetResult(task.Result);
            }
            else
            {
                this.taskCompletionSource.SetException(task.Exception);
            }
        }
    }
}
