/*
 * Builds an editable WPF grid inside a Border. Column headers sit in a header row at the top, the
 * add and delete buttons and the row-limit labels sit in a control row at the bottom, and a
 * scrolling vertical stack of rows fills the rest. Columns are registered with AddColumn, and the
 * first column's DataElement stands for the whole grid for row counts, paging, adding and
 * deleting. ShuttleDataValues copies data-store values into visual rows and creates rows through
 * AddVisualRow when more data exists than rows. UpdateCurrentRowIndex selects a row and points the
 * associated detail controls at that row index. The constructor registers with the
 * DynamicListManager, and Unwind undoes that registration and drops every reference once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using System.Windows.Media;
using BelneLia.BatchPlus.ErrorReporter;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.Operations.Commands;
using System.Windows.Shapes;
using System.Data;
using BelneLia.BatchPlus.Operations.Configuration;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
    using BelneLia.BatchPlus.Operations.DynamicListManager;
    /// <summary>
    /// A Border whose single child is a DockPanel layout. The implemented interfaces let the form
    /// page it, adorn it, drive it from commands, unwind it and reach it as a grid.
    /// </summary>
    public class ABPDGridControl : Border , ABPDPageControllerInterface , IDynamicListManagerUpdate, ABPDDisplayModifier, ABPDCommandControlInterface, ABPDUnwinder, ABPDGridControlInterface
    {
        /// <summary>
        /// List manager given to the constructor. UpdateDynamicLists reads all lists and display
        /// names through it, and Unwind sets it to null.
        /// </summary>
        private DynamicListManager dlm = null;
        /// <summary>
        /// Receives adornments that apply to the grid as a whole, drawn against the header row and
        /// the control row. IsEnabled clears it when the grid is disabled.
        /// </summary>
        private ABPDDisplayAdornamentsServiceHandler dash = null;
        private SchemeNode SchemeNode { get; set; }
        /// <summary>
        /// Column scheme nodes in the order they were added. A node's position here equals its
        /// DataElement.ColumnIndex, and rows index their Cells the same way. Element 0 is the
        /// reference column for counts, paging and row add/delete.
        /// </summary>
        private List<SchemeNode> lstsnColumns = new List<SchemeNode>();
        /// <summary>
        /// One header per column, in the same order as lstsnColumns. The spacer header is not in
        /// this list, so deTarget.ColumnIndex indexes it directly.
        /// </summary>
        private List<ABPDGridColumnHeader> lstGridColumnHeaders = new List<ABPDGridColumnHeader>();
        /// <summary>
        /// Detail controls edited alongside the selected row. AddAssociatedDetail admits only nodes
        /// that have a DataElement. Their enabled state and EditViewIndex follow the current row.
        /// </summary>
        private List<SchemeNode> lstsnAssociatedDetail = new List<SchemeNode>();

        /// <summary>
        /// First child of the header row, added before any column header so the column headers
        /// follow it. It has no scheme node, and IsEnabled only recolours its background.
        /// </summary>
        private ABPDGridColumnHeader abpdgchSpacer = null;

        private DockPanel dpMain = new DockPanel();

        /// <summary>
        /// Holds visual rows and separator lines alternately: row i sits at child index 2*i and its
        /// line at 2*i+1. Every removal relies on this layout.
        /// </summary>
        private StackPanel spInside = new StackPanel();

        /// <summary>
        /// Wraps spInside and shows its own vertical scrollbar only when the rows overflow.
        /// </summary>
        private ScrollViewer svInside = new ScrollViewer();

        private StackPanel spHeaderRow = new StackPanel();

        private StackPanel spControls = new StackPanel();

        /// <summary>
        /// Visual rows in display order. The position of a row here is its row index, and its
        /// element sits at spInside child 2*index.
        /// </summary>
        private List<ABPDGridRow> lstVisualRows = new List<ABPDGridRow>();

        /// <summary>
        /// Created collapsed and docked right. Vertical scrolling of the rows comes from svInside.
        /// </summary>
        private ScrollBar sbRight = new ScrollBar();

        private Button btnAddRow = new Button();

        private Button btnDeleteRow = new Button();

        private Label lblAddRow = new Label();

        private Label lblDeleteRow = new Label();

        private Label lblLimit = new Label();

        private Label lblMinimum = new Label();

        /// <summary>
        /// -1 means no limit. The setter turns -2 into a stored 0, which is shown as "[Automatic]".
        /// </summary>
        int nMaximumNumberOfRows = -1;
        /// <summary>
        /// -1 means no minimum. The setter turns -2 into a stored 0 with an empty label.
        /// </summary>
        int nMinimumNumberOfRows = -1;

        /// <summary>
        /// Starts true and becomes false at the end of Unwind, so a second Unwind returns at once.
        /// </summary>
        bool bUnwoundNeeded = true;

        /// <summary>
        /// Builds the layout. LastChildFill makes the last child added to dpMain, svInside, take
        /// the remaining space, so the header row, scrollbar and control row must be docked and
        /// added before it.
        /// </summary>
        public ABPDGridControl(SchemeNode snArg, DynamicListManager dlmArg)
        {
            this.SchemeNode = snArg;

            this.dpMain.LastChildFill = true;

            dlm = dlmArg;

            this.spHeaderRow.Orientation = Orientation.Horizontal;

            this.spInside.Orientation = Orientation.Vertical;

            this.spControls.Orientation = Orientation.Horizontal;

            // The header row is docked to the top so the column titles stay fixed while svInside
            // scrolls the rows.
            this.dpMain.Children.Add(spHeaderRow);
            DockPanel.SetDock(this.spHeaderRow, Dock.Top);

            this.sbRight.Orientation = System.Windows.Controls.Orientation.Vertical;
            this.sbRight.Visibility = Visibility.Collapsed;
            this.dpMain.Children.Add(sbRight);
            DockPanel.SetDock(this.sbRight, Dock.Right);

            // The add button starts enabled and styled as active, because a new grid has no rows
            // and no limit.
            this.lblAddRow.Content = "+Add Row";
            this.lblAddRow.FontSize = 9;
            this.lblAddRow.Foreground = ABPDMediaResources.scbSubHeaderForeground;
            this.btnAddRow.Content = this.lblAddRow;
            this.btnAddRow.Background = ABPDMediaResources.lgbGridHeader;
            this.btnAddRow.Height = 27;
            this.btnAddRow.BorderBrush = System.Windows.Media.Brushes.Transparent;
            this.btnAddRow.Margin = new Thickness(0);
            this.btnAddRow.Padding = new Thickness(0);
            this.btnAddRow.Click += new RoutedEventHandler(AddVisualRow);
            SetButtonDisplayState(this.btnAddRow, this.lblAddRow, true);
            this.spControls.Children.Add(this.btnAddRow);

            // The delete button starts disabled and greyed, since no row exists to delete.
            // AddVisualRow enables it for non-paged data.
            this.lblDeleteRow.Content = "-Delete Selected Row";
            this.lblDeleteRow.FontSize = 9;
            this.lblDeleteRow.Foreground = ABPDMediaResources.scbSubHeaderDisabled;
            this.btnDeleteRow.Content = this.lblDeleteRow;
            this.btnDeleteRow.Height = 27;
            this.btnDeleteRow.BorderBrush = System.Windows.Media.Brushes.Transparent;
            this.btnDeleteRow.Margin = new Thickness(0);
            this.btnDeleteRow.Padding = new Thickness(0);
            this.btnDeleteRow.Click += new RoutedEventHandler(DeleteVisualRow);
            btnDeleteRow.IsEnabled = false;
            SetButtonDisplayState(this.btnDeleteRow, this.lblDeleteRow, false);
            this.spControls.Children.Add(this.btnDeleteRow);

            // These label texts match the -1 defaults of nMaximumNumberOfRows and
            // nMinimumNumberOfRows. The property setters replace them later.
            this.lblLimit.Content = " [No Limit]";
            this.lblLimit.FontSize = 9;    
            this.lblLimit.Foreground = ABPDMediaResources.scbSubHeaderDisabled;
            this.spControls.Children.Add(this.lblLimit);

            this.lblMinimum.Content = " [No Minimum Required]";
            this.lblMinimum.FontSize = 9;
            this.lblMinimum.Foreground = ABPDMediaResources.scbSubHeaderDisabled;
            this.spControls.Children.Add(this.lblMinimum);

            this.dpMain.Children.Add(spControls);
            DockPanel.SetDock(this.spControls, Dock.Bottom);

            // svInside is added last so LastChildFill gives it all the space left after the docked
            // panels.
            this.svInside.Content = spInside;
            this.svInside.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            this.dpMain.Children.Add(this.svInside);

            this.Child = dpMain;

            // The spacer is added before any AddColumn call, so it stays the first header.
            abpdgchSpacer = new ABPDGridColumnHeader(null, true, this);
            abpdgchSpacer.Title = " ";
            spHeaderRow.Children.Add(abpdgchSpacer);

            // Runs once the control is in the visual tree, when the associated detail controls are
            // expected to exist, so they can be disabled for an empty grid.
            this.Loaded += new RoutedEventHandler(ABPDGridControl_Loaded);

            // Created after both panels exist, because the handler is given the header row and the
            // control row.
            dash = new ABPDDisplayAdornamentsServiceHandler(spHeaderRow, spControls);

            // Static registration for list-change notifications. Unwind calls UnregisterForUpdates
            // as the matching step.
            BelneLia.BatchPlus.Operations.DynamicListManager.DynamicListManager.RegisterForUpdates(this);
        }

        ~ABPDGridControl()
        {
        }

        /// <summary>
        /// Tears the control down once. Unregistering comes first, so no UpdateDynamicLists call
        /// arrives while the lists are being cleared. Rows and headers are unwound before their
        /// lists are cleared, because afterwards the references are gone. After this, members that
        /// use the nulled fields cannot run.
        /// </summary>
        void ABPDUnwinder.Unwind()
        {
            if (bUnwoundNeeded == false)
            {
                return;
            }

            DynamicListManager.UnregisterForUpdates(this);

            // Only a Grid parent is detached here. Any other parent keeps its reference to this
            // control.
            if (this.Parent is Grid)
            {
                (this.Parent as Grid).Children.Remove(this);
            }

            foreach (ABPDGridRow abpdgr in lstVisualRows)
            {
                abpdgr.Unwind();
            }
            
            this.lstVisualRows.Clear();

            foreach (ABPDGridColumnHeader abpdgch in lstGridColumnHeaders)
            {
                abpdgch.Unwind();
            }
            this.SchemeNode = null;
            this.lstsnColumns.Clear();
            this.lstGridColumnHeaders.Clear();
            this.lstsnAssociatedDetail.Clear();
            this.dlm = null;

            this.dpMain = null;
            this.spInside.Children.Clear();
            this.svInside.Content = null;
            this.spHeaderRow.Children.Clear();
            this.spControls.Children.Clear();
            this.sbRight = null;
            this.btnAddRow = null;
            this.btnDeleteRow = null;
            this.lblAddRow = null;
            this.lblDeleteRow = null;
            this.lblLimit = null;
            this.lblMinimum = null;
            this.dash = null;
            this.abpdgchSpacer = null;

            // Clears the static cell-in-edit reference whichever grid owned it, so no cell from a
            // torn-down grid is left marked as editing.
            ABPDGridCell.ABPDGridCellInEdit = null;

            this.Child = null;

            bUnwoundNeeded = false;
        }

        /// <summary>
        /// Optional group whose Detail text reports the selected row, for example " Row 2
        /// Selected", or " No Row Selected" when the grid becomes empty.
        /// </summary>
        public ABPDConvertableConfigurableGroupBox DetailGroup
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the live column list, not a copy, so callers see later AddColumn calls.
        /// </summary>
        public List<SchemeNode> Columns
        {
            get
            {
                return this.lstsnColumns;
            }
        }

        /// <summary>
        /// With no rows there is nothing for the detail controls to edit, so they are disabled.
        /// When rows exist their state is left unchanged.
        /// </summary>
        private void ABPDGridControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Rows.Count < 1)
            {
                this.SetAssociatedDetailElements(false);
            }
        }

        /// <summary>
        /// Nodes whose Control is still null are skipped, so this can run before every detail
        /// control has been built.
        /// </summary>
        private void SetAssociatedDetailElements(bool bEnabledState)
        {
            UIElement uiReference = null;

            foreach (SchemeNode sn in lstsnAssociatedDetail)
            {
                uiReference = sn.Control;

                if (uiReference != null)
                {
                    uiReference.IsEnabled = bEnabledState;
                }
            }
        }

        /// <summary>
        /// A detail node without a DataElement is dropped silently and never enabled or disabled by
        /// row selection.
        /// </summary>
        public void AddAssociatedDetail(SchemeNode snDetail)
        {
            if (snDetail.DataElement != null)
            {
                lstsnAssociatedDetail.Add(snDetail);
            }
        }

        /// <summary>
        /// Deletes the selected row. Both data-store indexes are first pointed at CurrentRowIndex,
        /// so CanDeleteRow and the beforeDeleteRow handlers see the row about to go, and a veto
        /// returns before anything changes. High-priority handlers run for all columns and details
        /// before normal-priority ones. The data row is deleted before the UI, then the line and
        /// row are removed, the remaining rows renumbered and a neighbour selected. Validation runs
        /// even when nothing was selected.
        /// </summary>
        private void DeleteVisualRow(object sender, RoutedEventArgs e)
        {
            // -1 means no selection. After the last row is deleted the index is set to 0, not -1.
            if (this.CurrentRowIndex != -1)  // Something Selected
            {
                this.lstsnColumns[0].DataElement.RowIndex = this.CurrentRowIndex;
                this.lstsnColumns[0].DataElement.SetAssociatedIndex(this.CurrentRowIndex);
                if (this.lstsnColumns[0].DataElement.CanDeleteRow() == false)
                {
                    return;
                }

                foreach (SchemeNode sn in this.lstsnColumns)
                {
                    CommandsProcessor.GetCommandProcessorSingleton().ProcessEventHighPriority(sn.DataElement, CommandEvents.beforeDeleteRow);
                }

                foreach (SchemeNode sn in this.lstsnAssociatedDetail)
                {
                    CommandsProcessor.GetCommandProcessorSingleton().ProcessEventHighPriority(sn.DataElement, CommandEvents.beforeDeleteRow);
                }

                foreach (SchemeNode sn in this.lstsnColumns)
                {
                    CommandsProcessor.GetCommandProcessorSingleton().ProcessEventNormalPriority(sn.DataElement, CommandEvents.beforeDeleteRow);
                }

                foreach (SchemeNode sn in this.lstsnAssociatedDetail)
                {
                    CommandsProcessor.GetCommandProcessorSingleton().ProcessEventNormalPriority(sn.DataElement, CommandEvents.beforeDeleteRow);
                }
        
                this.lstsnColumns[0].DataElement.DeleteRow();   // This can cause the rows to be rebuilt if the data is paginated - so this has to be done before any UI changes are made

                // the data is assumed to be in memory (paging not supported here), so delete it visually/interactively in the UI
                this.spInside.Children.RemoveAt(this.CurrentRowIndex * 2 + 1);   // Remove line
                // The line at 2*i+1 is removed before the row at 2*i so the lower index still
                // points at the row. For CurrentRowIndex 2, child 5 and then child 4 are removed.
                this.spInside.Children.RemoveAt(this.CurrentRowIndex * 2);       // Remove row
                // The row is unwound before it leaves the list, so its own references are
                // released.
                this.lstVisualRows[this.CurrentRowIndex].Unwind();
                this.lstVisualRows.RemoveAt(this.CurrentRowIndex);

                // Rows after the deleted one move up, so every row gets an index matching its new
                // list position. For example, rows 0, 1, 3 become 0, 1, 2.
                int nIndex = 0;
                foreach (ABPDGridRow abpdgr in this.lstVisualRows)
                {
                    abpdgr.SetNewRowIndex(nIndex++);      // Update the rows' indexes (so they will show the correct numbers on the left-hand side)
                }

                // With MaximumNumberOfRows at -1 or 0 this test is false and the add button keeps
                // its current state.
                if (this.lstVisualRows.Count < this.MaximumNumberOfRows)   // If we had the maximum, we didn't before, so let them do another now
                {
                    this.btnAddRow.IsEnabled = true;
                    SetButtonDisplayState(this.btnAddRow, this.lblAddRow, true);
                }

                if (this.lstVisualRows.Count == 0)                        // If we deleted the last row, turn off the delete button, until they do something (like add a row)
                {
                    this.btnDeleteRow.IsEnabled = false;
                    SetButtonDisplayState(this.btnDeleteRow, this.lblDeleteRow, false);
                    this.CurrentRowIndex = 0;
                }
                else
                {
                    // If the deleted row was the last one, selection moves to the new last row.
                    // With 3 rows and index 2 deleted, 2 rows remain and the index becomes 1.
                    if (this.CurrentRowIndex >= this.lstVisualRows.Count)
                    {
                        this.CurrentRowIndex = this.lstVisualRows.Count - 1;     // Set the on-deck row so the highlite jumps to the previous row to save mouse up, mouse down motions & verification & deny possiblities
                    }
                    // UpdateCurrentRowIndex deselects the old index only if it is still in range,
                    // which matters because the deleted index may now equal Count.
                    UpdateCurrentRowIndex(this.CurrentRowIndex);
                }
            }

            // Rows is lstVisualRows, so this sees the count after the removal above.
            if (this.Rows.Count < 1)
            {
                if (DetailGroup != null)
                {
                    DetailGroup.Detail = " No Row Selected";
                }
                SetAssociatedDetailElements(false);
            }

            // Do required validation
            this.SchemeNode.WPFForm().DataChangedNegativeCase = true;
            // Marks the form as edited by this grid, and then revalidates with the reduced row
            // count.
            this.SchemeNode.WPFForm().Notification_EditOccurred(this.SchemeNode);
            this.SchemeNode.WPFForm().Form_Perform_Validation();

        }

        /// <summary>
        /// Removes every visual row and its separator line but leaves the data store untouched. The
        /// loop runs from the end so indexes 2*i and 2*i+1 stay valid for each removal. With 2
        /// rows, children 3, 2, 1, 0 are removed in that order.
        /// </summary>
        private void DeleteAllRowsVisualElementsOnly()
        {
            for (int i = this.lstVisualRows.Count - 1; i > -1; i--)
            {
                this.spInside.Children.RemoveAt(i * 2 + 1);   // Remove line index (vertically)
                this.spInside.Children.RemoveAt(i * 2);       // Remove row index (vertically)
                this.lstVisualRows[i].Unwind();
                this.lstVisualRows.RemoveAt(i);
            }
        }

        /// <summary>
        /// Appends one visual row, growing the data store only when the visual rows already cover
        /// every data item. When ShuttleDataValues calls this for an existing data item, Count
        /// exceeds the row count, so no data row is added. With Count 3 and 3 visual rows, Add
        /// creates data row 3 and defaults are written at row index 3.
        /// </summary>
        private void AddVisualRow(object sender, RoutedEventArgs e)
        {
            if (this.lstsnColumns[0].DataElement != null)
            {
                if (this.lstVisualRows.Count >= this.lstsnColumns[0].DataElement.Count)  // On a paginated data control there is no concept of count, verification happens when we try to grow beyond the max index.
                {
                    this.lstsnColumns[0].DataElement.Add();
                    // We are creating a row in the data store, do any required defaults!
                    String sDefault = null;
                    foreach (DataElement de in this.lstsnColumns[0].DataElement.AssociatedElements)
                    {
                        // The new data row's index equals the visual row count before the row is
                        // appended, so each default lands on the new row.
                        de.RowIndex = this.lstVisualRows.Count;
                        // A null result means no default, and the element then keeps whatever
                        // value Add gave it.
                        sDefault = this.SchemeNode.WPFForm().Form_GetDefaultValue(de);

                        if (sDefault != null)
                        {
                            de.Value = sDefault;

                            if (de.InternalListName != null)
                            {
                                // A list-backed default also resolves its display text through the
                                // form's list manager, so the cell can show the name instead of
                                // the raw value.
                                de.SelectedListItem = de.SchemeNode.WPFForm().DynamicListManager.GetDisplayNameColumn(de.InternalListName, sDefault);
                            }

                            // Mark the value as a default, not entered by the user and not loaded,
                            // so later code can tell where the value came from.
                            de.IsDefaultValue = true;
                            de.IsUserValue = false;
                            de.IsLoadedValue = false;
                        }
                        
                    }
                }
            }

            // The row is built from the shared header and column lists with its index equal to the
            // current row count, so its cells line up with the headers.
            ABPDGridRow gr = new ABPDGridRow(this, this.lstGridColumnHeaders, this.lstsnColumns, this.lstVisualRows.Count);

            this.lstVisualRows.Add(gr);
            this.spInside.Children.Add(gr);  // This will link in the actual UI elements - the lblIndex will automatically be updated with a rownumber by the SchemeNode.DataElement.RowIndex Setter, which is called from ABPDGridCel.ColumnIndex when it's created

            // The separator spans all columns plus a fixed 24. If dColumnWidth were 100, 4 columns
            // would give a line of 424.
            Line lnLine = new Line();
            lnLine.X1 = 0;
            lnLine.Y1 = 0;
            lnLine.X2 = this.lstsnColumns.Count * ABPDMediaResources.dColumnWidth + 24;
            lnLine.Y2 = 0;
            lnLine.Stroke = ABPDMediaResources.scbSubHeaderForeground;
            lnLine.StrokeThickness = .5;

            this.spInside.Children.Add(lnLine);
            // -1 means unlimited. The stored 0 of "[Automatic]" disables adding as soon as this
            // check runs, since any count is at least 0.
            if (this.MaximumNumberOfRows != -1 && this.lstVisualRows.Count >= this.MaximumNumberOfRows)
            {
                btnAddRow.IsEnabled = false;
                SetButtonDisplayState(this.btnAddRow, this.lblAddRow, false);
            }
            // Only non-paged grids enable delete and select the newly added row. Rows added to a
            // paged grid are not selected here.
            if (this.lstsnColumns[0].DataElement != null && (this.lstsnColumns[0].DataElement.IsPaged == false) && this.lstVisualRows.Count > 0)
            {
                btnDeleteRow.IsEnabled = true;
                SetButtonDisplayState(this.btnDeleteRow, this.lblDeleteRow, true);
                UpdateCurrentRowIndex(this.lstVisualRows.Count - 1);
            }

            // When rows are managed internally, both buttons are switched off after every add,
            // overriding the enabling done just above.
            if (RowAdditionDeletionHandledInternally == true)
            {
                this.btnAddRow.IsEnabled = false;
                this.SetButtonDisplayState(this.btnAddRow, this.lblAddRow, false);
                this.btnDeleteRow.IsEnabled = false;
                this.SetButtonDisplayState(this.btnDeleteRow, this.lblDeleteRow, false);
            }

            // Validation is skipped while the form is loading, as during RecreateRows, so
            // rebuilding many rows does not validate once per row.
            if (this.SchemeNode.WPFForm().IsFormLoading == false)
            {
                this.SchemeNode.WPFForm().Form_Perform_Validation();
            }
        }

        /// <summary>
        /// Recomputes both buttons, but only when the first column reports AllPredicatesSelected;
        /// otherwise nothing changes. Both start disabled and later checks re-enable them, so the
        /// last matching check wins. For a non-paged grid with no limit, 2 rows and internal
        /// handling off, delete and then add end enabled.
        /// </summary>
        private void SetButtonState()
        {
            if (this.lstsnColumns.Count > 0 && this.lstsnColumns[0].DataElement.AllPredicatesSelected == true)
            {
                this.btnAddRow.IsEnabled = false;
                this.SetButtonDisplayState(this.btnAddRow, this.lblAddRow, false);
                this.btnDeleteRow.IsEnabled = false;
                this.SetButtonDisplayState(this.btnDeleteRow, this.lblDeleteRow, false);
                if ((this.MaximumNumberOfRows != -1 && this.lstVisualRows.Count >= this.MaximumNumberOfRows) || RowAdditionDeletionHandledInternally == true)
                {
                    this.btnAddRow.IsEnabled = false;
                    this.SetButtonDisplayState(this.btnAddRow, this.lblAddRow, false);
                }
                if (this.lstsnColumns[0].DataElement != null && (this.lstsnColumns[0].DataElement.IsPaged == false) && this.lstVisualRows.Count > 0)
                {
                    btnDeleteRow.IsEnabled = true;
                    this.SetButtonDisplayState(this.btnDeleteRow, this.lblDeleteRow, true);
                }
                if (RowAdditionDeletionHandledInternally == false && (this.lstVisualRows.Count < this.MaximumNumberOfRows || (this.lstsnColumns[0].DataElement != null && (this.lstsnColumns[0].DataElement.IsPaged == false && this.MaximumNumberOfRows == -1))))
                {
                    btnAddRow.IsEnabled = true;
                    this.SetButtonDisplayState(this.btnAddRow, this.lblAddRow, true);
                }
                // An empty grid or internal handling always ends with delete disabled and the
                // current index reset to 0.
                if (this.lstVisualRows.Count == 0 || RowAdditionDeletionHandledInternally == true)
                {
                    this.btnDeleteRow.IsEnabled = false;
                    this.SetButtonDisplayState(this.btnDeleteRow, this.lblDeleteRow, false);
                    this.CurrentRowIndex = 0;
                }
            }

        }

        /// <summary>
        /// Changes only the brushes of the button and its label. Callers set IsEnabled separately,
        /// so the look and the clickability can differ.
        /// </summary>
        private void SetButtonDisplayState(Button btn, Label l, bool bState)
        {
            if (bState == true)
            {
                btn.Background = ABPDMediaResources.lgbGridHeader;
                l.Foreground = ABPDMediaResources.scbSubHeaderForeground;
            }
            else
            {
                btn.Background = ABPDMediaResources.lgbSectionRollover;
                l.Foreground = ABPDMediaResources.scbSubHeaderDisabled;

            }
        }

        /// <summary>
        /// Registers a column. ColumnIndex is read from NumberOfColumns before the increment, so
        /// the first column gets 0 and each index matches the column's position in lstsnColumns and
        /// lstGridColumnHeaders. DataElement is used without a null check.
        /// </summary>
        public void AddColumn(SchemeNode snArg)
        {
            snArg.Control = this;
            snArg.DataElement.ColumnIndex = this.NumberOfColumns;
            this.lstsnColumns.Add(snArg);

            snArg.DataElement.SchemeNode = snArg;

            ABPDGridColumnHeader abpdgchMain = new ABPDGridColumnHeader(snArg, false, this);
            abpdgchMain.Title = snArg.TypeDefintionUI.Title;

            this.spHeaderRow.Children.Add(abpdgchMain);
            this.lstGridColumnHeaders.Add(abpdgchMain);

            // Any ReadOnly text other than "false", in any case, makes the column read-only. For
            // example, "True" or "yes" both do.
            if (snArg.TypeDefintionUI.ReadOnly != null && snArg.TypeDefintionUI.ReadOnly.ToLower() != "false")
            {
                abpdgchMain.IsReadOnly = true;
                if (snArg.DataElement != null)
                {
                    snArg.DataElement.IsReadOnly = true;
                }
            }
            if (snArg.TypeDefintionUI.UIWidth != null)
            {
                abpdgchMain.Width = Convert.ToDouble(snArg.TypeDefintionUI.UIWidth, LanguageManager.CultureInfoInternal);
            }

            this.NumberOfColumns++;
        }

        /// <summary>
        /// A page change in the page controller reloads the visible rows from the data store for
        /// the new page.
        /// </summary>
        void ABPDPageControllerInterface.PageController_IndexUpdate()
        {
            this.ShuttleDataValues(DataShuttleDirection.BusinessObjectToUserInterface);
        }

        /// <summary>
        /// Starts at 0 as an int default, even before any row exists. UpdateCurrentRowIndex and
        /// DeleteVisualRow change it.
        /// </summary>
        public int CurrentRowIndex
        {
            get;
            private set;
        }

        public void HighlightAndEditCell(SchemeNode SchemeNodeArg, int nPageIndex, int nRowIndex)
        {
            // A paged grid first shows the requested page. Indexes past the visual rows are
            // ignored, so out-of-range requests do nothing.
            if (SchemeNodeArg.DataElement.IsPaged)
            {
                (SchemeNodeArg.DataElement.PageManager.ManagerElement.SchemeNode.Control as ABPDPageController).SelectPage(nPageIndex);
            }
            if (nRowIndex < this.lstVisualRows.Count)
            {
                this.UpdateCurrentRowIndex(nRowIndex);
                // The cell is picked by the data element's ColumnIndex, which AddColumn made equal
                // to its header and column position.
                this.lstVisualRows[nRowIndex].Cells[SchemeNodeArg.DataElement.ColumnIndex].HighlightAndEdit();
            }
        }

        /// <summary>
        /// Enabled state of the grid. A paged grid with zero pages is always forced to disabled.
        /// Enabling restyles the buttons and headers but does not set the buttons' IsEnabled.
        /// Disabling greys everything and clears adornments from the grid and from every cell.
        /// </summary>
        public Boolean IsEnabled
        {
            get
            {
                return base.IsEnabled;
            }
            set
            {
                // A grid without columns takes the value as it is.
                if (this.lstsnColumns.Count == 0)
                {
                    base.IsEnabled = value;
                    return;
                }
                DataElement de = this.lstsnColumns[0].DataElement;  // Letting the first column speak for the whole grid
                if (de.IsPaged == true)
                {
                    if (de.PageManager.PageCount == 0)
                    {
                        value = false;
                    }
                }

                base.IsEnabled = value;
                if (value == true)
                {
                    // With a limit of 5 and 5 rows the add button is shown disabled. With no limit
                    // (-1) it is shown enabled, but only for non-paged data.
                    if (this.lstVisualRows.Count < this.MaximumNumberOfRows || (this.MaximumNumberOfRows == -1))
                    {
                            if (this.lstsnColumns[0].DataElement.IsPaged == false)
                            {                               
                                this.SetButtonDisplayState(this.btnAddRow, this.lblAddRow, true);
                            }
                    }
                    else
                    {
                        this.SetButtonDisplayState(this.btnAddRow, this.lblAddRow, false);
                    }

                    if (this.lstVisualRows.Count == 0)
                    {
                        SetButtonDisplayState(this.btnDeleteRow, this.lblDeleteRow, false);
                    }
                    else if(this.lstsnColumns[0].DataElement.IsPaged == false)
                    {
                        SetButtonDisplayState(this.btnDeleteRow, this.lblDeleteRow, true);
                    }
                    
                    foreach (ABPDGridColumnHeader abpdgi in this.lstGridColumnHeaders)
                    {
                        abpdgi.Display_ShowEnabled();
                    }

                    this.abpdgchSpacer.Background = ABPDMediaResources.lgbGridHeader;
                }
                else
                {
                    foreach (ABPDGridColumnHeader abpdgi in this.lstGridColumnHeaders)
                    {
                        abpdgi.Display_ShowDisabled();
                    }
                    this.SetButtonDisplayState(this.btnAddRow, this.lblAddRow, false);
                    this.SetButtonDisplayState(this.btnDeleteRow, this.lblDeleteRow, false);
                    this.abpdgchSpacer.Background = ABPDMediaResources.lgbSectionRollover;

                    // Grid-wide adornments are cleared first, then each cell in every row and
                    // column.
                    dash.ABPDDisplayModifier_Clear();

                    for (int i = 0; i < lstVisualRows.Count; i++)
                    {
                        for (int j = 0; j < lstsnColumns.Count; j++)
                        {
                            lstVisualRows[i].Cells[j].ABPDDisplayModifier_Clear(null, -1, -1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only moves the selection to the given row when that row exists. Unlike
        /// HighlightAndEditCell it does not select a page or open a cell for editing.
        /// </summary>
        public void EditRangeCell(SchemeNode SchemeNodeArg, int nPageIndex, int nRowIndex)
        {
            if (nRowIndex < this.lstVisualRows.Count)
            {
                this.UpdateCurrentRowIndex(nRowIndex);
            }
        }

        /// <summary>
        /// Counts AddColumn calls and supplies the next ColumnIndex.
        /// </summary>
        private int NumberOfColumns
        {
            get;
            set;
        }

        /// <summary>
        /// Minimum row count shown in the control row. -1 means no minimum, and -2 stores 0 with an
        /// empty label. Any other value is stored and shown, so 3 displays " [Minimum Required 3]".
        /// </summary>
        public int MinimumNumberOfRows
        {
            get
            {
                return nMinimumNumberOfRows;
            }
            set
            {
                if (value == -1)
                {
                    this.lblMinimum.Content = " [No Minimum Required]";
                    this.lblMinimum.Foreground = ABPDMediaResources.scbSubHeaderDisabled;
                    nMinimumNumberOfRows = -1;
                    return;
                }
                if (value == -2)
                {
                    this.lblMinimum.Content = "";
                    this.lblMinimum.Foreground = ABPDMediaResources.scbSubHeaderDisabled;
                    nMinimumNumberOfRows = 0;
                    return;
                }
                lblMinimum.Content = " [Minimum Required " + value + "]";
                lblMinimum.Foreground = ABPDMediaResources.scbSubHeaderForeground;
                nMinimumNumberOfRows = value;
            }
        }

        /// <summary>
        /// Maximum row count shown in the control row. -1 means no limit, and -2 stores 0 shown as
        /// "[Automatic]", so the getter never returns -2. Any other value is shown, so 4 displays "
        /// [Limit 4]".
        /// </summary>
        public int MaximumNumberOfRows
        {
            get
            {
                return nMaximumNumberOfRows;
            }
            set
            {
                if (value == -1)
                {
                    this.lblLimit.Content = " [No Limit]";
                    this.lblLimit.Foreground = ABPDMediaResources.scbSubHeaderDisabled;
                    nMaximumNumberOfRows = -1;
                    return;
                }
                if (value == -2)
                {
                    lblLimit.Content = "[Automatic]";
                    lblLimit.Foreground = ABPDMediaResources.scbSubHeaderForeground;
                    nMaximumNumberOfRows = 0;
                    return;
                }
                this.lblLimit.Content = " [Limit " + value + "]";
                this.lblLimit.Foreground = ABPDMediaResources.scbSubHeaderForeground;
                nMaximumNumberOfRows = value;
            }
        }

        /// <summary>
        /// Returns the live row list, not a copy.
        /// </summary>
        public List<ABPDGridRow> Rows
        {
            get
            {
                return this.lstVisualRows;
            }
        }

        /// <summary>
        /// Fills the visual rows from the data store; copying back is refused with a reported
        /// error. Non-paged data shows Count rows, and paged data shows PageSize rows with adding
        /// switched off and labels replaced. Missing rows are created through AddVisualRow and
        /// existing rows are refreshed. Rows past the target count are not removed. With Count 5
        /// and 3 rows, rows 0 to 2 are refreshed and rows 3 and 4 are created.
        /// </summary>
        public void ShuttleDataValues(DataShuttleDirection dsd)
        {
            if (dsd == DataShuttleDirection.UserInterfaceToBusinessObject)
            {
                ErrorReporter.ErrorReporter.ReportError("OperationsUIClientWPFControls", ErrorLevel.High, "ABPDGridControl.ShuttleDataValues was called with ToDataStore specified, an invalid value", true, true, true);
                return;
            }

            if (this.lstsnColumns.Count > 0)
            {
                DataElement de = this.lstsnColumns[0].DataElement;  // Letting the first column speak for the whole grid
                if (de != null)
                {
                    int nCountToViewMax = de.Count;           // Shuttle this many values (if not paginated)
                    if (de.IsPaged == true)
                    {
                        nCountToViewMax = de.PageManager.PageSize;
                        this.lblAddRow.Foreground = ABPDMediaResources.scbSubHeaderDisabled;
                        this.btnAddRow.IsEnabled = false;

                        lblLimit.Content = " [Paged, " + de.PageManager.PageSize + " Rows]";
                        lblLimit.Foreground = ABPDMediaResources.scbSubHeaderDisabled;

                        lblMinimum.Content = "";
                        lblMinimum.Foreground = ABPDMediaResources.scbSubHeaderDisabled;
                    }

                    for (int nIndex = 0; nIndex < nCountToViewMax; nIndex++)  // Iterate across the number of rows
                    {
                        // A row count minus one below nIndex means row nIndex does not exist yet.
                        if (this.lstVisualRows.Count - 1 < nIndex)           // If it doesn't exist then create a new one - i.e. new a new line in the display - and then copy the data in
                        {
                            this.AddVisualRow(null, null);
                        }
                        else
                        {
                            this.lstVisualRows[nIndex].ShuttleDataValues(dsd);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selects a row and points the detail controls at it. nNewRowIndex must be a valid index
        /// into lstVisualRows. The old row is deselected only if its index is still in range, which
        /// it may not be after a delete. FieldIndexesAreUpdating stays true while the detail
        /// controls are changed and is cleared before the final validation.
        /// </summary>
        public void UpdateCurrentRowIndex(int nNewRowIndex)
        {
            if (this.CurrentRowIndex != -1 && this.CurrentRowIndex < this.lstVisualRows.Count)
            {
                this.lstVisualRows[this.CurrentRowIndex].Deselect();
            }
            this.lstVisualRows[nNewRowIndex].Select();
            this.CurrentRowIndex = nNewRowIndex;

            this.SchemeNode.WPFForm().FieldIndexesAreUpdating = true;
            if (this.lstsnColumns.Count > 0)
            {
                if (this.lstsnColumns[0].DataElement != null)
                {
                    // Moves the first column's associated elements to the new row, so reads of
                    // their Value in the loop below return that row's data.
                    this.lstsnColumns[0].DataElement.SetAssociatedIndex(nNewRowIndex);
                }
            }

            foreach (SchemeNode sn in this.lstsnAssociatedDetail)
            {
                sn.Control.IsEnabled = true;  // they have been shut down, this ungrays them

                ABPDTextBox abpdtb = null;
                ABPDComboBox abpdcb = null;
                ABPDRadioButton abpdrb = null;
                ABPDCheckBox abpdchb = null;

                // Text and combo boxes are first disabled and re-enabled only when their element
                // has a selected predicate. A row beyond the element's Count is shown blank.
                if ((abpdtb = sn.Control as ABPDTextBox) != null)
                {
                    abpdtb.IsEnabled = false;
                    abpdtb.EditViewIndex = nNewRowIndex;
                    if (nNewRowIndex >= sn.DataElement.Count)
                    {
                        // Change events are suppressed while blanking, so clearing the text is not
                        // treated as a user edit.
                        abpdtb.IgnoreTextChangedEvents = true;
                        abpdtb.Text = "";
                        abpdtb.IgnoreTextChangedEvents = false;
                    }
                    else
                    {
                        abpdtb.ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);
                        // if this is in a grid it is normally a detail section, i.e. it enters a bunch of arguments for the operations, so it will never have predicates
                        if (sn.DataElement.IsPredicateSelected)   // This serves in particular to accommodate the fact that its on a new line
                        {
                            abpdtb.IsEnabled = true;
                        }
                    }
                }
                else if ((abpdcb = sn.Control as ABPDComboBox) != null)
                {
                    abpdcb.IsEnabled = false;
                    abpdcb.EditViewIndex = nNewRowIndex;
                    if (nNewRowIndex >= sn.DataElement.Count)
                    {
                        abpdcb.IgnoreSelectedIndexChangedEvents = true;
                        abpdcb.Text = "";
                        abpdcb.IgnoreSelectedIndexChangedEvents = false;
                        abpdcb.IsEnabled = false;
                    }
                    else
                    {
                        // The value is copied only when the element's current row index holds
                        // data.
                        if (sn.DataElement.RowIndex < sn.DataElement.Count)
                        {
                            abpdcb.ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);
                        }
                        if (sn.DataElement.IsPredicateSelected)
                        {
                            abpdcb.IsEnabled = true;
                        }
                    }
                }
                else if ((abpdrb = sn.Control as ABPDRadioButton) != null)
                {
                    // A radio button's enabled state follows only its own element's predicate,
                    // both inside and outside the data range.
                    if (abpdrb.SchemeNode.DataElement.IsPredicateSelected)
                    {
                        abpdrb.IsEnabled = true;
                    }
                    else
                    {
                        abpdrb.IsEnabled = false;
                    }

                    abpdrb.EditViewIndex = nNewRowIndex;
                    if (nNewRowIndex >= sn.DataElement.Count)
                    {
                        abpdrb.IgnoreSelectionChangeEvents = true;
                        abpdrb.IsChecked = false;
                        abpdrb.IgnoreSelectionChangeEvents = false;
                    }
                    else
                    {
                        if (sn.DataElement != null)
                        {
                            // The button is checked when the row's value equals the value this
                            // radio button stands for. Other buttons of the same group are updated
                            // in their own pass.
                            if (sn.DataElement.Value == abpdrb.SelectionValue)
                            {
                                abpdrb.IsChecked = true;
                            }
                            else
                            {
                                abpdrb.IsChecked = false;
                            }
                        }
                    }
                    if (this.lstsnColumns.Count > 0)
                    {
                        if (this.lstsnColumns[0].DataElement != null)
                        {
                            // The associated index is set again after each radio button, putting
                            // the shared elements back on the new row.
                            this.lstsnColumns[0].DataElement.SetAssociatedIndex(nNewRowIndex);
                        }
                    }
                }
                else if ((abpdchb = sn.Control as ABPDCheckBox) != null)
                {
                    // A check box keeps the enabled state set at the start of the loop. Only its
                    // checked state follows the row value compared with TrueValue.
                    abpdchb.EditViewIndex = nNewRowIndex;
                    if (nNewRowIndex >= sn.DataElement.Count)
                    {
                        abpdchb.IgnoreSelectionChangeEvents = true;
                        abpdchb.IsChecked = false;
                        abpdchb.IgnoreSelectionChangeEvents = false;
                    }
                    else
                    {
                        if (sn.DataElement != null)
                        {
                            if (sn.DataElement.Value == sn.DataElement.TrueValue)
                            {
                                abpdchb.IsChecked = true;
                            }
                            else
                            {
                                abpdchb.IsChecked = false;
                            }
                        }
                    }
                }
            }

            if (this.DetailGroup != null)
            {
                // The row number is shown one-based, so index 0 displays " Row 1 Selected".
                this.DetailGroup.Detail = " Row " + (nNewRowIndex + 1) + " Selected";
            }

            this.SchemeNode.WPFForm().FieldIndexesAreUpdating = false;
            this.SchemeNode.WPFForm().Form_Perform_Validation();
        }
        #region ABPDDisplayModifier Implementation

        /// <summary>
        /// Always adds the adornment to the grid-wide handler. With a real row index it is also
        /// added to that row's cell for the element's column. Row indexes beyond the visual rows
        /// are ignored.
        /// </summary>
        public void ABPDDisplayModifier_Add(Adornments aToBeAdded, DataElement de, int nPageIndex, int nRowIndex)
        {
            if (nRowIndex == -1)
            {
                dash.ABPDDisplayModifier_Add(aToBeAdded);
                return;
            }
            dash.ABPDDisplayModifier_Add(aToBeAdded);

            if (this.lstVisualRows.Count > 0 && this.lstVisualRows.Count > nRowIndex)
            {
                this.lstVisualRows[nRowIndex].Cells[de.ColumnIndex].ABPDDisplayModifier_Add(aToBeAdded, de, nPageIndex, nRowIndex);
            }
        }

        /// <summary>
        /// Removes the adornment from the grid-wide handler and, for a real row index, from the
        /// matching cell. Row indexes beyond the visual rows are ignored.
        /// </summary>
        public void ABPDDisplayModifier_Remove(Adornments aToBeRemoved, DataElement de, int nPageIndex, int nRowIndex)
        {
            dash.ABPDDisplayModifier_Remove(aToBeRemoved);

            if (nRowIndex != -1)
            {
                dash.ABPDDisplayModifier_Remove(aToBeRemoved);

                if (this.lstVisualRows.Count > 0 && this.lstVisualRows.Count > nRowIndex)
                {
                    this.lstVisualRows[nRowIndex].Cells[de.ColumnIndex].ABPDDisplayModifier_Remove(aToBeRemoved, de, nPageIndex, nRowIndex);
                }
            }
        }

        /// <summary>
        /// With nRowIndex -1 the whole column is cleared across the visual rows. For paged data the
        /// loop stops at the smaller of PageSize and the visual row count, so a page size of 10
        /// with 4 rows clears 4 cells. Otherwise only the given row's cell is cleared, if that row
        /// exists.
        /// </summary>
        public void ABPDDisplayModifier_Clear(DataElement de, int nPageIndex, int nRowIndex)
        {
            if (nRowIndex == -1)
            {
                // Clear by column regardless of rows - (row loop not possible to prevent performance hit).
                if (de.IsPaged == true)
                {
                    // If there are less rows in visual grid then rows in page then column wont get cleared. so by far the best solution is to clear based on grid rows
                    int MAX = de.PageManager.PageSize;
                    if (MAX > lstVisualRows.Count)
                    {
                        MAX = lstVisualRows.Count;
                    }

                    for (int i = 0; i < MAX; i++)
                    {
                        lstVisualRows[i].Cells[de.ColumnIndex].ABPDDisplayModifier_Clear(de, nPageIndex, nRowIndex);
                    }
                    return;
                    
                }
                else
                {
                    for (int i = 0; i < lstVisualRows.Count; i++)
                    {
                        lstVisualRows[i].Cells[de.ColumnIndex].ABPDDisplayModifier_Clear(de, nPageIndex, nRowIndex);
                    }
                    return;

                }
            }

            if (this.lstVisualRows.Count > nRowIndex)
            {
                this.lstVisualRows[nRowIndex].Cells[de.ColumnIndex].ABPDDisplayModifier_Clear(de, nPageIndex, nRowIndex);
            }
        }

        #endregion

        #region ABPDCommandControlInterface Implementation

        /// <summary>
        /// Stores no value. It only reports an edit on this grid to the form and returns false.
        /// </summary>
        public bool CCISetValue(String sNewValue)
        {
            this.SchemeNode.WPFForm().Notification_EditOccurred(this.SchemeNode);
            return false;
        }

        public void CCISetExclusionList(List<String> lstExclusions)
        {
            return;
        }

        /// <summary>
        /// Reports the IsEnabled property declared above, which returns base.IsEnabled.
        /// </summary>
        public Boolean CCIIsEnabled()
        {
            return this.IsEnabled;
        }

        public void CCISetToEnabled(DataElement de)
        {
        }

        public void CCISetToDisabled(DataElement de)
        {
        }

        /// <summary>
        /// The header is found by ColumnIndex, which matches its position in lstGridColumnHeaders.
        /// </summary>
        public void CCISetSourceListDataElement(DataElement deTarget, DataElement deSourceList)
        {
            lstGridColumnHeaders[deTarget.ColumnIndex].SourceDataListDataElement = deSourceList;
        }

        /// <summary>
        /// Sets the maximum from text and re-checks the row count. Null leaves the maximum
        /// unchanged but still re-checks. Empty or a single space becomes "0", and text that cannot
        /// be parsed also gives 0, shown as "[Automatic]". The error is cleared before it may be
        /// added again, so repeated calls do not stack messages. With a limit of "2" and 3 rows,
        /// the message is added.
        /// </summary>
        public void CCISetMaximumNumberOfRows(string sMaximumNumberOfRows)
        {
            if (sMaximumNumberOfRows != null)
            {
                if (sMaximumNumberOfRows == "" || sMaximumNumberOfRows == " ")
                {
                    sMaximumNumberOfRows = "0";        // DCS Parser has this problem in it 
                }
                try
                {
                    this.MaximumNumberOfRows = Convert.ToInt32(sMaximumNumberOfRows);
                }
                catch (Exception)
                {
                    this.MaximumNumberOfRows = 0;   // Automatic Count
                }
            }

            if (this.lstsnColumns.Count > 0)
            {
                this.lstsnColumns[0].DataElement.ErrorMessages_Clear("CCISetMinimumNumberOfRows", CommandEvents.beforeOscommandende);
            }

            if (this.MaximumNumberOfRows != -1 && this.lstVisualRows.Count > this.MaximumNumberOfRows)
            {
                if (this.lstsnColumns.Count > 0)
                {
                    this.lstsnColumns[0].DataElement.ErrorMessages_Add("CCISetMinimumNumberOfRows", CommandEvents.beforeOscommandende, "The number of rows exceeds the limit, extra rows must be removed.");
                }
            }

            this.SetButtonState();

        }

        /// <summary>
        /// Null leaves the minimum unchanged. Text that is not an integer is not caught here and
        /// makes Convert.ToInt32 throw a FormatException.
        /// </summary>
        public void CCISetMinimumNumberOfRows(string sMinimumNumberOfRows)
        {
            if (sMinimumNumberOfRows != null)
            {
                this.MinimumNumberOfRows = Convert.ToInt32(sMinimumNumberOfRows);
            }

            this.SetButtonState();

        }

        public int CCIGetNumberOfRows()
        {
            return this.Rows.Count;
        }

        public int CCIGetCurrentIndex()
        {
            return this.CurrentRowIndex;
        }

        private void SetInputValidation(String sField, String sType)
        {
        }

        void ABPDPageControllerInterface.SetInputValidation(String sField, String sType)
        {

        }

        #endregion

        #region IDynamicListManagerUpdate Implementation

        /// <summary>
        /// Runs when list sListName changes, for every column bound to that list. It refreshes the
        /// display names from the stored values, gathers the list's ValueColumn entries, clears
        /// stored values no longer in the list along with their origin flags, and then reloads the
        /// rows. Paged data is walked page by page by setting PageIndex. ShuttleDataValues runs
        /// once per matching column.
        /// </summary>
        void IDynamicListManagerUpdate.UpdateDynamicLists(String sListName)
        {
            DataSet ds = dlm.GetAllLists();

            if (ds != null)
            {
                foreach (SchemeNode sn in this.lstsnColumns)
                {
                    if (sn.DataElement != null && sn.DataElement.InternalListName != null && sn.DataElement.InternalListName == sListName)
                    {
                        // Estimate the displaying name from the value inside of the dataelement
                        if (sn.DataElement.IsPaged)
                        {
                            for (int nPage = 0; nPage < sn.DataElement.PageManager.PageCount; nPage++)
                            {
                                sn.DataElement.PageManager.PageIndex = nPage;
                                if (sn.DataElement.IsColumn)
                                {
                                    for (int i = 0; i < sn.DataElement.PageManager.PageSize; i++)
                                    {
                                        sn.DataElement.RowIndex = i;
                                        // Paged rows are looked up only when they have a non-empty
                                        // value and data, so empty page slots are skipped.
                                        if (String.IsNullOrEmpty(sn.DataElement.Value) == false && sn.DataElement.HasData)
                                        {
                                            sn.DataElement.SelectedListItem = dlm.GetDisplayNameColumn(sListName, sn.DataElement.Value);
                                        }
                                    }
                                }
                                else
                                {
                                    sn.DataElement.RowIndex = 0;
                                    if (String.IsNullOrEmpty(sn.DataElement.Value) == false && sn.DataElement.HasData)
                                    {
                                        sn.DataElement.SelectedListItem = dlm.GetDisplayNameColumn(sListName, sn.DataElement.Value);
                                    }
                                }
                            }
                        }
                        else
                        {
                            for (int i = 0; i < sn.DataElement.Count; i++)
                            {
                                sn.DataElement.RowIndex = i;
                                if (sn.DataElement.Value != null)
                                {
                                    sn.DataElement.SelectedListItem = dlm.GetDisplayNameColumn(sListName, sn.DataElement.Value);
                                }
                            }
                        }
                        // Make a list of just values
                        List<String> lst = new List<String>();
                        // The table is looked up by the column's list name, which the check above
                        // made equal to sListName.
                        foreach (DataRow dr in ds.Tables[sn.DataElement.InternalListName].Rows)
                        {
                            lst.Add(dr["ValueColumn"].ToString());
                        }

                        // Clear the values that are not in the list
                        if (sn.DataElement.Count > 0)
                        {
                            if (sn.DataElement.IsPaged)
                            {
                                for (int nPage = 0; nPage < sn.DataElement.PageManager.PageCount; nPage++)
                                {
                                    sn.DataElement.PageManager.PageIndex = nPage;
                                    if (sn.DataElement.IsColumn)
                                    {
                                        for (int i = 0; i < sn.DataElement.PageManager.PageSize; i++)
                                        {
                                            sn.DataElement.RowIndex = i;
                                            if (String.IsNullOrEmpty(sn.DataElement.Value) == false && lst.Contains(sn.DataElement.Value) == false)
                                            {
                                                sn.DataElement.Value = null;
                                                sn.DataElement.IsUserValue = false;
                                                sn.DataElement.IsLoadedValue = false;
                                                sn.DataElement.IsDefaultValue = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        sn.DataElement.RowIndex = 0;
                                        if (String.IsNullOrEmpty(sn.DataElement.Value) == false && lst.Contains(sn.DataElement.Value) == false)
                                        {
                                            sn.DataElement.Value = null;
                                            sn.DataElement.IsUserValue = false;
                                            sn.DataElement.IsLoadedValue = false;
                                            sn.DataElement.IsDefaultValue = false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                for (int i = 0; i < sn.DataElement.Count; i++)
                                {
                                    sn.DataElement.RowIndex = i;
                                    // Non-paged rows are checked with a null test only, so an
                                    // empty string not found in the list is also cleared.
                                    if (sn.DataElement.Value != null && lst.Contains(sn.DataElement.Value) == false)     // if there is not a match, it is probably not the right list
                                    {
                                        sn.DataElement.Value = null;
                                        sn.DataElement.IsUserValue = false;
                                        sn.DataElement.IsLoadedValue = false;
                                        sn.DataElement.IsDefaultValue = false;
                                    }
                                }
                            }
                        }
                        // Shuttle down to the user interface, once the values no longer in the
                        // list are cleared
                        this.ShuttleDataValues(DataShuttleDirection.BusinessObjectToUserInterface);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the form's DataChangedNegativeCase flag, as DeleteVisualRow does before its
        /// validation.
        /// </summary>
        public void FlagResetData()
        {
            this.SchemeNode.WPFForm().DataChangedNegativeCase = true;
        }

        /// <summary>
        /// Rebuilds every visual row from the data store. IsFormLoading is held true so
        /// AddVisualRow skips validation for each row. The flag is cleared before the edit
        /// notification, so that notification runs with loading off.
        /// </summary>
        public void RecreateRows()
        {
            this.SchemeNode.WPFForm().IsFormLoading = true;

            this.DeleteAllRowsVisualElementsOnly();
            this.ShuttleDataValues(DataShuttleDirection.BusinessObjectToUserInterface);

            this.SchemeNode.WPFForm().IsFormLoading = false;
            this.SchemeNode.WPFForm().Notification_EditOccurred(this.SchemeNode);
        }

        /// <summary>
        /// When true, the add and delete buttons are disabled, and stay disabled after rows are
        /// added and in SetButtonState.
        /// </summary>
        public Boolean RowAdditionDeletionHandledInternally
        {
            get { return bRowAdditionDeletionHandledInternally; }
            // Setting true disables and greys both buttons. Setting false only stores the value;
            // the buttons are re-enabled later by AddVisualRow, SetButtonState or DeleteVisualRow.
            set
            {
                bRowAdditionDeletionHandledInternally = value;
                if (value)
                {
                    this.btnAddRow.IsEnabled = false;
                    this.SetButtonDisplayState(this.btnAddRow, this.lblAddRow, false);
                    this.btnDeleteRow.IsEnabled = false;
                    this.SetButtonDisplayState(this.btnDeleteRow, this.lblDeleteRow, false);
                }
            }
        }
        /// <summary>
        /// Defaults to false, so the add and delete buttons work until this is set.
        /// </summary>
        private Boolean bRowAdditionDeletionHandledInternally;

        #endregion
    }

}
