using System;
using System.Collections.Generic;
using System.Data;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.DataAccessLayer;

namespace BelneLia.BatchPlus.ApplicationABPD
{
    /// <summary>
    /// The default values of a project: a user default of the project's UserDefault table comes
    /// first, then the default value of the element's type definition.
    /// </summary>
    public class DefaultValuesManager
    {
        private static Dictionary<string, DefaultValuesManager> dicManagers = new Dictionary<string, DefaultValuesManager>();

        /// <summary>
        /// Returns the default values manager of the project.
        /// </summary>
        public static DefaultValuesManager GetDefaultValuesManager(ABPDProjectNamesLocations pnl)
        {
            DefaultValuesManager dvm;
            if (!dicManagers.TryGetValue(pnl.ProjectFolder, out dvm))
            {
                dvm = new DefaultValuesManager();
                dicManagers[pnl.ProjectFolder] = dvm;
            }
            return dvm;
        }

        /// <summary>
        /// The default of the element: the UserDefault row of its data element type and key type
        /// ("Value", "UOM", ...), else the DefaultValue of its type definition; null when none.
        /// </summary>
        public string GetDefaultValue(DataElement de, DataOperation dop, ABPDProjectNamesLocations pnl)
        {
            if (de == null)
            {
                return null;
            }
            foreach (DataRow dr in Project.GetProject(pnl).Data.Tables["UserDefault"].Rows)
            {
                if (dr["DataElementTypeID"] == DBNull.Value || Convert.ToInt32(dr["DataElementTypeID"]) != de.Key.DataElementTypeID)
                {
                    continue;
                }
                string sKeyType = de.Key.Type == null ? "" : de.Key.Type;
                if (Convert.ToString(dr["Type"]) == sKeyType)
                {
                    string sValue = Convert.ToString(dr["Value"]);
                    if (sValue.Length > 0)
                    {
                        return sValue;
                    }
                }
            }
            TypeDataElement tde = null;
            if (de.SchemeNode != null)
            {
                tde = de.SchemeNode.TypeDefinitionData;
            }
            if (tde == null && de.Name != null)
            {
                tde = OperationsTypeManager.GetOperationsTypeManagerSingleton().GetDataElementType(de.Name);
            }
            if (tde == null || string.IsNullOrEmpty(tde.DefaultValue))
            {
                return null;
            }
            return tde.DefaultValue;
        }
    }
}
