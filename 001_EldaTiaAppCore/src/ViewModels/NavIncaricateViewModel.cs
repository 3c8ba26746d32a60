/*
 * An empty view model that only inherits the behaviour of JustViewModelBase.
 */
namespace EldaTia.App.Core.ViewModels
{
    public class NavIncaricateViewModel : JustViewModelBase
    {
        public NavIncaricateViewModel()
        {
        }
    }
}
