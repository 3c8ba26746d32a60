/*
 * Empty base type for navigation parameter objects such as WebViewModel.Params.
 */
namespace EldaTia.App.Core.ViewModels {
	public class VQMvxParams {
		public VQMvxParams() {
		}		
	}
}
