using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.Operations.DynamicListManager;
using BelneLia.BatchPlus.ApplicationABPD;

namespace BelneLia.BatchPlus.DataAccessLayer
{
    /// <summary>
    /// Loads a step of a project into a DataOperation and saves its values back. Loading walks the
    /// operation type the way the form does, so every element the form looks up exists, each with its
    /// scheme node, group, predicate, page manager, unit partner and list; then the step's stored
    /// values and ranges are put into the elements.
    /// </summary>
    public class OperationsDataManager
    {
        private static OperationsDataManager odmSingleton = null;

        /// <summary>
        /// Returns the one data manager.
        /// </summary>
        public static OperationsDataManager GetOperationsDataManagerSingleton()
        {
            if (odmSingleton == null)
            {
                odmSingleton = new OperationsDataManager();
            }
            return odmSingleton;
        }

        /// <summary>
        /// The step's DataOperation with its stored values (flagged as loaded, or as default when they
        /// were stored as defaults) and ranges; null when the project has no such step or its
        /// operation type is unknown.
        /// </summary>
        public DataOperation LoadDataOperation(ABPDProjectNamesLocations pnl, long lStepID)
        {
            Project prj = Project.GetProject(pnl);
            DataRow drStep = null;
            foreach (DataRow dr in prj.Data.Tables["Step"].Rows)
            {
                if (IsStepRow(dr, lStepID))
                {
                    drStep = dr;
                }
            }
            if (drStep == null)
            {
                return null;
            }
            TypeOperation to = OperationsTypeManager.GetOperationsTypeManagerSingleton().GetOperationType(Read<int>(drStep, "OperationTypeID", -1));
            if (to == null)
            {
                return null;
            }

            DataOperation dop = new DataOperation(lStepID, to, pnl);
            DataOperationBuilder dob = new DataOperationBuilder(dop);
            dob.Build();

            foreach (DataRow dr in prj.Data.Tables["ElementValue"].Rows)
            {
                ulong ulKey = Convert.ToUInt64(Read<string>(dr, "EncodedKey", "0"), CultureInfo.InvariantCulture);
                if (!IsStepRow(dr, lStepID) || !dop.DataElements.ContainsKey(ulKey))
                {
                    continue;
                }
                DataElement de = dop.DataElements[ulKey];
                int nPage = Read<int>(dr, "PageIndex", 0);
                int nRow = Read<int>(dr, "RowIndex", 0);
                if (IsPagedElement(de))
                {
                    // Pages are appended through the page controller, as its Add button does.
                    if (de.PageManager.ManagerElement == null)
                    {
                        continue;
                    }
                    while (de.PageManager.PageCount <= nPage)
                    {
                        de.PageManager.ManagerElement.PageAppend();
                    }
                    de.PageManager.PageIndex = nPage;
                }
                // A column grows to the stored row (an element sharing its rows may already have
                // added it); any other element has exactly one row.
                while (de.IsColumn && de.Count <= nRow)
                {
                    de.Add();
                }
                if (nRow >= de.Count)
                {
                    continue;
                }
                de.RowIndex = nRow;
                de.Value = Read<string>(dr, "Value", null);
                bool bDefault = Read<bool>(dr, "IsDefaultValue", false);
                de.IsUserValue = false;
                de.IsDefaultValue = bDefault && de.Value != null;
                de.IsLoadedValue = !bDefault && de.Value != null;
                SetListItem(de, pnl, lStepID);
            }

            foreach (DataRow dr in prj.Data.Tables["Range"].Rows)
            {
                ulong ulKey = Convert.ToUInt64(Read<string>(dr, "EncodedKey", "0"), CultureInfo.InvariantCulture);
                if (!IsStepRow(dr, lStepID) || !dop.DataElements.ContainsKey(ulKey))
                {
                    continue;
                }
                DataElement de = dop.DataElements[ulKey];
                BPRange bpr = new BPRange(de.Key.GroupTypeID, de.Key.SubgroupIndex, de.Key.DataElementTypeID);
                bpr.RangeNameID = Read<int>(dr, "RangeNameID", 0);
                bpr.RangeName = Read<string>(dr, "RangeName", null);
                bpr.RangeFormat = Read<long>(dr, "RangeFormat", 0);
                bpr.LowValue = Read<double>(dr, "LowValue", 0);
                bpr.HighValue = Read<double>(dr, "HighValue", 0);
                bpr.LowUOM = Read<string>(dr, "LowUOM", null);
                bpr.HighUOM = Read<string>(dr, "HighUOM", null);
                if (!de.Ranges.ContainsKey(bpr.RangeNameID))
                {
                    de.Ranges.Add(bpr.RangeNameID, bpr);
                }
            }

            // Single-value fields with no stored value start from their default.
            DefaultValuesManager dvm = DefaultValuesManager.GetDefaultValuesManager(pnl);
            foreach (DataElement de in dop.DataElements.Values)
            {
                if (!de.IsColumn && !IsPagedElement(de) && de.Value == null)
                {
                    de.Value = dvm.GetDefaultValue(de, dop, pnl);
                    de.IsDefaultValue = de.Value != null;
                    SetListItem(de, pnl, lStepID);
                }
            }

            // Every cursor starts on the first page and row.
            foreach (DataElement de in dop.DataElements.Values)
            {
                if (IsPagedElement(de) && de.PageManager.PageCount > 0)
                {
                    de.PageManager.PageIndex = 0;
                }
                de.RowIndex = 0;
            }
            return dop;
        }

        /// <summary>
        /// Replaces the step's stored values and ranges with those of the DataOperation: every row of
        /// every page of every element, with its flags, and every range. False when the project file
        /// cannot be written.
        /// </summary>
        public bool SaveDataValues(DataOperation dop, ABPDProjectNamesLocations pnl)
        {
            Project prj = Project.GetProject(pnl);
            DataTable dtValues = prj.Data.Tables["ElementValue"];
            DataTable dtRanges = prj.Data.Tables["Range"];
            RemoveStepRows(dtValues, dop.StepID);
            RemoveStepRows(dtRanges, dop.StepID);

            foreach (KeyValuePair<ulong, DataElement> kv in dop.DataElements)
            {
                DataElement de = kv.Value;
                // An element is listed under both key forms; it is written once, under its full key.
                if (kv.Key != de.Key.EncodedKey)
                {
                    continue;
                }
                string sKey = kv.Key.ToString(CultureInfo.InvariantCulture);
                if (IsPagedElement(de))
                {
                    PageManager pm = de.PageManager;
                    int nOrigPageIndex = pm.PageIndex;
                    for (int nPage = 0; nPage < pm.PageCount; nPage++)
                    {
                        pm.PageIndex = nPage;
                        WriteRows(dtValues, dop.StepID, sKey, nPage, de);
                    }
                    if (pm.PageCount > 0)
                    {
                        pm.PageIndex = nOrigPageIndex;
                    }
                }
                else
                {
                    WriteRows(dtValues, dop.StepID, sKey, 0, de);
                }
                foreach (BPRange bpr in de.Ranges.Values)
                {
                    dtRanges.Rows.Add(dop.StepID, sKey, bpr.RangeNameID, bpr.RangeName, bpr.RangeFormat, bpr.LowValue, bpr.HighValue, bpr.LowUOM, bpr.HighUOM);
                }
            }
            if (!prj.Save())
            {
                return false;
            }
            // Saved user values now count as stored ones, so the close prompt sees no unsaved edit.
            foreach (DataElement de in dop.DataElements.Values)
            {
                DataElement deSaved = de;
                de.IterateItems(delegate
                {
                    if (deSaved.IsUserValue)
                    {
                        deSaved.IsUserValue = false;
                        deSaved.IsLoadedValue = true;
                    }
                });
            }
            return true;
        }

        /// <summary>
        /// A list field also gets the display text of its value, which grid cells show.
        /// </summary>
        private static void SetListItem(DataElement de, ABPDProjectNamesLocations pnl, long lStepID)
        {
            if (de.InternalListName != null && de.Value != null)
            {
                de.SelectedListItem = DynamicListManager.GetDynamicListManagerSingleton(pnl, lStepID).GetDisplayNameColumn(de.InternalListName, de.Value);
            }
        }

        private static void WriteRows(DataTable dtValues, long lStepID, string sKey, int nPage, DataElement de)
        {
            int nOrigRowIndex = de.RowIndex;
            for (int nRow = 0; nRow < de.Count; nRow++)
            {
                de.RowIndex = nRow;
                object oValue = de.Value == null ? (object)DBNull.Value : de.Value;
                dtValues.Rows.Add(lStepID, sKey, nPage, nRow, oValue, de.IsUserValue, de.IsLoadedValue, de.IsDefaultValue);
            }
            de.RowIndex = nOrigRowIndex;
        }

        /// <summary>
        /// Paged by a page manager; the page controller itself keeps one row per page, unpaged.
        /// </summary>
        private static bool IsPagedElement(DataElement de)
        {
            return de.IsPaged && !de.IsPageController && de.PageManager != null;
        }

        private static void RemoveStepRows(DataTable dt, long lStepID)
        {
            for (int i = dt.Rows.Count - 1; i >= 0; i--)
            {
                if (IsStepRow(dt.Rows[i], lStepID))
                {
                    dt.Rows.RemoveAt(i);
                }
            }
        }

        private static bool IsStepRow(DataRow dr, long lStepID)
        {
            return dr.RowState != DataRowState.Deleted && Read<long>(dr, "StepID", -1) == lStepID;
        }

        /// <summary>
        /// The column's value converted to T; tDefault when it is empty.
        /// </summary>
        private static T Read<T>(DataRow dr, string sColumn, T tDefault)
        {
            if (dr[sColumn] == DBNull.Value)
            {
                return tDefault;
            }
            return (T)Convert.ChangeType(dr[sColumn], typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Creates the elements of a DataOperation by walking its operation type as
        /// ClientWPFForm.Process_FormContent_* does: the same members, with the same group type and
        /// group index in each key.
        /// </summary>
        private class DataOperationBuilder
        {
            private DataOperation dop;
            private OperationsTypeManager otm = OperationsTypeManager.GetOperationsTypeManagerSingleton();
            private Dictionary<string, DataGroup> dicDataGroups = new Dictionary<string, DataGroup>();
            private Dictionary<string, PageManager> dicPageManagers = new Dictionary<string, PageManager>();

            public DataOperationBuilder(DataOperation dopArg)
            {
                dop = dopArg;
            }

            public void Build()
            {
                foreach (TypeSection ts in dop.OperationType.Sections)
                {
                    Scope sc = new Scope();
                    WalkGroups(ts.Members, sc);
                    if (ts.Subsections.Count == 0)
                    {
                        continue;
                    }
                    // The first subsection may name the element that stores the active subsection;
                    // the members of each subsection depend on it holding that subsection's value.
                    DataElement deSelector = null;
                    TypeSubsection tssFirst = ts.Subsections[0];
                    if (tssFirst.DataType != null)
                    {
                        deSelector = GetElement(tssFirst.DataType, otm.GetGroupType(tssFirst.GroupType), 0, sc);
                        deSelector.InternalListName = "InternalList:" + deSelector.Name;
                    }
                    foreach (TypeSubsection tss in ts.Subsections)
                    {
                        Scope scSubsection = sc;
                        if (deSelector != null)
                        {
                            scSubsection = sc.Chosen(deSelector, tss.Value);
                        }
                        WalkGroups(tss.Members, scSubsection);
                    }
                }
            }

            private void WalkGroups(IEnumerable<TypeMember> lstMembers, Scope sc)
            {
                foreach (TypeMember tm in lstMembers)
                {
                    if (tm.MemberType == "Group")
                    {
                        WalkGroup(tm, sc);
                    }
                    else if (tm.MemberType == "GroupSet")
                    {
                        WalkGroupSet(tm, sc);
                    }
                }
            }

            private void WalkGroup(TypeMember tmGroup, Scope sc)
            {
                TypeGroup tg = otm.GetGroupType(tmGroup.GroupType);
                if (tg.PagedBy != null)
                {
                    sc = sc.Copy();
                    sc.PagedBy = tg.PagedBy;
                }
                foreach (TypeMember tm in tg.Members)
                {
                    if (tm.MemberType == "Set")
                    {
                        WalkSet(tm, tmGroup, sc);
                    }
                    else if (tm.MemberType == "Group")
                    {
                        WalkGroup(tm, sc);
                    }
                    else
                    {
                        WalkElement(tm, tmGroup, sc);
                    }
                }
            }

            private void WalkGroupSet(TypeMember tmGroupSet, Scope sc)
            {
                TypeGroupSet tgs = otm.GetGroupSetType(tmGroupSet.GroupSetType);
                if (tgs.UIType == TypeUIs.MultipleTabGroup)
                {
                    // Radio tabs: one selection element; each tab's group depends on its value.
                    DataElement deSelection = GetElement(tgs.DataType, tgs, tmGroupSet.GroupIndex, sc);
                    Scope scTab = sc;
                    foreach (TypeMember tmTab in tgs.Members)
                    {
                        if (tmTab.UITypeInternal == TypeUIs.RadioButton)
                        {
                            scTab = sc.Chosen(deSelection, tmTab.Value);
                        }
                        if (tmTab.MemberType == "GroupSet")
                        {
                            WalkGroupSet(tmTab, scTab);
                        }
                        else if (tmTab.MemberType == "Group")
                        {
                            WalkGroup(tmTab, scTab);
                        }
                    }
                    return;
                }
                foreach (TypeMember tm in tgs.Members)
                {
                    // A non-zero group set index replaces the index of each member.
                    TypeMember tmLeader = tm;
                    if (tmGroupSet.GroupIndex != 0)
                    {
                        tmLeader = tm.CreateCopy();
                        tmLeader.GroupIndex = tmGroupSet.GroupIndex;
                    }
                    if (tm.MemberType == "Group")
                    {
                        WalkGroup(tmLeader, sc);
                    }
                    else if (tm.MemberType == "GroupSet")
                    {
                        WalkGroupSet(tmLeader, sc);
                    }
                }
            }

            private void WalkSet(TypeMember tmSet, TypeMember tmGroup, Scope sc)
            {
                TypeSet ts = otm.GetSetType(tmSet.SetType);
                TypeGroup tg = otm.GetGroupType(tmGroup.GroupType);
                if (ts.UIType == TypeUIs.EditableGrid || ts.UIType == TypeUIs.Comments || ts.UIType == TypeUIs.CommentLine)
                {
                    // Grid columns, the grid's detail fields and comment elements share one row space.
                    Scope scRows = sc.Copy();
                    scRows.Columns = new List<DataElement>();
                    foreach (TypeMember tm in ts.Members)
                    {
                        if (otm.GetDataElementType(tm.DataType) != null)
                        {
                            GetElement(tm.DataType, tg, tmGroup.GroupIndex, scRows);
                        }
                        else if (ts.UIType == TypeUIs.EditableGrid && tm.GroupSetType != null)
                        {
                            WalkGroupSet(tm, scRows);
                        }
                        else if (ts.UIType == TypeUIs.EditableGrid && tm.ReferenceElement != null)
                        {
                            WalkElement(tm, tmGroup, scRows);
                        }
                    }
                }
                else if (ts.UIType == TypeUIs.MultipleTabGroup)
                {
                    // A radio set: the elements and sets after a radio member depend on its value.
                    DataElement deTab = GetElement(ts.DataType, tg, tmGroup.GroupIndex, sc);
                    Scope scTab = sc;
                    foreach (TypeMember tmTab in ts.Members)
                    {
                        if (tmTab.UITypeInternal == TypeUIs.RadioButton)
                        {
                            scTab = sc.Chosen(deTab, tmTab.Value);
                        }
                        if (tmTab.MemberType == "Set")
                        {
                            WalkSet(tmTab, tmGroup, scTab);
                        }
                        else if (tmTab.UITypeInternal != TypeUIs.RadioButton)
                        {
                            WalkElement(tmTab, tmGroup, scTab);
                        }
                    }
                }
                else
                {
                    foreach (TypeMember tm in ts.Members)
                    {
                        if (tm.MemberType == "Set")
                        {
                            WalkSet(tm, tmGroup, sc);
                        }
                        else
                        {
                            WalkElement(tm, tmGroup, sc);
                        }
                    }
                }
            }

            private void WalkElement(TypeMember tm, TypeMember tmGroup, Scope sc)
            {
                TypeGroup tg = otm.GetGroupType(tmGroup.GroupType);
                if (tm.DataType != null)
                {
                    DataElement de = GetElement(tm.DataType, tg, tmGroup.GroupIndex, sc);
                    TypeUIElement tui = otm.GetUIElementType(tm.UITypeUserDefined);
                    if (tui != null && tui.Type == "PageController")
                    {
                        // One row per page; the second foreign key keeps one row per page too.
                        PageManager pm = GetPageManager(tg.PageManager != null ? tg.PageManager : de.Name);
                        de.IsColumn = true;
                        de.IsPageController = true;
                        pm.ManagerElement = de;
                        if (tm.DataTypeSecond != null)
                        {
                            GetElement(tm.DataTypeSecond, tg, tmGroup.GroupIndex, sc).IsColumn = true;
                        }
                    }
                }
                else if (tm.ReferenceElement != null)
                {
                    GetElement(tm.ReferenceElement, tg, tmGroup.GroupIndex, sc);
                }
            }

            /// <summary>
            /// The element of that data type in group tg at index nGroupIndex, created with its scheme
            /// node, data group, predicate, page manager, shared rows and unit partner when it does not
            /// exist yet.
            /// </summary>
            private DataElement GetElement(string sDataType, TypeGroup tg, int nGroupIndex, Scope sc)
            {
                TypeDataElement tde = otm.GetDataElementType(sDataType);
                Key k = new Key();
                k.OperationTypeID = dop.OperationID;
                k.GroupTypeID = tg.GroupID;
                k.GroupIndex = nGroupIndex;
                k.DataElementTypeID = tde.DataElementID;
                k.Type = tde.Type;
                if (dop.DataElements.ContainsKey(k.EncodedKey) && dop.DataElements[k.EncodedKey].Key.EncodedKey == k.EncodedKey)
                {
                    return dop.DataElements[k.EncodedKey];
                }

                DataElement de = new DataElement(k, tde.Name, tde.ValueType);
                if (sc.Columns != null)
                {
                    de.IsColumn = true;
                    sc.Columns.Add(de);
                    de.AssociatedElements = sc.Columns;
                }
                de.IsRequired = tde.Required;
                de.AffectsSimulation = tde.AffectsSimulation;
                de.TrueValue = tde.TrueValue;
                de.InternalListName = tde.ListName;
                de.MinimumValue = tde.Minimum;
                de.MaximumValue = tde.Maximum;

                string sGroupKey = tg.GroupID.ToString(CultureInfo.InvariantCulture) + ":" + nGroupIndex.ToString(CultureInfo.InvariantCulture);
                if (!dicDataGroups.ContainsKey(sGroupKey))
                {
                    dicDataGroups.Add(sGroupKey, new DataGroup(tg.GroupID, tg.Name));
                }
                dicDataGroups[sGroupKey].Add(de);

                if (sc.Predicate != null)
                {
                    de.Predicate = sc.Predicate;
                    de.PredicateValue = sc.PredicateValue;
                    if (!sc.Predicate.ConsequentElements.ContainsKey(sc.PredicateValue))
                    {
                        sc.Predicate.ConsequentElements.Add(sc.PredicateValue, new List<DataElement>());
                    }
                    sc.Predicate.ConsequentElements[sc.PredicateValue].Add(de);
                }
                if (sc.PagedBy != null)
                {
                    GetPageManager(sc.PagedBy).AddManagedElement(de);
                }

                SchemeNode sn = new SchemeNode();
                sn.DataElement = de;
                de.SchemeNode = sn;
                dop.AddDataElement(de);

                if (tde.UOMPartner != null)
                {
                    DataElement deUOM = GetElement(tde.UOMPartner, tg, nGroupIndex, sc);
                    de.AssociatedUOM = deUOM;
                    deUOM.AssociatedValue = de;
                }
                return de;
            }

            private PageManager GetPageManager(string sName)
            {
                if (!dicPageManagers.ContainsKey(sName))
                {
                    PageManager pm = new PageManager(sName);
                    dicPageManagers.Add(sName, pm);
                    dop.AddPageManager(pm);
                }
                return dicPageManagers[sName];
            }
        }

        /// <summary>
        /// What the elements created at one place of the walk share: the element and value that
        /// activate them, the row space of their grid or comment set, and the page manager that pages
        /// them.
        /// </summary>
        private class Scope
        {
            public DataElement Predicate;
            public string PredicateValue;
            public List<DataElement> Columns;
            public string PagedBy;

            public Scope Copy()
            {
                return (Scope)this.MemberwiseClone();
            }

            /// <summary>
            /// A copy in which the elements depend on dePredicate holding sValue.
            /// </summary>
            public Scope Chosen(DataElement dePredicate, string sValue)
            {
                Scope sc = Copy();
                sc.Predicate = dePredicate;
                sc.PredicateValue = sValue;
                return sc;
            }
        }
    }
}
