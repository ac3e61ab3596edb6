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
    public class DataOperation
    {
        public long StepID { get; }
        public int OperationID { get; }
        public TypeOperation OperationType { get; }
        public Dictionary<ulong, DataElement> DataElements { get; }
        public SchemeNode Scheme { get; set; }
        public ABPDProjectNamesLocations ABPDProjectNamesLocations { get; }
        public PageManager GetPageManager(string sName) { throw null; }
        public void IterateDataElements(Func<DataElement, bool> fnCallback, TypeValues tvType, int nDataElementTypeID) { throw null; }
        public bool HasStringValue(string sValue, int nDataElementTypeID, ref DataElement deFound) { throw null; }
    }
}
