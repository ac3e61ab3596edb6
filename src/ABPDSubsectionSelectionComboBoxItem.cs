/*
 * One choice in a subsection combo box, tied to the SchemeNode of a section and to the other
 * choices in AssociatedSubsections. Selecting it collapses and disables every associated section
 * and clears its stored value. It then writes this item's Value into its own element, expands its
 * section and revalidates the form. Enabling walks the section's node tree: copy and
 * utility-loader controls follow the new state directly, while field controls are enabled only
 * where all their predicates are selected. The combo box sets UpdateDataStateToLoaded around a
 * programmatic selection, so the value is flagged as loaded rather than user-entered.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using BelneLia.BatchPlus.Operations;
using BelneLia.BatchPlus.Operations.UserInterface;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.ApplicationABPD;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
    public class ABPDSubsectionSelectionComboBoxItem : ComboBoxItem, ABPDUnwinder
    {
        #region Get - Set
        private SchemeNode SchemeNode {get; set;}
        public Boolean UpdateDataStateToLoaded { get; set; }
        /// <summary>
        /// The other choices of the same selection; the list may also hold this item, which Unwind
        /// removes before recursing.
        /// </summary>
        public List<ABPDSubsectionSelectionComboBoxItem> AssociatedSubsections { get; set; }
        /// <summary>
        /// Written into the node's DataElement when this item is selected, and compared with it to
        /// restore a saved choice.
        /// </summary>
        public String Value { get; set; }
        #endregion

        #region Constructor

        public ABPDSubsectionSelectionComboBoxItem(SchemeNode sn)
        {
            SchemeNode = sn;

            this.Selected += new RoutedEventHandler(Event_Selected);
        }

        /// <summary>
        /// Shows or hides the section. An ABPDExpander node is expanded or collapsed, its groups
        /// container is enabled to match, and its header is drawn selected or unselected. Then the
        /// node and every node below it are switched by RecursiveDecentSetState. A null node does
        /// nothing.
        /// </summary>
        public void SetExpandedState(Boolean bState)
        {
            if (SchemeNode == null) { return; }

            ABPDExpander abpdExpander = SchemeNode.Control as ABPDExpander;
            if (abpdExpander != null) 
            {
                abpdExpander.IsExpanded = bState;
                abpdExpander.GroupsContainer.IsEnabled = bState;

                if (bState) { abpdExpander.SectionHeader.Display_SelectedState(); }
                else { abpdExpander.SectionHeader.Display_UnselectedState(); }
            }

            RecursiveDecentSetState(SchemeNode, bState);
        }

        /// <summary>
        /// Visits the node and then each child, depth-first. When disabling, copy-values,
        /// utility-loader and data-bound controls are all disabled. When enabling, copy-values and
        /// utility-loader controls are enabled outright, but a field is enabled only if
        /// AllPredicatesSelected; for example, a text box that depends on an unselected radio
        /// option stays disabled when its section is reopened. Nodes with neither kind of control
        /// nor a data element are left unchanged.
        /// </summary>
        private void RecursiveDecentSetState(SchemeNode sn, Boolean bState)
        {
            if (bState == true)
            {
                if (sn.Control is ABPDCopyValues ||
                    sn.Control is ABPDUtilityLoader)
                {
                    sn.Control.IsEnabled = bState;
                }
                else if (sn.DataElement != null)
                {
                    if (sn.DataElement.AllPredicatesSelected == true)
                    {
                        if (sn.DataElement != null) { SetState(sn.DataElement, bState); }
                    }
                    else { SetState(sn.DataElement, false); }
                }
            }
            else 
            { 
                if (sn.Control is ABPDCopyValues ||
                    sn.Control is ABPDUtilityLoader)
                {
                    sn.Control.IsEnabled = bState;
                }
                else if (sn.DataElement != null) { SetState(sn.DataElement, bState); }
            }

            if (sn.Children != null && sn.Children.Count > 0)
            {
                foreach (SchemeNode child in sn.Children)
                {
                    RecursiveDecentSetState(child, bState);
                }
            }
        }



        /// <summary>
        /// Switches a control like ABPDCheckBox.SetState does, except that the controls of elements
        /// depending on a radio group take their own AllPredicatesSelected instead of bNewState, so
        /// they keep matching the current radio choice.
        /// </summary>
        private void SetState(DataElement de, Boolean bNewState)
        {
            if (de.SchemeNode.Control != null)
            {
                if (de.SchemeNode.Control is ABPDComboBox) { (de.SchemeNode.Control as ABPDComboBox).IsEnabled = bNewState; }
                else if (de.SchemeNode.Control is ABPDTextBox) { (de.SchemeNode.Control as ABPDTextBox).IsEnabled = bNewState; }
                else if (de.SchemeNode.Control is ABPDGridControl) { (de.SchemeNode.Control as ABPDGridControl).IsEnabled = bNewState; }
                else if (de.SchemeNode.Control is ABPDRadioButton)
                {
                    foreach (ABPDRadioButton abpdRadioButton in (de.SchemeNode.Control as ABPDRadioButton).AssociatedButtons)
                    {
                        abpdRadioButton.IsEnabled = bNewState; 

                        foreach (List<DataElement> lcondtitionalDataElements in abpdRadioButton.SchemeNode.DataElement.ConsequentElements.Values)
                        {
                            foreach (DataElement conditionalDataElement in lcondtitionalDataElements)
                            {
                                if (conditionalDataElement.SchemeNode.Control is ABPDComboBox) { (conditionalDataElement.SchemeNode.Control as ABPDComboBox).IsEnabled = conditionalDataElement.AllPredicatesSelected; }
                                else if (conditionalDataElement.SchemeNode.Control is ABPDTextBox) { (conditionalDataElement.SchemeNode.Control as ABPDTextBox).IsEnabled = conditionalDataElement.AllPredicatesSelected; }
                                else if (conditionalDataElement.SchemeNode.Control is ABPDGridControl) { (conditionalDataElement.SchemeNode.Control as ABPDGridControl).IsEnabled = conditionalDataElement.AllPredicatesSelected; }
                                else if (conditionalDataElement.SchemeNode.Control is ABPDRadioButton) { continue; }
                            }
                        }
                    }
                }
                else { de.SchemeNode.Control.IsEnabled = bNewState; }
            }
        }
        #endregion

        /// <summary>
        /// Runs whenever this item becomes selected, whether the user picks it or the combo box
        /// restores a saved value.
        /// </summary>
        private void Event_Selected(Object sender, RoutedEventArgs e)
        {
            ClientWPFForm cwpff = null;

            // Foreach associated group - deselect, display and clear
            foreach (ABPDSubsectionSelectionComboBoxItem sscbi in AssociatedSubsections)
            {
                // Set only when the cleared element held a user value, so only sections the user
                // had edited send an edit notification and revalidate.
                Boolean bDataUpdated = false;

                sscbi.SetExpandedState(false);

                if (sscbi.SchemeNode != null)
                {
                                     
                    // Keeps the form of the first associated node found; it is used at the end
                    // when this item's own node has no control.
                    if (cwpff == null) { cwpff = sscbi.SchemeNode.WPFForm(); }

                    if (sscbi.SchemeNode.DataElement != null)
                    {
                        if(sscbi.SchemeNode.DataElement.IsUserValue == true) { bDataUpdated = true; }
                    }
                
                    // Clearing happens for every associated section that has an element; if this
                    // item is itself in the list, it is cleared here and restored below.
                    if (sscbi.SchemeNode.DataElement != null)
                    {
                        sscbi.SchemeNode.DataElement.SelectedListItem = null;
                        sscbi.SchemeNode.DataElement.Value = null;
                        sscbi.SchemeNode.DataElement.IsDefaultValue = false;
                        sscbi.SchemeNode.DataElement.IsLoadedValue = false;
                        sscbi.SchemeNode.DataElement.IsUserValue = false;
                    }                        

                    if (bDataUpdated == true) 
                    {
                        sscbi.SchemeNode.WPFForm().Notification_EditOccurred(sscbi.SchemeNode);
                        sscbi.SchemeNode.WPFForm().Form_Perform_Validation();
                    }
                }

                if (sscbi.Parent is UIElement){ ((UIElement)sscbi.Parent).IsEnabled = true; /*Hack so that headers continue to be enabled*/ }

                
            }

            // Select and display items for this ABPDSubsectionSelectionComboBoxItem
            if (SchemeNode != null) 
            {
                if(SchemeNode.DataElement != null) 
                { 
                    // Update the DataElement value
                    SchemeNode.DataElement.Value = this.Value;
                    SchemeNode.DataElement.IsDefaultValue = false;
                    SchemeNode.DataElement.SelectedListItem = SchemeNode.DataElement.Value;

                    // A programmatic restore marks the value as loaded; a pick by the user marks
                    // it as user-entered.
                    if (this.UpdateDataStateToLoaded)
                    {
                        SchemeNode.DataElement.IsLoadedValue = true;
                        SchemeNode.DataElement.IsUserValue = false;
                    }
                    else
                    {
                        SchemeNode.DataElement.IsLoadedValue = false;
                        SchemeNode.DataElement.IsUserValue = true;
                    }
                }
                SchemeNode.WPFForm().Notification_EditOccurred(SchemeNode); // Always execute this method.

                
            }
            // Expanding comes after the loop has collapsed the other sections, so if this item is
            // also in AssociatedSubsections, its section still ends expanded.
            this.SetExpandedState(true);

            // *** If there is a Control - do the normal action
            if (SchemeNode != null && SchemeNode.Control != null)
            {
                SchemeNode.WPFForm().Form_Perform_Validation();
            }
            else if (cwpff != null) // *** if control is null, call the methods again on the cwpff if - cwpff was set in the loop above
            {
                // Without a control on this node, the form found in the loop gets an edit
                // notification with no node and is then validated; if no associated node had a
                // node, nothing is validated.
                cwpff.Notification_EditOccurred(null);
                cwpff.Form_Perform_Validation();
            }
        }

        /// <summary>
        /// Unwinds this item and, through it, every associated item. The list is copied without
        /// this item and cleared before recursing, so an item reached again finds an empty list and
        /// stops; for items A and B that list each other, A unwinds B, B unwinds A, and A returns
        /// at once.
        /// </summary>
        public void Unwind()
        {
            SchemeNode = null;

            if (AssociatedSubsections != null && AssociatedSubsections.Count > 0)
            {
                List<ABPDSubsectionSelectionComboBoxItem> lUnwind = new List<ABPDSubsectionSelectionComboBoxItem>();
                lUnwind.AddRange(AssociatedSubsections);
                lUnwind.Remove(this);

                AssociatedSubsections.Clear();

                foreach (ABPDSubsectionSelectionComboBoxItem sscbi in lUnwind)
                {
                    sscbi.Unwind();
                }
                lUnwind.Clear();
            }
        }
    }
}
