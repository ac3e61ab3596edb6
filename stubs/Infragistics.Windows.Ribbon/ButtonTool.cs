// Stand-in for the third-party ribbon library: a ribbon button.
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Windows.Ribbon
{
    /// <summary>
    /// A ribbon button with an Id, by which quick-access placeholders find it. Its clicks raise
    /// ButtonBase.ClickEvent like any button.
    /// </summary>
    public class ButtonTool : Button
    {
        public ButtonTool()
        {
            Margin = new Thickness(1);
            Padding = new Thickness(6, 1, 6, 1);
        }

        /// <summary>
        /// The tool's ID.
        /// </summary>
        public string Id { get; set; }
    }
}
