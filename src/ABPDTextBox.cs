/*
 * Hosts a text box bound to one scheme node's data element. The box sits in a wrap panel that can
 * also hold a stream-name button, a range button and notification icons. ShuttleDataValue moves
 * the value in both directions, and IgnoreTextChangedEvents keeps those writes from counting as
 * edits. The element is shared by many rows and pages, so each handler first sets its RowIndex,
 * and PageIndex when paged, from either the on-the-fly indexes or EditViewIndex and the page
 * controller. An edit then writes the value back and updates the unit and predicate elements and
 * the form's own control. It also fires ValueChanged commands and runs validation. Unwind takes
 * the control apart and leaves it unusable.
 */
namespace BelneLia.BatchPlus.Operations.UserInterface
{
    using BelneLia.BatchPlus.Types;
    using BelneLia.BatchPlus.Operations.AccessControl;
    using BelneLia.BatchPlus.Operations.Commands;
    using BelneLia.BatchPlus.Operations.CommandProcessor;
    using BelneLia.BatchPlus.ApplicationABPD;

    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;



    /// <summary>
    /// ABPDTextBox control used when handling multi-value entry fields.
    /// </summary>
    public class ABPDTextBox : Border, ABPDDisplayModifier, ABPDPageControllerInterface, ABPDCommandControlInterface, ABPDRemoteEventTriggerInterface, ABPDUnwinder
    {
        /// <summary>
        /// Created on first need in TransformToStreamsEditorButton. It takes tb's place in the
        /// panel when this is a stream editor holding a user or loaded value, and the Text setter
        /// keeps its label the same as the text.
        /// </summary>
        private Button btn;
        /// <summary>
        /// Created only for Critical elements outside grid cells and the on-the-fly editor. When
        /// present, Edit Ranges passes its click to it instead of opening a RangeEditor.
        /// </summary>
        private ABPDRangeButton abpdrb;
        private bool bPendingFocusToMe = false;
        private bool bIsSingleListValueDisplay = false;
        /// <summary>
        /// True only around the write-back in Event_LostFocus. An emptied field is therefore
        /// refilled with the form default when the user leaves it, not on every keystroke that
        /// empties it.
        /// </summary>
        private bool bRestoreDefaultTime = false;
        /// <summary>
        /// The element whose key is this element's key with the type changed to "UOM", looked up
        /// once in the constructor. It stays null when the DataOperation has no such element.
        /// </summary>
        private DataElement deAssociatedUOM;
        private StreamManager streamManager;
        private bool bStreamsEditor = false;
        /// <summary>
        /// Shows the focus, error and warning adornments on tb. It is created at the end of the
        /// constructor and set to null by Unwind.
        /// </summary>
        private ABPDDisplayAdornamentsServiceHandler dash;

        public bool OnTheFlyEditor { get; set; }
        public ABPDEditContainer EditContainer { get; set; }
        public SchemeNode SchemeNode { get; set; }
        /// <summary>
        /// Used in place of the page controller's index by the on-the-fly editor when the element
        /// is paged.
        /// </summary>
        public int OnTheFlyPageIndex { get; set; }
        /// <summary>
        /// Used in place of EditViewIndex as the element's row index by the on-the-fly editor.
        /// </summary>
        public int OnTheFlyRowIndex { get; set; }

        /// <summary>
        /// The setter reads SchemeNode.DataElement, so SchemeNode must be set first.
        /// </summary>
        public bool IsStreamsEditor
        {
            get { return bStreamsEditor; }
            set
            {
                bStreamsEditor = value;

                if (bStreamsEditor)
                {
                    // The button appears only once a name has been typed or loaded. An empty or
                    // default stream field stays a text box.
                    if (SchemeNode.DataElement.IsUserValue || SchemeNode.DataElement.IsLoadedValue)
                    {
                        TransformToStreamsEditorButton();
                    }
                }

                // The handler is removed before it is added, so setting true twice leaves one
                // subscription and setting false leaves none.
                SchemeNode.DataElement.ItemDeleted -= StreamNameDeleted;

                if (bStreamsEditor)
                {
                    SchemeNode.DataElement.ItemDeleted += StreamNameDeleted;
                }
            }
        }

        /// <summary>
        /// When the element loses an item, the stream of that name is deleted from the stream
        /// manager of the container's DataOperation.
        /// </summary>
        private void StreamNameDeleted(string value)
        {
            StreamManager.GetStreamManager(SchemeNode.ABPDControlContainer().DOP).DeleteStream(value);
        }

        /// <summary>
        /// Returns null when the node has no control container, rather than failing.
        /// </summary>
        private DataOperation DOP
        {
            get
            {
                if (SchemeNode.ABPDControlContainer() != null)
                {
                    return SchemeNode.ABPDControlContainer().DOP;
                }

                return null;
            }
        }

        /// <summary>
        /// Swaps the panel between tb and btn. It does nothing while bAllowTransform is false,
        /// which holds from GotFocus to LostFocus, so a field being typed in stays a text box. The
        /// row is set first so the error count and value belong to this control's row.
        /// </summary>
        private void TransformToStreamsEditorButton()
        {
            if (bAllowTransform == false)
            {
                return;
            }

            SchemeNode.DataElement.RowIndex = GetRowIndex();

            // While the stream name clashes with another, the text box stays so the user can
            // correct it.
            if (SchemeNode.DataElement.ErrorMessages_Count("ErrorIfStreamNameUsed") > 0)
            {
                return;
            }

            if (btn == null)
            {
                btn = new Button();
                btn.MinWidth = tb.MinWidth;
                btn.Click += new System.Windows.RoutedEventHandler(StreamsEditor_Click);
            }

            if (IsStreamsEditor)
            {
                if (SchemeNode.DataElement.IsUserValue || SchemeNode.DataElement.IsLoadedValue)
                {
                    btn.Content = SchemeNode.DataElement.Value;
                    // Both are removed before btn is added, so the panel holds a single copy. The
                    // button goes last in the panel, after any range button or icons.
                    wp.Children.Remove(tb);
                    wp.Children.Remove(btn);
                    wp.Children.Add(btn);

                    // Stream updates on the form are skipped while the form is loading.
                    if (DataElementConnection.SchemeNode.WPFForm().IsFormLoading == false)
                    {
                        DataElementConnection.SchemeNode.WPFForm().Form_Perform_StreamsUpdate(DataElementConnection.Value);
                    }

                    return;
                }
            }

            // Every path that does not return above ends with tb shown and btn removed, for
            // example a stream editor whose value is default.
            wp.Children.Remove(btn);
            wp.Children.Remove(tb);
            wp.Children.Add(tb);
        }

        private void StreamsEditor_Click(object sender, RoutedEventArgs e)
        {
            SchemeNode.ABPDControlContainer().Event_Streams_Click(this, null);
        }

        private WrapPanel wp = new WrapPanel();
        private TextBox tb = new TextBox();
        /// <summary>
        /// Cleared in Event_GotFocus and set again in Event_LostFocus.
        /// </summary>
        private bool bAllowTransform = true;

        /// <summary>
        /// Constructor for ABPDTextBox.
        /// </summary>
        public ABPDTextBox(SchemeNode snArg, bool bOntheFlyEditorArg, bool bGridCell)
        {
            // Gives the text box the application's shared font size.
            tb.FontSize = ABPDMediaResources.dFontSize;

            // Suppression starts before any wiring, so filling in the initial text is not taken as
            // an edit. ShuttleDataValue at the end of the constructor clears it.
            IgnoreTextChangedEvents = true;

            SchemeNode = snArg;
            OnTheFlyEditor = bOntheFlyEditorArg;
            // Needs the node's control container, so snArg must already belong to one.
            streamManager = StreamManager.GetStreamManager(snArg.ABPDControlContainer().DOP);

            wp.Children.Add(tb);
            wp.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            this.Child = wp;

            tb.BorderBrush = ABPDMediaResources.scbBorderHalfOpacity;

            //tb box events
            tb.GotFocus += new System.Windows.RoutedEventHandler(Event_GotFocus);
            tb.LostFocus += new System.Windows.RoutedEventHandler(Event_LostFocus);
            tb.TextChanged += new TextChangedEventHandler(Event_TextChanged);
            tb.ToolTip = "";
            tb.ToolTipOpening += new System.Windows.Controls.ToolTipEventHandler(Event_ToolTipOpening);

            //make it a context menu
            ALTAVANContextMenuCreator abpdcmc = new ALTAVANContextMenuCreator();
            System.Windows.Controls.ContextMenu cm = abpdcmc.GetContextMenu(SchemeNode);

            if (SchemeNode.DataElement != null)
            {
                if (SchemeNode.DataElement.Key.Type != "String")  //can't put ranges on strings. errors occur at server
                {
                    cm.Items.Add(new Separator());

                    System.Windows.Controls.MenuItem miRange = new System.Windows.Controls.MenuItem();
                    miRange.Header = "Edit Ranges...";
                    miRange.Click += new RoutedEventHandler(Event_MenuItem_EditRanges_Click);
                    cm.Items.Add(miRange);
                }
            }

            tb.ContextMenu = cm;

            if (OnTheFlyEditor)
            {
                //need to add the jump feature to the context menu if OTF
                cm.Items.Add(new Separator());

                System.Windows.Controls.MenuItem miJumpToField = new System.Windows.Controls.MenuItem();
                miJumpToField.Header = "Jump to field";
                miJumpToField.Click += new RoutedEventHandler(Event_MenuItem_JumpToField_Click);
                cm.Items.Add(miJumpToField);
            }

            // Example: for a key whose type is "Length", this builds the same key with type "UOM".
            // That is the sibling element holding the unit.
            BelneLia.BatchPlus.Types.Key key = new BelneLia.BatchPlus.Types.Key(this.DataElementConnection.Key.EncodedKeySegmentType);
            key.Type = "UOM";

            // The unit element is looked up only for nodes that have an owner.
            if(SchemeNode.Owner != null && SchemeNode.ABPDControlContainer().DOP.DataElements.ContainsKey(key.EncodedKeySegmentType))
            {
                deAssociatedUOM = SchemeNode.ABPDControlContainer().DOP.DataElements[key.EncodedKeySegmentType];
            }
            
            if (SchemeNode.DataElement.Type == TypeValues.Critical && OnTheFlyEditor == false && bGridCell == false)
            {
                //OnTheFlyEditor is needed because the wrappanel violates its own logic when collapsed
                abpdrb = new ABPDRangeButton(SchemeNode, null);
                wp.Children.Add(abpdrb);
            }

            // Escape and Return handling is needed only where the box edits a grid cell or an
            // on-the-fly row.
            if (bGridCell || OnTheFlyEditor)
            {
                tb.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(Event_PreviewKeyDown);
            }

            // Fills the box from the element and clears IgnoreTextChangedEvents, which ends the
            // suppression set above. dash is created only after this call.
            ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);
            dash = new ABPDDisplayAdornamentsServiceHandler(tb, this);
        }

        /// <summary>
        /// Escape restores the element's value for the shown row, while Return keeps the typed
        /// text. Both then move focus to the next element, mark the key handled and run the
        /// lost-focus steps directly.
        /// </summary>
        void Event_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if(e.Key == System.Windows.Input.Key.Escape || e.Key == System.Windows.Input.Key.Return)
            {
                if (e.Key == System.Windows.Input.Key.Escape)
                {
                    //cancel the edit, set the value back to what it was.... not perfect because
                    //does not really cancel the edit, just restocks the value
                    SetCursorToShownRow(this.DataElementConnection);
                    // Events are not suppressed here, so this assignment goes through
                    // Event_TextChanged and writes the restored value back to the element.
                    tb.Text = this.DataElementConnection.Value;
                }

                tb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
                Event_LostFocus(null, null);
            }
        }

        /// <summary>
        /// Setting true makes the box read-only, which also marks the element read-only. The box
        /// then shows the element's selected list item when the element has items. Setting false
        /// only clears the flag and leaves read-only as it was.
        /// </summary>
        public bool IsSingleListValueDisplay
        {
            get
            {
                return bIsSingleListValueDisplay;
            }
            set
            {
                if (value == true)
                {
                    bIsSingleListValueDisplay = true;
                    IsReadOnly = true;

                    // Suppressed so that showing the list item is not written back as a user
                    // value.
                    this.IgnoreTextChangedEvents = true;

                    if (this.DataElementConnection.Count > 0)
                    {
                        tb.Text = DataElementConnection.SelectedListItem;
                    }

                    // Clears any local width on tb so it sizes to the list item's text.
                    tb.ClearValue(WidthProperty);

                    this.IgnoreTextChangedEvents = false;
                }
                else
                {
                    bIsSingleListValueDisplay = false;
                }
            }
        }

        /// <summary>
        /// Reading uses the text box, and writing sets both the text box and the element.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return tb.IsReadOnly;
            }
            set
            {
                tb.IsReadOnly = value;
                DataElementConnection.IsReadOnly = value;
            }
        }

        /// <summary>
        /// Gets and sets IsEnabled on the textbox.
        /// </summary>
        public new bool IsEnabled
        {
            get
            {
                return tb.IsEnabled;
            }
            set
            {
                if (IsReadOnly)
                {
                    tb.IsEnabled = false;
                    return;
                }

                if (this.DataElementConnection.IsPaged)
                {
                    if (this.DataElementConnection.PageManager.PageCount == 0)
                    {
                        value = false;
                    }
                }

                if (this.DataElementConnection.IsColumn)
                {
                    if (this.DataElementConnection.Count == 0)
                    {
                        value = false;
                    }
                }

                base.IsEnabled = value;
                tb.IsEnabled = value;
            }
        }

        /// <summary>
        /// Icons go at the end of the wrap panel, after the text box and any range button.
        /// </summary>
        public void AddNotificationIcons(Image i)
        {
            wp.Children.Add(i);
        }

        public TextBox CoreControl
        {
            get
            {
                return tb;
            }
        }

        /// <summary>
        /// The row this control edits: the on-the-fly row in the on-the-fly editor, otherwise
        /// EditViewIndex.
        /// </summary>
        private int GetRowIndex()
        {
            if (OnTheFlyEditor)
            {
                return OnTheFlyRowIndex;
            }
            else
            {
                return EditViewIndex;
            }
        }

        /// <summary>
        /// Puts the element's row, and its page when paged, on the ones this control shows; a
        /// validation run leaves them on the last row.
        /// </summary>
        private void SetCursorToShownRow(DataElement de)
        {
            de.RowIndex = GetRowIndex();
            if (de.IsPaged)
            {
                // On-the-fly editors carry their own page index. Otherwise the page is the one
                // shown by the page controller that manages this element's pages.
                de.PageManager.PageIndex = OnTheFlyEditor ? this.OnTheFlyPageIndex : (de.PageManager.ManagerElement.SchemeNode.Control as ABPDPageController).EditViewIndex;
            }
        }

        /// <summary>
        /// The order matters. The text is written back with default restoring on, then the element
        /// is validated. Default values get their cues and a form validation. The on-the-fly edit
        /// ends, the container is told of the change, and finally the stream button may be swapped
        /// back in.
        /// </summary>
        private void Event_LostFocus(object sender, RoutedEventArgs e)
        {
            dash.ABPDDisplayModifier_Remove(Adornments.Focus);

            bRestoreDefaultTime = true;
            SetCursorToShownRow(this.DataElementConnection);
            // Only a changed or emptied text is written, so passing through a field is not an edit.
            if (this.Text == "" || this.Text != this.DataElementConnection.Value)
            {
                ShuttleDataValue(DataShuttleDirection.UserInterfaceToBusinessObject);
            }
            bRestoreDefaultTime = false;

            // Validated for the row set just above.
            this.DataElementConnection.ValidateValue();

            // Example: a field emptied and left is refilled with its default during the
            // write-back, so it shows italic default cues here.
            if (this.DataElementConnection.IsDefaultValue == true)
            {
                SetUICuesDefaultValue();
                this.DataElementConnection.SchemeNode.ABPDControlContainer().Form_Perform_Validation();
            }

            if (OnTheFlyEditor)
            {
                // The on-the-fly editor hands back to its edit container and closes the edit.
                EditContainer.Event_TxtBox_LostFocus(null, null);
                EditContainer.EndEdit();
            }

            SchemeNode.ABPDControlContainer().Event_NotifyValueChanged();

            if (bStreamsEditor)
            {
                // GotFocus blocked the swap, so it is allowed again and applied now that editing
                // is over.
                bAllowTransform = true;
                TransformToStreamsEditorButton();
            }
        }

        /// <summary>
        /// Acts only for controls on the form, not the on-the-fly editor. It expands and scrolls to
        /// the field, marks the text box and its parent with the search state, and gives the box
        /// focus.
        /// </summary>
        public void Display_SearchState()
        {
            if (this.SchemeNode.Control != null)
            {
                if (OnTheFlyEditor == false)
                {
                    ABPDUitlities.ExpandAndBringIntoView(SchemeNode);
                    ABPDUitlities.Display_SearchState(tb);
                    ABPDUitlities.Display_SearchState(tb.Parent as UIElement);
                    tb.Focus();
                }
            }
        }

        /// <summary>
        /// Collects every collapsed group box from this node up to the root. The innermost is
        /// pushed first and so restored last, which opens outer groups before inner ones.
        /// </summary>
        private void Event_MenuItem_JumpToField_Click(object sender, RoutedEventArgs e)
        {
            System.Collections.Generic.Stack<ABPDGroupProxy> st = new System.Collections.Generic.Stack<ABPDGroupProxy>();

            SchemeNode snCurrent = this.SchemeNode;

            while (snCurrent != null)
            {
                if (snCurrent.Control is ABPDConvertableConfigurableGroupBox)
                {
                    if ((snCurrent.Control as ABPDConvertableConfigurableGroupBox).IsCollapsed == true)
                    {
                        st.Push((snCurrent.Control as ABPDConvertableConfigurableGroupBox).ABPDGroupProxy);
                    }
                }

                snCurrent = snCurrent.Parent;
            }

            while (st.Count > 0)
            {
                st.Pop().Event_CollapsedRestore_Click(null, null);
            }

            // The on-the-fly editor then moves to the form's own control for this node: a text box
            // gets focus, a grid highlights and edits the cell at the on-the-fly page and row.
            if (this.SchemeNode.Control != null)
            {
                if (OnTheFlyEditor == true)
                {
                    if (this.SchemeNode.Control is ABPDTextBox)
                    {
                        ABPDUitlities.ExpandAndBringIntoView(SchemeNode);
                        ABPDUitlities.Display_SearchState((this.SchemeNode.Control as ABPDTextBox).CoreControl);
                        (this.SchemeNode.Control as ABPDTextBox).CoreControl.Focus();
                    }

                    if (this.SchemeNode.Control is ABPDGridControl)
                    {
                        ABPDUitlities.ExpandAndBringIntoView(SchemeNode);
                        (this.SchemeNode.Control as ABPDGridControl).HighlightAndEditCell(SchemeNode, this.OnTheFlyPageIndex, this.OnTheFlyRowIndex);
                    }
                }
            }
        }

        /// <summary>
        /// With no range button, a modal RangeEditor opens, but only when the node's form control
        /// is a text box or grid. The element and form are validated after it closes. With a range
        /// button, that button's click does the work.
        /// </summary>
        public void Event_MenuItem_EditRanges_Click(object sender, RoutedEventArgs e)
        {
            if (abpdrb == null)
            {
                if (this.DataElementConnection.SchemeNode.Control is ABPDTextBox || this.DataElementConnection.SchemeNode.Control is ABPDGridControl)
                {
                    RangeEditor re = new RangeEditor(this.DataElementConnection, this.DataElementConnection.SchemeNode.WPFForm());
                    re.ShowDialog();

                    this.DataElementConnection.ValidateValue();
                    this.DataElementConnection.SchemeNode.ABPDControlContainer().Form_Perform_Validation();
                }
            }
            else
            {
                abpdrb.ABPDRangeButton_Click(null, null);
            }
        }

        /// <summary>
        /// The row, and the page for a page controller, are set before the tooltip is built, so the
        /// tooltip describes the row this control shows.
        /// </summary>
        private void Event_ToolTipOpening(object sender, System.Windows.Controls.ToolTipEventArgs e)
        {
            this.DataElementConnection.RowIndex = GetRowIndex();

            if(DataElementConnection.IsPageController)
            {
                ABPDPageController abpdpc = DataElementConnection.PageManager.ManagerElement.SchemeNode.Control as ABPDPageController;
                DataElementConnection.PageManager.PageIndex = abpdpc.EditViewIndex;
            }

            // The tooltip manager is obtained for the form's project name locations, and a fresh
            // tooltip is built on each opening.
            TooltipManager tooltipSingleton = TooltipManager.GetTooltipManager(this.SchemeNode.WPFForm().ABPDProjectNamesLocations);
            tb.ToolTip = tooltipSingleton.ConstructToolTip(this.SchemeNode, this);
        }

        #region Dependency Injection

        /// <summary>
        /// Tracks which index of thousands of otherwise identical controls
        /// </summary>
        public int EditViewIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Stops events from being fired when setting value
        /// </summary>
        public bool IgnoreTextChangedEvents
        {
            get;
            set;
        }

        /// <summary>
        /// An alias for the node's element, so assigning it replaces the element on the SchemeNode
        /// itself.
        /// </summary>
        public DataElement DataElementConnection
        {
            get
            {
                return SchemeNode.DataElement;
            }
            set
            {
                SchemeNode.DataElement = value;
            }
        }

        /// <summary>
        /// Runs on each user keystroke. It selects the row and page, writes the text, updates the
        /// unit and predicate elements, and mirrors the edit to the form's control or notifies the
        /// container. It then fires ValueChanged commands, validates, and may regroup a Critical
        /// number.
        /// </summary>
        private void Event_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (IgnoreTextChangedEvents == true)
            {
                return;
            }

            bool bIsPaged = this.SchemeNode.DataElement.IsPaged;
            // Stays 0 unless this is the on-the-fly editor on a paged element. It is compared with
            // OnTheFlyPageIndex further down.
            int nControllerPageIndex = 0;

            if (OnTheFlyEditor)
            {
                // Set for the handler's run and cleared after validation near the end.
                this.SchemeNode.ABPDControlContainer().RecipeTextGenerationBlock = true;
                this.SchemeNode.DataElement.RowIndex = this.OnTheFlyRowIndex;

                if (bIsPaged)
                {
                    this.SchemeNode.DataElement.PageManager.PageIndex = this.OnTheFlyPageIndex;

                    //this is needed because some of the indexes may be visible from different pages
                    nControllerPageIndex = ((this.SchemeNode.DataElement.PageManager.ManagerElement.SchemeNode.Control as ABPDPageController).EditViewIndex);
                }
            }
            else
            {
                this.SchemeNode.DataElement.RowIndex = this.EditViewIndex;

                if (bIsPaged)
                {
                    ABPDPageController abpdpc = this.SchemeNode.DataElement.PageManager.ManagerElement.SchemeNode.Control as ABPDPageController;
                    this.SchemeNode.DataElement.PageManager.PageIndex = abpdpc.EditViewIndex;
                }
            }

            // Writes the text under suppression and marks the element as a user value, unless the
            // text is empty.
            ShuttleDataValue(DataShuttleDirection.UserInterfaceToBusinessObject);

            // The unit element copies the value's user, loaded and default flags for the same row,
            // but only when the value is not a default.
            if (deAssociatedUOM != null && DataElementConnection.IsDefaultValue == false)
            {
                if (OnTheFlyEditor)
                {
                    deAssociatedUOM.RowIndex = OnTheFlyRowIndex;
                }
                else
                {
                    deAssociatedUOM.RowIndex = EditViewIndex;
                }

                deAssociatedUOM.IsUserValue = DataElementConnection.IsUserValue;
                deAssociatedUOM.IsLoadedValue = DataElementConnection.IsLoadedValue;
                deAssociatedUOM.IsDefaultValue = DataElementConnection.IsDefaultValue;

                if(deAssociatedUOM.SchemeNode.Control is ABPDComboBox)
                {
                    ABPDComboBox abpdcb = deAssociatedUOM.SchemeNode.Control as ABPDComboBox;

                    // The unit combo shows the user cue when it shows the row edited here.
                    if (GetRowIndex() == (abpdcb.EditViewIndex))
                    {
                        abpdcb.SetUICuesUserValue();
                    }
                    
                }
            }

            // Typing into a field selects its predicate. The predicate element is marked as a user
            // value with its radio button's selection value, and the radio button is clicked.
            if(SchemeNode.Predicate != null)
            {
                //checking the predicate radio button 
                if(OnTheFlyEditor)
                {
                    SchemeNode.Predicate.DataElement.RowIndex = this.OnTheFlyRowIndex;
                }
                else
                {
                    SchemeNode.Predicate.DataElement.RowIndex = this.EditViewIndex;
                }

                SchemeNode.Predicate.DataElement.IsUserValue = true;
                SchemeNode.Predicate.DataElement.IsLoadedValue = false;
                SchemeNode.Predicate.DataElement.IsDefaultValue = false;

                if (SchemeNode.Predicate.Control is ABPDRadioButton)
                {
                    SchemeNode.Predicate.DataElement.Value = (SchemeNode.Predicate.Control as ABPDRadioButton).SelectionValue;
                    (SchemeNode.Predicate.Control as ABPDRadioButton).ClickMe();
                }
            }

            // The on-the-fly editor mirrors the edit into the form's own control for this node.
            // Example: on-the-fly page 2 while the page controller shows page 1 gives no refresh.
            // A text box also needs its EditViewIndex to equal the on-the-fly row.
            if (OnTheFlyEditor)
            {
                ABPDTextBox abpdtb = this.SchemeNode.Control as ABPDTextBox;
                ABPDGridControl abpdgc = this.SchemeNode.Control as ABPDGridControl;
                bool bChangeAppropriateForControl = true;

                if(bIsPaged)
                {
                    if(this.OnTheFlyPageIndex != nControllerPageIndex)
                    {
                        bChangeAppropriateForControl = false;
                    }
                }

                if (abpdtb != null)
                {
                    if (bChangeAppropriateForControl && (abpdtb.EditViewIndex == this.OnTheFlyRowIndex))
                    {
                        abpdtb.IgnoreTextChangedEvents = true;
                        // Suppressed so the mirrored text does not run this handler again on the
                        // form's box.
                        abpdtb.Text = this.Text;
                        abpdtb.IgnoreTextChangedEvents = false;
                    }
                }
                else if (abpdgc != null)
                {
                    if (bChangeAppropriateForControl)
                    {
                        // Refreshes only the grid cell at the on-the-fly row and the element's
                        // column.
                        abpdgc.Rows[OnTheFlyRowIndex].Cells[this.SchemeNode.DataElement.ColumnIndex].ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);
                    }
                }
            }
            else
            {
                // No edit notification is sent while the container is renumbering field indexes.
                if (!this.SchemeNode.ABPDControlContainer().FieldIndexesAreUpdating)
                {
                    this.SchemeNode.ABPDControlContainer().Notification_EditOccurred(this.SchemeNode);
                }
            }

            // fire the event command after shuttling the value
            CommandsProcessor.GetCommandProcessorSingleton().ProcessEventHighPriority(this.SchemeNode.DataElement, CommandEvents.ValueChanged);
            CommandsProcessor.GetCommandProcessorSingleton().ProcessEventNormalPriority(this.SchemeNode.DataElement, CommandEvents.ValueChanged);

                        
            if (OnTheFlyEditor)
            {
                // The row is set again after the commands so validation reads this control's row.
                this.DataElementConnection.RowIndex = OnTheFlyRowIndex;
            }
            else
            {
                this.DataElementConnection.RowIndex = EditViewIndex;
            }

            this.DataElementConnection.ValidateValue();
            this.SchemeNode.ABPDControlContainer().Form_Perform_Validation();

            if (OnTheFlyEditor)
            {
                this.SchemeNode.ABPDControlContainer().RecipeTextGenerationBlock = false;
            }



            // Example, in a culture that groups with commas: "1,234" parses to 1234, which prints
            // as "1234" but formats with "#,#" as "1,234". The text is therefore replaced with
            // "1234". That assignment runs this handler again, and "1234" then matches and stops.
            // Text that is not a number is caught and left as it is.
            if (this.DataElementConnection.Type == TypeValues.Critical)
            {
                try
                {
                    double dValue = Convert.ToDouble(this.Text);

                    if ((dValue.ToString() != this.Text) && (this.Text == dValue.ToString("#,#")))
                    {
                        this.Text = dValue.ToString();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Writing keeps the stream button's label the same as the text box.
        /// </summary>
        public string Text
        {
            get
            {
                return tb.Text;
            }

            set
            {
                tb.Text = value;

                if (btn != null)
                {
                    btn.Content = value;
                }
            }
        }

        /// <summary>
        /// MinWidth, Width and Height hide the Border's own and size the text box instead.
        /// </summary>
        public double MinWidth
        {
            get
            {
                return tb.MinWidth;
            }
            set
            {
                tb.MinWidth = value;
            }
        } 

        public double Width
        {
            get
            {
                return tb.Width;
            }
            set
            {
                tb.Width = value;
            }
        }

        public double Height
        {
            get
            {
                return tb.Height;
            }
            set
            {
                tb.Height = value;
            }
        }

        /// <summary>
        /// On the form it shows user cues, reports the focused node and adds the focus adornment.
        /// It also blocks the stream button swap until focus leaves.
        /// </summary>
        private void Event_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            //we are looking for user edits, Clicking isn't an edit
            if (OnTheFlyEditor == false)
            {
                SetUICuesUserValue();
                this.SchemeNode.ABPDControlContainer().Notification_FocusedObject(this.SchemeNode);
                dash.ABPDDisplayModifier_Add(Adornments.Focus);

                if(tb.Text.Length > 0)
                {
                    // The caret goes after the last character.
                    tb.CaretIndex = tb.Text.Length;
                }

                bAllowTransform = false;
            }
        }

        /// <summary>
        /// PendingFocusToMe is set before the focus call, and focus goes to the core text box when
        /// the node's control is an ABPDTextBox.
        /// </summary>
        public void Event_OnClick_JumpToField(object sender, System.EventArgs e)
        {
            if (this.SchemeNode.Control != null)
            {
                //go the gotfocus process:
                //intent: need to go to the field; a text box takes focus in its core text box
                PendingFocusToMe = true;
                (this.SchemeNode.Control is ABPDTextBox ? (this.SchemeNode.Control as ABPDTextBox).CoreControl : this.SchemeNode.Control).Focus();
            }
        }

        /// <summary>
        /// Only stored here.
        /// </summary>
        public bool PendingFocusToMe
        {
            get
            {
                return bPendingFocusToMe;
            }
            set
            {
                bPendingFocusToMe = value;
            }
        }

        /// <summary>
        /// Read-only boxes show the user value in light blue. Editable ones use the user value
        /// brush. Both are upright.
        /// </summary>
        public void SetUICuesUserValue()
        {
            if (IsReadOnly)
            {
                tb.Foreground = System.Windows.Media.Brushes.LightBlue;
            }
            else
            {
                tb.Foreground = ABPDMediaResources.scbValueUser;
            }

            tb.FontStyle = System.Windows.FontStyles.Normal;
        }

        public void SetUICuesDefaultValue()
        {
            // The on-the-fly editor also resets the form's own text box, where the field is one. It
            // does this with events suppressed, so the default value is not taken as a user edit.
            if (OnTheFlyEditor && this.SchemeNode.Control is ABPDTextBox)
            {
                (this.SchemeNode.Control as ABPDTextBox).IgnoreTextChangedEvents = true;
                (this.SchemeNode.Control as ABPDTextBox).Text = SchemeNode.DataElement.Value;
                (this.SchemeNode.Control as ABPDTextBox).IgnoreTextChangedEvents = false;

                (this.SchemeNode.Control as ABPDTextBox).SetUICuesDefaultValue();
            }

            // Default values are shown with the default brush in italics.
            tb.Foreground = ABPDMediaResources.scbValueDefault;
            tb.FontStyle = System.Windows.FontStyles.Italic;
        }

        //sets the value to and from the data object
        public void ShuttleDataValue(DataShuttleDirection dsd)
        {
            // Held for the whole method, so none of its text writes count as edits. It is cleared
            // at the end even on paths that change nothing.
            IgnoreTextChangedEvents = true;

            if (dsd == DataShuttleDirection.UserInterfaceToBusinessObject)
            {
                // Non-empty text becomes a user value. A single list value display writes nothing,
                // since its text is a display name.
                if (Text != "")
                {
                    if(!IsSingleListValueDisplay)
                    {
                        this.DataElementConnection.Value = this.Text;
                        this.DataElementConnection.IsUserValue = true;
                        this.DataElementConnection.IsDefaultValue = false;
                        this.DataElementConnection.IsLoadedValue = false;
                        

                        SetUICuesUserValue();

                    }
                }
                else
                {
                    // Empty text clears the value and all three origin flags.
                    this.DataElementConnection.Value = "";
                    this.DataElementConnection.IsUserValue = false;
                    this.DataElementConnection.IsDefaultValue = false;
                    this.DataElementConnection.IsLoadedValue = false;


                    // Only while leaving the field is the emptied value refilled from the form
                    // default, when one exists.
                    if (bRestoreDefaultTime)
                    {
                        string sDefValue = this.SchemeNode.ABPDControlContainer().Form_GetDefaultValue(SchemeNode.DataElement);

                        if (sDefValue != null)
                        {
                            // Example: with no ranges, the default is stored as a default value in
                            // italics. With one or more ranges, the same text is stored as a user
                            // value.
                            if (this.DataElementConnection.Ranges.Count == 0)
                            {
                                this.DataElementConnection.Value = sDefValue;
                                this.DataElementConnection.IsDefaultValue = true;

                                this.Text = sDefValue;

                                SetUICuesDefaultValue();
                            }
                            else
                            {
                                this.DataElementConnection.Value = sDefValue;
                                this.DataElementConnection.IsUserValue = true;

                                this.Text = sDefValue;

                                SetUICuesUserValue();
                            }
                        }

                        // The unit element is refilled from its own form default, for the shown
                        // row and page. Its flags are reset before it takes the value.
                        if (this.DataElementConnection.AssociatedUOM != null)
                        {
                            SetCursorToShownRow(this.DataElementConnection.AssociatedUOM);
                            sDefValue = this.SchemeNode.ABPDControlContainer().Form_GetDefaultValue(this.DataElementConnection.AssociatedUOM);

                            if (sDefValue != null)
                            {
                                this.DataElementConnection.AssociatedUOM.IsDefaultValue = false;
                                this.DataElementConnection.AssociatedUOM.IsUserValue = false;
                                this.DataElementConnection.AssociatedUOM.IsLoadedValue = false;

                                // A unit backed by an internal list also gets the display name for
                                // the default as its selected item.
                                if (this.DataElementConnection.AssociatedUOM.InternalListName != null)
                                {
                                    this.DataElementConnection.AssociatedUOM.Value = sDefValue;

                                    this.DataElementConnection.AssociatedUOM.SelectedListItem = this.SchemeNode.ABPDControlContainer().GetDisplayNameColumn(this.DataElementConnection.AssociatedUOM.InternalListName, sDefValue);                                    
                                }
                                else
                                {
                                    this.DataElementConnection.AssociatedUOM.Value = sDefValue;                                    
                                }

                                // The unit takes default or user origin by the same ranges rule as
                                // the value.
                                if (this.DataElementConnection.Ranges.Count == 0)
                                {
                                    this.DataElementConnection.AssociatedUOM.IsDefaultValue = true;
                                }
                                else
                                {
                                    this.DataElementConnection.AssociatedUOM.IsUserValue = true;
                                }

                                // The unit's control, a combo box or grid, is refreshed from its
                                // element.
                                if (this.DataElementConnection.AssociatedUOM.SchemeNode.Control is ABPDComboBox)
                                {
                                    (this.DataElementConnection.AssociatedUOM.SchemeNode.Control as ABPDComboBox).ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);
                                }
                                else if (this.DataElementConnection.AssociatedUOM.SchemeNode.Control is ABPDGridControl)
                                {
                                    (this.DataElementConnection.AssociatedUOM.SchemeNode.Control as ABPDGridControl).ShuttleDataValues(DataShuttleDirection.BusinessObjectToUserInterface);
                                }
                            }
                        }

                    }
                }

                // A stream field may not take the name of a stream that another step defines.
                if (bStreamsEditor)
                {
                    // Runs on each write-back of a stream editor, whether the text was empty or
                    // not.
                    streamManager.CheckStreamName(this.DataElementConnection);
                }
            }
            else
            {
                if(this.DataElementConnection != null)
                {
                    // Without data the box is emptied. With data, a single list value display
                    // shows the selected list item, otherwise the value, with default or user
                    // cues.
                    if (this.DataElementConnection.HasData)
                    {
                        if (IsSingleListValueDisplay)
                        {
                            this.Text = this.DataElementConnection.SelectedListItem;
                        }
                        else
                        {
                            this.Text = this.DataElementConnection.Value;
                        }

                        if (DataElementConnection.IsDefaultValue)
                        {
                            SetUICuesDefaultValue();
                        }
                        else
                        {
                            SetUICuesUserValue();
                        }
                    }
                    else
                    {
                        this.Text = "";
                    }
                }
                else
                {
                    this.Text = "";
                }
            }

            // Runs in both directions, so the stream button follows every value change.
            TransformToStreamsEditorButton();

            IgnoreTextChangedEvents = false;
        }

        /// <summary>
        /// Only adds error and warning adornments and never removes them here.
        /// </summary>
        public void UpdateAndDisplayAdornments()
        {
            if (this.DataElementConnection.HasErrors)
            {
                dash.ABPDDisplayModifier_Add(Adornments.Error);
            }

            if (this.DataElementConnection.HasWarnings)
            {
                dash.ABPDDisplayModifier_Add(Adornments.Warning);
            }
        }

        /// <summary>
        /// The element, page and row arguments are ignored, because this control shows a single
        /// row.
        /// </summary>
        public void ABPDDisplayModifier_Add(Adornments a, DataElement de, int nPageIndex, int nRowIndex)
        {
            dash.ABPDDisplayModifier_Add(a);
        }

        public void ABPDDisplayModifier_Remove(Adornments a, DataElement de, int nPageIndex, int nRowIndex)
        {
            dash.ABPDDisplayModifier_Remove(a);
        }

        public void ABPDDisplayModifier_Clear(DataElement de, int nPageIndex, int nRowIndex)
        {
            dash.ABPDDisplayModifier_Clear();
        }

        /// <summary>
        /// Notification from DataEntityBase.
        /// </summary>
        public void RETI_Notification_EditOccured()
        {
            this.DataElementConnection.SchemeNode.ABPDControlContainer().Notification_EditOccurred(this.DataElementConnection.SchemeNode);
        }

        /// <summary>
        /// When blocking is requested, command functions are blocked for the form validation and
        /// unblocked afterwards.
        /// </summary>
        public void RETI_Form_Perform_Validation(bool bBlockCommandFunctions)
        {
            if (bBlockCommandFunctions)
            {
                this.DataElementConnection.SchemeNode.ABPDControlContainer().BlockCommandFunctions = true;
            }

            this.DataElementConnection.SchemeNode.WPFForm().Form_Perform_Validation();

            if (bBlockCommandFunctions)
            {
                this.DataElementConnection.SchemeNode.ABPDControlContainer().BlockCommandFunctions = false;
            }
        }

        /// <summary>
        /// After a page change the box reloads from the element.
        /// </summary>
        public void PageController_IndexUpdate()
        {
            ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);
        }


        #endregion

        #region ABPDCommandControlInterface

        /// <summary>
        /// Sets the value of the textbox.  Returns true if it worked, false if no value was set because
        /// no valid items existed for it to be set to.
        /// </summary>
        public bool CCISetValue(string sNewValue)
        {
            // An element with no items gets nothing and returns false. Otherwise the value is
            // stored as a user value and shown.
            if (DataElementConnection.Count > 0)
            {
                if (IsSingleListValueDisplay)
                {
                    DataElementConnection.Value = sNewValue;
                }
                else
                {
                    DataElementConnection.Value = sNewValue;
                }
                // The box shows the new value, as a user value.
                DataElementConnection.IsUserValue = true;
                DataElementConnection.IsLoadedValue = false;
                DataElementConnection.IsDefaultValue = false;
                ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);

                return true;
            }

            return false;
        }

        public void CCISetExclusionList(List<string> lstExclusions)
        {
        }


        public bool CCIIsEnabled()
        {
            return tb.IsEnabled;
        }

        /// <summary>
        /// Enables only when the element's predicate is selected, otherwise leaves the state
        /// unchanged.
        /// </summary>
        public void CCISetToEnabled(DataElement de)
        {
            if (DataElementConnection.IsPredicateSelected)
            {
                tb.IsEnabled = true;
            }
        }

        public void CCISetToDisabled(DataElement de)
        {
            tb.IsEnabled = false;
        }

        public void CCISetSourceListDataElement(DataElement deTarget, DataElement deSourceList)
        {
            //Made for ABPDGridControl
        }

        public void CCISetMaximumNumberOfRows(string sMaximumNumberOfRows)
        {
            //Made for ABPDGridControl
        }

        public void CCISetMinimumNumberOfRows(string sMinimumNumberOfRows)
        {
            //Made for ABPDGridControl
        }

        /// <summary>
        /// Reports the element's item count and the row this box edits.
        /// </summary>
        public int CCIGetNumberOfRows()
        {
            return DataElementConnection.Count;
        }

        public int CCIGetCurrentIndex()
        {
            return EditViewIndex;       
        }

        #endregion

        public void SetInputValidation(string sField, string sType)
        {

        }

        ~ABPDTextBox()
        {
        }

        #region Unwinder
        /// <summary>
        /// Removes the control from a Grid, spatial layout panel or StackPanel parent, then drops
        /// its children. It unhooks the text box and button events, unwinds the range button and
        /// detaches the ItemDeleted handler. SchemeNode is cleared last, after that detach, and
        /// most members use it, so the control cannot be used afterwards.
        /// </summary>
        void ABPDUnwinder.Unwind()
        {
            if (this.Parent is Grid)
            {
                (this.Parent as Grid).Children.Remove(this);
            }
            else if (this.Parent is ABPDSpatialLayoutPanel)
            {
                (this.Parent as ABPDSpatialLayoutPanel).Children.Remove(this);
            }
            else if (this.Parent is StackPanel)
            {
                (this.Parent as StackPanel).Children.Remove(this);
            }

            this.Child = null;

            EditContainer = null;
            tb.ContextMenu = null;
            dash = null;


            wp.Children.Clear();
            wp = null;

            tb.GotFocus -= new System.Windows.RoutedEventHandler(Event_GotFocus);
            tb.LostFocus -= new System.Windows.RoutedEventHandler(Event_LostFocus);
            tb.TextChanged -= new TextChangedEventHandler(Event_TextChanged);
            tb.ToolTipOpening -= new System.Windows.Controls.ToolTipEventHandler(Event_ToolTipOpening);
            tb.PreviewKeyDown -= new System.Windows.Input.KeyEventHandler(Event_PreviewKeyDown);

            if (btn != null)
            {
                btn.Click -= new RoutedEventHandler(StreamsEditor_Click);
            }

            btn = null;
            tb = null;

            if (abpdrb != null)
            {
                abpdrb.Unwind();
            }

            abpdrb = null;

            this.Child = null;

            if (bStreamsEditor)
            {
                SchemeNode.DataElement.ItemDeleted -= StreamNameDeleted;
            }

            SchemeNode = null;

        }
        #endregion
    }
}
