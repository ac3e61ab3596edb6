using System.Data;
using System.Windows;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// The form that owns the scheme nodes, as the field controls reach it through their node.
    /// </summary>
    public interface ABPDSchemeNodeOwnerInterface
    {
        /// <summary>The operation being edited.</summary>
        DataOperation DOP { get; }
        /// <summary>Blocks the command functions while set (during a remote validation).</summary>
        bool BlockCommandFunctions { set; }
        /// <summary>A value changed: reload the recipe text.</summary>
        void Event_NotifyValueChanged();
        /// <summary>Opens the streams editor.</summary>
        void Event_Streams_Click(object sender, RoutedEventArgs e);
        /// <summary>The node of the field that has the focus.</summary>
        SchemeNode FieldFocused { set; }
        /// <summary>True while the form moves the row/page indexes of its fields.</summary>
        bool FieldIndexesAreUpdating { get; }
        /// <summary>The default value of element de.</summary>
        string Form_GetDefaultValue(DataElement de);
        /// <summary>Validates the form and updates the error and warning marks.</summary>
        void Form_Perform_Validation();
        /// <summary>Rounds a number for display.</summary>
        double FormatDouble(double d);
        /// <summary>Every list the form uses.</summary>
        DataSet GetAllLists();
        /// <summary>Display text of the list row with the given value.</summary>
        string GetDisplayNameColumn(string sListName, string sRowWithThisValueColumn);
        /// <summary>The list of the element with key sKeyOfField, reloaded when asked.</summary>
        DataSet GetDynamicListFromDataElement(DataOperation DOP, string sKeyOfField, bool bMustReload);
        /// <summary>The list named sListName.</summary>
        DataSet GetList(string sListName, DataOperation dop);
        /// <summary>Width needed to show the list's entries.</summary>
        int GetListWidth(string sListName);
        /// <summary>Root name of the list row with the given value (or display text).</summary>
        string GetRootNameColumn(string sListName, string sRowWithThisValueColumn, bool bUseValue);
        /// <summary>Value of the list row with the given display text.</summary>
        string GetValueColumn(string sListName, string sRowWithThisDisplayColumn);
        /// <summary>An edit happened on node sn.</summary>
        void Notification_EditOccurred(SchemeNode sn);
        /// <summary>Node sn got the focus.</summary>
        void Notification_FocusedObject(SchemeNode sn);
        /// <summary>Suspends recipe-text regeneration while set.</summary>
        bool RecipeTextGenerationBlock { set; }
        /// <summary>Font size of the recipe text.</summary>
        double RecipeTextViewSize { get; }
    }
}
