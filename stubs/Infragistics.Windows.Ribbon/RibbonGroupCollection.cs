// Stand-in for the third-party ribbon library: the groups of a tab.
using System.Collections.ObjectModel;

namespace Infragistics.Windows.Ribbon
{
    /// <summary>
    /// The groups of a ribbon tab, assigned as the tab's Content; the tab shows them side by side.
    /// </summary>
    public class RibbonGroupCollection : ObservableCollection<RibbonGroup>
    {
    }
}
