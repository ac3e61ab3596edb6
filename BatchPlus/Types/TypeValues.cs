namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Value type of a data element.
    /// </summary>
    public enum TypeValues
    {
        /// <summary>Text (names, list values).</summary>
        String,
        /// <summary>A number.</summary>
        NUMERIC,
        /// <summary>A number that matters for the simulation: it gets a range button.</summary>
        Critical
    }
}
