using System.Windows.Controls;
using System.Windows;

namespace HelpButton
{
    /// <summary>
    /// This is the actual class that contains all of the functionality for the Help Button
    /// </summary>
    public partial class HelpButtonControl : UserControl
    {
        #region Constructor
        /// <summary>
        /// Loads the empty named grid from the XAML; the control adds no behaviour of its own.
        /// </summary>
        public HelpButtonControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}
