/*
 * Builds the Android screen where the user sets advanced search filters and keeps its controls in
 * step with the filter configuration held by the view model. OnCreate subscribes to two view model
 * events, inflates the layout into the base frame, wires each control to a view model call, and
 * then fills the controls from the configuration. When the view model raises OnProdottiRetrieved,
 * populateSpinners builds the product and family selection dialogs. Tags are shown as checkable
 * chips in rows; the view model decides how tags split into rows from a screen width and an
 * average tag width measured here. OnDestroy removes the two event subscriptions made in OnCreate.
 */
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Images;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Google.Android.Material.Chip;
using Google.Android.Material.Tabs;
using Microsoft.Maui.Devices.Sensors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Color = Android.Graphics.Color;

namespace EldaTia.App.Droid.Activities
{
	[Activity(ScreenOrientation = ScreenOrientation.Portrait)]
	public class AdvancedSearchActivity : BasePageActivity<AdvancedSearchViewModel>
	{
		private SeekBar contactMonthsSeekBar;
		private SeekBar distanceSeekBar;
		private TextView contactSeekValueTextView;
		private TextView ultimoContattoTextView;
		private TextView distanceSeekValueTextView;
		private TextView tagLabel;
		private Button resultCountButton;
		private Button resetFiltersButton;
		private LinearLayout tagContainer;
		private TextView noTagLabel;
		private TabLayout limitResultTabLayout;
		private ProgressBar loadingResultsProgressBar;
		private TextView famiglieTextView;
		private TextView prodottiTextView;
		private RadioGroup orderRadioGroup;
		private AlertDialog prodottiDialog;
		private AlertDialog famigliaDialog;
		/// <summary>
		/// Starting guess for a tag's width; InitializeNumeberOfTagsForRow replaces it with a
		/// measured value before the view model uses it.
		/// </summary>
		private int tag_avg_width = 90;
		/// <summary>
		/// Used as each chip's right margin and also passed to the view model as the spacing
		/// between tags when it sizes rows.
		/// </summary>
		private const int TAG_SPACING = 10;
		/// <summary>
		/// Used as each chip's top margin, which separates one row of chips from the next.
		/// </summary>
		private const int TAG_ROW_HEIGHT = 10;

		/// <summary>
		/// Measured once to get a per-character text width for estimating the average tag width.
		/// </summary>
		private const string SINGLE_CHARACTER = "a";

		/// <summary>
		/// Removing the handlers stops the view model from calling back into this activity once it
		/// is destroyed.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			ViewModel.OnProdottiRetrieved -= populateSpinners;
			ViewModel.OnGpsServiceDisabled -= this.DoGpsServiceDisabled;
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			ViewModel.OnProdottiRetrieved += populateSpinners;
			ViewModel.OnGpsServiceDisabled += this.DoGpsServiceDisabled;

			// The GPS check is posted back to the UI thread, so it can show UI (for example
			// through OnGpsServiceDisabled) while OnCreate carries on without waiting for it.
			Task.Run(() =>
			{
				RunOnUiThread(async () => await ViewModel.GetCurrentLocationWithCheckGpsAsync());
			});

			titleToolbar.Text = GetString(Resource.String.advanced_search);
			// The screen layout goes into the base class's frame, so every FindViewById below
			// depends on this running first.
			LayoutInflater.Inflate(Resource.Layout.activity_advanced_search, frameLayout);

			contactMonthsSeekBar = FindViewById<SeekBar>(Resource.Id.contactMonthsSeekBar);
			distanceSeekBar = FindViewById<SeekBar>(Resource.Id.distanceSeekBar);
			contactSeekValueTextView = FindViewById<TextView>(Resource.Id.contactMonthsSeekValueTextView);
			distanceSeekValueTextView = FindViewById<TextView>(Resource.Id.distanceSeekValueTextView);
			resultCountButton = FindViewById<Button>(Resource.Id.resultCountButton);
			resetFiltersButton = FindViewById<Button>(Resource.Id.resetFiltersButton);
			tagContainer = FindViewById<LinearLayout>(Resource.Id.tagContainer);
			tagLabel = FindViewById<TextView>(Resource.Id.tagLabel);
			tagLabel.Text = "Seleziona i tag";
			noTagLabel = FindViewById<TextView>(Resource.Id.noTagLabel);
			limitResultTabLayout = FindViewById<TabLayout>(Resource.Id.limitResultTabLayout);
			loadingResultsProgressBar = FindViewById<ProgressBar>(Resource.Id.loadingResultsProgressBar);
			prodottiTextView = FindViewById<TextView>(Resource.Id.prodottiTextView);
			famiglieTextView = FindViewById<TextView>(Resource.Id.famiglieTextView);
			orderRadioGroup = FindViewById<RadioGroup>(Resource.Id.orderRadioGroup);
			ultimoContattoTextView = FindViewById<TextView>(Resource.Id.ultimoContattoTextView);
			// Seek bar progress is an index into ContactMonthsValues; the filter is applied only
			// when the user releases the thumb, while ProgressChanged keeps the labels current
			// during the drag.
			contactMonthsSeekBar.StopTrackingTouch += (sender, e) =>
			{
				var progress = ViewModel.ContactMonthsValues[e.SeekBar.Progress];
				ViewModel.ApplyRecentFilter(progress);
			};

			contactMonthsSeekBar.ProgressChanged += (sender, e) =>
			{
				var progress = ViewModel.ContactMonthsValues[e.SeekBar.Progress];
				contactSeekValueTextView.Text = progress == -1 ? GetString(Resource.String.ultimo_contatto_allino) : progress.ToString();
				// A value of -1 means no limit; otherwise the unit is singular for 1 ("... 1
				// mese") and plural above 1 ("... 3 mesi").
				ultimoContattoTextView.Text = progress != -1 ? GetString(Resource.String.ultimo_contatto_tra) + " " + progress.ToString() + " " + (progress > 1 ? GetString(Resource.String.mesi) : GetString(Resource.String.mese).ToLower()) : GetString(Resource.String.ultimo_contatto_allino);
			};

			resultCountButton.Click += (sender, e) =>
			{
				ViewModel.StartAdvancedSearch();
			};

			// Same pattern as the contact seek bar: the index maps into DistanceValues and -1
			// there means no distance limit.
			distanceSeekBar.StopTrackingTouch += (sender, e) =>
			{
				var progress = ViewModel.DistanceValues[e.SeekBar.Progress];
				ViewModel.ApplyDistanceFilter(progress);
			};

			distanceSeekBar.ProgressChanged += (sender, e) =>
			{
				var progress = ViewModel.DistanceValues[e.SeekBar.Progress];
				distanceSeekValueTextView.Text = progress != -1 ? progress.ToString() + GetString(Resource.String.lbl_km) : GetString(Resource.String.allino);
			};

			// The tab position indexes LimitResultsValues, so the tabs must be in the same order
			// as that array.
			limitResultTabLayout.TabSelected += (sender, e) =>
			{
				ViewModel.LimitResults(ViewModel.LimitResultsValues[e.Tab.Position]);
			};

			// After the reset, populateInitialsValues re-reads the configuration so every control
			// shows the reset values.
			resetFiltersButton.Click += (sender, e) =>
			{
				ViewModel.ResetAllFilters();
				populateInitialsValues();

			};

			// Both dialogs stay null until populateSpinners has run, so taps before the product
			// list arrives do nothing.
			prodottiTextView.Click += (sender, e) =>
			{
				if (prodottiDialog != null)
					prodottiDialog.Show();
			};

			famiglieTextView.Click += (sender, e) =>
			{
				if (famigliaDialog != null)
				{
					famigliaDialog.Show();
					// The dialog buttons can be recoloured only after Show, because AlertDialog
					// creates them when it is shown.
					famigliaDialog.GetButton((int)DialogButtonType.Neutral).SetTextColor(Android.Content.Res.ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.orange))));
					famigliaDialog.GetButton((int)DialogButtonType.Positive).SetTextColor(Android.Content.Res.ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.orange))));
				}
			};

			// Also fires when populateInitialsValues checks a button from code; ids not listed
			// here leave Ordinamento unchanged.
			orderRadioGroup.CheckedChange += (sender, e) =>
			{
				int checkedId = e.CheckedId;

				if (checkedId == Resource.Id.altitudeDaMassimoRadioButton)
					ViewModel.Parameters.Configuration.Ordinamento = OrdinamentoEnum.Altitudemin;
				else if (checkedId == Resource.Id.ultimoContattoRadioButton)
					ViewModel.Parameters.Configuration.Ordinamento = OrdinamentoEnum.Ultimocontatto;
				else if (checkedId == Resource.Id.aSetRadioButton)
					ViewModel.Parameters.Configuration.Ordinamento = OrdinamentoEnum.Ragionesociale;
			};

			// Setting the seek bar progress here raises ProgressChanged, which writes the same
			// labels again from the selected values.
			populateInitialsValues();
			prodottiTextView.Hint = "Recupero dati...";
			famiglieTextView.Hint = "Recupero dati...";


		}

		/// <summary>
		/// Runs when the view model reports products are retrieved, through RunOnUiThread since the
		/// views are touched here. Product and family selections exclude each other: picking a
		/// product clears the family, and confirming a family clears the product.
		/// </summary>
		private void populateSpinners()
		{
			RunOnUiThread(() =>
			{
				prodottiTextView.Hint = "Click per selezionare gli articoli";
				famiglieTextView.Hint = "Click per selezionare la famiglia";

				var view = LayoutInflater.Inflate(EldaTia.App.Droid.Resource.Layout.layout_custom_prodotti_dialog, null);
				prodottiDialog = new AlertDialog.Builder(this).SetTitle("Seleziona prodotti")
																.SetView(view)
																.Create();

				var editText = view.FindViewById<EditText>(EldaTia.App.Droid.Resource.Id.searchEditText);
				var listView = view.FindViewById<ListView>(EldaTia.App.Droid.Resource.Id.listView);


				// The "Code - Name" string is both what the list shows and what the click handler
				// matches to find the product again.
				var allProducts = ViewModel.ProdottiList.Select(arg => arg.Code + " - " + arg.Name).ToList();

				// Tracks what the adapter currently shows, so a clicked position maps to the right
				// string after filtering.
				var filteredProducts = new List<string>(allProducts);
				var arrayAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, allProducts);
				listView.Adapter = arrayAdapter;

				listView.ItemClick += (sender, e) =>
				{
					// The match ignores case, for example "ab1 - tubo" equals "AB1 - Tubo".
					var prodotto = ViewModel.ProdottiList.Find(obj => (obj.Code + " - " + obj.Name).ToUpper().Equals(filteredProducts[e.Position].ToUpper()));

					// An entry with code "0" at the top of the visible list stands for no product
					// and clears the selection.
					if (e.Position == 0 && prodotto.Code == "0")
					{
						prodottiTextView.Text = "";
						ViewModel.Parameters.Configuration.ProdottoSelected = null;
					}
					else
					{
						ViewModel.Parameters.Configuration.ProdottoSelected = prodotto;
						prodottiTextView.Text = prodotto.Code + " - " + prodotto.Name;
						famiglieTextView.Text = "";
						ViewModel.Parameters.Configuration.FamigliaSelected = null;
					}
					prodottiDialog.Dismiss();
				};

				editText.TextChanged += (sender, e) =>
				{
					arrayAdapter.Clear();
					// Case-insensitive substring filter over the full list; empty text matches
					// every product, restoring the whole list.
					filteredProducts = allProducts.Where(arg => arg.ToUpper().Contains(e.Text.ToString().ToUpper())).ToList();
					arrayAdapter.AddAll(filteredProducts);
					arrayAdapter.NotifyDataSetChanged();
				};

				// Item 0 starts checked. Choosing an item sets the family at once, Ok clears any
				// product, and the neutral Cancel button clears the family.
				famigliaDialog = new AlertDialog.Builder(this).SetTitle("Seleziona famiglia")
																.SetSingleChoiceItems(ViewModel.FamiglieList.Select(arg => arg.Name).ToArray(), 0, (EventHandler<DialogClickEventArgs>)((sender, e) =>
																{
																	var famiglia = ViewModel.FamiglieList[e.Which];

																	// As with products, a first entry with code "0"
																	// stands for no family.
																	if (e.Which == 0 && famiglia.Code == "0")
																	{
																		famiglieTextView.Text = "";

																		ViewModel.Parameters.Configuration.FamigliaSelected = null;
																	}
																	else
																	{
																		ViewModel.Parameters.Configuration.FamigliaSelected = famiglia;
																		famiglieTextView.Text = famiglia.Name;
																	}
																}))
																.SetPositiveButton("Ok",(EventHandler<DialogClickEventArgs>)((sender,e) => 
																{
																	prodottiTextView.Text = "";
																	ViewModel.Parameters.Configuration.ProdottoSelected = null;
																}))
																.SetNeutralButton(GetString(Resource.String.cancel), (EventHandler<DialogClickEventArgs>)((sender, e) =>
																{
																	famiglieTextView.Text = "";
																	ViewModel.Parameters.Configuration.FamigliaSelected = null;
																}))
																.Create();
			});
		}



		/// <summary>
		/// Marks the result button pressed and shows the progress bar.
		/// </summary>
		private void startLoadingUI()
		{
			resultCountButton.Pressed = true;
			loadingResultsProgressBar.Visibility = ViewStates.Visible;
		}

		/// <summary>
		/// Copies the configuration into every control, with -1 meaning no filter. The "no filter"
		/// position differs per control: last tab for the result limit, first step for contact
		/// months, last step for distance.
		/// </summary>
		private void populateInitialsValues()
		{
			ultimoContattoTextView.Text = ViewModel.Parameters.Configuration.RecentFilterMonths != -1 ? GetString(Resource.String.ultimo_contatto_tra) + " " + ViewModel.Parameters.Configuration.RecentFilterMonths.ToString() + " " + (ViewModel.Parameters.Configuration.RecentFilterMonths > 1 ? GetString(Resource.String.mesi) : GetString(Resource.String.mese).ToLower()) : GetString(Resource.String.ultimo_contatto_allino);
			contactSeekValueTextView.Text = ViewModel.Parameters.Configuration.RecentFilterMonths == -1 ? GetString(Resource.String.ultimo_contatto_allino) : ViewModel.Parameters.Configuration.RecentFilterMonths.ToString();
			distanceSeekValueTextView.Text = ViewModel.Parameters.Configuration.DistanceFilter != -1 ? ViewModel.Parameters.Configuration.DistanceFilter.ToString() + GetString(Resource.String.lbl_km) : GetString(Resource.String.allino);

			var limitResult = ViewModel.Parameters.Configuration.LimitResults;
			// Example: with LimitResults -1 and four limit values, tab 3 is selected, which also
			// raises TabSelected if that tab was not already selected.
			limitResultTabLayout.GetTabAt(limitResult != -1 ? ViewModel.LimitResultsValues.ToList().IndexOf(limitResult) : ViewModel.LimitResultsValues.Length - 1).Select();

			LoadClientTags();

			var contactMonthSelectedIndex = ViewModel.Parameters.Configuration.RecentFilterMonths;
			contactMonthsSeekBar.Progress = contactMonthSelectedIndex != -1 ? ViewModel.ContactMonthsValues.ToList().IndexOf(contactMonthSelectedIndex) : 0;

			var distanceSelectedIndex = ViewModel.Parameters.Configuration.DistanceFilter;
			distanceSeekBar.Progress = distanceSelectedIndex != -1 ? ViewModel.DistanceValues.ToList().IndexOf(distanceSelectedIndex) : ViewModel.DistanceValues.Length - 1;

			// Only the product name is shown here, while a selection from the dialog shows "Code -
			// Name".
			prodottiTextView.Text = ViewModel.Parameters.Configuration.ProdottoSelected != null ? ViewModel.Parameters.Configuration.ProdottoSelected.Name : "";
			famiglieTextView.Text = ViewModel.Parameters.Configuration.FamigliaSelected != null ? ViewModel.Parameters.Configuration.FamigliaSelected.Name : "";

			// Any other Ordinamento value leaves the radio group as it is.
			switch (ViewModel.Parameters.Configuration.Ordinamento)
			{
				case OrdinamentoEnum.Altitudemin:
					orderRadioGroup.Check(Resource.Id.altitudeDaMassimoRadioButton);
					break;
				case OrdinamentoEnum.Ragionesociale:
					orderRadioGroup.Check(Resource.Id.aSetRadioButton);
					break;
				case OrdinamentoEnum.Ultimocontatto:
					orderRadioGroup.Check(Resource.Id.ultimoContattoRadioButton);
					break;
			}
		}

		/// <summary>
		/// Clearing first lets this run again after a reset without duplicating chips; row sizing
		/// is skipped when there are no tags.
		/// </summary>
		private void LoadClientTags()
		{
			tagContainer.RemoveAllViews();
			if (ViewModel.AllTags.Count > 0)
			{
				InitializeNumeberOfTagsForRow();
				var nRows = ViewModel.GetTagsNumRows();
				AddTagsToContainer(nRows);
			}
			SetNoTagLabelVisibility();
		}

		/// <summary>
		/// The view model supplies both the row count and which tags go in each row, using the
		/// sizes given in InitializeNumeberOfTagsForRow.
		/// </summary>
		private void AddTagsToContainer(int nRows)
		{
			for (var i = 0; i < nRows; i++)
			{
				var tagsInRow = ViewModel.GetTagsForRow(i);
				AddHorizontalTagContainer(tagsInRow);
			}
		}

		/// <summary>
		/// The label invites selection only when there are tags to pick; otherwise the no-tag
		/// message is shown.
		/// </summary>
		private void SetNoTagLabelVisibility()
		{
			if (ViewModel.AllTags.Count > 0)
			{
				noTagLabel.Visibility = ViewStates.Gone;
				tagLabel.Text = "Seleziona i tag";
			}
			else
			{
				noTagLabel.Visibility = ViewStates.Visible;
				tagLabel.Text = "Tag";
			}
		}

		/// <summary>
		/// Available width is the converted screen width minus the result margin on both sides; for
		/// example 360 and a margin of 16 give 328.
		/// </summary>
		private void InitializeNumeberOfTagsForRow()
		{
			tag_avg_width = (int)GetAvgTagsLength();
			var width = (int)(ImagesUtils.DpFromPx(Resources, Resources.DisplayMetrics.WidthPixels) - (2 * ImagesUtils.DpFromPx(Resources, Resources.GetDimensionPixelSize(Resource.Dimension.region_result_margin))));
			ViewModel.InitializeTagsForRow(width, tag_avg_width, TAG_SPACING);
		}

		/// <summary>
		/// Measures text in pixels with a new TextView's default paint, not with the chip's style;
		/// the result is the text bounds' width.
		/// </summary>
		public double GetTextWidth(string text)
		{
			Rect bounds = new Rect();
			TextView placeholder = new TextView(Android.App.Application.Context);
			placeholder.Paint.GetTextBounds(text, 0, text.Length, bounds);
			int width = bounds.Width();
			return width;
		}

		/// <summary>
		/// Example: a converted padding of 12 gives 24, plus a character width of 8 times an
		/// average length of 6, gives 72.
		/// </summary>
		private double GetAvgTagsLength()
		{
			// Width = (tag padding + tag text margin) + avg tags characters num * one character width
			return ImagesUtils.DpFromPx(Resources, Resources.GetDimension(Resource.Dimension.tag_padding)) * 2 + ImagesUtils.DpFromPx(Resources, (float)GetTextWidth(SINGLE_CHARACTER)) * ViewModel.AvgTagsLenght;
		}

		/// <summary>
		/// Each row is its own horizontal layout, added to tagContainer in row order.
		/// </summary>
		private void AddHorizontalTagContainer(List<string> tagsInRow)
		{
			var containerLayoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);

			var horizontalContainer = new LinearLayout(this)
			{
				LayoutParameters = containerLayoutParams,
				Orientation = Orientation.Horizontal,
			};

			foreach (var tag in tagsInRow)
			{
				horizontalContainer.AddView(addChip(tag));
			}

			tagContainer.AddView(horizontalContainer);
		}

		private Chip addChip(string text)
		{
			// Wrapping the context applies the chip style to this chip.
			var chip = new Chip(new ContextThemeWrapper(this, Resource.Style.AppChoiceChipStyle));

			SetChipProperties(text, chip);

			SetChipHandlers(chip);


			// Margins are in pixels: the top margin separates rows, and the right margin separates
			// chips in a row.
			GridLayout.LayoutParams chipLayoutParams = new GridLayout.LayoutParams();
			chipLayoutParams.Width = LinearLayout.LayoutParams.WrapContent;
			chipLayoutParams.Height = LinearLayout.LayoutParams.WrapContent;
			chipLayoutParams.SetMargins(0, TAG_ROW_HEIGHT, TAG_SPACING, 0);
			chip.LayoutParameters = chipLayoutParams;

			return chip;
		}

		/// <summary>
		/// Checking adds the chip's text to the tag filter and unchecking removes it, with matching
		/// colour changes.
		/// </summary>
		private void SetChipHandlers(Chip chip)
		{
			chip.CheckedChange += (sender, e) =>
			{
				var clickedChip = (Chip)sender;

				if (clickedChip.Checked)
				{
					CheckChip(chip, clickedChip);
				}
				else
				{
					UncheckChip(chip, clickedChip);
				}
			};
		}

		private void UncheckChip(Chip chip, Chip c)
		{
			chip.ChipBackgroundColor = Android.Content.Res.ColorStateList.ValueOf(Color.LightGray);
			chip.SetTextColor(Color.Gray);
			ViewModel.RemoveTagFilter(c.ChipText);
		}

		private void CheckChip(Chip chip, Chip c)
		{
			chip.ChipBackgroundColor = Android.Content.Res.ColorStateList.ValueOf(Color.DodgerBlue);
			chip.SetTextColor(Color.White);
			ViewModel.ApplyTagFilter(c.ChipText);
		}

		/// <summary>
		/// The chip starts in the unchecked grey style, with close, chip and check icons hidden so
		/// only the text shows.
		/// </summary>
		private void SetChipProperties(string text, Chip chip)
		{
			chip.ChipText = text;
			chip.ChipBackgroundColor = Android.Content.Res.ColorStateList.ValueOf(Color.LightGray);
			chip.SetTextColor(Color.DarkGray);
			chip.CloseIconVisible = false;
			chip.Clickable = true;
			chip.Checkable = true;
			chip.Focusable = true;
			chip.ChipIconVisible = false;
			chip.CheckedIconVisible = false;
			// Selected and Checked are set from the saved tag list before the handlers are attached,
			// so a previously saved tag starts in the blue checked style without being added again.
			chip.Selected = ViewModel.Parameters.Configuration.TagList.Contains(text);
			chip.Checked = chip.Selected;
			if (chip.Checked)
			{
				chip.ChipBackgroundColor = Android.Content.Res.ColorStateList.ValueOf(Color.DodgerBlue);
				chip.SetTextColor(Color.White);
			}
		}
	}
}
