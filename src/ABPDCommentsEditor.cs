namespace BelneLia.BatchPlus.Operations.UserInterface
{
    using System;
    using System.Data;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using BelneLia.BatchPlus.DataAccessLayer;
    using BelneLia.BatchPlus.ErrorReporter;
    using BelneLia.BatchPlus.Types;
    using BelneLia.BatchPlus.Operations.Configuration;
    using BelneLia.BatchPlus.Operations.DynamicListManager;
    using BelneLia.BatchPlus.Utility;

    /// <summary>
    /// Encapsulation class for rich text editing
    /// </summary>
    public class ABPDRichTextBox : UserControl
    {
        /// <summary>The internal flow document.</summary>
        private FlowDocument fd = new FlowDocument();

        /// <summary>The internal rich text box.</summary>
        private RichTextBox rtb = new RichTextBox();

        #region Editor buttons
        /// <summary>The bt cut.</summary>
        private Button btnEditCut = new Button();

        /// <summary>The bt copy.</summary>
        private Button btnEditCopy = new Button();

        /// <summary>The bt paste.</summary>
        private Button btnEditPaste = new Button();

        /// <summary>The bt undo.</summary>
        private Button btnEditUndo = new Button();

        /// <summary>The bt redo.</summary>
        private Button btnEditRedo = new Button();

        /// <summary>The bt bold.</summary>
        private Button btnEditBold = new Button();

        /// <summary>The bt italics.</summary>
        private Button btnEditItalics = new Button();

        /// <summary>The bt underline.</summary>
        private Button btnEditUnderline = new Button();

        /// <summary>The bt grow font.</summary>
        private Button btnEditGrowFont = new Button();

        /// <summary>The bt shrink font.</summary>
        private Button btnEditShrinkFont = new Button();

        /// <summary>The bt list bullets.</summary>
        private Button btnEditListBullets = new Button();

        /// <summary>The bt list numbering.</summary>
        private Button btnEditListNumbering = new Button();

        /// <summary>The bt left justify.</summary>
        private Button btnEditParagraphLeftJustify = new Button();

        /// <summary>The bt center justify.</summary>
        private Button btnEditParagraphCenterJustify = new Button();

        /// <summary>The bt right justify.</summary>
        private Button btnEditParagraphRightJustify = new Button();

        #region buttons that were greyed out

        /// <summary>The bt indent increase.</summary>
        private Button btnEditParagraphIncreaseIndent = new Button();

        /// <summary>The bt indent decrease.</summary>
        private Button btnEditParagraphDecreaseIndent = new Button();
        #endregion
        #endregion

        /// <summary>The sp editor.</summary>
        public StackPanel spEditor = new StackPanel();

        /// <summary>
        /// Initializes a new instance of the <see cref="ABPDRichTextBox"/> class.
        /// Constructor.
        /// </summary>
        public ABPDRichTextBox()
        {
            // make the toolbox for the rich text box button and attach it to the layout
            this.rtb.Document       = this.fd;
            ToolBar tbEditorMenu    = new ToolBar();
            this.spEditor.Children.Add(tbEditorMenu);

            #region Add buttons to rich text editor
            // CUT
            this.btnEditCut.Content = this.LoadImage("EditCut");
            this.btnEditCut.Command = ApplicationCommands.Cut;
            this.btnEditCut.ToolTip = "Cut";
            tbEditorMenu.Items.Add(this.btnEditCut);

            // COPY
            this.btnEditCopy.Content = this.LoadImage("EditCopy");
            this.btnEditCopy.Command = ApplicationCommands.Copy;
            this.btnEditCopy.ToolTip = "Copy";
            tbEditorMenu.Items.Add(this.btnEditCopy);

            // PASTE
            this.btnEditPaste.Content = this.LoadImage("EditPaste");
            this.btnEditPaste.Command = ApplicationCommands.Paste;
            this.btnEditPaste.ToolTip = "Paste";
            tbEditorMenu.Items.Add(this.btnEditPaste);

            // UNDO
            this.btnEditUndo.Content = this.LoadImage("EditUndo");
            this.btnEditUndo.Command = ApplicationCommands.Undo;
            this.btnEditUndo.ToolTip = "Undo";
            tbEditorMenu.Items.Add(this.btnEditUndo);

            // REDO
            this.btnEditRedo.Content = this.LoadImage("EditRedo");
            this.btnEditRedo.Command = ApplicationCommands.Redo;
            this.btnEditRedo.ToolTip = "Redo";
            tbEditorMenu.Items.Add(this.btnEditRedo);

            // BOLD
            this.btnEditBold.Content = "B";
            this.btnEditBold.Command = EditingCommands.ToggleBold;
            this.btnEditBold.FontWeight = FontWeights.Bold;
            this.btnEditBold.ToolTip = "Bold";
            tbEditorMenu.Items.Add(this.btnEditBold);

            // ITALICS
            this.btnEditItalics.Content = "I";
            this.btnEditItalics.Command = EditingCommands.ToggleItalic;
            this.btnEditItalics.FontStyle = FontStyles.Italic;
            this.btnEditItalics.ToolTip = "Italics";
            tbEditorMenu.Items.Add(this.btnEditItalics);

            // UNDERLINE
            TextBlock tbTmp     = new TextBlock(new Run("U"));
            tbTmp.TextDecorations.Add(TextDecorations.Underline);
            this.btnEditUnderline.Content = tbTmp;
            this.btnEditUnderline.Command = EditingCommands.ToggleUnderline; 
            this.btnEditUnderline.ToolTip = "Underline";
            tbEditorMenu.Items.Add(this.btnEditUnderline);

            // GROW FONT
            this.btnEditGrowFont.Content = this.LoadImage("IncreaseFont");
            this.btnEditGrowFont.ToolTip = "Increase Font Size";
            this.btnEditGrowFont.Command = EditingCommands.IncreaseFontSize;
            tbEditorMenu.Items.Add(this.btnEditGrowFont);

            // SHRINK FONT
            this.btnEditShrinkFont.Content = this.LoadImage("DecreaseFont");
            this.btnEditShrinkFont.ToolTip = "Decrease Font Size";
            this.btnEditShrinkFont.Command = EditingCommands.DecreaseFontSize;
            tbEditorMenu.Items.Add(this.btnEditShrinkFont);

            // BULLETS
            this.btnEditListBullets.Content = this.LoadImage("Bullets");
            this.btnEditListBullets.ToolTip = "Bullets";
            this.btnEditListBullets.Command = EditingCommands.ToggleBullets;
            tbEditorMenu.Items.Add(this.btnEditListBullets);

            // NUMBERING
            this.btnEditListNumbering.Content = this.LoadImage("Numbering");
            this.btnEditListNumbering.ToolTip = "List Numbering";
            this.btnEditListNumbering.Command = EditingCommands.ToggleNumbering;
            tbEditorMenu.Items.Add(this.btnEditListNumbering);

            #region Paragraph styles

            // PARAGRAPH LEFT JUSTIFY
            this.btnEditParagraphLeftJustify.Content = this.LoadImage("AlignLeft");
            this.btnEditParagraphLeftJustify.ToolTip = "Paragraph Left Justify";
            this.btnEditParagraphLeftJustify.Command = EditingCommands.AlignLeft;
            tbEditorMenu.Items.Add(this.btnEditParagraphLeftJustify);

            // PARAGRAPH CENTER JUSTIFY
            this.btnEditParagraphCenterJustify.Content = this.LoadImage("AlignCenter");
            this.btnEditParagraphCenterJustify.Command = EditingCommands.AlignCenter;
            this.btnEditParagraphCenterJustify.ToolTip = "Paragraph Center Justify";
            tbEditorMenu.Items.Add(this.btnEditParagraphCenterJustify);

            // PARAGRAPH RIGHT JUSTIFY
            this.btnEditParagraphRightJustify.Content = this.LoadImage("AlignRight");
            this.btnEditParagraphRightJustify.Command = EditingCommands.AlignRight;
            this.btnEditParagraphRightJustify.ToolTip = "Paragraph Right Justify";
            tbEditorMenu.Items.Add(this.btnEditParagraphRightJustify);
            #endregion
            #endregion

            // the rest
            this.spEditor.Children.Add(rtb);
        }

        /// <summary>
        /// just in case i wanna change api's some day
        /// the start of the rich text box
        /// </summary>
        /// <returns>TextPointer at the the start of the document.</returns>
        public TextPointer Start() { return this.fd.ContentStart; }

        /// <summary>
        /// Just in case i wanna change a api's some day
        /// the end of the rich text box
        /// </summary>
        /// <returns>TextPointer at the end of the document.</returns>
        public TextPointer End() { return this.fd.ContentEnd; }

        /// <summary>
        /// Clear the rich text box
        /// </summary>
        public void Clear() { this.fd.Blocks.Clear(); }
	
        /// <summary>
        /// The size.
        /// </summary>
        /// <returns>
        /// The <see cref="int"/> size.
        /// </returns>
        public int Size() { return this.Start().GetOffsetToPosition(this.End()); }

        /// <summary>
        /// The get content.
        /// </summary>
        /// <param name="df">
        /// The df.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string   GetContent(DataFormat df)
        {
            TextRange tmp   = new TextRange(this.Start(), this.End());
            if (df != null && df.Name == DataFormats.UnicodeText)
            {
                return tmp.Text;
            }
            else if (df != null && df.Name == DataFormats.Rtf)
            {
                System.IO.MemoryStream ms = new MemoryStream();
                tmp.Save(ms, DataFormats.Rtf, true);
                // ASCII decoding is used because RTF output is 7-bit text.
                return new string((new System.Text.ASCIIEncoding()).GetChars(ms.ToArray()));
            }

            // A null format, or any format other than Unicode text or RTF, returns an empty
            // string.
            return "";
        }
        
        /// <summary>
        /// The set content.
        /// </summary>
        /// <param name="strContent">The str content.</param>
        /// <param name="df">The df.</param>
        public void     SetContent(string strContent, DataFormat df)
        {
            TextRange tmp       = new TextRange(this.fd.ContentStart, this.fd.ContentEnd);
            // Text is loaded as RTF whatever the df argument is; an empty string leaves the
            // current document unchanged.
            byte[]    barray    = (new System.Text.ASCIIEncoding()).GetBytes(strContent);
            if (barray.Length > 0)
            {
                MemoryStream ms = new MemoryStream(barray);
                tmp.Load(ms, DataFormats.Rtf);
            }
        }

        /// <summary>
        /// Load embedded resource as a image and return it
        /// </summary>
        /// <param name="sName">resource name</param>
        /// <returns>the image built from the resource</returns>
        private System.Windows.Controls.Image LoadImage(string sName)
        {
            System.Windows.Media.Imaging.BitmapImage    bi      = new System.Windows.Media.Imaging.BitmapImage();
            // The resource name joins the assembly default namespace, the Resources folder and an
            // .ico file; a missing resource returns a null stream, and BitmapImage then fails at
            // EndInit.
            string sInternalAssemblyName    = "OperationsUICWPF" + ".Resources." + sName + ".ico";
            System.IO.Stream stream         = this.GetType().Assembly.GetManifestResourceStream(sInternalAssemblyName);

            bi.BeginInit();
            bi.StreamSource = stream;
            bi.EndInit();
            // Freezing makes the bitmap read-only, so every button can share it without change
            // notifications.
            bi.Freeze();
            return new System.Windows.Controls.Image()
            {
                Source = bi,
                Width = bi.Width,
                Height = bi.Height
            };
        }

        /// <summary>
        /// redirect the set to the underling control
        /// </summary>
        public double MinWidth
        {
            // This member hides UserControl.MinWidth rather than overriding it, so the setting
            // applies to the inner RichTextBox only when it is called through an ABPDRichTextBox
            // reference.
            get { return this.rtb.MinWidth; }
            set { this.rtb.MinWidth = value; }
        }
        
        /// <summary>
        /// redirect the set to the underling control
        /// </summary>
        public double MinHeight
        {
            get { return this.rtb.MinHeight; }
            set { this.rtb.MinHeight = value; }
        }

        /// <summary>
        /// pass the event set op to the underling control
        /// </summary>
        /// <param name="reh">Routed event established on underling control</param>
        public void AddLostFocusEvent(RoutedEventHandler reh)
        {
            this.rtb.LostFocus += reh;
        }
        
        /// <summary>
        /// pass the event set op to the underling control
        /// </summary>
        /// <param name="reh">Routed event established on underling control</param>
        public void AddGotFocusEvent(RoutedEventHandler reh)
        {
            this.rtb.GotFocus += reh;
        }
        
        /// <summary>
        /// pass the event set op to the underling control
        /// </summary>
        /// <param name="tceh">TextChanged event established on underling control</param>
        public void AddTextChangedEvent(TextChangedEventHandler tceh)
        {
            this.rtb.TextChanged += tceh;
        }
    }

    /// <summary>
    /// Control for comment editing.
    /// </summary>
    public class ABPDCommentsEditor : Border, ABPDUnwinder
    {
        #region Class variables
        /// <summary>Scheme node for entire editor
        /// </summary>
        private SchemeNode          SchemeNodeSet { get; set; }

        /// <summary>DataElement holding comment type
        /// </summary>
        public DataElement          DataElementType { get; set; }

        /// <summary>DataElement holding plain text value
        /// </summary>
        public DataElement          DataElementText { get; set; }

        /// <summary>DataElement holding rich text value
        /// </summary>
        public DataElement          DataElementRTF { get; set; }

        /// <summary>
        /// Form on-load state flag.
        /// </summary>
        private bool                IgnoreSelectedIndexChanges { get; set; }
                                    
        /// <summary>Encapsulation of list box that holds available comment types
        /// </summary>
        private ListBox             lbCommentTypes      = new ListBox();
        /// <summary>
        /// Suppresses data status changes while text is being loaded
        /// </summary>
        private bool                BlockDataStatusChange { get; set; }

        #region Alway here
        /// <summary>index into data element type list internal name, maps into this class
        /// It's necessary because both comment types and rich text data element share a common
        ///  row space, meaning that text for HIGH is on [2] for type and rtf but lbCommentTypes
        ///  has details pertaining to types (e.g. high) being already on the [2] row.  Prepare for
        ///  this as it's not a intuitive.
        /// </summary>
        private int[]               anEntryMap;

        /// <summary>Encapsulation of the control that holds the rich text value
        /// Make it more convenient for programmer.
        /// </summary>
        private ABPDRichTextBox     abpdRTB             = new ABPDRichTextBox();
        #endregion
        #endregion

        #region Class methods

        /// <summary>
        /// Main
        /// constructor
        /// </summary>
        /// <param name="deType">Data element holding editor selectin</param>
        /// <param name="deText">De.</param>
        /// <param name="deRTF">De.</param>
        /// <param name="snSet">Scheme node.</param>
        /// <param name="dlmArg">Dlm.</param>
        /// <param name="abpdpnl">Abpdpnl.</param>
        public ABPDCommentsEditor(   DataElement deType,     DataElement        deText,
                                     DataElement deRTF,      SchemeNode         snSet,
                                     DynamicListManager      dlmArg,
                                     ABPDProjectNamesLocations abpdpnl               )
        {
            // populates comment types with information encoded in incoming tags
            this.SchemeNodeSet      = snSet;

            this.DataElementType    = deType;
            this.DataElementText    = deText;
            this.DataElementRTF     = deRTF;
            
            // put the ebtire editor on this object
            StackPanel spEditor     = new StackPanel();
            spEditor.Orientation    = Orientation.Horizontal;

            // attach a label for the comment type area
            TextBlock tbTypeTitle   = new TextBlock(new Run("Comment Types"));
            tbTypeTitle.FontWeight  = FontWeights.Bold;
            tbTypeTitle.TextAlignment = TextAlignment.Center;

            // attache to a margin container
            StackPanel spTypeTitle          = new StackPanel();
            spTypeTitle.Margin              = new Thickness(10.0);
            spTypeTitle.Orientation         = Orientation.Vertical;
            spTypeTitle.Children.Add(tbTypeTitle);
            spTypeTitle.Children.Add(lbCommentTypes);

            // place it on the editor
            spEditor.Children.Add(spTypeTitle);

            ListBoxItem lbiBack         = null;
            // get a list of valid types from the dynamic list manager
            DataSet ds                  = dlmArg.GetCommentList(DataElementType.InternalListName);
            int     iIndex              = 0;
            // The map holds one slot per comment type returned by the list manager, and the loop
            // below fills the slots in row order, so its length must equal the row count.
            this.anEntryMap             = new int[ds.Tables[DataElementType.InternalListName].Rows.Count];

            // find the preferences comment type, to preselect that type
            int iDefaultCommentTypeId   = ConfiguratorManager.GetConfiguratorCoreSingleton().
                GetPreferences(abpdpnl).DefalutCommentTypeID;
            // If no returned type matches the preferred type, row 0 is selected; an empty list
            // still gets SelectedIndex 0, which selects nothing.
            int iSelectedRow = 0;

            // for each valid type, parse it out and add it to the list
            foreach (DataRow dr in ds.Tables[DataElementType.InternalListName].Rows)
            {
                lbiBack = new ListBoxItem();
                lbiBack.Content = new TextBlock(new Run(dr["DisplayNameColumn"] as string));
                int iCommentTypeID = Convert.ToInt32(dr["ValueColumn"], LanguageManager.CultureInfoInternal);
                // anEntryMap turns a list position into a data row index, because list order and
                // row order in the data elements need not match; every handler reads RowIndex
                // through this map.
                this.anEntryMap[iIndex] = TransformationManager.GetCommentRowIndex(DataElementType, iCommentTypeID);

                if (iCommentTypeID == iDefaultCommentTypeId)
                {
                    //mark this row as selected
                    iSelectedRow = iIndex;
                }

                // The tag records this item's position in the list, so the item can be mapped back
                // through anEntryMap to its data row after selection changes.
                lbiBack.Tag = iIndex++;
                lbCommentTypes.Items.Add(lbiBack);
            }
            // select the preferred comment type without reacting to the change
            this.IgnoreSelectedIndexChanges = true;
            lbCommentTypes.SelectedIndex = iSelectedRow;
            this.IgnoreSelectedIndexChanges = false;
            
            // for each entry read from data manager
            for (int iIndexT = 0; iIndexT < this.anEntryMap.Length; iIndexT++)
            {
                // read in comment type, displaying it in a bold face if it has a comment type with text
                iIndex                  = this.anEntryMap[iIndexT];
                // Setting RowIndex moves all later reads of this element to that row, so HasData
                // below refers to the type at list position iIndexT.
                DataElementRTF.RowIndex = iIndex;
                if (DataElementRTF.HasData)
                {
                    TextBlock tb             = (lbCommentTypes.Items[iIndexT] as ListBoxItem).Content as TextBlock;
                    tb.FontWeight            = FontWeights.Bold;
                }
            }

            // attach selection change event to the list box control, event handler will do most of
            // the work of setting a selected event
            this.lbCommentTypes.SelectionChanged += new SelectionChangedEventHandler(this.lbCommentTypes_SelectionChanged);

            // build the console in the form of a rich text editor and attach it to the aggregating dialog
            this.abpdRTB.MinWidth   = 500.0;
            this.abpdRTB.MinHeight  = 200.0;
            // This handler is attached a second time, so every selection change runs it twice; the
            // second run clears the editor and reloads the same stored text.
            this.lbCommentTypes.SelectionChanged    += new SelectionChangedEventHandler(this.lbCommentTypes_SelectionChanged);
            this.abpdRTB.AddLostFocusEvent(new RoutedEventHandler(this.Event_LostFocus));
            this.abpdRTB.AddGotFocusEvent(new RoutedEventHandler(this.rtb_GotFocus));
            this.lbCommentTypes.GotFocus            += new RoutedEventHandler(this.lbCommentTypes_GotFocus);
            this.lbCommentTypes.Loaded              += new RoutedEventHandler(this.lbCommentTypes_Loaded);
            this.abpdRTB.AddTextChangedEvent(new TextChangedEventHandler(this.rtb_TextChanged));

            // drag this into our UI container
            spEditor.Children.Add(this.abpdRTB.spEditor);

            // attach top container to container
            this.Child = spEditor;
        }
	
        #region Editor event handlers
        /// <summary>React to loading of this control by showing the text of the initial selection
        /// </summary>
        /// <param name="sender">Source object.</param>
        /// <param name="e">RoutedEventArgs.</param>
        private void lbCommentTypes_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.DataElementText == null) { return; }

            // Loading the stored text raises TextChanged; the flag keeps that load from marking
            // the rows as user-entered while the bold state is still updated.
            this.BlockDataStatusChange = true;
            // Both arguments are null, so the handler must not read sender or e.
            this.lbCommentTypes_SelectionChanged(null, null);
            this.BlockDataStatusChange = false;
        }
        /// <summary>
        /// Listener for Got Focus events
        /// Notify the owning form that this control received focus
        /// </summary>
        /// <param name="sender">Source object.</param>
        /// <param name="e">RoutedEventArgs.</param>
        private void lbCommentTypes_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only a ClientWPFForm owner is notified; a scheme node of any other owner type gets
            // no focus message.
            if ((this.SchemeNodeSet != null) && (this.SchemeNodeSet.Owner.GetType() == typeof(ClientWPFForm)))
            {
                this.SchemeNodeSet.WPFForm().Notification_FocusedObject(this.SchemeNodeSet.Children[0]);
            }
        }

        /// <summary>
        /// Listener for Got Focus events
        /// Notify the owning form that this control received focus
        /// </summary>
        /// <param name="sender">source object</param>
        /// <param name="e">routed event args</param>
        private void rtb_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if ((this.SchemeNodeSet != null) && (this.SchemeNodeSet.Owner.GetType() == typeof(ClientWPFForm)))
            {
                this.SchemeNodeSet.WPFForm().Notification_FocusedObject(this.SchemeNodeSet.Children[0]);
            }
        }

        /// <summary>
        /// Listener for a LOST Focus event
        /// React to loss of focus or other end of edit condition:
        /// capture and store text that is in the editor
        /// </summary>
        /// <param name="sender">source object</param>
        /// <param name="e">routed event args</param>
        public void Event_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // deal with comment type selection area; only an edited comment is stored, so leaving
            // an unedited one changes nothing
            if (this.lbCommentTypes.SelectedIndex != -1 && this.bEdited)
            {
                this.bEdited = false;
                // extract the placement of this item in the validity ranking
                ListBoxItem lbi         = (ListBoxItem) this.lbCommentTypes.SelectedItem;
                // The tag holds the list position set in the constructor, and anEntryMap converts
                // it into the data row index.
                int iDieIndex           = (int) lbi.Tag;
                // decode the slot position of this comment type
                int iDieInternalIndex   = this.anEntryMap[iDieIndex];

                // get a text based and rtf based rendering from the contents of this editor
                TextRange   tr          = new TextRange(this.abpdRTB.Start(), this.abpdRTB.End());
                MemoryStream ms         = new MemoryStream();
                tr.Save(ms, DataFormats.Rtf, true);
                // RTF output is 7-bit text, so each byte maps to one char and the string can be
                // rebuilt from the byte array.
                char[]      carr        = System.Text.ASCIIEncoding.Default.GetChars(ms.ToArray());

                // Both elements are positioned on the selected row before assigning Value; if this
                // order is reversed, the values are written into whichever row was selected last.
                this.DataElementText.RowIndex = iDieInternalIndex;
                this.DataElementRTF.RowIndex = iDieInternalIndex;
                this.DataElementText.Value  = tr.Text;
                this.DataElementRTF.Value   = new string(carr);

                //Convert the RTF text to Unicode Text before sending
                if(General.iUnicode == 1)
                {
                    //Create temp variables as Rtftotext method takes reference paramaters
                    string sRTF = this.DataElementRTF.Value;
                    string sText = "";
                    if (General.RtfToText(ref sRTF, ref sText))
                        this.DataElementText.Value = sText + "\r\n";
                }

                // setup the result being set
                if ((tr.Text=="\r\n")||(tr.Text.Length == 0))
                {
                    TextBlock tb = (this.lbCommentTypes.SelectedItem as ListBoxItem).Content as TextBlock;
                    tb.FontWeight = FontWeights.Normal;
                    this.DataElementType.RowIndex       = iDieInternalIndex;
                    this.DataElementType.IsUserValue    = false;
                    this.DataElementType.IsLoadedValue  = false;
                    this.DataElementType.IsDefaultValue = false;
                    this.DataElementText.RowIndex       = iDieInternalIndex;
                    this.DataElementText.IsUserValue    = false;
                    this.DataElementText.IsLoadedValue  = false;
                    this.DataElementText.IsDefaultValue = false;
                    this.DataElementRTF.RowIndex        = iDieInternalIndex;
                    this.DataElementRTF.IsUserValue     = false;
                    this.DataElementRTF.IsLoadedValue   = false;
                    this.DataElementRTF.IsDefaultValue  = false;
                }
                else
                {
                    // Any other text marks the row as user-entered and shows the type in bold,
                    // which keeps the bold state in step with the stored data.
                    TextBlock tb = (this.lbCommentTypes.SelectedItem as ListBoxItem).Content as TextBlock;
                    tb.FontWeight = FontWeights.Bold;
                    this.DataElementType.RowIndex       = iDieInternalIndex;
                    this.DataElementType.IsUserValue    = true;
                    this.DataElementType.IsLoadedValue  = false;
                    this.DataElementType.IsDefaultValue = false;
                    this.DataElementText.RowIndex       = iDieInternalIndex;
                    this.DataElementText.IsUserValue    = true;
                    this.DataElementText.IsLoadedValue  = false;
                    this.DataElementText.IsDefaultValue = false;
                    this.DataElementRTF.RowIndex        = iDieInternalIndex;
                    this.DataElementRTF.IsUserValue     = true;
                    this.DataElementRTF.IsLoadedValue   = false;
                    this.DataElementRTF.IsDefaultValue  = false;
                }
            }

            // If any data in any control on this form changes, call the Owning Forms notification Event_EditOccurred
            if ((DataElementRTF.SchemeNode.Owner != null) && (DataElementRTF.SchemeNode.Owner.GetType() == typeof(ClientWPFForm)))
                this.DataElementRTF.SchemeNode.WPFForm().Notification_EditOccurred(this.DataElementRTF.SchemeNode);
        }

        /// <summary>
        /// React to new selection by capturing current text and exchanging it for new text associated
        /// with the new entry.  
        /// </summary>
        /// <param name="sender">Object that received the event.</param>
        /// <param name="e">Selection descriptor in args.</param>
        private void lbCommentTypes_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // extract out the placement
            ListBoxItem lbi             = (ListBoxItem) this.lbCommentTypes.SelectedItem;
            // With no selected item (no comment types, or a cleared selection) there is no text
            // to show.
            if (lbi == null) { return; }
            int         iDieIndex       = (int) lbi.Tag;
            // get internal comment type index
            int         iDieInternalIndex= this.anEntryMap[iDieIndex];
            this.DataElementType.RowIndex = iDieInternalIndex;
            this.DataElementText.RowIndex = iDieInternalIndex;
            this.DataElementRTF.RowIndex = iDieInternalIndex;

            // clear the editor before restoring the text stored for the selected type
            this.IgnoreTextChnage  = true;
            this.abpdRTB.Clear();
            this.IgnoreTextChnage  = false;

            // restore current slot in the element array
            if (this.DataElementRTF.HasData)
            {
                TextRange tr    = new TextRange(this.abpdRTB.Start(), this.abpdRTB.End());
                // This is the reverse of the ASCII encoding used when saving, so the stored RTF
                // must contain only 7-bit characters.
                byte[]    barray= (new System.Text.ASCIIEncoding()).GetBytes(this.DataElementRTF.Value);
                if (barray.Length > 0)
                {
                    MemoryStream ms = new MemoryStream(barray);
                    // The load raises TextChanged; with this flag set, the handler updates bold
                    // but leaves the user, loaded and default flags unchanged.
                    this.BlockDataStatusChange = true;
                    tr.Load(ms, DataFormats.Rtf);
                    this.BlockDataStatusChange = false;
                }
            }
        }
        /// <summary>
        /// Set only around Clear in the selection handler, so clearing the editor is not reported
        /// as a text change.
        /// </summary>
        private bool IgnoreTextChnage { get; set; }
        /// <summary>
        /// Set by a text change that is not a load, cleared when the comment is stored.
        /// </summary>
        private bool bEdited;
        private void rtb_TextChanged(object sender, TextChangedEventArgs e)
        {
            // if a comment type is selected and changes are not suppressed
            if ((this.lbCommentTypes.SelectedIndex != -1) & ! this.IgnoreSelectedIndexChanges & ! this.IgnoreTextChnage)
            {
                if (!this.BlockDataStatusChange) this.bEdited = true;
                // extract the placement of this item in the validity ranking
                ListBoxItem lbi         = (ListBoxItem) this.lbCommentTypes.SelectedItem;
                int iDieIndex           = (int) lbi.Tag;
                // decode the slot position of this comment type
                int iDieInternalIndex   = this.anEntryMap[iDieIndex];

                // The symbol offset of an empty document is 2, covering the paragraph's opening
                // and closing tags, so any typed character makes the offset greater than 2.
                if (this.abpdRTB.Start().GetOffsetToPosition(this.abpdRTB.End()) > 2)
                {
                    // While stored text is loading, only the bold display is refreshed; the data
                    // status flags are left as loaded.
                    if (!this.BlockDataStatusChange)
                    {
                        this.DataElementType.RowIndex = iDieInternalIndex;
                        this.DataElementType.IsUserValue = true;
                        this.DataElementType.IsLoadedValue = false;
                        this.DataElementType.IsDefaultValue = false;
                        this.DataElementText.RowIndex = iDieInternalIndex;
                        this.DataElementText.IsUserValue = true;
                        this.DataElementText.IsLoadedValue = false;
                        this.DataElementText.IsDefaultValue = false;
                        this.DataElementRTF.RowIndex = iDieInternalIndex;
                        this.DataElementRTF.IsUserValue = true;
                        this.DataElementRTF.IsLoadedValue = false;
                        this.DataElementRTF.IsDefaultValue = false;
                    }
                    TextBlock tb = (this.lbCommentTypes.SelectedItem as ListBoxItem).Content as TextBlock;
                    tb.FontWeight = FontWeights.Bold;
                }
                else
                {
                    if (!this.BlockDataStatusChange)
                    {
                        this.DataElementType.RowIndex = iDieInternalIndex;
                        this.DataElementType.IsUserValue = false;
                        this.DataElementType.IsLoadedValue = false;
                        this.DataElementType.IsDefaultValue = false;
                        this.DataElementText.RowIndex = iDieInternalIndex;
                        this.DataElementText.IsUserValue = false;
                        this.DataElementText.IsLoadedValue = false;
                        this.DataElementText.IsDefaultValue = false;
                        this.DataElementRTF.RowIndex = iDieInternalIndex;
                        this.DataElementRTF.IsUserValue = false;
                        this.DataElementRTF.IsLoadedValue = false;
                        this.DataElementRTF.IsDefaultValue = false;
                    }
                    TextBlock tb = (this.lbCommentTypes.SelectedItem as ListBoxItem).Content as TextBlock;
                    tb.FontWeight = FontWeights.Normal;
                }
            }
        }
        #endregion

        #region Load Image Resource
        /// <summary>
        /// The load image.
        /// </summary>
        /// <param name="sName">
        /// The s name.
        /// </param>
        /// <returns>
        /// The <see>
        ///     <cref>System.Windows.Controls.Image</cref>
        /// </see>
        /// </returns>
        private System.Windows.Controls.Image LoadImage(string sName)
        {
            System.Windows.Media.Imaging.BitmapImage    bi      = new System.Windows.Media.Imaging.BitmapImage();
            string sInternalAssemblyName    = "OperationsUICWPF" + ".Resources." + sName + ".ico";
            System.IO.Stream stream         = this.GetType().Assembly.GetManifestResourceStream(sInternalAssemblyName);

            bi.BeginInit();
            bi.StreamSource = stream;
            bi.EndInit();
            bi.Freeze();
            return new System.Windows.Controls.Image()
                {
                    Source = bi,
                    Width = bi.Width,
                    Height = bi.Height
                };
        }
        #endregion
        #endregion

        #region Unwind
        /// <summary>
        /// set local references to null
        /// </summary>
        public void Unwind()
        {
            // Only references are dropped; the event handlers attached in the constructor remain
            // attached.
            this.SchemeNodeSet  = null;
            this.DataElementType= null;
            this.DataElementText= null;
            this.DataElementRTF = null;
        }
        #endregion
    }
}
