namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// The common part of every UI definition (group, group set, set, member, data element, UI
    /// element): help topic, title, read-only text, width and selection value, as the XML gives them.
    /// </summary>
    public class TypeDefinitionBase
    {
        /// <summary>
        /// Help topic ID (int text); null when the definition has none.
        /// </summary>
        public string HelpId { get; internal set; }

        /// <summary>
        /// Title shown on the group box or grid column header.
        /// </summary>
        public string Title { get; internal set; }

        /// <summary>
        /// "true" makes the field read only; grids treat any text but "false" as read only.
        /// </summary>
        public string ReadOnly { get; internal set; }

        /// <summary>
        /// Width in pixels as text.
        /// </summary>
        public string UIWidth { get; internal set; }

        /// <summary>
        /// Selection value of a radio choice, or the semicolon-separated targets of a loader or copy
        /// button.
        /// </summary>
        public string Value { get; internal set; }
    }
}
