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
    public class TypeMember : TypeDefinitionBase
    {
        public string MemberType { get; }
        public string GroupType { get; }
        public string GroupSetType { get; }
        public string SetType { get; }
        public int GroupIndex { get; set; }
        public string Collapsible { get; }
        public string Border { get; }
        public IEnumerable<TypeCommand> Commands { get; }
        public string DataType { get; }
        public string DataTypeSecond { get; }
        public string ReferenceElement { get; }
        public string Name { get; }
        public string Text { get; }
        public TypeUIs UITypeInternal { get; }
        public string UITypeUserDefined { get; }
        public string UIHeight { get; }
        public bool IsRangeExcluded { get; }
        public string RangeUOM { get; }
        public TypeMember CreateCopy() { throw null; }
    }
}
