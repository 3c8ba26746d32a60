/*
 * Adds nothing to GenericViewModel; the constructor only forwards the injected sync properties to
 * the base class.
 */
using EldaTia.App.Core.Interfaces;

namespace EldaTia.App.Core.ViewModels
{
    public class NumberPickerViewModel : GenericViewModel
    {
        public NumberPickerViewModel(IJustSyncProperties updatedSyncProperties) : base(updatedSyncProperties)
        {
        }
    }
}
