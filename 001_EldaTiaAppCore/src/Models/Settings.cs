/*
 * Plain holder for one settings entry: icon, title, description, the SettingsAction to run,
 * visibility and an optional text colour, all assigned in the constructor and left mutable.
 */
using EldaTia.App.Core.Enums;

namespace EldaTia.App.Core.Models
{
    public class Settings
    {        
        /// <summary>
        /// textColor defaults to null, leaving TextColor unset when callers pass no colour.
        /// </summary>
        public Settings(string icon, string title, string description, SettingsAction action, bool isVisible, System.Drawing.Color? textColor = null)
        {            

            Icon = icon;
            Title = title;
            Description = description;
            Action = action;
            IsVisible = isVisible;   
            TextColor= textColor;
        }

        public string Icon { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public SettingsAction Action { get; set; }
        public bool IsVisible { get; set; }
        public System.Drawing.Color? TextColor { get; set; }
    }
}
