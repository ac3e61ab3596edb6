using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

using BelneLia.BatchPlus.Types;

using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Exceptions;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
   /// <summary>
   /// Class that you derive you concrete object from.
   /// It does MOST of everything so that you don't have to.
   /// Basically its a convertable groupbox that allows you too 
   /// expand or collapse itself.
   /// </summary>
   public class ABPDConvertableConfigurableGroupBox : GroupBox, ABPDUnwinder, ABPDDisplayModifier
   {
      #region ABPDConvertableConfigurableGroupBox Statics and Initializing

      // Title texts opacity
      static DoubleAnimation daTitleToFade = new DoubleAnimation(0.5, new Duration(TimeSpan.FromMilliseconds(1000)));
      static DoubleAnimation daTitleToIntensify = new DoubleAnimation(1.0, new Duration(TimeSpan.FromMilliseconds(200)));

      // Border outline opacity
      static DoubleAnimation daBorderToFade = new DoubleAnimation(0.1, new Duration(TimeSpan.FromMilliseconds(1500)));
      static DoubleAnimation daBorderToIntensify = new DoubleAnimation(1.0, new Duration(TimeSpan.FromMilliseconds(200)));

      // Animate control panel when user selects it
      static DoubleAnimation daControlPanelExpandWidth = new DoubleAnimation(0, 20, new Duration(TimeSpan.FromMilliseconds(250)));
      static DoubleAnimation daControlPanelExpandHeight = new DoubleAnimation(0, 20, new Duration(TimeSpan.FromMilliseconds(250)));

      // Animate it contracting
      static DoubleAnimation daControlPanelContractWidth = new DoubleAnimation(20, 0, new Duration(TimeSpan.FromMilliseconds(250)));
      static DoubleAnimation daControlPanelContractHeight = new DoubleAnimation(20, 0, new Duration(TimeSpan.FromMilliseconds(250)));

      // Animate the groupbox expanding
      static DoubleAnimation daGroupExpandWidth = new DoubleAnimation(1, new Duration(TimeSpan.FromMilliseconds(250)));
      static DoubleAnimation daGroupExpandHeight = new DoubleAnimation(1, new Duration(TimeSpan.FromMilliseconds(250)));

      // Animate the groupbox collapsing
      static DoubleAnimation daGroupContractWidth = new DoubleAnimation(0, new Duration(TimeSpan.FromMilliseconds(250)));
      static DoubleAnimation daGroupContractHeight = new DoubleAnimation(25, new Duration(TimeSpan.FromMilliseconds(250)));

      // Static controlbox widgets
      //toggle control
      private static ABPDRoundToggleButton btnExpandCollapse = null;

      // Controlbox border that holds the controlbox widgets
      static Border bdrConfigurationControls = new Border();

      // Ensure we can only have one control panel
      static StackPanel PreviousControlPanelPanel { get; set; }
      static bool PerformingExpansionHeight { get; set; }
      static bool PerformingExpansionWidth { get; set; }

      // Our two border colors for smooth transitions
      static ColorAnimation caBackgroundFill = new ColorAnimation(System.Windows.Media.Brushes.LightBlue.Color, new Duration(TimeSpan.FromMilliseconds(1)), FillBehavior.HoldEnd);
      /// <summary>
      /// Filling takes 1 ms, so it looks immediate. Emptying fades out over 1.5 s and holds white
      /// at the end.
      /// </summary>
      static ColorAnimation caBackgroundEmpty = new ColorAnimation(System.Windows.Media.Brushes.White.Color, new Duration(TimeSpan.FromMilliseconds(1500)), FillBehavior.HoldEnd);
      Brush bhBackground = null;

      public static ABPDConvertableConfigurableGroupBox ABPDGBActiveControlPanel { get; set; }
      public static ABPDConvertableConfigurableGroupBox ABPDActiveExpandCollapse { get; set; }

      #endregion

      #region ABPDConvertableConfigurableGroupBox Instance Properties


      Label lblTitle = new Label();
      Label lblDetail = new Label();
      StackPanel wpHeader = new StackPanel();
      Border bdr = new Border();
      WrapPanel wpAreaTop = new WrapPanel();
      WrapPanel wpAreaBottom = new WrapPanel();
      Line lnFiller = new Line();
      private Brush AnimatedBorderBrush { get; set; }
      private bool bHasBorder = true;
      public SchemeNode SchemeNode { get; set; }
      public double OrigianlWidth { get; set; }
      public double OriginalHeight { get; set; }
      public bool IsCollapsed { get; set; } = false;

      public string Title
      {
         get
         {
            return (string)lblTitle.Content;
         }
      }
      public string Detail
      {
         get
         {
            return (string)lblDetail.Content;
         }
         set
         {
            lblDetail.Content = value;
         }
      }
      public bool HasBorder
      {
         get
         {
            return bHasBorder;
         }
         set
         {
            bHasBorder = value;
            if (bHasBorder) {
               // Adding an element that already belongs to a panel throws, so the labels are
               // added only when they are out of the header.
               if (!wpHeader.Children.Contains(lblTitle)) {
                  wpHeader.Children.Add(lblTitle);
                  wpHeader.Children.Add(lblDetail);
               }
               if (!wpHeader.Children.Contains(lnFiller)) {
                  wpHeader.Children.Add(lnFiller);
               }
               // Restores the shared fading brush that was replaced by Transparent when the border
               // was turned off.
               this.BorderBrush = AnimatedBorderBrush;
            } else {
               wpHeader.Children.Remove(lblTitle);
               wpHeader.Children.Remove(lblDetail);
               if (wpHeader.Children.Contains(lnFiller)) {
                  wpHeader.Children.Remove(lnFiller);
               }
               this.BorderBrush = System.Windows.Media.Brushes.Transparent;
            }
         }
      }
      public bool IsCollapsible { get; set; } = false;
      public bool IsShown { get; set; } = false;
      public static ConfiguratorManager ConfiguratorManager { get; set; } = ConfiguratorManager.GetConfiguratorCoreSingleton();
      public string SelectionName { get; set; }

      #endregion

      #region ABPDConvertableConfigurableGroupBox Constructor

      /// <summary>
      /// Static constructor - builds the shared controlbox widgets
      /// </summary>
      static ABPDConvertableConfigurableGroupBox()
      {
         // stackpanel to hold the controls
         StackPanel spCollapsingControl = new StackPanel();
         spCollapsingControl.Orientation = Orientation.Horizontal;

         // the toggle button
         btnExpandCollapse = new ABPDRoundToggleButton();
         btnExpandCollapse.Name = "btnExpandCollapse";
         btnExpandCollapse.Width = 14;
         btnExpandCollapse.Height = 14;
         btnExpandCollapse.Margin = new System.Windows.Thickness(2, 2, 2, 2);
         btnExpandCollapse.ToolTip = "Collapse or Expand this group.";

         // Create the plus/minus sign cavases to display
         Canvas cOne = new Canvas();
         cOne.Width = 10;
         cOne.Height = 10;
         cOne.Background = System.Windows.Media.Brushes.Transparent;

         Line l1d = new Line();
         l1d.X1 = 2;
         l1d.Y1 = 7;
         l1d.X2 = 5;
         l1d.Y2 = 3;
         l1d.Stroke = ABPDMediaResources.scbBorderLight;
         l1d.StrokeThickness = 1.5;
         cOne.Children.Add(l1d);
         Canvas.SetLeft(l1d, 0);
         Canvas.SetTop(l1d, 0);

         Line l2d = new Line();
         l2d.X1 = 5;
         l2d.Y1 = 3;
         l2d.X2 = 8;
         l2d.Y2 = 7;
         l2d.Stroke = ABPDMediaResources.scbBorderLight;
         l2d.StrokeThickness = 1.5;
         cOne.Children.Add(l2d);
         Canvas.SetLeft(l2d, 0);
         Canvas.SetTop(l2d, 0);

         btnExpandCollapse.CanvasOne = cOne;
         btnExpandCollapse.Child = cOne;

         Canvas cTwo = new Canvas();
         cTwo.Background = System.Windows.Media.Brushes.Transparent;
         cTwo.Width = 10;
         cTwo.Height = 10;

         Line l1drs = new Line();
         l1drs.X1 = 2;
         l1drs.Y1 = 3;
         l1drs.X2 = 5;
         l1drs.Y2 = 7;
         l1drs.Stroke = ABPDMediaResources.scbBorderLight;
         l1drs.StrokeThickness = 1.5;
         cTwo.Children.Add(l1drs);
         Canvas.SetLeft(l1drs, 0);
         Canvas.SetTop(l1drs, 0);

         btnExpandCollapse.CanvasTwo = cTwo;

         Line l2drs = new Line();
         l2drs.X1 = 5;
         l2drs.Y1 = 7;
         l2drs.X2 = 8;
         l2drs.Y2 = 3;
         l2drs.Stroke = ABPDMediaResources.scbBorderLight;
         l2drs.StrokeThickness = 1.5;
         cTwo.Children.Add(l2drs);
         Canvas.SetLeft(l2drs, 0);
         Canvas.SetTop(l2drs, 0);

         // Smooth opacity
         btnExpandCollapse.Opacity = 1;

         // Add the toggle button to the controlbox
         spCollapsingControl.Children.Add(btnExpandCollapse);

         // Add the controlbox to the border
         bdrConfigurationControls.Child = spCollapsingControl;
         bdrConfigurationControls.Margin = new System.Windows.Thickness(2, 0, 0, 0);
         bdrConfigurationControls.Background = ABPDMediaResources.scbWarning;
         bdrConfigurationControls.BorderBrush = ABPDMediaResources.scbBorder;
         bdrConfigurationControls.BorderThickness = new System.Windows.Thickness(1);
         bdrConfigurationControls.CornerRadius = new System.Windows.CornerRadius(11);

         // Wire up our static events
         daGroupExpandHeight.Completed += new EventHandler(Event_GroupExpandHeight_Completed);
         daGroupExpandWidth.Completed += new EventHandler(Event_GroupExpandWidth_Completed);
         daGroupContractWidth.Completed += new EventHandler(Event_GroupContractWidth_Completed);
         daGroupContractHeight.Completed += new EventHandler(Event_GroupContractHeight_Completed);
      }

      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="snArg"></param>
      /// <param name="nOperationID"></param>
      /// <param name="nSectionIndex"></param>
      /// <param name="nSubsectionIndex"></param>
      /// <param name="nGroupID"></param>
      /// <param name="nGroupIndex"></param>
      public ABPDConvertableConfigurableGroupBox(SchemeNode snArg, int nOperationID, int nSectionIndex, int nSubsectionIndex, int nGroupID, int nGroupIndex)
         : base()
      {
         wpHeader.Orientation = Orientation.Horizontal;
         this.Background = System.Windows.Media.Brushes.Transparent;

         SchemeNode = snArg;
         OperationID = nOperationID;
         SectionID = nSectionIndex + 1; // Our index is zero based - but for user interface reasons we present the section id's as 1-based
         SubsectionID = nSubsectionIndex + 1; // Our index is zero based - but for user interface reasons we present the subsection id's as 1-based
         // For example, 200030 is shown as 30. IDs below 200000 become negative.
         GroupID = nGroupID - 200000; // Don't want to show it as a group config index '200030' - show it as '30'
         GroupIndex = nGroupIndex;

         if (SchemeNode != null) {
            this.Name = SchemeNode.Name;
         } else {
            this.Name = "ABPDConvertableConfigurableGroupBox";
         }

         IsShown = true;

         IsCollapsible = false;

         AnimatedBorderBrush = new SolidColorBrush(ABPDMediaResources.scbGroupboxBorder.Color);
         this.BorderBrush = AnimatedBorderBrush;
         // Starts at the faded level that daBorderToFade ends at, so the first mouse leave causes
         // no jump.
         AnimatedBorderBrush.Opacity = 0.1;

         StackPanel sp = new StackPanel();
         sp.Orientation = System.Windows.Controls.Orientation.Vertical;
         sp.Children.Add(wpAreaTop);
         sp.Children.Add(wpAreaBottom);

         base.Content = sp;

         lblTitle.Name = "TheTitle";
         lblTitle.Content = "";
         lblTitle.Padding = new System.Windows.Thickness(1);
         lblTitle.Margin = new System.Windows.Thickness(1);
         lblTitle.Foreground = ABPDMediaResources.scbGroupboxTitle;
         lblTitle.Opacity = 0.5;


         lblDetail.Name = "TheDetail";
         lblDetail.Content = "";
         lblDetail.Padding = new System.Windows.Thickness(1);
         lblDetail.Margin = new System.Windows.Thickness(1);
         lblDetail.Foreground = ABPDMediaResources.scbGroupboxTitle;
         lblDetail.Opacity = 0.5;

         wpHeader.Margin = new System.Windows.Thickness(0);

         lnFiller.X1 = 0;
         lnFiller.Y1 = 11;
         lnFiller.X2 = 10;
         lnFiller.Y2 = 11;
         lnFiller.Margin = new System.Windows.Thickness(0);
         // The filler line shares the border brush, so it fades and brightens together with the
         // outline.
         lnFiller.Stroke = AnimatedBorderBrush;
         lnFiller.StrokeThickness = 0.7;
         wpHeader.Children.Add(lnFiller);

         bdr.Margin = new System.Windows.Thickness(0);
         bdr.Padding = new System.Windows.Thickness(0);
         bdr.Background = System.Windows.Media.Brushes.Transparent;
         bdr.BorderThickness = new System.Windows.Thickness(0);
         bdr.Child = wpHeader;
         Header = bdr;

         // Wire up our already defined instance events
         bdr.MouseEnter += new MouseEventHandler(Event_Border_MouseEnter);
         bdr.MouseLeave += new MouseEventHandler(Event_Border_MouseLeave);
         btnExpandCollapse.Click += new RoutedEventHandler(Event_ExpandCollapse_Click);
         this.Loaded += new RoutedEventHandler(Event_Loaded);
         wpAreaTop.MouseEnter += new MouseEventHandler(Event_AreaTop_MouseEnter);
         wpAreaTop.MouseLeave += new MouseEventHandler(Event_AreaTop_MouseLeave);
         this.MouseEnter += new MouseEventHandler(Event_Groupbox_MouseEnter);
         this.MouseLeave += new MouseEventHandler(Event_Groupbox_MouseLeave);


         // Adornment markers added through the ABPDDisplayModifier methods and Display_SearchState
         // are all handled by this object.
         dash = new ABPDDisplayAdornamentsServiceHandler(this, this);
      }

      #endregion

      #region ABPDUnwinder Interface

      /// <summary>
      /// Destructor
      /// </summary>
      ~ABPDConvertableConfigurableGroupBox()
      {
      }

      private ABPDDisplayAdornamentsServiceHandler dash;


      /// <summary>
      /// Unwind our object in an effort to destroy all children with it
      /// </summary>
      public void Unwind()
      {
         List<ABPDUnwinder> TheChildren = new List<ABPDUnwinder>();
         // This box removes itself from its parent first, so it is not collected among the
         // siblings that are unwound below.
         if (Parent is WrapPanel) {
            WrapPanel loWrapPanel = Parent as WrapPanel;

            // Before anything, remove us from the WrapPanel
            loWrapPanel.Children.Remove(this);

            // Read all the children in Parent of Parent WrapPanel
            foreach (UIElement loANDOUIElement in loWrapPanel.Children) {
               if (loANDOUIElement is ABPDUnwinder) {
                  TheChildren.Add(loANDOUIElement as ABPDUnwinder);
               }
            }

            // Remove the WrapPanel from the Parent of Parent StackPanel - if necessary
            if (loWrapPanel.Parent is StackPanel) {
               StackPanel loStackPanel = loWrapPanel.Parent as StackPanel;
               loStackPanel.Children.Remove(loWrapPanel);
               if (loStackPanel.Parent is ABPDConvertableConfigurableGroupBox) {
                  (loStackPanel.Parent as ABPDConvertableConfigurableGroupBox).Unwind();
               }

               // Read all the children in Subsection StackPanel
               foreach (UIElement loANDOUIElement in loStackPanel.Children) {
                  if (loANDOUIElement is ABPDUnwinder) {
                     TheChildren.Add(loANDOUIElement as ABPDUnwinder);
                  }
               }
            }
         } else if (Parent is ABPDSpatialLayoutPanel) {
            ABPDSpatialLayoutPanel loSLP = Parent as ABPDSpatialLayoutPanel;
            loSLP.Children.Remove(this);

            // Read all the children in Parent of Parent WrapPanel
            foreach (UIElement loANDOUIElement in loSLP.Children) {
               if (loANDOUIElement is ABPDUnwinder) {
                  TheChildren.Add(loANDOUIElement as ABPDUnwinder);
               }
            }
         }

         // Remove our content - if it was a child - it now is in the List for deletion
         if (Content is ABPDUnwinder) {
            (Content as ABPDUnwinder).Unwind();
         }
         // base.Content is the internal stack that holds the top and bottom areas. Setting it to
         // null detaches them from this box.
         base.Content = null;

         // The scheme node's link to this control is cleared only if it still points here, so a
         // newer control on that node keeps its link.
         if (SchemeNode != null) {
            if (SchemeNode.Control == this) {
               SchemeNode.Control = null;
            }

            SchemeNode.DataEGO = null;
            SchemeNode.DataElement = null;
            SchemeNode.Owner = null;
         }
         SchemeNode = null;

         // The shared toggle button no longer holds this box.
         btnExpandCollapse.Click -= new RoutedEventHandler(Event_ExpandCollapse_Click);

         // Remove our internal references
         lblTitle = null;
         lblDetail = null;
         AnimatedBorderBrush = null;
         bdr = null;

         // Read the Children of UI elements, remove them and then re-add them into our set

         foreach (UIElement loANDOUIElement in wpHeader.Children) {
            if (loANDOUIElement is ABPDUnwinder) {
               TheChildren.Add(loANDOUIElement as ABPDUnwinder);
            }
         }

         foreach (UIElement loANDOUIElement in wpAreaTop.Children) {
            if (loANDOUIElement is ABPDUnwinder) {
               TheChildren.Add(loANDOUIElement as ABPDUnwinder);
            }
         }

         foreach (UIElement loANDOUIElement in wpAreaBottom.Children) {
            if (loANDOUIElement is ABPDUnwinder) {
               TheChildren.Add(loANDOUIElement as ABPDUnwinder);
            }
         }


         // Collections are emptied before unwinding so that no child is unwound while still
         // attached to one of this box's panels.
         wpHeader.Children.Clear();
         wpAreaTop.Children.Clear();
         wpAreaBottom.Children.Clear();


         // The list may hold the same element twice if it was reached by more than one path, so
         // Unwind can run more than once on one object.
         foreach (ABPDUnwinder loUnwinder in TheChildren) {
            loUnwinder.Unwind();
         }
         TheChildren.Clear();
      }


      #endregion

      #region ABPDConvertableConfigurableGroupBox Events

      /// <summary>
      /// Mouse Enter the Groupbox (Outline)
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void Event_Groupbox_MouseEnter(object sender, MouseEventArgs e)
      {
         if (HasBorder) {
            this.BorderBrush = ABPDMediaResources.scbBorder;
            lnFiller.Stroke = ABPDMediaResources.scbBorder;
         }
      }

      /// <summary>
      /// Mouse Leave the Groupbox (Outline)
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void Event_Groupbox_MouseLeave(object sender, MouseEventArgs e)
      {
         if (HasBorder) {
            this.BorderBrush = AnimatedBorderBrush;
            lnFiller.Stroke = AnimatedBorderBrush;
         }
      }

      public bool HighlightOnInteraction { get; set; }

      /// <summary>
      /// Mouse enter the content area
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void Event_AreaTop_MouseEnter(object sender, MouseEventArgs e)
      {
         if (HighlightOnInteraction) {
            // A fresh white brush on each entry lets the fill animation start from white. The
            // previous brush may still be held at light blue.
            bhBackground = new SolidColorBrush(System.Windows.Media.Brushes.White.Color);
            wpAreaTop.Background = bhBackground;
            bhBackground.BeginAnimation(SolidColorBrush.ColorProperty, caBackgroundFill);
         }
      }

      /// <summary>
      /// Mouse leave the content area
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void Event_AreaTop_MouseLeave(object sender, MouseEventArgs e)
      {
         if (HighlightOnInteraction && bhBackground != null) {
            // Uses the brush this box's content area got on its last entry.
            bhBackground.BeginAnimation(SolidColorBrush.ColorProperty, caBackgroundEmpty);
         }
      }

      /// <summary>
      /// Return our content area to the caller
      /// </summary>
      public WrapPanel AreaContent
      {
         get
         {
            return wpAreaTop;
         }
      }
      /// <summary>
      /// Holds the draggable proxies of collapsed child groups.
      /// </summary>
      public WrapPanel AreaCollapsed
      {
         get
         {
            return wpAreaBottom;
         }
      }

      /// <summary>
      /// Set the height of the controlbox once we are loaded
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void Event_Loaded(object sender, RoutedEventArgs e)
      {
         // Height of control box group will always be 
         // the height of the title bar plus a little bit
         if (bdr != null && double.IsNaN(bdr.Height)) {
            // Fixes the header height once, after first layout, at its measured height plus 10.
            // Later adding the 20-high control panel then does not change the header's height.
            bdr.Height = bdr.ActualHeight + 10;
         }
      }

      /// <summary>
      /// Display the controlbox when moused over
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void Event_Border_MouseEnter(object sender, MouseEventArgs e)
      {
         // Only selectable when nothing selected
         if (ABPDGBActiveControlPanel == null) {
            // The shared panel can have only one parent. It is detached from the header that
            // showed it last before it can be added to this header.
            if (PreviousControlPanelPanel != null) {
               PreviousControlPanelPanel.Children.Remove(bdrConfigurationControls);
               PreviousControlPanelPanel = null;
            }

            lblTitle.BeginAnimation(OpacityProperty, daTitleToIntensify);
            AnimatedBorderBrush.BeginAnimation(Brush.OpacityProperty, daBorderToIntensify);
            ABPDGBActiveControlPanel = this;

            bdrConfigurationControls.Opacity = 1;
            bdrConfigurationControls.Width = 0;
            bdrConfigurationControls.Height = 0;

            if (IsCollapsible) {
               // Check if our 2d toggle is set incorrectly and if it so, toggle it
               if (IsCollapsed != btnExpandCollapse.ToggleState) btnExpandCollapse.Toggle();

               // The panel is added only for collapsible boxes, but this box still becomes the
               // active one either way.
               wpHeader.Children.Add(bdrConfigurationControls);

               bdrConfigurationControls.BeginAnimation(WidthProperty, daControlPanelExpandWidth);
               bdrConfigurationControls.BeginAnimation(HeightProperty, daControlPanelExpandHeight);
            }
         }
      }

      /// <summary>
      /// Remove the controlbox when the user moves the mouse away
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void Event_Border_MouseLeave(object sender, MouseEventArgs e)
      {
         bdrConfigurationControls.BeginAnimation(WidthProperty, daControlPanelContractWidth);
         bdrConfigurationControls.BeginAnimation(HeightProperty, daControlPanelContractHeight);

         lblTitle.BeginAnimation(OpacityProperty, daTitleToFade);
         AnimatedBorderBrush.BeginAnimation(Brush.OpacityProperty, daBorderToFade);

         // The panel stays in this header while the contract animation runs. It is detached on the
         // next mouse enter on any box.
         PreviousControlPanelPanel = wpHeader;

         // Clearing this allows the next header the mouse enters to take the control panel.
         ABPDGBActiveControlPanel = null;
      }

      public void SetTitle(string sTitle)
      {
         lblTitle.Content = sTitle;
         // The labels are added only on the first call. Later calls change just the text, and the
         // filler line is removed once a title exists.
         if (!wpHeader.Children.Contains(lblTitle)) {
            wpHeader.Children.Add(lblTitle);
            wpHeader.Children.Add(lblDetail);
         }
         if(wpHeader.Children.Contains(lnFiller)) {
            wpHeader.Children.Remove(lnFiller);
         }
      }

      /// <summary>
      /// On toggle meaning the user has pressed the toggle to indicate
      /// that he wants to show or hide the desired group
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void Event_ExpandCollapse_Click(object sender, RoutedEventArgs e)
      {
         // The toggle button is one static instance shared by every box, and each box subscribes
         // to its Click. The target is therefore taken from static state, falling back to the box
         // whose control panel is showing.
         if (ABPDActiveExpandCollapse == null) {
            // If we aren't editing another group, then we are referring to our control panel's
            ABPDActiveExpandCollapse = ABPDGBActiveControlPanel;
         }


         if (ABPDActiveExpandCollapse != null) {
            if (ABPDActiveExpandCollapse.IsCollapsed) {
               ABPDActiveExpandCollapse.PerformExpanse();
               e.Handled = true;
            } else {
               ABPDActiveExpandCollapse.PerformCollpase();
               e.Handled = true;
            }
         }
      }

      /// <summary>
      /// Method for no animation expansion at load time
      /// </summary>
      public void PerformNoAnimationExpanse()
      {
         // Stop any running or held size animation before clearing the values, otherwise the
         // animated values would override the cleared ones.
         this.BeginAnimation(WidthProperty, null);
         this.BeginAnimation(HeightProperty, null);

         // Grid.WidthProperty and Grid.HeightProperty are the same FrameworkElement properties, so
         // this restores Auto sizing.
         this.ClearValue(Grid.WidthProperty);
         this.ClearValue(Grid.HeightProperty);

         IsCollapsed = false;

         // Clears the stored collapsed state so the box is not collapsed again on the next load.
         ConfiguratorManager.UnsetCollpased(Name, OperationID, SectionID, SubsectionID, GroupID, GroupIndex);
         ABPDGroupProxy = null;
      }

      /// <summary>
      /// Method for performing expansion on a controlbox
      /// </summary>
      public void PerformExpanse()
      {
         // Expansion targets come from the size recorded at collapse time. Calling this without a
         // prior collapse animates towards whatever these properties hold.
         daGroupExpandHeight.To = OriginalHeight;
         daGroupExpandWidth.To = OrigianlWidth;

         ABPDUitlities.Display_ExpandingCollapsing(this);

         // Starting both dimensions from zero makes the box grow out of nothing instead of from
         // its collapsed size.
         Width = 0;
         Height= 0;

         BeginAnimation(WidthProperty, daGroupExpandWidth);
         BeginAnimation(HeightProperty, daGroupExpandHeight);

         // Both flags must be set before either completion handler runs, because the shared target
         // is released only after both are false.
         PerformingExpansionWidth = true;
         PerformingExpansionHeight = true;
         IsCollapsed = false;

         ConfiguratorManager.UnsetCollpased(Name, OperationID, SectionID, SubsectionID, GroupID, GroupIndex);

         // Dropping the proxy reference here does not remove the proxy from the parent's collapsed
         // area.
         ABPDGroupProxy = null;
      }

      /// <summary>
      /// Collapse this controlbox
      /// </summary>
      public void PerformCollpase()
      {
         IsCollapsed = true;

         // These are used by the proxies
         daGroupContractWidth.To = wpHeader.ActualWidth + 20;
         // Pin the current auto size as local values so the contract animations, which have no
         // From, start at the real size. Auto size is NaN and cannot be animated.
         Width = ActualWidth;
         Height = ActualHeight;
         
         // Recorded here so PerformExpanse can animate back to this size and the configuration
         // manager can store it.
         OrigianlWidth = ActualWidth;
         OriginalHeight = ActualHeight;
         
         BeginAnimation(WidthProperty, daGroupContractWidth);
         BeginAnimation(HeightProperty, daGroupContractHeight);

         ABPDUitlities.Display_ExpandingCollapsing(this);

         // Persists the collapsed state together with the size it must return to.
         ConfiguratorManager.SetCollpased(Name, OperationID, SectionID, SubsectionID, GroupID, GroupIndex, OrigianlWidth, OriginalHeight);
      }


      /// <summary>
      /// Handle the width expansion animation complete
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private static void Event_GroupExpandWidth_Completed(object sender, EventArgs e)
      {
         // Remove the held animation first, then clear the local value, so the width returns to
         // layout-driven Auto. With only ClearValue, the animation's held end value would still
         // win.
         ABPDActiveExpandCollapse.BeginAnimation(WidthProperty, null);
         ABPDActiveExpandCollapse.ClearValue(WidthProperty);

         PerformingExpansionWidth = false;

         // The active box is released only after both width and height finished, so the other
         // handler can still reach it.
         if (!PerformingExpansionWidth && !PerformingExpansionHeight) {
            ABPDActiveExpandCollapse = null;
         }
      }

      /// <summary>
      /// Handle the Height expansion animation complete
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private static void Event_GroupExpandHeight_Completed(object sender, EventArgs e)
      {
         ABPDActiveExpandCollapse.BeginAnimation(HeightProperty, null);
         ABPDActiveExpandCollapse.ClearValue(HeightProperty);

         PerformingExpansionHeight = false;

         if (!PerformingExpansionWidth && !PerformingExpansionHeight) {
            ABPDActiveExpandCollapse = null;
         }
      }

      /// <summary>
      /// When our temporary outline animation is complete, make the group disappear
      /// and build our collapsed controlbox and fade in
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private static void Event_GroupContractHeight_Completed(object sender, EventArgs e)
      {
         // The static handler only knows which box to finish through ABPDActiveExpandCollapse.
         // That property must still point at the collapsing box when the animation completes.
         ABPDActiveExpandCollapse.Display_Collapsed(true);
      }

      private static void Event_GroupContractWidth_Completed(object sender, EventArgs e)
      {
      }

      #endregion

      #region ABPDConvertableConfigurableGroupBox Methods

      /// <summary>
      /// When we contract, get the draggable proxy, animate and then display it
      /// </summary>
      public ABPDGroupProxy ABPDGroupProxy { get; set; } = null;
      public void Display_Collapsed(bool bShowAnimation)
      {
         ABPDConvertableConfigurableGroupBox gbParent = null; //Our parent convertable configurable groupbox

         // Find ourselves and look esplicitly for our parent convertable control
         if (Parent != null) {
            Panel SeekParentConvertableConfigurableGroupBox = (Panel)Parent;
            // Walk up through the enclosing panels until the next ancestor is a convertable group
            // box or the top is reached. Every ancestor before that point is cast to Panel, so a
            // non-Panel ancestor in between throws InvalidCastException.
            while (SeekParentConvertableConfigurableGroupBox.Parent != null && !(SeekParentConvertableConfigurableGroupBox.Parent is ABPDConvertableConfigurableGroupBox)) {
               SeekParentConvertableConfigurableGroupBox = (Panel)SeekParentConvertableConfigurableGroupBox.Parent;
            }
            gbParent = SeekParentConvertableConfigurableGroupBox.Parent as ABPDConvertableConfigurableGroupBox;
         }

         if (gbParent != null) {
            // Create and add our proxy to our parent
            ABPDGroupProxy loProxy = new ABPDGroupProxy(this);
            ABPDGroupProxy = loProxy;
            gbParent.AreaCollapsed.Children.Add(loProxy);
            if (bShowAnimation) {
               ABPDUitlities.Display_ExpandingCollapsing(loProxy);
            }

            // The box is hidden only when a proxy was placed in a parent group. A box with no
            // convertable ancestor stays visible even though it is marked collapsed.
            Visibility = Visibility.Collapsed;
         }

         // Releases the shared expand/collapse target, so the next click acts on whichever box
         // currently shows the control panel.
         ABPDActiveExpandCollapse = null;
      }

      #endregion

      #region ABPDControl perspective
      public void Display_SearchState()
      {
         dash.ABPDDisplayModifier_Add(Adornments.Search);
      }
      public int OperationID { get; set; }
      public int SectionID { get; set; }
      public int SubsectionID { get; set; }
      public int GroupID { get; set; }
      public int GroupIndex { get; set; }
      #endregion

      #region ABPDDisplayModifier Interface
      public void ABPDDisplayModifier_Add(Adornments a, DataElement de, int nPageIndex, int nRowIndex)
      {
         dash.ABPDDisplayModifier_Add(a);
      }

      public void ABPDDisplayModifier_Remove(Adornments a, DataElement de, int nPageIndex, int nRowIndex)
      {
         dash.ABPDDisplayModifier_Remove(a);
      }

      public void ABPDDisplayModifier_Clear(DataElement de, int nPageIndex, int nRowIndex)
      {
         dash.ABPDDisplayModifier_Clear();
      }
      #endregion

      /// <summary>
      /// Content of the groupbox is placed into the content area
      /// </summary>
      public new object Content
      {
         get
         {
            // Returns null while the top area is empty.
            if (wpAreaTop.Children.Count > 0) {
               return wpAreaTop.Children[0];
            }
            return null;
         }
         set
         {
            // Each assignment appends another element to the top area, while the getter returns
            // only the first one. Assigning null fails when the element is added.
            wpAreaTop.Children.Add((UIElement)value);
         }
      }
   }
}
