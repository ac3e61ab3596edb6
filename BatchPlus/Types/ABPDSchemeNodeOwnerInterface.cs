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
    public interface ABPDSchemeNodeOwnerInterface
    {
        DataOperation DOP { get; }
        bool BlockCommandFunctions { set; }
        void Event_NotifyValueChanged();
        void Event_Streams_Click(object sender, RoutedEventArgs e);
        SchemeNode FieldFocused { set; }
        bool FieldIndexesAreUpdating { get; }
        string Form_GetDefaultValue(DataElement de);
        void Form_Perform_Validation();
        double FormatDouble(double d);
        DataSet GetAllLists();
        string GetDisplayNameColumn(string sListName, string sRowWithThisValueColumn);
        DataSet GetDynamicListFromDataElement(DataOperation DOP, string sKeyOfField, bool bMustReload);
        DataSet GetList(string sListName, DataOperation dop);
        int GetListWidth(string sListName);
        string GetRootNameColumn(string sListName, string sRowWithThisValueColumn, bool bUseValue);
        string GetValueColumn(string sListName, string sRowWithThisDisplayColumn);
        void Notification_EditOccurred(SchemeNode sn);
        void Notification_FocusedObject(SchemeNode sn);
        bool RecipeTextGenerationBlock { set; }
        double RecipeTextViewSize { get; }
    }
}
