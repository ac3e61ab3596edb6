/*
 * Shows a list of range category names and returns the chosen one through SelectedCategory, with
 * DialogResult true on select and false on cancel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
namespace BelneLia.BatchPlus.Operations.UserInterface
{
   /// <summary>
   /// Interaction logic for RangeCategoriesSelection.xaml
   /// </summary>
    public partial class RangeCategoriesSelection : System.Windows.Window
    {
        public RangeCategoriesSelection(List<String> lstRangeCategory)
        {
            InitializeComponent();
            
            foreach (string stData in lstRangeCategory)
            {
                this.lstbxCategorySelection.Items.Add(stData);
            }

            // The first category is preselected, so Select works without a click.
            this.lstbxCategorySelection.SelectedIndex = 0;

            this.btnCancel.Click += new System.Windows.RoutedEventHandler(this.Event_Cancel_Click);
            this.btnSelect.Click += new System.Windows.RoutedEventHandler(this.Event_Select_Click);
        }
        public string SelectedCategory
        {
            get;
            set;
        }
        private void Event_Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // SelectedCategory is cleared so a cancel never passes on a value.
            this.DialogResult = false;
            this.SelectedCategory = null;
            this.Close();
        }

        private void Event_Select_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.SelectedCategory = this.lstbxCategorySelection.SelectedItem as string;
            // Setting DialogResult closes a window shown with ShowDialog, so no Close call is
            // needed here.
            this.DialogResult = true;
        }
    }
}
