/*
 * Exposes the current MvvmCross view model through a read-only property.
 */
using MvvmCross.ViewModels;

namespace EldaTia.App.Core.Interfaces
{
    public interface ICurrentViewModelPresenter
    {
        IMvxViewModel CurrentViewModel { get; }
    }
}
