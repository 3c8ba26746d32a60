using System;
using Android.App;
using Android.Runtime;
using MvvmCross.Platforms.Android.Views;

namespace EldaTia.App.Droid
{
    /// <summary>
    /// The Android application: runs the MvvmCross Setup once, before the first activity.
    /// </summary>
    [Application]
    public class MainApplication : MvxAndroidApplication<Setup, EldaTia.App.Core.App>
    {
        public MainApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
