/*
 * Wraps a WPF CheckBox in a Border so it can act as a form field bound to one DataElement of a
 * SchemeNode. The constructor reads the element's value to set the initial tick. Each click writes
 * the value back and, when the node has a radio-button predicate, selects that predicate. It then
 * runs the checkbox-click commands at high and then normal priority and asks the form to record
 * the edit and revalidate. Before reading or writing, the element's row and page index are synced
 * from EditViewIndex and the page controller. An adornments handler draws focus and other marks,
 * and Unwind drops all references when the control is discarded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

using BelneLia.BatchPlus.Operations;
using BelneLia.BatchPlus.Operations.UserInterface;
using BelneLia.BatchPlus.ApplicationABPD;
using BelneLia.BatchPlus.Operations.Commands;
using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
    public class ABPDCheckBox : Border, ABPDDisplayModifier, ABPDPageControllerInterface, ABPDCommandControlInterface, ABPDUnwinder
    {
        /// <summary>
        /// The inner WPF checkbox placed as this Border's Child; the click, focus and tooltip
        /// handlers are attached to it rather than to the Border.
        /// </summary>
        CheckBox cbCore = new CheckBox();
        private SchemeNode SchemeNode { get; set; }
        private DataElement DataElement { get; set; }
        public Boolean IgnoreSelectionChangeEvents { get; set; }
        /// <summary>
        /// Row of the element shown in this view; Event_Click copies it into DataElement.RowIndex,
        /// and CCIGetCurrentIndex returns it.
        /// </summary>
        public Int32 EditViewIndex { get; set; }

        /// <summary>
        /// Draws focus and other adornments on cbCore; the display-modifier methods below forward
        /// to it.
        /// </summary>
        private ABPDDisplayAdornamentsServiceHandler dash;

        public ABPDCheckBox(SchemeNode snArg)
        {
            SchemeNode = snArg;
            DataElement = SchemeNode.DataElement;

            this.Child = cbCore;
            cbCore.BorderBrush = ABPDMediaResources.scbBorderLight;
            // A non-null placeholder, so WPF raises ToolTipOpening, where the real tooltip is
            // built on demand.
            cbCore.ToolTip = "";
            cbCore.ToolTipOpening += new ToolTipEventHandler(Event_ToolTipOpening);
            cbCore.LostFocus += new RoutedEventHandler(Event_LostFocus);
            cbCore.GotFocus += new RoutedEventHandler(Event_GotFocus);
            cbCore.IsChecked = false;

            // The element matched by both this ID and this name is not shown: the inner checkbox
            // ends Collapsed, so it also takes no layout space.
            if (DataElement.DataElementID == 100305 && DataElement.Name == "AspenPropertiesForGamma")
            {
                cbCore.Visibility = Visibility.Hidden;
                cbCore.Visibility = Visibility.Collapsed;
            }


            // Starts ticked only when the element has at least one entry and its value equals
            // TrueValue; any other value, including null, leaves it unticked.
            if ((DataElement != null) &&  (DataElement.Count > 0) && (DataElement.Value != null) && DataElement.Value == DataElement.TrueValue)
            { cbCore.IsChecked = true; }

            cbCore.Click += new RoutedEventHandler(Event_Click);

            dash = new ABPDDisplayAdornamentsServiceHandler(cbCore, this);
        }

        public CheckBox CoreControl
        {
            get
            {
                return this.cbCore;
            }
        }
        #region Event Handlers
        /// <summary>
        /// The row and page indexes are set first so the value written below lands in the row and
        /// page this view shows; for example, with EditViewIndex 2 and the page controller on page
        /// 1, the click updates row 2 of page 1.
        /// </summary>
        private void Event_Click(object sender, RoutedEventArgs e)
        {
            SchemeNode.DataElement.RowIndex = EditViewIndex;

            if (SchemeNode.DataElement.IsPaged) 
            { 
                ABPDPageController apc = SchemeNode.DataElement.PageManager.ManagerElement.SchemeNode.Control as ABPDPageController;
                SchemeNode.DataElement.PageManager.PageIndex = apc.EditViewIndex;
            }

            if (DataElement != null)
            {
                DataElement.IsUserValue = true;
                DataElement.IsDefaultValue = false;
                DataElement.IsLoadedValue = false;

                // Ticked stores the element's TrueValue; unticked stores the literal marker
                // {CheckBoxFalse}.
                if (cbCore.IsChecked == true)
                { DataElement.Value = DataElement.TrueValue; }
                else { DataElement.Value = "{CheckBoxFalse}"; }

                // Any click on a field that depends on a predicate also marks the predicate as set
                // by the user; when the predicate is a radio button, its SelectionValue is written
                // and ClickMe runs its own click handling, so the option that governs this field
                // becomes selected.
                if (SchemeNode.Predicate != null)
                {
                    SchemeNode.Predicate.DataElement.IsUserValue = true;
                    SchemeNode.Predicate.DataElement.IsLoadedValue = false;
                    SchemeNode.Predicate.DataElement.IsDefaultValue = false;

                    if (SchemeNode.Predicate.Control is ABPDRadioButton)
                    {
                        SchemeNode.Predicate.DataElement.Value = ((ABPDRadioButton)SchemeNode.Predicate.Control).SelectionValue;
                        ((ABPDRadioButton)SchemeNode.Predicate.Control).ClickMe();
                    }
                }

                // High-priority handling for the checkbox-click event is requested before
                // normal-priority handling.
                CommandsProcessor.GetCommandProcessorSingleton().ProcessEventHighPriority(SchemeNode.DataElement, CommandEvents.ClickCheckBox);
                CommandsProcessor.GetCommandProcessorSingleton().ProcessEventNormalPriority(SchemeNode.DataElement, CommandEvents.ClickCheckBox);
            }

            SchemeNode.WPFForm().Notification_EditOccurred(SchemeNode);
            SchemeNode.WPFForm().Form_Perform_Validation();

            // Special case for the EmissionModelPageController group's NoCalculation box. Ticking
            // it while the EmissionModel page manager has no pages disables every managed
            // element's control. Unticking it while pages exist enables them again and then calls
            // SetSelected0 on the manager's page controller.
            if (DataElement.DataGroup.GroupID == 200026 && DataElement.DataGroup.Name == "EmissionModelPageController" && DataElement.DataElementID == 100301 && DataElement.Name == "NoCalculation")
            {
                PageManager pgm = this.SchemeNode.ABPDControlContainer().DOP.GetPageManager("EmissionModel");
                if (cbCore.IsChecked == true && pgm.PageCount == 0)
                {
                    foreach (DataElement de in pgm.ManagedElements) { SetState(de, false); }
                }
                if (cbCore.IsChecked == false && pgm.PageCount > 0)
                {
                    foreach (DataElement de in pgm.ManagedElements) { SetState(de, true); }

                    (pgm.ManagerElement.SchemeNode.Control as ABPDPageController).SetSelected0();
                }

            }
        }

        /// <summary>
        /// Enables or disables the control bound to a data element, and does nothing if the element
        /// has no node or the node has no control. A radio button is handled as its whole group:
        /// each associated button is switched, along with the combo box, text box and grid controls
        /// of the elements that depend on it; dependent radio buttons are skipped.
        /// </summary>
        private void SetState(DataElement de, Boolean bNewState)
        {
            if (de.SchemeNode != null && de.SchemeNode.Control != null)
            {
                if (de.SchemeNode.Control is ABPDComboBox) {(de.SchemeNode.Control as ABPDComboBox).IsEnabled = bNewState;}
                else if (de.SchemeNode.Control is ABPDTextBox) {(de.SchemeNode.Control as ABPDTextBox).IsEnabled = bNewState;}
                else if (de.SchemeNode.Control is ABPDGridControl) {(de.SchemeNode.Control as ABPDGridControl).IsEnabled = bNewState;}
                else if (de.SchemeNode.Control is ABPDRadioButton) 
                {
                    foreach (ABPDRadioButton abpdRadioButton in (de.SchemeNode.Control as ABPDRadioButton).AssociatedButtons)
                    {
                        abpdRadioButton.IsEnabled = bNewState; 

                        foreach (List<DataElement> lcondtitionalDataElements in abpdRadioButton.SchemeNode.DataElement.ConsequentElements.Values)
                        {
                            foreach (DataElement conditionalDataElement in lcondtitionalDataElements)
                            {
                                if (conditionalDataElement.SchemeNode.Control is ABPDComboBox) { (conditionalDataElement.SchemeNode.Control as ABPDComboBox).IsEnabled = bNewState; }
                                else if (conditionalDataElement.SchemeNode.Control is ABPDTextBox) { (conditionalDataElement.SchemeNode.Control as ABPDTextBox).IsEnabled = bNewState; }
                                else if (conditionalDataElement.SchemeNode.Control is ABPDGridControl) { (conditionalDataElement.SchemeNode.Control as ABPDGridControl).IsEnabled = bNewState; }
                                else if (conditionalDataElement.SchemeNode.Control is ABPDRadioButton) { continue; }
                            }
                        }
                    }
                }
                else { de.SchemeNode.Control.IsEnabled = bNewState; }
            }
        }

        /// <summary>
        /// Reports this node to the form as focused and adds the focus adornment; Event_LostFocus
        /// removes it again.
        /// </summary>
        void Event_GotFocus(object sender, RoutedEventArgs e)
        {
            SchemeNode.WPFForm().Notification_FocusedObject(SchemeNode);

            dash.ABPDDisplayModifier_Add(Adornments.Focus);
        }

        void Event_LostFocus(object sender, RoutedEventArgs e)
        {
            dash.ABPDDisplayModifier_Remove(Adornments.Focus);
        }



        void Event_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // For a page-controller element, the page index is first synced to the controller's
            // current view, so the tooltip describes the page on screen.
            if (DataElement.IsPageController)
            {
                ABPDPageController apc = DataElement.PageManager.ManagerElement.SchemeNode.Control as ABPDPageController;
                DataElement.PageManager.PageIndex = apc.EditViewIndex;
            }

            // The tooltip is rebuilt on every opening, so it reflects the element's current state.
            TooltipManager ttm = TooltipManager.GetTooltipManager(SchemeNode.WPFForm().ABPDProjectNamesLocations);
            cbCore.ToolTip = ttm.ConstructToolTip(SchemeNode, this);
        }
        #endregion
        #region Get - Set

        /// <summary>
        /// The same field as CoreControl but settable; the setter only replaces the field and does
        /// not change the Border's Child or move the event handlers.
        /// </summary>
        public CheckBox Core
        {
            get { return this.cbCore; }
            set { this.cbCore = value; }
        }

        /// <summary>
        /// The content is cast to String, so content of any other type makes the getter throw.
        /// </summary>
        public String Content
        {
            get { return (String)this.cbCore.Content; }
            set { this.cbCore.Content = value; }
        }

        public Boolean? IsChecked
        {
            get { return this.cbCore.IsChecked; }
            set { this.cbCore.IsChecked = value; }
        }

        #endregion
        #region Display Interface Mehods

        /// <summary>
        /// The element, page and row arguments are ignored here and in the two methods below; the
        /// adornment always applies to this one checkbox.
        /// </summary>
        public void ABPDDisplayModifier_Add(Adornments a, DataElement de, Int32 nPageIndex, Int32 nRowIndex)
        {
            dash.ABPDDisplayModifier_Add(a);
        }

        public void ABPDDisplayModifier_Remove(Adornments a, DataElement de, Int32 nPageIndex, Int32 nRowIndex)
        {
            dash.ABPDDisplayModifier_Remove(a);
        }

        public void ABPDDisplayModifier_Clear(DataElement de, Int32 nPageIndex, Int32 nRowIndex)
        {
            dash.ABPDDisplayModifier_Clear();
        }

        #endregion

        #region PageController Interface Members

        /// <summary>
        /// A page change reloads the tick state from the element for the page now shown.
        /// </summary>
        public void PageController_IndexUpdate()
        {
            this.ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);
        }

        /// <summary>
        /// UserInterfaceToBusinessObject writes TrueValue when ticked and an empty string
        /// otherwise. The other direction ticks the box only when the element has data and its
        /// value equals TrueValue, so a missing value, an empty string or {CheckBoxFalse} all show
        /// unticked.
        /// </summary>
        public void ShuttleDataValue(DataShuttleDirection dsd)
        {
            if (dsd == DataShuttleDirection.UserInterfaceToBusinessObject)
            {
                if (cbCore.IsChecked == true) { DataElement.Value = DataElement.TrueValue; }
                else { DataElement.Value = ""; }
            }
            else
            {
                if (DataElement.HasData == true)
                {
                    if (DataElement.Value == DataElement.TrueValue) { cbCore.IsChecked = true; }
                    else { cbCore.IsChecked = false; }
                }
                else { cbCore.IsChecked = false; }
            }
        }
        #endregion

        #region CommandControlInterface Members
        /// <summary>
        /// Setting a value through the command interface is not supported by this control; the box
        /// is left unchanged.
        /// </summary>
        public bool CCISetValue(string sNewValue)
        {
            return false;
        }

        public void CCISetExclusionList(List<string> lstExclusions)
        {
        }

        public bool CCIIsEnabled()
        {
            return this.IsEnabled;
        }

        public void CCISetToEnabled(DataElement de)
        {
        }

        public void CCISetToDisabled(DataElement de)
        {
        }

        public void CCISetSourceListDataElement(DataElement deTarget, DataElement deSourceList)
        {
        }

        public void CCISetMaximumNumberOfRows(string sMaximumNumberOfRows)
        {
        }

        public void CCISetMinimumNumberOfRows(string sMinimumNumberOfRows)
        {
        }

        public int CCIGetNumberOfRows()
        {
            return 0;
        }

        public int CCIGetCurrentIndex()
        {
            return EditViewIndex;
        }

        private void SetInputValidation(String sField, String sType)
        {
        }

        void ABPDPageControllerInterface.SetInputValidation(string sField, string sType)
        {
        }
        #endregion
        #region Dispose
        /// <summary>
        /// Releases the node, element, inner checkbox and adornment handler, and empties the
        /// Border. Call it only when the control is being discarded: the event handlers read these
        /// fields and would meet nulls if they fired afterward.
        /// </summary>
        public void Unwind()
        {
            SchemeNode = null;
            DataElement = null;

            this.cbCore = null;
            this.dash = null;
            this.Child = null;
        }
        #endregion

    }
}
