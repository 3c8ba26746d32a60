/*
 * Fills each row of an event's participants from the list held by the base adapter, reusing a
 * recycled row when one is given. A row shows name and code, registration type and time, and an
 * icon for participants with no sync time.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.Models;
using EldaTia.App.Droid.Adapter;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Participants registered at an event: name and code, how and when they registered; the ones
    /// not synced yet are marked.
    /// </summary>
    public class PartecipantsAdapter : BaseCellAdapter<EventoPartecipanti>
    {
        public PartecipantsAdapter(Activity context, List<EventoPartecipanti> items)
            : base(context, items)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_partecipants, null);
            }

            var nameText = view.FindViewById<TextView>(Resource.Id.partecipantNameText);
            var registrationText = view.FindViewById<TextView>(Resource.Id.partecipantRegistrationText);
            var notSyncedIcon = view.FindViewById<ImageView>(Resource.Id.partecipantNotSyncedIcon);

            var item = items[position];
            nameText.Text = $"{item.NOME} ({item.COD_INC})";
            // Trim drops the space left over when the type or the creation time is missing; when
            // both are missing the line is empty.
            registrationText.Text = $"{item.REGISTRATION_TYPE} {item.CREATO_IL?.ToString("dd/MM/yyyy HH:mm")}".Trim();
            // A null SINCRONIZZATO_IL marks the participant as not synced.
            notSyncedIcon.Visibility = item.SINCRONIZZATO_IL == null ? ViewStates.Visible : ViewStates.Gone;

            return view;
        }
    }
}
