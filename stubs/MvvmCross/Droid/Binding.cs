// Stands in for MvvmCross (Android platform): CreateBindingSet on an activity.
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace MvvmCross.Binding.BindingContext
{
    public static class MvxActivityBindingExtensions
    {
        /// <summary>A binding set from the activity's views to its view model.</summary>
        public static MvxFluentBindingDescriptionSet<TActivity, TViewModel> CreateBindingSet<TActivity, TViewModel>(this TActivity activity)
            where TActivity : MvxActivity<TViewModel>
            where TViewModel : class, IMvxViewModel
            => new MvxFluentBindingDescriptionSet<TActivity, TViewModel>(activity, activity.ViewModel);
    }
}
