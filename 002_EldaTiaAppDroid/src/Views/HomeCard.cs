/*
 * Builds a card whose title, number, description, image, up to two button titles and colour scheme
 * are read in the constructor from the HomeCard XML attributes and then applied to an inflated
 * layout. The colours come from a numeric type attribute that picks one of several preset schemes;
 * schemes 5 and 6 also read explicit colour attributes. After construction the setters change the
 * texts and the buttons can be shown or hidden. Taps on the two buttons and on the card body are
 * forwarded to three public Action fields that callers assign.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Ui = AndroidX.Core.View;
using AndroidX.CardView.Widget;
using Java.Lang;

namespace EldaTia.App.Droid.Src.Views
{
    public class
        HomeCard : CardView
    {
        private TextView titleTextView;
        private TextView numberTextView;
        private TextView descriptionTextView;

        private ImageView backgroundImageView;
        private Button actionButton;
        private Button secondActionButton;

        /// <summary>
        /// Scheme number from cardTypeColor; it is read only when that attribute is present, and
        /// without it no colours are assigned.
        /// </summary>
        private int mainColorEnum;

        private string actionTitle;
        private string secondActionTitle;

        private string title;
        private string number;
        private string description;

        private Drawable backgroundImage;

        private Color buttonColor;
        private Color secondButtonColor;
        private Color backgroundColor;

        /// <summary>
        /// Invoked on taps of the first button; it may be null, and the tap then does nothing.
        /// </summary>
        public System.Action OnCardActionPressed;
        /// <summary>
        /// Invoked on taps on the adaptive layout inside the card; null is allowed, as for the
        /// other two.
        /// </summary>
        public System.Action OnCardPressed;

        public System.Action OnSecondActionButtonPressed;

        public HomeCard(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Attributes are read before the layout is inflated, so the fields below hold the
            // values that initControl applies.
            TypedArray typedArray = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.HomeCard, 0, 0);

            if (typedArray.HasValue(Resource.Styleable.HomeCard_cardTitle))
            {
                title = typedArray.GetString(Resource.Styleable.HomeCard_cardTitle);
            }

            if (typedArray.HasValue(Resource.Styleable.HomeCard_cardActionTitle))
            {
                actionTitle = typedArray.GetString(Resource.Styleable.HomeCard_cardActionTitle);
            }

            if (typedArray.HasValue(Resource.Styleable.HomeCard_cardSecondActionTitle))
            {
                secondActionTitle = typedArray.GetString(Resource.Styleable.HomeCard_cardSecondActionTitle);
            }

            if (typedArray.HasValue(Resource.Styleable.HomeCard_cardNumber))
            {
                number = typedArray.GetString(Resource.Styleable.HomeCard_cardNumber);
            }

            if (typedArray.HasValue(Resource.Styleable.HomeCard_cardDescription))
            {
                description = typedArray.GetString(Resource.Styleable.HomeCard_cardDescription);
            }

            if (typedArray.HasValue(Resource.Styleable.HomeCard_cardTypeColor))
            {
                // Any value outside 0 to 6, including the -1 fallback, selects the default scheme.
                mainColorEnum = typedArray.GetInt(Resource.Styleable.HomeCard_cardTypeColor, -1);
                switch (mainColorEnum)
                {
                    // Schemes 0, 2 and 4 and the default set no second button colour, so
                    // secondButtonColor keeps its default Color value.
                    case 0:
                        buttonColor = new Color(ContextCompat.GetColor(context, Resource.Color.primary_orange));
                        backgroundColor =
                            new Color(ContextCompat.GetColor(context, Resource.Color.background_primary_orange));
                        break;
                    case 1:
                        buttonColor = new Color(ContextCompat.GetColor(context, Resource.Color.primary));
                        secondButtonColor = new Color(ContextCompat.GetColor(context, Resource.Color.primary_light));
                        backgroundColor = new Color(ContextCompat.GetColor(context, Resource.Color.primary_very_light));
                        break;
                    case 2:
                        buttonColor =
                            new Color(ContextCompat.GetColor(context, Resource.Color.state_not_authenticated));
                        backgroundColor =
                            new Color(ContextCompat.GetColor(context, Resource.Color.state_not_authenticated_light));
                        break;
                    case 3:
                        buttonColor =
                            new Color(ContextCompat.GetColor(context, Resource.Color.state_authenticated));
                        secondButtonColor =
                            new Color(ContextCompat.GetColor(context, Resource.Color.primary_orange));
                        backgroundColor =
                            new Color(ContextCompat.GetColor(context, Resource.Color.state_authenticated_light));
                        break;
                    case 4:
                        buttonColor =
                            new Color(ContextCompat.GetColor(context, Resource.Color.state_alarm_sent));
                        backgroundColor =
                            new Color(ContextCompat.GetColor(context, Resource.Color.state_alarm_sent_light));
                        break;
                    case 5:
                        // Scheme 5 takes each colour from its own attribute when present and
                        // otherwise falls back to a preset resource colour.
                        buttonColor = typedArray.HasValue(Resource.Styleable.HomeCard_cardMainButtonColor)
                            ? typedArray.GetColor(Resource.Styleable.HomeCard_cardMainButtonColor,
                                Resource.Color.state_authenticated)
                            : new Color(ContextCompat.GetColor(context, Resource.Color.state_authenticated));
                        secondButtonColor = typedArray.HasValue(Resource.Styleable.HomeCard_cardSecondButtonColor)
                            ? typedArray.GetColor(Resource.Styleable.HomeCard_cardSecondButtonColor,
                                Resource.Color.primary_orange)
                            : new Color(ContextCompat.GetColor(context, Resource.Color.primary_orange));
                        backgroundColor = typedArray.HasValue(Resource.Styleable.HomeCard_cardBackgroundColor)
                            ? typedArray.GetColor(Resource.Styleable.HomeCard_cardBackgroundColor,
                                Resource.Color.state_authenticated_light)
                            : new Color(ContextCompat.GetColor(context, Resource.Color.state_authenticated_light));
                        break;
                    case 6:
                        // Scheme 6 fixes the background and first button colours and lets only the
                        // second button colour be overridden.
                        backgroundColor = new Color(ContextCompat.GetColor(context, Resource.Color.primary_dark));
                        buttonColor = new Color(ContextCompat.GetColor(context, Resource.Color.white));
                        secondButtonColor = typedArray.HasValue(Resource.Styleable.HomeCard_cardSecondButtonColor)
                            ? typedArray.GetColor(Resource.Styleable.HomeCard_cardSecondButtonColor,
                                Resource.Color.primary_dark)
                            : new Color(ContextCompat.GetColor(context, Resource.Color.primary_dark));
                        break;
                    default:
                        buttonColor = new Color(ContextCompat.GetColor(context, Resource.Color.material_deep_teal_900));
                        backgroundColor =
                            new Color(ContextCompat.GetColor(context, Resource.Color.material_deep_teal_900));
                        break;
                }
            }

            if (typedArray.HasValue(Resource.Styleable.HomeCard_cardImage))
            {
                // The drawable is resolved here and kept until initControl puts it in the image
                // view.
                int imageId = typedArray.GetResourceId(Resource.Styleable.HomeCard_cardImage, -1);
                backgroundImage = ContextCompat.GetDrawable(context, imageId);
            }

            initControl(context);
        }

        private void initControl(Context context)
        {
            // Inflates with this card as root, so the lookups below search the inflated content.
            LayoutInflater inflater = (LayoutInflater) context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.impl_home_card, this);

            titleTextView = FindViewById<TextView>(Resource.Id.titleTextView);
            numberTextView = FindViewById<TextView>(Resource.Id.numberTextView);
            descriptionTextView = FindViewById<TextView>(Resource.Id.descriptionTextView);
            backgroundImageView = FindViewById<ImageView>(Resource.Id.backgroundImage);
            actionButton = FindViewById<Button>(Resource.Id.actionButton);
            secondActionButton = FindViewById<Button>(Resource.Id.secondActionButton);

            // The title font is loaded from the app assets on every construction.
            Typeface robotoSlabLight =
                Typeface.CreateFromAsset(context.Assets, "Fonts/RobotoSlab_Light.ttf");
            titleTextView.Typeface = robotoSlabLight;
            titleTextView.Text = title;
            numberTextView.Text = number;
            descriptionTextView.Text = description;
            backgroundImageView.SetImageDrawable(backgroundImage);

            actionButton.Text = actionTitle;
            secondActionButton.Text = secondActionTitle;

            // Button tints and the card colour are applied only from Lollipop on; older versions
            // get a transparent tint on this card instead, and the scheme colours go unused.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                actionButton.BackgroundTintList = ColorStateList.ValueOf(buttonColor);
                secondActionButton.BackgroundTintList = ColorStateList.ValueOf(secondButtonColor);
                CardBackgroundColor = ColorStateList.ValueOf(backgroundColor);
            }
            else
            {
                Ui.ViewCompat.SetBackgroundTintList(this, ColorStateList.ValueOf(Color.Transparent));
            }

            // Clears the view's own background; the card colour set above is a separate CardView
            // property.
            SetBackgroundColor(Color.Transparent);

            // With no image, the image view is filled with the first button colour instead.
            if (backgroundImage != null)
            {
                backgroundImageView.SetImageDrawable(backgroundImage);
            }
            else
            {
                backgroundImageView.SetBackgroundColor(buttonColor);
            }

            actionButton.Click += (sender, e) => { OnCardActionPressed?.Invoke(); };

            secondActionButton.Click += (sender, e) => { OnSecondActionButtonPressed?.Invoke(); };

            var adaptiveLayout = (RelativeLayout) FindViewById(Resource.Id.home_card_adaptive_layout);

            adaptiveLayout.Click += (sender, e) => { OnCardPressed?.Invoke(); };

            // A missing first title makes its button Invisible, keeping its space; a missing
            // second title makes its button Gone, removing its space.
            if (actionTitle == null)
                actionButton.Visibility = Android.Views.ViewStates.Invisible;
            if (secondActionTitle == null)
                secondActionButton.Visibility = Android.Views.ViewStates.Gone;
        }

        public void ShowHideActionButton(bool visibility)
        {
            // Hiding uses Invisible, so the button keeps its space in the layout.
            actionButton.Visibility = visibility ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Invisible;
        }

        public void setNumberText(string text)
        {
            numberTextView.Text = text;
        }

        public void setDescriptionText(string text)
        {
            descriptionTextView.Text = text;
        }

        public void setTitleText(string text)
        {
            titleTextView.Text = text;
        }

        public void ShowHideSecondActionButton(bool visibility)
        {
            // Hiding here uses Invisible, unlike the Gone set in initControl, so a button hidden
            // this way still takes up space.
            secondActionButton.Visibility =
                visibility ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Invisible;
        }
    }
}
