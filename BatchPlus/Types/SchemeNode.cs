using System.Collections.Generic;
using System.Windows;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// A node of the form's UI tree (one per section, group, set and element). It links the
    /// control, the data element, the definitions and the owning form.
    /// </summary>
    public class SchemeNode
    {
        /// <summary>
        /// A new node with an empty list of children.
        /// </summary>
        public SchemeNode()
        {
            Children = new List<SchemeNode>();
        }

        public object Owner { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public UIElement Control { get; set; }

        public SchemeNode Parent { get; set; }

        public List<SchemeNode> Children { get; private set; }

        public object SectionHeader { get; set; }

        /// <summary>
        /// The data entity of the node. The entity's own link back to a node is set by whoever
        /// registers a node on it (the data layer, a selector, a grid column), not here.
        /// </summary>
        public DataEntityBase DataEGO { get; set; }

        /// <summary>
        /// The same storage as DataEGO, typed as a data element (null when the entity is not one).
        /// </summary>
        public DataElement DataElement
        {
            get
            {
                return DataEGO as DataElement;
            }
            set
            {
                DataEGO = value;
            }
        }

        public TypeDefinitionBase TypeDefintionUI { get; set; }

        public TypeDataElement TypeDefinitionData { get; set; }

        public SchemeNode Predicate { get; set; }

        /// <summary>
        /// Drops every reference the node holds, so the tree and its controls can be collected.
        /// </summary>
        public void Clear()
        {
            Owner = null;
            Control = null;
            Parent = null;
            Predicate = null;
            SectionHeader = null;
            DataEGO = null;
            TypeDefintionUI = null;
            TypeDefinitionData = null;
            Children.Clear();
        }
    }
}
