// Stand-in for the third-party ribbon library: the application menu.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Infragistics.Windows.Ribbon
{
    /// <summary>
    /// The application menu: a button showing Image that opens a drop-down with the menu's items
    /// (ToolMenuItems). Clicking an item closes the drop-down.
    /// </summary>
    public class ApplicationMenu : ItemsControl
    {
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(ImageSource), typeof(ApplicationMenu), new FrameworkPropertyMetadata(null));

        private static ControlTemplate ctMenu;

        static ApplicationMenu()
        {
            FrameworkElementFactory fefImage = new FrameworkElementFactory(typeof(System.Windows.Controls.Image));
            fefImage.SetValue(System.Windows.Controls.Image.SourceProperty, new TemplateBindingExtension(ImageProperty));
            fefImage.SetValue(System.Windows.Controls.Image.WidthProperty, 24.0);
            fefImage.SetValue(System.Windows.Controls.Image.HeightProperty, 24.0);

            // While the drop-down is open the button ignores the mouse, so the click that closes
            // the drop-down does not open it again.
            Binding bndHitTest = new Binding("IsOpen");
            bndHitTest.ElementName = "PART_Popup";
            bndHitTest.Converter = new NotConverter();
            FrameworkElementFactory fefButton = new FrameworkElementFactory(typeof(ToggleButton), "PART_MenuButton");
            fefButton.SetValue(ToggleButton.PaddingProperty, new Thickness(2));
            fefButton.SetBinding(ToggleButton.IsHitTestVisibleProperty, bndHitTest);
            fefButton.AppendChild(fefImage);

            FrameworkElementFactory fefItems = new FrameworkElementFactory(typeof(ItemsPresenter));
            FrameworkElementFactory fefBorder = new FrameworkElementFactory(typeof(Border));
            fefBorder.SetValue(Border.BackgroundProperty, SystemColors.MenuBrush);
            fefBorder.SetValue(Border.BorderBrushProperty, SystemColors.ControlDarkBrush);
            fefBorder.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            fefBorder.SetValue(Border.PaddingProperty, new Thickness(2));
            fefBorder.AppendChild(fefItems);

            Binding bndOpen = new Binding("IsChecked");
            bndOpen.ElementName = "PART_MenuButton";
            bndOpen.Mode = BindingMode.TwoWay;
            FrameworkElementFactory fefPopup = new FrameworkElementFactory(typeof(Popup), "PART_Popup");
            fefPopup.SetValue(Popup.StaysOpenProperty, false);
            fefPopup.SetValue(Popup.PlacementProperty, PlacementMode.Bottom);
            fefPopup.SetBinding(Popup.IsOpenProperty, bndOpen);
            fefPopup.AppendChild(fefBorder);

            FrameworkElementFactory fefGrid = new FrameworkElementFactory(typeof(Grid));
            fefGrid.AppendChild(fefButton);
            fefGrid.AppendChild(fefPopup);

            ctMenu = new ControlTemplate(typeof(ApplicationMenu));
            ctMenu.VisualTree = fefGrid;
        }

        public ApplicationMenu()
        {
            Template = ctMenu;
            AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(Event_MenuItem_Click));
        }

        /// <summary>
        /// The picture on the menu button.
        /// </summary>
        public ImageSource Image
        {
            get
            {
                return (ImageSource)GetValue(ImageProperty);
            }
            set
            {
                SetValue(ImageProperty, value);
            }
        }

        /// <summary>
        /// An item was clicked: close the drop-down.
        /// </summary>
        private void Event_MenuItem_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton tb = GetTemplateChild("PART_MenuButton") as ToggleButton;
            if (tb != null)
            {
                tb.IsChecked = false;
            }
        }

        /// <summary>
        /// Turns true into false and back.
        /// </summary>
        private class NotConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return !(value is bool && (bool)value);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return !(value is bool && (bool)value);
            }
        }
    }
}
