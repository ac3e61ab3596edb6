namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Direction in which a control moves a value between its DataElement and itself.
    /// </summary>
    public enum DataShuttleDirection
    {
        /// <summary>Show the element's current value in the control.</summary>
        BusinessObjectToUserInterface,
        /// <summary>Write the control's value into the element.</summary>
        UserInterfaceToBusinessObject
    }
}
