namespace BelneLia.BatchPlus.Operations.DynamicListManager
{
    /// <summary>
    /// A control that shows a dynamic list and wants to hear when it changes.
    /// </summary>
    public interface IDynamicListManagerUpdate
    {
        /// <summary>
        /// List sListName changed: reload the items and clear values no longer in the list.
        /// </summary>
        void UpdateDynamicLists(string sListName);
    }
}
