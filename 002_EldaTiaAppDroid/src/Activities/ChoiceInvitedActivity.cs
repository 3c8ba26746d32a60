/*
 * Shows agents in a list with invited agents first, followed by not-invited ones, and lets the
 * user act on them. Tapping an item asks the view model to check the invitation and reloads the
 * list when that check returns false. When the parameters enable selection, a toolbar item toggles
 * selection mode, and the send button sends invitations through the view model. ReloadTable
 * reorders the view model's agents, records how many are invited, and pushes both to the adapter.
 * The reload handler is subscribed only between OnResume and OnPause.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Adapter;
using Java.Lang;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "Eventi")]
    public class ChoiceInvitedActivity : BasePageActivity<ChoiceInvitedViewModel>
    {

        private ListView listView;
        private ChoiseInvitedAdapter adapterList;
        private int countInvitati;

        private Button sendButton;

        private bool _isSelect;
        /// <summary>
        /// The setter keeps the send button's visibility and the adapter's flag in step with the
        /// mode, then refreshes the list.
        /// </summary>
        private bool isSelect
        {
            get
            {
                return _isSelect;
            }
            set
            {
                _isSelect = value;
                if (sendButton != null)
                {
                    if (_isSelect)
                    {
                        sendButton.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        sendButton.Visibility = ViewStates.Gone;
                    }
                }
                // adapterList is used here without a null check, so isSelect must only be set
                // after OnCreate has created the adapter.
                adapterList.isSelect = _isSelect;
                adapterList.NotifyDataSetChanged();
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.LayoutInflater.Inflate(Resource.Layout.choice_invited_layout, frameLayout);

            titleToolbar.Text = GetText(Resource.String.invitedVCS);

            sendButton = FindViewById<Button>(Resource.Id.sendButton);

            listView = FindViewById<ListView>(Resource.Id.listView);

            adapterList = new ChoiseInvitedAdapter(this, ViewModel.AgentsItems);

            listView.Adapter = adapterList;
            listView.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) =>
            {
                if (isSelect)
                {
                    // In selection mode, positions are shifted past the invited block. With
                    // countInvitati = 3, tapping row 0 picks adapterList[3], the first not-invited
                    // agent.
                    HandleItemSelected(adapterList[e.Position + countInvitati]);
                }
                else
                {
                    // Outside selection mode, only rows inside the invited block react to a tap.
                    if (e.Position < countInvitati)
                    { 
                        HandleItemSelected(adapterList[e.Position]);
                    }
                }
            };

            if (ViewModel.Parameters.IsSelectionEnabled)
            {         
                toolbar.Menu.Clear();
                toolbar.InflateMenu(Resource.Menu.toolbar_menu);

                toolbar.MenuItemClick += (sender, e) =>
                {
                    var itemId = e.Item.ItemId;
                    switch (itemId)
                    {
                        case Resource.Id.invitaMenuItem:

                            isSelect = !isSelect;
                            e.Item.SetTitle(isSelect ? GetText(Resource.String.cancelVCS) : GetText(Resource.String.invitaVCS));
                            break;
                        default:
                            break;
                    }
                };

                sendButton.Click += (a, c) =>
                {
                    ViewModel.SendInvitations();
                };

                // Setting false here, as in the else branch, hides the send button and syncs the
                // adapter once the view is built.
                isSelect = false;
            }
            else 
            {
                isSelect = false;
            }
        }

        protected override void OnResume()
        {
            // Subscribing here and removing the handler in OnPause keeps exactly one handler
            // attached while the screen is visible.
            ViewModel.OnSendInvitationEnd += ReloadTable;
            base.OnResume();
            ReloadTable();
        }

        protected override void OnPause()
        {
            ViewModel.OnSendInvitationEnd -= ReloadTable;
            base.OnPause();
        }

        private void HandleItemSelected(RecoverAgenteModel item)
        {
            var result = ViewModel.CheckInvitationAlreadySent(item);

            if (!result)
            {
                ReloadTable();
            }
        }

        protected override void ReloadTable()
        {
            // orderArray resets and recomputes countInvitati as a side effect, so it must run
            // before the next line copies the count.
            adapterList.items = orderArray(ViewModel.AgentsItems);
            adapterList.countInvitati = countInvitati;
            adapterList.NotifyDataSetChanged();
        }

        private List<RecoverAgenteModel> orderArray(List<RecoverAgenteModel> list)
        {
            // Invited agents are inserted at index countInvitati, which keeps them at the front in
            // their original order. Not-invited agents are appended, and agents with neither flag
            // are dropped. For example, [A not, B inv, C inv, D neither] gives [B, C, A] with
            // countInvitati = 2.
            List<RecoverAgenteModel> agenti = new List<RecoverAgenteModel>();
            countInvitati = 0;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].INVITATA)
                {
                    agenti.Insert(countInvitati, list[i]);
                    countInvitati++;
                }
                else if (list[i].NOT_INVITATA)
                {
                    agenti.Add(list[i]);
                }
            }

            return agenti;
        }
    }
}
