/*
 * A ribbon drop-down that switches between two color schemes held by ABPDMediaResources: "Default"
 * selects scheme one and "Alternate 1" selects scheme two.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Markup;
using BelneLia.BatchPlus.Types;
using Layout = BelneLia.BatchPlus.Operations.Configuration.Layout;
using BelneLia.BatchPlus.Operations.Configuration;
using Colors = System.Windows.Media.Colors;
using ResourceDialogs = BelneLia.Platform.ResourceDialogs;
using BelneLia.Platform.ResourceDialogs.wpf.ConfigUI;
using System.Security.Cryptography.X509Certificates;
using Infragistics.Windows.Ribbon;
using BelneLia.BatchPlus.Utility;
using BelneLia.BatchPlus.Operations.DynamicListManager;
using BelneLia.BatchPlus.Types.Serialization;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
    public class ABPDRibbonColorScheme : Border, ABPDUnwinder
    {
        #region Class Variables
        ClientWPFForm ouicwpff;
        ComboBox cmbxColorScheme = new ComboBox();
        #endregion

        public ABPDRibbonColorScheme(ClientWPFForm form)
            : base()
        {
            ouicwpff = form;
            cmbxColorScheme.Items.Add("Default");
            cmbxColorScheme.Items.Add("Alternate 1");
            cmbxColorScheme.Height = 24;
            // The first item is selected before the handler is attached, so building the control
            // applies no scheme.
            cmbxColorScheme.SelectedIndex = 0;
            cmbxColorScheme.SelectionChanged += new SelectionChangedEventHandler(cmbxColorScheme_SelectionChanged);
            Child = cmbxColorScheme;
            BorderBrush = ABPDMediaResources.scbBorder;
        }
        /// <summary>
        /// Only the string "2" chooses the alternate scheme; any other value, null included, falls
        /// back to the default. When this changes the selected item, the selection handler also
        /// fires and applies the same scheme again.
        /// </summary>
        public void SetColorScheme(string sIndex)
        {
            if (sIndex == "2")
            {
                cmbxColorScheme.SelectedItem = "Alternate 1";
                ABPDMediaResources.SelectColorSchemeTwo();
            }
            else
            {
                cmbxColorScheme.SelectedItem = "Default";
                ABPDMediaResources.SelectColorSchemeOne();
            }
        }

        private void cmbxColorScheme_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any item other than "Default" counts as the alternate scheme.
            if ((string)cmbxColorScheme.SelectedItem == "Default")
            {
                ABPDMediaResources.SelectColorSchemeOne();
            }
            else
            {
                ABPDMediaResources.SelectColorSchemeTwo();
            }
        }
        #region ABPDUnwinder
        public void Unwind()
        {
            ouicwpff = null;
            Child = null;
        }
        #endregion
    }
}
