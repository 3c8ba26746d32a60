using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.Models;
using EldaTia.App.Droid.Adapter;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Entries of the settings screen. Title and Description are names of string resources
    /// (e.g. "SyncDataTitle") and Icon the name of a drawable; a name without a resource is shown
    /// as it is, and an icon without a drawable is left out.
    /// </summary>
    public class SettingsAdapter : BaseCellAdapter<Settings>
    {
        public SettingsAdapter(Activity context, List<Settings> items)
            : base(context, items)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_settings, null);
            }

            var iconImage = view.FindViewById<ImageView>(Resource.Id.settingsIconImage);
            var titleText = view.FindViewById<TextView>(Resource.Id.settingsTitleText);
            var descriptionText = view.FindViewById<TextView>(Resource.Id.settingsDescriptionText);

            var item = items[position];
            titleText.Text = ResourceText(item.Title);
            descriptionText.Text = ResourceText(item.Description);

            // An entry with its own colour, such as deleting the account, shows its title in it.
            if (item.TextColor != null)
            {
                var color = item.TextColor.Value;
                titleText.SetTextColor(Color.Argb(color.A, color.R, color.G, color.B));
            }
            else
            {
                titleText.SetTextColor(Color.Black);
            }

            var iconId = context.Resources.GetIdentifier(item.Icon, "drawable", context.PackageName);
            if (iconId != 0)
            {
                iconImage.Visibility = ViewStates.Visible;
                iconImage.SetImageResource(iconId);
            }
            else
            {
                iconImage.Visibility = ViewStates.Gone;
            }

            return view;
        }

        private string ResourceText(string name)
        {
            var id = context.Resources.GetIdentifier(name, "string", context.PackageName);
            return id != 0 ? context.GetString(id) : name;
        }
    }
}
