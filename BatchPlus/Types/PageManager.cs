using System;
using System.Collections.Generic;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// The page cursor shared by the elements of a paged group. Every managed element holds the
    /// same number of pages; PageIndex selects the page that all of them read and write. The
    /// manager element (the page controller's element) is not paged: its rows are the entries,
    /// one per page.
    /// </summary>
    public class PageManager
    {
        private List<DataElement> lstManagedElements = new List<DataElement>();
        private DataElement deManagerElement;

        public PageManager(string sName)
        {
            Name = sName;
        }

        public string Name { get; private set; }

        /// <summary>
        /// The number of pages of the managed elements.
        /// </summary>
        public int PageCount { get; private set; }

        /// <summary>
        /// Rows per page of the column elements: the largest row count of any managed column
        /// element on any page, and at least 1, so a loop over the rows of a page also reaches the
        /// one row of the elements that are not columns.
        /// </summary>
        public int PageSize
        {
            get
            {
                int nPageSize = 1;
                foreach (DataElement de in lstManagedElements)
                {
                    nPageSize = Math.Max(nPageSize, de.GetMaximumPageRowCount());
                }
                return nPageSize;
            }
        }

        /// <summary>
        /// The current page; setting it switches the data of every managed element to that page.
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// The page-controller element whose rows are the entries. Setting it gives the element
        /// this manager.
        /// </summary>
        public DataElement ManagerElement
        {
            get
            {
                return deManagerElement;
            }
            set
            {
                deManagerElement = value;
                if (value != null)
                {
                    value.PageManager = this;
                }
            }
        }

        public IEnumerable<DataElement> ManagedElements
        {
            get
            {
                return lstManagedElements;
            }
        }

        /// <summary>
        /// Makes the element paged by this manager; it gets PageCount pages.
        /// </summary>
        public void AddManagedElement(DataElement de)
        {
            if (!lstManagedElements.Contains(de))
            {
                lstManagedElements.Add(de);
            }
            de.PageManager = this;
            de.SetPaged(PageCount);
        }

        /// <summary>
        /// Appends an empty page to every managed element.
        /// </summary>
        internal void AppendPage()
        {
            PageCount++;
            foreach (DataElement de in lstManagedElements)
            {
                de.AppendOwnPage();
            }
        }

        /// <summary>
        /// Deletes the page at PageIndex from every managed element and keeps PageIndex on an
        /// existing page (0 when none is left).
        /// </summary>
        internal void DeleteCurrentPage()
        {
            int nPageIndex = PageIndex;
            if (nPageIndex < 0 || nPageIndex >= PageCount)
            {
                return;
            }
            PageCount--;
            foreach (DataElement de in lstManagedElements)
            {
                de.DeleteOwnPage(nPageIndex);
            }
            if (PageIndex >= PageCount)
            {
                PageIndex = Math.Max(0, PageCount - 1);
            }
        }
    }
}
