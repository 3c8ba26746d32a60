/*
 * Shows one party's details (date, time, place, notes, participant and appointment counts, order
 * total) above a swipeable list of its participants, and builds a speed-dial floating action
 * button whose actions depend on whether a participant overlay is open. The view model supplies
 * PartyItem and PartecipantiList, and UIUpdate copies them into the views and the list adapter on
 * the UI thread. Row taps, swipe-menu items and toolbar items each forward to a view model
 * navigation or action call. The fields partecipantContainerPosition and
 * partecipantContainerVisible are shared by drawFabButton and SelectActionButton. The order in
 * which drawFabButton adds buttons decides which action each position in SelectActionButton runs.
 */
using Android.App;
using System;
using Android.OS;
using System.Timers;
using Android.Views;
using AndroidX.Core.View;
using Android.Graphics;
using Android.Widget;
using System.Threading.Tasks;
using EldaTia.App.Core.DataModels;
using MvvmCross;
using Android.Views.Animations;
using EldaTia.App.Droid.Views.SwipeMenuListview;
using EldaTia.App.Droid.Src.Utilities;
using EldaTia.App.Core;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Core.Helpers;
using System.Linq;
using System.Diagnostics;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using EldaTia.App.Core.Config;

namespace EldaTia.App.Droid.Activities
{
	[Activity(Label = "Party", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
	public class PartyDetailActivity : BasePageActivity<PartyDetailViewModel>
	{
        JustScreen screen;
		EditText datePartyEditText;
        EditText hourPartyEditText;
		EditText placeEditText;
		EditText notesEditText;
		/// <summary>
		/// Index of the selected participant in the list, or -1 when none is selected; the
		/// client-detail button does nothing while it is -1.
		/// </summary>
		int partecipantContainerPosition = -1;
		/// <summary>
		/// "rgb(r, g, b)" string computed when the overlay is filled; the floating button's order
		/// actions pass it on to the new-order page.
		/// </summary>
		string partecipantColor = "";
		EditText presenzeEditText;
        EditText appuntamentiEditText;
        TextView totalOrderTextView;
        RelativeLayout totalContainer;
		SwipeMenuListView partecipantsList;
		PartyPartecipantsAdapter adapterPartecipantsList;
        View partecipantDetailContainer;
        View btnClienteDetail;
		/// <summary>
		/// Kept so drawFabButton can pass the creation bundle to initFab each time the floating
		/// button is rebuilt, not only during OnCreate.
		/// </summary>
		Bundle _savedInstanceState;
		/// <summary>
		/// True while the participant overlay is shown; it selects the floating button layout and
		/// makes UIUpdate hide the overlay again.
		/// </summary>
		bool partecipantContainerVisible;
		/// <summary>
		/// Starts true because the total bar is on screen after layout; the scroll handler flips it
		/// through showTotalContainer.
		/// </summary>
		bool totalContainerShowed = true;
		/// <summary>
		/// Filled only after layout by the Post callback, so a slide before that moves the bar by
		/// 0.
		/// </summary>
		int totalContainerHeight;
        protected override void OnCreate(Bundle savedInstanceState)
		{
			// The theme must be set before base.OnCreate so the views created by the base page use
			// it.
			SetTheme(Resource.Style.JustTheme);
			base.OnCreate(savedInstanceState);
			_savedInstanceState = savedInstanceState;

			titleToolbar.Text = GetString(Resource.String.jt_party_detail_title);
			// The detail layout goes into the base page's frameLayout, and it must be inflated
			// before the FindViewById calls below can find its views.
			LayoutInflater.Inflate(Resource.Layout.PartyDetailLayout, frameLayout);

            screen = new JustScreen(this);
            datePartyEditText = FindViewById<EditText>(Resource.Id.datePartyEditText);
            hourPartyEditText = FindViewById<EditText>(Resource.Id.hourPartyEditText);
			placeEditText = FindViewById<EditText>(Resource.Id.placeEditText);
			notesEditText = FindViewById<EditText>(Resource.Id.notesEditText);
            presenzeEditText = FindViewById<EditText>(Resource.Id.presenzeEditText);
            appuntamentiEditText = FindViewById<EditText>(Resource.Id.appuntamentiEditText);
            totalOrderTextView = FindViewById<TextView>(Resource.Id.totalOrderTextView);
            partecipantsList = FindViewById<SwipeMenuListView>(Resource.Id.partecipantsList);
			partecipantDetailContainer = FindViewById(Resource.Id.partecipantDetailContainer);
			btnClienteDetail = FindViewById(Resource.Id.btnClienteDetail);

			// A scroller, a three-line limit and a scrolling movement method together let long
			// notes scroll inside the field instead of making it taller.
			notesEditText.SetScroller(new Scroller(this));
			notesEditText.SetMaxLines(3);
			notesEditText.VerticalScrollBarEnabled = true;
			notesEditText.MovementMethod = new global::Android.Text.Method.ScrollingMovementMethod();

            drawFabButton();
			// Sets the overlay's TranslationY to 1.5 times its measured height without animation,
			// so it starts pushed below its laid-out position; this call also rebuilds the
			// floating button.
			showPartecipantOverlay(false, null, false); // hide by default


			btnClienteDetail.Click += delegate {
                if (partecipantContainerPosition != -1)
                {
                    ViewModel.GoToPartecipantDetailPage(ViewModel.PartecipantiList[partecipantContainerPosition]); }
			};

			partecipantsList.ItemClick += (sender, e) => {

				// Remembers the tapped row, then colours the order page with the participant's
				// initials colour, e.g. R=200, G=30, B=60 gives "rgb(200, 30, 60)".
				partecipantContainerPosition = e.Position;
				var partecipante = adapterPartecipantsList[e.Position];
                var partecipanteColor = ColorHelper.GetColorForText(partecipante.ClienteInitials);
                var partecipantRgb = "rgb(" + partecipanteColor.R.ToString() + ", " + partecipanteColor.G.ToString() + ", " + partecipanteColor.B.ToString() + ")";

                ViewModel.GoToNewPropostaOrdinePage(partecipante, partecipantRgb);
            };

			// PartyItem.ClienteId is nullable; the adapter receives Guid.Empty when the party has
			// no client id.
			Guid clienteId = Guid.Empty;
			if (this.ViewModel.PartyItem.ClienteId != null)
				clienteId = (Guid)this.ViewModel.PartyItem.ClienteId;
            adapterPartecipantsList = new PartyPartecipantsAdapter(this, clienteId, ViewModel.PartecipantiList, ViewModel.ModelsUtilities);
            partecipantsList.Adapter = adapterPartecipantsList;
			// The swipe list needs a menu creator for the per-row buttons, a click listener that
			// maps button indexes to actions, and a swipe listener that marks the adapter.
			partecipantsList.MenuCreator = new ListMenuCreator(this);
			partecipantsList.MenuItemClickListener = new ListMenuItemClick(this, adapterPartecipantsList, ViewModel);
			partecipantsList.SwipeListener = new ListMenuSwipe(this, adapterPartecipantsList);

			toolbar.InflateMenu(Resource.Menu.party_details_actions);
			toolbar.MenuItemClick += (sender, e) =>
			{
				var id = e.Item.ItemId;

				if (id == Resource.Id.editPartyBtn)
					ViewModel.GoToPartyEditPage();
			};

			totalContainer = FindViewById<RelativeLayout>(Resource.Id.totalContainer);
			// Captured by the lambda below, so it keeps the previous first visible index between
			// scroll events.
			int LastFirstVisibleItem = 0;
			partecipantsList.Scroll += (object sender, AbsListView.ScrollEventArgs e) =>
			{
				// When the first visible row index grows (scrolling down, e.g. 3 to 4) the bar
				// hides; when it shrinks it shows again. The flag checks stop a second slide in
				// the same direction.
				if (LastFirstVisibleItem < e.FirstVisibleItem && totalContainerShowed)
					showTotalContainer(false, true);
                if (LastFirstVisibleItem > e.FirstVisibleItem && !totalContainerShowed)
                    showTotalContainer(true, true);
				LastFirstVisibleItem = e.FirstVisibleItem;
			};

            // Post runs after layout, when Height holds the measured value; reading it directly in
            // OnCreate would give 0.
            totalContainer.Post(() => {
                totalContainerHeight = totalContainer.Height;
            });

            // Removing the handler before adding it keeps a single subscription even if this code
            // runs again.
            adapterPartecipantsList.OnShowSwipeHint -= AdapterPartecipantsList_OnShowSwipeHint;
            adapterPartecipantsList.OnShowSwipeHint += AdapterPartecipantsList_OnShowSwipeHint;
        }

        private void AdapterPartecipantsList_OnShowSwipeHint(ImageView obj)
        {
            // Waits five seconds off the UI thread, then runs the hint animation through
            // RunOnUiThread, because views may only be changed on the UI thread.
            _ = Task.Run(async () =>
            {
                await Task.Delay(5000);
                RunOnUiThread(() => adapterPartecipantsList.DoSwipeImg(obj));
            });
        }

        protected override void OnResume()
        {
            // Alerts are subscribed in OnResume and removed in OnPause, so only a foreground
            // activity gets them; the removal first prevents a duplicate handler.
            ViewModel.OnAlertMessage -= ShowAlertMessageNotification;
            ViewModel.OnAlertMessage += ShowAlertMessageNotification;

            base.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
            ViewModel.OnAlertMessage -= ShowAlertMessageNotification;
        }


        public override void UIUpdate()
        {
            // May be called from any thread, so all view work is sent to the UI thread.
            RunOnUiThread(() =>
            {
                base.UIUpdate();
                // An open overlay is closed without animation before the adapter gets the fresh
                // list, so it does not show data from the old list.
                if (partecipantContainerVisible)
                    showPartecipantOverlay(false, adapterPartecipantsList[partecipantContainerPosition], false);
                // The adapter takes the view model's current list reference and redraws; the
                // presence count below comes from the same list.
                adapterPartecipantsList.items = ViewModel.PartecipantiList;
                adapterPartecipantsList.NotifyDataSetChanged();

                presenzeEditText.Text = ViewModel.PartecipantiList.Count().ToString();

                appuntamentiEditText.Text = ViewModel.AppuntamentiCount.ToString() ?? "";
                // A null start time leaves both fields without text; the date uses a day without
                // leading zero, a two-digit month and a four-digit year, and the time uses a
                // 24-hour clock.
                datePartyEditText.Text = ViewModel.PartyItem.DataOraInizio?.ToString("d/MM/yyyy");
                hourPartyEditText.Text = ViewModel.PartyItem.DataOraInizio?.ToString("HH:mm");
                placeEditText.Text = ViewModel.PartyItem.Luogo;
                notesEditText.Text = ViewModel.PartyItem.Note;

                totalOrderTextView.Text = $"{GetString(Resource.String.totale)} {ViewModel.totalOrder}";
            });
        }

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
		private void showTotalContainer(bool show, bool animate = true)
        {
			// Calls made while a slide is still running are dropped. The slide is relative
			// (TranslationYBy), so hide and show must alternate: with a height of 120, hiding
			// moves +120 and showing moves -120.
			if (!totalContainerAnimationEnded) return;
            totalContainerShowed = show;
            totalContainerAnimationEnded = false;
            var animation = totalContainer.Animate()
                         .TranslationYBy(show ? -totalContainerHeight: totalContainerHeight)
						 .WithEndAction(totalContainerAnimationEndAction);
            // When animate is false the animator keeps its default duration rather than 300 ms.
            if (animate)
                animation.SetDuration(300);
            animation.Start();
        }

		/// <summary>
		/// Static, so one flag is shared by every instance of this activity; only the end action
		/// below sets it back to true.
		/// </summary>
		static bool totalContainerAnimationEnded = true;
		Java.Lang.Runnable totalContainerAnimationEndAction = new Java.Lang.Runnable(() => {
            totalContainerAnimationEnded = true;
        });

		private void showPartecipantOverlay(bool show, PartyPartecipanteItem partecipante, bool animate = true)
		{
			// Alpha is always 1, so the overlay slides without fading.
			var alpha = 1.0f;
			View partecipantDetailContainer = FindViewById(Resource.Id.partecipantDetailContainer);

            // Measure(0, 0) passes UNSPECIFIED specs, so the container reports its natural height
            // even while it is off screen.
            partecipantDetailContainer.Measure(0, 0);
			float partecipantDetailContainerHeight = partecipantDetailContainer.MeasuredHeight;

			// Must be set before drawFabButton at the end of this block, since drawFabButton reads
			// it to choose the button set.
			partecipantContainerVisible = show;
			// The offset is 1.5 times the height, e.g. a 400 px overlay gives +600 to hide or -600
			// to show. The animated path adds this to the current TranslationY, while the
			// non-animated path sets it as an absolute value.
			var translation = show ? -partecipantDetailContainerHeight : partecipantDetailContainerHeight;
			translation *= 1.5f;

            // The list is re-enabled and the speed dial is closed and rebuilt on every call; when
            // showing, the list is disabled again just below.
            partecipantsList.Enabled = true;
			fab.closeSpeedDialMenu();
			RemoveFabButton();
			drawFabButton();

            if (show)
			{
				partecipantsList.Enabled = false;
                var partecipantName = partecipantDetailContainer.FindViewById<TextView>(Resource.Id.partecipantContainerName);
                var partecipantCognome = partecipantDetailContainer.FindViewById<TextView>(Resource.Id.partecipantContainerCognome);
                var partecipanteDetail = partecipantDetailContainer.FindViewById<TextView>(Resource.Id.partecipantContainerDetail);
                var partecipantMail = partecipantDetailContainer.FindViewById<TextView>(Resource.Id.partecipantContainerMail);


                var closeOptionsButton = partecipantDetailContainer.FindViewById<ImageView>(Resource.Id.closeOptionBtn);

				var emailImg = partecipantDetailContainer.FindViewById<ImageView>(Resource.Id.emailImg);
                screen.SetIconColor(emailImg, Resource.Color.cardGrey);

				var phoneImg = partecipantDetailContainer.FindViewById<ImageView>(Resource.Id.phoneImg);
				screen.SetIconColor(phoneImg, Resource.Color.cardGrey);

				var totalOrderTextView = partecipantDetailContainer.FindViewById<TextView>(Resource.Id.totalOrderTextView);
				var emptyOrdersTextView = partecipantDetailContainer.FindViewById<TextView>(Resource.Id.emptyOrdersTextView);
                var appuntamentiDateTextView = partecipantDetailContainer.FindViewById<TextView>(Resource.Id.appuntamentiDateTextView);
                var appuntamentiTitleTextView = partecipantDetailContainer.FindViewById<TextView>(Resource.Id.appuntamentiTitleTextView);
                // Cleared first because each appointment is appended below as one line of date and
                // one line of title.
                appuntamentiDateTextView.Text = "";
                appuntamentiTitleTextView.Text = "";

                var partecipantiAppuntamenti = this.ViewModel.GetPartyAppuntamentiListFromCliente(partecipante.ClienteId);
                if (partecipantiAppuntamenti.Count > 0)
                {
                    emptyOrdersTextView.Visibility = ViewStates.Gone;

                    partecipantiAppuntamenti.ForEach(app =>
                    {
                        // Dates use "dd.MM.yyyy HH:mm"; an appointment with no start still adds a
                        // line, so the two text views stay aligned row by row.
                        appuntamentiDateTextView.Text += app.DataOraInizio?.ToString("dd.MM.yyyy HH:mm") + "\n";
                        appuntamentiTitleTextView.Text += app.Titolo + "\n";
                    });
                }
                else
                {
                    emptyOrdersTextView.Visibility = ViewStates.Visible;
                }

                // Read from the adapter at the stored position, so that position must be valid for
                // the adapter's current items.
                var partecipantOrder = adapterPartecipantsList[partecipantContainerPosition];

                // The currency is looked up by the company code; the dictionary indexer throws
                // KeyNotFoundException if the code has no entry.
                totalOrderTextView.Text = $"{partecipantOrder.TotalOrder.ToString() ?? "0"} {StaticConf.CompanyCurrencyDictionary[EldaTia.App.Core.AppManager.Instance.SyncPropertiesJust.CodAzienda]}";
                    
				partecipantName.Text = StringHelper.GetClienteInitials(partecipante.NomePartecipante, partecipante.CognomePartecipante);
				// The colour is derived from the initials text shown in the badge, and the same
				// colour becomes the rgb string used by the order actions.
				var partecipanteColor = ColorHelper.GetColorForText(partecipantName.Text);
                partecipantColor = "rgb(" + partecipanteColor.R.ToString() + ", " + partecipanteColor.G.ToString() + ", " + partecipanteColor.B.ToString() + ")";
                // The badge tint is only applied on Lollipop and later.
                if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
					ViewCompat.SetBackgroundTintList(partecipantName, ColorStateList.ValueOf(partecipanteColor));
                }
               
                partecipantCognome.Text = partecipante.NomePartecipante + " " + partecipante.CognomePartecipante;
				partecipanteDetail.Text = partecipante.Telefono;
				partecipantMail.Text = partecipante.Email;
				btnClienteDetail.Tag = partecipante.NomePartecipante;

				// The close button hides the overlay with animation, which also rebuilds the
				// floating button for the no-overlay state.
				closeOptionsButton.Click += delegate {
					showPartecipantOverlay(false, null);
				};
			}

			if (animate)
			{
				// The duration comes from the fab_duration resource, so the overlay and the speed
				// dial move at the same speed.
				partecipantDetailContainer.Animate()
				                          .TranslationYBy(translation)
				                          .Alpha(alpha)
				                          .SetDuration(Resources.GetInteger(Resource.Integer.fab_duration))
				                          .SetListener(new MenuOverlayAnim(show));
			}
			else
			{
				partecipantDetailContainer.TranslationY = translation;
				partecipantDetailContainer.Alpha = alpha;
			}
		}

		/// <summary>
		/// Animation listener attached to the overlay slide; its end callback only calls the base
		/// adapter.
		/// </summary>
		class MenuOverlayAnim : AnimatorListenerAdapter
		{
			bool show = true;

			public MenuOverlayAnim(bool show)
			{
				this.show = show;
			}

			public override void OnAnimationEnd(global::Android.Animation.Animator animation)
			{
				base.OnAnimationEnd(animation);
			}
		}

		/// <summary>
		/// Builds the swipe buttons for each row. The order of AddMenuItem calls sets the index
		/// passed to the click listener: 0 new appointment, 1 view participant, 2 delete.
		/// </summary>
		public class ListMenuCreator : ISwipeMenuCreator
		{
			/// <summary>
			/// Compared with menu.GetViewType(); only MENU_TYPE_ALLOWDEL rows get the third
			/// (delete) button.
			/// </summary>
			public const int MENU_TYPE_DEFAULT = 0, MENU_TYPE_ALLOWDEL = 1;
            public const int MENU_APPOINTMENT = 0, MENU_CLIENT = 1, MENU_DELETE = 2;
            Context context;

			public ListMenuCreator(Context context)
			{
				this.context = context;
			}
			public void Create(SwipeMenu menu)
			{
				createMenu(menu, menu.GetViewType());
            }

			void createMenu(SwipeMenu menu, int menuType)
			{
                // create "open" item
                var appointmentItemColor = ContextCompat.GetColor(context, Resource.Color.main_color_red);
                var appointmentItemText = context.GetString(Resource.String.action_new_appointment);
                SwipeMenuItem appointmentItem = new SwipeMenuItem(context) {
                    Width = 250,
                    Background = new ColorDrawable(new Android.Graphics.Color(appointmentItemColor)),
                    IconRes = Resource.Drawable.ic_menu_add,
                    Title = appointmentItemText,
                    TitleColor = Resource.Color.white,
                    TitleSize = 10
                };

                // SrcIn keeps the icon's shape but replaces its colours with white.
                appointmentItem.Icon.SetColorFilter(BlendModeColorFilterCompat.CreateBlendModeColorFilterCompat(Android.Graphics.Color.White, BlendModeCompat.SrcIn));

                menu.AddMenuItem(appointmentItem);

                var partecipantItemColor = ContextCompat.GetColor(context, Resource.Color.cardGrey);
                var partecipantItemText = context.GetString(Resource.String.party_detail_see_partecipant_action);
                SwipeMenuItem partecipantItem = new SwipeMenuItem(context) {
                    Width = 250,
                    Background = new ColorDrawable(new Android.Graphics.Color(partecipantItemColor)),
                    IconRes = Resource.Drawable.baseline_account_circle_24,
                    Title = partecipantItemText,
                    TitleColor = Resource.Color.white,
                    TitleSize = 10
                };

                menu.AddMenuItem(partecipantItem);
                // create "delete" item

				if(menuType == MENU_TYPE_ALLOWDEL){
                    var deleteItemText = context.GetString(Resource.String.delete_order);
                    SwipeMenuItem deleteItem = new SwipeMenuItem(context) {
                        Background = new ColorDrawable(Color.OrangeRed),
                        Width = 250,
                        IconRes = Resource.Drawable.ic_bin,
                        Title = deleteItemText,
                        TitleColor = Resource.Color.white,
                        TitleSize = 10
                    };

                    menu.AddMenuItem(deleteItem);
				}
			}
		}

		/// <summary>
		/// Sets the adapter's isSwipeShown flag when any row starts to swipe; the end of a swipe
		/// does nothing.
		/// </summary>
		public class ListMenuSwipe : IOnSwipeListener
		{
			Context context;
			PartyPartecipantsAdapter adapter;

			public ListMenuSwipe(Context context, PartyPartecipantsAdapter adapter)
			{
				
				this.context = context;
				this.adapter = adapter;
			}

			public void OnSwipeEnd(int position)
			{
			}

			public void OnSwipeStart(int position)
			{
				// swipe start
				adapter.isSwipeShown = true;
			}
		}


		/// <summary>
		/// Turns a swipe-button index into a view model call for the participant at the given row
		/// of the adapter's items.
		/// </summary>
		public class ListMenuItemClick : IOnMenuItemClickListener
		{
			Context context;
			PartyPartecipantsAdapter adapter;
			PartyDetailViewModel viewModel;

			public ListMenuItemClick(Context context, PartyPartecipantsAdapter adapter, PartyDetailViewModel viewModel)
			{
				this.context = context;
				this.adapter = adapter;
				this.viewModel = viewModel;
			}

			public bool OnMenuItemClick(int position, SwipeMenu menu, int index)
			{

				// The indexes match the order in which ListMenuCreator adds buttons; any other
				// index does nothing.
				switch (index)
				{
					case ListMenuCreator.MENU_APPOINTMENT:
						var item = adapter.items[position];
						viewModel.HandleAddAppuntamento(item.ClienteId, viewModel.PartyItem);
						break;
					case ListMenuCreator.MENU_CLIENT:
						var item1 = adapter.items[position];
						viewModel.GoToPartecipantDetailPage(item1);
						break;
                    case ListMenuCreator.MENU_DELETE:
                        var item2 = adapter.items[position];
                        viewModel.ConfirmRemovePartecipante(item2.Id);
                        break;
                    default:
					    break;
				}

				return false;
			}
		}



        // Fab implementation

        private void drawFabButton()
        {
            // Rebuilds the speed dial. Positions in SelectActionButton follow the order of the
            // addActionButton calls. With the overlay open for a non-host participant they are 0
            // delete, 1 appointment, 2 relation, 3 edit or new order, 4 delete order. For the host
            // participant the delete entry is missing, so every later action moves up one
            // position. Order actions depend on TotalOrder and on the "CURRENT" week. With no
            // overlay, 0 adds a participant and 1 deletes the party, and the button is hidden
            // outside the current week.
            if (partecipantContainerVisible)
            {
                ShowFab();
                var partecipant = ViewModel.PartecipantiList[partecipantContainerPosition];
                if (!partecipant.ClienteId.Equals(ViewModel.PartyItem.ClienteId))
                    addActionButton(Resource.Drawable.ic_bin, GetString(Resource.String.delete_order));
                addActionButton(Resource.Drawable.ic_calendar, GetString(Resource.String.action_new_appointment));
                addActionButton(Resource.Drawable.ic_people, GetString(Resource.String.party_detail_add_relation_action));
                if (ViewModel.PartecipantiList[partecipantContainerPosition].TotalOrder > 0)
                {
                    addActionButton(Resource.Drawable.ic_cart, GetText(Resource.String.party_detail_edit_order_action));
                    if (ViewModel.PartyItem.Settimana == "CURRENT")
                        addActionButton(Resource.Drawable.ic_bin, GetString(Resource.String.party_detail_delete_order_action));
                }
                else if (ViewModel.PartyItem.Settimana == "CURRENT")
                {
                    addActionButton(Resource.Drawable.ic_cart, GetString(Resource.String.party_detail_new_order_action));
                }
            }
            else
            {
                addActionButton(Resource.Drawable.ic_person_add, GetString(Resource.String.party_detail_add_partecipant_action));
                if (ViewModel.PartyItem.Settimana == "CURRENT")
                    addActionButton(Resource.Drawable.ic_bin, GetString(Resource.String.party_detail_delete_action));
                if (ViewModel.PartyItem.Settimana != "CURRENT")
                    HideFab();
            }

            // Setting visibility to Gone and then Visible after initFab, invalidation and
            // BringToFront makes the rebuilt button redraw on top.
            RunOnUiThread(() =>
            {
                initFab(_savedInstanceState);
                fab.Invalidate();
                fab.RequestLayout();
                fab.BringToFront();
                fab.Visibility = ViewStates.Gone;
                fab.Visibility = ViewStates.Visible;
            });
        }

        /// <summary>
        /// Position is the index of the tapped speed-dial action, read with the same layout
        /// drawFabButton used. For example, position 1 creates an appointment for a non-host
        /// participant, but adds a relation for the host.
        /// </summary>
        protected override void SelectActionButton(int position)
        {
            if (partecipantContainerVisible)
            {
                var partecipant = adapterPartecipantsList.items[partecipantContainerPosition];
                // Per il partecipante che ha settato la festa
                if (partecipant.ClienteId.Equals(this.ViewModel.PartyItem.ClienteId))
                {
                    switch (position)
                    {
                        case 0:
                            this.ViewModel.HandleAddAppuntamento(partecipant.ClienteId, ViewModel.PartyItem);
                            break;
                        case 1:
                            this.ViewModel.HandleAddRelation(partecipant);
                            break;
                        case 2:
                            this.ViewModel.GoToNewPropostaOrdinePage(partecipant, partecipantColor);
                            break;
                        case 3:
                            this.ViewModel.EliminaPropostaOrdine(partecipant);
                            break;
                        default:
                            break;
                    }
                }
                // Per gli altri partecipanti
                else
                {
                    switch (position)
                    {
                        case 0:
                            this.ViewModel.ConfirmRemovePartecipante(partecipant.Id);
                            break;
                        case 1:
                            this.ViewModel.HandleAddAppuntamento(partecipant.ClienteId, ViewModel.PartyItem);
                            break;
                        case 2:    
                            this.ViewModel.HandleAddRelation(partecipant);
                            break;
                        case 3:
                            this.ViewModel.GoToNewPropostaOrdinePage(partecipant, partecipantColor);
                            break;
                        case 4:
                            this.ViewModel.EliminaPropostaOrdine(partecipant);
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                // With no overlay, 0 opens participant selection and 1 asks for confirmation;
                // HandleRemoveParty runs only from the dialog's confirm callback.
                switch(position)
                {
                    case 0:
                        this.ViewModel.GoToChoosePartecipantPage(false);  
                        break;
                    case 1:
                        this.ViewModel.OnDefaultMessage.Invoke(GetString(Resource.String.party_detail_delete_title), GetString(Resource.String.party_detail_delete_message), GetString(Resource.String.Cancel), GetText(Resource.String.delete), () => this.ViewModel.HandleRemoveParty(), null);
                        break;
                    default: 
                        break;
                }
            }
        }
    }
}
