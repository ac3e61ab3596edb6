using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Operations.DynamicListManager;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.Utility;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
    /// <summary>
    /// Editor for the ranges of a data element.
    /// </summary>
    public partial class RangeEditor : Window
    {
#pragma warning disable 0067, 0108
        /// <summary>
        /// The de currently being edited
        /// </summary>
        private DataElement de = null;
        private BPRange bprCurrent = null;
        private DynamicListManager.DynamicListManager DynamicListManager { get; set; }

        private ClientWPFForm ClientWPFForm = null;

        /// <summary>
        /// The path to the client
        /// </summary>
        private string sExecutionDirectory = "";

        /// <summary>
        /// Indicates after passing this list to the form whether the value in the inner list is valid
        /// </summary>
        List<long> rangeWithOutValueList = new List<long>();

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeEditor"/> class.
        /// </summary>
        /// <param name="deArgument">The de argument.</param>
        public RangeEditor(DataElement deArgument, ClientWPFForm cwpff)
        {
            ClientWPFForm = cwpff;
            Owner = cwpff;
            sExecutionDirectory = typeof(ClientWPFForm).Assembly.Location;
            // Keeps the folder of the assembly with its trailing backslash. With no backslash the
            // full location is kept.
            int position = sExecutionDirectory.LastIndexOf('\\');
            if (position != -1)
            {
                sExecutionDirectory = sExecutionDirectory.Substring(0, (position + 1));
            }

            this.de = deArgument;

            this.DynamicListManager = cwpff.DynamicListManager;

            InitializeComponent();

            // Retrieve the UOM
            DataElement de_UOM = deArgument.AssociatedUOM;
            // The UOM is looked for in order: the item's own associated UOM, then the same key
            // with type "UOM", then the same key with the RangeUOM type ID of the scheme node. The
            // first match wins.
            if (de_UOM == null)
            {
                BelneLia.BatchPlus.Types.Key keyUOM = new BelneLia.BatchPlus.Types.Key(de.Key.EncodedKeySegmentType);
                keyUOM.Type = "UOM";
                if (cwpff.DOP.DataElements.ContainsKey(keyUOM.EncodedKeySegmentType))
                {
                    de_UOM = cwpff.DOP.DataElements[keyUOM.EncodedKeySegmentType];
                }

                if (de_UOM == null)
                {
                    if ((de.SchemeNode.TypeDefintionUI != null) && (de.SchemeNode.TypeDefintionUI is TypeMember) && (((TypeMember)de.SchemeNode.TypeDefintionUI).RangeUOM != null))
                    {
                        // Only DataElementTypeID is changed; the key keeps Type "UOM" from above.
                        keyUOM.DataElementTypeID = Convert.ToInt32(((TypeMember)de.SchemeNode.TypeDefintionUI).RangeUOM);
                        if (cwpff.DOP.DataElements.ContainsKey(keyUOM.EncodedKeySegmentType))
                        {
                            de_UOM = cwpff.DOP.DataElements[keyUOM.EncodedKeySegmentType];
                        }
                    }
                }
            }

            // the UOM has been found!
            if (de_UOM != null)
            {
                // update the selected row index to match the current DataElement
                if (de.RowIndex < de_UOM.Count)
                {
                    de_UOM.RowIndex = de.RowIndex;
                }

                // reassign the UOM display variable 
                // retrieving from the right place
                lbl2FromUOM.Content = lbl2ToUOM.Content = lbl3.Content = lbl5MinusLowUOM.Content = lbl5PlusHighUOM.Content = lbl6NotMoreThanUOM.Content = lbl7NotLessThanUOM.Content = de_UOM.SelectedListItem;
            }
            else
            {
                // if UOM cannot be found, set to blank
                lbl2FromUOM.Content = lbl2ToUOM.Content = lbl3.Content = lbl5MinusLowUOM.Content = lbl5PlusHighUOM.Content = lbl6NotMoreThanUOM.Content = lbl7NotLessThanUOM.Content = "";
            }

            // The detail group stays disabled until a category is selected, since every handler
            // writes into bprCurrent.
            grpbxRangeDetail.IsEnabled = false;

            // populate with saved values if there exists any
            if (de.Ranges.Values.Count > 0)
            {
                foreach (BPRange bpr in de.Ranges.Values)
                {
                    lstbxCategories.Items.Add(bpr.RangeName);
                }
            }
            // has never been opened before, seed the default value with column 1 in RangeDefinitionsList.
            else
            {
                // Preferences are refreshed before reading DefaultRangeTypeID, so the seeded
                // category follows the current project settings.
                ConfiguratorManager.GetConfiguratorCoreSingleton().PreferencesUpdated(cwpff.ABPDProjectNamesLocations);
                int nID = ConfiguratorManager.GetConfiguratorCoreSingleton().GetPreferences(cwpff.ABPDProjectNamesLocations).DefaultRangeTypeID;
                string sRangeType = this.DynamicListManager.GetDisplayNameColumn("RangeDefinitionsList", nID.ToString());
                // If the default ID has no display name, no category is seeded and the list stays
                // empty.
                if (sRangeType != null)
                {
                    lstbxCategories.Items.Add(sRangeType);
                    BPRange bpr = new BPRange(de.Key.GroupTypeID, de.Key.SubgroupIndex, de.Key.DataElementTypeID);
                    bpr.RangeName = sRangeType;
                    // change the RangeTypeID with the default one
                    bpr.RangeNameID = nID;
                    // The key comes from the value column looked up by display name, while
                    // rangeWithOutValueList stores RangeNameID. Form_Closed removes by that ID, so
                    // the two must be the same number.
                    de.Ranges.Add(Convert.ToInt32(this.DynamicListManager.GetValueColumn("RangeDefinitionsList", sRangeType)), bpr);

                    // A seeded default range has no value yet. It stays on this list until a radio
                    // button is checked, and if it is still there when the window closes it is
                    // removed again.
                    rangeWithOutValueList.Add(bpr.RangeNameID);
                }
            }

            // event handlers are attached after initialization so that no data changed event fires without user changes on the range
            lstbxCategories.SelectionChanged += new SelectionChangedEventHandler(lstbxCategories_SelectionChanged);
            btnAddCategory.Click += new RoutedEventHandler(btnAddCategory_Click);
            btnDeleteCategory.Click += new RoutedEventHandler(btnDeleteCategory_Click);

            // Selecting the first item runs SelectionChanged, which enables the detail group and
            // loads that range. Text handlers are attached only below, so that filling the boxes
            // here does not record changes.
            if (lstbxCategories.Items.Count > 0)
            {
                lstbxCategories.SelectedItem = lstbxCategories.Items[0];
            }

            rb1.Click += new RoutedEventHandler(rb1_CheckedChanged);
            rb2.Click += new RoutedEventHandler(rb2_CheckedChanged);
            rb3.Click += new RoutedEventHandler(rb3_CheckedChanged);
            rb4.Click += new RoutedEventHandler(rb4_CheckedChanged);
            rb5.Click += new RoutedEventHandler(rb5_CheckedChanged);
            rb6.Click += new RoutedEventHandler(rb6_CheckedChanged);
            rb7.Click += new RoutedEventHandler(rb7_CheckedChanged);
            rb8.Click += new RoutedEventHandler(rb8_CheckedChanged);
            rb9.Click += new RoutedEventHandler(rb9_CheckedChanged);
            rb10.Click += new RoutedEventHandler(rb10_CheckedChanged);

            txtbx1.TextChanged += new TextChangedEventHandler(txtbx1_TextChanged);
            txtbx2FromValue.TextChanged += new TextChangedEventHandler(txtbx2FromValue_TextChanged);
            txtbx2ToValue.TextChanged += new TextChangedEventHandler(txtbx2ToValue_TextChanged);
            txtbx3.TextChanged += new TextChangedEventHandler(txtbx3_TextChanged);
            txtbx4MinusPercent.TextChanged += new TextChangedEventHandler(txtbx4MinusPercent_TextChanged);
            txtbx4PlusPercent.TextChanged += new TextChangedEventHandler(txtbx4PlusPercent_TextChanged);
            txtbx5MinusLowValue.TextChanged += new TextChangedEventHandler(txtbx5MinusLowValue_TextChanged);
            txtbx5PlusHighValue.TextChanged += new TextChangedEventHandler(txtbx5PlusHighValue_TextChanged);
            txtbx6NotMoreThanValue.TextChanged += new TextChangedEventHandler(txtbx6NotMoreThanValue_TextChanged);
            txtbx7NotLessThanValue.TextChanged += new TextChangedEventHandler(txtbx7NotLessThanValue_TextChanged);

            btnClose.Click += new RoutedEventHandler(btnClose_Click);

            this.KeyDown += new KeyEventHandler(RangeEditor_KeyDown);

            Closing += new System.ComponentModel.CancelEventHandler(Form_Closing);
            Closed += new System.EventHandler(Form_Closed);
        }

        private void RangeEditor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.F1)
            {
                Event_HelpRequested();
            }
        }

        private void Event_HelpRequested()
        {
            // pass in help .chm file name, as well as help topic ID
            HTMLHelp.displayHelp("Usermanual.chm", 8);
        }


        private void lstbxCategories_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            grpbxRangeDetail.IsEnabled = true;
            DisableAllControls();
            ClearRadioButtons();


            // The radio handler passes both sender and e as null. In that case the button is left
            // alone, because the caller checks it again itself.
            bool bFireEventFromPageInitialization = true;
            if ((sender == null) && (e == null))
            {
                bFireEventFromPageInitialization = false;
            }

            if (lstbxCategories.SelectedItem != null)
            {
                // Ranges are keyed by the value column of RangeDefinitionsList, looked up from the
                // display name shown in the list box. Add, delete and this lookup must all use the
                // same key.
                bprCurrent = de.Ranges[Convert.ToInt32(this.DynamicListManager.GetValueColumn("RangeDefinitionsList", (string)lstbxCategories.SelectedItem))];
                // Each branch enables only the fields of its format and fills them from the stored
                // values. Filling a text box raises TextChanged, which writes the parsed value
                // straight back into bprCurrent.
                if (bprCurrent.RangeFormat == (int)BatchRanges.NotUsed)// Not Used
                {
                    // only check the radio button when not called from the radio button handler
                    if (bFireEventFromPageInitialization)
                        rb1.IsChecked = true;

                    txtbx1.IsEnabled = true;

                    // populate the value if there is one
                    txtbx1.Text = Convert.ToString(bprCurrent.LowValue);
                }
                else if (bprCurrent.RangeFormat == (int)BatchRanges.ReferenceRange)// Reference Range
                {
                    // only check the radio button when not called from the radio button handler
                    if (bFireEventFromPageInitialization) 
                        rb2.IsChecked = true;

                    txtbx2FromValue.IsEnabled = true;

                    // populate the value if there is one
                    txtbx2FromValue.Text = Convert.ToString(bprCurrent.LowValue);
                    lbl2FromUOM.IsEnabled = true;
                    // The UOM labels were filled in the constructor, so opening a category writes
                    // the current UOM of the item into the range.
                    bprCurrent.LowUOM = (string)lbl2FromUOM.Content;

                    txtbx2ToValue.IsEnabled = true;

                    // populate the value if there is one
                    txtbx2ToValue.Text = Convert.ToString(bprCurrent.HighValue);
                    lbl2ToUOM.IsEnabled = true;
                    bprCurrent.HighUOM = (string)lbl2ToUOM.Content;

                }
                else if (bprCurrent.RangeFormat == (int)BatchRanges.NeverLessThan)// Never Less Than
                {
                    // only check the radio button when not called from the radio button handler
                    if (bFireEventFromPageInitialization) 
                        rb3.IsChecked = true;

                    txtbx3.IsEnabled = true;

                    // populate the value if there is one
                    txtbx3.Text = Convert.ToString(bprCurrent.LowValue);
                    bprCurrent.LowUOM = (string)lbl3.Content;

                    lbl3.IsEnabled = true;
                }
                else if (bprCurrent.RangeFormat == (int)BatchRanges.PlusMinusPercentage)// +/- %
                {
                    // only check the radio button when not called from the radio button handler
                    if (bFireEventFromPageInitialization) 
                        rb4.IsChecked = true;

                    txtbx4MinusPercent.IsEnabled = true;

                    // populate the value if there is one
                    txtbx4MinusPercent.Text = Convert.ToString(bprCurrent.LowValue);

                    txtbx4PlusPercent.IsEnabled = true;

                    // populate the value if there is one
                    txtbx4PlusPercent.Text = Convert.ToString(bprCurrent.HighValue);
                }
                else if (bprCurrent.RangeFormat == (int)BatchRanges.PlusMinusAbsolutes)// +/- Absolute Values
                {
                    // only check the radio button when not called from the radio button handler
                    if (bFireEventFromPageInitialization) 
                        rb5.IsChecked = true;

                    txtbx5MinusLowValue.IsEnabled = true;
                    txtbx5MinusLowValue.Text = Convert.ToString(bprCurrent.LowValue);

                    lbl5MinusLowUOM.IsEnabled = true;
                    bprCurrent.LowUOM = (string)lbl5MinusLowUOM.Content;

                    txtbx5PlusHighValue.IsEnabled = true;
                    txtbx5PlusHighValue.Text = Convert.ToString(bprCurrent.HighValue);

                    lbl5PlusHighUOM.IsEnabled = true;
                    bprCurrent.HighUOM = (string)lbl5PlusHighUOM.Content;
                }
                else if (bprCurrent.RangeFormat == (int)BatchRanges.NotMoreThanReference)// Not More Than Absolute
                {
                    // only check the radio button when not called from the radio button handler
                    if (bFireEventFromPageInitialization) 
                        rb6.IsChecked = true;

                    txtbx6NotMoreThanValue.IsEnabled = true;

                    // populate the value if there is one
                    txtbx6NotMoreThanValue.Text = Convert.ToString(bprCurrent.LowValue);

                    lbl6NotMoreThanUOM.IsEnabled = true;

                    bprCurrent.LowUOM = (string)lbl6NotMoreThanUOM.Content;
                }
                else if (bprCurrent.RangeFormat == (int)BatchRanges.NotLessThanReference)// Not Less Than Absolute
                {
                    // only check the radio button when not called from the radio button handler
                    if (bFireEventFromPageInitialization) 
                        rb7.IsChecked = true;

                    txtbx7NotLessThanValue.IsEnabled = true;

                    // populate the value if there is one
                    txtbx7NotLessThanValue.Text = Convert.ToString(bprCurrent.LowValue);

                    lbl7NotLessThanUOM.IsEnabled = true;

                    bprCurrent.LowUOM = (string)lbl7NotLessThanUOM.Content;
                }
                else if (bprCurrent.RangeFormat == (int)BatchRanges.Positive)// Positive
                {
                    // only check the radio button when not called from the radio button handler
                    if (bFireEventFromPageInitialization) 
                        rb8.IsChecked = true;
                }
                else if (bprCurrent.RangeFormat == (int)BatchRanges.NonPositive)// Non-Positive
                {
                    // only check the radio button when not called from the radio button handler
                    if (bFireEventFromPageInitialization) 
                        rb9.IsChecked = true;

                    // Non-Positive and Negative have no UOM label of their own and take the text
                    // of the Not Less Than label. All UOM labels hold the same text.
                    bprCurrent.LowUOM = (string)lbl7NotLessThanUOM.Content;
                }
                else if (bprCurrent.RangeFormat == (int)BatchRanges.Negative)// Negative
                {
                    // only check the radio button when not called from the radio button handler
                    if (bFireEventFromPageInitialization) 
                        rb10.IsChecked = true;

                    bprCurrent.LowUOM = (string)lbl7NotLessThanUOM.Content;
                }
            }
        }

        // Description: set the current range format ID
        // Inputs:  ID
        // Outputs: NONE
        // Implementation Notes: NONE
        private void SetCurrentRangeTypeID(int nID)
        {
        	// store what "type" of range it was
            if (bprCurrent != null)
            {
                // Stores the enum value as long. SelectionChanged compares it against the same
                // casts.
                bprCurrent.RangeFormat = (long)nID;
            }
        }

        // Description: disable all fields
        // Inputs:  NONE
        // Outputs: NONE
        // Implementation Notes: NONE
        private void DisableAllControls()
        {
            txtbx1.IsEnabled = false;
            txtbx2FromValue.IsEnabled = false;
            txtbx2ToValue.IsEnabled = false;
            txtbx3.IsEnabled = false;
            txtbx4MinusPercent.IsEnabled = false;
            txtbx4PlusPercent.IsEnabled = false;
            txtbx5MinusLowValue.IsEnabled = false;
            txtbx5PlusHighValue.IsEnabled = false;
            txtbx6NotMoreThanValue.IsEnabled = false;
            txtbx7NotLessThanValue.IsEnabled = false;

            lbl2FromUOM.IsEnabled = false;
            lbl2ToUOM.IsEnabled = false;
            lbl3.IsEnabled = false;
            lbl5MinusLowUOM.IsEnabled = false;
            lbl5PlusHighUOM.IsEnabled = false;
            lbl6NotMoreThanUOM.IsEnabled = false;
            lbl7NotLessThanUOM.IsEnabled = false;
        }


        // Description: clear all radio buttons
        // Inputs:  NONE
        // Outputs: NONE
        // Implementation Notes: NONE
        private void ClearRadioButtons()
        {
            rb1.IsChecked = false;
            rb2.IsChecked = false;
            rb3.IsChecked = false;
            rb4.IsChecked = false;
            rb5.IsChecked = false;
            rb6.IsChecked = false;
            rb7.IsChecked = false;
            rb8.IsChecked = false;
            rb9.IsChecked = false;
            rb10.IsChecked = false;
        }


        // Description: handler for radio button for "Not Used"
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void rb1_CheckedChanged(object sender, RoutedEventArgs e)
        {
            RadioButtonCheckedChanged((int)BatchRanges.NotUsed);
        }


        // Description: handler for radio button for "Reference Range"
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void rb2_CheckedChanged(object sender, RoutedEventArgs e)
        {
            RadioButtonCheckedChanged((int)BatchRanges.ReferenceRange);
        }


        // Description: handler for radio button for "Never Less Than"
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void rb3_CheckedChanged(object sender, RoutedEventArgs e)
        {
            RadioButtonCheckedChanged((int)BatchRanges.NeverLessThan);
        }


        // Description: handler for radio button for "+/- Percentage"
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void rb4_CheckedChanged(object sender, RoutedEventArgs e)
        {
            RadioButtonCheckedChanged((int)BatchRanges.PlusMinusPercentage);
        }


        // Description: handler for radio button for "+/- Absolute"
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void rb5_CheckedChanged(object sender, RoutedEventArgs e)
        {
            RadioButtonCheckedChanged((int)BatchRanges.PlusMinusAbsolutes);
        }


        // Description: handler for radio button for "Not More Than Reference"
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void rb6_CheckedChanged(object sender, RoutedEventArgs e)
        {
            RadioButtonCheckedChanged((int)BatchRanges.NotMoreThanReference);
        }


        // Description: handler for radio button for "Not Less Than Reference"
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void rb7_CheckedChanged(object sender, RoutedEventArgs e)
        {
            RadioButtonCheckedChanged((int)BatchRanges.NotLessThanReference);
        }


        // Description: handler for radio button for "Positive"
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void rb8_CheckedChanged(object sender, RoutedEventArgs e)
        {
            RadioButtonCheckedChanged((int)BatchRanges.Positive);
        }


        // Description: handler for radio button for "NonPositive"
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void rb9_CheckedChanged(object sender, RoutedEventArgs e)
        {
            RadioButtonCheckedChanged((int)BatchRanges.NonPositive);
        }


        // Description: handler for radio button for "Negative"
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void rb10_CheckedChanged(object sender, RoutedEventArgs e)
        {
            RadioButtonCheckedChanged((int)BatchRanges.Negative);
        }


        // Description: handler for closing the form
        // Inputs:  sender and e ignored
        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }


        // Description: handler for when form is closing
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void Form_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only a Reference Range is checked, and only when it is the range currently shown.
            // Equal from and to values are allowed.
            if (bprCurrent != null)
            {
                if ((bprCurrent.RangeFormat == (int)BatchRanges.ReferenceRange) && (bprCurrent.LowValue > bprCurrent.HighValue))
                {
                    // validate the range.  Do not permit form to save if error occurred
                    MessageBox.Show("The from value must be less than the to value.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    // Cancelling keeps the window open, so Form_Closed and its cleanup do not run.
                    e.Cancel = true;
                }
            }
        }


        // Description: handler for when form is closed
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void Form_Closed(object sender, EventArgs e)
        {
            // Removes ranges that were added or seeded but never given a type. The long ID is cast
            // to the int key that de.Ranges uses.
            foreach (long v in rangeWithOutValueList)
            {
                de.Ranges.Remove((int)v);
            }
        }


        // Description: handler for button to add new category
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void btnAddCategory_Click(object sender, RoutedEventArgs e)
        {
            // do not show categories that are selected already.
            // Make list of categories
            List<string> categories = new List<string>();
            // Every category in RangeDefinitionsList is listed, minus those already on the item,
            // so the same category cannot be added twice.
            foreach(System.Data.DataRow dataRow in DynamicListManager.GetRangeDefinitionsList().Tables["RangeDefinitionsList"].Rows)
            {
                categories.Add((string)dataRow["DisplayNameColumn"]);
            }

            foreach (BPRange bpr in de.Ranges.Values)
            {
                if(categories.Contains(bpr.RangeName))
                {
                    categories.Remove(bpr.RangeName);
                }
            }

            if (categories.Count > 0)
            {
                RangeCategoriesSelection rangeCategories = new RangeCategoriesSelection(categories);

                rangeCategories.Owner = this;

                if (rangeCategories.ShowDialog() == true)
                {
                    // create and add the new range into the internal list
                    BPRange bpr = new BPRange(de.Key.GroupTypeID, de.Key.SubgroupIndex, de.Key.DataElementTypeID);
                    bpr.RangeName = rangeCategories.SelectedCategory;

                    string Value = this.DynamicListManager.GetValueColumn("RangeDefinitionsList", bpr.RangeName);

                    int RangeNameID = -1;
                    // Convert.ToInt32 returns 0 for a null string, so a name with no value column
                    // gives key 0.
                    RangeNameID = Convert.ToInt32(Value);

                    bpr.RangeNameID = RangeNameID;
                    // Dictionary-style Add throws if the key is already there. The filtering above
                    // is what keeps this key unused.
                    de.Ranges.Add(RangeNameID, bpr);

                    // update the range list
                    lstbxCategories.Items.Add(rangeCategories.SelectedCategory);
                    // Selecting the new entry runs SelectionChanged and loads the empty range
                    // straight away.
                    lstbxCategories.SelectedItem = rangeCategories.SelectedCategory;

                    // mark as invalid because it does not contain a value
                    rangeWithOutValueList.Add(bpr.RangeNameID);
                }
            }
            else
            {
                MessageBox.Show("There are no more categories available for selection.", "Range Selection", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }


        // Description: handler for button to delete category
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void btnDeleteCategory_Click(object sender, RoutedEventArgs e)
        {
            string selectedCategory = (string)lstbxCategories.SelectedItem;
            if (selectedCategory != null)
            {
                if (MessageBox.Show(this, "Are you sure you would like to delete the \"" + selectedCategory + "\" range?",
                    "Delete Range?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // delete from list box
                    lstbxCategories.Items.Remove(selectedCategory);

                    // delete from the internal tracking map
                    int nDeletedID = Convert.ToInt32(this.DynamicListManager.GetValueColumn("RangeDefinitionsList", selectedCategory));
                    de.Ranges.Remove(nDeletedID);
                    // A deleted category is no longer tracked as untyped, so adding it again starts afresh.
                    while (rangeWithOutValueList.Remove(nDeletedID)) { }

                    // update the list selection
                    if (lstbxCategories.Items.Count > 0)
                    {
                        // If items remain, the first one is selected so bprCurrent points at a
                        // range that still exists. If none remain, the detail group is disabled.
                        lstbxCategories.SelectedItem = lstbxCategories.Items[0];
                    }
                    else
                    {
                        grpbxRangeDetail.IsEnabled = false;
                        bprCurrent = null;
                    }

                    // Deleting is flagged separately, since no text or radio handler runs for it.
                    this.ClientWPFForm.DataChangedNegativeCase = true;
                }
            }
        }

        private bool ErrorCheck_Negative(string sValue)
        {
            // Any minus sign anywhere in the text counts, not only a leading one.
            if (sValue.Contains("-"))
            {
                MessageBox.Show("A negative is not allowed for this entry.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return true;
            }

            return false;
        }


        // Description: handler for text box change
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void txtbx1_TextChanged(object sender, RoutedEventArgs e)
        {
            // An empty box leaves LowValue as it is, but the UOM is still set to Percent.
            if (txtbx1.Text.Length > 0)
            {
                try
                {
                    if (!ErrorCheck_Negative(txtbx1.Text))
                    {
                        bprCurrent.LowValue = Convert.ToDouble(txtbx1.Text);
                    }
                    else
                    {
                        // Clearing the text raises TextChanged again. The empty text then leaves
                        // the value unchanged on the next pass.
                        txtbx1.Text = "";
                        bprCurrent.LowValue = 0.0;
                    }
                }
                catch (Exception)
                {
                    // Text that cannot be parsed stores 0 and leaves the text as typed.
                    bprCurrent.LowValue = 0.0;
                }
            }

            // Hard coding % UOM
            bprCurrent.LowUOM = "Percent";
        }


        // Description: handler for text box change
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void txtbx2FromValue_TextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                bprCurrent.LowValue = Convert.ToDouble(txtbx2FromValue.Text);
            }
            catch (Exception)
            {
                bprCurrent.LowValue = 0.0;
            }
        }


        // Description: handler for text box change
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void txtbx2ToValue_TextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                bprCurrent.HighValue = Convert.ToDouble(txtbx2ToValue.Text);
            }
            catch (Exception)
            {
                bprCurrent.HighValue = 0.0;
            }
        }


        // Description: handler for text box change
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void txtbx3_TextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!ErrorCheck_Negative(txtbx3.Text))
                {
                    // A rejected entry shows the message, clears the box and stores 0. Clearing
                    // re-enters this handler, where the empty text fails to parse and also stores
                    // 0.
                    bprCurrent.LowValue = Convert.ToDouble(txtbx3.Text);
                }
                else
                {
                    txtbx3.Text = "";
                    bprCurrent.LowValue = 0.0;
                }
            }
            catch (Exception)
            {
                bprCurrent.LowValue = 0.0;
            }
        }


        // Description: handler for text box change
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void txtbx4MinusPercent_TextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!ErrorCheck_Negative(txtbx4MinusPercent.Text))
                {
                    bprCurrent.LowValue = Convert.ToDouble(txtbx4MinusPercent.Text);
                }
                else
                {
                    txtbx4MinusPercent.Text = "";
                    bprCurrent.LowValue = 0.0;
                }
            }
            catch (Exception)
            {
                bprCurrent.LowValue = 0.0;
            }

            // Hard coding % UOM
            bprCurrent.LowUOM = "Percent";
        }


        // Description: handler for text box change
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void txtbx4PlusPercent_TextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!ErrorCheck_Negative(txtbx4PlusPercent.Text))
                {
                    bprCurrent.HighValue = Convert.ToDouble(txtbx4PlusPercent.Text);
                }
                else
                {
                    txtbx4PlusPercent.Text = "";
                    bprCurrent.HighValue = 0.0;
                }
            }
            catch (Exception)
            {
                bprCurrent.HighValue = 0.0;
            }

            // Hard coding % UOM
            bprCurrent.HighUOM = "Percent";
        }


        // Description: handler for text box change
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void txtbx5MinusLowValue_TextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!ErrorCheck_Negative(txtbx5MinusLowValue.Text))
                {
                    bprCurrent.LowValue = Convert.ToDouble(txtbx5MinusLowValue.Text);
                }
                else
                {
                    txtbx5MinusLowValue.Text = "";
                    bprCurrent.LowValue = 0.0;
                }
            }
            catch (Exception)
            {
                bprCurrent.LowValue = 0.0;
            }
        }


        // Description: handler for text box change
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void txtbx5PlusHighValue_TextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!ErrorCheck_Negative(txtbx5PlusHighValue.Text))
                {
                    bprCurrent.HighValue = Convert.ToDouble(txtbx5PlusHighValue.Text);
                }
                else
                {
                    txtbx5PlusHighValue.Text = "";
                    bprCurrent.HighValue = 0.0;
                }
            }
            catch (Exception)
            {
                bprCurrent.HighValue = 0.0;
            }
        }


        // Description: handler for text box change
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void txtbx6NotMoreThanValue_TextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // This field accepts negative values, unlike the Never Less Than field, which
                // rejects them.
                bprCurrent.LowValue = Convert.ToDouble(txtbx6NotMoreThanValue.Text);
            }
            catch (Exception)
            {
                bprCurrent.LowValue = 0.0;
            }
        }


        // Description: handler for text box change
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void txtbx7NotLessThanValue_TextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                bprCurrent.LowValue = Convert.ToDouble(txtbx7NotLessThanValue.Text);
            }
            catch (Exception)
            {
                bprCurrent.LowValue = 0.0;
            }
        }


        // Description: handler for when mouse enters group box (NOT USED)
        // Inputs:  sender and e ignored
        // Outputs: NONE
        // Implementation Notes: NONE
        private void grpbxRangeDetail_Enter(object sender, EventArgs e)
        {
        }


        private void RadioButtonCheckedChanged(int rangeFormatID)
        {
            // get the associated radio button and textboxes
            RadioButton rb = null;
            TextBox[] txtboxes = null;
            switch (rangeFormatID)
            {
                case (int)BatchRanges.NotUsed:
                    rb = rb1;
                    txtboxes = new TextBox[] { txtbx1 };
                    break;
                case (int)BatchRanges.ReferenceRange:
                    rb = rb2;
                    txtboxes = new TextBox[] { txtbx2FromValue };
                    break;
                case (int)BatchRanges.NeverLessThan:
                    rb = rb3;
                    txtboxes = new TextBox[] { txtbx3 };
                    break;
                case (int)BatchRanges.PlusMinusPercentage:
                    rb = rb4;
                    txtboxes = new TextBox[] { txtbx4MinusPercent, };
                    break;
                case (int)BatchRanges.PlusMinusAbsolutes:
                    rb = rb5;
                    txtboxes = new TextBox[] { txtbx5MinusLowValue, };
                    break;
                case (int)BatchRanges.NotMoreThanReference:
                    rb = rb6;
                    txtboxes = new TextBox[] { txtbx6NotMoreThanValue };
                    break;
                case (int)BatchRanges.NotLessThanReference:
                    rb = rb7;
                    txtboxes = new TextBox[] { txtbx7NotLessThanValue };
                    break;
                case (int)BatchRanges.Positive:
                    rb = rb8;
                    txtboxes = null;
                    break;
                case (int)BatchRanges.NonPositive:
                    rb = rb9;
                    txtboxes = null;
                    break;
                case (int)BatchRanges.Negative:
                    rb = rb10;
                    txtboxes = null;
                    break;
                default:
                    break;
            }

            // handle the changed event
            if (rb.IsChecked == true)
            {
                DisableAllControls();
                // ClearRadioButtons also unchecks the clicked button, so rb.IsChecked must be set
                // back after the reload below.
                ClearRadioButtons();

                // fire off the checked event
                SetCurrentRangeTypeID(rangeFormatID);
                // Calling with (null, null) tells the handler not to set the radio button itself,
                // then it enables and refills only the controls of the new RangeFormat. The radio
                // button is checked again right after, because ClearRadioButtons unchecked it.
                lstbxCategories_SelectionChanged(null, null);

                // reset it to checked
                rb.IsChecked = true;

                // Any type choice turns a default value into a user value. Values already marked
                // loaded or user are left as they are.
                if (de.IsDefaultValue)
                {
                    de.IsUserValue = true;
                    de.IsLoadedValue = false;
                    de.IsDefaultValue = false;
                }

                // once the radio button is checked, then it is a valid value now
                if (bprCurrent != null)
                {
                    // Once a type is chosen the range counts as having a value, so Form_Closed no
                    // longer removes it from de.Ranges, and the field counts as edited.
                    rangeWithOutValueList.Remove(bprCurrent.RangeNameID);
                    de.IsUserValue = true;
                }
            }
            else
            {
                // This branch runs only when the clicked button is still unchecked. It resets the
                // first text box of the type to "0", which through its TextChanged handler also
                // sets the stored value to zero.
                if (txtboxes != null)
                {
                    foreach (TextBox tb in txtboxes)
                    {
                        tb.Text = "0";
                    }
                }
            }
        }
#pragma warning restore 0067, 0108
    }
}
