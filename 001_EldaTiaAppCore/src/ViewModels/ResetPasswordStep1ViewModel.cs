/*
 * Reuses the reset request logic of ResetPasswordViewModel unchanged as the first reset step.
 */
namespace EldaTia.App.Core.ViewModels
{
    public class ResetPasswordStep1ViewModel : ResetPasswordViewModel
    {
        public ResetPasswordStep1ViewModel()
        {
        }
    }
}
