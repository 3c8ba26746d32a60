using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.DataModels;

namespace EldaTia.App.Droid.Adapter
{
    /// <summary>
    /// Lists a customer's notes, each with its creation date. The note list and the swipe-menu
    /// delete read the note at the tapped position from items.
    /// </summary>
    public class ClienteNoteAdapter : BaseCellAdapter<ClienteNote>
    {
        public ClienteNoteAdapter(Activity context, List<ClienteNote> items)
            : base(context, items)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_cliente_note, null);
            }

            var noteDate = view.FindViewById<TextView>(Resource.Id.clienteNoteDateText);
            var noteText = view.FindViewById<TextView>(Resource.Id.clienteNoteText);

            var item = items[position];
            // A note not yet stamped with its creation date shows an empty date.
            noteDate.Text = item.DateCreated?.ToString("dd/MM/yyyy") ?? "";
            noteText.Text = item.Note;

            return view;
        }
    }
}
