namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Definition of a data element type: its ID and type text (the type part of its Key), its name
    /// (the DataType that members use), its value type, list, unit partner and the texts the user sees.
    /// </summary>
    public class TypeDataElement : TypeDefinitionBase
    {
        public int DataElementID { get; internal set; }

        /// <summary>
        /// Type text of the key ("Value", "UOM", "String", ...).
        /// </summary>
        public string Type { get; set; }

        public string Name { get; internal set; }
        public string DisplayName { get; internal set; }

        public string Tooltip { get; internal set; }
        public string DefaultValue { get; internal set; }

        /// <summary>
        /// Name of the list that backs the element; null when it is not a list field.
        /// </summary>
        public string ListName { get; internal set; }

        public TypeValues ValueType { get; internal set; }
        public bool Required { get; internal set; }

        /// <summary>
        /// "documentation" when the field is for documentation only.
        /// </summary>
        public string AffectsSimulation { get; internal set; }

        /// <summary>
        /// Value stored for a checked check box.
        /// </summary>
        public string TrueValue { get; internal set; }

        public string Minimum { get; internal set; }
        public string Maximum { get; internal set; }

        /// <summary>
        /// Name of the unit type that goes with this value (same ID, type text "UOM"); null when none.
        /// </summary>
        internal string UOMPartner { get; set; }
    }
}
