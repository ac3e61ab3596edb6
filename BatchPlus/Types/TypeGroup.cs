namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Definition of a group: a set with a group type ID, the GroupTypeID of the keys of its elements.
    /// </summary>
    public class TypeGroup : TypeSet
    {
        public int GroupID { get; internal set; }

        /// <summary>
        /// Name of the page manager whose page controller is a member of this group; null when none.
        /// </summary>
        internal string PageManager { get; set; }

        /// <summary>
        /// Name of the page manager that pages the elements of this group; null when not paged.
        /// </summary>
        internal string PagedBy { get; set; }
    }
}
