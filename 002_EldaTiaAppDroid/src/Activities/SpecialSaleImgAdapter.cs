using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Droid.Adapter;
using EldaTia.App.Droid.Src.Images;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Grid of special-sale products: the product picture, downloaded off the UI thread, and its
    /// description.
    /// </summary>
    public class SpecialSaleImgAdapter : BaseCellAdapter<VenditeSpecialiAttiveTotali>
    {
        public SpecialSaleImgAdapter(Activity context, List<VenditeSpecialiAttiveTotali> items)
            : base(context, items)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_special_sale_img, null);
            }

            var productImage = view.FindViewById<ImageView>(Resource.Id.specialSaleImgImage);
            var descriptionText = view.FindViewById<TextView>(Resource.Id.specialSaleImgDescriptionText);

            var item = items[position];
            descriptionText.Text = item.DESCR_VSP;

            // The thumbnail is preferred; the image view remembers the address it waits for, so a
            // download that ends after the cell was reused is dropped.
            var url = !string.IsNullOrEmpty(item.IMAGE_THUMB_URL) ? item.IMAGE_THUMB_URL : item.IMAGE_URL;
            productImage.Tag = url;
            productImage.SetImageBitmap(null);
            if (!string.IsNullOrEmpty(url))
            {
                Task.Run(() =>
                {
                    Bitmap image = null;
                    try
                    {
                        image = ImagesUtils.ToImageFromUrl(url);
                    }
                    catch (Exception)
                    {
                        // An unreachable picture leaves the cell without image.
                    }
                    context.RunOnUiThread(() =>
                    {
                        if (image != null && (string)productImage.Tag == url)
                            productImage.SetImageBitmap(image);
                    });
                });
            }

            return view;
        }
    }
}
