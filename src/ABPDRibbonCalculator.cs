/*
 * A unit-conversion panel: the user picks a category, an amount and source and target units, and
 * the panel converts through the internal unit and can paste the result into the form's focused
 * field. Categories and their units come from static lists in the project's language database, and
 * each category's Tag names the list that holds its units. A conversion stores its result and
 * target unit code in fields that paste then reads. The form must be set, by the constructor or by
 * SetOperationForm, before categories load or any button is used, because every lookup takes the
 * database path from it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BelneLia.BatchPlus.Types;
using Colors = System.Windows.Media.Colors;
using BelneLia.BatchPlus.Operations.Configuration;
using System.ComponentModel;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.Utility;


namespace BelneLia.BatchPlus.Operations.UserInterface
{
    public class ABPDRibbonCalculator : Border, ABPDUnwinder
    {
        #region Class Variables
        private ClientWPFForm ouicwpff;
        private OperationsTypeManager operationsTypeManager;
        /// <summary>
        /// Result of the last successful conversion; paste sets it to NaN first so it can tell
        /// whether a fresh conversion succeeded.
        /// </summary>
        private double dConverted;
        /// <summary>
        /// Code of the target unit from the last conversion, as GetKey returns it for the chosen
        /// unit name; it is handed to the form together with the pasted value.
        /// </summary>
        private string sToOperationsUnits;
        private ComboBox cbCategory = new ComboBox();
        private TextBox tbFromAmount = new TextBox();
        private ComboBox cbFromUOM = new ComboBox();
        private ComboBox cbToUOM = new ComboBox();
        private TextBox tbResults = new TextBox();
        /// <summary>
        /// Category list: display text mapped to the name of the static list holding that
        /// category's units.
        /// </summary>
        private Dictionary<string, string> sdCategories;

        #endregion

        public ABPDRibbonCalculator()
            : base()
        {
            InitializeABPDRibbonCalculator();
        }

        /// <summary>
        /// Builds the layout as an input row, a results row and a button row, stacked vertically.
        /// The category, unit and result controls are the field instances, so items the form
        /// constructor already added stay; only the amount box is replaced here.
        /// </summary>
        private void InitializeABPDRibbonCalculator()
        {
            //****Create the amount and uom labels and controls
            StackPanel display = new StackPanel();
            display.Orientation = Orientation.Horizontal;
            Label lbl = new Label();
            lbl.Content = "Category:";
            display.Children.Add(lbl);
            cbCategory.SelectionChanged += new SelectionChangedEventHandler(Event_Category_SelectionChanged);
            display.Children.Add(cbCategory);
            lbl = new Label();
            lbl.Content = " Amount:";
            display.Children.Add(lbl);
            tbFromAmount = new TextBox();
            tbFromAmount.Width = 50;
            display.Children.Add(tbFromAmount);
            lbl = new Label();
            lbl.Content = " From UOM:";
            display.Children.Add(lbl);
            display.Children.Add(cbFromUOM);
            lbl = new Label();
            lbl.Content = " To UOM:";
            display.Children.Add(lbl);
            display.Children.Add(cbToUOM);
            //****Create the results display
            StackPanel labels = new StackPanel();
            labels.Orientation = Orientation.Horizontal;
            lbl = new Label();
            lbl.Content = "Results:";
            labels.Children.Add(lbl);
            labels.Children.Add(tbResults);
            //****Create the buttons area
            StackPanel buttons = new StackPanel();
            buttons.Orientation = Orientation.Horizontal;
            Button btnConvert = new Button();
            btnConvert.Content = "Convert";
            btnConvert.HorizontalAlignment = HorizontalAlignment.Center;
            btnConvert.Margin = new Thickness(5);
            btnConvert.Click += new RoutedEventHandler(btnConvert_Click);
            buttons.Children.Add(btnConvert);
            Button btnPaste = new Button();
            btnPaste.Content = "Paste";
            btnPaste.HorizontalAlignment = HorizontalAlignment.Center;
            btnPaste.Margin = new Thickness(5);
            btnPaste.Click += new RoutedEventHandler(btnPaste_Click);
            buttons.Children.Add(btnPaste);
            //****Put all the display together
            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Vertical;
            sp.Children.Add(display);
            sp.Children.Add(labels);
            sp.Children.Add(buttons);
            Child = sp;
        }


        /// <summary>
        /// Fills the category list before the layout is built, and needs the form for the language
        /// database path.
        /// </summary>
        public ABPDRibbonCalculator(ClientWPFForm form)
            : base()
        {
            ouicwpff = form;
            operationsTypeManager = BelneLia.BatchPlus.Types.OperationsTypeManager.GetOperationsTypeManagerSingleton();

            //****Populate the category dropdown
            StaticListDataManager staticlistDataManager = StaticListDataManager.GetStaticListDataManager(ouicwpff.ABPDProjectNamesLocations.FullPathLanguageDatabase);
            sdCategories = staticlistDataManager.GetListType("CalculatorUOMListData");
            if (sdCategories != null)
            {
                foreach (string s in sdCategories.Keys)
                {
                    // An entry whose text is a single space is not shown; the same rule holds for
                    // units.
                    if (s != " ")
                    {
                        ListBoxItem lbi = new ListBoxItem();
                        lbi.Content = s;
                        lbi.Tag = sdCategories[s];
                        cbCategory.Items.Add(lbi);
                        // The category whose GetKey lookup gives "Area" becomes the initial
                        // selection; if several match, the last one wins.
                        if (StaticListDataManager.GetStaticListDataManager(ouicwpff.ABPDProjectNamesLocations.FullPathLanguageDatabase).GetKey("CalculatorUOMListData", s) == "Area")
                        {
                            cbCategory.SelectedItem = lbi;
                            // InitializeABPDRibbonCalculator, which hooks the selection handler,
                            // runs only after this loop, so this direct call is what fills the
                            // unit lists.
                            Event_Category_SelectionChanged(null, null);
                        }
                    }
                }
            }

            InitializeABPDRibbonCalculator();
        }

        /// <summary>
        /// Loads categories for the given project as the form constructor does, appending to the
        /// list without clearing it. The unit lists are read through the form's database path, so
        /// SetOperationForm must come first.
        /// </summary>
        public void SetProject(ABPDProjectNamesLocations abpdpnl)
        {
            operationsTypeManager = BelneLia.BatchPlus.Types.OperationsTypeManager.GetOperationsTypeManagerSingleton();

            //****Populate the category dropdown
            StaticListDataManager staticlistDataManager = StaticListDataManager.GetStaticListDataManager(abpdpnl.FullPathLanguageDatabase);
            sdCategories = staticlistDataManager.GetListType("CalculatorUOMListData");
            if (sdCategories != null)
            {
                foreach (string key in sdCategories.Keys)
                {
                    if (key != " ")
                    {
                        ListBoxItem lbi = new ListBoxItem();
                        lbi.Content = key;
                        lbi.Tag = sdCategories[key];
                        cbCategory.Items.Add(lbi);
                        if (StaticListDataManager.GetStaticListDataManager(abpdpnl.FullPathLanguageDatabase).GetKey("CalculatorUOMListData", key) == "Area")
                        {
                            cbCategory.SelectedItem = lbi;
                            Event_Category_SelectionChanged(null, null);
                        }
                    }
                }
            }

        }
        public void SetOperationForm(ClientWPFForm form)
        {
            ouicwpff = form;
        }

        /// <summary>
        /// Replaces both unit lists with the units of the selected category and selects the first
        /// unit in each, so from and to start equal. Sender and arguments are not read, which lets
        /// the constructors call it with nulls.
        /// </summary>
        private void Event_Category_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StaticListDataManager staticlistDataManager = StaticListDataManager.GetStaticListDataManager(ouicwpff.ABPDProjectNamesLocations.FullPathLanguageDatabase);
            Dictionary<string, string> categoryUOMs = staticlistDataManager.GetListType((string)((ListBoxItem)cbCategory.SelectedItem).Tag);
            cbFromUOM.Items.Clear();
            cbToUOM.Items.Clear();
            foreach (string uom in categoryUOMs.Keys)
            {
                if (uom != " ")
                {
                    cbFromUOM.Items.Add(uom);
                    if (cbFromUOM.SelectedItem == null) cbFromUOM.SelectedItem = uom;
                    cbToUOM.Items.Add(uom);
                    if (cbToUOM.SelectedItem == null) cbToUOM.SelectedItem = uom;
                }
            }
        }

        /// <summary>
        /// The amount and units shown now are converted again, so an older result is never
        /// pasted; a failed conversion pastes nothing. The field gets the unit's code.
        /// </summary>
        private void btnPaste_Click(object sender, RoutedEventArgs e)
        {
            dConverted = double.NaN;
            btnConvert_Click(sender, e);
            if (double.IsNaN(dConverted)) return;

            //Feed the value back into the focused field

            if (!ouicwpff.Notification_PasteValueFromCalculator(dConverted, sToOperationsUnits))
            {
                // The form received the value together with the target unit code and reported that
                // the focused field did not accept it.
                this.tbResults.Text = "Error: Unable to paste value into focused field. Is the UOM compatible?";
            }
        }

        /// <summary>
        /// Converts in two steps: UserToInternal brings the amount from the source unit code to the
        /// internal unit, then InternalToUser takes it to the target code. The unit names shown are
        /// mapped to codes with GetKey on the category's list.
        /// </summary>
        private void btnConvert_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                double value = Convert.ToDouble(tbFromAmount.Text);
                string sCategory = (string)((ListBoxItem)cbCategory.SelectedItem).Tag;
                StaticListDataManager staticlistDataManager = StaticListDataManager.GetStaticListDataManager(ouicwpff.ABPDProjectNamesLocations.FullPathLanguageDatabase);
                string sFromOperationsUnits = staticlistDataManager.GetKey(sCategory, (string)cbFromUOM.SelectedItem);
                sToOperationsUnits = staticlistDataManager.GetKey(sCategory, (string)cbToUOM.SelectedItem);
                double dInternalValue;
                dInternalValue = ABPDConversion.UserToInternal(sFromOperationsUnits, value, 1, 1);
                dConverted = ABPDConversion.InternalToUser(sToOperationsUnits, dInternalValue, 1, 1);
                // G9 keeps up to nine significant digits, so a result of 1/3 shows as 0.333333333,
                // followed by the target unit's display name.
                this.tbResults.Text = dConverted.ToString("G9") + " " + cbToUOM.SelectedItem;
            }
            catch (Exception ex)
            {
                // Any failure, including no selected category or unit, shows the exception message
                // in place of a result.
                this.tbResults.Text = ex.Message;
            }

        }

        #region ABPDUnwinder Members

        /// <summary>
        /// Drops the form reference and the whole visual tree, so the panel cannot convert
        /// afterwards.
        /// </summary>
        public void Unwind()
        {
            ouicwpff = null;
            Child = null;
        }

        #endregion
    }
}
