/*
 * Variant of the special sales list that loads closed sales too, opens the image-based detail
 * screen, and fetches product pictures as bytes through the IoC-resolved file store, using either
 * the thumbnail URL or the full image URL.
 */
using System.Threading.Tasks;
using EldaTia.App.Core.Interfaces;
using Tab_SpecialSales = EldaTia.App.Core.DataModels.VenditeSpecialiAttiveTotali;

namespace EldaTia.App.Core.ViewModels
{

    public class SpecialSalesImgViewModel : SpecialSalesViewModel
    {
        protected IFileApiStoreService fileStore => MvvmCross.Mvx.IoCProvider.Resolve<IFileApiStoreService>();

        public SpecialSalesImgViewModel() : base()
        {
            LoadClosedVs = true;
        }

        public override void GoToSpecialSaleDetailPage(Tab_SpecialSales item)
        {
            SpecialSaleDetailViewModel.Params p = new SpecialSaleDetailViewModel.Params(item);
            ShowViewModel<SpecialSaleDetailImgViewModel, SpecialSaleDetailViewModel.Params>(p);
            // Marks navigation so the inherited Refresh skips reloading when this screen comes
            // back.
            _isNavigationActive = true;
        }

        public async Task<byte[]> GetImageProduct(DataModels.VenditeSpecialiAttiveTotali item, bool thumbnail = false)
        {
            var url = thumbnail ? item.IMAGE_THUMB_URL : item.IMAGE_URL;
            return await fileStore.GetByteImageFromUrl(url);
        }
    }

}
