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
    public class DataElement : DataEntityBase
    {
        public string Name { get; }
        public int DataElementID { get; }
        public Key Key { get; }
        public TypeValues Type { get; }
        public DataGroup DataGroup { get; }
        public string Value { get; set; }
        public int RowIndex { get; set; }
        public int Count { get; }
        public bool IsUserValue { get; set; }
        public bool IsLoadedValue { get; set; }
        public bool IsDefaultValue { get; set; }
        public string InternalListName { get; set; }
        public string SelectedListItem { get; set; }
        public bool HasData { get; }
        public bool HasErrors { get; }
        public bool HasWarnings { get; }
        public bool IsPaged { get; }
        public bool IsColumn { get; }
        public bool IsPageController { get; }
        public PageManager PageManager { get; }
        public int ColumnIndex { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsStreamEditor { get; set; }
        public bool IsToBeValidated { get; set; }
        public bool IsRequired { get; }
        public bool IsPredicateSelected { get; }
        public bool AllPredicatesSelected { get; }
        public bool ErrorsProcessed { get; set; }
        public string AffectsSimulation { get; }
        public string TrueValue { get; }
        public DataElement AssociatedUOM { get; }
        public DataElement AssociatedValue { get; }
        public DataElement Predicate { get; }
        public List<DataElement> AssociatedElements { get; set; }
        public Dictionary<string, List<DataElement>> ConsequentElements { get; }
        public Dictionary<int, BPRange> Ranges { get; }
        public event Action<string> ItemDeleted;
        public void ValidateValue() { throw null; }
        public long? GetValueLong() { throw null; }
        public void IterateItems(Action a) { throw null; }
        public void SetAssociatedIndex(int nRow) { throw null; }
        public bool CanDeleteRow() { throw null; }
        public void DeleteRow() { throw null; }
        public void Delete() { throw null; }
        public void Add() { throw null; }
        public void PageAppend() { throw null; }
        public void PageDelete() { throw null; }
        public void ErrorMessages_Clear(string sKey, BelneLia.BatchPlus.Operations.Commands.CommandEvents ce) { throw null; }
        public void ErrorMessages_Add(string sKey, BelneLia.BatchPlus.Operations.Commands.CommandEvents ce, string sMessage) { throw null; }
        public void ErrorMessages_AddCore(string sKey, BelneLia.BatchPlus.Operations.Commands.CommandEvents ce, string sMessage) { throw null; }
        public int ErrorMessages_Count() { throw null; }
        public int ErrorMessages_Count(string sErrorID) { throw null; }
        public int WarningMessages_Count() { throw null; }
        public IEnumerable<DataElementError> ErrorMessages_Messages() { throw null; }
        public IEnumerable<DataElementWarning> WarningMessages_Messages() { throw null; }
    }
}
