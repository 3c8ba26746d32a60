/*
 * Ties the view model's lifetime to the activity: the view model is activated after the MvvmCross
 * base OnCreate has set up ViewModel, and disposed after the base OnDestroy.
 */
using EldaTia.App.Core.ViewModels;
using Android.OS;
using MvvmCross.Platforms.Android.Views;

namespace EldaTia.App.Droid.Src.Activities
{
    public class VQActivityBase<T> : MvxActivity<T> where T : VQViewModelBase
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ViewModel.Activate();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel.Dispose();
        }
    }
}
