/*
 * Shows one special sale, taken from ViewModel.Parameters.SpecialSaleItem, and lets the user add
 * or reduce a quantity through number picker dialogs or cancel through the view model. When the
 * item's LISTA_SETTIMANE yields more than one week, the calendar field gets an icon, becomes
 * focusable and opens a week picker. The chosen week is sent to the view model and the item count
 * is requested again. Quantity updates arrive through OnQuantityPropertyChanged and are written
 * into numeroQuantitaTx. That handler is attached in OnCreate, re-attached in OnResume and removed
 * in OnPause.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Fragments;
using AndroidX.Core.Content;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Activity per visualizzare il dettaglio di una vendita speciale
    /// </summary>
    [Activity(Label = "SpecialSaleDetailActivity")]
    public class SpecialSaleDetailActivity : BasePageActivity<SpecialSaleDetailViewModel>
    {
        #region properties
        private ImageButton piuButton, menoButton;

        private Button annullaButton;

        private TextView titoloVenditaTx, subTitleVenditaTx, numeroQuantitaTx;

        private EditText selectCalendar;
        #endregion

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            LayoutInflater.Inflate(Resource.Layout.layout_special_sale_detail, frameLayout);
            titleToolbar.Text = GetString(Resource.String.live_chat_option_new_conversation);

            //initUI
            piuButton = FindViewById<ImageButton>(Resource.Id.plus_button);
            menoButton = FindViewById<ImageButton>(Resource.Id.minus_button);
            annullaButton = FindViewById<Button>(Resource.Id.buttonAnnulla);

            titoloVenditaTx = FindViewById<TextView>(Resource.Id.title_vendita_text);
            subTitleVenditaTx = FindViewById<TextView>(Resource.Id.sub_title_text);
            numeroQuantitaTx = FindViewById<TextView>(Resource.Id.numero_quantita);

            // Placeholder shown until the first quantity event replaces it.
            numeroQuantitaTx.Text = GetString(Resource.String.special_sale_no_elements);

            selectCalendar = FindViewById<EditText>(Resource.Id.select_calendar);

            //PIU
            piuButton.Click += (sender, e) =>
            {
                // The plus and minus dialogs take the same arguments 0, 99 and 1 and differ only
                // in their texts and callbacks, which call different view-model methods.
                var dialog = new NumberPickerDialogFragment(this, GetString(Resource.String.special_sale_picker_message), GetString(Resource.String.special_sale_picker_title), 0, 99, 1, setNumberPiuEvent);
                dialog.Show(SupportFragmentManager, "number");
            };
            //MENO
            menoButton.Click += (sender, e) =>
            {
                var dialog = new NumberPickerDialogFragment(this, GetString(Resource.String.special_sale_picker_message_reduce), GetString(Resource.String.special_sale_picker_title_reduce), 0, 99, 1, setNumberMenoEvent);
                dialog.Show(SupportFragmentManager, "number");
            };

            annullaButton.Click += (a, c) => { ViewModel.OnCancelButtonPressed(); };

            // Removing before adding is a no-op when the handler is not attached and keeps this
            // activity's handler attached at most once.
            ViewModel.OnLoadingStart -= ShowUILoadingIndicator;
            ViewModel.OnLoadingStart += ShowUILoadingIndicator;

            ViewModel.OnLoadingEnd -= HideUILoadingIndicator;
            ViewModel.OnLoadingEnd += HideUILoadingIndicator;

            // This handler is also added in OnResume, which removes it first, so it stays attached
            // once until OnPause removes it.
            ViewModel.OnQuantityPropertyChanged += QuantityPropertyChanged;
            
            // Called after the quantity handler is attached, so any quantity event raised by this
            // call is already displayed.
            ViewModel.GetItemCount();

            // The && short-circuits, so GetArrayListaSettimane is not called when LISTA_SETTIMANE
            // is null or empty; with exactly one week the field stays plain and unfocusable.
            if (!string.IsNullOrEmpty(ViewModel.Parameters.SpecialSaleItem.LISTA_SETTIMANE) && ViewModel.Parameters.SpecialSaleItem.GetArrayListaSettimane().Length > 1)
            {
                // The overload that takes a theme needs Lollipop or newer; older versions use
                // ContextCompat to load the same icon.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    selectCalendar.SetCompoundDrawablesWithIntrinsicBounds(null, null, Resources.GetDrawable(Resource.Drawable.aj_calendar, BaseContext.Theme), null);
                }
                else
                {
                    selectCalendar.SetCompoundDrawablesWithIntrinsicBounds(null, null, ContextCompat.GetDrawable(this, Resource.Drawable.aj_calendar), null);
                }

                // With several weeks, the week picker opens as soon as the page is created.
                openSelectWeek();
                selectCalendar.Focusable = true;
            }
            else
            {
                selectCalendar.SetCompoundDrawablesWithIntrinsicBounds(null, null, null, null);
                selectCalendar.Focusable = false;
            }

            // Attached in every case; openSelectWeek repeats the week check, so with zero or one
            // week a click does nothing.
            selectCalendar.Click += (sender, e) =>
            {
                openSelectWeek();
            };
        }

        private void openSelectWeek()
        {
            if (!string.IsNullOrEmpty(ViewModel.Parameters.SpecialSaleItem.LISTA_SETTIMANE) && ViewModel.Parameters.SpecialSaleItem.GetArrayListaSettimane().Length > 1)
            {
                // The value 1 is passed with the week array; setDateSpecialSale treats the
                // returned position as 1-based.
                var dialog = new TextPickerDialogFragment(this, GetString(Resource.String.special_sale_picker_title_week), GetString(Resource.String.special_sale_picker_message_week), ViewModel.Parameters.SpecialSaleItem.GetArrayListaSettimane(), 1, setDateSpecialSale);
                dialog.Show(SupportFragmentManager, "text_calendar");
            }
        }

        private void setDateSpecialSale(int positionCalendar)
        {
            // Position is 1-based: with three weeks, a returned position of 2 selects index 1, the
            // second week.
            var selectCalendarStr = ViewModel.Parameters.SpecialSaleItem.GetArrayListaSettimane()[positionCalendar - 1];
            selectCalendar.Text = selectCalendarStr;
            ViewModel.SetSelectSettimana(selectCalendarStr);
            // The count is requested again because it depends on the newly selected week.
            ViewModel.GetItemCount();
        }

        protected override void OnResume()
        {
            ViewModel.OnQuantityPropertyChanged -= QuantityPropertyChanged;
            ViewModel.OnQuantityPropertyChanged += QuantityPropertyChanged;
            base.OnResume();

            // The field is refreshed from the view model's stored week on every resume, replacing
            // any text left in it.
            selectCalendar.Text = ViewModel.currentWeekSelect;

            titoloVenditaTx.Text = ViewModel.Parameters.SpecialSaleItem.DES_ART;
            subTitleVenditaTx.Text = ViewModel.Parameters.SpecialSaleItem.DESCR_VSP;

            // Repeats the icon and focus setup from OnCreate without opening the picker, so a
            // resume does not show the dialog again.
            if (!string.IsNullOrEmpty(ViewModel.Parameters.SpecialSaleItem.LISTA_SETTIMANE) && ViewModel.Parameters.SpecialSaleItem.GetArrayListaSettimane().Length > 1)
            {
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    selectCalendar.SetCompoundDrawablesWithIntrinsicBounds(null, null, Resources.GetDrawable(Resource.Drawable.aj_calendar, BaseContext.Theme), null);
                }
                else
                {
                    selectCalendar.SetCompoundDrawablesWithIntrinsicBounds(null, null, ContextCompat.GetDrawable(this, Resource.Drawable.aj_calendar), null);
                }

                selectCalendar.Focusable = true;
            }
            else
            {
                selectCalendar.SetCompoundDrawablesWithIntrinsicBounds(null, null, null, null);
                selectCalendar.Focusable = false;
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Detached so quantity events are not handled while the activity is paused.
            ViewModel.OnQuantityPropertyChanged -= QuantityPropertyChanged;
        }

        #region handlers

        private void setNumberPiuEvent(int number)
        {
            ViewModel.OnAddButtonPressed(number);
        }

        private void setNumberMenoEvent(int number)
        {
            ViewModel.OnReduceButtonPressed(number);
        }

        private void QuantityPropertyChanged(int value)
        {
            // For example, value 5 shows "5 " followed by the localized unit string.
            numeroQuantitaTx.Text = value.ToString() + " " + GetString(Resource.String.special_sale_scrollinquantity);
        }
        #endregion
    }
}
