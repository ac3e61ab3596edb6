// Stand-in for the third-party ribbon library: a quick-access toolbar entry.
using System.Windows;
using System.Windows.Media;

namespace Infragistics.Windows.Ribbon
{
    /// <summary>
    /// A quick-access toolbar entry that stands for the tool named by TargetId. It shows a
    /// clickable copy of that tool (same Id and Content), so a click raises ButtonBase.ClickEvent
    /// from a button whose Content is the tool's Content. The tool is looked up when the
    /// placeholder is first laid out, since a placeholder may be added before its tool.
    /// </summary>
    public class QatPlaceholderTool : FrameworkElement
    {
        private ButtonTool btCopy;

        /// <summary>
        /// Id of the tool this placeholder shows.
        /// </summary>
        public string TargetId { get; set; }

        /// <summary>
        /// What TargetId names (a tool).
        /// </summary>
        public QatPlaceholderToolType TargetType { get; set; }

        /// <summary>
        /// Makes the copy of the target tool once the placeholder sits in a ribbon and the tool
        /// exists; until then the placeholder takes no room.
        /// </summary>
        private void ResolveTarget()
        {
            if (btCopy != null)
            {
                return;
            }
            DependencyObject dobj = VisualTreeHelper.GetParent(this);
            while (dobj != null && !(dobj is XamRibbon))
            {
                dobj = VisualTreeHelper.GetParent(dobj);
            }
            XamRibbon xr = dobj as XamRibbon;
            if (xr == null)
            {
                return;
            }
            ButtonTool btTarget = xr.FindTool(TargetId);
            if (btTarget == null)
            {
                return;
            }
            btCopy = new ButtonTool();
            btCopy.Id = btTarget.Id;
            // A visual can have only one parent, so visual content is shown by its text instead.
            if (btTarget.Content is Visual)
            {
                btCopy.Content = btTarget.Content.ToString();
            }
            else
            {
                btCopy.Content = btTarget.Content;
            }
            AddVisualChild(btCopy);
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return btCopy == null ? 0 : 1;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return btCopy;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            ResolveTarget();
            if (btCopy == null)
            {
                return new Size(0, 0);
            }
            btCopy.Measure(availableSize);
            return btCopy.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (btCopy != null)
            {
                btCopy.Arrange(new Rect(finalSize));
            }
            return finalSize;
        }
    }
}
