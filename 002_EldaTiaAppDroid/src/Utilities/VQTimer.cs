using System;
using Android.OS;

namespace EldaTia.App.Droid.Src.Utilities
{
    /// <summary>
    /// One-shot countdown: Start runs it for durationMs milliseconds and OnTimerFinish is raised on
    /// the UI thread when it ends. IsFinish is false only while it is running.
    /// </summary>
    public class VQTimer
    {
        public event Action OnTimerFinish;

        public bool IsFinish { get; private set; } = true;

        private readonly int durationMs;
        private readonly Handler handler = new Handler(Looper.MainLooper);
        /// <summary>
        /// Bumped on every Start, so the end of an earlier run that was restarted is ignored.
        /// </summary>
        private int run;

        /// <summary>
        /// countDownInterval is the tick spacing of the countdown; no caller listens to ticks, so
        /// only the total time matters.
        /// </summary>
        public VQTimer(int durationMs, int countDownInterval)
        {
            this.durationMs = durationMs;
        }

        /// <summary>
        /// Starting again while running restarts the countdown from the full time.
        /// </summary>
        public void Start()
        {
            var thisRun = ++run;
            IsFinish = false;
            handler.PostDelayed(() =>
            {
                if (thisRun != run)
                    return;
                IsFinish = true;
                OnTimerFinish?.Invoke();
            }, durationMs);
        }
    }
}
