using System;
using System.Collections.Generic;
using System.Text;
using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.ApplicationABPD
{
    /// <summary>
    /// Builds the tooltips of the fields of a project (one per project). It also holds the
    /// project's tooltip data that TooltipDataManager.ConstructTooltipDataManager loads: the
    /// header of each data type (display name and tooltip text of the definitions) and the
    /// project default of each data type.
    /// </summary>
    public class TooltipManager
    {
        private static Dictionary<string, TooltipManager> dicManagers = new Dictionary<string, TooltipManager>();

        private ABPDProjectNamesLocations pnl;
        private Dictionary<string, string> dicHeaders = new Dictionary<string, string>();

        private TooltipManager(ABPDProjectNamesLocations pnlArg)
        {
            pnl = pnlArg;
        }

        /// <summary>
        /// Returns the tooltip manager of the project.
        /// </summary>
        public static TooltipManager GetTooltipManager(ABPDProjectNamesLocations pnl)
        {
            TooltipManager tm;
            if (!dicManagers.TryGetValue(pnl.ProjectFolder, out tm))
            {
                tm = new TooltipManager(pnl);
                dicManagers[pnl.ProjectFolder] = tm;
            }
            return tm;
        }

        /// <summary>
        /// Forgets the headers read so far, so that the next tooltips read the definitions again.
        /// </summary>
        internal void Reload()
        {
            dicHeaders.Clear();
        }

        /// <summary>
        /// The tooltip text of the node's field at its current row and page: display name, tooltip
        /// text of the definitions, current value with its unit, and the project default.
        /// </summary>
        public object ConstructToolTip(SchemeNode sn, System.Windows.DependencyObject owner)
        {
            if (sn == null)
            {
                return "";
            }
            DataElement de = sn.DataElement;
            StringBuilder sb = new StringBuilder();
            sb.Append(GetHeader(sn));
            if (de == null)
            {
                return sb.ToString();
            }
            if (de.Count > 0 && !string.IsNullOrEmpty(de.Value))
            {
                sb.Append(Environment.NewLine);
                sb.Append("Value: ");
                sb.Append(DisplayValue(de));
                DataElement deUOM = de.AssociatedUOM;
                if (deUOM != null && de.RowIndex < deUOM.Count)
                {
                    deUOM.RowIndex = de.RowIndex;
                    if (!string.IsNullOrEmpty(deUOM.Value))
                    {
                        sb.Append(" ");
                        sb.Append(DisplayValue(deUOM));
                    }
                }
            }
            string sDefault = DefaultValuesManager.GetDefaultValuesManager(pnl).GetDefaultValue(de, null, pnl);
            if (sDefault != null && sDefault.Trim().Length > 0)
            {
                sb.Append(Environment.NewLine);
                sb.Append("Default: ");
                sb.Append(LanguageManager.GetLanguageManagerSingleton(pnl).FormatDoubleForDisplay(sDefault));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Display name and tooltip text of the node's data type, read once per data type.
        /// </summary>
        private string GetHeader(SchemeNode sn)
        {
            DataElement de = sn.DataElement;
            string sName = de != null ? de.Name : sn.Name;
            if (sName == null)
            {
                sName = "";
            }
            string sHeader;
            if (dicHeaders.TryGetValue(sName, out sHeader))
            {
                return sHeader;
            }
            TypeDataElement tde = sn.TypeDefinitionData;
            if (tde == null && de != null)
            {
                tde = OperationsTypeManager.GetOperationsTypeManagerSingleton().GetDataElementType(sName);
            }
            sHeader = sName;
            if (tde != null && !string.IsNullOrEmpty(tde.DisplayName))
            {
                sHeader = tde.DisplayName;
            }
            if (tde != null && !string.IsNullOrEmpty(tde.Tooltip))
            {
                sHeader = sHeader + Environment.NewLine + tde.Tooltip;
            }
            dicHeaders[sName] = sHeader;
            return sHeader;
        }

        private string DisplayValue(DataElement de)
        {
            if (de.InternalListName != null && !string.IsNullOrEmpty(de.SelectedListItem))
            {
                return de.SelectedListItem;
            }
            return LanguageManager.GetLanguageManagerSingleton(pnl).FormatDoubleForDisplay(de.Value);
        }
    }
}
