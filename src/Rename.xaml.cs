/*
 * Lets the user type a new name for a stream, showing the current name in a label and prefilling
 * the text box with it. The StreamManager passed in is used to reject names already in use, and
 * PerformRename tells the caller whether to apply the new name.
 */
using System.Windows.Controls;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
   /// <summary>
   /// Interaction logic for Rename.xaml
   /// </summary>
   public partial class RenameDialog : System.Windows.Window
   {
      public bool PerformRename
      {
         get;
         set;
      }
       private ApplicationABPD.StreamManager sm
       {
           get;
           set;
       }
      public RenameDialog(ApplicationABPD.StreamManager smArg)
      {
          sm = smArg;
          InitializeComponent();
          this.Background = ABPDMediaResources.gbMainWindowBackground;
          lblRenamePrompt.Foreground = ABPDMediaResources.scbHeaderForeground;
          lblItemBeingRenamed.Foreground = ABPDMediaResources.scbHeaderForeground;
          lblRenamePromptPost.Foreground = ABPDMediaResources.scbHeaderForeground;

      }
       /// <summary>
       /// The getter returns the edited text, not the original name; the label doubles underscores
       /// so WPF does not read them as access keys.
       /// </summary>
       public string ItemToRename
       {
           get { return tbRename.Text  ; }
           set { tbRename.Text = value;   lblItemBeingRenamed.Content = value.Replace("_", "__"); }
       }
       private void btnRename_Click(object sender, System.Windows.RoutedEventArgs e)
       {
           // Starts true, and each failed check sets it false and reports a message; the window
           // closes only if both checks pass.
           PerformRename = true; // Start
           
           if (this.tbRename.Text.Length < 1)
           {
             this.PerformRename = false;

             ErrorReporter.ErrorReporter.ReportError("Rename Streams", ErrorReporter.ErrorLevel.Information, "Please enter a new name for this stream.", true, false, false);
           }
           if (sm.Exists(this.tbRename.Text))
           {
               this.PerformRename = false;

               ErrorReporter.ErrorReporter.ReportError("Rename Streams", ErrorReporter.ErrorLevel.Information, "Please enter a different name for this stream, " + this.tbRename.Text + " is already in use.", true, false, false);
           }
           if (this.PerformRename == true)
              this.Close();
       }

       private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
       {
           this.PerformRename = false;
           this.Close();
       }
   }
}
