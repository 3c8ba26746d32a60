using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Droid.Adapter;
using EldaTia.App.Droid.Src.Utilities;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Participants of a party: coloured initials, name, town, appointments taken and order total;
    /// the hostess is marked. The hostess row has the view type without the delete item in its
    /// swipe menu, every other row the one with it. Until the user first swipes a row, the first
    /// row carries a hint arrow that the screen animates.
    /// </summary>
    public class PartyPartecipantsAdapter : BaseCellAdapter<PartyPartecipanteItem>
    {
        private Guid padronaClienteId;
        private IModelsUtilities modelsUtilities;
        /// <summary>
        /// The hint is asked for once per adapter, not on every redraw.
        /// </summary>
        private bool swipeHintRequested;

        /// <summary>
        /// Set once the user has swiped a row; the hint is not shown after that.
        /// </summary>
        public bool isSwipeShown;

        /// <summary>
        /// Raised with the first row's hint image when it is first drawn, so the screen can
        /// animate it.
        /// </summary>
        public event Action<ImageView> OnShowSwipeHint;

        public PartyPartecipantsAdapter(PartyDetailActivity context, Guid padronaClienteId, List<PartyPartecipanteItem> items, IModelsUtilities modelsUtilities)
            : base(context, items)
        {
            this.padronaClienteId = padronaClienteId;
            this.modelsUtilities = modelsUtilities;
        }

        public override int ViewTypeCount => 2;

        public override int GetItemViewType(int position)
        {
            return items[position].ClienteId == padronaClienteId ? PartyDetailActivity.ListMenuCreator.MENU_TYPE_DEFAULT : PartyDetailActivity.ListMenuCreator.MENU_TYPE_ALLOWDEL;
        }

        /// <summary>
        /// Slides the hint arrow left and back once to show that rows can be swiped, then hides
        /// it. Nothing happens once the user has swiped.
        /// </summary>
        public void DoSwipeImg(ImageView swipeImage)
        {
            if (isSwipeShown)
            {
                swipeImage.Visibility = ViewStates.Gone;
                return;
            }

            swipeImage.Visibility = ViewStates.Visible;
            var distance = new JustScreen(context).Dp2Px(40);
            swipeImage.Animate()
                      .TranslationXBy(-distance)
                      .SetDuration(500)
                      .WithEndAction(new Java.Lang.Runnable(() =>
                      {
                          swipeImage.Animate()
                                    .TranslationXBy(distance)
                                    .SetDuration(500)
                                    .WithEndAction(new Java.Lang.Runnable(() => swipeImage.Visibility = ViewStates.Gone));
                      }));
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_party_partecipants, null);
            }

            var initialsText = view.FindViewById<TextView>(Resource.Id.partecipantInitialsText);
            var nameText = view.FindViewById<TextView>(Resource.Id.partecipantFullNameText);
            var cittaText = view.FindViewById<TextView>(Resource.Id.partecipantCittaText);
            var appuntamentiText = view.FindViewById<TextView>(Resource.Id.partecipantAppuntamentiText);
            var totalText = view.FindViewById<TextView>(Resource.Id.partecipantTotalText);
            var padronaText = view.FindViewById<TextView>(Resource.Id.partecipantPadronaText);
            var swipeHintImage = view.FindViewById<ImageView>(Resource.Id.partecipantSwipeHintImage);

            var item = items[position];
            initialsText.Text = item.ClienteInitials;
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Lollipop)
            {
                ViewCompat.SetBackgroundTintList(initialsText, global::Android.Content.Res.ColorStateList.ValueOf(ColorHelper.GetColorForText(item.ClienteInitials)));
            }
            nameText.Text = $"{item.NomePartecipante} {item.CognomePartecipante}";
            var citta = item.Citta;
            if (!string.IsNullOrEmpty(item.Provincia))
            {
                citta += $" ({item.Provincia})";
            }
            cittaText.Text = citta;
            appuntamentiText.Text = $"{context.GetString(Resource.String.plural_appointment)}: {item.NumAppuntamenti}";
            totalText.Text = $"{context.GetString(Resource.String.totale)} {item.TotalOrder}";
            padronaText.Visibility = item.ClienteId == padronaClienteId ? ViewStates.Visible : ViewStates.Gone;

            swipeHintImage.Visibility = ViewStates.Gone;
            if (position == 0 && !isSwipeShown && !swipeHintRequested)
            {
                swipeHintRequested = true;
                OnShowSwipeHint?.Invoke(swipeHintImage);
            }

            return view;
        }
    }
}
