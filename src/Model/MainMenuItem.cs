/*
 * Main menu entry holding text, icon and symbol strings plus a numeric id.
 */
namespace AlsaNex.Model
{
    public class MainMenuItem
    {
        /// <summary>
        /// Text comes first in the parameters; only MenuItemId stays settable afterwards.
        /// </summary>
        public MainMenuItem(string menuText, string menuIcon, string menuSymbol, int menuItemId)
        {
            MenuIcon = menuIcon;
            MenuText = menuText;
            MenuSymbol = menuSymbol;
            MenuItemId = menuItemId;
        }

        public int MenuItemId { get; set; }

        public string MenuText { get; }

        public string MenuIcon { get; }

        public string MenuSymbol { get; }
    }
}
