/*
 * Abstract description of a speed-dial menu. A subclass supplies the item count and builds each
 * item's icon and label. It may override the background colour, the click result, fab rotation and
 * the enabled state, whose defaults are gray, true, false and true.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using static EldaTia.App.Droid.Src.Adapter.SpeedDialMenuAdapter;

namespace EldaTia.App.Droid.Src.Adapter
{
    public abstract class SpeedDialMenuAdapter
    {
        public class MenuItem
        {
            /// <summary>
            /// -1 in either id field means no resource id has been set for that icon or label.
            /// </summary>
            public int iconDrawableId = -1;
            public ImageView iconView;
            public Drawable iconDrawable;
            public int labelStringId = -1;
            public TextView labelView;
            public string labelString;
        }
        public abstract int getCount();
        public abstract MenuItem getViews(Context context, int position);
        public virtual int getBackgroundColour(int position)
        {
            return (int) Color.Gray;
        }
        public virtual bool onMenuItemClick(int position)
        {
            return true;
        }
        public virtual bool rotateFab()
        {
            return false;
        }
        public virtual bool isEnabled()
        {
            return true;
        }
    }

}
