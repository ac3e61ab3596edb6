using System.Collections.Generic;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Definition of a subsection. The first subsection of a section may name the element that stores
    /// the active subsection (DataType in group GroupType) and ask for a copy/move button.
    /// </summary>
    public class TypeSubsection
    {
        internal List<TypeMember> lstMembers = new List<TypeMember>();

        public string DataType { get; internal set; }
        public string GroupType { get; internal set; }
        public TypeUIs TypeUI { get; internal set; }

        /// <summary>
        /// "true" adds a blank entry to the subsection selector.
        /// </summary>
        public string IncludeResetEntry { get; internal set; }

        public string Name { get; internal set; }

        /// <summary>
        /// Value stored in the selector element when this subsection is active.
        /// </summary>
        public string Value { get; internal set; }

        public IEnumerable<TypeMember> Members { get { return lstMembers; } }
    }
}
