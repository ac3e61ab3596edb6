/*
 * Builds a WPF window entirely in code to edit the names of one resource kind through a
 * ResourceEditor. A list box of names is kept in step with a parallel list of row IDs, and every
 * handler that changes the editor's rows calls FillList so both are rebuilt from the editor's
 * current entries. OK saves through the editor and closes only when the save succeeds. Cancel has
 * no handler; leaving this way skips Save, so the edits stay in the editor's copy and never reach
 * the project.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace BelneLia.BatchPlus.ResourceDialogs
{
    /// <summary>
    /// Modal editor of the project's resources of one kind: a list of the entries, a name box and
    /// Add, Rename and Delete. OK saves to the project and rebuilds the lists; Cancel drops the
    /// edits. The work is done by ResourceEditor.
    /// </summary>
    public class ResourceEditorWindow : Window
    {
        private ResourceEditor reEditor;
        private ListBox lbEntries = new ListBox();
        private TextBox tbName = new TextBox();
        /// <summary>
        /// Index i holds the ID of list box item i. FillList clears and refills both together, so
        /// SelectedID can map a selected index straight to its row.
        /// </summary>
        private List<long> lstIDs = new List<long>();

        /// <summary>
        /// Builds the window for the editor and selects the entry with the given ID (-1: none).
        /// </summary>
        internal ResourceEditorWindow(Window owner, ResourceEditor re, string sTitle, long lSelectedID)
        {
            reEditor = re;
            if (owner != null)
            {
                Owner = owner;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            Title = sTitle;
            Width = 440;
            Height = 380;
            ResizeMode = ResizeMode.CanResizeWithGrip;
            ShowInTaskbar = false;

            StackPanel spButtons = new StackPanel();
            spButtons.Orientation = Orientation.Horizontal;
            spButtons.HorizontalAlignment = HorizontalAlignment.Right;
            spButtons.Margin = new Thickness(8);
            Button btnOK = MakeButton("OK", Event_OK_Click);
            btnOK.IsDefault = true;
            // Needs no handler: IsCancel closes a window shown with ShowDialog and gives the
            // caller a false result.
            Button btnCancel = MakeButton("Cancel", null);
            btnCancel.IsCancel = true;
            spButtons.Children.Add(btnOK);
            spButtons.Children.Add(btnCancel);

            StackPanel spEdit = new StackPanel();
            spEdit.Margin = new Thickness(0, 8, 8, 8);
            spEdit.Width = 150;
            Label lblName = new Label();
            lblName.Content = "Name:";
            spEdit.Children.Add(lblName);
            spEdit.Children.Add(tbName);
            spEdit.Children.Add(MakeButton("Add", Event_Add_Click));
            spEdit.Children.Add(MakeButton("Rename", Event_Rename_Click));
            spEdit.Children.Add(MakeButton("Delete", Event_Delete_Click));

            lbEntries.Margin = new Thickness(8);
            lbEntries.SelectionChanged += Event_Entries_SelectionChanged;

            // Docked children must be added before lbEntries: the DockPanel's last child fills the
            // space left over, so the list takes whatever the buttons and edit column do not use.
            DockPanel dp = new DockPanel();
            dp.Children.Add(spButtons);
            DockPanel.SetDock(spButtons, Dock.Bottom);
            dp.Children.Add(spEdit);
            DockPanel.SetDock(spEdit, Dock.Right);
            dp.Children.Add(lbEntries);
            Content = dp;

            // Runs after SelectionChanged is hooked up, so selecting the initial entry also copies
            // its name into the name box.
            FillList(lSelectedID);
        }

        private Button MakeButton(string sText, RoutedEventHandler reh)
        {
            Button btn = new Button();
            btn.Content = sText;
            btn.MinWidth = 75;
            btn.Margin = new Thickness(4);
            if (reh != null)
            {
                btn.Click += reh;
            }
            return btn;
        }

        /// <summary>
        /// Shows the entries and selects the one with the given ID.
        /// </summary>
        private void FillList(long lSelectedID)
        {
            lbEntries.Items.Clear();
            lstIDs.Clear();
            foreach (DataRow dr in reEditor.Entries)
            {
                lstIDs.Add(Convert.ToInt64(dr["ID"]));
                lbEntries.Items.Add(dr["Name"] as string);
            }
            // IndexOf gives -1 for an ID that is not listed, including the -1 passed for no
            // selection. That clears the selection, and the SelectionChanged handler then empties
            // the name box.
            lbEntries.SelectedIndex = lstIDs.IndexOf(lSelectedID);
            if (lbEntries.SelectedIndex >= 0)
            {
                lbEntries.ScrollIntoView(lbEntries.SelectedItem);
            }
        }

        private long SelectedID
        {
            get
            {
                if (lbEntries.SelectedIndex < 0)
                {
                    return -1;
                }
                return lstIDs[lbEntries.SelectedIndex];
            }
        }

        void Event_Entries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no selection, SelectedItem is null and the name box is cleared.
            tbName.Text = lbEntries.SelectedItem as string;
        }

        void Event_Add_Click(object sender, RoutedEventArgs e)
        {
            long lID = reEditor.Add(tbName.Text);
            // Add returns -1 when the name is empty or matches an existing name, ignoring case and
            // surrounding spaces; typing " pump " when "Pump" exists is refused.
            if (lID == -1)
            {
                MessageBox.Show(this, "Type a name that is not used yet, then press Add.", Title);
                return;
            }
            FillList(lID);
        }

        void Event_Rename_Click(object sender, RoutedEventArgs e)
        {
            // Rename and Delete act on the selected entry and do nothing when none is selected.
            long lID = SelectedID;
            if (lID == -1)
            {
                return;
            }
            if (!reEditor.Rename(lID, tbName.Text))
            {
                MessageBox.Show(this, "The name is empty or already used.", Title);
                return;
            }
            FillList(lID);
        }

        void Event_Delete_Click(object sender, RoutedEventArgs e)
        {
            long lID = SelectedID;
            if (lID == -1)
            {
                return;
            }
            if (MessageBox.Show(this, "Delete \"" + (lbEntries.SelectedItem as string) + "\"?", Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // Removes the row only from the editor's copy. It leaves the project on OK, and
                // Cancel keeps the entry.
                reEditor.Delete(lID);
                FillList(-1);
            }
        }

        void Event_OK_Click(object sender, RoutedEventArgs e)
        {
            // On failure the window stays open with its edits, so the user can try OK again or
            // cancel.
            if (!reEditor.Save())
            {
                MessageBox.Show(this, "The project could not be saved.", Title);
                return;
            }
            // Setting DialogResult closes the modal window, and ShowDialog returns true to the
            // caller.
            DialogResult = true;
        }
    }
}
