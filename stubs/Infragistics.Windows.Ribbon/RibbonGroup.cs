// Stand-in for the third-party ribbon library: a group of tools on a tab.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Infragistics.Windows.Ribbon
{
    /// <summary>
    /// A group of tools on a ribbon tab: its items side by side with its Caption below them,
    /// and a line at its right edge.
    /// </summary>
    public class RibbonGroup : ItemsControl
    {
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(RibbonGroup), new FrameworkPropertyMetadata(null));

        private static ControlTemplate ctGroup;
        private static ItemsPanelTemplate iptGroup;

        static RibbonGroup()
        {
            FrameworkElementFactory fefCaption = new FrameworkElementFactory(typeof(TextBlock));
            fefCaption.SetValue(TextBlock.TextProperty, new TemplateBindingExtension(CaptionProperty));
            fefCaption.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            fefCaption.SetValue(TextBlock.ForegroundProperty, new SolidColorBrush(Color.FromRgb(0x15, 0x42, 0x8B)));
            fefCaption.SetValue(TextBlock.MarginProperty, new Thickness(2, 1, 2, 1));
            fefCaption.SetValue(DockPanel.DockProperty, Dock.Bottom);

            FrameworkElementFactory fefItems = new FrameworkElementFactory(typeof(ItemsPresenter));

            FrameworkElementFactory fefDock = new FrameworkElementFactory(typeof(DockPanel));
            fefDock.AppendChild(fefCaption);
            fefDock.AppendChild(fefItems);

            FrameworkElementFactory fefBorder = new FrameworkElementFactory(typeof(Border));
            fefBorder.SetValue(Border.BorderBrushProperty, new SolidColorBrush(Color.FromRgb(0x9E, 0xBB, 0xDD)));
            fefBorder.SetValue(Border.BorderThicknessProperty, new Thickness(0, 0, 1, 0));
            fefBorder.SetValue(Border.PaddingProperty, new Thickness(3, 2, 3, 0));
            fefBorder.AppendChild(fefDock);

            ctGroup = new ControlTemplate(typeof(RibbonGroup));
            ctGroup.VisualTree = fefBorder;

            FrameworkElementFactory fefPanel = new FrameworkElementFactory(typeof(StackPanel));
            fefPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            iptGroup = new ItemsPanelTemplate(fefPanel);
        }

        public RibbonGroup()
        {
            Template = ctGroup;
            ItemsPanel = iptGroup;
        }

        /// <summary>
        /// The group's name, shown below its tools.
        /// </summary>
        public string Caption
        {
            get
            {
                return (string)GetValue(CaptionProperty);
            }
            set
            {
                SetValue(CaptionProperty, value);
            }
        }
    }
}
