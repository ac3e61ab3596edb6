/*
 * Draws the header over one grid column, either as a 25-wide spacer or as a full-width title cell.
 * The title cell can hold a range button for numeric members. Cells read SourceDataListDataElement
 * and IsReadOnly from their column's header to pick the combobox's source list and to decide
 * whether an editor may open at all. Display_ShowDisabled and Display_ShowEnabled swap only the
 * background and label brushes.
 */
using System.Windows;
using System.Windows.Controls;
using BelneLia.BatchPlus.ResourceDialogs;
using BelneLia.BatchPlus.Types;
using System.Windows.Shapes;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
  public class ABPDGridColumnHeader : Grid, ABPDUnwinder
  {
    private Label                 lblCore                   = new Label();
    private ABPDRangeButton       abpdrb                    ;
    /// <summary>
    /// When set, cells in this column pass it to their combobox editor as the list of choices.
    /// </summary>
    public DataElement            SourceDataListDataElement { get; set; }
    /// <summary>
    /// When true, a click on a cell in this column still selects the row but opens no editor.
    /// </summary>
    public bool                   IsReadOnly                { get; set; }

    /// <summary>
    /// A spacer ignores the scheme node and the grid control and only draws a blank label and a
    /// separator line.
    /// </summary>
    public ABPDGridColumnHeader(SchemeNode sn, bool bSpacer, ABPDGridControl ABPDGridControl)
    {
      Background                              = ABPDMediaResources.lgbGridHeader;
      RowDefinition           rd;
      ColumnDefinition        cd;
      Line                    ln;

      if (bSpacer)
      {
        Width                                 = 25;
        rd                                    = new RowDefinition();
        rd.Height                             = GridLength.Auto;
        RowDefinitions.Add(rd);
        cd                                    = new ColumnDefinition();
        // The spacer columns, 23 + 2, add up to its Width of 25.
        cd.Width                              = new GridLength(23);
        ColumnDefinitions.Add(cd);
        cd                                    = new ColumnDefinition();
        cd.Width                              = new GridLength(2);
        ColumnDefinitions.Add(cd);

        lblCore.Foreground                    = ABPDMediaResources.scbSubHeaderForeground;
        lblCore.HorizontalContentAlignment
                                              = HorizontalAlignment.Left;
        this.Children.Add(lblCore);
        SetRow(lblCore, 0);
        SetColumn(lblCore, 0);

        ln                                    = new Line();
        ln.X1                                 = 0;
        ln.Y1                                 = 0;
        ln.X2                                 = 0;
        ln.Y2                                 = 22;
        ln.Stroke                             = ABPDMediaResources.scbSubHeaderForeground;
        ln.StrokeThickness                    = 0.5;
        this.Children.Add(ln);
        SetRow(ln, 0);
        SetColumn(ln, 1);
      }
      else
      {
        Width                                 = ABPDMediaResources.dColumnWidth;
        rd                                    = new RowDefinition();
        rd.Height                             = GridLength.Auto;
        RowDefinitions.Add(rd);
        cd                                    = new ColumnDefinition();
        // The three columns, (dColumnWidth - 25) + 23 + 2, add up to the header's full width; the
        // 23-wide middle column is kept for the range button.
        cd.Width                              = new GridLength(ABPDMediaResources.dColumnWidth - 25);
        ColumnDefinitions.Add(cd);
        cd                                    = new ColumnDefinition();
        cd.Width                              = new GridLength(23);
        ColumnDefinitions.Add(cd);
        cd                                    = new ColumnDefinition();
        cd.Width                              = new GridLength(2);
        ColumnDefinitions.Add(cd);

        lblCore.Foreground                    = ABPDMediaResources.scbSubHeaderForeground;
        lblCore.HorizontalContentAlignment
                                              = HorizontalAlignment.Left;
        this.Children.Add(lblCore);
        SetRow(lblCore, 0);
        SetColumn(lblCore, 0);

        bool bRangeIncluded                   = false;
        // When the UI type definition is not a TypeMember, bRangeIncluded stays false and no range
        // button is added.
        if (sn.TypeDefintionUI is TypeMember)
          bRangeIncluded                      = !((TypeMember)sn.TypeDefintionUI).IsRangeExcluded;
        if (sn!= null && sn.DataElement.Type == TypeValues.NUMERIC && bRangeIncluded)
        {
          // The range button is given the grid control because it works on the whole grid's
          // column.
          abpdrb                              = new ABPDRangeButton(sn, null);
          abpdrb.ABPDGridControl              = ABPDGridControl;
          this.Children.Add(abpdrb);
          SetRow(abpdrb, 0);
          SetColumn(abpdrb, 1);
        }

        ln                                    = new Line();
        ln.X1                                 = 0;
        ln.Y1                                 = 0;
        ln.X2                                 = 0;
        ln.Y2                                 = 22;
        ln.Stroke                             = ABPDMediaResources.scbSubHeaderForeground;
        ln.StrokeThickness                    = 0.5;
        this.Children.Add(ln);
        SetRow(ln, 0);
        SetColumn(ln, 2);
      }
    }

    ~ABPDGridColumnHeader()
    {
    }

    /// <summary>
    /// Detaches the header from any Panel parent and unwinds the range button if one exists. Title
    /// and the Display methods use lblCore, so they must not be called after this.
    /// </summary>
    public void Unwind()
    {
      if (Parent is Panel)
        (Parent as Panel).Children.Remove(this);

      SourceDataListDataElement               = null;

      if (abpdrb != null)
      {
        Children.Remove(abpdrb);
        abpdrb.Unwind();
        abpdrb                                = null;
      }

      lblCore                                 = null;
    }

    public string Title
    {
      get
      {
        // Returns null until a title is set; the cast needs Content to be a string, which the
        // setter ensures when given a string.
        return (string) lblCore.Content;
      }
      set
      {
        lblCore.Content                       = value;
      }
    }

    public void Display_ShowDisabled()
    {
      // Disabled look: the rollover background and the disabled label brush.
      Background                      = ABPDMediaResources.lgbSectionRollover;
      lblCore.Foreground              = ABPDMediaResources.scbSubHeaderDisabled;
    }

    public void Display_ShowEnabled()
    {
      Background                      = ABPDMediaResources.lgbGridHeader;
      lblCore.Foreground              = ABPDMediaResources.scbSubHeaderForeground;
    }
  }
}
