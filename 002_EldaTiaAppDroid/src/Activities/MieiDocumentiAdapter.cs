using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.Models;
using EldaTia.App.Droid.Adapter;
using EldaTia.App.Droid.Src.Images;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Grid of the document folders: cover, title and subtitle. A cover given as bytes is drawn at
    /// once; one given as an address is downloaded off the UI thread and drawn when it arrives.
    /// </summary>
    public class MieiDocumentiAdapter : BaseCellAdapter<MieiDocumenti>
    {
        public MieiDocumentiAdapter(Activity context, List<MieiDocumenti> items)
            : base(context, items)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_miei_documenti, null);
            }

            var coverImage = view.FindViewById<ImageView>(Resource.Id.mieiDocumentiCoverImage);
            var titleText = view.FindViewById<TextView>(Resource.Id.mieiDocumentiTitleText);
            var subtitleText = view.FindViewById<TextView>(Resource.Id.mieiDocumentiSubtitleText);

            var item = items[position];
            titleText.Text = item.Titolo;
            subtitleText.Text = item.SottoTitolo;

            // The image view remembers which folder it draws, so a download that finishes after
            // the cell was reused for another folder is dropped.
            coverImage.Tag = item.ID;
            coverImage.SetImageBitmap(null);
            if (item.ImgCopertina != null)
            {
                coverImage.SetImageBitmap(ImagesUtils.ToImage(item.ImgCopertina));
            }
            else if (!string.IsNullOrEmpty(item.UrlCopertina))
            {
                var id = item.ID;
                var url = item.UrlCopertina;
                Task.Run(() =>
                {
                    Bitmap cover = null;
                    try
                    {
                        cover = ImagesUtils.ToImageFromUrl(url);
                    }
                    catch (Exception)
                    {
                        // An unreachable cover leaves the cell without image.
                    }
                    context.RunOnUiThread(() =>
                    {
                        if (cover != null && (string)coverImage.Tag == id)
                            coverImage.SetImageBitmap(cover);
                    });
                });
            }

            return view;
        }
    }
}
