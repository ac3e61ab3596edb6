using System;
using System.Collections.Generic;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// The operation step being edited: its elements, page managers and project.
    /// </summary>
    public class DataOperation
    {
        private List<DataElement> lstElements = new List<DataElement>();
        private Dictionary<string, PageManager> dicPageManagers = new Dictionary<string, PageManager>();

        /// <summary>
        /// A new, empty operation of the step. The operation type may be null (OperationID is then 0).
        /// </summary>
        public DataOperation(long lStepID, TypeOperation to, ABPDProjectNamesLocations pnl)
        {
            StepID = lStepID;
            OperationType = to;
            ABPDProjectNamesLocations = pnl;
            DataElements = new Dictionary<ulong, DataElement>();
        }

        public long StepID { get; private set; }

        /// <summary>
        /// The operation type ID (0 without an operation type).
        /// </summary>
        public int OperationID
        {
            get
            {
                return (OperationType == null) ? 0 : OperationType.OperationID;
            }
        }

        public TypeOperation OperationType { get; private set; }

        /// <summary>
        /// Every element under its EncodedKey, and also under its EncodedKeySegmentType when no
        /// other element holds that key (the two are equal for subgroup index 0).
        /// </summary>
        public Dictionary<ulong, DataElement> DataElements { get; private set; }

        /// <summary>
        /// The root scheme node of the form.
        /// </summary>
        public SchemeNode Scheme { get; set; }

        public ABPDProjectNamesLocations ABPDProjectNamesLocations { get; private set; }

        /// <summary>
        /// Every element once, in the order they were added (DataElements holds each under two keys).
        /// </summary>
        internal IEnumerable<DataElement> Elements
        {
            get
            {
                return lstElements;
            }
        }

        /// <summary>
        /// Registers the element under both key forms. A full key wins over the type-level key of
        /// another element.
        /// </summary>
        public void AddDataElement(DataElement de)
        {
            lstElements.Add(de);
            DataElements[de.Key.EncodedKey] = de;
            ulong ulSegmentType = de.Key.EncodedKeySegmentType;
            if (!DataElements.ContainsKey(ulSegmentType))
            {
                DataElements.Add(ulSegmentType, de);
            }
        }

        public void AddPageManager(PageManager pm)
        {
            dicPageManagers[pm.Name] = pm;
        }

        /// <summary>
        /// The page manager of that name, or null.
        /// </summary>
        public PageManager GetPageManager(string sName)
        {
            PageManager pm;
            if (sName != null && dicPageManagers.TryGetValue(sName, out pm))
            {
                return pm;
            }
            return null;
        }

        /// <summary>
        /// Calls the callback for every row (every page) of every element with that value type and
        /// element type ID, each element once; stops when the callback returns false. The cursors
        /// are restored.
        /// </summary>
        public void IterateDataElements(Func<DataElement, bool> fnCallback, TypeValues tvType, int nDataElementTypeID)
        {
            foreach (DataElement de in new List<DataElement>(lstElements))
            {
                if (de.Type == tvType && de.DataElementID == nDataElementTypeID)
                {
                    DataElement deVisited = de;
                    if (!de.VisitRows(delegate() { return fnCallback(deVisited); }, true))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// True when an element with that element type ID holds the value on some row; deFound is
        /// set to it and its cursors are left on that row.
        /// </summary>
        public bool HasStringValue(string sValue, int nDataElementTypeID, ref DataElement deFound)
        {
            foreach (DataElement de in lstElements)
            {
                if (de.DataElementID == nDataElementTypeID)
                {
                    DataElement deVisited = de;
                    if (!de.VisitRows(delegate() { return deVisited.Value != sValue; }, false))
                    {
                        deFound = de;
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
