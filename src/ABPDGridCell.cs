/*
 * Shows one row's value of a data element as a flat button with a label, and swaps in a combobox
 * or textbox editor when the user clicks it or presses F2 or Return. The data element shows one
 * value at a time, chosen by its RowIndex, so each read or write first sets RowIndex from the
 * owning row, and the page index too when the element is paged. Click picks the combobox when the
 * element has an internal list name and the textbox otherwise. A static field holds the one cell
 * whose combobox is open, and EndPreviousEdit commits that edit before another editor opens.
 * Closing an editor puts the button back, reloads the label from the business object and has the
 * form raise a value-changed notice and run validation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BelneLia.BatchPlus.ResourceDialogs;
using BelneLia.BatchPlus.Types;
using System.Windows.Shapes;
using System.Linq;
using System.Windows.Media;
using System.Windows.Input;
using BelneLia.BatchPlus.ApplicationABPD;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
    using BelneLia.BatchPlus.Operations.DynamicListManager;
  /// <summary>
  /// As an ABPDDisplayModifier it forwards adornment requests to its adornment handler; as an
  /// ABPDUnwinder it can be torn down by the row that owns it.
  /// </summary>
  public class ABPDGridCell : Grid, ABPDDisplayModifier, ABPDUnwinder
  {
    private DataElement          DataElement           { get; set; }
    private SchemeNode           SchemeNode            { get; set; }
    private ABPDGridRow          ABPDGridRow           { get; set; }
    private ABPDGridColumnHeader ABPDGridColumnHeader  { get; set; }
    private DynamicListManager   DynamicListManager    { get; set; }
    /// <summary>
    /// The label is the button's content, so clicking anywhere on the value raises the button's
    /// Click.
    /// </summary>
    private Label         lblValueDisplay             = new Label();
    private Button        btnCell                     = new Button();
         /// <summary>
         /// Both editors stay null until the first click that needs them; after that they are
         /// reused.
         /// </summary>
         public ABPDTextBox       tbEditor                    ;
    private ABPDComboBox  cbEditor                    ;

    /// <summary>
    /// Applies adornments such as the focus cue to the label and the button.
    /// </summary>
    private ABPDDisplayAdornamentsServiceHandler dash;

    /// <summary>
    /// Set only by the combobox branch of Event_Click; the textbox editor ends through its own
    /// LostFocus instead.
    /// </summary>
    public static ABPDGridCell ABPDGridCellInEdit;

    public ABPDGridCell(SchemeNode sn, ABPDGridColumnHeader abpdgch, ABPDGridRow abpdgr)
    {
      SchemeNode                              = sn;
      ABPDGridColumnHeader                    = abpdgch;
      ABPDGridRow                             = abpdgr;
      DataElement                             = SchemeNode.DataElement;

      Width                                   = ABPDMediaResources.dColumnWidth;

      //Appearance Root Grid
      RowDefinition           rd              = new RowDefinition();
      rd.Height                               = GridLength.Auto;
      this.RowDefinitions.Add(rd);
      
      ColumnDefinition        cd              = new ColumnDefinition();
      // Column 0 holds the button or an editor and column 1 the separator, so the two widths add
      // up to the cell Width; with a column width of 100 that is 99 + 1.
      cd.Width                                = new GridLength(ABPDMediaResources.dColumnWidth - 1.0);
      this.ColumnDefinitions.Add(cd);

      cd                                      = new ColumnDefinition();
      cd.Width                                = new GridLength(1);
      this.ColumnDefinitions.Add(cd);

      //Appearance Cell Button
      btnCell.Background                      = Brushes.Transparent;
      btnCell.BorderBrush                     = Brushes.Transparent;
      btnCell.BorderThickness                 = new Thickness(0);
      btnCell.Padding                         = new Thickness(0);
      btnCell.Margin                          = new Thickness(0);
      this.Children.Add(btnCell);
      SetRow(btnCell, 0);
      SetColumn(btnCell, 0);

      //Appearance Value Label
      lblValueDisplay.Padding                 = new Thickness(0);
      lblValueDisplay.Margin                  = new Thickness(0);
      lblValueDisplay.Foreground              = ABPDMediaResources.scbSubHeaderForeground;
      lblValueDisplay.HorizontalContentAlignment
                                              = HorizontalAlignment.Left;
      lblValueDisplay.Width                   = ABPDMediaResources.dColumnWidth - 2;
      btnCell.Content                         = lblValueDisplay;

      //Appearance Column Separator
      Line            ln                      = new Line();
      ln.X1                                   = 0;
      ln.Y1                                   = 0;
      ln.X2                                   = 0;
      // Draws a vertical separator 22 units tall at the cell's right edge.
      ln.Y2                                   = 22;
      ln.Stroke                               = ABPDMediaResources.scbSubHeaderForeground;
      ln.StrokeThickness                      = 0.5;
      this.Children.Add(ln);
      SetRow(ln, 0);
      SetColumn(ln, 1);
      
      //Event Handling: ToolTip
      ToolTip               = "";
      ToolTipOpening       += new ToolTipEventHandler(Event_ToolTipOpening);

      //Event Handling: Left Click
      btnCell.Click        += new RoutedEventHandler(Event_Click);

      // Fills the label before any click, with the user or default value cues.
      ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);
      
      // Created after the first ShuttleDataValue, which does not use it.
      dash = new ABPDDisplayAdornamentsServiceHandler(lblValueDisplay, btnCell);

      btnCell.GotFocus += new RoutedEventHandler(Event_GotFocus);
      btnCell.LostFocus += new RoutedEventHandler(Event_LostFocus);
      // Preview lets the cell see F2 and Return before the button itself handles them.
      btnCell.PreviewKeyDown += new KeyEventHandler(btnCell_PreviewKeyDown);
    }

    ~ABPDGridCell()
    {
    }

    /// <summary>
    /// Removes the cell from a parent StackPanel, unwinds any editors and detaches every handler
    /// added in the constructor. After this the reference fields are null, so no other member
    /// should be called on the cell.
    /// </summary>
    public void Unwind()
    {
      if (Parent is StackPanel)
        (Parent as StackPanel).Children.Remove(this);
      Children.Clear();

      SchemeNode                               = null;
      DataElement                              = null;
      ABPDGridRow                              = null;
      ABPDGridColumnHeader                     = null;
      DynamicListManager                       = null;
      lblValueDisplay                          = null;

      if (tbEditor != null)
      {
        // Removing a new delegate instance works because delegates compare equal by target and
        // method.
        tbEditor.LostFocus                    -= new RoutedEventHandler(Event_TextBoxEditor_LostFocus);
        ((ABPDUnwinder)tbEditor).Unwind();
      }
      tbEditor                                 = null;

      if (cbEditor != null)
      {
        ((ABPDUnwinder)cbEditor).Unwind();
      }
      cbEditor                                 = null;

      ToolTipOpening                          -= new ToolTipEventHandler(Event_ToolTipOpening);
      btnCell.Click                           -= new RoutedEventHandler(Event_Click);
      btnCell.GotFocus -= new RoutedEventHandler(Event_GotFocus);
      btnCell.LostFocus -= new RoutedEventHandler(Event_LostFocus);
      btnCell.PreviewKeyDown -= new KeyEventHandler(btnCell_PreviewKeyDown);
      btnCell                                  = null;

      dash.Unwind();

      // Clears the static edit cell even when another cell set it.
      ABPDGridCellInEdit = null;
    }

    void btnCell_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      // Marking the key handled stops it from routing further, so the button does not act on it as
      // well.
      if (e.Key == System.Windows.Input.Key.F2 | e.Key == System.Windows.Input.Key.Return ) {
        e.Handled = true;
        Event_Click(null,null);
        return;
      }
    }

    private void Event_GotFocus(object sender, RoutedEventArgs e)
    {
      // Tells the form which scheme node has focus before showing the focus cue.
      SchemeNode.WPFForm().Notification_FocusedObject(SchemeNode);
      dash.ABPDDisplayModifier_Add(Adornments.Focus);
      return;
    }

    private void Event_LostFocus(object sender, RoutedEventArgs e)
    {
      dash.ABPDDisplayModifier_Remove(Adornments.Focus);
      return;
    }

    /// <summary>
    /// Commits the open combobox edit, whichever cell it belongs to, so at most one combobox is in
    /// edit at a time.
    /// </summary>
    public static void EndPreviousEdit()
    {
      if (ABPDGridCellInEdit != null)
      {
        ABPDGridCellInEdit.Event_ComboboxEditor_EndEditing();
        ABPDGridCellInEdit = null;
      }
    }

    /// <summary>
    /// The grid's current row is changed with the form's BlockCommandFunctions raised and then
    /// lowered. The data element is then moved to this row and page, so a read-only cell still
    /// selects its row and positions the data before returning without an editor.
    /// </summary>
    void Event_Click(object sender, RoutedEventArgs e)
    {
      SchemeNode.WPFForm().BlockCommandFunctions       = true;
      ABPDGridRow.ABPDGridControl.UpdateCurrentRowIndex(ABPDGridRow.RowIndex);
      SchemeNode.WPFForm().BlockCommandFunctions       = false;
      SchemeNode.WPFForm().Notification_FocusedObject(SchemeNode);

      DataElement.RowIndex                             = ABPDGridRow.RowIndex;
      if (DataElement.IsPaged)
        {
        ABPDPageController pc                          = (DataElement.PageManager.ManagerElement.SchemeNode.Control as ABPDPageController);
        // For a paged element, the page shown in the page controller's edit view decides which
        // page the value is read from.
        SchemeNode.DataElement.PageManager.PageIndex   = pc.EditViewIndex;
        }

      if (ABPDGridColumnHeader.IsReadOnly)
      {
        return;
      }

      EndPreviousEdit();

      // A non-null internal list name means the value is picked from a list, so the combobox
      // editor is used.
      bool bHasInternalLists = (DataElement.InternalListName != null);

      if (bHasInternalLists)
      {
        #region Combobox List
        // The editor takes the button's place in column 0 until editing ends.
        Children.Remove(btnCell);

        // Each editor is created once per cell and reused on later clicks; it edits the row the
        // cell is on now, since deleting rows renumbers them.
        if (cbEditor == null)
        {
          cbEditor             = new ABPDComboBox(SchemeNode, false, true);
          cbEditor.Width       = ABPDMediaResources.dColumnWidth - 2;
          cbEditor.CoreControl.Width      
                                       = ABPDMediaResources.dColumnWidth - 2;
          cbEditor.ABPDGridCell        = this;
        }
        cbEditor.EditViewIndex       = ABPDGridRow.RowIndex;

        // Loads the current value into the combobox before it is shown, and its source list too
        // when the column header names one.
        cbEditor.ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);
        if (ABPDGridColumnHeader.SourceDataListDataElement != null)
          cbEditor.CCISetSourceListDataElement(DataElement, ABPDGridColumnHeader.SourceDataListDataElement);

        // Guards against adding the reused editor twice, which would throw because an element can
        // have only one parent.
        if (!Children.Contains(cbEditor))
        {
          Children.Add(cbEditor);
          SetRow(cbEditor, 0);
          SetColumn(cbEditor, 0);
        }
        cbEditor.CoreControl.Focus();

        // Recording this cell lets the next EndPreviousEdit, from a click on any cell, commit this
        // combobox.
        ABPDGridCellInEdit = this;
        #endregion
      }
      else
      {
        #region TextBox Editor
        Children.Remove(btnCell);

        if (tbEditor == null)
        {
          tbEditor            = new ABPDTextBox(SchemeNode, false, true);
          tbEditor.Width      = ABPDMediaResources.dColumnWidth - 2;
          tbEditor.LostFocus          += new RoutedEventHandler(Event_TextBoxEditor_LostFocus);
        }
        tbEditor.EditViewIndex      
                                       = ABPDGridRow.RowIndex;

        if (!Children.Contains(tbEditor))
        {
          Children.Add(tbEditor);
          SetRow(tbEditor, 0);
          SetColumn(tbEditor, 0);

          // Focus and caret only happen when the editor is newly added; the caret goes to the end,
          // so for text "12.5" CaretIndex becomes 4.
          tbEditor.CoreControl.Focus();
          tbEditor.CoreControl.CaretIndex = tbEditor.Text.Length;
        }
        #endregion
      }
    }

    /// <summary>
    /// Ends a combobox edit: it positions the connected data element on the editor's row and page
    /// and writes the typed text back. It then swaps the button in again and reloads the label. The
    /// SchemeNode check skips the form calls once the cell has been unwound.
    /// </summary>
    public void Event_ComboboxEditor_EndEditing()
    {
      ABPDGridCellInEdit = null;

      if (cbEditor != null && cbEditor.DataElementConnection != null)
      {
        #region Combobox List
        cbEditor.DataElementConnection.RowIndex        = cbEditor.EditViewIndex;
        if (cbEditor.DataElementConnection.IsPaged)
        {
        ABPDPageController pc                          = (cbEditor.DataElementConnection.PageManager.ManagerElement.SchemeNode.Control as ABPDPageController);
        cbEditor.DataElementConnection.PageManager.PageIndex
                                                       = pc.EditViewIndex;
        }
        
        // Text that is null, empty or a single space is not committed, so the business value stays
        // as it was.
        if (cbEditor.CoreControl != null && cbEditor.CoreControl.Text != null && cbEditor.CoreControl.Text != "" && cbEditor.CoreControl.Text != " ")
        {
        // The typed text becomes the selected item before the value is sent from the interface to
        // the business object.
        cbEditor.CoreControl.SelectedItem              = cbEditor.CoreControl.Text;
        cbEditor.ShuttleDataValue(DataShuttleDirection.UserInterfaceToBusinessObject);
        }

        Children.Remove(cbEditor);
        #endregion
      }

      if (!Children.Contains(btnCell))
      {
        Children.Add(btnCell);
        SetRow(btnCell, 0);
        SetColumn(btnCell, 0);
      }

      // Reloads the label so it shows the stored value with its underscore escaping and default or
      // user cues.
      ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);

      if (SchemeNode != null)
      {
        SchemeNode.WPFForm().Event_NotifyValueChanged();
        SchemeNode.WPFForm().Form_Perform_Validation();
      }      
    }

    /// <summary>
    /// Closes the textbox editor. This handler sends nothing from the textbox to the business
    /// object; it reloads the label from the business object, validates the element and has the
    /// form run its own validation.
    /// </summary>
    private void Event_TextBoxEditor_LostFocus(object sender, RoutedEventArgs e)
    {
      Children.Remove(tbEditor);
      if (!Children.Contains(btnCell))
      {
        Children.Add(btnCell);
      }
      // Row and column are set again on every close, whether or not the button had to be re-added.
      SetRow(btnCell, 0);
      SetColumn(btnCell, 0);

      ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);
      DataElement.ValidateValue();
      SchemeNode.WPFForm().Event_NotifyValueChanged();
      SchemeNode.WPFForm().Form_Perform_Validation();
    }

    private void Event_ToolTipOpening(object sender, ToolTipEventArgs e)
    {
      // Rows at or past the element's Count keep the previous tooltip content.
      if (ABPDGridRow.RowIndex < DataElement.Count)
      {
        DataElement.RowIndex                         = ABPDGridRow.RowIndex;
        if (DataElement.IsPaged)
        {
        ABPDPageController pc                        = (DataElement.PageManager.ManagerElement.SchemeNode.Control as ABPDPageController);
        SchemeNode.DataElement.PageManager.PageIndex = pc.EditViewIndex;
        }

        // The tooltip manager is looked up by the form's project name locations and builds the
        // tooltip for this node and cell.
        TooltipManager tooltipManager                = TooltipManager.GetTooltipManager(this.SchemeNode.WPFForm().ABPDProjectNamesLocations);
        ToolTip                                      = tooltipManager.ConstructToolTip(SchemeNode, this);
      }
    }

    /// <summary>
    /// Scrolls the cell into view, shows the search state on the button and opens an editor as a
    /// click would.
    /// </summary>
    public void HighlightAndEdit()
    {
      BringIntoView();
      ABPDUitlities.Display_SearchState(btnCell);
      Event_Click(null, null);
    }

    /// <summary>
    /// Only the business-to-interface direction does anything; other directions leave the cell
    /// unchanged. Rows at or past the element's Count keep the label as it is.
    /// </summary>
    public void ShuttleDataValue(DataShuttleDirection dsd)
    {
      if (dsd == DataShuttleDirection.BusinessObjectToUserInterface)
      {
        if (DataElement.Count > ABPDGridRow.RowIndex)
        {
          DataElement.RowIndex                       = ABPDGridRow.RowIndex;
          if (DataElement.IsDefaultValue)
            SetUICuesDefaultValue();
          else
            SetUICuesUserValue();

          if (DataElement.InternalListName != null)
          {
            // WPF labels read an underscore as an access-key marker, so each one is doubled to
            // show it literally: "A_B" becomes "A__B" and displays as "A_B".
            if (DataElement.SelectedListItem != null && DataElement.SelectedListItem.IndexOf('_') > -1)
            {
              String sDisplayText          = DataElement.SelectedListItem;
              sDisplayText = sDisplayText.Replace("_", "__");
              lblValueDisplay.Content      = sDisplayText;
            }
            else
            {
            lblValueDisplay.Content                = DataElement.SelectedListItem;
            }
          }
          else
          {
            lblValueDisplay.Content                = DataElement.Value == null ? null : DataElement.Value.Replace("_", "__");
          }

          // When the element has an associated unit of measure, the next cell in the row is
          // refreshed too, so ColumnIndex 2 refreshes Cells[3]. The count check skips this when
          // that cell doesn't exist yet, as while the row is still being built.
          if (DataElement.AssociatedUOM != null)
          {
            int i = DataElement.ColumnIndex + 1;
            if (ABPDGridRow.Cells.Count > i)
              ABPDGridRow.Cells[i].ShuttleDataValue(dsd);
          }            

          // Keeps an editor that was already created in step with the new value: a single-list
          // display shows the selected item, otherwise the raw value.
          if (tbEditor != null)
          {
            if (tbEditor.IsSingleListValueDisplay)
            {
              tbEditor.Text                            = DataElement.SelectedListItem;
            }
            else
            {
              tbEditor.Text                            = DataElement.Value;
            }
          }
        }
      }
    }

    public void SetUICuesUserValue()
    {
      lblValueDisplay.Foreground   = ABPDMediaResources.scbValueUser;
      lblValueDisplay.FontStyle    = FontStyles.Normal;
    }

    /// <summary>
    /// Default values are shown in italics with their own brush, set apart from values the user
    /// entered.
    /// </summary>
    public void SetUICuesDefaultValue()
    {
      lblValueDisplay.Foreground   = ABPDMediaResources.scbValueDefault;
      lblValueDisplay.FontStyle    = FontStyles.Italic;
    }

    /// <summary>
    /// The data element, page and row arguments are ignored, because a cell is already bound to one
    /// element and one row.
    /// </summary>
    public void ABPDDisplayModifier_Add(Adornments aToBeAdded, DataElement de, int nPageIndex, int nRowIndex)
    {
      dash.ABPDDisplayModifier_Add(aToBeAdded);
    }

    public void ABPDDisplayModifier_Remove(Adornments aToBeRemoved, DataElement de, int nPageIndex, int nRowIndex)
    {
      dash.ABPDDisplayModifier_Remove(aToBeRemoved);
    }

    public void ABPDDisplayModifier_Clear(DataElement de, int nPageIndex, int nRowIndex)
    {
      dash.ABPDDisplayModifier_Clear();
    }
  }
}
