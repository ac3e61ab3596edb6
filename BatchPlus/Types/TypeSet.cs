using System.Collections.Generic;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Definition of a set: a named list of members laid out together, with an optional built-in UI
    /// (grid, comments, comment line, radio tabs). Groups and group sets derive from it.
    /// </summary>
    public class TypeSet : TypeDefinitionBase
    {
        internal List<TypeMember> lstMembers = new List<TypeMember>();

        public string Name { get; internal set; }

        /// <summary>
        /// "Horizontal", "Vertical" or null.
        /// </summary>
        public string Layout { get; internal set; }

        public TypeUIs UIType { get; internal set; }
        public IEnumerable<TypeMember> Members { get { return lstMembers; } }

        /// <summary>
        /// Grid row limit: 0 = grid default, -1 = no limit, -2 = rows handled by the grid.
        /// </summary>
        public int MaximumRows { get; internal set; }

        /// <summary>
        /// Data type of the set's selection element (radio tabs).
        /// </summary>
        public string DataType { get; internal set; }
    }
}
