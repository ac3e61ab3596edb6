// Stand-in for the third-party ribbon library: the ribbon control.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Infragistics.Windows.Ribbon
{
    /// <summary>
    /// The ribbon: a top row with the application menu and the quick-access toolbar, and below it
    /// the tabs. Tools that only the quick-access toolbar shows are kept in ToolsNotInRibbon.
    /// </summary>
    public class XamRibbon : Control
    {
        private DockPanel dpRoot = new DockPanel();
        private Border bdrApplicationMenu = new Border();
        private QuickAccessToolbar qatToolbar = new QuickAccessToolbar();
        private TabControl tcTabs = new TabControl();
        private ObservableCollection<ButtonTool> ocToolsNotInRibbon = new ObservableCollection<ButtonTool>();
        private ObservableCollection<RibbonTabItem> ocTabs = new ObservableCollection<RibbonTabItem>();
        private ApplicationMenu amApplicationMenu;

        public XamRibbon()
        {
            StackPanel spTop = new StackPanel();
            spTop.Orientation = Orientation.Horizontal;
            bdrApplicationMenu.Margin = new Thickness(2);
            spTop.Children.Add(bdrApplicationMenu);
            qatToolbar.VerticalAlignment = VerticalAlignment.Center;
            spTop.Children.Add(qatToolbar);
            DockPanel.SetDock(spTop, Dock.Top);
            dpRoot.Children.Add(spTop);

            tcTabs.ItemsSource = ocTabs;
            dpRoot.Children.Add(tcTabs);

            LinearGradientBrush lgbBackground = new LinearGradientBrush(Color.FromRgb(0xE4, 0xED, 0xF8), Color.FromRgb(0xC6, 0xD9, 0xF0), 90);
            dpRoot.Background = lgbBackground;

            AddVisualChild(dpRoot);
        }

        /// <summary>
        /// Whether the ribbon hides itself when the window is small (stored only).
        /// </summary>
        public bool AutoHideEnabled { get; set; }

        /// <summary>
        /// The application menu, shown at the left of the top row.
        /// </summary>
        public ApplicationMenu ApplicationMenu
        {
            get
            {
                return amApplicationMenu;
            }
            set
            {
                amApplicationMenu = value;
                bdrApplicationMenu.Child = value;
            }
        }

        /// <summary>
        /// Tools that are not on any tab; quick-access placeholders can show them.
        /// </summary>
        public ObservableCollection<ButtonTool> ToolsNotInRibbon
        {
            get
            {
                return ocToolsNotInRibbon;
            }
        }

        /// <summary>
        /// The quick-access toolbar, beside the application menu.
        /// </summary>
        public QuickAccessToolbar QuickAccessToolbar
        {
            get
            {
                return qatToolbar;
            }
        }

        /// <summary>
        /// The tabs; the first one is selected when shown.
        /// </summary>
        public ObservableCollection<RibbonTabItem> Tabs
        {
            get
            {
                return ocTabs;
            }
        }

        /// <summary>
        /// Name of the visual theme (stored only).
        /// </summary>
        public string Theme { get; set; }

        /// <summary>
        /// The tool with Id sId: first among ToolsNotInRibbon, then on the groups of the tabs;
        /// null if there is none.
        /// </summary>
        internal ButtonTool FindTool(string sId)
        {
            foreach (ButtonTool bt in ocToolsNotInRibbon)
            {
                if (bt.Id == sId)
                {
                    return bt;
                }
            }
            foreach (RibbonTabItem rti in ocTabs)
            {
                RibbonGroupCollection rgc = rti.Content as RibbonGroupCollection;
                if (rgc == null)
                {
                    continue;
                }
                foreach (RibbonGroup rg in rgc)
                {
                    foreach (object o in rg.Items)
                    {
                        ButtonTool bt = o as ButtonTool;
                        if (bt != null && bt.Id == sId)
                        {
                            return bt;
                        }
                    }
                }
            }
            return null;
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return dpRoot;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            dpRoot.Measure(constraint);
            return dpRoot.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            dpRoot.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }
}
