namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// A user-defined UI element type that members name in UITypeUserDefined.
    /// </summary>
    public class TypeUIElement : TypeDefinitionBase
    {
        /// <summary>
        /// "PageController", "ComboBox", "ListBox", "SingleListValueTextboxDisplay" or "Checkbox".
        /// </summary>
        public string Type { get; internal set; }

        public string Name { get; internal set; }
    }
}
