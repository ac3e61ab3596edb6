namespace BelneLia.BatchPlus.Operations.UserInterface
{
  using System;
  using System.Collections.Generic;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Media;

  using BelneLia.BatchPlus.ApplicationABPD;
  using BelneLia.BatchPlus.Operations.Commands;
  using BelneLia.BatchPlus.Operations.DynamicListManager;
  using BelneLia.BatchPlus.Types;
  using System.Data;
  using ABPDUnmanagedInterface;

  /// <summary>The combo box class for the HMI and ABPD.</summary>
  public class ABPDComboBox : Border, IDynamicListManagerUpdate, ABPDDisplayModifier, ABPDPageControllerInterface,
                                           ABPDCommandControlInterface, ABPDRemoteEventTriggerInterface, ABPDUnwinder
  {
    UnmanagedBPMaterial BPMaterial;

    // the highlight color used to decide the foreground of a highlighted selection box
    static Color clrHighlight;

    /// <summary>
    /// The blue is fixed here and compared to the system highlight color to choose the foreground
    /// over a highlighted selection.
    /// </summary>
    static ABPDComboBox()
    {
      clrHighlight.A = 255;
      clrHighlight.R = 51;
      clrHighlight.G = 153;
      clrHighlight.B = 255;
    }

    #region Private members

    // the scheme node this combo box is connected to
    private SchemeNode SchemeNode;

    // exclusion list handling
    private List<string> lstExclusionList;
    private Dictionary<string, int> dyOriginalList;

    private bool bIgnoreSelectedIndexChangedEvents;
    private bool bPendingFocusToMe;

    // the display adornments handler
    private ABPDDisplayAdornamentsServiceHandler dash;

    // show the standard editable combo box
    private ComboBox cbCore = new ComboBox();

    // We need an element to which to add the ToolTip -- can't be the one that is enabled/disabled
    //                                                    or it never shows--most are disabled
    // so, let's use a WrapPanel
    WrapPanel wp = new WrapPanel();

    #endregion Private members

    #region Public Properties
    /// <summary>The items in the combo box control.</summary>
    public ItemCollection Items
    {
      get { return cbCore.Items; }
    }

    /// <summary>The core control of this combo box.</summary>
    public ComboBox CoreControl
    {
      get { return cbCore; }
    }

    /// <summary>
    /// Gets or sets the text for the combo control.
    /// </summary>
    public string Text
    {
      get { return cbCore.Text; }
      set { cbCore.Text = value; }
    }
    /// <summary>
    /// Gets or sets flag indicating a focus on this control needs to be set.
    /// </summary>
    public bool PendingFocusToMe
    {
      get { return bPendingFocusToMe; }
      set { bPendingFocusToMe = value; }
    }
    /// <summary>
    /// Gets or sets flag to ignore the selected index changed events of this combobox.
    /// </summary>
    public bool IgnoreSelectedIndexChangedEvents
    {
      get { return bIgnoreSelectedIndexChangedEvents; }
      set { bIgnoreSelectedIndexChangedEvents = value; }
    }
    /// <summary>
    /// Gets or sets the is read only property of the combo box.
    /// </summary>
    public bool IsReadOnly
    {
      get { return cbCore.IsReadOnly; }
      set
      {
        cbCore.IsReadOnly = value;
        // A read-only combo is disabled and its element read only, as for the text box.
        if (value) cbCore.IsEnabled = false;
        DataElementConnection.IsReadOnly = value;
      }
    }
    /// <summary>
    /// Gets or sets the edit view index.
    /// </summary>
    public int EditViewIndex { get; set; }
    /// <summary>
    /// Gets the data element connection.
    /// </summary>
    /// <value>
    /// The data element connection returned from the scheme node DataElement.
    /// </value>
    public DataElement DataElementConnection
    {
      get
      {
        if (SchemeNode != null)
          return SchemeNode.DataElement;
        return null;
      }
    }

    // the DataSet object
    private DataSet dsDataSource;
    /// <summary>
    /// Gets or sets the dataset.
    /// </summary>
    /// <value>
    /// The dataset.
    /// </value>
    public DataSet DataSet
    {
      get { return dsDataSource; }
      set { dsDataSource = value; }
    }

    // For use in DataGrids
    private ABPDGridCell abpdgcCell;
    /// <summary>
    /// Gets or sets the ABPD grid cell.
    /// </summary>
    /// <value>
    /// The ABPD grid cell.
    /// </value>
    public ABPDGridCell ABPDGridCell
    {
      get { return abpdgcCell; }
      set { abpdgcCell = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is grid cell editor.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is grid cell editor; otherwise, <c>false</c>.
    /// </value>
    public bool IsGridCellEditor { get; set; }

    /// <summary>
    /// Add notification icons.
    /// </summary>
    /// <param name="i">Picture.</param>
    public void AddNotificationIcons(Image i)
    {
      wp.Children.Add(i);
    }

    #endregion Public Properties


    #region Constructor and methods

    /// <summary>The constructor for the ABPDComboBox class.</summary>
    /// <param name="snArg">The scheme node.</param>
    /// <param name="bOnTheFlyEditorArg">
    /// a flag to treat this combo box as a pop-up editor that is displayed ON the screen.
    /// </param>
    /// <param name="bGridCell">The grid cell parameter to denote if it is a data grid cell type combobox.</param>
    public ABPDComboBox(SchemeNode snArg, bool bOnTheFlyEditorArg, bool bGridCell)
    {
      BPMaterial = UnmanagedBPMaterial.GetUnManagedBPMaterialSingleton();
      this.IsGridCellEditor = bGridCell;
      // add the combo box to the canvas
      wp.Children.Add(cbCore);
      this.Child = wp;
      cbCore.BorderBrush = ABPDMediaResources.scbBorderHalfOpacity;

      SchemeNode = snArg;

      // The list is fetched before bOnTheFlyEditor is set. Both branches fill the items only when
      // the list and its table are there.
      DataSet ds = SchemeNode.ABPDControlContainer().GetList(
                         snArg.DataElement.InternalListName, SchemeNode.ABPDControlContainer().DOP);

      bOnTheFlyEditor = bOnTheFlyEditorArg;

      ALTAVANContextMenuCreator accRef = new ALTAVANContextMenuCreator();
      ContextMenu cm = accRef.GetContextMenu(SchemeNode);
      this.ContextMenu = cm;

      // On-the-fly editors do not register for list updates and do not become the node's Control.
      // Changes are pushed back to the node's real control in Event_SelectionChanged.
      if (bOnTheFlyEditor)
      {
        if (ds != null && ds.Tables.Contains(DataElementConnection.InternalListName))
        {
          foreach (DataRow drCombo in ds.Tables[DataElementConnection.InternalListName].Rows)
          {
            cbCore.Items.Add(drCombo["DisplayNameColumn"]);
          }
        }
        cbCore.SelectedItem = SchemeNode.ABPDControlContainer().GetDisplayNameColumn(DataElementConnection.InternalListName, DataElementConnection.Value);
        DataElementConnection.SelectedListItem = SchemeNode.ABPDControlContainer().GetRootNameColumn(DataElementConnection.InternalListName, DataElementConnection.Value, true);

        // may select a grid view item
        this.Width = SchemeNode.ABPDControlContainer().GetListWidth(DataElementConnection.InternalListName);

        this.Height = 20;
        cm.Items.Add(new Separator());
        MenuItem miJumpToField = new MenuItem();
        miJumpToField.Header = "Jump to field";
        miJumpToField.Click += new RoutedEventHandler(Event_MenuItem_JumpToField_Click);
        cm.Items.Add(miJumpToField);
      }
      else
      {
        // Grid cells leave SchemeNode.Control alone so that it keeps pointing at the grid control.
        if (!bGridCell)
        {
          SchemeNode.Control = cbCore;
        }
        if (ds != null) // in case a dynamic list name hasn't been set
        {
          if (SchemeNode.DataElement != null &&
              SchemeNode.DataElement.InternalListName != null)
          {
            if (ds.Tables.Contains(SchemeNode.DataElement.InternalListName))
            {
              // Registration happens only when the list table exists. Unwind unregisters
              // unconditionally.
              DynamicListManager.RegisterForUpdates(this);
              foreach (DataRow dr in ds.Tables[SchemeNode.DataElement.InternalListName].Rows)
              {
                cbCore.Items.Add(dr["DisplayNameColumn"]);
              }
              // Runs after the items are added, because SelectedItem can only match an item
              // already in the list.
              this.ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);
              cbCore.MinWidth = SchemeNode.ABPDControlContainer().GetListWidth(DataElementConnection.InternalListName);
              cbCore.MinHeight = 20;
              
              if (bGridCell)
              {
                // In a grid the width is pinned to the column width, which replaces the list width
                // set above.
                cbCore.MinWidth = cbCore.MaxWidth = ABPDMediaResources.dColumnWidth;
                cbCore.MinHeight = 20;
              }
            }
          }
        }
      }

      cbCore.ToolTip = "";
      cbCore.ToolTipOpening += new ToolTipEventHandler(Event_ToolTipOpening);
      cbCore.GotFocus += new RoutedEventHandler(Event_GotFocus);
      cbCore.LostFocus += new RoutedEventHandler(Event_LostFocus);

      cbCore.DropDownOpened += new EventHandler(Event_DropDownOpened);
      cbCore.DropDownClosed += new EventHandler(Event_DropDownClosed);

      cbCore.KeyDown += new KeyEventHandler(Event_KeyDown);

      dash = new ABPDDisplayAdornamentsServiceHandler(cbCore, this);
    }


    void Event_KeyDown(object sender, KeyEventArgs e)
    {
      // Return and Tab commit the current selection the same way closing the drop-down does.
      if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Tab)
      {
        // The null arguments are never read by the handler.
        Event_SelectionChanged(null, null);
      }
    }

    /// <summary>The property to toggle the enabled property of the combo box.</summary>
    public bool IsEnabled
    {
      get { return cbCore.IsEnabled; }
      set
      {
        // A read-only combo is always disabled, and the outer Border's enabled state is left
        // unchanged.
        if (IsReadOnly)
        {
          cbCore.IsEnabled = false;
          return;
        }

        // A paged element with no pages, or a column element with no rows, forces the control
        // disabled whatever value is requested.
        if (DataElementConnection.IsPaged)
        {
          if (DataElementConnection.PageManager.PageCount == 0)
          {
            value = false;
          }
        }
        if (DataElementConnection.IsColumn)
        {
          if (DataElementConnection.Count == 0)
          {
            value = false;
          }
        }
        base.IsEnabled = value;
        cbCore.IsEnabled = value;
      }
    }

    /// <summary>
    /// The helper logic to show the corresponding field in the field-table view
    /// </summary>
    /// <param name="sender">The source object.</param>
    /// <param name="e">Event arguments.</param>
    void Event_MenuItem_JumpToField_Click(object sender, RoutedEventArgs e)
    {
      // Groups are collected from this node up to the root and expanded by popping, so the
      // outermost group opens first.
      Stack<ABPDGroupProxy> stGroupsToExpand = new Stack<ABPDGroupProxy>();
      SchemeNode snTrav = this.SchemeNode;
      while (snTrav != null)
      {
        ABPDConvertableConfigurableGroupBox gb = snTrav.Control as ABPDConvertableConfigurableGroupBox;
        if (gb != null && gb.IsCollapsed)
        {
          stGroupsToExpand.Push(gb.ABPDGroupProxy);
        }
        snTrav = snTrav.Parent;
      }
      while (stGroupsToExpand.Count > 0)
      {
        ABPDGroupProxy grp = stGroupsToExpand.Pop();
        grp.Event_CollapsedRestore_Click(null, null);
      }
      if (SchemeNode.Control != null)
      {
        ABPDUitlities.ExpandAndBringIntoView(this.SchemeNode);
        if (SchemeNode.Control is ABPDComboBox)
        {
          ABPDUitlities.Display_SearchState((SchemeNode.Control as ABPDComboBox).CoreControl);
          (SchemeNode.Control as ABPDComboBox).CoreControl.Focus();
        }
        else if (SchemeNode.Control is ABPDGridControl)
        {
          (SchemeNode.Control as ABPDGridControl).HighlightAndEditCell(this.SchemeNode, this.OnTheFlyPageIndex, this.OnTheFlyRowIndex);
        }
      }
    }

    /// <summary>
    /// The event handler when the combo box got past focus.
    /// </summary>
    /// <param name="sender">The source object.</param>
    /// <param name="e">Event arguments.</param>
    void Event_GotFocus(object sender, RoutedEventArgs e)
    {
      // White text is used over the selection highlight only when the system highlight color
      // differs from the fixed blue set in the static constructor. Otherwise black is used.
      if (this.cbCore.IsSelectionBoxHighlighted &&
          !clrHighlight.Equals(System.Windows.SystemColors.HighlightColor))
      {
        cbCore.Foreground = Brushes.White;
      }
      else
      {
        cbCore.Foreground = Brushes.Black;
      }

      if (bOnTheFlyEditor)
      {
        SchemeNode.ABPDControlContainer().FieldFocused = SchemeNode;
      }
      else
      {
        // A grid cell that is being edited does not report focus again, which avoids a second
        // focus notification for the same cell.
        if ((this.ABPDGridCell == null) ||
            (this.ABPDGridCell != ABPDGridCell.ABPDGridCellInEdit))
        {
          SchemeNode.ABPDControlContainer().Notification_FocusedObject(SchemeNode);
        }
      }

      dash.ABPDDisplayModifier_Add(Adornments.Focus);
    }

    /// <summary>
    /// The event handler when the combo box loses focus.
    /// </summary>
    /// <param name="sender">The source object.</param>
    /// <param name="e">Event arguments.</param>
    void Event_LostFocus(object sender, RoutedEventArgs e)
    {
      if (this.cbCore.IsSelectionBoxHighlighted &&
          !clrHighlight.Equals(System.Windows.SystemColors.HighlightColor))
      {
        cbCore.Foreground = Brushes.White;
      }
      else
      {
        cbCore.Foreground = Brushes.Black;
      }

      dash.ABPDDisplayModifier_Remove(Adornments.Focus);

      // A selection made with the arrow keys is committed when the field is left.
      DataElementConnection.RowIndex = bOnTheFlyEditor ? OnTheFlyRowIndex : EditViewIndex;
      if (cbCore.SelectedItem != null && (string)cbCore.SelectedItem != DataElementConnection.SelectedListItem)
      {
        Event_DropDownClosed(null, null);
      }
    }

    /// <summary>The event handler when the combo box tool tip is about to display.</summary>
    /// <param name="sender">The source object.</param>
    /// <param name="e">Event arguments.</param>
    void Event_ToolTipOpening(object sender, ToolTipEventArgs e)
    {
      TooltipManager tm = TooltipManager.GetTooltipManager(SchemeNode.WPFForm().ABPDProjectNamesLocations);
      cbCore.ToolTip = tm.ConstructToolTip(SchemeNode, this);

      // A page controller has its page index synced to its own shown index before the tooltip is
      // built.
      if (DataElementConnection.IsPageController)
      {
        ABPDPageController apc = DataElementConnection.PageManager.ManagerElement.SchemeNode.Control as ABPDPageController;
        DataElementConnection.PageManager.PageIndex = apc.EditViewIndex;
      }
    }

    /// <summary>The event handler when the combo box closes.</summary>
    /// <param name="sender">The source object.</param>
    /// <param name="e">Event arguments.</param>
    void Event_DropDownClosed(object sender, EventArgs e)
    {
      // The row is set before the commit so that the value is written to the row being edited.
      if (bOnTheFlyEditor)
        DataElementConnection.RowIndex = OnTheFlyRowIndex;
      else
        DataElementConnection.RowIndex = EditViewIndex;

      this.Event_SelectionChanged(null, null);

      if (DataElementConnection != null &&
          DataElementConnection.IsDefaultValue)
      {
        // Default-value coloring is reapplied after the commit, because the commit may have set
        // the user-value cues.
        this.SetUICuesDefaultValue();
      }

      if (cbCore != null)
      {
        if (cbCore.IsSelectionBoxHighlighted &&
            !clrHighlight.Equals(System.Windows.SystemColors.HighlightColor))
        {
          cbCore.Foreground = Brushes.White;
        }
        else
        {
          cbCore.Foreground = Brushes.Black;
        }
      }
    }

    /// <summary>The event handler when the combo box is about to open.</summary>
    /// <param name="sender">The source object.</param>
    /// <param name="e">Event arguments.</param>
    void Event_DropDownOpened(object sender, EventArgs e)
    {
      // The user-value cues are shown while the list is open, whatever the current value kind is.
      this.SetUICuesUserValue();

      // Dynamic Lists -- dynamically update the source lists combo box items

      if (DataElementConnection.InternalListName != null && DataElementConnection.InternalListName.StartsWith("FormFieldSourcedList"))
      {
        string sVal = (string)this.cbCore.SelectedItem;
        cbCore.Items.Clear();
        DataSet ds = SchemeNode.ABPDControlContainer().GetDynamicListFromDataElement(DataElementConnection.SchemeNode.ABPDControlContainer().DOP,
                                                                                     DataElementConnection.InternalListName, true); 
        foreach (DataRow dr in ds.Tables[SchemeNode.DataElement.InternalListName].Rows)
        {
          string sDisplayName = (string)dr["DisplayNameColumn"];
          cbCore.Items.Add(dr["DisplayNameColumn"]);
        }
        cbCore.SelectedItem = sVal;
      }
    }

    /// <summary>
    /// The event handler when the selection of the combo box is committed.
    /// </summary>
    /// <param name="sender">The source object.</param>
    /// <param name="e">Event arguments.</param>
    void Event_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (!bIgnoreSelectedIndexChangedEvents && SchemeNode.DataElement != null)
      {
        bool bIsPaged = SchemeNode.DataElement.IsPaged;
        int iControllerPageIndex = 0;

        if (bOnTheFlyEditor)
        {
          // Blocks recipe text generation while a row other than the one shown is being edited. It
          // is released near the end of the handler.
          SchemeNode.ABPDControlContainer().RecipeTextGenerationBlock = true;
          SchemeNode.DataElement.RowIndex = OnTheFlyRowIndex;
          if (bIsPaged)
          {
            SchemeNode.DataElement.PageManager.PageIndex = OnTheFlyPageIndex;
            // The page the controller currently shows. It is compared later to decide whether the
            // visible control shows the edited row.
            iControllerPageIndex = (SchemeNode.DataElement.PageManager.ManagerElement.SchemeNode.Control as ABPDPageController).EditViewIndex;
          }
        }
        else
        {
          SchemeNode.DataElement.RowIndex = EditViewIndex;
          if (bIsPaged)
          {
            ABPDPageController apc = SchemeNode.DataElement.PageManager.ManagerElement.SchemeNode.Control as ABPDPageController;
            SchemeNode.DataElement.PageManager.PageIndex = apc.EditViewIndex;
          }
        }

        // keep the previous value to convert the associated ranges
        string sOldUOM = SchemeNode.DataElement.Value;
        // Sets Value, the value flags and SelectedListItem from the current selection. Everything
        // after this reads the new Value.
        this.ShuttleDataValue(DataShuttleDirection.UserInterfaceToBusinessObject);

        if (this.cbCore.IsSelectionBoxHighlighted &&
            !clrHighlight.Equals(System.Windows.SystemColors.HighlightColor))
        {
          cbCore.Foreground = Brushes.White;
        }
        else
        {
          cbCore.Foreground = Brushes.Black;
        }

        // a new unit of measure converts the ranges of the associated value
        if (SchemeNode.DataElement.Key.Type == "UOM")
        {
          DataElement deAssociatedValue = SchemeNode.DataElement.AssociatedValue;
          if (deAssociatedValue != null)
          {
            double dInternalValue = 0;
            foreach (BPRange range in deAssociatedValue.Ranges.Values)
            {
              // Formats 2 and 5 carry both bounds. Formats 3, 6, 7, 9 and 10 carry only a low
              // bound. Any other format is left untouched and keeps its old unit.
              switch (range.RangeFormat)
              {
                case (long)BatchRanges.ReferenceRange:
                case (long)BatchRanges.PlusMinusAbsolutes:
                  dInternalValue = BPMaterial.UserToInternal(sOldUOM, range.LowValue, 1, 1);
                  range.LowValue = SchemeNode.ABPDControlContainer().FormatDouble(BPMaterial.InternalToUser(SchemeNode.DataElement.Value, dInternalValue, 1, 1));
                  range.LowUOM = SchemeNode.DataElement.Value;
                  dInternalValue = BPMaterial.UserToInternal(sOldUOM, range.HighValue, 1, 1);
                  range.HighValue = SchemeNode.ABPDControlContainer().FormatDouble(BPMaterial.InternalToUser(SchemeNode.DataElement.Value, dInternalValue, 1, 1));
                  range.HighUOM = SchemeNode.DataElement.Value;
                  break;
                case (long)BatchRanges.NeverLessThan:
                case (long)BatchRanges.NotMoreThanReference:
                case (long)BatchRanges.NotLessThanReference:
                case (long)BatchRanges.NonPositive:
                case (long)BatchRanges.Negative:
                  dInternalValue = BPMaterial.UserToInternal(sOldUOM, range.LowValue, 1, 1);
                  range.LowValue = SchemeNode.ABPDControlContainer().FormatDouble(BPMaterial.InternalToUser(SchemeNode.DataElement.Value, dInternalValue, 1, 1));
                  range.LowUOM = SchemeNode.DataElement.Value;
                  break;
                default:
                  break;
              }
            }
          }
        }

        ABPDSubsectionSelectionComboBox sscb = SchemeNode.Control as ABPDSubsectionSelectionComboBox;
        if (sscb != null)
        {
          sscb.RemoteUpdateSelectedItem();
        }

        DataElement deAssociated = SchemeNode.DataElement.AssociatedValue;
        if (deAssociated != null && !SchemeNode.DataElement.IsColumn)
        {
          deAssociated.ValidateValue();
          if (deAssociated.SchemeNode.Control != null)
          {
            ((ABPDTextBox)deAssociated.SchemeNode.Control).UpdateAndDisplayAdornments();
          }
        }

        if (SchemeNode.DataElement.Predicate != null)
        {
          int iRowIndex = 0;
          if (bOnTheFlyEditor)
            iRowIndex = OnTheFlyRowIndex;
          else
            iRowIndex = EditViewIndex;

          // A row index past the predicate's row count falls back to row 0 instead of addressing a
          // missing row.
          if (iRowIndex < SchemeNode.DataElement.Predicate.Count)
            SchemeNode.DataElement.Predicate.RowIndex = iRowIndex;
          else
            SchemeNode.DataElement.Predicate.RowIndex = 0;

          SchemeNode.DataElement.Predicate.IsUserValue = true;
          SchemeNode.DataElement.Predicate.IsLoadedValue = false;
          SchemeNode.DataElement.Predicate.IsDefaultValue = false;
        }

        if (bOnTheFlyEditor)
        {
          ABPDComboBox cbTarget = SchemeNode.Control as ABPDComboBox;
          ABPDGridControl gcTarget = SchemeNode.Control as ABPDGridControl;
          bool bSamePage = true;
          // An on-the-fly edit on another page, or on another row, is not mirrored into the
          // visible control. Only the data element and notifications are updated.
          if (bIsPaged && OnTheFlyPageIndex != iControllerPageIndex)
          {
            bSamePage = false;
          }

          if (cbTarget != null)
          {
            if (bSamePage && cbTarget.EditViewIndex == OnTheFlyRowIndex)
            {
              // The target's events are suppressed while its text is set, so that mirroring does
              // not run this handler again on the target.
              cbTarget.IgnoreSelectedIndexChangedEvents = true;
              cbTarget.Text = SchemeNode.ABPDControlContainer().GetDisplayNameColumn(SchemeNode.DataElement.InternalListName, SchemeNode.DataElement.Value);
              cbTarget.IgnoreSelectedIndexChangedEvents = false;
            }
            SchemeNode.ABPDControlContainer().Notification_FocusedObject(SchemeNode);
          }
          else if (gcTarget != null)
          {
            if (bSamePage)
            {
              // Only the edited cell is refreshed from the data element, not the whole grid.
              gcTarget.Rows[OnTheFlyRowIndex].Cells[SchemeNode.DataElement.ColumnIndex].ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);
              SchemeNode.ABPDControlContainer().Notification_FocusedObject(SchemeNode);
            }
          }
          SchemeNode.ABPDControlContainer().Event_NotifyValueChanged();
        }
        else if (!SchemeNode.ABPDControlContainer().FieldIndexesAreUpdating)
        {
          SchemeNode.ABPDControlContainer().Event_NotifyValueChanged();
        }

        if (bOnTheFlyEditor)
        {
          SchemeNode.ABPDControlContainer().RecipeTextGenerationBlock = false;
        }

        // High-priority commands run before normal ones, and validation runs last so that it sees
        // the values those commands set.
        CommandsProcessor.GetCommandProcessorSingleton().ProcessEventHighPriority(SchemeNode.DataElement, CommandEvents.ValueChanged);
        CommandsProcessor.GetCommandProcessorSingleton().ProcessEventNormalPriority(SchemeNode.DataElement, CommandEvents.ValueChanged);
        SchemeNode.ABPDControlContainer().Form_Perform_Validation();
      }

      // Ends grid cell editing even when events are ignored or there is no data element, so the
      // cell editor always closes.
      if (IsGridCellEditor && this.ABPDGridCell != null)
      {
        this.ABPDGridCell.Event_ComboboxEditor_EndEditing();
      }
    }

    #region Public ints

    bool bOnTheFlyEditor;
    /// <summary>
    /// Gets or sets the on the fly page index.
    /// </summary>
    /// <value>
    /// The on The fly page index.
    /// </value>
    public int OnTheFlyPageIndex { get; set; }
    /// <summary>
    /// Gets or sets the on the fly row index.
    /// </summary>
    /// <value>
    /// The on The fly row index.
    /// </value>
    public int OnTheFlyRowIndex { get; set; }

    #endregion Public ints

    #region Routines

    /// <summary>
    /// Sets the user value UI Cues.
    /// </summary>
    public void SetUICuesUserValue()
    {
      cbCore.Foreground = ABPDMediaResources.scbValueUser;
      cbCore.FontStyle = FontStyles.Normal;
    }

    /// <summary>
    /// Sets the default value UI Cues.
    /// </summary>
    public void SetUICuesDefaultValue()
    {
      cbCore.Foreground = ABPDMediaResources.scbValueDefault;
      cbCore.FontStyle = FontStyles.Normal;
    }

    /// <summary>
    /// Shuttle data values through this ABPD combo box.
    /// </summary>
    /// <param name="dsd">
    /// Shuttle direction can either be BusinessObjectToUserInterface or UserInterfaceToBusinessObject.
    /// </param>
    public void ShuttleDataValue(DataShuttleDirection dsd)
    {
      // Suppresses re-entry: any SelectionChanged raised while SelectedItem is assigned below is
      // dropped until the flag is cleared at the end. An exception in between leaves the flag set,
      // and later selection handling is then skipped.
      this.IgnoreSelectedIndexChangedEvents = true;
      // no nested paged elements, so this is safe
      if (this.bOnTheFlyEditor)
        DataElementConnection.RowIndex = OnTheFlyRowIndex;
      else
        DataElementConnection.RowIndex = EditViewIndex;
      if (dsd == DataShuttleDirection.UserInterfaceToBusinessObject)
      {
        if (DataElementConnection != null)
        {
          if (DataElementConnection.InternalListName != null)
          {
            // Safe guard against FocusLoss or Selection Changed, not sure which one triggered the event.
            // The scenario went like this : ApplyCanceledChangesCommand Execution triggered RefreshScreen, it is causing 
            // the combobox or focus lost event to trigger which in turn cause ShuttleDataValue with SelectionIndex = -1.
            // And we end up changing the value to empty which is caused an issue.
            // In case we have a combobox with index 0, we dont perform the reset logic.
            if (DataElementConnection.RowIndex >= DataElementConnection.Count &&
                DataElementConnection.Count == 1)
            {
              DataElementConnection.RowIndex = 0;
            }

            // Only an in-range row is written. Otherwise the data element keeps its old value, so
            // a refresh that reports no selection cannot blank a field.
            if (DataElementConnection.RowIndex < DataElementConnection.Count)
            {
              string sNewValue = (string)this.cbCore.SelectedItem;

              // The value column for the display name selected. A single space marks an entry that
              // takes its value from the form default instead of from the list.
              string sDefaultValue = SchemeNode.ABPDControlContainer().GetValueColumn(DataElementConnection.InternalListName, sNewValue);
              if (sDefaultValue == " ")
              {
                // in this case, we have to apply a SPECIFIC default value
                // if we are NOT a class based element
                if (DataElementConnection.Name != "PredefinedEmissionControlPath")
                {
                  DataElementConnection.IsUserValue = false;
                  DataElementConnection.IsLoadedValue = false;
                  DataElementConnection.IsDefaultValue = false;
                  string s = SchemeNode.ABPDControlContainer().Form_GetDefaultValue(DataElementConnection);
                  if (s != null)
                  {
                    sDefaultValue = s;
                    DataElementConnection.IsDefaultValue = true;
                    this.SetUICuesDefaultValue();
                    sNewValue = SchemeNode.ABPDControlContainer().GetDisplayNameColumn(DataElementConnection.InternalListName, sDefaultValue);
                  }
                }
                else
                {
                  // This named element stores this fixed value for the blank entry and treats it
                  // as a user value rather than a default.
                  sDefaultValue = "-999999999";
                  DataElementConnection.IsUserValue = true;
                  DataElementConnection.IsDefaultValue = false;
                  DataElementConnection.IsLoadedValue = false;
                  this.SetUICuesUserValue();
                }
              }
              else
              {
                DataElementConnection.IsUserValue = true;
                DataElementConnection.IsDefaultValue = false;
                DataElementConnection.IsLoadedValue = false;
                this.SetUICuesUserValue();
              }

              // For "SourceList.ShowAsCharge" (maybe others?)
              // we need to preserve the existing DataElementConnection.DisplayName
              // prior to setting the new Value
              string sOldDisplayName = SchemeNode.ABPDControlContainer().GetDisplayNameColumn(DataElementConnection.InternalListName, DataElementConnection.Value);

              // in any case get new defaultvalue and set after
              // we set the new display name string
              DataElementConnection.Value = sDefaultValue;
              DataElementConnection.SelectedListItem = SchemeNode.ABPDControlContainer().GetRootNameColumn(DataElementConnection.InternalListName, sDefaultValue, true);

              // Reassigned because the default branch may have changed sNewValue to the default's
              // display name. The flag set at the top keeps this from recursing.
              this.cbCore.SelectedItem = sNewValue;

              // The exclusion list keeps one entry per combo: the old name is removed and the new
              // one added. An empty selection adds nothing.
              if (lstExclusionList != null)
              {
                // one sSelectionItemFixForExclusionList at a time, please

                if (lstExclusionList.Contains(sOldDisplayName))
                {
                  lstExclusionList.Remove(sOldDisplayName);
                }
                if (!string.IsNullOrEmpty(sNewValue))
                  lstExclusionList.Add(sNewValue);

              }
            }
          }
        }
      }
      else // BusinessObjectToUserInterface
      {
        if (DataElementConnection != null &&
            DataElementConnection.Count > 0 &&
            DataElementConnection.Value != null)
        {
          this.cbCore.SelectedItem = SchemeNode.ABPDControlContainer().GetDisplayNameColumn(DataElementConnection.InternalListName, DataElementConnection.Value);
          DataElementConnection.SelectedListItem = SchemeNode.ABPDControlContainer().GetRootNameColumn(DataElementConnection.InternalListName, DataElementConnection.Value, true);
          if (DataElementConnection.IsDefaultValue == true)
            this.SetUICuesDefaultValue();
          else
            this.SetUICuesUserValue();
        }
        else
        {
          // With no rows or a null value, both text and selection are cleared so that no stale
          // entry from an earlier row is shown.
          cbCore.Text = null;
          this.cbCore.SelectedItem = null;
        }
      }
      this.IgnoreSelectedIndexChangedEvents = false;
    }

    /// <summary>
    /// When a call comes back to update some specific list, do it.
    /// </summary>
    /// <param name="sListNameArg">The list name argument.</param>
    public void UpdateDynamicLists(string sListNameArg)
    {
      DataSet dsTemp = SchemeNode.ABPDControlContainer().GetAllLists();
      if (dsTemp != null)
      {
        if (SchemeNode.DataElement != null &&
            SchemeNode.DataElement.InternalListName != null)
        {
          if (dsTemp.Tables.Contains(SchemeNode.DataElement.InternalListName))
          {
            // Only the list that changed is reloaded. Notices for other lists are ignored.
            if (SchemeNode.DataElement.InternalListName == sListNameArg)
            {
              cbCore.Items.Clear();
              foreach (DataRow dr in dsTemp.Tables[SchemeNode.DataElement.InternalListName].Rows)
              {
                cbCore.Items.Add(dr["DisplayNameColumn"]);
              }
              this.ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);

              // After a reload, every row whose value is no longer in the list is cleared along
              // with its flags. Rows still in the list get their SelectedListItem refreshed.
              if (SchemeNode.DataElement.Count > 0)
              {
                if (SchemeNode.DataElement.IsPaged)
                {
                  // The paged walk changes PageIndex, so the page shown is saved here and restored
                  // afterwards.
                  int iBackUpPageIndex = SchemeNode.DataElement.PageManager.PageIndex;
                  for (int kk = 0; kk < SchemeNode.DataElement.PageManager.PageCount; kk++)
                  {
                    SchemeNode.DataElement.PageManager.PageIndex = kk;
                    // Every page is walked for PageSize rows, including a last page that is only
                    // partly filled.
                    for (int k = 0; k < SchemeNode.DataElement.PageManager.PageSize; k++)
                    {
                      SchemeNode.DataElement.RowIndex = k;
                      string sName = SchemeNode.ABPDControlContainer().GetDisplayNameColumn(DataElementConnection.InternalListName, DataElementConnection.Value);
                      if (string.IsNullOrEmpty(sName))
                      {
                        SchemeNode.DataElement.Value = null;
                        SchemeNode.DataElement.IsUserValue = false;
                        SchemeNode.DataElement.IsLoadedValue = false;
                        SchemeNode.DataElement.IsDefaultValue = false;
                      }
                      else
                      {
                        // lists make contain 'null'
                        // that's just data.  No string data here
                        if (!(string.IsNullOrEmpty(SchemeNode.DataElement.Value)) &&
                            (SchemeNode.DataElement.HasData))
                        {
                          // Only the row and page this control shows update its visible selection.
                          if (this.EditViewIndex == k &&
                              iBackUpPageIndex == kk)
                          {
                            this.cbCore.SelectedItem = sName;
                          }

                          DataElementConnection.SelectedListItem = SchemeNode.ABPDControlContainer().GetRootNameColumn(DataElementConnection.InternalListName, DataElementConnection.Value, true);
                        }
                      }
                    }
                  }
                  SchemeNode.DataElement.PageManager.PageIndex = iBackUpPageIndex;
                }
                else
                {
                  // Every row is checked; the shown row is set back afterwards.
                  for (int k = 0; k < SchemeNode.DataElement.Count; k++)
                  {
                    SchemeNode.DataElement.RowIndex = k;
                    string sName = SchemeNode.ABPDControlContainer().GetDisplayNameColumn(DataElementConnection.InternalListName, DataElementConnection.Value);
                    if (string.IsNullOrEmpty(sName))
                    {
                      SchemeNode.DataElement.Value = null;
                      SchemeNode.DataElement.IsUserValue = false;
                      SchemeNode.DataElement.IsLoadedValue = false;
                      SchemeNode.DataElement.IsDefaultValue = false;
                    }
                    else
                    {
                      // lists make contain 'null'
                      // that's just data.  No string data here
                      if (!(string.IsNullOrEmpty(SchemeNode.DataElement.Value)) &&
                          (SchemeNode.DataElement.HasData))
                      {
                        if (this.EditViewIndex == k)
                        {
                          this.cbCore.SelectedItem = sName;
                        }

                        DataElementConnection.SelectedListItem = SchemeNode.ABPDControlContainer().GetRootNameColumn(DataElementConnection.InternalListName, DataElementConnection.Value, true);
                      }
                    }
                  }
                  SchemeNode.DataElement.RowIndex = this.EditViewIndex;
                }
              }
            }
          }
        }
      }
    }
    #endregion Routines


    #region ABPDDisplayModifier Implementation

    /// <summary>
    /// The ABPD display modifier implmentation to highlight this combo box.
    /// </summary>
    /// <param name="a">Type of Adornments.</param>
    /// <param name="de">The data element.</param>
    /// <param name="nPageIndex">Page Index.</param>
    /// <param name="nRowIndex">Row Index.</param>
    public void ABPDDisplayModifier_Add(Adornments a, DataElement de,
                                        Int32 nPageIndex, Int32 nRowIndex)
    {
      dash.ABPDDisplayModifier_Add(a);
    }

    /// <summary>
    /// The ABPD display modifier implmentation to remove the display adornments added to this combo box.
    /// </summary>
    /// <param name="a">Type of Adornments.</param>
    /// <param name="de">The data element.</param>
    /// <param name="nPageIndex">Page Index.</param>
    /// <param name="nRowIndex">Row Index.</param>
    public void ABPDDisplayModifier_Remove(Adornments a, DataElement de,
                                           Int32 nPageIndex, Int32 nRowIndex)
    {
      dash.ABPDDisplayModifier_Remove(a);
    }

    /// <summary>
    /// The ABPD display modifier implmentation to clear the display adornments added to this combo box.
    /// </summary>
    /// <param name="de">The data element.</param>
    /// <param name="nPageIndex">Page Index.</param>
    /// <param name="nRowIndex">Row Index.</param>
    public void ABPDDisplayModifier_Clear(DataElement de,
                                          Int32 nPageIndex, Int32 nRowIndex)
    {
      dash.ABPDDisplayModifier_Clear();
    }
    #endregion ABPDDisplayModifier Implementation


    #region ABPDPageControllerInterface Implementation
    /// <summary>
    /// Updates the index to show the correct row.
    /// </summary>
    public void PageController_IndexUpdate()
    {
      this.ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);
    }
    #endregion ABPDPageControllerInterface Implementation

    #region ABPDCommandControlInterface Implementation
    /// <summary>
    /// Set the value in this combo box.
    /// </summary>
    /// <param name="sNewValue">The value to set.</param>
    /// <returns>Return false if there is no value to assign.</returns>
    public bool CCISetValue(string sNewValue)
    {
      // Null and a single space both clear the value, which is then reported as false.
      if (sNewValue != null &&
          sNewValue != " ")
      {
        SchemeNode.DataElement.Value = sNewValue;
        this.ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);
        this.SetUICuesUserValue();
        return true;
      }
      else
      {
        SchemeNode.DataElement.Value = null;
        this.ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);
        this.SetUICuesUserValue();
        return false;
      }
    }

    /// <summary>
    /// Not implemented...
    /// </summary>
    /// <param name="deTarget">Set the value manually and prevent cascaded updates.</param>
    /// <param name="deSourceList">Set the value of this source list.</param>
    public void CCISetSourceListDataElement(DataElement deTarget, DataElement deSourceList)
    {
      return;
    }

    /// <summary>
    /// Sets the exclusion list.
    /// </summary>
    /// <param name="lstExclusionListArg">Exclusion list.</param>
    public void CCISetExclusionList(List<string> lstExclusionListArg)
    {
      lstExclusionList = lstExclusionListArg;
      // The items are recorded with their starting positions. A repeated display name would throw
      // on Add.
      dyOriginalList = new Dictionary<string, int>();
      int k = 0;
      foreach (string s in cbCore.Items)
      {
        dyOriginalList.Add(s, k++);
      }
    }

    /// <summary>
    /// Is the combo box enabled?
    /// </summary>
    /// <returns>
    ///   <c>true</c> if this instance is CCI enabled; otherwise, <c>false</c>.
    /// </returns>
    public bool CCIIsEnabled()
    {
      return cbCore.IsEnabled;
    }

    /// <summary>
    /// To set to enabled.
    /// </summary>
    /// <param name="de">The data element predicate.</param>
    public void CCISetToEnabled(DataElement de)
    {
      // Enabling happens only when the predicate is selected. Otherwise the state is left
      // unchanged, whereas disabling is unconditional.
      if (de.IsPredicateSelected)
      {
        cbCore.IsEnabled = true;
      }
    }

    /// <summary>
    /// To set to disabled.
    /// </summary>
    /// <param name="de">The data element predicate.</param>
    public void CCISetToDisabled(DataElement de)
    {
      cbCore.IsEnabled = false;
    }
    #endregion ABPDCommandControlInterface Implementation

    #region RemoteEventExecution Implementation
    /// <summary>
    /// Set the maximum number of rows (to to be used).
    /// </summary>
    /// <param name="sMaximumNumberOfRows">The maximum number of rows.</param>
    public void CCISetMaximumNumberOfRows(string sMaximumNumberOfRows)
    {
    }

    /// <summary>
    /// Set the minimum number of rows (the ones to be used).
    /// </summary>
    /// <param name="sMinimumNumberOfRows">The new minimum number of rows.</param>
    public void CCISetMinimumNumberOfRows(string sMinimumNumberOfRows)
    {
    }

    /// <summary>
    /// To get the number of rows.
    /// </summary>
    /// <returns>Returns the number of rows</returns>
    public int CCIGetNumberOfRows()
    {
      return DataElementConnection.Count;
    }
    /// <summary>
    /// To get the current index.
    /// </summary>
    /// <returns>Returns the current index.</returns>
    public int CCIGetCurrentIndex()
    {
      return (EditViewIndex);
    }
    #endregion RemoteEventExecution Implmentation

    #region Application Programmer Interfaces (APIs)

    #region Remote Execution Interface Functions
    // For Remote Event Execution Commands
    /// <summary>
    /// Provide notification of edits via the remote event execution interface.
    /// This is the ONLY visible function to the C++/CLR abstraction layer.
    /// </summary>
    public void RETI_Notification_EditOccured()
    {
      SchemeNode tsn = DataElementConnection.SchemeNode;
      tsn.ABPDControlContainer().Notification_EditOccurred(tsn);
    }

    /// <summary>
    /// Provide a means to force the form to perform validation of all fields.
    /// </summary>
    /// <param name="bBlockCommandFunctions">boolean block command functionality on/off switch.</param>
    public void RETI_Form_Perform_Validation(bool bBlockCommandFunctions)
    {
      SchemeNode tsn = DataElementConnection.SchemeNode;
      // Command functions are blocked only for the duration of this validation. An exception would
      // leave them blocked.
      if (bBlockCommandFunctions)
        tsn.ABPDControlContainer().BlockCommandFunctions = true;
      tsn.ABPDControlContainer().Form_Perform_Validation();
      if (bBlockCommandFunctions)
        tsn.ABPDControlContainer().BlockCommandFunctions = false;
    }

    #endregion

    /// <summary>
    /// Interface for validating field.
    /// </summary>
    /// <param name="sField">Field.</param>
    /// <param name="sType">Data Type.</param>
    private  void SetInputValidation(string sField, string sType)
    {
    }
    #endregion Application Programmer Interfaces (APIs)

    void ABPDPageControllerInterface.SetInputValidation(string sField, string sType)
    {
      this.SetInputValidation(sField, sType);
    }


    #endregion Constructor and methods

    #region Unwind implementation



    /// <summary>
    /// Finalizes an instance of the <see cref="ABPDComboBox" /> class.
    /// </summary>
    ~ABPDComboBox()
    {
    }


    #endregion Unwind implementation

    void ABPDUnwinder.Unwind()
    {
      // Unregistered first, so that no list update reaches this control after SchemeNode is set to
      // null below.
      DynamicListManager.UnregisterForUpdates(this);
      // pull this out of the tree
      if (this.Parent is Grid)
      {
        // enclosing grid
        Grid g = this.Parent as Grid;
        g.Children.Remove(this);
        // what shall we do if the parent is a spatial layout panel
        if (g.Parent is ABPDSpatialLayoutPanel)
          (g.Parent as ABPDSpatialLayoutPanel).Children.Remove(g);
      }
      this.SchemeNode = null;
      dash = null;
      // clean up the WrapPanel
      wp.Children.Clear();

      // Removing a newly built delegate works because delegate equality compares target and
      // method.
      cbCore.ToolTipOpening -= new ToolTipEventHandler(Event_ToolTipOpening);
      cbCore.GotFocus -= new RoutedEventHandler(Event_GotFocus);
      cbCore.LostFocus -= new RoutedEventHandler(Event_LostFocus);

      cbCore.DropDownOpened -= new EventHandler(Event_DropDownOpened);
      cbCore.DropDownClosed -= new EventHandler(Event_DropDownClosed);

      cbCore.KeyDown -= new KeyEventHandler(Event_KeyDown);

      // Nothing may touch cbCore or dash after Unwind. Every handler and public member reads one
      // of them.
      cbCore = null;
      abpdgcCell = null;
      dsDataSource = null;
    }
  }
}
