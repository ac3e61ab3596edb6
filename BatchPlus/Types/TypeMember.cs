using System.Collections.Generic;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// One member line of a section, subsection, group, group set or set: a group, group set, set or
    /// element, with the attributes that decide how the form shows it.
    /// </summary>
    public class TypeMember : TypeDefinitionBase
    {
        internal List<TypeCommand> lstCommands = new List<TypeCommand>();

        /// <summary>
        /// "Group", "GroupSet", "Set"; anything else is an element.
        /// </summary>
        public string MemberType { get; internal set; }

        public string GroupType { get; internal set; }
        public string GroupSetType { get; internal set; }
        public string SetType { get; internal set; }
        public int GroupIndex { get; set; }
        public string Collapsible { get; internal set; }
        public string Border { get; internal set; }
        public IEnumerable<TypeCommand> Commands { get { return lstCommands; } }
        public string DataType { get; internal set; }

        /// <summary>
        /// Data type of the second foreign key of a page controller.
        /// </summary>
        public string DataTypeSecond { get; internal set; }

        /// <summary>
        /// Data type of an element that a button refers to (utility loader, copy values).
        /// </summary>
        public string ReferenceElement { get; internal set; }

        public string Name { get; internal set; }
        public string Text { get; internal set; }
        public TypeUIs UITypeInternal { get; internal set; }
        public string UITypeUserDefined { get; internal set; }
        public string UIHeight { get; internal set; }
        public bool IsRangeExcluded { get; internal set; }

        /// <summary>
        /// Element type ID (text) of the unit element that supplies the unit of this member's ranges.
        /// </summary>
        public string RangeUOM { get; internal set; }

        /// <summary>
        /// A shallow copy, so a caller can change the copy's GroupIndex and the shared definition
        /// keeps its own.
        /// </summary>
        public TypeMember CreateCopy()
        {
            return (TypeMember)this.MemberwiseClone();
        }
    }
}
