/*
 * Asks the user to confirm a deletion and stores the answer in PerformDelete, which the caller
 * reads after the window closes; closing it some other way leaves the property false.
 */
using System;
namespace BelneLia.BatchPlus.Operations.UserInterface
{
   /// <summary>
   /// Interaction logic for DeleteConfirmNewLine.xaml
   /// </summary>
   public partial class DeleteConfirm : System.Windows.Window
   {
      public bool PerformDelete
      {
         get;
         set;
      }
      public DeleteConfirm()
      {
          InitializeComponent();
          this.Background = ABPDMediaResources.gbMainWindowBackground;
          lblDeletePrompt.Foreground = ABPDMediaResources.scbHeaderForeground;
          lblItemBeingDeleted.Foreground = ABPDMediaResources.scbHeaderForeground;

      }
       public string ItemToDelete
       {
           get { return (String)this.lblItemBeingDeleted.Content; }
           // Underscores are doubled because a WPF label treats a single underscore as an access
           // key marker; the getter returns the doubled text.
           set { this.lblItemBeingDeleted.Content = value.Replace("_", "__"); }
       }
       private void btnYes_Click(object sender, System.Windows.RoutedEventArgs e)
       {
           this.PerformDelete = true;
           this.Close();
       }

       private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
       {
           this.PerformDelete = false;
           this.Close();
       }
   }
}
