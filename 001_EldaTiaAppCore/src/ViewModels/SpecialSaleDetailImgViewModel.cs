/*
 * Detail view for a special sale with an image: it loads the product image, thumbnail or full
 * size, from the item's URLs, and asks for confirmation before the cancel action inherited from
 * the base view model.
 */
using System.Threading.Tasks;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Interfaces;
using static EldaTia.App.Core.Config.LanguageKeys;

namespace EldaTia.App.Core.ViewModels
{
    public class SpecialSaleDetailImgViewModel : SpecialSaleDetailViewModel
    {
        /// <summary>
        /// Resolved from the IoC container on every access.
        /// </summary>
        IFileApiStoreService fileStore => MvvmCross.Mvx.IoCProvider.Resolve<IFileApiStoreService>();
        public SpecialSaleDetailImgViewModel() { }

        public async Task<byte[]> GetImageProduct(bool thumbnail = false)
        {
            var url = thumbnail ? Parameters.SpecialSaleItem.IMAGE_THUMB_URL : Parameters.SpecialSaleItem.IMAGE_URL;
            return await fileStore.GetByteImageFromUrl(url);
        }

        public async void ConfirmCancelButtonPressed(string cancelText, string title, string okButton, string annullaButton)
        {
            OnDefaultMessage.Invoke(title, cancelText, okButton, annullaButton, OnCancelButtonPressed, null);
            // Completes immediately; the cancel itself happens only when the dialog's confirm
            // action runs OnCancelButtonPressed.
            await Task.FromResult(0);
        }
    }
}
