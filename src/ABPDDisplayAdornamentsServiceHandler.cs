/*
 * Tracks which visual adornments apply to a pair of WPF elements and repaints them, and also
 * supplies a bordered button that opens a copy/move dialog for a section node. The handler keeps
 * five flags that Add, Remove and Clear change one or all at a time, and each of these calls
 * repaints both elements from their normal look upward. Unwind in both classes drops the held
 * references.
 */
using System.Windows.Controls;
using System.Windows;

using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.Operations.Dialog;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
  public class ABPDDisplayAdornamentsServiceHandler : ABPDUnwinder
  {
    /// <summary>
    /// Receives the focus, highlight and search looks; when null these looks are skipped.
    /// </summary>
    UIElement uiePrimary;
    /// <summary>
    /// Receives the error and warning looks; when null these looks are skipped.
    /// </summary>
    UIElement uieSecondary;
    bool DisplayErrorState { get; set; }    // opSrvDisplayError
    bool DisplayFocusState { get; set; }    // opSrvDisplayNormalFocus
    bool DisplayHighlightState { get; set; }    // opSrvDisplayHighlight
    bool DisplaySearchState { get; set; }    // opSrvDisplaySearch
    bool DisplayWarningState { get; set; }  // opSrvDisplayWarning

    public ABPDDisplayAdornamentsServiceHandler(UIElement uiePrimaryArg, UIElement uieSecondaryArg)
    {
      uiePrimary = uiePrimaryArg;
      uieSecondary = uieSecondaryArg;
    }

    /// <summary>
    /// Both elements are reset to normal before layering, so a look whose flag was cleared vanishes
    /// here. Search beats focus on the primary, and error beats warning on the secondary; with
    /// Error and Warning both set, only the error look is shown. Highlight also uses the focus
    /// look.
    /// </summary>
    private void DisplayAdornments()
    {
      // When this global value is set nothing is repainted, although the flags still change.
      if (BelneLia.BatchPlus.Types.GlobalValue.NotDisplayBitmapEffect)
      { return; }

      if (uiePrimary != null)
      { ABPDUitlities.Display_NormalState(uiePrimary); }
      if (uieSecondary != null)
      { ABPDUitlities.Display_NormalState(uieSecondary); }

      if (DisplayHighlightState && uiePrimary != null)
      { ABPDUitlities.Display_FocusState(uiePrimary); }

      if (DisplaySearchState && uiePrimary != null)
      { ABPDUitlities.Display_SearchState(uiePrimary); }
      else if (DisplayFocusState && uiePrimary != null)
      { ABPDUitlities.Display_FocusState(uiePrimary); }

      if (DisplayErrorState && uieSecondary != null)
      { ABPDUitlities.Display_ErrorState(uieSecondary); }
      else if (DisplayWarningState && uieSecondary != null)
      { ABPDUitlities.Display_WarningState(uieSecondary); }
    }

    /// <summary>
    /// Any value outside the five checked ones changes no flag but still triggers a repaint.
    /// </summary>
    public void ABPDDisplayModifier_Add(Adornments a)
    {
      if (a == Adornments.Error)
      { DisplayErrorState = true; }
      else if (a == Adornments.Focus)
      { DisplayFocusState = true; }
      else if (a == Adornments.Highlight)
      { DisplayHighlightState = true; }
      else if (a == Adornments.Search)
      { DisplaySearchState = true; }
      else if (a == Adornments.Warning)
      { DisplayWarningState = true; }
      DisplayAdornments();
    }

    public void ABPDDisplayModifier_Remove(Adornments a)
    {
      if (a == Adornments.Error)
      { DisplayErrorState = false; }
      else if (a == Adornments.Focus)
      { DisplayFocusState = false; }
      else if (a == Adornments.Highlight)
      { DisplayHighlightState = false; }
      else if (a == Adornments.Search)
      { DisplaySearchState = false; }
      else if (a == Adornments.Warning)
      { DisplayWarningState = false; }
      DisplayAdornments();
    }

    public void ABPDDisplayModifier_Clear()
    {
      DisplayErrorState = false;
      DisplayFocusState = false;
      DisplayHighlightState = false;
      DisplaySearchState = false;
      DisplayWarningState = false;
      DisplayAdornments();
    }

    /// <summary>
    /// Only the element references are dropped; the flags keep their values.
    /// </summary>
    public void Unwind()
    {
      uiePrimary = null;
      uieSecondary = null;
    }
  }

  public class ABPDCopyMoveSubSection : Border, ABPDUnwinder
	{
    private SchemeNode sectionParent;
    private Button btnCopyMove = new Button();

    public ABPDCopyMoveSubSection(SchemeNode sectionParent)
		{
      btnCopyMove.Content = "Copy/Move Section";    
      btnCopyMove.Margin = new Thickness(1.0);
      btnCopyMove.Foreground = ABPDMediaResources.scbLabelForeground;
      StackPanel sp = new StackPanel();
      sp.Orientation = Orientation.Horizontal;
      sp.Children.Add(btnCopyMove);

      CornerRadius = new System.Windows.CornerRadius(5);
      Child = sp;

      this.sectionParent = sectionParent;

      btnCopyMove.Click += new System.Windows.RoutedEventHandler(btnCopyMove_Click);
    }

    private void btnCopyMove_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      CopyMoveSectionDialog cmsdialog = new CopyMoveSectionDialog(sectionParent);
      // Shown modally, so the click handler waits here until the dialog closes.
      cmsdialog.ShowDialog();
    }

    public void Unwind()
    {
      sectionParent = null;
    }
	}
}
