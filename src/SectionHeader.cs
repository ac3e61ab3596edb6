/*
 * Builds the header row shown on each section expander: a rounded border holding an image, the
 * section name, a short line, collapsible error and warning trees, a summary label and a long
 * trailing line. Error_Add and Warning_Add each create a root tree item on first use. The root
 * carries a count caption, and the badge that holds it replaces the "No errors or warnings"
 * summary. The clear methods hide the badge and discard the root. The background brush stored at
 * construction is swapped for a rollover brush on mouse enter and restored on leave; the selected
 * and unselected states replace the stored brush. Error entries carry their DataElement in Tag, so
 * clicking one brings that element's control into view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Collections.Generic;
using System.Windows.Shapes;
using System.Windows.Input;

using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
    class ABPDSectionHeader : Border, ABPDUnwinder
    {
        /// <summary>
        /// Tracks the expand state of the errors root through its Expanded and Collapsed handlers,
        /// so a root rebuilt after Errors_Clear opens the same way the user last left it.
        /// </summary>
        private bool bErrorExpanded = false;
        private TreeViewItem tviRootErrors = null;
        private bool bWarningsExpanded = false;
        TreeViewItem tviRootWarnings = null;

        public ABPDExpander ABPDExpander { get; set; }

        /// <summary>
        /// Brush that mouse leave restores; set at construction and replaced by
        /// Display_SelectedState and Display_UnselectedState.
        /// </summary>
        private Brush bhOriginalBackground { get; set; }

        StackPanel sp = new StackPanel();
        Label lSectionName = new Label();
        Label lSummaryText = new Label();
        Line ln1 = new Line();
        Line ln2 = new Line();
        TreeView tvErrors = new TreeView();
        TreeView tvWarnings = new TreeView();
        Border bdrSummary = new Border();
        Border bdrWarning = new Border();
        Border bdrError = new Border();

        public ABPDSectionHeader(ABPDExpander ABPDExpanderArg, String sSectionName, Image img, bool bUseLightSet)
        {
            this.ABPDExpander = ABPDExpanderArg;
            sp.Orientation = Orientation.Horizontal;
            img.Margin = new Thickness(2, 0, 2, 0);
            sp.Children.Add(img);

            lSectionName = new Label();
            lSectionName.Content = sSectionName;
            lSectionName.Foreground = ABPDMediaResources.scbHeaderForeground;

            this.CornerRadius = new CornerRadius(5);
            // The light set uses the fixed enabled-subsection brush; otherwise the header takes
            // whatever ABPDMediaResources.GetNextGradientBrush returns.
            if (bUseLightSet)
            {
                this.Background = this.bhOriginalBackground = ABPDMediaResources.lgbSubsectionEnabled;
            }
            else
            {
                this.Background = this.bhOriginalBackground = ABPDMediaResources.GetNextGradientBrush();
            }
            this.MouseEnter += new System.Windows.Input.MouseEventHandler(ABPDSectionHeader_MouseEnter);
            this.MouseLeave += new System.Windows.Input.MouseEventHandler(ABPDSectionHeader_MouseLeave);
            
            lSectionName.Padding = new Thickness(0, 5, 3, 5);
            lSectionName.Opacity = 1;
            lSectionName.VerticalAlignment = VerticalAlignment.Center;
            sp.Children.Add(lSectionName);

            // First Line
            ln1.Stroke = ABPDMediaResources.scbHeaderForeground;
            ln1.HorizontalAlignment = HorizontalAlignment.Stretch;
            ln1.VerticalAlignment = VerticalAlignment.Center;
            // ln1 is a short connector running from x 1 to x 7 between the name and the badges,
            // while ln2 runs from x 1 to x 1500 so it fills the rest of the row.
            ln1.X1 = 1;
            ln1.Y1 = 3;
            ln1.X2 = 7;
            ln1.Y2 = 3;
            sp.Children.Add(ln1);

            tvErrors.BorderBrush = Brushes.Transparent;
            tvErrors.Background = Brushes.Transparent;

            this.bdrError.BorderBrush = ABPDMediaResources.scbHeaderForeground;
            this.bdrError.BorderThickness = new Thickness(1);
            this.bdrError.CornerRadius = new CornerRadius(15);
            // Each badge is a double border: an outer outline around an inner white rounded border
            // that holds the tree. This local variable is reused below for the warnings badge.
            Border bdrEmbeddedError = new Border();
            bdrEmbeddedError.BorderBrush = ABPDMediaResources.scbHeaderForeground;
            bdrEmbeddedError.BorderThickness = new Thickness(1);
            bdrEmbeddedError.CornerRadius = new CornerRadius(15);
            bdrEmbeddedError.Background = Brushes.White;
            bdrEmbeddedError.Child = tvErrors;

            this.bdrError.Child = bdrEmbeddedError;
            // Stays hidden until Error_Add creates the errors root.
            this.bdrError.Visibility = Visibility.Collapsed;
            sp.Children.Add(bdrError);

            // Warnings
            tvWarnings.BorderBrush = Brushes.Transparent;
            tvWarnings.Background = Brushes.Transparent;

            this.bdrWarning.BorderBrush = ABPDMediaResources.scbHeaderForeground;
            this.bdrWarning.BorderThickness = new Thickness(1);
            this.bdrWarning.CornerRadius = new CornerRadius(15);

            bdrEmbeddedError = new Border();
            bdrEmbeddedError.BorderBrush = ABPDMediaResources.scbHeaderForeground;
            bdrEmbeddedError.BorderThickness = new Thickness(1);
            bdrEmbeddedError.CornerRadius = new CornerRadius(15);
            bdrEmbeddedError.Background = Brushes.White;
            bdrEmbeddedError.Child = tvWarnings;

            this.bdrWarning.Child = bdrEmbeddedError;
            this.bdrWarning.Visibility = Visibility.Collapsed;
            sp.Children.Add(bdrWarning);

            

            // Summary
            lSummaryText.Content = " No errors or warnings. ";
            lSummaryText.Foreground = ABPDMediaResources.scbBorder;
            lSummaryText.Opacity = 0.5;
            lSummaryText.Padding = new Thickness(0, 5, 0, 5);
            
            // Foreground is assigned twice; this later header-foreground brush is the one that
            // applies, while the 0.5 opacity remains.
            lSummaryText.Foreground = ABPDMediaResources.scbHeaderForeground;

            this.bdrSummary.BorderBrush = ABPDMediaResources.scbHeaderForeground;
            this.bdrSummary.BorderThickness = new Thickness(1);
            this.bdrSummary.CornerRadius = new CornerRadius(15);

            this.bdrSummary.Child = lSummaryText;
            sp.Children.Add(bdrSummary);

           
            // Second Line
            ln2.Stroke = ABPDMediaResources.scbHeaderForeground;
            ln2.HorizontalAlignment = HorizontalAlignment.Stretch;
            ln2.VerticalAlignment = VerticalAlignment.Center;
            ln2.X1 = 1;
            ln2.Y1 = 3;
            ln2.X2 = 1500;
            ln2.Y2 = 3;
            sp.Children.Add(ln2);

            Child = sp;
        }

        /// <summary>
        /// Restores the background stored at construction or by the last selected/unselected state.
        /// </summary>
        void ABPDSectionHeader_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Background = bhOriginalBackground;
        }

        void ABPDSectionHeader_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Background = ABPDMediaResources.lgbSectionRollover;
        }

        /// <summary>
        /// Setting this changes the error wording and recolours scbError and ogbeError, which are
        /// reached through the ABPDMediaResources type. The colour therefore changes for everything
        /// using those brushes, not just this header. An existing errors caption keeps its old
        /// wording until the next Error_Add rewrites it.
        /// </summary>
        private Boolean bRequiredState;
        private string sErrorTerm = "Required";
        public Boolean RequiredState
        {
            get
            {
                return this.bRequiredState;
            }
            set
            {
                this.bRequiredState = value;
                if (bRequiredState)
                {
                    this.sErrorTerm = "Required";
                    ABPDMediaResources.scbError.Color = ABPDMediaResources.clrRequired;
                    ABPDMediaResources.ogbeError.Color = ABPDMediaResources.clrRequired;
                }
                else
                {
                    this.sErrorTerm = "Error";
                    ABPDMediaResources.scbError.Color = ABPDMediaResources.clrError;
                    ABPDMediaResources.ogbeError.Color = ABPDMediaResources.clrError;
                }
            }
        }

        /// <summary>
        /// Removes the root from the tree and empties it, so the next Error_Add builds a fresh root
        /// and restarts the count at 1.
        /// </summary>
        public void Errors_Clear()
        {
            this.bdrError.Visibility = Visibility.Collapsed;
            this.tvErrors.Items.Clear();
            if(null != this.tviRootErrors)
            { 
                this.tviRootErrors.Items.Clear();
                this.tviRootErrors = null;
            }
        }

        public void Warnings_Clear()
        {
            this.bdrWarning.Visibility = Visibility.Collapsed;
            this.tvWarnings.Items.Clear();
            if(null != this.tviRootWarnings)
            { 
                this.tviRootWarnings.Items.Clear();
                this.tviRootWarnings = null;
            }
        }

        /// <summary>
        /// Requires at least one added error (the root is non-null) and nIndex below Errors_Count.
        /// Entries come back in the order they were added.
        /// </summary>
        public DataElement Errors_Entry(int nIndex)
        {
            return (DataElement)((ABPDErrorTreeViewItem)this.tviRootErrors.Items[nIndex]).Tag;
        }

        /// <summary>
        /// Counts only the entries under the root; it is 0 before the first add and after
        /// Errors_Clear.
        /// </summary>
        public int Errors_Count
        {
            get
            {
                if (null != this.tviRootErrors)
                {
                    return this.tviRootErrors.Items.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        public void Error_Add(String sErrorMessage, DataElement de)
        {
            // When GlobalValue.NotShowError is set, nothing is added and Errors_Count is left
            // unchanged.
            if (GlobalValue.NotShowError)
            {
                return;
            }
            // The root is created lazily on the first error. Creating it shows the error badge and
            // collapses the summary label.
            if (null == this.tviRootErrors)
            {
                this.tviRootErrors = new TreeViewItem();
                this.tviRootErrors.Foreground = ABPDMediaResources.scbError;
                this.tviRootErrors.Padding = new Thickness(0);
                this.tvErrors.Items.Add(this.tviRootErrors);
                this.tviRootErrors.IsExpanded = this.bErrorExpanded;
                this.tviRootErrors.Expanded += delegate { this.bErrorExpanded = true; };
                this.tviRootErrors.Collapsed += delegate { this.bErrorExpanded = false; };

                this.bdrError.Visibility = Visibility.Visible;
                this.bdrSummary.Visibility = Visibility.Collapsed;
            }
            ABPDErrorTreeViewItem tvi = new ABPDErrorTreeViewItem();

            Label lContent = new Label();
            // Substring(1) drops the first character of the message, so a null message or an empty
            // string throws here.
            lContent.Content = sErrorMessage.Substring(1);
            lContent.Foreground = ABPDMediaResources.scbError;
            lContent.Padding = new Thickness(0);
            lContent.Margin = new Thickness(0);

            tvi.Header = lContent;
            // The tag lets ABPDErrorTreeViewItem find the element when the entry is clicked.
            tvi.Tag = de;
            this.tviRootErrors.Items.Add(tvi);

            // Caption examples: with 1 entry it reads "1 Required" or "1 Error". With 3 entries in
            // required state it reads "3 Required", and otherwise "3 Errors"; the required wording
            // is never pluralised.
            if (1 == this.tviRootErrors.Items.Count)
            {
                this.tviRootErrors.Header = "1 " + sErrorTerm;
            }
            else if (this.bRequiredState)
            {
                this.tviRootErrors.Header = this.tviRootErrors.Items.Count + " " + sErrorTerm;
            }
            else
            {
                this.tviRootErrors.Header = this.tviRootErrors.Items.Count + " " + sErrorTerm + "s";
            }
        }

        public void Warning_Add(String sWarningMessage, DataElement de)
        {
            if (GlobalValue.NotShowError)
            {
                return;
            }
            // As with errors, the first warning creates the root, shows the warning badge and
            // hides the summary.
            if (null == this.tviRootWarnings)
            {
                this.tviRootWarnings = new TreeViewItem();
                this.tviRootWarnings.Foreground = ABPDMediaResources.scbWarning;
                this.tviRootWarnings.Padding = new Thickness(0);
                this.tvWarnings.Items.Add(tviRootWarnings);
                this.tviRootWarnings.IsExpanded = this.bWarningsExpanded;

                this.bdrWarning.Visibility = Visibility.Visible;
                this.bdrSummary.Visibility = Visibility.Collapsed;
            }
            // Warning entries are plain tree items with a string header, so unlike errors they
            // carry no click handling.
            TreeViewItem tvi = new TreeViewItem();
            tvi.Header = sWarningMessage.Substring(1);
            tvi.Foreground = ABPDMediaResources.scbWarning;
            tvi.Tag = de;
            tvi.Margin = new Thickness(0);
            tvi.Padding = new Thickness(0);
            this.tviRootWarnings.Items.Add(tvi);

            // Caption examples: 1 entry reads "1 Warning" and 4 entries read "4 Warnings".
            if (1 == this.tviRootWarnings.Items.Count)
            {
                this.tviRootWarnings.Header = "1 Warning";
            }
            else
            {
                this.tviRootWarnings.Header = this.tviRootWarnings.Items.Count + " Warnings";
            }
        }
        
        /// <summary>
        /// Exposes the first line and the summary border so code outside this class can restyle or
        /// reposition them.
        /// </summary>
        public Line HeaderLine1 { get { return ln1; } }
        public Border Summary { get { return bdrSummary; } }


        /// <summary>
        /// Also replaces bhOriginalBackground, so mouse leave restores the disabled brush rather
        /// than the construction brush.
        /// </summary>
        public void Display_UnselectedState()
        {
            this.lSectionName.Foreground = ABPDMediaResources.scbSubHeaderDisabled;
            this.lSectionName.FontStyle = FontStyles.Oblique;

            this.ln1.Stroke = this.ln2.Stroke = ABPDMediaResources.scbSubHeaderDisabled;
            this.Background = bhOriginalBackground = ABPDMediaResources.lgbSubsectionDisabled;
        }

        /// <summary>
        /// Mirror of Display_UnselectedState: the name goes back to normal style, and the enabled
        /// brush becomes the restore target for mouse leave.
        /// </summary>
        public void Display_SelectedState()
        {
            this.lSectionName.Foreground = ABPDMediaResources.scbSubHeaderForeground;
            this.lSectionName.FontStyle = FontStyles.Normal;

            this.ln1.Stroke = this.ln2.Stroke = ABPDMediaResources.scbSubHeaderForeground;
            this.Background = bhOriginalBackground = ABPDMediaResources.lgbSubsectionEnabled;
        }

       
        ~ABPDSectionHeader()
        {
        }

        /// <summary>
        /// If the parent is an ABPDExpander, this header is first detached from it, so the
        /// expander's Unwind does not call back into this method, and then the expander is unwound.
        /// If that expander sits in an ABPDSpatialLayoutPanel, it is removed and the remaining
        /// unwinder siblings are collected. They are unwound after this header's row is cleared.
        /// </summary>
        void ABPDUnwinder.Unwind()
        {
            List<ABPDUnwinder> lstUnwinders = new List<ABPDUnwinder>();
            if (Parent is ABPDExpander)
            {
                ABPDExpander ABPDExpander = Parent as ABPDExpander;
                if (ABPDExpander.Header == this)
                {
                    ABPDExpander.Header = null;
                }
                ((ABPDUnwinder)(ABPDExpander)).Unwind();

                if (ABPDExpander.Parent is ABPDSpatialLayoutPanel)
                {
                    ABPDSpatialLayoutPanel s =  ABPDExpander.Parent as ABPDSpatialLayoutPanel;
                    s.Children.Remove(ABPDExpander);
                    foreach (UIElement uie in s.Children)
                    {
                        if (uie is ABPDUnwinder)
                        {
                            lstUnwinders.Add(uie as ABPDUnwinder);
                        }
                    }
                }
            }

            sp.Children.Clear();
            this.Child = null;

            foreach (ABPDUnwinder unwinder in lstUnwinders)
            {
                unwinder.Unwind();
            }
        }
    }
    /// <summary>
    /// Error entry whose Tag must be a DataElement with a SchemeNode; Error_Add sets it to the
    /// element passed in.
    /// </summary>
    public class ABPDErrorTreeViewItem : TreeViewItem
    {
        public ABPDErrorTreeViewItem()
        {
            this.PreviewMouseDown += new MouseButtonEventHandler(ABPDErrorTreeViewItem_PreviewMouseDown);
        }

        /// <summary>
        /// PreviewMouseDown tunnels, so this runs before the item handles the click itself. It
        /// first restores and expands the node's path into view. A grid control then gets a Search
        /// adornment for the element with -1 and -1; any other control gets the find-error display.
        /// </summary>
        private void ABPDErrorTreeViewItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ABPDUitlities.RestoreExpandAndBringIntoView(((DataElement)this.Tag).SchemeNode);
            if (((DataElement)this.Tag).SchemeNode.Control is ABPDGridControl)
            {
                ((ABPDGridControl)((DataElement)this.Tag).SchemeNode.Control).ABPDDisplayModifier_Add(Adornments.Search, (DataElement)this.Tag, -1, -1);
            }
            else
            {
                ABPDUitlities.Display_FindErrorState(((DataElement)this.Tag).SchemeNode.Control);
            }
        }
    }
}
