/*
 * Wraps one configurator section in a WPF Expander. Its header is an ABPDSectionHeader, and its
 * content is an ABPDConvertableConfigurableGroupBox that takes section controls through
 * AddSectionContent. When the section expands or collapses, it reports its name, the operation ID
 * and one-based section and subsection IDs to the form's ConfiguratorManager. Size changes ask the
 * form to recalculate its scrollable region. Enabling and disabling through the command-control
 * interface set the expansion, the container's IsEnabled and the header's selected look, then pass
 * the call on to the control of the given data element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using System.Collections.Generic;

using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
    class ABPDExpander : Expander, ABPDCommandControlInterface, ABPDUnwinder
    {
        private ClientWPFForm ouicwpff;
        public string Name { get; set; }
        public int SectionID { get; set; }
        public int SubsectionID{ get; set; }

        public ABPDExpander(ClientWPFForm ouicwpffArg, String sSectionName, Image img, int nSectionIndex, int nSubsectionIndex, bool bUseLightSet)
        {
            // IDs are stored one-based, so section index 0 becomes SectionID 1, while the group
            // box below still receives the zero-based indexes.
            SectionID = nSectionIndex + 1;
            SubsectionID = nSubsectionIndex + 1;
            this.ouicwpff = ouicwpffArg;
            Name = sSectionName;
            Header = new ABPDSectionHeader(this, " " + sSectionName, img, bUseLightSet);
            this.SizeChanged += new System.Windows.SizeChangedEventHandler(BatchPlusExpander_SizeChanged);

            // Content and GroupsContainer refer to the same group box, built with null and zero
            // arguments plus the zero-based section and subsection indexes.
            this.Content = GroupsContainer = new ABPDConvertableConfigurableGroupBox(
                null,
                0,
                0, 
                0,
                nSectionIndex,
                nSubsectionIndex);
            GroupsContainer.Background = Brushes.White; 

            this.GotFocus += new RoutedEventHandler(ABPDExpander_GotFocus);
            this.LostFocus += new RoutedEventHandler(ABPDExpander_LostFocus);

            this.Expanded += ABPDExpander_Expanded;
            this.Collapsed += ABPDExpander_Collapsed;
        }

        /// <summary>
        /// Expanded and Collapsed are bubbling routed events, so marking them handled keeps
        /// enclosing elements' handlers from also reacting to this section's toggle.
        /// </summary>
        void ABPDExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            // The collapse call passes four trailing zeros and the expand call passes two; apart
            // from that, both identify the section the same way.
            ouicwpff.ConfiguratorManager.SetCollpased(this.Name, this.ouicwpff.DOP.OperationID, SectionID, SubsectionID, 0, 0, 0, 0);
            e.Handled = true;
        }

        void ABPDExpander_Expanded(object sender, RoutedEventArgs e)
        {
            ouicwpff.ConfiguratorManager.UnsetCollpased(this.Name, this.ouicwpff.DOP.OperationID, SectionID, SubsectionID, 0, 0);
            e.Handled = true;
        }

        /// <summary>
        /// Focus is shown on the header only; the content area is not restyled.
        /// </summary>
        private void ABPDExpander_GotFocus(object sender, RoutedEventArgs e)
        {
            ABPDUitlities.Display_FocusState((UIElement)this.Header);
        }

        private void ABPDExpander_LostFocus(object sender, RoutedEventArgs e)
        {
            ABPDUitlities.Display_NormalState((UIElement)this.Header);
        }

        public ABPDSectionHeader SectionHeader
        {
            get { return (ABPDSectionHeader) Header; }
        }

        public ABPDConvertableConfigurableGroupBox GroupsContainer { get; private set; }

        private void BatchPlusExpander_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.ouicwpff.Form_ReclaculateScrollableRegion();
        }

        public void AddSectionContent(UIElement uie)
        {
          this.GroupsContainer.AreaContent.Children.Add(uie);
        }

        /// <summary>
        /// Returned by reference through SummaryRollCallElements, so callers add to this list
        /// directly; Unwind clears it.
        /// </summary>
        private List<DataElement> lstdeRegisteredForSummryRollcall = new List<DataElement>();
        public List<DataElement> SummaryRollCallElements
        {
            get { return lstdeRegisteredForSummryRollcall; }
        }

        /// <summary>
        /// A section holds no value of its own, so this always returns false; the row members below
        /// return fixed results (-1 rows, index 0).
        /// </summary>
        public bool CCISetValue(String sNewValue)
        {
            return false;
        }

        public void CCISetExclusionList(List<String> lstExclusions)
        {
        }

        /// <summary>
        /// It expands and restyles only when the container is currently disabled, so repeated
        /// enable calls don't reopen a section the user has collapsed. After that, the element's
        /// own control is enabled if it implements the interface; a null element skips that step.
        /// </summary>
        public void CCISetToEnabled(DataElement de)
        {
            if (!this.GroupsContainer.IsEnabled)
            {
                this.IsExpanded = true;
                this.GroupsContainer.IsEnabled = true;
                this.SectionHeader.Display_SelectedState();
            }

            if (null != de)
            {
                ABPDCommandControlInterface ccider = de.SchemeNode.Control as ABPDCommandControlInterface;
                if (null != ccider)
                {
                    ccider.CCISetToEnabled(de);
                }
            }
        }

        public bool CCIIsEnabled()
        {
            return this.GroupsContainer.IsEnabled;
        }

        /// <summary>
        /// Unlike enabling, this collapses and restyles every time, whatever the current state.
        /// </summary>
        public void CCISetToDisabled(DataElement de)
        {
            this.IsExpanded = false;
            this.GroupsContainer.IsEnabled = false;
            this.SectionHeader.Display_UnselectedState();

            if (null != de)
            {
                ABPDCommandControlInterface ccider = de.SchemeNode.Control as ABPDCommandControlInterface;
                if (null != ccider)
                {
                    ccider.CCISetToDisabled(de);
                }
            }
        }

        public void CCISetSourceListDataElement(DataElement deTarget, DataElement deSourceList)
        {
        }

        public void CCISetMaximumNumberOfRows(String sMaximumNumberOfRows)
        {
        }

        public void CCISetMinimumNumberOfRows(String sMinimumNumberOfRows)
        {
        }

        public int CCIGetNumberOfRows()
        {
            return -1;
        }

        public int CCIGetCurrentIndex()
        {
            return 0;
        }

        ~ABPDExpander()
        {
        }

        /// <summary>
        /// Order matters here. It detaches from a StackPanel parent, collects that panel's
        /// remaining unwinder children and clears it. It then unwinds the header and the content
        /// and drops its references. The collected siblings are unwound last, so tearing down any
        /// one member tears down the whole panel.
        /// </summary>
        void ABPDUnwinder.Unwind()
        {
            List<ABPDUnwinder> lstUnwinders = new List<ABPDUnwinder>();
            if (Parent is StackPanel)
            {
                StackPanel sp = Parent as StackPanel;
                sp.Children.Remove(this);
                foreach (UIElement uie in sp.Children)
                {
                    if (uie is ABPDUnwinder)
                    {
                        lstUnwinders.Add(uie as ABPDUnwinder);
                    }
                }
                sp.Children.Clear();
            }

            // The header's own Unwind sets this expander's Header to null before calling back into
            // this method, so that nested call skips this branch.
            if (Header is ABPDUnwinder)
            {
                (Header as ABPDUnwinder).Unwind();
            }
            Header = null;
            OpacityMask = null;

            if (Content is ABPDUnwinder)
            {
                (Content as ABPDUnwinder).Unwind();
            }
            Content = null;

            this.ouicwpff = null;
            this.lstdeRegisteredForSummryRollcall.Clear();

            if (null != this.GroupsContainer)
                this.GroupsContainer.Unwind();
            this.GroupsContainer = null;

            foreach (ABPDUnwinder unwinder in lstUnwinders)
            {
                unwinder.Unwind();
            }
            lstUnwinders.Clear();
        }
    }
}
