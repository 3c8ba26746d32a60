/*
 * Shows one special-sale item with its image and lets the user pick a week and, while the sale is
 * open, add, reduce or cancel quantities through picker dialogs that pass the chosen numbers to
 * the view model. OnCreate closes at once when no item was passed; otherwise it inflates the
 * layout, looks up the views, wires the handlers, asks for the item count and shows or hides the
 * edit buttons from the item's OPEN_VSP flag. Quantity changes come back through
 * OnQuantityPropertyChanged and are written into the quantity text. That handler is added in
 * SetHandlers and on resume and removed on pause. RefreshUI fills the texts on each resume and
 * loads the product image off the UI thread.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.ViewModels;
using System;
using System.Threading.Tasks;
using EldaTia.App.Droid.Src.Fragments;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "SpecialSaleImgDetailActivity", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SpecialSaleImgDetailActivity : BasePageActivity<SpecialSaleDetailImgViewModel>
    {
        ImageButton piuButton;
        ImageButton menoButton;
        Button annullaButton;
        TextView subTitleVenditaTx, numeroQuantitaTx;
        EditText selectCalendar;
        TextView codiceArticolo, descProdotto;
        ImageView imageProduct;
        TextView labelQuantitaConfermata, labelQuantita;
        TextView labelSpecialSaleClosed;

        /// <summary>
        /// Copied once from the item's OPEN_VSP in OnCreate. It decides both which buttons are
        /// visible and whether their click handlers are attached at all, so it must be set before
        /// SetHandlers runs.
        /// </summary>
        public bool EnableChangeVS { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Guard before any view work. Without an item there is nothing to show, and every
            // later step dereferences SpecialSaleItem, so the page closes and returns before
            // inflating.
            if (ViewModel.Parameters?.SpecialSaleItem == null)
            {
                ViewModel.Close(ViewModel);
                return;
            }

            EnableChangeVS = ViewModel.Parameters.SpecialSaleItem.OPEN_VSP;
            LayoutInflater.Inflate(Resource.Layout.special_sale_detail_img, frameLayout);

            InitializeUI();
            SetHandlers();

            // Asks the view model for the current quantity; the result is expected back through
            // OnQuantityPropertyChanged, which SetHandlers has already subscribed.
            ViewModel.GetItemCount();

            SetViewEnableChange();

            HideUILoadingIndicator();

            // When the item offers more than one week, the week picker opens immediately so a week
            // is chosen before quantities are edited. With zero or one week the field is made
            // non-focusable.
            if (!string.IsNullOrEmpty(ViewModel.Parameters.SpecialSaleItem.LISTA_SETTIMANE) && ViewModel.Parameters.SpecialSaleItem.GetArrayListaSettimane().Length > 1)
            {
                openSelectWeek();
                selectCalendar.Focusable = true;
            }
            else
            {
                selectCalendar.Focusable = false;
            }
        }

        private void SetViewEnableChange()
        {

            if (EnableChangeVS)
            {
                ShowChangedButton();
            }
            else
            {
                HideChangedButton();
            }
        }

        /// <summary>
        /// Used when the sale is closed: the three edit buttons are removed from the layout and the
        /// closed label takes their place. ShowChangedButton is the exact inverse.
        /// </summary>
        private void HideChangedButton()
        {
            piuButton.Visibility = ViewStates.Gone;
            menoButton.Visibility = ViewStates.Gone;
            annullaButton.Visibility = ViewStates.Gone;
            labelSpecialSaleClosed.Visibility = ViewStates.Visible;
        }
        private void ShowChangedButton()
        {
            piuButton.Visibility = ViewStates.Visible;
            menoButton.Visibility = ViewStates.Visible;
            annullaButton.Visibility = ViewStates.Visible;
            labelSpecialSaleClosed.Visibility = ViewStates.Gone;
        }

        private void InitializeUI()
        {

            piuButton = FindViewById<ImageButton>(Resource.Id.specialSaleDetail_ImgBtn_Piu);
            menoButton = FindViewById<ImageButton>(Resource.Id.specialSaleDetail_ImgBtn_Meno);
            annullaButton = FindViewById<Button>(Resource.Id.btnCancel);

            subTitleVenditaTx = FindViewById<TextView>(Resource.Id.specialSaleDetail_SubtitleTx);
            numeroQuantitaTx = FindViewById<TextView>(Resource.Id.specialSaleDetail_NumberQuantityTx);
            // Placeholder text for the quantity field until the first OnQuantityPropertyChanged
            // value replaces it.
            numeroQuantitaTx.Text = GetString(Resource.String.specialSales_Quantity);

            imageProduct = FindViewById<ImageView>(Resource.Id.brandItemProdotto_DetailItem_ImageView);

            codiceArticolo = FindViewById<TextView>(Resource.Id.dateLabel_tx);
            descProdotto = FindViewById<TextView>(Resource.Id.specialSaleDetail_DescProductTx);
            selectCalendar = FindViewById<EditText>(Resource.Id.specialSaleDetail_CalendarTx);
            // Starts non-focusable; OnCreate and RefreshUI make it focusable only when several
            // weeks are available.
            selectCalendar.Focusable = false;

            labelQuantitaConfermata = FindViewById<TextView>(Resource.Id.specialSaleDetail_Quantity_Confirmed);
            labelQuantitaConfermata.Text = GetString(Resource.String.specialSaleDetail_QuantitaConfermata);

            labelQuantita = FindViewById<TextView>(Resource.Id.sleciteDetail_QuantityLabel);
            labelQuantita.Text = GetString(Resource.String.specialSaleDetail_Quantita);

            labelSpecialSaleClosed = FindViewById<TextView>(Resource.Id.specialSalesDetail_SalesClosedLabel);
        }

        public override void TranslateView()
        {
            base.TranslateView();
            SetToolbar();
        }

        private void SetToolbar()
        {
            titleToolbar.Text = GetString(Resource.String.shoppingCart_SpecialSales);
        }

        /// <summary>
        /// The edit button handlers are attached only when EnableChangeVS is true, so for a closed
        /// sale the hidden buttons would do nothing even if shown.
        /// </summary>
        private void SetHandlers()
        {
            if (EnableChangeVS)
            {
                piuButton.Click += delegate
                {
                    // Opens a number picker with the bounds 0 and 99; the picked number goes to
                    // setNumberPiuEvent and from there to OnAddButtonPressed.
                    var dialog = new NumberPickerDialogFragment(this, GetString(Resource.String.specialSale_globalQuantityConfirm), GetString(Resource.String.specialSale_globalQuantiry), 0, 99, 1, setNumberPiuEvent);
                    dialog.Show(SupportFragmentManager, "number");
                };

                menoButton.Click += delegate
                {
                    var dialog = new NumberPickerDialogFragment(this, GetString(Resource.String.specialSales_cancelQuantity), GetString(Resource.String.specialSales_cancelOperation), 0, 99, 1, setNumberMenoEvent);
                    dialog.Show(SupportFragmentManager, "number");
                };

                // The confirmation texts are resolved here and passed to the view model, which
                // owns the confirm dialog and the cancel itself.
                annullaButton.Click += (a, c) => {
                    ViewModel.ConfirmCancelButtonPressed(
                        GetString(Resource.String.specialSaleDetail_confirmCancelTitle),
                        GetString(Resource.String.specialSaleDetail_confirmCancelText),
                        GetString(Resource.String.specialSaleDetail_confirmCancelYes),
                        GetString(Resource.String.specialSaleDetail_confirmCancelNo)
                    );
                };
            }

            // Removing before adding keeps a single subscription of each loading handler if this
            // method runs more than once on the same view model.
            ViewModel.OnLoadingStart -= ShowUILoadingIndicator;
            ViewModel.OnLoadingStart += ShowUILoadingIndicator;

            ViewModel.OnLoadingEnd -= HideUILoadingIndicator;
            ViewModel.OnLoadingEnd += HideUILoadingIndicator;
            ViewModel.OnQuantityPropertyChanged += QuantityPropertyChanged;

            // Tapping the week field reopens the picker; openSelectWeek does nothing unless there
            // are at least two weeks.
            selectCalendar.Click += delegate
            {
                this.openSelectWeek();
            };
        }

        protected override void OnResume()
        {

            // Re-subscribes on each resume because OnPause removes the handler, so quantity
            // updates only reach this view while it is in the foreground.
            ViewModel.OnQuantityPropertyChanged += QuantityPropertyChanged;

            try
            {

                base.OnResume();

                RefreshUI();

            }
            catch (Exception ex)
            {
                // Any failure while resuming or refreshing is sent to analytics as an error and
                // the page is closed instead of staying half-filled.
                EldaTia.App.Core.Utilities.Analytics.Track(ex.Message, ex.Source, ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                ViewModel.CloseViewModel();
            }
        }

        private void RefreshUI()
        {
            if (ViewModel.Parameters != null && ViewModel.Parameters.SpecialSaleItem != null)
            {
                var ss = ViewModel.Parameters.SpecialSaleItem;

                // The week text comes from the view model's current selection, so a week picked
                // earlier survives pause and resume.
                selectCalendar.Text = ViewModel.currentWeekSelect;
                codiceArticolo.Text = ss.COD_ART;
                descProdotto.Text = ss.DES_ART;
                // The image is fetched on a worker thread; the continuation hops back with
                // RunOnUiThread because the ImageView may only be touched on the UI thread.
                System.Threading.Tasks.Task.Run(async () =>
                {
                    await ViewModel.GetImageProduct(false).ContinueWith(t =>
                    {
                        RunOnUiThread(() =>
                        {
                            SetImageProduct(t.Result);
                        });
                    });
                });

                subTitleVenditaTx.Text = ss.DESCR_VSP;

                if (!string.IsNullOrEmpty(ss.LISTA_SETTIMANE) && ss.GetArrayListaSettimane().Length > 1)
                {
                    selectCalendar.Focusable = true;
                }
                else
                {
                    selectCalendar.Focusable = false;
                }
            }
            else
                ViewModel.CloseViewModel();
        }

        /// <summary>
        /// Decodes the image bytes into a bitmap. When the view model returns null, the bundled
        /// loginlogo drawable is shown instead.
        /// </summary>
        private void SetImageProduct(byte[] imageProduct)
        {
            Android.Graphics.Bitmap bitmap = null;
            if (imageProduct == null)
            {
                bitmap = Android.Graphics.BitmapFactory.DecodeResource(Resources, Resource.Drawable.loginlogo);
            }
            else
            {
                bitmap = Android.Graphics.BitmapFactory.DecodeByteArray(imageProduct, 0, imageProduct.Length);
            }
            this.imageProduct.SetImageBitmap(bitmap);
        }

        /// <summary>
        /// Builds the picker from GetArrayListaSettimane, started at position 1, and hands the
        /// chosen position to setDateSpecialSale.
        /// </summary>
        private void openSelectWeek()
        {
            if (!string.IsNullOrEmpty(ViewModel.Parameters.SpecialSaleItem.LISTA_SETTIMANE) && ViewModel.Parameters.SpecialSaleItem.GetArrayListaSettimane().Length > 1)
            {
                var dialog = new TextPickerDialogFragment(this, GetString(Resource.String.specialSale_select_date), GetString(Resource.String.specialSale_label_choose_week), ViewModel.Parameters.SpecialSaleItem.GetArrayListaSettimane(), 1, setDateSpecialSale);
                dialog.Show(SupportFragmentManager, "text_calendar");
            }
        }

        private void setDateSpecialSale(int positionCalendar)
        {
            // The position is read as 1-based: a returned 1 selects element [0], a returned 3
            // selects element [2].
            string itemSelect = ViewModel.Parameters.SpecialSaleItem.GetArrayListaSettimane()[positionCalendar - 1];
            selectCalendar.Text = itemSelect;
            // Stores the week in the view model and then asks for the count again, so the quantity
            // shown matches the newly selected week.
            ViewModel.SetSelectSettimana(itemSelect);
            ViewModel.GetItemCount();
        }

        /// <summary>
        /// Receives the quantity from the view model and shows it as plain digits, replacing the
        /// placeholder label.
        /// </summary>
        private void QuantityPropertyChanged(int value)
        {
            numeroQuantitaTx.Text = value.ToString();
        }

        private void setNumberPiuEvent(int number)
        {
            ViewModel.OnAddButtonPressed(number);
        }

        private void setNumberMenoEvent(int number)
        {
            ViewModel.OnReduceButtonPressed(number);
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Pairs with the subscription in OnResume so the paused activity stops receiving
            // quantity updates.
            ViewModel.OnQuantityPropertyChanged -= QuantityPropertyChanged;
        }
    }
}
