/*
 * Lets the user copy or move the data values of one subsection of a scheme node into another
 * subsection of the same node. The constructor fills the action, source and destination combo
 * boxes, tagging each item with its enum value or its node, from the node's children of type
 * Subsection. On OK, the two sections' element lists are matched up, destination values are
 * replaced, the bound controls are refreshed and ValueChanged commands are raised. A move then
 * resets the source section to defaults. The chosen action is stored in a field because CopyValue
 * reads it when handling stream names, and the form is notified and revalidated before the dialog
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.ApplicationABPD;
using BelneLia.BatchPlus.Operations.Commands;
using BelneLia.BatchPlus.ErrorReporter;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
    public partial class CopyMoveSectionDialog : Window
    {
        /// <summary>
        /// Only the enum values travel as combo box tags; their numbers play no part in the item
        /// order, which puts Copy first.
        /// </summary>
        enum ActionType
        {
            Move = 0,
            Copy,
        }

        /// <summary>
        /// Set in btnOK_Click before CopyValue runs, which reads it to choose between deleting the
        /// source stream and giving the copy a suffixed name.
        /// </summary>
        ActionType currentActionType;
        SchemeNode sectionParent;
        /// <summary>
        /// Looked up from the owning form's DOP and used for stream name existence checks and
        /// deletions.
        /// </summary>
        StreamManager streamManager;

        public CopyMoveSectionDialog(SchemeNode sectionParent)
        {
            InitializeComponent();
            this.sectionParent = sectionParent;
            // The owner is the form that holds the section, so the dialog is tied to that window.
            Owner = sectionParent.WPFForm();

            this.streamManager = StreamManager.GetStreamManager(this.sectionParent.WPFForm().DOP);

            InitialControl();
        }

        void InitialControl()
        {
            this.Background = ABPDMediaResources.gbMainWindowBackground;
            foreach (UIElement element in this.spContent.Children)
            {
                if(element is Label)
                {
                    (element as Label).Foreground = ABPDMediaResources.scbHeaderForeground;
                    (element as Label).Foreground = ABPDMediaResources.scbHeaderForeground;
                }
            }

            this.btnOK.Click += new RoutedEventHandler(btnOK_Click);
            this.btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
            // Copy is added first, so the default selection at index 0 is Copy.
            this.cmbCopyMove.Items.Add(this.CreateComboBoxItem("Copy", ActionType.Copy));
            this.cmbCopyMove.Items.Add(this.CreateComboBoxItem("Move", ActionType.Move));
            foreach (SchemeNode childNode in this.sectionParent.Children)
            {
                // Only children whose Type is exactly Subsection are offered, and both lists get
                // the same nodes in the same order.
                if (childNode.Type != "Subsection") continue;
                this.cmbFrom.Items.Add(this.CreateComboBoxItem(childNode.Name, childNode));
                this.cmbTo.Items.Add(this.CreateComboBoxItem(childNode.Name, childNode));
            }

            this.SelectItem(this.cmbCopyMove, 0);
            this.SelectItem(this.cmbFrom, 0);
            // The destination defaults to the second subsection so From and To start out
            // different; with only one subsection To stays unselected and OK reports a missing
            // destination.
            this.SelectItem(this.cmbTo, 1);
        }

        private ComboBoxItem CreateComboBoxItem(string content, object tag)
        {
            return new ComboBoxItem()
            {
                Content = content,
                Tag = tag
            };
        }

        /// <summary>
        /// Returns null when nothing is selected, which btnOK_Click reports as a missing section.
        /// </summary>
        private object GetTagFromSelectedItem(ComboBox comboBox)
        {
            ComboBoxItem selectedItem = comboBox.SelectedItem as ComboBoxItem;
            if (selectedItem != null)
            {
                return selectedItem.Tag;
            }

            return null;
        }

        /// <summary>
        /// An index outside the items is ignored, leaving the combo box without a selection instead
        /// of throwing.
        /// </summary>
        private void SelectItem(ComboBox comboBox, int selectIndex)
        {
            if (comboBox.Items.Count <= selectIndex || selectIndex < 0)
            {
                return;
            }

            comboBox.SelectedIndex = selectIndex;
        }

        /// <summary>
        /// Copies values between two sections of the same shape. Nothing is done when either list
        /// is null, both are the same list, or the counts differ, so a partial copy never happens.
        /// Elements are matched on group type, element type and key type, and a destination with no
        /// match is left alone. Returns false when nothing is done.
        /// </summary>
        private bool CopyValue(List<DataElement> fromList, List<DataElement> toList)
        {
            if (fromList == null || toList == null || fromList == toList || fromList.Count != toList.Count)
            {
                return false;
            }

            foreach(DataElement toElement in toList)
            {
                // Find returns the first source element whose group type, element type and key
                // type all match.
                DataElement fromElement = fromList.Find((item) => {
                    return item.Key.GroupTypeID == toElement.Key.GroupTypeID && item.Key.DataElementTypeID == toElement.Key.DataElementTypeID && item.Key.Type == toElement.Key.Type;
                });

                if (fromElement == null)
                {
                    continue;
                }

                // The old value is read before ClearValue, so the change check below compares with
                // what the destination held before this copy rather than its default.
                string oldValue = toElement.Value;
                this.ClearValue(toElement);
                string fromValue = fromElement.Value;
                string fromListItem = fromElement.SelectedListItem;
                // Stream names must stay unique: a move frees the source name for reuse, and a
                // copy gets a numbered suffix. The list item is dropped because the name is text,
                // not a list choice. An empty name stays empty.
                if (IsStreamName(toElement) && !string.IsNullOrEmpty(fromValue))
                {
                    fromListItem = null;
                    if (this.currentActionType == ActionType.Move)
                    {
                        // On a move the source stream is deleted, so the destination can keep the
                        // same name.
                        this.streamManager.DeleteStream(fromElement.Value);
                    }
                    else
                    {
                        for (int countIndex = 1; countIndex < 100; countIndex++)
                        {
                            // Tries Name(1), Name(2) and so on: if Feed(1) exists but Feed(2) does
                            // not, the destination gets Feed(2). If every name up to Feed(99)
                            // exists, Feed(99) is the one kept.
                            fromValue = string.Format("{0}({1})", fromElement.Value, countIndex);
                            if (!this.streamManager.Exists(fromValue))
                            {
                                break;
                            }
                        }
                    }
                }

                // The value and all three origin flags are taken from the source, so the
                // destination shows the same default, user or loaded cues.
                toElement.Value = fromValue;
                toElement.SelectedListItem = fromListItem;
                toElement.IsUserValue = fromElement.IsUserValue;
                toElement.IsLoadedValue = fromElement.IsLoadedValue;
                toElement.IsDefaultValue = fromElement.IsDefaultValue;

                // Refreshes the bound control with the copied value.
                this.UpdateUIStatus(toElement);

                // ValueChanged is raised, high priority first, only when the value really changed;
                // stream name fields never raise it here.
                if (string.Compare(toElement.Value, oldValue) != 0 && !this.IsStreamName(toElement))
                {
                    CommandsProcessor.GetCommandProcessorSingleton().ProcessEventHighPriority(toElement, CommandEvents.ValueChanged);
                    CommandsProcessor.GetCommandProcessorSingleton().ProcessEventNormalPriority(toElement, CommandEvents.ValueChanged);
                }

            }
            return true;
        }

        /// <summary>
        /// Resets the element to empty, then applies the form's default value if there is one and
        /// marks it as default. For list-backed elements the shown list entry is looked up from
        /// that default. The bound control is refreshed afterwards.
        /// </summary>
        private void ClearValue(DataElement element)
        {
            element.Value = null;
            element.SelectedListItem = null;
            element.IsUserValue = false;
            element.IsLoadedValue = false;
            element.IsDefaultValue = false;

            if (this.sectionParent.WPFForm() != null)
            {
                string defaultValue = this.sectionParent.WPFForm().Form_GetDefaultValue(element);
                if (!string.IsNullOrEmpty(defaultValue))
                {
                    element.Value = defaultValue;
                    element.IsDefaultValue = true;

                    if (!string.IsNullOrEmpty(element.InternalListName))
                    {
                        element.SelectedListItem = this.sectionParent.WPFForm().DynamicListManager.GetDisplayNameColumn(element.InternalListName, defaultValue);
                    }
                }
            }

            this.UpdateUIStatus(element);
        }

        /// <summary>
        /// Dispatches on the type of control bound to the element's scheme node; other control
        /// types, and elements without a node or control, are left alone.
        /// </summary>
        private void UpdateUIStatus(DataElement element)
        {
            if (element == null || element.SchemeNode == null || element.SchemeNode.Control == null)
            {
                return;
            }

            object uiElement = element.SchemeNode.Control;
            if (uiElement is ABPDTextBox)
            {
                this.UpdateABPDTextBoxStatus(element, uiElement as ABPDTextBox);
                return;
            }
            if (uiElement is ABPDComboBox)
            {
                this.UpdateABPDComoboBoxStatus(element, uiElement as ABPDComboBox);
                return;
            }
            if (uiElement is ABPDRadioButton)
            {
                this.UpdateABPDRadioButtonStatus(element, uiElement as ABPDRadioButton);
                return;
            }
        }

        private void UpdateABPDTextBoxStatus(DataElement element, ABPDTextBox abpdTextBox)
        {
            if (abpdTextBox == null)
            {
                return;
            }

            // Pushes the business object value into the text box before the cues are set.
            abpdTextBox.ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);
            if (element.IsDefaultValue)
            {
                abpdTextBox.SetUICuesDefaultValue();
            }

            if (element.IsUserValue)
            {
                abpdTextBox.SetUICuesUserValue();
            }
        }

        private void UpdateABPDRadioButtonStatus(DataElement element, ABPDRadioButton abpdRadioButton)
        {
            if (abpdRadioButton == null)
            {
                return;
            }

            // Radio buttons change only for user or loaded values; a cleared or default value
            // leaves the current selection. The button whose SelectionValue equals the value is
            // clicked, checking this button first and then its associated buttons.
            if (element.IsUserValue || element.IsLoadedValue)
            {
                if (string.Compare(abpdRadioButton.SelectionValue, element.Value) == 0)
                {
                    abpdRadioButton.ClickMe();
                    return;
                }

                foreach (ABPDRadioButton childButton in abpdRadioButton.AssociatedButtons)
                {
                    if (string.Compare(childButton.SelectionValue, element.Value) == 0)
                    {
                        childButton.ClickMe();
                        return;
                    }
                }
            }
        }

        private void UpdateABPDComoboBoxStatus(DataElement element, ABPDComboBox abpdComboBox)
        {
            if (abpdComboBox == null)
            {
                return;
            }

            abpdComboBox.ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);
            if (element.IsDefaultValue)
            {
                abpdComboBox.SetUICuesDefaultValue();
            }

            if (element.IsUserValue)
            {
                abpdComboBox.SetUICuesUserValue();
            }
        }

        /// <summary>
        /// A bound text box decides through its IsStreamsEditor flag; without one, a fixed set of
        /// data element IDs counts as stream names.
        /// </summary>
        private bool IsStreamName(DataElement element)
        {
            if (element.SchemeNode != null)
            {
                ABPDTextBox textBox = element.SchemeNode.Control as ABPDTextBox;
                if (textBox != null)
                {
                    return textBox.IsStreamsEditor;
                }
            }

            return element.DataElementID == 100033 || element.DataElementID == 100962 || element.DataElementID == 100963;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            SchemeNode fromSection = this.GetTagFromSelectedItem(this.cmbFrom) as SchemeNode;
            SchemeNode toSection = this.GetTagFromSelectedItem(this.cmbTo) as SchemeNode;
            // Each failed check shows an information message and leaves the dialog open.
            if (fromSection == null)
            {
                ErrorReporter.ErrorReporter.ReportError(this.Title, ErrorLevel.Information, "Please specify the source section.", true, false, false);
                return;
            }

            if (toSection == null)
            {
                ErrorReporter.ErrorReporter.ReportError(this.Title, ErrorLevel.Information, "Please specify the destination section.", true, false, false);
                return;
            }

            if (fromSection == toSection)
            {
                ErrorReporter.ErrorReporter.ReportError(this.Title, ErrorLevel.Information, "Please select two different sections.", true, false, false);
                return;
            }

            // The cast relies on the action combo box having a selection, which InitialControl
            // sets to Copy.
            this.currentActionType = (ActionType)this.GetTagFromSelectedItem(this.cmbCopyMove);
            List<DataElement> fromElementList = InputValidateOnlyPreviousSubSectionHasValue.GetDataElementInSection(fromSection);
            List<DataElement> toElementList = InputValidateOnlyPreviousSubSectionHasValue.GetDataElementInSection(toSection);
            bool bCopied = this.CopyValue(fromElementList, toElementList);
            // The source section is cleared only after the copy, because CopyValue reads the
            // source values; clearing it first would copy defaults. A copy that did nothing keeps
            // the source.
            if (this.currentActionType == ActionType.Move && bCopied)
            {
                foreach (DataElement movedElement in fromElementList)
                {
                    string oldValue = movedElement.Value;
                    // ClearValue may restore a default equal to the old value, so an event is
                    // raised only when the value actually differs.
                    this.ClearValue(movedElement);
                    if (string.Compare(movedElement.Value, oldValue) != 0)
                    {
                        CommandsProcessor.GetCommandProcessorSingleton().ProcessEventHighPriority(movedElement, CommandEvents.ValueChanged);
                        CommandsProcessor.GetCommandProcessorSingleton().ProcessEventNormalPriority(movedElement, CommandEvents.ValueChanged);
                    }
                }
            }

            // The form is told of the edit and revalidated even when CopyValue changed nothing.
            this.sectionParent.WPFForm().Notification_EditOccurred(this.sectionParent);
            this.sectionParent.WPFForm().Form_Perform_Validation();
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
