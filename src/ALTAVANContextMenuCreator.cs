/*
 * Builds a WPF context menu for a scheme node whose six items each open an editor by calling the
 * handler of the same name on the node's form. GetContextMenu stores the node, makes opening the
 * menu mark that node as the form's focused field, and wires each item. The click handlers here
 * only forward to the form, which does the work.
 */
using BelneLia.BatchPlus.Types;
using System.Windows;
using System.Windows.Controls;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
    internal class ALTAVANContextMenuCreator
    {
        /// <summary>
        /// Set by GetContextMenu and read by the Opened handler and every click handler when they
        /// fire, not when the menu is built. So if one instance builds menus for several nodes,
        /// each of those menus acts on the node passed last.
        /// </summary>
        public SchemeNode SchemeNode { get; set; }
        public ContextMenu GetContextMenu(SchemeNode snArg)
        {
            SchemeNode = snArg;
            ContextMenu cm = new ContextMenu();
            // The main window's handlers act on the focused field, so the right-clicked field becomes it.
            cm.Opened += delegate { SchemeNode.WPFForm().FieldFocused = SchemeNode; };
            //Material
            MenuItem miMaterial = new MenuItem();
            // The header says Pure Component, yet the item is routed to the form's material
            // handler.
            miMaterial.Header = "Edit Pure Component...";
            miMaterial.Click += Event_Material_Click;

            //Equipment
            MenuItem miEquipment = new MenuItem();
            miEquipment.Header = "Edit Equipment...";
            miEquipment.Click += Event_Equipment_Click;

            //PredefinedMixture
            MenuItem miPredefinedMixture = new MenuItem();
            miPredefinedMixture.Header = "Edit Predefined Mixture...";
            miPredefinedMixture.Click += Event_PredefinedMixture_Click;

            //Utilities
            MenuItem miUtilities = new MenuItem();
            miUtilities.Header = "Edit Utilities...";
            miUtilities.Click += Event_Utilities_Click;

            //Reactions
            MenuItem miReactions = new MenuItem();
            miReactions.Header = "Edit Reactions...";
            miReactions.Click += Event_Reactions_Click;

            //Predefined Cell
            MenuItem miPredefinedCell = new MenuItem();
            miPredefinedCell.Header = "Edit Predefined Cell...";
            miPredefinedCell.Click += Event_PredefinedCell_Click;


            // Items are added in a different order from the one they were created in, and this Add
            // sequence alone sets the on-screen order, with Equipment first and Predefined Cell
            // last.
            cm.Items.Add(miEquipment);
            cm.Items.Add(miMaterial);
            cm.Items.Add(miPredefinedMixture);
            cm.Items.Add(miReactions);
            cm.Items.Add(miUtilities);
            cm.Items.Add(miPredefinedCell);
            return cm;
        }

        /// <summary>
        /// Each click handler looks up the node's form at click time and calls its handler with a
        /// null sender and null arguments, so those form handlers must not rely on either.
        /// </summary>
        private void Event_Reactions_Click(object sender, RoutedEventArgs e)
        {
            SchemeNode.WPFForm().Event_Reactions_Click(null, null);
        }
        private void Event_Utilities_Click(object sender, RoutedEventArgs e)
        {
            SchemeNode.WPFForm().Event_Utilities_Click(null, null);
        }
        
        private void Event_Equipment_Click(object sender, RoutedEventArgs e)
        {
            SchemeNode.WPFForm().Event_Equipment_Click(null, null);
        }

        private void Event_Material_Click(object sender, RoutedEventArgs e)
        {
            SchemeNode.WPFForm().Event_Material_Click(null, null);
        }
        private void Event_PredefinedMixture_Click(object sender, RoutedEventArgs e)
        {
            SchemeNode.WPFForm().Event_PredefinedMixture_Click(null, null);
        }
        private void Event_PredefinedCell_Click(object sender, RoutedEventArgs e)
        {
            SchemeNode.WPFForm().Event_PredefinedCell_Click(null, null);
        }
    
    }
}
