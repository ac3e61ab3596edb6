/*
 * Draws the small marker at the start of a grid row: a triangle that is filled when the row is
 * selected and hollow otherwise, followed by a separator line. A left click on it asks the grid
 * control to make its RowIndex the current row. The grid control is expected to call Select and
 * Deselect through the row to update the marker.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using BelneLia.BatchPlus.ResourceDialogs;
using BelneLia.BatchPlus.Types;


namespace BelneLia.BatchPlus.Operations.UserInterface
{
  public class ABPDGridRowSelector : Border, ABPDUnwinder
  {
    private ABPDGridControl ABPDGridControl   { get; set; }
    private StackPanel      sp                = new StackPanel();
    private Polyline        pl                 = new Polyline();

    public ABPDGridRowSelector(ABPDGridControl abpdgc, int nRow)
    {
      ABPDGridControl                         = abpdgc;
      RowIndex                                = nRow;

      sp.Orientation                          = Orientation.Horizontal;
      Child                                   = sp;

      pl.StrokeThickness                      = 0.5;
      // The four points close a right-pointing triangle 10 units tall: (5,5), (5,15), (15,10) and
      // back to (5,5).
      pl.Points.Add(new Point(5, 5));
      pl.Points.Add(new Point(5, 15));
      pl.Points.Add(new Point(15, 10));
      pl.Points.Add(new Point(5, 5));
      // Starts deselected, so a new row shows a hollow marker until the grid selects it.
      Deselect();
      sp.Children.Add(pl);

      Line ln                                 = new Line();
      // The separator sits 8 units into its own Line element, after the triangle in the horizontal
      // panel.
      ln.X1                                   = 8;
      ln.Y1                                   = 0;
      ln.X2                                   = 8;
      ln.Y2                                   = 22;
      ln.Stroke                               = ABPDMediaResources.scbSubHeaderForeground;
      ln.StrokeThickness                      = 0.5;
      sp.Children.Add(ln);

      MinWidth                                = 24;

      // Mouse-down on the triangle or the line bubbles to the panel; the triangle's Transparent
      // fill still takes hits when deselected.
      sp.MouseLeftButtonDown                  += new MouseButtonEventHandler(Event_MouseLeftButtonDown);
    }

    private void Event_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // The grid control decides what changes when a row becomes current; the selector only passes
      // on its index.
      ABPDGridControl.UpdateCurrentRowIndex(RowIndex);
    }

    public void Deselect()
    {
      pl.Fill                                 = Brushes.Transparent;
      // Deselected look: no fill and a dimmed outline.
      pl.Stroke                               = ABPDMediaResources.scbSubHeaderDisabled;
    }

    public int RowIndex { get; set; }

    public void Select()
    {
      pl.Fill                                 = ABPDMediaResources.scbSubHeaderForeground;
      pl.Stroke                               = ABPDMediaResources.scbSubHeaderForeground;
    }

    /// <summary>
    /// Clears the marker and the separator and drops the grid control reference.
    /// </summary>
    public void Unwind()
    {
      sp.Children.Clear();
      ABPDGridControl                         = null;
    }
  }
}
