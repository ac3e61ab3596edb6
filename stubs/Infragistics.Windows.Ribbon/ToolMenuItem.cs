// Stand-in for the third-party ribbon library: an application-menu item.
using System.Windows.Controls;

namespace Infragistics.Windows.Ribbon
{
    /// <summary>
    /// An item of the application menu: a menu item with header, icon and Click.
    /// </summary>
    public class ToolMenuItem : MenuItem
    {
    }
}
