/*
 * A ribbon search panel over the form's scheme tree. When the input box gains focus, open edits on
 * the form are ended and the tree is walked to build a sorted map from a descriptive text to each
 * node. Each text holds group titles joined with "->", the element's name, its data-element type
 * in braces and its current values in brackets. Typing filters those texts by case-insensitive
 * substring. Double-clicking an entry opens the collapsed groups above the node, then scrolls its
 * control into view, marks it and focuses it. The map is rebuilt only on focus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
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
    public class ABPDRibbonSearchBox : Border, ABPDUnwinder
    {

        #region Instance variables
        BelneLia.BatchPlus.Operations.DynamicListManager.DynamicListManager dlm;
        private OperationsPropertiesManager opm = OperationsPropertiesManager.GetOperationsPropertiesManagerSingleton();
        /// <summary>
        /// Search text to scheme node. Texts are unique, and when two nodes produce the same text
        /// the first one added keeps it.
        /// </summary>
        private SortedList<string, SchemeNode> slde = new SortedList<string, SchemeNode>();
        private TextBox tbSearchInput = new TextBox();
        private ListBox lstbxDropDown = new ListBox();
        private SchemeNode Scheme { get; set; }
        private bool ShouldSearchValues { get; set; }
        private XamRibbon XamRibbon { get; set; }
        #endregion
        public ABPDRibbonSearchBox(XamRibbon xr, SchemeNode sn, BelneLia.BatchPlus.Operations.DynamicListManager.DynamicListManager dlmArg, bool bSearchValues)
            : base()
        {
            Scheme = sn;
            dlm = dlmArg;
            ShouldSearchValues = bSearchValues;
            XamRibbon = xr;
            //********Setup the search input box	  
            tbSearchInput.MinWidth = 200;
            tbSearchInput.MaxWidth = 200;
            tbSearchInput.MinHeight = 20;
            tbSearchInput.MaxHeight = 20;
            // The placeholder is set before the handlers are attached, so it triggers no
            // filtering; the focus handler clears it.
            tbSearchInput.Text = "{Enter Search Text Here}";
            tbSearchInput.TextChanged += new TextChangedEventHandler(Event_SearchInput_TextChanged);
            tbSearchInput.GotFocus += new RoutedEventHandler(Event_SearchInput_GotFocus);
            //Create the textblock to display the instructions to the user about how to use the search function
            TextBlock directions = new TextBlock();
            directions.MaxWidth = 200;
            directions.TextWrapping = TextWrapping.Wrap;
            directions.Inlines.Add(new Run("Type your search string above, at any time double click on any item in the list to the right to locate that item."));
            //Create the groupbox to contain the directions to make it pretty
            GroupBox directionsContainer = new GroupBox();
            directionsContainer.Content = directions;
            //Create the StackPanel to contain the searchbox and the instructions
            StackPanel searchboxContainer = new StackPanel();
            searchboxContainer.Orientation = Orientation.Vertical;
            searchboxContainer.Children.Add(tbSearchInput);
            searchboxContainer.Children.Add(directionsContainer);
            lstbxDropDown.MinWidth = 600;
            lstbxDropDown.MaxWidth = 600;
            lstbxDropDown.MinHeight = 65;
            lstbxDropDown.MaxHeight = 65;
            lstbxDropDown.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(Event_DropDown_MouseDoubleClick);
            StackPanel stackMainForSearchBox = new StackPanel();
            stackMainForSearchBox.Orientation = Orientation.Horizontal;
            stackMainForSearchBox.Children.Add(searchboxContainer);
            stackMainForSearchBox.Children.Add(lstbxDropDown);
            Child = stackMainForSearchBox;
            BorderBrush = ABPDMediaResources.scbBorder;
        }

        /// <summary>
        /// Reapplies the current filter to the existing map without rebuilding it.
        /// </summary>
        public void Reset()
        {
            Event_SearchInput_TextChanged(null, null);
        }

        private void Event_DropDown_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // List items are the key strings themselves, so the selection looks up the node
            // directly; with no selection the key is null and nothing happens.
            string key = (string)lstbxDropDown.SelectedItem;
            if (slde != null && key != null && this.slde.ContainsKey(key))
            {
                SchemeNode sn = this.slde[key];
                //Expand all Closed (IsCollapsed == true) containing Expanders
                //recursively from this node up to root IF it is an ABPDExpanderGroup (ABPDExpander.ABPDGroupProxy.Event_CollapsedRestore_CLick())

                Stack<ABPDGroupProxy> stackABPDGroupsToExpand = new Stack<ABPDGroupProxy>();
                // Nodes are pushed from the found node upward, so popping opens the outermost
                // group first: with A holding B holding the node and both collapsed, B is pushed,
                // then A, and A opens before B.
                SchemeNode snP = sn;
                while (snP != null)
                {
                    // Only group boxes can collapse; other controls, and nodes without a control,
                    // are passed over on the way to the root.
                    ABPDConvertableConfigurableGroupBox expander = snP.Control as ABPDConvertableConfigurableGroupBox;
                    if (expander != null)
                    {
                        if (expander.IsCollapsed)
                        {
                            stackABPDGroupsToExpand.Push(expander.ABPDGroupProxy);
                        }
                    }
                    snP = snP.Parent;
                }
                while (stackABPDGroupsToExpand.Count > 0)
                {
                    stackABPDGroupsToExpand.Pop().Event_CollapsedRestore_Click(null, null);
                }
                // The groups are opened even when the node itself has no control to focus.
                UIElement uie = sn.Control;
                if (uie != null)
                {
                    //It is a UIElement of some sort so focus on it
                    //Expand to get there and bring it into view for the ScrollViewer cases
                    ABPDUitlities.ExpandAndBringIntoView(sn);
                    ABPDUitlities.Display_SearchState(uie);
                    uie.Focus();
                }

            }
        }
        private void Event_SearchInput_GotFocus(object sender, RoutedEventArgs e) //refresh the list and all dropdown
        {
            ClientWPFForm cwpff = (ClientWPFForm)Scheme.Owner;
            // Edits still open on the form are ended before the node texts, which include current
            // values, are read.
            cwpff.EndEdits(null);
            if (this.tbSearchInput.Text == "{Enter Search Text Here}") this.tbSearchInput.Text = "";
            // The map is rebuilt from scratch on each focus, starting at the scheme root with no
            // group prefix.
            this.slde.Clear();
            AddNodes(this.Scheme, "");
            this.lstbxDropDown.Items.Clear();
            List<string> keys = new List<string>();
            keys.AddRange(slde.Keys);
            keys.Sort(SortHelper.Compare);
            foreach (string key in keys)
            {
                ListBoxItem lbi = new ListBoxItem();
                lbi.Content = key;
                lbi.ToolTip = key;
                if (IsSearchable(this.slde[key]))
                {
                    lstbxDropDown.Items.Add(key);
                }
            }
            // The filter step clears the list just built and refills it in the same sorted order.
            Event_SearchInput_TextChanged(null, null);
        }

        /// <summary>
        /// Lists every key that contains the typed text, ignoring case and skipping nodes
        /// IsSearchable rejects, in SortHelper.Compare order rather than the SortedList's own
        /// order; empty text matches all keys. Sender and arguments are not read, which lets Reset
        /// and the focus handler call it with nulls.
        /// </summary>
        private void Event_SearchInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            lstbxDropDown.Items.Clear();
            string sSearchText = tbSearchInput.Text;
            List<string> lstKeys = new List<string>(this.slde.Keys);
            lstKeys.Sort(SortHelper.Compare);
            foreach (string key in lstKeys)
            {
                if (key.ToLower().Contains(sSearchText.ToLower()) && this.IsSearchable(this.slde[key]))
                {
                    lstbxDropDown.Items.Add(key);
                }
            }
            // Puts the caret at the end of the text with nothing selected.
            tbSearchInput.Select(sSearchText.Length, 0);
        }

        /// <summary>
        /// Walks a node's children depth-first. A Group or GroupSet child with a titled group box
        /// adds "Title-&gt;" to the prefix of itself and its descendants, while its siblings keep
        /// the incoming prefix. Set children go to AddNodes_ProcessSet, and other children with
        /// children are recursed into. Only Element:Label nodes become entries here: a label "Rate"
        /// under groups "Feed" and "Options" gives an entry starting "Feed-&gt;Options-&gt;Rate".
        /// </summary>
        private void AddNodes(SchemeNode snStart, string sGroupLeaderStart)
        {
            foreach (SchemeNode sn in snStart.Children)
            {
                string sGroupLeader = sGroupLeaderStart;
                if ((sn.Type != null && sn.Type == "Group")
                  || (sn.Type == "GroupSet")
                  || (sn.Type == "GroupSet:RadioSelection"))
                {
                    ABPDConvertableConfigurableGroupBox groupbox = sn.Control as ABPDConvertableConfigurableGroupBox;
                    if (groupbox != null && groupbox.Title != "")
                    {
                        sGroupLeader += groupbox.Title + "->";
                    }
                }
                if (sn.Children.Count > 0)
                {
                    if (sn.Type.StartsWith("Set"))
                    {
                        AddNodes_ProcessSet(sn, sGroupLeader);
                    }
                    else
                    {
                        AddNodes(sn, sGroupLeader);
                    }
                }
                if (sn.Type == "Element:Label")
                {
                    string sDataElementName = AddNodes_CreateTextualElement(sn, sGroupLeader);
                    AddNodes_AddListEntry(sGroupLeader + sDataElementName, sn);
                }
            }
        }

        /// <summary>
        /// Turns each child of a set, except children named "Indent", into entries. A child of type
        /// Group replaces the inherited prefix with its own name and " : ", while other children
        /// keep the inherited one. GroupSet children with children go back through AddNodes, other
        /// children with children become one entry joining their descendants' texts, and childless
        /// children become an entry only when they have a name.
        /// </summary>
        private void AddNodes_ProcessSet(SchemeNode snStart, string sGroupLeaderStart)
        {
            foreach (SchemeNode sn in snStart.Children)
            {
                string sGroupLeader = sn.Name;
                if (sn.Name != "Indent")
                {
                    string sTemp = sGroupLeaderStart;
                    if (sn.Type != null && sn.Type == "Group")
                    {
                        sTemp = sGroupLeader + " : ";
                    }
                    if (sn.Children.Count > 0)
                    {
                        if (sn.Type.StartsWith("GroupSet"))
                        {
                            AddNodes(sn, sTemp);
                        }
                        else
                        {
                            string sDataElementName = AddNodes_CreateTextualSet(sn, sTemp);
                            AddNodes_AddListEntry(sTemp + sDataElementName, sn);
                        }
                    }
                    else if (sGroupLeader != null && sGroupLeader != "")
                    {
                        string sDataElementName = AddNodes_CreateTextualSet(sn, sTemp);
                        AddNodes_AddListEntry(sTemp + sDataElementName, sn);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one text for a set. A RadioChoice node contributes its own name, then the texts
        /// of all children are joined, recursing into nested Set and RadioChoice nodes. A node
        /// without children gives just its own element text.
        /// </summary>
        private string AddNodes_CreateTextualSet(SchemeNode snStart, string sGroupLeader)
        {
            string sDataElements = "";
            if (snStart.Type.StartsWith("RadioChoice"))
            {
                sDataElements += snStart.Name;
            }
            if (snStart.Children.Count > 0)
            {
                foreach (SchemeNode sn in snStart.Children)
                {
                    if (sn.Type != null && (sn.Type.StartsWith("Set") || sn.Type.StartsWith("RadioChoice")))
                    {
                        sDataElements += AddNodes_CreateTextualSet(sn, sGroupLeader);
                    }
                    else
                    {
                        sDataElements += AddNodes_CreateTextualElement(sn, sGroupLeader);
                    }
                }
            }
            else
            {
                sDataElements = AddNodes_CreateTextualElement(snStart, sGroupLeader);
            }
            return sDataElements;
        }


        /// <summary>
        /// Builds a node's text: a label's name, then for a data element its type display name in
        /// braces, then a checkbox's or radio choice's name right after the braces with no space,
        /// then the stored values, each in brackets. A checkbox named Heat thus gives its type in
        /// braces followed directly by Heat, then its values.
        /// </summary>
        private string AddNodes_CreateTextualElement(SchemeNode sn, string sGroupLeader)
        {
            string sRetvalue = "";
			string typeDataElementName = "";
			if(sn.Type == "Element:Label"){
				sRetvalue += sn.Name;
			} 
            DataElement de = sn.DataElement;
            if (de != null)
            {
                // The page and row cursor is put back afterwards, so the form keeps its shown position.
                int nOldRowIndex = de.RowIndex;
                int nOldPageIndex = de.IsPaged ? de.PageManager.PageIndex : 0;
                typeDataElementName = " {" + opm.GetDataElementDisplayName(de.Key.EncodedKeySegmentType) + "}";
                sRetvalue += typeDataElementName;
				if(sn.Type != null && sn.Type.StartsWith("Element:Checkbox")) {
					sRetvalue += sn.Name;
				}
				if(sn.Type != null && sn.Type.StartsWith("RadioChoice")) {
					sRetvalue += sn.Name;
				}
                // Paged elements are read page by page: column elements add every row up to the
                // page size that has data, and other paged elements add only row 0 of each page.
                // Rows without data add nothing on this path.
                if (de.IsPaged)
                {
                    for (int p = 0; p < de.PageManager.PageCount; p++)
                    {
                        de.PageManager.PageIndex = p;
                        if (de.IsColumn)
                        {
                            for (int i = 0; i < de.PageManager.PageSize; i++)
                            {
                                de.RowIndex = i;
                                if (de.HasData)
                                {
                                    if (de.InternalListName != null)
                                    {
                                        // Elements bound to an internal list show the selected
                                        // list item instead of the raw value.
                                        sRetvalue += " [" + de.SelectedListItem + "]";
                                    }
                                    else
                                    {
                                        sRetvalue += " [" + de.Value + "]";
                                    }
                                }
                            }
                        }
                        else
                        {
                            de.RowIndex = 0; //for Regular Dynamic Lists
                            if (de.HasData)
                            {
                                if (de.InternalListName != null)
                                {
                                    sRetvalue += " [" + de.SelectedListItem + "]";
                                }
                                else
                                {
                                    sRetvalue += " [" + de.Value + "]";
                                }
                            }
                        }
                    }
                }
                else
                {
                 //for Static Lists (not Dynamic, Paged, and Columns)
                    for (int i = 0; i < de.Count; i++)
                    {
                        de.RowIndex = i;
                        if (de.HasData)
                        {
                            if (de.InternalListName != null)
                            {
                                sRetvalue += " [" + de.SelectedListItem + "]";
                            }
                            else
                            {
                                sRetvalue += " [" + de.Value + "]";
                            }
                        }
                        else
                        {
                            // A non-paged row without data still adds " []", so three rows holding
                            // 1, nothing and 3 give " [1] [] [3]".
                            sRetvalue += " []";
                        }

                    }
                }
                if (de.IsPaged) de.PageManager.PageIndex = nOldPageIndex;
                de.RowIndex = nOldRowIndex;
            }
            return sRetvalue;
        }
        /// <summary>
        /// Adds an entry unless the text is null or already present, so the earlier node keeps a
        /// shared text.
        /// </summary>
        private void AddNodes_AddListEntry(string sText, SchemeNode sn)
        {
            if (sText != null)
            {
                if (!this.slde.ContainsKey(sText))
                {
                    if (!this.slde.ContainsKey(sText))
                    {
                        this.slde.Add(sText, sn);
                    }
                }
            }
        }
        /// <summary>
        /// Every non-null node counts as searchable, including nodes without a data element, except
        /// one whose data element is named "CommentRTF".
        /// </summary>
        private bool IsSearchable(SchemeNode node)
        {
            if (node == null) return false;
            if (node.DataElement == null
                || (node.DataElement != null && node.DataElement.Name != "CommentRTF"))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Releases the scheme and clears the map; the focus handler reads Scheme and needs it set,
        /// so the panel is not used after this.
        /// </summary>
        public void Unwind()
        {
            Scheme = null;
            this.slde.Clear();
            this.Child = null;
        }

    }
}
