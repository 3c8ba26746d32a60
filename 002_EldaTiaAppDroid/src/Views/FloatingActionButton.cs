/*
 * Builds a floating button from an inflated layout: a clickable card holding an icon container, a
 * cover view and an optional speed-dial menu whose items come from a SpeedDialMenuAdapter. A click
 * on the card toggles the speed-dial menu when an enabled adapter with items is set, and otherwise
 * goes to the listener stored by SetOnClickListener. Each toggle starts up to three animations
 * together: icon rotation, cover growth and fade, and items sliding up. Three busy flags block a
 * new toggle until those animations finish. Visibility, a resource-id icon and the background
 * colour are written to a Bundle on save and reapplied on restore.
 */
using System;
using Android.Animation;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using EldaTia.App.Droid.Src.Adapter;
using AndroidX.CardView.Widget;
using Java.Lang;
using Object = Java.Lang.Object;

namespace EldaTia.App.Droid.Src.Views
{
    public class FloatingActionButton : RelativeLayout
    {
        /// <summary>
        /// Duration in milliseconds of the icon rotation, cover and menu item animations started by
        /// each speed-dial toggle.
        /// </summary>
        private static readonly long SPEED_DIAL_ANIMATION_DURATION = 200L;
        /// <summary>
        /// Duration in milliseconds of the hide and show scale animations; hide(true) uses zero
        /// instead.
        /// </summary>
        private static readonly long HIDE_SHOW_ANIMATION_DURATION = 100;
        /// <summary>
        /// Tag for the debug log written when a background colour is restored.
        /// </summary>
        private string LOG_TAG = "ANDROID_FAB";

        private RelativeLayout fabContainer;
        private CardView cardView;
        private ViewGroup iconContainer;
        private View coverView;

        // set up from outside
        private bool shown = true;
        /// <summary>
        /// Reached only through onClick, because SetOnClickListener is overridden to store the
        /// listener here instead of attaching it to this view.
        /// </summary>
        private View.IOnClickListener clickListener;
        private OnSpeedDialOpenListener speedDialOpenListener;
        private OnSpeedDialCloseListener speedDialCloseListener;
        /// <summary>
        /// Flipped at the start of a toggle, before the animations run, not when they end.
        /// </summary>
        private bool speedDialMenuOpen;
        /// <summary>
        /// Set when the adapter reports zero items, so clicks go to clickListener instead of
        /// toggling an empty menu.
        /// </summary>
        private bool speedDialInternallyDisabled;

        // needed for saving and restoring
        private int savedIconResId = -1;
        /// <summary>
        /// Overwritten in initView with the card's own default colour and later by
        /// setBackgroundColour, so the saved value is the colour last applied.
        /// </summary>
        private int savedBgColour = 4149685;

        // check if user is currently animating, _do not touch_
        private bool busyAnimatingFabIcon;
        private bool busyAnimatingSpeedDialCover;
        /// <summary>
        /// Cleared by the end listener of any menu item animation and set only by
        /// setSpeedDialMenuVisible.
        /// </summary>
        private bool busyAnimatingSpeedDialMenu;

        private SpeedDialMenuAdapter menuAdapter;
        /// <summary>
        /// Menu item views in reverse adapter order: index 0 holds the adapter's last item, which
        /// slides up the least.
        /// </summary>
        private global::System.Collections.Generic.List<View> speedDialMenuItems;

        public FloatingActionButton(Context context) : base(context)
        {
            initView();
        }

        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            initView();
        }

        public FloatingActionButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs,
            defStyle)
        {
            initView();
        }

        private void initView()
        {
            // Inflates the layout with this view as root; the lookups below search that content
            // and depend on this call coming first.
            View.Inflate(Context, Resource.Layout.floating_action_button, this);
            fabContainer = FindViewById<RelativeLayout>(Resource.Id.fab_container);
            cardView = FindViewById<CardView>(Resource.Id.card_view);
            iconContainer = FindViewById<ViewGroup>(Resource.Id.icon_container);
            coverView = FindViewById(Resource.Id.cover_view);
            // The cover starts fully transparent; setSpeedDialCoverVisible fades it in only while
            // the menu is open.
            coverView.Alpha = 0f;
            savedBgColour = cardView.CardBackgroundColor.DefaultColor;

            cardView.Clickable = true;
            cardView.Focusable = true;
            // Only the card raises onClick; the surrounding layout has no click handler of its
            // own.
            cardView.Click += (a, c) => { onClick(); };
            // Enables the save and restore overrides below; Android also needs the view to have an
            // id for its state to be saved.
            SaveEnabled = true;
        }

        /**
	 * Sets the icon for the floating action button.
	 *
	 * <b>NOTE:</b> calling this method actually removes all child views, so when you're using {@link #setIcon(int)} in your code and style your icon through attributes, <b>Call</b> {@link #setIcon(int)} only!
	 */
        public void setIcon(View icon)
        {
            resetIcon();

            if (icon != null)
            {
                // A view can have only one parent, so an icon still attached elsewhere is detached
                // first; AddView would otherwise throw.
                if (icon.Parent != null)
                    ((ViewGroup) icon.Parent).RemoveView(icon);
                iconContainer.AddView(icon);
            }
        }

        public void setIcon(Drawable icon)
        {
            // resetIcon sets savedIconResId to -1, so a Drawable icon is not reapplied after a
            // state restore; the same holds for the View overload.
            resetIcon();

            if (icon != null)
            {
                if ((int) Build.VERSION.SdkInt >= 16)
                {
                    iconContainer.Background = icon;
                }
                else
                {
                    iconContainer.Background = icon;
                }
            }
        }

        /**
	 * @param icon the resource id of the icon.
	 */
        public void setIcon(int icon)
        {
            resetIcon();

            // Recorded so OnRestoreInstanceState can reapply it; this is the only icon form that
            // survives a save and restore.
            savedIconResId = icon;
            iconContainer.SetBackgroundResource(icon);
        }

        private void resetIcon()
        {
            savedIconResId = -1;
            // Clears both a child-view icon and a background icon, because earlier setIcon calls
            // may have set either.
            iconContainer.RemoveAllViews();
            iconContainer.SetBackgroundResource(0);
            iconContainer.Background = null;
        }

        public void setBackgroundColour(int colour)
        {
            // Stored so OnSaveInstanceState writes it and a restore reapplies it.
            savedBgColour = colour;
            cardView.SetCardBackgroundColor(colour);
        }

        /// <summary>
        /// Hide the FloatingActionButton's card view.
        /// </summary>
        public void hide() => hide(false);

        private void hide(bool fast)
        {
            // A normal hide of an already hidden button is skipped; the fast path used on restore
            // runs regardless of shown.
            if (!shown && !fast) return;

            AnimationEndListener listener = new AnimationEndListener();
            // Gone and shown = false are applied only when the shrink animation ends, so isShown
            // stays true while it runs.
            listener.actionAnimationEnd += (a) =>
            {
                cardView.Visibility = ViewStates.Gone;
                shown = false;
            };

            // An open menu is closed first so its items and cover do not stay on screen over a
            // hidden card.
            closeSpeedDialMenu();

            cardView.ClearAnimation();
            cardView.Animate().ScaleX(0f).ScaleY(0f).SetDuration(fast ? 0 : HIDE_SHOW_ANIMATION_DURATION)
                .SetListener(listener);
        }

        public void show()
        {
            // shown becomes true only when the grow animation ends, so a second show() during it
            // starts the animation again, and hide() during it returns early.
            if (shown) return;

            AnimationEndListener listener = new AnimationEndListener();
            listener.actionAnimationEnd += (a) => { shown = true; };

            // The card is made visible before it grows, so the scale animation can be seen.
            cardView.Visibility = ViewStates.Visible;
            cardView.ClearAnimation();
            cardView.Animate().ScaleX(1f).ScaleY(1f).SetDuration(HIDE_SHOW_ANIMATION_DURATION)
                .SetListener(listener);
        }

        /// <summary>
        /// Get the visibility state of the FloatingActionButton's card view.
        /// </summary>
        /// <returns>true if the card view is shown, false otherwise.</returns>        
        public bool isShown() => shown;

        public RelativeLayout getFabContainer() => fabContainer;

        public CardView getCardView() => cardView;


        public override void SetOnClickListener(View.IOnClickListener l)
        {
            clickListener = l;
        }

        public void setOnSpeedDialOpenListener(OnSpeedDialOpenListener listener)
        {
            speedDialOpenListener = listener;
        }

        public void setOnSpeedDialCloseListener(OnSpeedDialCloseListener listener)
        {
            speedDialCloseListener = listener;
        }

        private void onClick()
        {
            // Speed dial takes the click only if it was not disabled by an empty adapter, an
            // adapter is set and the adapter reports itself enabled; otherwise the stored listener
            // gets it, with this view as the clicked view.
            if (!speedDialInternallyDisabled && menuAdapter != null && menuAdapter.isEnabled())
                toggleSpeedDialMenu();
            else if (clickListener != null)
                clickListener.OnClick(this);
        }

        public void setMenuAdapter(SpeedDialMenuAdapter menuAdapter)
        {
            this.menuAdapter = menuAdapter;
            // A null adapter leaves previously built items in place; onClick then routes clicks to
            // clickListener.
            if (menuAdapter != null) rebuildSpeedDialMenu();
        }

        public void rebuildSpeedDialMenu()
        {
            if (Looper.MyLooper() == Looper.MainLooper)
                Android.Util.Log.Warn("FloatActionButton", "main thread");

            // An empty adapter disables speed dial and returns before the old item views are
            // removed.
            if (menuAdapter.getCount() == 0)
            {
                Android.Util.Log.Warn("FloatActionButton",
                    "SpeedDialMenuAdapter contained zero items; speed-dial functionality was disabled.");
                speedDialInternallyDisabled = true;
                return;
            }

            speedDialInternallyDisabled = false;

            // Removes the views of an earlier build so a rebuild does not stack a second set of
            // items.
            if (speedDialMenuItems != null && speedDialMenuItems.Count > 0)
            {
                foreach (View it in speedDialMenuItems)
                    fabContainer.RemoveView(it);
            }

            speedDialMenuItems = new global::System.Collections.Generic.List<View>(menuAdapter.getCount());

            // Walks the adapter from last to first, so the list ends up reversed: with 3 items it
            // holds the views for items 2, 1, 0, and item 0 slides farthest from the card.
            for (int i = menuAdapter.getCount() - 1; i >= 0; i--)
            {
                View view = LayoutInflater.From(Context).Inflate(Resource.Layout.impl_speed_dial_menu_item, null);
                // Items are inserted at child index 2, so each new one sits before the previous
                // ones. This must happen before LayoutParameters is read: inflating with a null
                // root leaves the view without layout params, and AddView gives it the default
                // RelativeLayout params the cast below relies on.
                fabContainer.AddView(view, 2);
                speedDialMenuItems.Add(view);

                ((CardView) view.FindViewById(Resource.Id.card_view)).SetCardBackgroundColor(
                    menuAdapter.getBackgroundColour(i));

                SpeedDialMenuAdapter.MenuItem item = menuAdapter.getViews(Context, i);
                ViewGroup cardIconContainer =
                    (ViewGroup) view.FindViewById(Resource.Id.icon_container);
                // Icon source order: a supplied view, then a drawable, then a resource id above
                // zero; with none set the item has no icon.
                if (item.iconView != null)
                    cardIconContainer.AddView(item.iconView, 0);
                else if (item.iconDrawable != null)
                    cardIconContainer.Background = item.iconDrawable;
                else if (item.iconDrawableId > 0) cardIconContainer.SetBackgroundResource(item.iconDrawableId);

                ViewGroup cardLabelContainer =
                    (ViewGroup) view.FindViewById(Resource.Id.speed_dial_menu_item_label_container);
                // Label source order mirrors the icon: a view, else a string, else a string
                // resource id above zero; a label built here is written back to item.labelView.
                if (item.labelView != null)
                {
                    cardLabelContainer.AddView(item.labelView, 0);
                }
                else if (item.labelString != null)
                {
                    TextView tv = new TextView(Context);
                    tv.SetBackgroundResource(Resource.Drawable.fab_label_background);
                    tv.Text = item.labelString;
                    cardLabelContainer.AddView(tv, 0);
                    item.labelView = tv;
                }
                else if (item.labelStringId > 0)
                {
                    TextView tv = new TextView(Context);
                    tv.SetBackgroundResource(Resource.Drawable.fab_label_background);
                    tv.SetText(item.labelStringId);
                    cardLabelContainer.AddView(tv, 0);
                    item.labelView = tv;
                }

                RelativeLayout.LayoutParams layoutParams = (RelativeLayout.LayoutParams) view.LayoutParameters;
                // Every item is pinned to the bottom right of the container, so all start stacked
                // in that corner and the upward translation in setSpeedDialMenuVisible spreads
                // them out.
                layoutParams.AddRule(LayoutRules.AlignParentRight);
                // AlignParentEnd exists only from API 17, so it is added on top of
                // AlignParentRight there.
                if ((int) Build.VERSION.SdkInt >= 17)
                {
                    layoutParams.AddRule(LayoutRules.AlignParentEnd);
                }

                layoutParams.AddRule(LayoutRules.AlignParentBottom);
                view.LayoutParameters = layoutParams;

                // Items start transparent and Gone; setSpeedDialMenuVisible makes them Visible
                // before fading them in.
                view.Alpha = 0f;
                view.Visibility = ViewStates.Gone;

                // The adapter position is stored on the view and read back by the click handler,
                // which passes it to onMenuItemClick; a true result closes the menu.
                view.Tag = i;

                view.Click += (sender, e) =>
                {
                    if (menuAdapter.onMenuItemClick((int) view.Tag))
                        closeSpeedDialMenu();
                };
                fabContainer.BringChildToFront(view);
                view.Invalidate();
                view.RequestLayout();
            }
        }

        /// <summary>
        /// Closes the speed dial menu if it is open, otherwise does nothing.
        /// </summary>
        public void closeSpeedDialMenu()
        {
            if (speedDialMenuOpen) toggleSpeedDialMenu();
        }

        /// <summary>
        /// Opens the speed dial menu if it is closed and the FloatingActionButton is shown,
        /// otherwise does nothing.
        /// </summary>
        public void openSpeedDialMenu()
        {
            if (!speedDialMenuOpen && shown) toggleSpeedDialMenu();
        }

        private void toggleSpeedDialMenu()
        {
            // Any running open or close animation blocks the toggle, so taps during the 200 ms
            // animation are ignored instead of reversing it midway.
            if (busyAnimatingFabIcon || busyAnimatingSpeedDialCover || busyAnimatingSpeedDialMenu) return;

            // State flips and the open or close listener fires before the animations start, so
            // callbacks run at the start of the transition.
            speedDialMenuOpen = !speedDialMenuOpen;
            if (speedDialMenuOpen && speedDialOpenListener != null) speedDialOpenListener.onOpen(this);
            if (!speedDialMenuOpen && speedDialCloseListener != null) speedDialCloseListener.onClose(this);

            // Icon rotation runs only when the adapter's rotateFab returns true; the cover and
            // items animate on every toggle.
            if (menuAdapter.rotateFab()) toggleFabIconForSpeedDialMenu(speedDialMenuOpen);
            setSpeedDialCoverVisible(speedDialMenuOpen);
            setSpeedDialMenuVisible(speedDialMenuOpen);

            // The cover takes clicks only while the menu is open, and its handler is attached on
            // open and detached on close, so it is never subscribed twice and a tap on it closes
            // the menu.
            coverView.Clickable = speedDialMenuOpen;
            coverView.Focusable = speedDialMenuOpen;

            if (speedDialMenuOpen)
                coverView.Click += clickCover;
            else
                coverView.Click -= clickCover;
        }

        private void clickCover(object? sender, global::System.EventArgs args)
        {
            toggleSpeedDialMenu();
        }

        private void toggleFabIconForSpeedDialMenu(bool visible)
        {
            if (busyAnimatingFabIcon) return;

            busyAnimatingFabIcon = true;
            AnimationEndListener listener = new AnimationEndListener();
            listener.actionAnimationEnd += (obj) => { busyAnimatingFabIcon = false; };
            // Rotates the icon container to 90 degrees on open and back to 0 on close; the busy
            // flag stays set until the rotation ends.
            iconContainer.Animate().Rotation(visible ? 90f : 0f).SetDuration(SPEED_DIAL_ANIMATION_DURATION)
                .SetListener(listener);
        }

        private void setSpeedDialCoverVisible(bool visible)
        {
            if (busyAnimatingSpeedDialCover) return;

            busyAnimatingSpeedDialCover = true;
            AnimationEndListener listener = new AnimationEndListener();
            listener.actionAnimationEnd += (obj) => { busyAnimatingSpeedDialCover = false; };
            // Grows the cover fifty-fold while fading it in, so it spreads far beyond its own
            // size; closing shrinks it to zero and fades it out.
            coverView.Animate().ScaleX(visible ? 50f : 0f).ScaleY(visible ? 50f : 0f).Alpha(visible ? 1f : 0f)
                .SetDuration(SPEED_DIAL_ANIMATION_DURATION).SetListener(listener);
        }

        private void setSpeedDialMenuVisible(bool visible)
        {
            if (busyAnimatingSpeedDialMenu) return;

            busyAnimatingSpeedDialMenu = true;

            // Offsets are multiples of the card height as measured when the toggle happens.
            int iconHeight = cardView.Height;
            int tail = speedDialMenuItems.Count;

            for (int i = 0, ii = tail; i < ii; i++)
            {
                View v = speedDialMenuItems[i];

                AnimationEndListener listener = new AnimationEndListener();
                // v is declared inside the loop body, so each listener hides its own item; every
                // item's listener clears the shared busy flag, and all animations share one
                // duration.
                listener.actionAnimationEnd += (obj) =>
                {
                    busyAnimatingSpeedDialMenu = false;
                    if (!visible) v.Visibility = ViewStates.Gone;
                };

                if (visible) v.Visibility = ViewStates.Visible;

                // List index i moves up by (i + 1) card heights plus an eighth of one, with
                // integer division: for a card 160 px high, index 0 goes to -180 and index 2 to
                // -500. Closing returns every item to 0.
                v.Animate().TranslationY(visible ? (i + 1) * iconHeight * -1 - iconHeight / 8 : 0f)
                    .Alpha(visible ? 1f : 0f).SetDuration(SPEED_DIAL_ANIMATION_DURATION).SetListener(listener);
            }
        }

        protected override IParcelable OnSaveInstanceState()
        {
            // Wraps the base state in a Bundle under "SUPER" beside this view's own values;
            // OnRestoreInstanceState unwraps it with the same keys.
            var bundle = new Bundle();
            bundle.PutBoolean("shown", shown);
            bundle.PutInt("savedIconResId", savedIconResId);
            bundle.PutInt("savedBgColour", savedBgColour);
            bundle.PutParcelable("SUPER", base.OnSaveInstanceState());
            return bundle;
        }

        protected override void OnRestoreInstanceState(IParcelable state)
        {
            if (state != null)
            {
                // retrieve persistent data
                var bundle = state as Bundle;
                if (bundle != null)
                {
                    // Only a saved hidden state needs work here, because the view starts shown.
                    if (bundle.ContainsKey("shown") && !bundle.GetBoolean("shown"))
                        hide(true); // do not animate hiding
                    if (bundle.ContainsKey("savedIconResId"))
                    {
                        savedIconResId = bundle.GetInt("savedIconResId");
                        // -1 marks an icon not set from a resource id, which is not reapplied.
                        if (savedIconResId > -1)
                            setIcon(savedIconResId);
                    }

                    if (bundle.ContainsKey("savedBgColour"))
                    {
                        savedBgColour = bundle.GetInt("savedBgColour");
                        Android.Util.Log.Debug(LOG_TAG, savedBgColour + "");
                        setBackgroundColour(savedBgColour);
                    }

                    // pass parcelable up
                    state = bundle.GetParcelable("SUPER") as IParcelable;
                }
            }

            // The base class gets its own state back instead of the Bundle; a state that was not a
            // Bundle is passed through unchanged.
            base.OnRestoreInstanceState(state);
        }

        public override void BringToFront()
        {
            // Raises this view in its parent, then asks to raise the menu items and then the card
            // among this view's children, the card last, and raises this view once more.
            base.BringToFront();
            if (speedDialMenuItems != null)
            {
                for (int i = 0, ii = speedDialMenuItems.Count; i < ii; i++)
                {
                    var view = speedDialMenuItems[i];
                    BringChildToFront(view);
                }
            }

            BringChildToFront(cardView);
            base.BringToFront();
        }

        public interface OnSpeedDialOpenListener
        {
            void onOpen(FloatingActionButton v);
        }

        public interface OnSpeedDialCloseListener
        {
            void onClose(FloatingActionButton v);
        }

        /// <summary>
        /// Forwards only the end of an Android animation to a C# delegate; with no delegate set,
        /// the callback does nothing.
        /// </summary>
        public class AnimationEndListener : AnimatorListenerAdapter
        {
            public Action<Animator?>? actionAnimationEnd;

            public override void OnAnimationEnd(Animator? animation)
            {
                actionAnimationEnd?.Invoke(animation);
            }
        }
    }
}
