using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.DataModels;

namespace EldaTia.App.Droid.Views.Popup
{
    /// <summary>
    /// The route picker shown over the routes list: one button per route; pressing it raises
    /// OnTrattaButtonClick with that route.
    /// </summary>
    public class TratteButtonsAdapter : BaseAdapter<Tratte>
    {
        private Activity context;
        private List<Tratte> items;

        public event Action<Tratte> OnTrattaButtonClick;

        public TratteButtonsAdapter(Activity context, List<Tratte> items)
        {
            this.context = context;
            this.items = items;
        }

        public override Tratte this[int position] => items[position];
        public override int Count => items.Count;
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_tratte_button, null);
            }

            var button = view.FindViewById<Button>(Resource.Id.trattaButton);
            button.Text = items[position].Desc;
            // The position is kept on the button, so a recycled row reports its current route.
            button.Tag = position;
            button.Click -= Button_Click;
            button.Click += Button_Click;

            return view;
        }

        private void Button_Click(object sender, EventArgs e)
        {
            var position = (int)((View)sender).Tag;
            OnTrattaButtonClick?.Invoke(items[position]);
        }
    }
}
