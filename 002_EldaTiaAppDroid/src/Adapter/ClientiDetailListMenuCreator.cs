/*
 * Builds the swipe menu for client detail lists: one delete action whose title depends on whether
 * the cells are notes or relations. Create passes each SwipeMenu to createMenu, which adds a
 * single orange-red item with a delete icon.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using EldaTia.App.Droid.Views.SwipeMenuListview;

namespace EldaTia.App.Droid.Adapter
{
    public class ClientiDetailListMenuCreator : ISwipeMenuCreator
    {
        private Context context;
        private CellType type;

        public ClientiDetailListMenuCreator(Context context, CellType type)
        {
            this.context = context;
            this.type = type;
        }

        public void Create(SwipeMenu menu)
        {
            createMenu(menu, menu.GetViewType());
        }

        /// <summary>
        /// Chooses the menu title: Note uses the note resource name, and any other value uses the
        /// relations one.
        /// </summary>
        public enum CellType
        {
            Relation, Note
        }

        void createMenu(SwipeMenu menu, int menuType)
        {
            var title = "";
            if (type == CellType.Note)
            {
                title = context.GetString(Resource.String.cliente_note_resorce_name);
            }
            else { 
                title = context.GetString(Resource.String.relazioni_resource_name);
            }


            // Width 250 and TitleSize 10 are passed unchanged to SwipeMenuItem. TitleColor
            // receives a colour resource id.
            SwipeMenuItem deleteItem = new SwipeMenuItem(context)
            {
                Background = new ColorDrawable(global::Android.Graphics.Color.OrangeRed),
                Width = 250,
                IconRes = Resource.Drawable.ic_delete,
                Title = title,
                TitleColor = Resource.Color.whiteColor,
                TitleSize = 10
            };
            // Exactly one item is added, so it sits at menu index 0.
            menu.AddMenuItem(deleteItem);
        }
    }
}
