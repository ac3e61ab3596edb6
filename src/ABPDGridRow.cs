/*
 * Lays out one grid row as a Border around a horizontal StackPanel that holds a row selector and
 * then one cell per scheme node. The row index is kept both here and in the selector, and cells
 * read it from the row whenever they need it. SetNewRowIndex therefore renumbers the whole row at
 * once. Select, Deselect and ShuttleDataValues pass each call on to the selector or to every cell.
 */
using System.Windows;
using System.Windows.Controls;
using BelneLia.BatchPlus.ResourceDialogs;
using BelneLia.BatchPlus.Types;
using System.Collections.Generic;
using System.Linq;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
  public class ABPDGridRow : Border, ABPDUnwinder
  {
    public int                  RowIndex                  { get; set; }
    public ABPDGridControl      ABPDGridControl           { get; set; }
    private ABPDGridRowSelector ABPDGridRowSelector       { get; set; }

    private StackPanel          spRow                     = new StackPanel();
    /// <summary>
    /// Cells are in the same order as the scheme nodes and column headers, which a cell relies on
    /// when it refreshes Cells[ColumnIndex + 1].
    /// </summary>
    public List<ABPDGridCell>   Cells                     = new List<ABPDGridCell>();

    public ABPDGridRow(ABPDGridControl abpdgc, List<ABPDGridColumnHeader> lstGridColumnHeaders, List<SchemeNode> lstSchemeNodes, int nRowIndex)
    {
      ABPDGridControl                         = abpdgc;
      RowIndex                                = nRowIndex;

      Child                                   = spRow;
      spRow.Orientation                       = Orientation.Horizontal;

      ABPDGridRowSelector                     = new ABPDGridRowSelector(ABPDGridControl, RowIndex);
      spRow.Children.Add(ABPDGridRowSelector);

      int i                                   = 0;
      foreach (SchemeNode sn in lstSchemeNodes)
      {
        // The nth scheme node is paired with the nth header, so the header list needs at least as
        // many entries as there are scheme nodes, or the indexer throws.
        ABPDGridCell cell                     = new ABPDGridCell(sn, lstGridColumnHeaders[i++], this);
        Cells.Add(cell);
        spRow.Children.Add(cell);
      }
    }

    ~ABPDGridRow()
    {
    }

    /// <summary>
    /// Unwinds every cell before the selector, then drops the panel; the row can't be used
    /// afterwards.
    /// </summary>
    public void Unwind()
    {
      if (Parent is StackPanel)
        (Parent as StackPanel).Children.Remove(this);

      foreach (ABPDGridCell cell in Cells)
      {
        cell.Unwind();
      }
      Cells.Clear();
      ABPDGridControl                         = null;

      ABPDGridRowSelector.Unwind();
      ABPDGridRowSelector                     = null;
      spRow.Children.Clear();
      spRow                                   = null;
    }

    public void Deselect()
    {
      ABPDGridRowSelector.Deselect();
    }

    public void ShuttleDataValues(DataShuttleDirection dsd)
    {
      if (dsd == DataShuttleDirection.BusinessObjectToUserInterface)
      {
        foreach (ABPDGridCell cell in Cells)
        {
          cell.ShuttleDataValue(dsd);
        }
      }
    }

    public void Select()
    {
      ABPDGridRowSelector.Select();
    }

    /// <summary>
    /// Cells hold no row index of their own, so updating the row and the selector is enough; an
    /// editor picks up the new index on its next click.
    /// </summary>
    public void SetNewRowIndex(int nNewIndex)
    {
      ABPDGridRowSelector.RowIndex            = nNewIndex;
      RowIndex                                = nNewIndex;
    }
  }
}
