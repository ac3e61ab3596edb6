// Stand-in for the third-party ribbon library: a ribbon tab.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Infragistics.Windows.Ribbon
{
    /// <summary>
    /// A ribbon tab. Its Content is a RibbonGroupCollection, which it shows as the groups side by
    /// side.
    /// </summary>
    public class RibbonTabItem : TabItem
    {
        /// <summary>
        /// One template for every tab, so the tab control keeps a single presenter and only swaps
        /// the groups it lists when another tab is selected.
        /// </summary>
        private static DataTemplate dtGroups;

        static RibbonTabItem()
        {
            FrameworkElementFactory fefPanel = new FrameworkElementFactory(typeof(StackPanel));
            fefPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

            FrameworkElementFactory fefGroups = new FrameworkElementFactory(typeof(ItemsControl));
            fefGroups.SetBinding(ItemsControl.ItemsSourceProperty, new Binding());
            fefGroups.SetValue(ItemsControl.ItemsPanelProperty, new ItemsPanelTemplate(fefPanel));

            dtGroups = new DataTemplate(typeof(RibbonGroupCollection));
            dtGroups.VisualTree = fefGroups;
        }

        public RibbonTabItem()
        {
            ContentTemplate = dtGroups;
        }
    }
}
