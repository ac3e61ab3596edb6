/*
 * Two ribbon buttons. The help button passes its click to the form's help request. The
 * process-manual button maps the form's operation ID to a topic name and opens the compiled help
 * file of that name. Both keep a form reference, which Unwind clears along with their content.
 */
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Markup;
using System.Reflection;
using HelpButton;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.Utility;
using Colors = System.Windows.Media.Colors;
using System.Security.Cryptography.X509Certificates;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
    public class ABPDRibbonHelpButton : Border, ABPDUnwinder
    {
        #region Class Variables
        ClientWPFForm ouicwpff;
        #endregion

        public ABPDRibbonHelpButton(ClientWPFForm form)
            : base()
        {
            ouicwpff = form;
            StackPanel sp = new StackPanel();
            Child = sp;
            Button btnHelp = new Button();
            btnHelp.Click += new RoutedEventHandler(btn_Click);
            btnHelp.Background = Brushes.Transparent;
            btnHelp.BorderBrush = Brushes.Transparent;
            btnHelp.BorderThickness = new Thickness(0);
            StackPanel spContent = new StackPanel();
            btnHelp.Content = spContent;
            HelpButtonControl helpbutton = new HelpButtonControl();
            spContent.Children.Add(helpbutton);
            Label label = new Label();
            label.Content = "Help";
            spContent.Children.Add(label);
            Child = btnHelp;
        }

        /// <summary>
        /// Delegates to the form, so it needs the reference that Unwind clears.
        /// </summary>
        private void btn_Click(object sender, RoutedEventArgs e)
        {
            ouicwpff.Event_HelpRequested();
        }
        #region ABPDUnwinder
        public void Unwind()
        {
            ouicwpff = null;
            this.Child = null;
        }
        #endregion
    }

    public class ABPDRibbonProcessManual : Border, ABPDUnwinder
    {
        #region Class Variables
        ClientWPFForm ouicwpff;
        /// <summary>
        /// Help file name without extension, derived from the operation ID; it stays null until a
        /// form is supplied.
        /// </summary>
        string sTopicName;
        #endregion

        public ABPDRibbonProcessManual(ClientWPFForm form)
            : base()
        {
            ouicwpff = form;
            StackPanel sp = new StackPanel();
            Child = sp;
            Button btnManual = new Button();
            btnManual.Click += new RoutedEventHandler(btn_Click);
            StackPanel spContent = new StackPanel();
            // The icon is an embedded resource of this assembly, named by its manifest resource
            // path.
            spContent.Children.Add(LoadImage("OperationsUICWPF.Resources.References.ico"));
            Label label = new Label();
            label.Content = "Process Manuals";
            spContent.Children.Add(label);
            btnManual.Content = spContent;
            btnManual.Background = Brushes.Transparent;
            btnManual.BorderBrush = Brushes.Transparent;
            btnManual.BorderThickness = new Thickness(0);
            Child = btnManual;
            // With no form yet, setOperationForm sets the topic later.
            if (ouicwpff != null)
            {
                sTopicName = getTopic(ouicwpff.DOP.OperationID);
            }
        }
        /// <summary>
        /// Opens the manual of the topic, the help file of that name, at its first topic.
        /// </summary>
        private void btn_Click(object sender, RoutedEventArgs e)
        {
            HTMLHelp.displayHelp(sTopicName + ".chm", 1);
        }
        /// <summary>
        /// Recomputes the topic from the new form's operation; the form itself is not stored, so
        /// ouicwpff keeps the constructor's value.
        /// </summary>
        public void setOperationForm(ClientWPFForm form)
        {
            sTopicName = getTopic(form.DOP.OperationID);
        }

        /// <summary>
        /// Reads the embedded resource stream into a bitmap between BeginInit and EndInit, then
        /// freezes it so it can no longer change and can be shared across threads.
        /// </summary>
        private BitmapImage LoadBitmapImage(string sURL)
        {
            BitmapImage src = new BitmapImage();
            src.BeginInit();
            src.StreamSource = GetType().Assembly.GetManifestResourceStream(sURL);
            src.EndInit();
            src.Freeze();
            return (src);
        }
        /// <summary>
        /// Wraps the bitmap in an Image sized to the bitmap's own width and height in
        /// device-independent units.
        /// </summary>
        private Image LoadImage(string sURL)
        {
            BitmapImage src = LoadBitmapImage(sURL);
            Image img = new Image();
            img.Source = src;
            img.Width = src.Width;
            img.Height = src.Height;
            src.Freeze();
            return (img);
        }

        /// <summary>
        /// Maps operation IDs to manual names through a fixed table, and a null or unlisted ID
        /// gives the general "BatchPlus.BatchPlus" manual. For example, ID 9 yields
        /// "BatchPlus.Transfer-Through-Heat-Exchanger", so the button opens that name with ".chm"
        /// appended, while ID 8 falls to the default.
        /// </summary>
        private string getTopic(long? OperationID)
        {
            if (OperationID != null)
            {
                switch (OperationID)
                {
                    case 4:
                        return "BatchPlus.Charge";
                    case 5:
                        return "BatchPlus.Line-Blow";
                    case 7:
                        return "BatchPlus.Transfer";
                    case 9:
                        return "BatchPlus.Transfer-Through-Heat-Exchanger";
                    case 10:
                        return "BatchPlus.Centrifuge";
                    case 11:
                        return "BatchPlus.Load-Column";
                    case 12:
                        return "BatchPlus.Elute-Column";
                    case 13:
                        return "BatchPlus.Regenerate-Column";
                    case 15:
                        return "BatchPlus.Crystallize";
                    case 16:
                        return "BatchPlus.Decant";
                    case 18:
                        return "BatchPlus.Dry";
                    case 19:
                        return "BatchPlus.Extract";
                    case 20:
                        return "BatchPlus.Filter";
                    case 21:
                        return "BatchPlus.Filter-In-Place";
                    case 24:
                        return "BatchPlus.Wash-Cake";
                    case 28:
                        return "BatchPlus.Evacuate";
                    case 30:
                        return "BatchPlus.Purge";
                    case 31:
                        return "BatchPlus.Vent";
                    case 33:
                        return "BatchPlus.Start-Sweep";
                    case 34:
                        return "BatchPlus.Stop-Sweep";
                    case 37:
                        return "BatchPlus.Crystallize-Continuously";
                    case 39:
                        return "BatchPlus.Dry-Continuously";
                    case 40:
                        return "BatchPlus.Extract-Continuously";
                    case 41:
                        return "BatchPlus.Filter-Continuously";
                    case 43:
                        return "BatchPlus.Equilibrate-Column";
                    case 46:
                        return "BatchPlus.Line-Flush";
                    case 47:
                        return "BatchPlus.Multi-Drop Centrifuge";
                    case 51:
                        return "BatchPlus.Open-Close Vent";
                    case 55:
                        return "BatchPlus.Diafilter";
                    case 57:
                        return "BatchPlus.Microfilter";
                    case 58:
                        return "BatchPlus.Depth-Filter";
                    case 59:
                        return "BatchPlus.Centrifuge-By-Settling";
                    case 61:
                        return "BatchPlus.Transfer-Through-Sterilizer";
                    case 65:
                        return "BatchPlus.Mill";
                    case 66:
                        return "BatchPlus.Screen";
                    case 67:
                        return "BatchPlus.Transfer-Continuously";
                    case 68:
                        return "BatchPlus.Classify";
                    case 70:
                        return "BatchPlus.Pulverize";
                    case 72:
                        return "BatchPlus.Air-Dry";
                    case 75:
                        return "BatchPlus.Freeze-Dry";
                    case 76:
                        return "BatchPlus.Pressure-Transfer";
                    case 78:
                        return "BatchPlus.Multi-Drop Filter";
                    case 79:
                        return "BatchPlus.Decant-Continuously";
                    case 81:
                        return "BatchPlus.Filter-Dry";
                    case 83:
                        return "BatchPlus.Fluid-Bed-Dry";
                    case 86:
                        return "BatchPlus.Charge-To-Amount";
                    default:
                        return "BatchPlus.BatchPlus";
                }
            }
            else return "BatchPlus.BatchPlus";
        }
        #region ABPDUnwinder
        /// <summary>
        /// Clears the form reference and the button; the topic name is kept.
        /// </summary>
        public void Unwind()
        {
            ouicwpff = null;
            this.Child = null;
        }
        #endregion
    }
}
