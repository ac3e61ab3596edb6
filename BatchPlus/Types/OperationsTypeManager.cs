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
    public class OperationsTypeManager
    {
        public static OperationsTypeManager GetOperationsTypeManagerSingleton() { throw null; }
        public TypeGroup GetGroupType(string sGroupType) { throw null; }
        public TypeGroupSet GetGroupSetType(string sGroupSetType) { throw null; }
        public TypeSet GetSetType(string sSetType) { throw null; }
        public TypeDataElement GetDataElementType(string sDataType) { throw null; }
        public TypeUIElement GetUIElementType(string sUIType) { throw null; }
    }
}
