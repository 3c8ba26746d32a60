using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core;
using EldaTia.App.Core.Models;
using EldaTia.App.Droid.Src.Config;

namespace EldaTia.App.Droid.Adapter
{
    /// <summary>
    /// Grid of the documents a recruitment needs: each cell shows the document name, the
    /// thumbnail of its photo once taken, and whether the document is optional or was rejected.
    /// </summary>
    public class DocumentAdapter : BaseCellAdapter<ReclutamentiDocumento>
    {
        public DocumentAdapter(Activity context, List<ReclutamentiDocumento> items)
            : base(context, items)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_document, null);
            }

            var thumbImage = view.FindViewById<ImageView>(Resource.Id.documentThumbImage);
            var titleText = view.FindViewById<TextView>(Resource.Id.documentTitleText);
            var optionalText = view.FindViewById<TextView>(Resource.Id.documentOptionalText);
            var rejectedText = view.FindViewById<TextView>(Resource.Id.documentRejectedText);

            var item = items[position];
            titleText.Text = item.DESCRIZIONE_DOCUMENTO;
            optionalText.Visibility = item.OPZIONALE ? ViewStates.Visible : ViewStates.Gone;

            if (item.IsScartato.GetValueOrDefault())
            {
                rejectedText.Visibility = ViewStates.Visible;
                rejectedText.Text = "Scartato: " + item.MotivoScarto;
            }
            else
            {
                rejectedText.Visibility = ViewStates.Gone;
            }

            // The thumbnail is saved next to the photo, under the photo's name plus the thumbnail
            // extension. A document without a photo, or whose thumbnail is missing, shows none.
            thumbImage.SetImageBitmap(null);
            if (!string.IsNullOrEmpty(item.PATH_IMAGE))
            {
                var thumbPath = System.IO.Path.Combine(AppManager.Instance.FileHelper.GetRecruitmentsPath(), item.PATH_IMAGE) + Constant.thumExstension;
                if (File.Exists(thumbPath))
                {
                    thumbImage.SetImageBitmap(BitmapFactory.DecodeFile(thumbPath));
                }
            }

            return view;
        }
    }
}
