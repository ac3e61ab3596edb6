// Stand-in for the third-party ribbon library: the quick-access toolbar.
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Windows.Ribbon
{
    /// <summary>
    /// The quick-access toolbar: its items (placeholders) side by side.
    /// </summary>
    public class QuickAccessToolbar : ItemsControl
    {
        public QuickAccessToolbar()
        {
            FrameworkElementFactory fefPanel = new FrameworkElementFactory(typeof(StackPanel));
            fefPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanel = new ItemsPanelTemplate(fefPanel);
        }
    }
}
