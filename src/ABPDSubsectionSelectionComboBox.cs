/*
 * A combo box that picks one subsection out of several, bound to a SchemeNode whose DataElement
 * stores the chosen item's Value. The constructor links node, control and element to each other,
 * so the node's Control is this box. The items are ABPDSubsectionSelectionComboBoxItem objects,
 * whose own Selected handler expands and clears sections. This class only decides which item to
 * select, on load and when RemoteUpdateSelectedItem is called, and passes Unwind on to its items.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;

using BelneLia.BatchPlus.Operations;
using BelneLia.BatchPlus.Operations.UserInterface;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.ApplicationABPD;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
    public class ABPDSubsectionSelectionComboBox : ComboBox, ABPDUnwinder
    {
        public SchemeNode SchemeNode { get; set;}        

        public ABPDSubsectionSelectionComboBox(SchemeNode sn) : base()
        {
            SchemeNode = sn;
            SchemeNode.Control = this;
            SchemeNode.DataElement.SchemeNode = SchemeNode;

            this.Loaded += new RoutedEventHandler(Event_Loaded);
            this.GotFocus += new RoutedEventHandler(Event_GotFocus);
            this.LostFocus += new RoutedEventHandler(Event_LostFocus);
        }

        /// <summary>
        /// Focus changes are reported to the form and shown with the focus glow, which losing focus
        /// clears.
        /// </summary>
        void Event_GotFocus(object sender, RoutedEventArgs e)
        {
            this.SchemeNode.WPFForm().Notification_FocusedObject(SchemeNode);
            ABPDUitlities.Display_FocusState(this);
        }

        void Event_LostFocus(object sender, RoutedEventArgs e)
        {
            this.SchemeNode.WPFForm().Notification_FocusedObject(SchemeNode);
            ABPDUitlities.Display_NormalState(this);
        }

        // *** If there is restored data, select the matching ComboBoxItem
        private void Event_Loaded(Object sender, RoutedEventArgs e)
        {
            // Restores a saved choice by selecting the item whose Value equals the stored value.
            // UpdateDataStateToLoaded is raised only around that assignment, so the item's
            // Selected handler marks the value as loaded rather than user-entered. If that item is
            // already selected, IsSelected does not change and Selected is not raised. With no
            // data element, the first item is selected.
            if (SchemeNode != null)
            {
                if (SchemeNode.DataElement != null)
                {
                    foreach (ABPDSubsectionSelectionComboBoxItem sscbi in this.Items)
                    {
                        if (sscbi.Value == this.SchemeNode.DataElement.Value)
                        {
                            sscbi.UpdateDataStateToLoaded = true;
                            sscbi.IsSelected = true;
                            sscbi.UpdateDataStateToLoaded = false;
                        }
                    }
                }
                else { this.SelectedIndex = 0; }
            }
        }

        /// <summary>
        /// Re-selects from the element's current value for callers that changed it elsewhere;
        /// expects SchemeNode and its DataElement to be set, and selects nothing when no item
        /// matches.
        /// </summary>
        public void RemoteUpdateSelectedItem()
        {            
            foreach (ABPDSubsectionSelectionComboBoxItem sscbi in this.Items)
            {
                if (sscbi.Value == this.SchemeNode.DataElement.Value)
                {
                    sscbi.UpdateDataStateToLoaded = true;
                    sscbi.IsSelected = true;
                    sscbi.UpdateDataStateToLoaded = false;
                }
            }
        }

        /// <summary>
        /// Drops the node and unwinds each item that implements ABPDUnwinder; each item's Unwind
        /// also unwinds its associated subsections.
        /// </summary>
        public void Unwind()
        {
            SchemeNode = null;

            foreach(Object obj in this.Items)
            {
                if (obj is ABPDUnwinder) { (obj as ABPDUnwinder).Unwind(); }
            }
        }
    }
}
