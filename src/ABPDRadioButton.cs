using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;


using BelneLia.BatchPlus.Types;
using ABPD = BelneLia.BatchPlus.Operations.UserInterface;
using ABPDUI = BelneLia.BatchPlus.Operations.UserInterface;
using ABPDApplication = BelneLia.BatchPlus.ApplicationABPD;
using ABPDErrorReporter;

using ABPDMR = ABPDMediaResources;

using BelneLia.BatchPlus.Operations.Commands;
namespace BelneLia.BatchPlus.Operations.UserInterface
{
    public class ABPDRadioButton : Border, ABPDDisplayModifier, ABPDCommandControlInterface, ABPDPageControllerInterface, ABPDUnwinder
    {
        ABPDDisplayAdornamentsServiceHandler dash;
        public List<ABPDRadioButton> AssociatedButtons { get; set; }

        //
        //  To set special rules in law, determine if the visualization control should respond to its own selection events.
        //  
        public bool IgnoreSelectionChangeEvents { get; set; }
        public List<System.Windows.UIElement> ConsequentList { get; set; }

        System.Windows.Controls.RadioButton rbCore = new System.Windows.Controls.RadioButton();

        private bool bUnwoundNeeded = true;

        public ABPDRadioButton(SchemeNode snArgument)
        {
            SchemeNode = snArgument;
            this.Child = rbCore;
            SchemeNode.Control = this;
            SelectionValue = SchemeNode.TypeDefintionUI.Value;

            rbCore.IsChecked = false;
            rbCore.BorderBrush = ABPDMR.scbBorderLight;
            rbCore.ToolTip = "";
            rbCore.ToolTipOpening += new ToolTipEventHandler(Event_ToolTipOpening);
            rbCore.Click += new RoutedEventHandler(Event_Click);
            rbCore.GotFocus += new RoutedEventHandler(Event_GotFocus);
            rbCore.LostFocus += new RoutedEventHandler(Event_LostFocus);
            rbCore.MouseEnter += new System.Windows.Input.MouseEventHandler(Event_MouseEnter);
            rbCore.MouseLeave += new System.Windows.Input.MouseEventHandler(Event_MouseLeave);

            // Create DASH AFTER Content handlers. This guarantees that these methods will fire after all the 
            // handlers inside.
            // This reasoning only works if each DASH is created as soon as a control has its controls assembled..

            if (SchemeNode.DataElement != null && SchemeNode.DataElement.Count > 0)
            {
                // Checked at construction only when the bound element holds at least one value and
                // that value equals this button's SelectionValue; otherwise it stays unchecked.
                if (SchemeNode.DataElement.Value == SelectionValue)
                    rbCore.IsChecked = true;
            }

            // Built after every rbCore handler is attached so that its own handlers run after
            // these ones, as the comment above says.
            dash = new ABPDDisplayAdornamentsServiceHandler(rbCore, this);

            if (GlobalValue.IsSilkTestEnvirnoment)
            {
                // Checking the button, and not only clicking it, runs the full click path in this
                // environment. Setting IsChecked in ClickMe then runs Event_Click once through
                // Checked and again through the direct call.
                rbCore.Checked += new RoutedEventHandler(Event_Click);
            }
        }

        private void Event_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // SchemeNode.Control is this button, so this call clears the highlight from every
            // button in the group.
            ABPDDisplayModifier dam = SchemeNode.Control as ABPDDisplayModifier;
            if (dam != null)
            {
                dam.ABPDDisplayModifier_Remove(Adornments.Highlight, SchemeNode.DataElement, -1, -1);
            }

            // In a "GroupSet:" parent, the controls to unhighlight are the children of the next
            // sibling node. Otherwise they are this node's own children.
            if (SchemeNode.Parent != null && SchemeNode.Parent.Type.StartsWith("GroupSet:"))
            {
                // Now the element is part of a group, so dive into the set looking for the value.

                int i = 0;
                SchemeNode sn = SchemeNode.Parent;
                SchemeNode snvalue = null;

                if ((sn != null) && (sn.Children != null))
                {
                    while ((snvalue == null) && (i < sn.Children.Count))
                    {
                        if (sn.Children[i] == SchemeNode)
                        {
                            // Takes the node right after this one among the parent's children; the
                            // loop ends because snvalue is set, or, for the last child, because the
                            // index has reached the end and there is no dependent node.
                            if (++i < sn.Children.Count) snvalue = sn.Children[i];
                        }
                        else
                        {
                            i++;
                        }
                    }
                }

                if (snvalue != null)
                {
                    foreach (SchemeNode childsn in snvalue.Children)
                    {
                        dam = childsn.Control as ABPDDisplayModifier;
                        if (dam != null)
                        {
                            dam.ABPDDisplayModifier_Remove(Adornments.Highlight, childsn.DataElement, -1, -1);
                        }
                    }
                }
            }
            else
            {
                foreach (SchemeNode childsn in SchemeNode.Children)
                {
                    dam = childsn.Control as ABPDDisplayModifier;
                    if (dam != null)
                    {
                        dam.ABPDDisplayModifier_Remove(Adornments.Highlight, childsn.DataElement, -1, -1);
                    }
                }
            }

        }

        private void Event_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ABPDDisplayModifier dam = SchemeNode.Control as ABPDDisplayModifier;
            if (dam != null)
            {
                // Mirrors Event_MouseLeave: it adds the same highlight to the same set of nodes
                // that leave removes it from.
                dam.ABPDDisplayModifier_Add(Adornments.Highlight, SchemeNode.DataElement, -1, -1);
            }


            if (SchemeNode.Parent != null && SchemeNode.Parent.Type.StartsWith("GroupSet:"))
            {
                // Now the element is part of a group, so dive into the set looking for the value.

                int i = 0;
                SchemeNode sn = SchemeNode.Parent;
                SchemeNode snvalue = null;

                if ((sn != null) && (sn.Children != null))
                {
                    while ((snvalue == null) && (i < sn.Children.Count))
                    {
                        if (sn.Children[i] == SchemeNode)
                        {
                            if (++i < sn.Children.Count) snvalue = sn.Children[i];
                        }
                        else
                        {
                            i++;
                        }
                    }
                }

                if (snvalue != null)
                {
                    foreach (SchemeNode childsn in snvalue.Children)
                    {
                        dam = childsn.Control as ABPDDisplayModifier;
                        if (dam != null)
                        {
                            dam.ABPDDisplayModifier_Add(Adornments.Highlight, childsn.DataElement, -1, -1);
                        }
                    }
                }
            }
            else
            {
                foreach (SchemeNode childsn in SchemeNode.Children)
                {
                    dam = childsn.Control as ABPDDisplayModifier;
                    if (dam != null)
                    {
                        dam.ABPDDisplayModifier_Add(Adornments.Highlight, childsn.DataElement, -1, -1);
                    }
                }
            }

        }

        private void Event_GotFocus(object sender, RoutedEventArgs e)
        {
            // The owning form is told which node has focus before the focus border is drawn.
            SchemeNode.WPFForm().Notification_FocusedObject(SchemeNode);
            dash.ABPDDisplayModifier_Add(Adornments.Focus);
        }

        private void Event_LostFocus(object sender, RoutedEventArgs e)
        {
            dash.ABPDDisplayModifier_Remove(Adornments.Focus);
        }

        /// <summary>
        /// This method, as named, triggers the responses that the given RadioButton will
        /// generate if it had actually been clicked.  Until now, the stated technique for
        /// generating the behavior was generally to call Event_Click - which doesn't really
        /// clarify the actual intention of this function call.  Since more of these button
        /// click scenarios presented themselves, this method has been refactored to isolate
        /// the code line needed to trigger the clickable effect.
        /// </summary>
        public void ClickMe()
        {
            // Checks the inner button first so the on-screen state matches the value written by
            // Event_Click.
            rbCore.IsChecked = true;
            Event_Click(null, null);
        }

        public RadioButton Core { get { return rbCore; } set { rbCore = value; } }
        public string Content { get { return (string)rbCore.Content; } set { rbCore.Content = value; } }
        public int EditViewIndex { get; set; }

        void Event_Click(object sender, RoutedEventArgs e)
        {
            // RowIndex is set before the value is written so the write lands on the row this
            // control edits. It is set again at the end because the command processing and
            // validation in between can move it.
            SchemeNode.DataElement.RowIndex = EditViewIndex;

            if (SchemeNode.DataElement.IsPaged)
            {
                // For paged elements the page controller's EditViewIndex picks the page. This
                // expects the manager's control to be an ABPDPageController; any other control
                // gives null here.
                ABPD.ABPDPageController pc = SchemeNode.DataElement.PageManager.ManagerElement.SchemeNode.Control as ABPD.ABPDPageController;
                SchemeNode.DataElement.PageManager.PageIndex = pc.EditViewIndex;
            }

            // The value is marked as user-entered and neither loaded nor default. The predicate's
            // element gets the same flags, though its value is not changed.
            SchemeNode.DataElement.Value = SelectionValue;
            SchemeNode.DataElement.IsUserValue = true;
            SchemeNode.DataElement.IsLoadedValue = false;
            SchemeNode.DataElement.IsDefaultValue = false;

            if (SchemeNode.Predicate != null)
            {
                SchemeNode.Predicate.DataElement.IsUserValue = true;
                SchemeNode.Predicate.DataElement.IsLoadedValue = false;
                SchemeNode.Predicate.DataElement.IsDefaultValue = false;
            }

            //
            //  Set the button values - there are multiple ways to change the hierarchical display when a button is clicked - some radiobutton interaction
            //  presents validation evaluations for the entire family of buttons, some individual ones also present strings, and some interactions should then
            //  cause interactions on controls underneath the families.  This design pattern works in all cases.
            // 
            if (AssociatedButtons != null)
            {
                foreach (ABPDRadioButton siblingButton in AssociatedButtons)
                {
                    if (siblingButton == this)
                    {
                        // The selected button enables the consequents keyed by its own value.
                        // Every other button in the group is unchecked and its consequents are
                        // disabled. Siblings use their own SelectionValue as the key.
                        if (SchemeNode.DataElement.ConsequentElements.ContainsKey(SelectionValue))
                        {
                            foreach (DataElement de in SchemeNode.DataElement.ConsequentElements[SelectionValue])
                            {
                                // RowIndex only moves to EditViewIndex when that row exists in the
                                // consequent; for example, with EditViewIndex 3 and a Count of 2
                                // the element keeps its current row.
                                if (EditViewIndex < de.Count)
                                {
                                    de.RowIndex = EditViewIndex;
                                }
                                SetState(de, true);
                            }
                        }
                    }
                    else
                    {
                        siblingButton.IsChecked = false;
                        if (siblingButton.SchemeNode.DataElement.ConsequentElements.ContainsKey(siblingButton.SelectionValue))
                        {
                            foreach (DataElement de in siblingButton.SchemeNode.DataElement.ConsequentElements[siblingButton.SelectionValue])
                            {
                                if (EditViewIndex < de.Count)
                                {
                                    de.RowIndex = EditViewIndex;
                                }
                                SetState(de, false);
                            }
                        }
                    }
                }
            }

            // Order matters: the form is told of the edit, then the high-priority and
            // normal-priority ClickMe commands run, then the whole form is validated.
            SchemeNode.WPFForm().Notification_EditOccurred(SchemeNode);

            CommandsProcessor.GetCommandProcessorSingleton().ProcessEventHighPriority(SchemeNode.DataElement, CommandEvents.ClickMe);
            CommandsProcessor.GetCommandProcessorSingleton().ProcessEventNormalPriority(SchemeNode.DataElement, CommandEvents.ClickMe);

            SchemeNode.WPFForm().Form_Perform_Validation();

            SchemeNode.DataElement.RowIndex = EditViewIndex;
        }

        /// <summary>
        /// Turns a consequent element's control on or off. A control is only enabled when bNewState
        /// is true and all of its element's predicates are selected. Elements without a control are
        /// skipped.
        /// </summary>
        private void SetState(DataElement de, bool bNewState)
        {
            if (de.SchemeNode.Control != null)
            {
                bool allPredicatesSelected = de.AllPredicatesSelected;

                if (de.SchemeNode.Control is ABPDUI.ABPDComboBox)
                {
                    (de.SchemeNode.Control as ABPDUI.ABPDComboBox).IsEnabled = bNewState & allPredicatesSelected;
                }
                else if (de.SchemeNode.Control is ABPDUI.ABPDTextBox)
                {
                    (de.SchemeNode.Control as ABPDUI.ABPDTextBox).IsEnabled = bNewState & allPredicatesSelected;
                }
                else if (de.SchemeNode.Control is ABPDUI.ABPDGridControl)
                {
                    (de.SchemeNode.Control as ABPDUI.ABPDGridControl).IsEnabled = bNewState & allPredicatesSelected;
                }
                else if (de.SchemeNode.Control is ABPDUI.ABPDRadioButton)
                {
                    // Reset the sibling buttons in this group and all of their consequencies.

                    foreach (ABPDUI.ABPDRadioButton rbSibling in (de.SchemeNode.Control as ABPDUI.ABPDRadioButton).AssociatedButtons)
                    {
                        // A radio-button consequent toggles its whole group by bNewState alone,
                        // without the predicate check. Only combo-box and text-box controls under
                        // that group's consequents are updated, one level deep.
                        rbSibling.IsEnabled = bNewState;

                        // Reset the consequenced controls, each containing a data element, and
                        // each have their associated predicates met.
                        //
                        foreach (List<DataElement> lde in rbSibling.SchemeNode.DataElement.ConsequentElements.Values)
                        {
                            foreach (DataElement deConsequenced in lde)
                            {
                                allPredicatesSelected = deConsequenced.AllPredicatesSelected;

                                if (deConsequenced.SchemeNode.Control is ABPDUI.ABPDComboBox)
                                {
                                    (deConsequenced.SchemeNode.Control as ABPDUI.ABPDComboBox).IsEnabled = bNewState & allPredicatesSelected;
                                }
                                else if (deConsequenced.SchemeNode.Control is ABPDUI.ABPDTextBox)
                                {
                                    (deConsequenced.SchemeNode.Control as ABPDUI.ABPDTextBox).IsEnabled = bNewState & allPredicatesSelected;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Any other control type goes through UIElement.IsEnabled, which also gets the
                    // predicate check.
                    de.SchemeNode.Control.IsEnabled = bNewState & allPredicatesSelected;
                }
            }
        }

        /// <summary>
        /// A column element with no rows keeps both the border and the inner radio button disabled,
        /// whatever value is assigned. This setter hides Border.IsEnabled, so callers that hold the
        /// base type skip this rule.
        /// </summary>
        public bool IsEnabled { get { return rbCore.IsEnabled; } set { if (SchemeNode.DataElement.IsColumn && (SchemeNode.DataElement.Count == 0)) { base.IsEnabled = false; rbCore.IsEnabled = false; return; } base.IsEnabled = value; rbCore.IsEnabled = value; } }

        void Event_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            ABPDApplication.TooltipManager tm = ABPDApplication.TooltipManager.GetTooltipManager(SchemeNode.WPFForm().ABPDProjectNamesLocations);
            // The tooltip is built each time it opens rather than once, so it reflects the current
            // node state.
            rbCore.ToolTip = tm.ConstructToolTip(SchemeNode, this);

            if (SchemeNode.DataElement.IsPageController)
            {
                // Opening the tooltip on a page-controller element also moves the page manager to
                // the controller's current page, which is a side effect of hovering.
                ABPD.ABPDPageController pc = SchemeNode.DataElement.PageManager.ManagerElement.SchemeNode.Control as ABPD.ABPDPageController;
                SchemeNode.DataElement.PageManager.PageIndex = pc.EditViewIndex;
            }
        }

        public bool? IsChecked { get { return rbCore.IsChecked; } set { rbCore.IsChecked = value; } }
        public SchemeNode SchemeNode { get; set; }
        public string SelectionValue { get; set; }


        //
        // DisplayAdornmentServiceHandler interface access method.
        //
        public ABPDDisplayAdornamentsServiceHandler GetDASH()
        {
            return dash;
        }

        // Interface method for implementing ABPDDisplayModifier.
        public void ABPDDisplayModifier_Add(Adornments a, DataElement de, int nPageIndex, int nRowIndex)
        {
            // Apply the adornements to every button in the group.
            foreach (ABPDRadioButton x in AssociatedButtons)
            {
                x.GetDASH().ABPDDisplayModifier_Add(a);
            }
        }

        public void ABPDDisplayModifier_Remove(Adornments a, DataElement de, int nPageIndex, int nRowIndex)
        {
            foreach (ABPDRadioButton x in AssociatedButtons)
            {
                x.GetDASH().ABPDDisplayModifier_Remove(a);
            }
        }

        public void ABPDDisplayModifier_Clear(DataElement de, int nPageIndex, int nRowIndex)
        {
            foreach (ABPDRadioButton x in AssociatedButtons)
            {
                x.GetDASH().ABPDDisplayModifier_Clear();
            }
        }

        /// <summary>
        /// Command control interface method; setting a value is not supported
        /// by this control.
        /// </summary>
        /// <param name="sNewValue"></param>
        /// <returns>Always false.</returns>
        public bool CCISetValue(string sNewValue)
        {
            return false;
        }

        public void CCISetExclusionList(List<string> lstExclusions)
        {
        }

        public bool CCIIsEnabled()
        {
            return IsEnabled;
        }

        public void CCISetToEnabled(DataElement de)
        {
            // Enabling or disabling through the command interface always acts on the whole group,
            // and each button still applies the empty-column rule in IsEnabled.
            foreach (ABPDRadioButton x in AssociatedButtons)
            {
                x.IsEnabled = true;
            }
        }

        public void CCISetToDisabled(DataElement de)
        {
            foreach (ABPDRadioButton x in AssociatedButtons)
            {
                x.IsEnabled = false;
            }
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

        /// <summary>
        /// The page changed: the button is checked when the page's stored value is its selection value.
        /// </summary>
        public void PageController_IndexUpdate()
        {
            rbCore.IsChecked = (SchemeNode.DataElement.Value == SelectionValue);
        }

        void ABPDPageControllerInterface.SetInputValidation(string sField, string sType)
        {
        }

        #region "ABPDUnwinder Members"

        public void Unwind()
        {
            // Runs only once, so buttons in the same group that reach one another through
            // AssociatedButtons do not unwind each other without end.
            if (bUnwoundNeeded == false)
                return;

            bUnwoundNeeded = false;

            // The links are dropped before the children are unwound. After this, handlers that
            // reach SchemeNode or dash throw.
            SchemeNode = null;
            dash = null;

            // Process the buttons that are part of the display hierarchy for this object.
            // Certain controls are not isomorphic - they have radiobuttons as comminglers, which also
            // have AssociatedButtons.  At any event, unwind all of the components that belong to this control.

            List<ABPDUnwinder> lstRetrograde = new List<ABPDUnwinder>();

            if (ConsequentList != null)
            {
                foreach (UIElement th in this.ConsequentList)
                {
                    if (th is ABPDUnwinder)
                    {
                        lstRetrograde.Add((ABPDUnwinder)th);
                    }
                }
                // Unwind all of the consequent controls of this radiobutton -
                // be sure not to unwind AssociatedButtons too - this is
                // covered below.
                ConsequentList.Clear();
            }

            if (AssociatedButtons != null && AssociatedButtons.Count > 0)
            {
                foreach (ABPDRadioButton rb in AssociatedButtons)
                {
                    lstRetrograde.Add(rb);
                }
                // The group list is cleared only after it has been copied into lstRetrograde. This
                // list object may be shared by the whole group, so clearing it empties it for
                // every sibling.
                AssociatedButtons.Clear();
            }

            //  Unwind the UIElement(s) that are associated with this control.
            //  This is done after the objects were in fact cleared - one would anticipate that
            //  any events of the sub-controls would not anticipate the unraveling of the master
            //  structure.
            foreach (ABPDUnwinder th in lstRetrograde)
            {
                // Children are unwound only after this control's own lists have been emptied, so a
                // nested unwind that comes back here finds nothing left to walk.
                th.Unwind();
            }

            lstRetrograde.Clear();

            return;
        }
        #endregion
    }
}
