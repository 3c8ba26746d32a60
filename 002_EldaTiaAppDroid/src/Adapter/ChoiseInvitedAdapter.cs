using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.DataModels;

namespace EldaTia.App.Droid.Adapter
{
    /// <summary>
    /// Agents for an event invitation. items holds the invited agents first (countInvitati of
    /// them), then the others. Out of selection mode every agent is listed, the invited ones with
    /// their answer counts; in selection mode only the agents not yet invited are listed, each
    /// with a checkbox.
    /// </summary>
    public class ChoiseInvitedAdapter : BaseCellAdapter<RecoverAgenteModel>
    {
        public bool isSelect;
        public int countInvitati;

        public ChoiseInvitedAdapter(Activity context, List<RecoverAgenteModel> items)
            : base(context, items)
        {
        }

        /// <summary>
        /// In selection mode the invited block is skipped, so row 0 is items[countInvitati]. The
        /// indexer is not shifted; the activity adds countInvitati itself when it reads a tapped
        /// row.
        /// </summary>
        public override int Count
        {
            get { return isSelect ? items.Count - countInvitati : items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_choise_invited, null);
            }

            var nameText = view.FindViewById<TextView>(Resource.Id.invitedNameText);
            var responsesText = view.FindViewById<TextView>(Resource.Id.invitedResponsesText);
            var selectedCheckbox = view.FindViewById<CheckBox>(Resource.Id.invitedSelectedCheckbox);

            var item = items[isSelect ? position + countInvitati : position];
            nameText.Text = item.NOME;

            if (item.INVITATA)
            {
                responsesText.Visibility = ViewStates.Visible;
                responsesText.Text = $"{item.yesResponse}  {item.noResponse}  {item.maybeResponse}  {item.pendingResponse}";
            }
            else
            {
                responsesText.Visibility = ViewStates.Gone;
            }

            // The box mirrors isChecked, which the view model flips on each tap.
            selectedCheckbox.Visibility = isSelect ? ViewStates.Visible : ViewStates.Gone;
            selectedCheckbox.Checked = item.isChecked;

            return view;
        }
    }
}
