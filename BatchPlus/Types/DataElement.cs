using System;
using System.Collections.Generic;
using System.Globalization;
using BelneLia.BatchPlus.Operations.Commands;
using BelneLia.BatchPlus.Utility;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// One field of an operation. It holds one value per row, and when paged one set of rows per
    /// page. RowIndex (and for a paged element PageManager.PageIndex) selects the row that Value,
    /// the flags and the messages read and write.
    /// A column element (IsColumn), and the page-controller element whose rows are the pages,
    /// hold 0..n rows per page; every other element has exactly one row per page, which every
    /// RowIndex reaches.
    /// </summary>
    public class DataElement : DataEntityBase
    {
        /// <summary>
        /// The key under which ValidateValue records its own messages.
        /// </summary>
        private const string sValidationKey = "DataElementValidation";

        /// <summary>
        /// The value a check box stores when it is unchecked.
        /// </summary>
        private const string sCheckBoxFalse = "{CheckBoxFalse}";

        private List<PageData> lstPages = new List<PageData>();
        private bool bIsPaged;
        private List<DataElement> lstAssociatedElements = new List<DataElement>();

        /// <summary>
        /// A new element with one empty page.
        /// </summary>
        public DataElement(Key key, string sName, TypeValues tvType)
        {
            Key = key;
            Name = sName;
            Type = tvType;
            DataElementID = key.DataElementTypeID;
            IsToBeValidated = true;
            ConsequentElements = new Dictionary<string, List<DataElement>>();
            Ranges = new Dictionary<int, BPRange>();
            lstPages.Add(new PageData());
        }

        public string Name { get; private set; }

        public int DataElementID { get; private set; }

        public Key Key { get; private set; }

        public TypeValues Type { get; private set; }

        public DataGroup DataGroup { get; set; }

        /// <summary>
        /// The current row's value as internal-format text; null when there is none (also for a
        /// row that does not exist). Writing a value to a missing row of a column creates the rows
        /// up to it.
        /// </summary>
        public string Value
        {
            get
            {
                RowData rd = GetRow(false);
                return (rd == null) ? null : rd.Value;
            }
            set
            {
                RowData rd = GetRow(value != null);
                if (rd != null)
                {
                    rd.Value = value;
                }
            }
        }

        /// <summary>
        /// The row cursor. Any number is accepted; a row that does not exist reads as empty.
        /// </summary>
        public int RowIndex { get; set; }

        /// <summary>
        /// The number of rows on the current page (1 for an element that is not a column, 0 when
        /// the current page does not exist).
        /// </summary>
        public int Count
        {
            get
            {
                PageData pd = CurrentPage;
                if (pd == null)
                {
                    return 0;
                }
                return IsMultiRow ? pd.lstRows.Count : 1;
            }
        }

        public bool IsUserValue
        {
            get
            {
                RowData rd = GetRow(false);
                return (rd != null) && rd.bIsUserValue;
            }
            set
            {
                RowData rd = GetRow(value);
                if (rd != null)
                {
                    rd.bIsUserValue = value;
                }
            }
        }

        public bool IsLoadedValue
        {
            get
            {
                RowData rd = GetRow(false);
                return (rd != null) && rd.bIsLoadedValue;
            }
            set
            {
                RowData rd = GetRow(value);
                if (rd != null)
                {
                    rd.bIsLoadedValue = value;
                }
            }
        }

        public bool IsDefaultValue
        {
            get
            {
                RowData rd = GetRow(false);
                return (rd != null) && rd.bIsDefaultValue;
            }
            set
            {
                RowData rd = GetRow(value);
                if (rd != null)
                {
                    rd.bIsDefaultValue = value;
                }
            }
        }

        public string InternalListName { get; set; }

        /// <summary>
        /// The display text of the list entry of the current row's value.
        /// </summary>
        public string SelectedListItem
        {
            get
            {
                RowData rd = GetRow(false);
                return (rd == null) ? null : rd.SelectedListItem;
            }
            set
            {
                RowData rd = GetRow(value != null);
                if (rd != null)
                {
                    rd.SelectedListItem = value;
                }
            }
        }

        /// <summary>
        /// The current row holds a meaningful value: not empty or blank, not the unchecked value
        /// of a check box, and not the bare rich-text header an emptied comment keeps (such a row
        /// has none of the value flags set).
        /// </summary>
        public bool HasData
        {
            get
            {
                RowData rd = GetRow(false);
                if (rd == null || string.IsNullOrEmpty(rd.Value) || rd.Value.Trim().Length == 0)
                {
                    return false;
                }
                if (rd.Value == sCheckBoxFalse)
                {
                    return false;
                }
                if (rd.Value.StartsWith("{\\rtf", StringComparison.Ordinal))
                {
                    // Rich text counts as data only when it holds some text.
                    string sRtf = rd.Value;
                    string sText = "";
                    return General.RtfToText(ref sRtf, ref sText) && sText.Trim().Length > 0;
                }
                return true;
            }
        }

        public bool HasErrors
        {
            get
            {
                return ErrorMessages_Count() > 0;
            }
        }

        public bool HasWarnings
        {
            get
            {
                return WarningMessages_Count() > 0;
            }
        }

        /// <summary>
        /// The element is paged by its PageManager (PageManager.AddManagedElement makes it so).
        /// </summary>
        public bool IsPaged
        {
            get
            {
                return bIsPaged && PageManager != null;
            }
        }

        public bool IsColumn { get; set; }

        public bool IsPageController { get; set; }

        public PageManager PageManager { get; set; }

        public int ColumnIndex { get; set; }

        public bool IsReadOnly { get; set; }

        public bool IsStreamEditor { get; set; }

        /// <summary>
        /// False excludes the element from the value checks of ValidateValue.
        /// </summary>
        public bool IsToBeValidated { get; set; }

        public bool IsRequired { get; set; }

        /// <summary>
        /// The value of Predicate (on its current row) that activates this element.
        /// </summary>
        public string PredicateValue { get; set; }

        /// <summary>
        /// Optional numeric lower bound (internal culture) checked by ValidateValue; null = none.
        /// </summary>
        public string MinimumValue { get; set; }

        /// <summary>
        /// Optional numeric upper bound (internal culture) checked by ValidateValue; null = none.
        /// </summary>
        public string MaximumValue { get; set; }

        /// <summary>
        /// True when the element has no predicate or its predicate holds PredicateValue.
        /// </summary>
        public bool IsPredicateSelected
        {
            get
            {
                return (Predicate == null) || (Predicate.Value == PredicateValue);
            }
        }

        /// <summary>
        /// True when every predicate up the chain is selected.
        /// </summary>
        public bool AllPredicatesSelected
        {
            get
            {
                DataElement de = this;
                // The depth limit stops a chain that loops back on itself.
                for (int nDepth = 0; de != null && nDepth < 64; nDepth++)
                {
                    if (!de.IsPredicateSelected)
                    {
                        return false;
                    }
                    de = de.Predicate;
                }
                return true;
            }
        }

        /// <summary>
        /// Marks the current row's errors as listed in the current roll call.
        /// </summary>
        public bool ErrorsProcessed
        {
            get
            {
                RowMessages rm = GetMessages(false);
                return (rm != null) && rm.bErrorsProcessed;
            }
            set
            {
                RowMessages rm = GetMessages(value);
                if (rm != null)
                {
                    rm.bErrorsProcessed = value;
                }
            }
        }

        public string AffectsSimulation { get; set; }

        public string TrueValue { get; set; }

        public DataElement AssociatedUOM { get; set; }

        public DataElement AssociatedValue { get; set; }

        public DataElement Predicate { get; set; }

        /// <summary>
        /// The elements that share this element's rows (the other columns of a grid, the other
        /// comment elements). Never null.
        /// </summary>
        public List<DataElement> AssociatedElements
        {
            get
            {
                return lstAssociatedElements;
            }
            set
            {
                lstAssociatedElements = (value == null) ? new List<DataElement>() : value;
            }
        }

        /// <summary>
        /// Selection value to the elements that value activates.
        /// </summary>
        public Dictionary<string, List<DataElement>> ConsequentElements { get; private set; }

        /// <summary>
        /// The ranges of the element, keyed by RangeNameID.
        /// </summary>
        public Dictionary<int, BPRange> Ranges { get; private set; }

        /// <summary>
        /// Raised with the value of each non-empty row that Delete, DeleteRow or PageDelete removes.
        /// </summary>
        public event Action<string> ItemDeleted;

        /// <summary>
        /// Checks the current row and records the result under the element's own key, replacing
        /// what it recorded before: a value that is not a number (internal culture) for a NUMERIC
        /// or Critical element and a value beyond MinimumValue/MaximumValue are errors; a value
        /// outside one of the Ranges is a warning. Empty values are left to the required check.
        /// </summary>
        public void ValidateValue()
        {
            RowMessages rm = GetMessages(false);
            if (rm != null)
            {
                rm.lstErrors.RemoveAll(delegate(DataElementError dee) { return dee.ErrorKey == sValidationKey; });
                rm.lstWarnings.RemoveAll(delegate(DataElementWarning dew) { return dew.WarningKey == sValidationKey; });
            }
            string sValue = Value;
            if (!IsToBeValidated || sValue == null || sValue.Trim().Length == 0)
            {
                return;
            }

            double dValue;
            bool bIsNumber = TryParseInternal(sValue, out dValue);
            if (!bIsNumber)
            {
                if (Type == TypeValues.NUMERIC || Type == TypeValues.Critical)
                {
                    AddError(sValidationKey, CommandEvents.OnEditValueChanged, "Only numeric values may be specified.");
                }
                return;
            }

            double dBound;
            if (TryParseInternal(MinimumValue, out dBound) && dValue < dBound)
            {
                AddError(sValidationKey, CommandEvents.OnEditValueChanged, "The value must not be less than " + FormatNumber(dBound) + ".");
            }
            if (TryParseInternal(MaximumValue, out dBound) && dValue > dBound)
            {
                AddError(sValidationKey, CommandEvents.OnEditValueChanged, "The value must not be more than " + FormatNumber(dBound) + ".");
            }

            foreach (BPRange bpr in Ranges.Values)
            {
                string sViolation = GetRangeViolation(bpr, dValue);
                if (sViolation != null)
                {
                    AddWarning(sValidationKey, "The value " + FormatNumber(dValue) + " is outside the range '" + bpr.RangeName + "': " + sViolation + ".");
                }
            }
        }

        /// <summary>
        /// The current value as a whole number, or null when it is not one.
        /// </summary>
        public long? GetValueLong()
        {
            string sValue = Value;
            if (sValue == null)
            {
                return null;
            }
            long lValue;
            if (long.TryParse(sValue.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out lValue))
            {
                return lValue;
            }
            double dValue;
            if (TryParseInternal(sValue, out dValue) && dValue == Math.Floor(dValue) && Math.Abs(dValue) < 9.0e18)
            {
                return (long)dValue;
            }
            return null;
        }

        /// <summary>
        /// Calls the action once for every row of every page with the cursors on that row; the
        /// cursors are restored afterwards.
        /// </summary>
        public void IterateItems(Action a)
        {
            VisitRows(delegate()
            {
                a();
                return true;
            }, true);
        }

        /// <summary>
        /// Moves this element and its associated elements to the row.
        /// </summary>
        public void SetAssociatedIndex(int nRow)
        {
            RowIndex = nRow;
            foreach (DataElement de in lstAssociatedElements)
            {
                de.RowIndex = nRow;
            }
        }

        /// <summary>
        /// Whether the current row can be deleted: the element holds rows and the row exists.
        /// </summary>
        public bool CanDeleteRow()
        {
            return IsMultiRow && RowIndex >= 0 && RowIndex < Count;
        }

        /// <summary>
        /// Deletes the current row in this element and in its associated elements.
        /// </summary>
        public void DeleteRow()
        {
            int nRow = RowIndex;
            DeleteRowAt(nRow);
            foreach (DataElement de in lstAssociatedElements)
            {
                if (de != this)
                {
                    de.DeleteRowAt(nRow);
                }
            }
        }

        /// <summary>
        /// Deletes the row at RowIndex in this element only (clears it when the element has only
        /// its one row).
        /// </summary>
        public void Delete()
        {
            DeleteRowAt(RowIndex);
        }

        /// <summary>
        /// Appends an empty row to the current page and gives the associated elements as many
        /// rows, so the rows of a grid stay in step. An element that is not a column keeps its one
        /// row.
        /// </summary>
        public void Add()
        {
            PageData pd = CurrentPage;
            if (!IsMultiRow || pd == null)
            {
                return;
            }
            pd.lstRows.Add(new RowData());
            foreach (DataElement de in lstAssociatedElements)
            {
                if (de != this)
                {
                    de.PadRows(pd.lstRows.Count);
                }
            }
        }

        /// <summary>
        /// Appends an empty page to every element of the same PageManager (to this element alone
        /// when it has no PageManager).
        /// </summary>
        public void PageAppend()
        {
            if (PageManager != null)
            {
                PageManager.AppendPage();
            }
            else
            {
                lstPages.Add(new PageData());
            }
        }

        /// <summary>
        /// Deletes the page PageManager.PageIndex in every element of the PageManager.
        /// </summary>
        public void PageDelete()
        {
            if (PageManager != null)
            {
                PageManager.DeleteCurrentPage();
            }
        }

        /// <summary>
        /// Removes the current row's errors recorded under that key and event.
        /// </summary>
        public void ErrorMessages_Clear(string sKey, CommandEvents ce)
        {
            RowMessages rm = GetMessages(false);
            if (rm != null)
            {
                rm.lstErrors.RemoveAll(delegate(DataElementError dee) { return dee.ErrorKey == sKey && dee.Event == ce; });
            }
        }

        /// <summary>
        /// Records an error for the current row (once: the same key, event and text are not added
        /// twice).
        /// </summary>
        public void ErrorMessages_Add(string sKey, CommandEvents ce, string sMessage)
        {
            AddError(sKey, ce, sMessage);
        }

        /// <summary>
        /// The same as ErrorMessages_Add (used by the page controller).
        /// </summary>
        public void ErrorMessages_AddCore(string sKey, CommandEvents ce, string sMessage)
        {
            AddError(sKey, ce, sMessage);
        }

        public int ErrorMessages_Count()
        {
            RowMessages rm = GetMessages(false);
            return (rm == null) ? 0 : rm.lstErrors.Count;
        }

        /// <summary>
        /// The number of the current row's errors recorded under that key.
        /// </summary>
        public int ErrorMessages_Count(string sErrorID)
        {
            int nCount = 0;
            RowMessages rm = GetMessages(false);
            if (rm != null)
            {
                foreach (DataElementError dee in rm.lstErrors)
                {
                    if (dee.ErrorKey == sErrorID)
                    {
                        nCount++;
                    }
                }
            }
            return nCount;
        }

        public int WarningMessages_Count()
        {
            RowMessages rm = GetMessages(false);
            return (rm == null) ? 0 : rm.lstWarnings.Count;
        }

        /// <summary>
        /// A copy of the current row's errors.
        /// </summary>
        public IEnumerable<DataElementError> ErrorMessages_Messages()
        {
            RowMessages rm = GetMessages(false);
            return (rm == null) ? new List<DataElementError>() : new List<DataElementError>(rm.lstErrors);
        }

        /// <summary>
        /// A copy of the current row's warnings.
        /// </summary>
        public IEnumerable<DataElementWarning> WarningMessages_Messages()
        {
            RowMessages rm = GetMessages(false);
            return (rm == null) ? new List<DataElementWarning>() : new List<DataElementWarning>(rm.lstWarnings);
        }

        #region Pages and rows (internal)

        /// <summary>
        /// Makes the element paged, with nPageCount pages (existing pages are kept).
        /// </summary>
        internal void SetPaged(int nPageCount)
        {
            bIsPaged = true;
            while (lstPages.Count > nPageCount)
            {
                lstPages.RemoveAt(lstPages.Count - 1);
            }
            while (lstPages.Count < nPageCount)
            {
                lstPages.Add(new PageData());
            }
        }

        internal void AppendOwnPage()
        {
            lstPages.Add(new PageData());
        }

        internal void DeleteOwnPage(int nPageIndex)
        {
            if (nPageIndex < 0 || nPageIndex >= lstPages.Count)
            {
                return;
            }
            PageData pd = lstPages[nPageIndex];
            lstPages.RemoveAt(nPageIndex);
            foreach (RowData rd in pd.lstRows)
            {
                RaiseItemDeleted(rd.Value);
            }
        }

        /// <summary>
        /// The largest row count of any page (0 for an element that is not a column).
        /// </summary>
        internal int GetMaximumPageRowCount()
        {
            int nMaximum = 0;
            if (IsMultiRow)
            {
                foreach (PageData pd in lstPages)
                {
                    nMaximum = Math.Max(nMaximum, pd.lstRows.Count);
                }
            }
            return nMaximum;
        }

        /// <summary>
        /// Visits every row of every page with the cursors on it until the visitor returns false.
        /// Returns false when the visitor stopped; with bRestore the cursors are put back either
        /// way, otherwise a stop leaves them on the row where the visitor stopped.
        /// </summary>
        internal bool VisitRows(Func<bool> fnVisit, bool bRestore)
        {
            int nOriginalRowIndex = RowIndex;
            bool bCompleted = true;
            if (IsPaged)
            {
                int nOriginalPageIndex = PageManager.PageIndex;
                for (int nPageIndex = 0; bCompleted && nPageIndex < PageManager.PageCount; nPageIndex++)
                {
                    PageManager.PageIndex = nPageIndex;
                    bCompleted = VisitPageRows(fnVisit);
                }
                if (bCompleted || bRestore)
                {
                    PageManager.PageIndex = nOriginalPageIndex;
                }
            }
            else
            {
                bCompleted = VisitPageRows(fnVisit);
            }
            if (bCompleted || bRestore)
            {
                RowIndex = nOriginalRowIndex;
            }
            return bCompleted;
        }

        private bool VisitPageRows(Func<bool> fnVisit)
        {
            for (int nRowIndex = 0; nRowIndex < Count; nRowIndex++)
            {
                RowIndex = nRowIndex;
                if (!fnVisit())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Deletes a row of the current page with its messages; an element that is not a column
        /// clears its one row instead.
        /// </summary>
        private void DeleteRowAt(int nRow)
        {
            PageData pd = CurrentPage;
            if (pd == null || nRow < 0)
            {
                return;
            }
            string sDeletedValue = null;
            if (!IsMultiRow)
            {
                if (pd.lstRows.Count > 0)
                {
                    sDeletedValue = pd.lstRows[0].Value;
                    pd.lstRows.Clear();
                }
                pd.dicMessages.Clear();
            }
            else
            {
                if (nRow >= pd.lstRows.Count)
                {
                    return;
                }
                sDeletedValue = pd.lstRows[nRow].Value;
                pd.lstRows.RemoveAt(nRow);

                // The messages of later rows move up with their rows.
                Dictionary<int, RowMessages> dicMoved = new Dictionary<int, RowMessages>();
                foreach (KeyValuePair<int, RowMessages> kvp in pd.dicMessages)
                {
                    if (kvp.Key < nRow)
                    {
                        dicMoved[kvp.Key] = kvp.Value;
                    }
                    else if (kvp.Key > nRow)
                    {
                        dicMoved[kvp.Key - 1] = kvp.Value;
                    }
                }
                pd.dicMessages = dicMoved;

                if (RowIndex >= pd.lstRows.Count)
                {
                    RowIndex = Math.Max(0, pd.lstRows.Count - 1);
                }
            }
            RaiseItemDeleted(sDeletedValue);
        }

        private void PadRows(int nRowCount)
        {
            PageData pd = CurrentPage;
            if (!IsMultiRow || pd == null)
            {
                return;
            }
            while (pd.lstRows.Count < nRowCount)
            {
                pd.lstRows.Add(new RowData());
            }
        }

        private void RaiseItemDeleted(string sValue)
        {
            Action<string> aHandler = ItemDeleted;
            if (aHandler != null && !string.IsNullOrEmpty(sValue))
            {
                aHandler(sValue);
            }
        }

        /// <summary>
        /// Column elements and the page-controller element hold any number of rows per page.
        /// </summary>
        private bool IsMultiRow
        {
            get
            {
                return IsColumn || IsPageController || (PageManager != null && PageManager.ManagerElement == this);
            }
        }

        /// <summary>
        /// The page the cursors point at; null when a paged element has no such page.
        /// </summary>
        private PageData CurrentPage
        {
            get
            {
                int nPageIndex = IsPaged ? PageManager.PageIndex : 0;
                if (nPageIndex < 0 || nPageIndex >= lstPages.Count)
                {
                    return null;
                }
                return lstPages[nPageIndex];
            }
        }

        /// <summary>
        /// The row the cursors point at. With bCreate a missing row is created (for a column, with
        /// the rows before it).
        /// </summary>
        private RowData GetRow(bool bCreate)
        {
            PageData pd = CurrentPage;
            int nRow = IsMultiRow ? RowIndex : 0;
            if (pd == null || nRow < 0)
            {
                return null;
            }
            if (nRow >= pd.lstRows.Count)
            {
                if (!bCreate)
                {
                    return null;
                }
                while (pd.lstRows.Count <= nRow)
                {
                    pd.lstRows.Add(new RowData());
                }
            }
            return pd.lstRows[nRow];
        }

        /// <summary>
        /// The messages of the row the cursors point at; they are kept even for a row that does
        /// not exist (an empty grid still reports its errors).
        /// </summary>
        private RowMessages GetMessages(bool bCreate)
        {
            PageData pd = CurrentPage;
            int nRow = IsMultiRow ? RowIndex : 0;
            if (pd == null)
            {
                return null;
            }
            RowMessages rm;
            if (!pd.dicMessages.TryGetValue(nRow, out rm) && bCreate)
            {
                rm = new RowMessages();
                pd.dicMessages[nRow] = rm;
            }
            return rm;
        }

        #endregion

        #region Messages and validation helpers

        private void AddError(string sKey, CommandEvents ce, string sMessage)
        {
            RowMessages rm = GetMessages(true);
            if (rm == null)
            {
                return;
            }
            foreach (DataElementError dee in rm.lstErrors)
            {
                if (dee.ErrorKey == sKey && dee.Event == ce && dee.Message == sMessage)
                {
                    return;
                }
            }
            rm.lstErrors.Add(new DataElementError(sKey, ce, sMessage));
        }

        private void AddWarning(string sKey, string sMessage)
        {
            RowMessages rm = GetMessages(true);
            if (rm != null)
            {
                rm.lstWarnings.Add(new DataElementWarning(sKey, sMessage));
            }
        }

        /// <summary>
        /// Describes how the value breaks the range, or returns null when it keeps it. The
        /// plus/minus formats describe a tolerance around the value and cannot be broken by it.
        /// </summary>
        private static string GetRangeViolation(BPRange bpr, double dValue)
        {
            switch (bpr.RangeFormat)
            {
                case (long)BatchRanges.ReferenceRange:
                    if (dValue < bpr.LowValue || dValue > bpr.HighValue)
                    {
                        return "it must lie between " + FormatNumber(bpr.LowValue) + " and " + FormatNumber(bpr.HighValue);
                    }
                    break;
                case (long)BatchRanges.NeverLessThan:
                case (long)BatchRanges.NotLessThanReference:
                    if (dValue < bpr.LowValue)
                    {
                        return "it must not be less than " + FormatNumber(bpr.LowValue);
                    }
                    break;
                case (long)BatchRanges.NotMoreThanReference:
                    if (dValue > bpr.LowValue)
                    {
                        return "it must not be more than " + FormatNumber(bpr.LowValue);
                    }
                    break;
                case (long)BatchRanges.Positive:
                    if (dValue <= 0.0)
                    {
                        return "it must be positive";
                    }
                    break;
                case (long)BatchRanges.NonPositive:
                    if (dValue > 0.0)
                    {
                        return "it must not be positive";
                    }
                    break;
                case (long)BatchRanges.Negative:
                    if (dValue >= 0.0)
                    {
                        return "it must be negative";
                    }
                    break;
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Parses a number written in the internal (invariant) culture; group separators are not
        /// accepted, so "1,234" is not a number.
        /// </summary>
        private static bool TryParseInternal(string sText, out double dValue)
        {
            dValue = 0.0;
            if (sText == null)
            {
                return false;
            }
            return double.TryParse(sText.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out dValue)
                && !double.IsNaN(dValue) && !double.IsInfinity(dValue);
        }

        private static string FormatNumber(double dValue)
        {
            return dValue.ToString(CultureInfo.InvariantCulture);
        }

        #endregion

        #region Storage classes

        /// <summary>
        /// One row: its value, flags and list display text.
        /// </summary>
        private class RowData
        {
            public string Value;
            public bool bIsUserValue;
            public bool bIsLoadedValue;
            public bool bIsDefaultValue;
            public string SelectedListItem;
        }

        /// <summary>
        /// The messages of one row.
        /// </summary>
        private class RowMessages
        {
            public List<DataElementError> lstErrors = new List<DataElementError>();
            public List<DataElementWarning> lstWarnings = new List<DataElementWarning>();
            public bool bErrorsProcessed;
        }

        /// <summary>
        /// One page: its rows and the messages by row number.
        /// </summary>
        private class PageData
        {
            public List<RowData> lstRows = new List<RowData>();
            public Dictionary<int, RowMessages> dicMessages = new Dictionary<int, RowMessages>();
        }

        #endregion
    }
}
