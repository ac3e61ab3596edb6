using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.Operations.Commands;

namespace BelneLia.BatchPlus.Types
{
    public class SchemeNode
    {
        public SchemeNode() { throw null; }
        public object Owner { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public UIElement Control { get; set; }
        public SchemeNode Parent { get; set; }
        public List<SchemeNode> Children { get; }
        public object SectionHeader { get; set; }
        public DataEntityBase DataEGO { get; set; }
        public DataElement DataElement { get; set; }
        public TypeDefinitionBase TypeDefintionUI { get; set; }
        public TypeDataElement TypeDefinitionData { get; set; }
        public SchemeNode Predicate { get; set; }
        public void Clear() { throw null; }
    }
}
