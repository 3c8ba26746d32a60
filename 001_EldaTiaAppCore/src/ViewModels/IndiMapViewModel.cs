using EldaTia.App.Core.Models;

namespace EldaTia.App.Core.ViewModels
{
    /// <summary>
    /// Map of a lead: the view reads the lead's position and name, and the agents in its Distances
    /// list, straight from Parameters. Closing goes through CloseViewModel.
    /// </summary>
    public class IndiMapViewModel : JustViewModelBase<IndiMapViewModel.Params>
    {
        public IndiMapViewModel()
        {
        }

        /// <summary>
        /// The lead is passed as loaded by the detail screen, so Distances holds the agents only if
        /// the detail had loaded them before opening the map.
        /// </summary>
        public class Params : VQMvxParams
        {
            public Individuazioni Individuazione { get; set; }

            public Params(Individuazioni individuazione)
            {
                Individuazione = individuazione;
            }
        }
    }
}
