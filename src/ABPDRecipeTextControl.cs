/*
 * Shows a recipe as a row of small inline boxes inside one text block. Some boxes are plain text
 * and others are tied to a data element, so the user can edit a value in place. ReloadViewer asks
 * the shared RecipeTextManager for the recipe parts, and LoadViewer turns each part into pretext,
 * value, unit, range and posttext boxes. GetNextContainer hands out those boxes, reusing old ones
 * before it makes new ones, and any box not used in the pass is then removed. Clicking a bound box
 * swaps its label for a text box or combo box, or opens a RangeEditor. The parent's
 * ABPDEditContainerInEdit holds the one box being edited, so starting a new edit first ends the
 * old one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System;
using BelneLia.BatchPlus.Operations.RecipeTextGenerator;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.Operations.Configuration;
using System.Windows.Documents;
using BelneLia.BatchPlus.Operations.DynamicListManager;

namespace BelneLia.BatchPlus.Operations.UserInterface {

    /// <summary>
    /// Holds the recipe text block and, below it, a comments block, both inside a vertical scroll
    /// viewer. Its size follows wContainer.
    /// </summary>
    public class ABPDRecipeTextControl : GroupBox, ABPDUnwinder {

        /// <summary>
        /// The element whose size sets Width and MaxHeight. Its SizeChanged handler is removed in
        /// Unwind.
        /// </summary>
        private FrameworkElement wContainer;
        private DynamicListManager.DynamicListManager dlm;

        /// <summary>
        /// A singleton shared per project. ReloadViewer sets its DOP to this control's
        /// DataOperation each time before reading parts.
        /// </summary>
        private RecipeTextManager RecipeTextManager;

        public ABPDEditContainer ABPDEditContainerInEdit { get; set; }
        public LanguageManager LanguageManager;

        /// <summary>
        /// Static, so one brush is shared by every instance.
        /// </summary>
        private static SolidColorBrush scbRecipeTextColor;
        /// <summary>
        /// Static, so it is shared by every instance. While any LoadViewer is building boxes, a
        /// LoadViewer call on any instance skips the build.
        /// </summary>
        private static bool bProcessing;
        /// <summary>
        /// Cursor into lstEditContainers during a load. After the load it equals the number of
        /// boxes used, and boxes at or past it are removed.
        /// </summary>
        private int nIndexOfContainers;

        private TextBlock tbRecipeText = new TextBlock();
        private TextBlock tbComments = new TextBlock();
        private ScrollViewer sv = new ScrollViewer();
        /// <summary>
        /// When true, each resize limits MaxHeight to a quarter of the container's height.
        /// </summary>
        public bool bMaximumLimit = true;
        /// <summary>
        /// Kept in the same order as the boxes in tbRecipeText.Inlines, because GetNextContainer
        /// adds to both and the trim loop removes from both.
        /// </summary>
        private List<ABPDEditContainer> lstEditContainers = new List<ABPDEditContainer>();

        /// <summary>
        /// Builds a new brush from the resource's colour, so the 0.25 opacity set here leaves the
        /// resource brush as it was.
        /// </summary>
        static ABPDRecipeTextControl() {

            scbRecipeTextColor = new SolidColorBrush(ABPDMediaResources.scbRecipeTextColor.Color);
            scbRecipeTextColor.Opacity = 0.25;
        }
        public ABPDRecipeTextControl(SchemeNode snArgument, DataOperation dopArg, DynamicListManager.DynamicListManager dlmArg, ABPDProjectNamesLocations abpdpnl, FrameworkElement wContainerArg) {

            SchemeNode = snArgument;
            DataOperation = dopArg;
            dlm = dlmArg;

            RecipeTextManager = RecipeTextManager.GetRecipeTextManagerSingleton(abpdpnl);
            LanguageManager = LanguageManager.GetLanguageManagerSingleton(abpdpnl);

            tbRecipeText.Foreground = ABPDMediaResources.scbBorder;
            tbRecipeText.TextWrapping = TextWrapping.Wrap;

            // The size is 16 unless the configuration gives a RecipeTextSize. That value is parsed
            // with LanguageManager.CultureInfoInternal, so "18" gives 18 and is used for both text
            // blocks.
            double dRecipeTextSize = 16;
            if (ConfiguratorManager.GetConfiguratorCoreSingleton().RecipeTextSize != null)
                dRecipeTextSize = Convert.ToDouble(ConfiguratorManager.GetConfiguratorCoreSingleton().RecipeTextSize, LanguageManager.CultureInfoInternal);

            tbRecipeText.FontSize = dRecipeTextSize;
            tbRecipeText.FontWeight = FontWeights.Medium;
            tbRecipeText.FontFamily = new FontFamily("Times New Roman");

            tbComments.FontSize = dRecipeTextSize;
            tbComments.FontWeight = FontWeights.Medium;
            tbComments.FontFamily = new FontFamily("Times New Roman");

            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Vertical;
            sp.Children.Add(tbRecipeText);
            sp.Children.Add(tbComments);

            sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            sv.Content = sp;

            this.Content = sv;

            wContainer = wContainerArg;
            wContainer.SizeChanged += Event_Container_SizeChanged;

            //Display Options
            ContextMenu cm = new ContextMenu();
            MenuItem miCopytoClipboard = new MenuItem();
            miCopytoClipboard.Header = "Copy Text to Clipboard";
            miCopytoClipboard.Click += Event_CopyToClipboard_Click;

            cm.Items.Add(miCopytoClipboard);
            // The menu is attached only to the recipe block. It copies
            // SchemeNode.DataElement.Value, which LoadViewer sets to the whole recipe string.
            tbRecipeText.ContextMenu = cm;

            bMaximumLimit = true;
        }

        /// <summary>
        /// The setter sizes both text blocks, while the getter reads only the recipe block.
        /// </summary>
        public double ViewSize {
            get { return tbRecipeText.FontSize; }
            set { tbRecipeText.FontSize = tbComments.FontSize = value; }
        }

        /// <summary>
        /// Does nothing when no box is in edit. Otherwise it ends that box's edit and clears the
        /// reference, so a later click does not end it again.
        /// </summary>
        public void EndEdits() {
            if (ABPDEditContainerInEdit != null) {
                ABPDEditContainerInEdit.EndEdit();
                ABPDEditContainerInEdit = null;
            }
        }

        /// <summary>
        /// Any exception from Clipboard.SetText is caught and shown as an error message instead of
        /// being thrown to the caller.
        /// </summary>
        private void Event_CopyToClipboard_Click(object sender, RoutedEventArgs e) {

            try {
                Clipboard.SetText(SchemeNode.DataElement.Value);
            } catch (Exception) {
                MessageBox.Show("Unable to open clipboard.", "Operations Form", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public DataOperation DataOperation { get; private set; }
        public SchemeNode SchemeNode { get; private set; }

        private void Event_Container_SizeChanged(object sender, SizeChangedEventArgs e) {

            // Keeps a 50 px gap to the container. Example: a 1000 px container gives a width of
            // 950; a container narrower than 50 px gives 0.
            Width = Math.Max(0, wContainer.ActualWidth - 50);
            // For example, an 800 px high container gives a MaxHeight of 200.
            if (bMaximumLimit)
                MaxHeight = (wContainer.ActualHeight / 4);
        }

        /// <summary>
        /// Points the shared manager at this control's DataOperation, then loads the parts it
        /// returns together with its CurrentString as the full recipe text.
        /// </summary>
        public void ReloadViewer() {
            RecipeTextManager.DOP = DataOperation;
            LoadViewer(RecipeTextManager.GetRecipePartList(null), RecipeTextManager.CurrentString);
        }

        /// <summary>
        /// Lays out the recipe by writing each part into boxes taken in order from
        /// GetNextContainer. It then stores sRecipeText in the scheme node's data element and
        /// removes the boxes left over. Each box's settings are overwritten, because a reused box
        /// keeps its old Text, type and element until they are set again.
        /// </summary>
        private void LoadViewer(List<RecipePart> lstrpUpdate, string sRecipeText) {

            // When this global flag is set, the method returns before doing anything, so the old
            // boxes and comments stay as they are.
            if (GlobalValue.NotShowRecipe)
                return;

            if (!bProcessing) {

                bProcessing = true;

                // Makes the comments block clear only once per load, at the first comment line.
                // Several comment lines in one load therefore add up, while a load with no comment
                // line leaves the previous comments in place.
                bool bFirstElement = false;

                ABPDEditContainer abpdec = null;

                // Starts the cursor at zero, so boxes are reused from the start of the list.
                nIndexOfContainers = 0;

                DataElement de = null;

                // Within each part the boxes come in a fixed order: pretext, value, unit of
                // measure, range, then posttext. Each piece is added only when it is present.
                foreach (var rp in lstrpUpdate) {

                    //Add Pretext

                    if (rp.sPretext != null) {
                        // Pretext is plain text with a leading space. Row and page are -1 because
                        // it is tied to no data element.
                        abpdec = GetNextContainer();
                        abpdec.Text = " " + rp.sPretext;
                        abpdec.DataElement = null;
                        abpdec.RowIndex = -1;
                        abpdec.PageIndex = -1;
                        abpdec.TypeABPDEditContainer = TypeABPDEditContainer.NoEditText;
                    }

                    //Add Value and UOM
                    if (rp.sValue != null && DataOperation.DataElements.ContainsKey(rp.KeyofValue.EncodedKeySegmentType)) {
                        // A value whose key is not in DataElements is skipped with no box. The
                        // element found here is reused below when building the range boxes.
                        de = DataOperation.DataElements[rp.KeyofValue.EncodedKeySegmentType];

                        // An element with an InternalListName is edited with a combo box. Any
                        // other element gets a text box, and its value is shown through the number
                        // formatter.
                        if (de.InternalListName != null) {
                            abpdec = GetNextContainer();
                            abpdec.TypeABPDEditContainer = TypeABPDEditContainer.ComboBox;
                            abpdec.RowIndex = rp.nRowIndex;
                            abpdec.PageIndex = rp.nPageIndex;
                            abpdec.Text = rp.sValue;
                            abpdec.DataElement = de;
                        } else {
                            abpdec = GetNextContainer();
                            abpdec.TypeABPDEditContainer = TypeABPDEditContainer.TextBox;
                            abpdec.RowIndex = rp.nRowIndex;
                            abpdec.PageIndex = rp.nPageIndex;
                            // The percent sign is removed before formatting and added back after
                            // it. For example, "12.5%" formats "12.5" and then adds "%".
                            if (rp.sValue.EndsWith("%")) {
                                abpdec.Text = LanguageManager.FormatDoubleForDisplay(rp.sValue.Substring(0, rp.sValue.Length - 1)) + "%";
                            } else
                                abpdec.Text = LanguageManager.FormatDoubleForDisplay(rp.sValue);
                            abpdec.DataElement = de;
                        }
                    }

                    if (rp.sUOM != null && DataOperation.DataElements.ContainsKey(rp.KeyofUOM.EncodedKeySegmentType)) {
                        // A unit of measure is always shown as a combo box tied to its own data
                        // element.
                        de = DataOperation.DataElements[rp.KeyofUOM.EncodedKeySegmentType];

                        abpdec = GetNextContainer();
                        abpdec.TypeABPDEditContainer = TypeABPDEditContainer.ComboBox;
                        abpdec.RowIndex = rp.nRowIndex;
                        abpdec.PageIndex = rp.nPageIndex;
                        abpdec.Text = rp.sUOM;
                        abpdec.DataElement = de;
                    }

                    //Add Range
                    if (rp.sRangeText != null) {

                        // Adds a plain single space before the range boxes, then one Range box for
                        // each entry in sRangeText.
                        abpdec = GetNextContainer();
                        abpdec.Text = " "; //Deliberately spaced
                        abpdec.ToolTip = null;
                        abpdec.TypeABPDEditContainer = TypeABPDEditContainer.NoEditText;
                        abpdec.DataElement = null;

                        // The element is looked up by the value's key without a ContainsKey check.
                        // A part with range text therefore needs its value key to be present in
                        // DataElements.
                        de = DataOperation.DataElements[rp.KeyofValue.EncodedKeySegmentType];

                        for (int i = 0; i < rp.sRangeText.Length; i++) {

                            abpdec = GetNextContainer();
                            abpdec.TypeABPDEditContainer = TypeABPDEditContainer.Range;
                            abpdec.RowIndex = rp.nRowIndex;
                            abpdec.PageIndex = rp.nPageIndex;
                            abpdec.Text = rp.sRangeText[i];
                            abpdec.DataElement = de;
                        }
                    }

                    //Post Value and UOM
                    if (rp.sPosttext != null) {

                        // A full stop gets no leading space, so it sits right after the text
                        // before it.
                        if (rp.sPosttext == ".") { //do not add a space in the front
                            abpdec = GetNextContainer();
                            abpdec.TypeABPDEditContainer = TypeABPDEditContainer.NoEditText;
                            abpdec.RowIndex = -1;
                            abpdec.PageIndex = -1;
                            abpdec.Text = rp.sPosttext;
                            abpdec.DataElement = null;

                        } else if (rp.sPosttext.StartsWith("\r\n")) { // would have to be the first element posttexted

                            //Clear the bottom stack panel because there will always be one and only one Comment area.
                            if (!bFirstElement) {
                                // The comments block is cleared here, at the first comment line of
                                // this load.
                                bFirstElement = true;
                                tbComments.Inlines.Clear();
                            }

                            // Removes the two leading characters "\r\n", so "\r\nStir well" adds
                            // the run "Stir well" to the comments block.
                            tbComments.Inlines.Add(new Run(rp.sPosttext.Substring(2)));

                        } else {
                            // Any other posttext becomes plain text with a leading space.
                            abpdec = GetNextContainer();
                            abpdec.TypeABPDEditContainer = TypeABPDEditContainer.NoEditText;
                            abpdec.RowIndex = -1;
                            abpdec.PageIndex = -1;
                            abpdec.Text = " " + rp.sPosttext;
                            abpdec.DataElement = null;
                        }
                    }
                }

                // Saves the full recipe string in the scheme node's data element. It is marked as
                // a loaded value, not a user or default value.
                if (SchemeNode.DataElement != null) {
                    SchemeNode.DataElement.Value = sRecipeText;

                    SchemeNode.DataElement.IsUserValue = false;
                    SchemeNode.DataElement.IsLoadedValue = true;
                    SchemeNode.DataElement.IsDefaultValue = false;
                }
            }

            //Remove Unused Elements
            for (int i = lstEditContainers.Count - 1; i >= nIndexOfContainers; i--) {
                // Removes boxes from the end of the list down to the cursor. For example, with 10
                // boxes of which 7 were used, indices 9, 8 and 7 are removed from both the list
                // and the inlines.
                ABPDEditContainer abpdec = lstEditContainers[i];
                lstEditContainers.Remove(abpdec);
                tbRecipeText.Inlines.Remove(abpdec);
            }

            // Clears the guard, so the next LoadViewer on any instance can build again.
            bProcessing = false;
        }

        /// <summary>
        /// Refreshes the warning and error look of every box, including plain-text boxes, which
        /// just reset to normal.
        /// </summary>
        public void DisplayErrorWarningStatus() {

            for (int i = 0; i < lstEditContainers.Count; i++)
                lstEditContainers[i].DisplayErrorWarningStatus();
        }

        /// <summary>
        /// If a box exists at the cursor it is returned as it is, and the cursor moves on.
        /// Otherwise a new box is made, linked to this control and the list manager, and added to
        /// both the list and the inlines. In both cases the tooltip is reset to an empty string so
        /// no old content is kept.
        /// </summary>
        private ABPDEditContainer GetNextContainer() {

            ABPDEditContainer abpdec = null;

            if (nIndexOfContainers < lstEditContainers.Count) {
                abpdec = lstEditContainers[nIndexOfContainers++];
            } else {
                abpdec = new ABPDEditContainer();
                abpdec.ABPDRecipeTextControl = this;
                abpdec.DynamicListManager = dlm;

                lstEditContainers.Add(abpdec);
                tbRecipeText.Inlines.Add(abpdec);
                nIndexOfContainers++;
            }

            abpdec.ToolTip = string.Empty;
            return abpdec;
        }

        /// <summary>
        /// Removes the size handler from wContainer and drops the operation and scheme node.
        /// </summary>
        void ABPDUnwinder.Unwind() {
            wContainer.SizeChanged -= Event_Container_SizeChanged;
            DataOperation = null;
            SchemeNode = null;
            // Containers are dropped from the list but stay in tbRecipeText's inlines.
            lstEditContainers.Clear();
        }
    }

    /// <summary>
    /// One box in the recipe text. It shows a label in a rounded border, and while it is being
    /// edited the border holds an edit control instead.
    /// </summary>
    public class ABPDEditContainer : InlineUIContainer {

        /// <summary>
        /// The row and page of the bound element that this box shows. Plain text uses -1. These
        /// values are written into the element before each read or edit.
        /// </summary>
        public int RowIndex;
        public int PageIndex;

        /// <summary>
        /// Its child switches between spDisplay, the label view, and the edit control of a running
        /// edit.
        /// </summary>
        Border b = new Border();
        StackPanel spDisplay = new StackPanel();
        Label l = new Label();

        public DynamicListManager.DynamicListManager DynamicListManager;

        /// <summary>
        /// The getter returns the label content with underscores doubled. For example, setting
        /// "A_B" makes Text return "A__B".
        /// </summary>
        public string Text {
            get { return (string)l.Content; }
            set {

                //Critical to do this as labels are like text blocks, and _ represents
                //underline!!!!
                string sAmpDouble = value;
                if (sAmpDouble != null) sAmpDouble = sAmpDouble.Replace("_", "__");

                l.Content = sAmpDouble;
            }
        }

        public ABPDRecipeTextControl ABPDRecipeTextControl { get; set;}

        DataElement deDataElement;
        /// <summary>
        /// A read-only or stream-editor element forces the type to NoEditText. For that reason
        /// callers set TypeABPDEditContainer before DataElement, or an edit type set afterwards
        /// would undo it. Only editable bound boxes get a visible border and a context menu, and
        /// "Edit Ranges..." is offered only when the element has an AssociatedUOM.
        /// </summary>
        public DataElement DataElement {

            get {
                return deDataElement;
            }
            set {

                deDataElement = value;

                if (deDataElement != null) {
                    
                    if (deDataElement.IsReadOnly || deDataElement.IsStreamEditor)
                            TypeABPDEditContainer = Operations.UserInterface.TypeABPDEditContainer.NoEditText;
                }

                if (deDataElement == null || TypeABPDEditContainer == TypeABPDEditContainer.NoEditText) {
                    b.BorderBrush = Brushes.Transparent;
                    this.ContextMenu = null;

                } else {
                    b.BorderBrush = ABPDMediaResources.scbBorderHalfOpacity;

                    if (deDataElement.AssociatedUOM != null)
                        this.ContextMenu = cmJumpAndRangeEdit;
                    else
                        this.ContextMenu = cmJump;
                }
            }
        }

        /// <summary>
        /// Sets the label to the normal look, then checks this box's page and row for messages. The
        /// error check runs after the warning check, so when both exist the error look is the one
        /// shown. The page index is put back afterwards, but the element's RowIndex is left at this
        /// box's row.
        /// </summary>
        public void DisplayErrorWarningStatus() {
            
            ABPDUitlities.Display_NormalState(l);

            if (deDataElement != null) {

                int nOldPageIndex = 0;

                if (deDataElement.IsPaged) {
                    nOldPageIndex = deDataElement.PageManager.PageIndex;
                    deDataElement.PageManager.PageIndex = PageIndex;
                }

                // Runs only when the row exists. For example, with Count 3 and RowIndex 3 nothing
                // is checked and the label stays normal.
                if (deDataElement.Count > RowIndex) {

                    deDataElement.RowIndex = RowIndex;

                    if (deDataElement.WarningMessages_Count() > 0)
                        ABPDUitlities.Display_WarningState(l);

                    if (deDataElement.ErrorMessages_Count() > 0)
                        ABPDUitlities.Display_ErrorState(l);
            
                }

                if (DataElement.IsPaged)
                    deDataElement.PageManager.PageIndex = nOldPageIndex;
            }
        }

        /// <summary>
        /// Starts as NoEditText, so a new box cannot be edited until a caller sets its type.
        /// </summary>
        TypeABPDEditContainer tecTypeABPDEditContainer = TypeABPDEditContainer.NoEditText;
        public TypeABPDEditContainer TypeABPDEditContainer {
            get {
                return tecTypeABPDEditContainer;
            }
            set {
                tecTypeABPDEditContainer = value;
            }
        }

        /// <summary>
        /// Set on each click from whether the label ends in "%". EndEdit and the LostFocus handler
        /// use it to put the sign back.
        /// </summary>
        public bool AppendPercent;
               
        /// <summary>
        /// Every box builds both menus, and the DataElement setter picks which one, if any, is
        /// attached.
        /// </summary>
        private ContextMenu cmJump;
        private ContextMenu cmJumpAndRangeEdit;
        public ABPDEditContainer() {

            spDisplay.Children.Add(l);

            b.Child = spDisplay;
            b.BorderThickness = new Thickness(0.5);
            b.CornerRadius = new CornerRadius(11);
            b.Margin = new Thickness(0,2,0,0);
        
            this.Child = b;
            // Centres the box on the text line so it lines up with the words around it.
            this.BaselineAlignment = BaselineAlignment.Center;
            l.MouseLeftButtonDown += Event_MouseLeftButtonDown;

            // A non-null placeholder lets the tooltip service raise ToolTipOpening, and the
            // handler then builds the real content.
            this.ToolTip = "";
            this.ToolTipOpening += Event_ToolTipOpening;

            cmJumpAndRangeEdit = new ContextMenu();
            MenuItem miEditRanges = new MenuItem();
            miEditRanges.Header = "Edit Ranges...";
            miEditRanges.Click += Event_MenuItem_EditRanges_Click;

            cmJumpAndRangeEdit.Items.Add(miEditRanges);

            MenuItem mi = new MenuItem();
            mi.Header = "Jump to field";
            mi.Click += Event_MenuItem_JumpToField_Click;

            cmJumpAndRangeEdit.Items.Add(mi);

            cmJump = new ContextMenu();
            mi = new MenuItem();
            mi.Header = "Jump to field";
            mi.Click += Event_MenuItem_JumpToField_Click;

            cmJump.Items.Add(mi);
        }

        /// <summary>
        /// Walks from the element's scheme node up through its parents and pushes each collapsed
        /// group. Popping the stack then restores the outermost group first, working inwards. After
        /// that, the field's control is brought into view and focused according to its type. A grid
        /// also gets this box's page and row so it can pick the exact cell.
        /// </summary>
        private void Event_MenuItem_JumpToField_Click(object sender, RoutedEventArgs e) {

            //first expand if hidden
            Stack<ABPDGroupProxy> stkCollapsedGroups = new Stack<ABPDGroupProxy>();

            for (SchemeNode scn = deDataElement.SchemeNode; scn != null; scn = scn.Parent) {
                if (scn.Control is ABPDConvertableConfigurableGroupBox && (scn.Control as ABPDConvertableConfigurableGroupBox).IsCollapsed) {

                    ABPDConvertableConfigurableGroupBox abpdccgb = scn.Control as ABPDConvertableConfigurableGroupBox;
                    stkCollapsedGroups.Push(abpdccgb.ABPDGroupProxy);
                }
            }

            while (stkCollapsedGroups.Count > 0)
                stkCollapsedGroups.Pop().Event_CollapsedRestore_Click(null, null);

            if (deDataElement.SchemeNode.Control is ABPDComboBox) {
                
                //Perform ExpandAndBringIntoView Because the above code is for the Collapse feature
                ABPDUitlities.ExpandAndBringIntoView(deDataElement.SchemeNode);
                ABPDUitlities.Display_SearchState((deDataElement.SchemeNode.Control as ABPDComboBox).CoreControl);

                (deDataElement.SchemeNode.Control as ABPDComboBox).CoreControl.Focus();

            } else if (deDataElement.SchemeNode.Control is ABPDTextBox) {

                //Perform ExpandAndBringIntoView Because the above code is for the Collapse feature
                ABPDUitlities.ExpandAndBringIntoView(deDataElement.SchemeNode);
                ABPDUitlities.Display_SearchState((deDataElement.SchemeNode.Control as ABPDTextBox).CoreControl);

                (deDataElement.SchemeNode.Control as ABPDTextBox).CoreControl.Focus();

            } else if (deDataElement.SchemeNode.Control is ABPDGridControl) {
                ABPDUitlities.ExpandAndBringIntoView(deDataElement.SchemeNode);

                (deDataElement.SchemeNode.Control as ABPDGridControl).HighlightAndEditCell(deDataElement.SchemeNode, PageIndex, RowIndex);
            }


        }
        /// <summary>
        /// A text box control handles the range edit itself. For a grid, a modal RangeEditor is
        /// opened and the value and the form are validated afterwards. Any other control type does
        /// nothing.
        /// </summary>
        private void Event_MenuItem_EditRanges_Click(object sender, RoutedEventArgs e) {

            if(deDataElement.AssociatedUOM != null) {

                if (deDataElement.SchemeNode.Control is ABPDTextBox) {

                    (deDataElement.SchemeNode.Control as ABPDTextBox).Event_MenuItem_EditRanges_Click(null, null);

                } else if (deDataElement.SchemeNode.Control is ABPDGridControl) {

                    DataElement de = deDataElement;

                    RangeEditor re = new RangeEditor(deDataElement, deDataElement.SchemeNode.WPFForm());
                    re.ShowDialog();

                    de.ValidateValue();
                    de.SchemeNode.WPFForm().Form_Perform_Validation();
                    
                }
            }
        }

        /// <summary>
        /// A left click on the label starts an edit.
        /// </summary>
        private void Event_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            Event_Clicked(null, null);
        }

        /// <summary>
        /// Moves the element to this box's row and page so the tooltip describes the exact cell.
        /// Only the page index is restored afterwards. A plain-text box shows its own label content
        /// as its tooltip.
        /// </summary>
        private void Event_ToolTipOpening(object sender, ToolTipEventArgs e) {

            //Populate Tool Tip
            if (deDataElement != null) {

                int nOldPageIndex = 0;

                deDataElement.RowIndex = RowIndex;

                if (deDataElement.IsPaged) {
                    nOldPageIndex = deDataElement.PageManager.PageIndex;
                    deDataElement.PageManager.PageIndex = PageIndex;
                }

                ApplicationABPD.TooltipManager tm = ApplicationABPD.TooltipManager.GetTooltipManager(deDataElement.SchemeNode.WPFForm().ABPDProjectNamesLocations);
                this.ToolTip = tm.ConstructToolTip(deDataElement.SchemeNode, this);

                if (DataElement.IsPaged)
                    deDataElement.PageManager.PageIndex = nOldPageIndex;

            } else {
                this.ToolTip = l.Content; // display the text value?
            }
        }
        /// <summary>
        /// Ends any other box's edit first, so only one edit runs at a time. It then points the
        /// element at this row and page and leaves them there, because the edit control works on
        /// them. A text box or combo box replaces the label inside the border. A range box opens a
        /// modal RangeEditor.
        /// </summary>
        private void Event_Clicked(object sender, RoutedEventArgs e) {
            
            if (deDataElement != null) {

                if (ABPDRecipeTextControl.ABPDEditContainerInEdit != null) {
                    ABPDRecipeTextControl.ABPDEditContainerInEdit.EndEdit();
                    ABPDRecipeTextControl.ABPDEditContainerInEdit = null;
                }

                deDataElement.RowIndex = RowIndex;

                if (deDataElement.IsPaged)
                        deDataElement.PageManager.PageIndex = PageIndex;

                if (tecTypeABPDEditContainer == TypeABPDEditContainer.TextBox) {

                    // For example, a label of "12.5%" sets AppendPercent to true.
                    if (((string)l.Content).EndsWith("%"))
                        AppendPercent = true;
                    else
                        AppendPercent = false;  

                    ABPDTextBox abpdtb = new ABPDTextBox(deDataElement.SchemeNode, true, false);
                    abpdtb.EditContainer = this;
                    abpdtb.Margin = new Thickness(5);
                    // Uses the container's RecipeTextViewSize as the font size, so the edit box
                    // matches the size of the recipe text.
                    abpdtb.CoreControl.FontSize = deDataElement.SchemeNode.ABPDControlContainer().RecipeTextViewSize;
                    // Losing focus writes the value back to the label, and Escape, Tab or Return
                    // ends the edit. The Loaded handler focuses the box again once it is in the
                    // tree.
                    abpdtb.LostFocus += Event_TxtBox_LostFocus;
                    abpdtb.PreviewKeyDown += Event_PreviewKeyDown;
                    abpdtb.Loaded += Event_TxtBox_Loaded;
                    b.Child = abpdtb;

                    abpdtb.OnTheFlyPageIndex = PageIndex;
                    abpdtb.OnTheFlyRowIndex = RowIndex;
                    abpdtb.CoreControl.Focus();

                    ABPDRecipeTextControl.ABPDEditContainerInEdit = this;

                } else if (tecTypeABPDEditContainer == TypeABPDEditContainer.ComboBox) {

                    // A read-only element gets no combo box, so the click leaves the label as it
                    // was.
                    if (!deDataElement.IsReadOnly) {

                        StackPanel sp = new StackPanel();

                        ABPDComboBox abpdcmb = new ABPDComboBox(deDataElement.SchemeNode, true, false);
                        abpdcmb.OnTheFlyPageIndex = PageIndex;
                        abpdcmb.OnTheFlyRowIndex = RowIndex;
                        abpdcmb.Loaded += Event_Cmbbx_Loaded;

                        abpdcmb.Margin = new Thickness(5);

                        sp.Children.Add(abpdcmb);
                        // Focus events that reach the panel are marked handled, so they stop at
                        // it.
                        sp.GotFocus += sp_GotFocus;
                        sp.PreviewKeyDown += Event_PreviewKeyDown;

                        b.Child = sp;

                        ABPDRecipeTextControl.ABPDEditContainerInEdit = this;
                    }

                } else if (tecTypeABPDEditContainer == TypeABPDEditContainer.Range) {
                    
                    RangeEditor re = new RangeEditor(deDataElement, deDataElement.SchemeNode.WPFForm());
                    re.ShowDialog();

                    // The element is checked again after the modal dialog before validating.
                    if(deDataElement != null) {

                        deDataElement.ValidateValue();
                        deDataElement.SchemeNode.ABPDControlContainer().Form_Perform_Validation();
                    }
                }
            }
        }

        private void sp_GotFocus(object sender, RoutedEventArgs e) {
            e.Handled = true;
        }

        static Thickness tkns0 = new Thickness(0);
        static Thickness tkns1 = new Thickness(1);

        /// <summary>
        /// When the row exists, the label is refreshed: list elements show their SelectedListItem,
        /// and others show the formatted value, plus "%" when AppendPercent is set. The label view
        /// is restored even when the row is gone.
        /// </summary>
        public void EndEdit() {

            if (deDataElement != null && deDataElement.Count > RowIndex) {

                deDataElement.RowIndex = RowIndex;

                if (deDataElement.InternalListName != null) {
                    Text = deDataElement.SelectedListItem;
                } else {
                    // Relies on the parent control's LanguageManager, so ABPDRecipeTextControl
                    // must be set, which GetNextContainer does.
                    string sFormattedValue = ABPDRecipeTextControl.LanguageManager.FormatDoubleForDisplay(deDataElement.Value);

                    if (AppendPercent)
                        Text = sFormattedValue + "%";
                    else
                        Text = sFormattedValue;
                }
            }

            b.Child = spDisplay;
        }
        /// <summary>
        /// Escape, Tab and Return all end the edit the same way, keeping what is in the element at
        /// that moment.
        /// </summary>
        private void Event_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            if (e.Key == System.Windows.Input.Key.Escape || e.Key == System.Windows.Input.Key.Tab || e.Key == System.Windows.Input.Key.Return)
                EndEdit();
        }

        /// <summary>
        /// Adds 10 to the loaded height, so 24 becomes 34, and then gives the combo box focus.
        /// </summary>
        private void Event_Cmbbx_Loaded(object sender, RoutedEventArgs e) {
            ((ABPDComboBox)sender).Height = ((ABPDComboBox)sender).ActualHeight + 10;
            ((ABPDComboBox)sender).CoreControl.Focus();
        }

        private void Event_TxtBox_Loaded(object sender, RoutedEventArgs e) {
            ((ABPDTextBox)sender).CoreControl.Focus();
        }

        /// <summary>
        /// Writes the raw element Value into the label, with no number formatting, then runs form
        /// validation.
        /// </summary>
        public void Event_TxtBox_LostFocus(object sender, RoutedEventArgs e) {

            if (deDataElement != null) {

                deDataElement.RowIndex = RowIndex;

                if (AppendPercent)
                    Text = deDataElement.Value + "%";
                else
                    Text = deDataElement.Value;

                deDataElement.SchemeNode.ABPDControlContainer().Form_Perform_Validation();
            }
        }

    }
}
