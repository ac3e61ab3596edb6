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
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.Operations.Commands;

namespace BelneLia.BatchPlus.Operations.DynamicListManager
{
    public class DynamicListManager
    {
        public static DynamicListManager GetDynamicListManagerSingleton(ABPDProjectNamesLocations pnl, long lStepID) { throw null; }
        public static void RegisterForUpdates(IDynamicListManagerUpdate client) { throw null; }
        public static void UnregisterForUpdates(IDynamicListManagerUpdate client) { throw null; }
        public DataSet GetRangeDefinitionsList() { throw null; }
        public string GetDisplayNameColumn(string sListName, string sRowWithThisValueColumn) { throw null; }
        public string GetRootNameColumn(string sListName, string sRowWithThisValueColumn, bool bUseValue) { throw null; }
        public string GetValueColumn(string sListName, string sRowWithThisDisplayColumn) { throw null; }
        public DataSet GetList(string sListName, DataOperation dop) { throw null; }
        public DataSet GetAllLists() { throw null; }
        public int GetListWidth(string sListName) { throw null; }
        public DataSet GetDynamicListFromDataElement(DataOperation dop, string sKeyOfField, bool bMustReload) { throw null; }
        public void GetDynamicListFromSubsectionSelector(string sListName, List<string> lstDisplayNames, List<string> lstValues) { throw null; }
        public void SourceDataListUpdateNotification(string sSourceName, DataOperation dop) { throw null; }
        public DataSet GetEmissionsEquipmentList(string sListName, DataOperation dop) { throw null; }
        public DataSet GetCommentList(string sInternalListName) { throw null; }
        public void GetUtilityTemperature(string sListName) { throw null; }
    }
}
