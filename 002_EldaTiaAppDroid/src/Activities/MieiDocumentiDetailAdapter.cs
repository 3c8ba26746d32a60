/*
 * Lists the files of a folder with search. The base adapter holds the items and filters them
 * through Matches, and GetView fills each row. The info line joins the last-change date and a size
 * in B, KB or MB, and leaves out whichever is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.Models;
using EldaTia.App.Droid.Adapter;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// The files of a document folder: title, subtitle, last change and size.
    /// </summary>
    public class MieiDocumentiDetailAdapter : SearchableCellAdapter<MieiDocumenti>
    {
        public MieiDocumentiDetailAdapter(Activity context, List<MieiDocumenti> items)
            : base(context, items)
        {
        }

        /// <summary>
        /// Keeps the files whose title or subtitle contain the text.
        /// </summary>
        protected override bool Matches(MieiDocumenti x, string text) =>
            (x.Titolo != null && x.Titolo.ToLower().Contains(text)) || (x.SottoTitolo != null && x.SottoTitolo.ToLower().Contains(text));

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_miei_documenti_detail, null);
            }

            var titleText = view.FindViewById<TextView>(Resource.Id.mieiDocumentiFileTitleText);
            var subtitleText = view.FindViewById<TextView>(Resource.Id.mieiDocumentiFileSubtitleText);
            var infoText = view.FindViewById<TextView>(Resource.Id.mieiDocumentiFileInfoText);

            var item = items[position];
            titleText.Text = item.Titolo;
            subtitleText.Text = item.SottoTitolo;

            // Dimensione is in bytes: 1536 shows as "1,5 KB" (in the device's number format).
            var info = item.UltimaModifica?.ToString("dd/MM/yyyy") ?? "";
            if (item.Dimensione != null)
            {
                var size = item.Dimensione.Value;
                // From 1024 × 1024 bytes up the size shows in MB, from 1024 bytes in KB, and below
                // that in whole bytes, so 800 shows as "800 B". The "0.#" format keeps at most one
                // decimal.
                var sizeText = size >= 1024 * 1024 ? $"{size / (1024 * 1024):0.#} MB" : size >= 1024 ? $"{size / 1024:0.#} KB" : $"{size:0} B";
                // With no date the size stands alone; with both, the line reads date, dash, size.
                info = string.IsNullOrEmpty(info) ? sizeText : $"{info} - {sizeText}";
            }
            // A file with neither date nor size gets an empty line, which also clears a recycled
            // row.
            infoText.Text = info;

            return view;
        }
    }
}
