using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.ApplicationABPD;

namespace BelneLia.BatchPlus.Operations.DynamicListManager
{
    /// <summary>
    /// The named lists of one operation step (one instance per project folder and step ID). Each
    /// list is a DataTable named after the list with the string columns DisplayNameColumn,
    /// ValueColumn and RootNameColumn (the name shown for a chosen entry). Lists come from the
    /// language database, the project's resource tables, the values of form fields and the form
    /// itself. Registered clients hear about every list that is rebuilt from its source.
    /// </summary>
    public class DynamicListManager
    {
        private const string sDisplayColumn = "DisplayNameColumn";
        private const string sValueColumn = "ValueColumn";
        private const string sRootColumn = "RootNameColumn";
        private const string sEmissionsList = "EquipmentID:EmissionsEquipmentSources";
        private const string sUtilityTemperatureList = "InternalList:UtilityTemperature";
        private const string sFormFieldPrefix = "FormFieldSourcedList:";

        private static readonly string[] asProjectLists = new string[] { "Material", "PredefinedMixture", "Equipment", "Facility", "Cell", "Reaction", "Utility", "Stream" };
        private static Dictionary<string, DynamicListManager> dicManagers = new Dictionary<string, DynamicListManager>();
        private static List<IDynamicListManagerUpdate> lstClients = new List<IDynamicListManagerUpdate>();

        private ABPDProjectNamesLocations pnl;
        private long lStepID;
        private DataSet dsAll = new DataSet("DynamicLists");
        private bool bAllLoaded = false;

        private DynamicListManager(ABPDProjectNamesLocations pnlArg, long lStepIDArg)
        {
            pnl = pnlArg;
            lStepID = lStepIDArg;
        }

        /// <summary>
        /// Returns the list manager of this project and step.
        /// </summary>
        public static DynamicListManager GetDynamicListManagerSingleton(ABPDProjectNamesLocations pnl, long lStepID)
        {
            string sKey = pnl.ProjectFolder + "|" + lStepID.ToString(CultureInfo.InvariantCulture);
            DynamicListManager dlm;
            if (!dicManagers.TryGetValue(sKey, out dlm))
            {
                dlm = new DynamicListManager(pnl, lStepID);
                dicManagers[sKey] = dlm;
            }
            return dlm;
        }

        /// <summary>
        /// Drops the loaded lists of this project and step, so that they are read again from their
        /// sources (called when the step's data changed).
        /// </summary>
        internal static void ForgetLists(ABPDProjectNamesLocations pnl, long lStepID)
        {
            DynamicListManager dlm;
            if (dicManagers.TryGetValue(pnl.ProjectFolder + "|" + lStepID.ToString(CultureInfo.InvariantCulture), out dlm))
            {
                dlm.dsAll.Tables.Clear();
                dlm.bAllLoaded = false;
            }
        }

        /// <summary>
        /// Adds a client to the ones told about rebuilt lists; a client is held once.
        /// </summary>
        public static void RegisterForUpdates(IDynamicListManagerUpdate client)
        {
            if (client != null && !lstClients.Contains(client))
            {
                lstClients.Add(client);
            }
        }

        /// <summary>
        /// Removes a client; a client that never registered is ignored.
        /// </summary>
        public static void UnregisterForUpdates(IDynamicListManagerUpdate client)
        {
            lstClients.Remove(client);
        }

        /// <summary>
        /// The range categories: table "RangeDefinitionsList", values are int IDs.
        /// </summary>
        public DataSet GetRangeDefinitionsList()
        {
            return CopyToDataSet(GetTable("RangeDefinitionsList", null), "RangeDefinitionsList");
        }

        /// <summary>
        /// The display text of the row whose value is sRowWithThisValueColumn; null when the list or
        /// the row does not exist.
        /// </summary>
        public string GetDisplayNameColumn(string sListName, string sRowWithThisValueColumn)
        {
            return Lookup(sListName, sValueColumn, sRowWithThisValueColumn, sDisplayColumn);
        }

        /// <summary>
        /// The root name of the row found by its value (bUseValue) or by its display text; null when
        /// not found.
        /// </summary>
        public string GetRootNameColumn(string sListName, string sRowWithThisValueColumn, bool bUseValue)
        {
            return Lookup(sListName, bUseValue ? sValueColumn : sDisplayColumn, sRowWithThisValueColumn, sRootColumn);
        }

        /// <summary>
        /// The value of the row whose display text is sRowWithThisDisplayColumn; null when not found.
        /// </summary>
        public string GetValueColumn(string sListName, string sRowWithThisDisplayColumn)
        {
            return Lookup(sListName, sDisplayColumn, sRowWithThisDisplayColumn, sValueColumn);
        }

        /// <summary>
        /// A DataSet holding a copy of the list (loaded on first use); null when no list name is
        /// given, without a table when the list is unknown.
        /// </summary>
        public DataSet GetList(string sListName, DataOperation dop)
        {
            if (sListName == null)
            {
                return null;
            }
            return CopyToDataSet(GetTable(sListName, dop), sListName);
        }

        /// <summary>
        /// The DataSet of every loaded list. The first call loads the static and the project lists.
        /// </summary>
        public DataSet GetAllLists()
        {
            if (!bAllLoaded)
            {
                bAllLoaded = true;
                foreach (string sName in StaticLists.ListNames)
                {
                    GetTable(sName, null);
                }
                foreach (string sName in asProjectLists)
                {
                    GetTable(sName, null);
                }
            }
            return dsAll;
        }

        /// <summary>
        /// The width in pixels a combo box needs for the longest display text of the list.
        /// </summary>
        public int GetListWidth(string sListName)
        {
            int nLongest = 4;
            DataTable dt = GetTable(sListName, null);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    string s = Convert.ToString(dr[sDisplayColumn]);
                    if (s.Length > nLongest)
                    {
                        nLongest = s.Length;
                    }
                }
            }
            return nLongest * 7 + 30;
        }

        /// <summary>
        /// Builds (again when bMustReload) the list "FormFieldSourcedList:DataTypeName" from the
        /// values of the operation's elements of that data type, on every page and row.
        /// </summary>
        public DataSet GetDynamicListFromDataElement(DataOperation dop, string sKeyOfField, bool bMustReload)
        {
            if (bMustReload || !dsAll.Tables.Contains(sKeyOfField))
            {
                Store(BuildFormFieldList(sKeyOfField, dop));
            }
            return CopyToDataSet(dsAll.Tables[sKeyOfField], sKeyOfField);
        }

        /// <summary>
        /// Creates or replaces the internal list of a subsection selector (subsection names shown,
        /// subsection values stored).
        /// </summary>
        public void GetDynamicListFromSubsectionSelector(string sListName, List<string> lstDisplayNames, List<string> lstValues)
        {
            DataTable dt = NewListTable(sListName);
            for (int i = 0; i < lstDisplayNames.Count && i < lstValues.Count; i++)
            {
                dt.Rows.Add(lstDisplayNames[i], lstValues[i], lstDisplayNames[i]);
            }
            Store(dt);
        }

        /// <summary>
        /// Rebuilds the lists fed by a source (a project table name, or "StreamsEditor" for the
        /// Stream list) and tells every registered client about each of them.
        /// </summary>
        public void SourceDataListUpdateNotification(string sSourceName, DataOperation dop)
        {
            List<string> lstNames = new List<string>();
            lstNames.Add(sSourceName == "StreamsEditor" ? "Stream" : sSourceName);
            if (sSourceName == "Equipment")
            {
                lstNames.Add(sEmissionsList);
            }
            if (sSourceName == "Utility")
            {
                lstNames.Add(sUtilityTemperatureList);
            }
            foreach (string sName in lstNames)
            {
                DataTable dt = LoadList(sName, dop);
                if (dt != null)
                {
                    Store(dt);
                    List<IDynamicListManagerUpdate> lstCopy = new List<IDynamicListManagerUpdate>(lstClients);
                    foreach (IDynamicListManagerUpdate client in lstCopy)
                    {
                        client.UpdateDynamicLists(sName);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds and returns the list of the project's equipment that is an emission source and
        /// that the operation's equipment fields hold (the entries its page controller can list).
        /// </summary>
        public DataSet GetEmissionsEquipmentList(string sListName, DataOperation dop)
        {
            DataTable dt = BuildEmissionsList(sListName);
            if (dop != null)
            {
                List<string> lstHeld = new List<string>();
                foreach (DataElement de in dop.Elements)
                {
                    if (de.InternalListName == "Equipment")
                    {
                        DataElement deHolder = de;
                        de.IterateItems(delegate { lstHeld.Add(deHolder.Value); });
                    }
                }
                for (int i = dt.Rows.Count - 1; i >= 0; i--)
                {
                    if (!lstHeld.Contains(Convert.ToString(dt.Rows[i][sValueColumn])))
                    {
                        dt.Rows.RemoveAt(i);
                    }
                }
            }
            Store(dt);
            return CopyToDataSet(dsAll.Tables[sListName], sListName);
        }

        /// <summary>
        /// The comment types in a table named sInternalListName; values are int IDs.
        /// </summary>
        public DataSet GetCommentList(string sInternalListName)
        {
            string sName = sInternalListName == null ? "CommentTypes" : sInternalListName;
            DataTable dt = GetTable(sName, null);
            if (dt == null)
            {
                dt = GetTable("CommentTypes", null);
            }
            return CopyToDataSet(dt, sName);
        }

        /// <summary>
        /// Rebuilds the internal list of utilities: display = utility ID (the value a utility field
        /// holds), value = "temperature;unit" with the unit's display text.
        /// </summary>
        public void GetUtilityTemperature(string sListName)
        {
            Store(BuildUtilityTemperatureList(sListName));
        }

        #region Building lists

        private StaticListDataManager StaticLists
        {
            get { return StaticListDataManager.GetStaticListDataManager(pnl.FullPathLanguageDatabase); }
        }

        /// <summary>
        /// The loaded list, loading it when its source is known; null for an unknown list.
        /// </summary>
        private DataTable GetTable(string sListName, DataOperation dop)
        {
            if (sListName == null)
            {
                return null;
            }
            if (!dsAll.Tables.Contains(sListName))
            {
                DataTable dt = LoadList(sListName, dop);
                if (dt == null)
                {
                    return null;
                }
                Store(dt);
            }
            return dsAll.Tables[sListName];
        }

        private DataTable LoadList(string sListName, DataOperation dop)
        {
            if (Array.IndexOf(asProjectLists, sListName) >= 0)
            {
                return BuildProjectList(sListName);
            }
            if (sListName == sEmissionsList)
            {
                return BuildEmissionsList(sListName);
            }
            if (sListName == sUtilityTemperatureList)
            {
                return BuildUtilityTemperatureList(sListName);
            }
            if (sListName.StartsWith(sFormFieldPrefix))
            {
                return dop == null ? null : BuildFormFieldList(sListName, dop);
            }
            List<StaticListItem> lstItems = StaticLists.GetItems(sListName);
            if (lstItems == null)
            {
                return null;
            }
            DataTable dtStatic = NewListTable(sListName);
            foreach (StaticListItem sli in lstItems)
            {
                dtStatic.Rows.Add(sli.DisplayText, sli.Value, sli.DisplayText);
            }
            return dtStatic;
        }

        /// <summary>
        /// A resource list of the project: a blank entry, then display = Name and value = ID (for
        /// Stream value = Name, with the streams this step sees).
        /// </summary>
        private DataTable BuildProjectList(string sListName)
        {
            DataTable dt = NewListTable(sListName);
            dt.Rows.Add(" ", " ", " ");
            if (sListName == "Stream")
            {
                foreach (string sName in StreamManager.ReadStreamNames(pnl, lStepID))
                {
                    dt.Rows.Add(sName, sName, sName);
                }
                return dt;
            }
            foreach (DataRow dr in Project.GetProject(pnl).Data.Tables[sListName].Rows)
            {
                string sName = Convert.ToString(dr["Name"]);
                dt.Rows.Add(sName, Convert.ToString(dr["ID"], CultureInfo.InvariantCulture), sName);
            }
            return dt;
        }

        private DataTable BuildEmissionsList(string sListName)
        {
            DataTable dt = NewListTable(sListName);
            foreach (DataRow dr in Project.GetProject(pnl).Data.Tables["Equipment"].Rows)
            {
                if (dr["EmissionSource"] != DBNull.Value && Convert.ToBoolean(dr["EmissionSource"]))
                {
                    string sName = Convert.ToString(dr["Name"]);
                    dt.Rows.Add(sName, Convert.ToString(dr["ID"], CultureInfo.InvariantCulture), sName);
                }
            }
            return dt;
        }

        private DataTable BuildUtilityTemperatureList(string sListName)
        {
            DataTable dt = NewListTable(sListName);
            foreach (DataRow dr in Project.GetProject(pnl).Data.Tables["Utility"].Rows)
            {
                string sTemperature = Convert.ToString(dr["Temperature"]);
                if (sTemperature.Trim().Length == 0)
                {
                    sTemperature = " ";
                }
                string sValue = sTemperature;
                string sUnit = Convert.ToString(dr["TemperatureUOM"]);
                if (sUnit.Trim().Length > 0)
                {
                    string sUnitDisplay = GetDisplayNameColumn("StaticList:TemperatureUOM", sUnit);
                    sValue = sValue + ";" + (sUnitDisplay == null ? sUnit : sUnitDisplay);
                }
                dt.Rows.Add(Convert.ToString(dr["ID"], CultureInfo.InvariantCulture), sValue, Convert.ToString(dr["Name"]));
            }
            return dt;
        }

        /// <summary>
        /// The distinct non-blank values of the operation's elements whose data type name follows
        /// the prefix, on every page and row.
        /// </summary>
        private DataTable BuildFormFieldList(string sListName, DataOperation dop)
        {
            string sDataTypeName = sListName.StartsWith(sFormFieldPrefix) ? sListName.Substring(sFormFieldPrefix.Length) : sListName;
            List<string> lstValues = new List<string>();
            foreach (DataElement de in dop.Elements)
            {
                if (de.Name != sDataTypeName)
                {
                    continue;
                }
                DataElement deHolder = de;
                de.IterateItems(delegate
                {
                    string s = deHolder.Value;
                    if (s != null && s.Trim().Length > 0 && !lstValues.Contains(s))
                    {
                        lstValues.Add(s);
                    }
                });
            }
            DataTable dt = NewListTable(sListName);
            foreach (string s in lstValues)
            {
                dt.Rows.Add(s, s, s);
            }
            return dt;
        }

        #endregion Building lists

        #region Helpers

        private static DataTable NewListTable(string sListName)
        {
            DataTable dt = new DataTable(sListName);
            dt.Columns.Add(sDisplayColumn, typeof(string));
            dt.Columns.Add(sValueColumn, typeof(string));
            dt.Columns.Add(sRootColumn, typeof(string));
            return dt;
        }

        /// <summary>
        /// Puts the list into the DataSet of all lists, replacing an older one of the same name.
        /// </summary>
        private void Store(DataTable dt)
        {
            if (dsAll.Tables.Contains(dt.TableName))
            {
                dsAll.Tables.Remove(dt.TableName);
            }
            dsAll.Tables.Add(dt);
        }

        private static DataSet CopyToDataSet(DataTable dt, string sTableName)
        {
            DataSet ds = new DataSet();
            if (dt != null)
            {
                DataTable dtCopy = dt.Copy();
                dtCopy.TableName = sTableName;
                ds.Tables.Add(dtCopy);
            }
            return ds;
        }

        private string Lookup(string sListName, string sFindColumn, string sFindValue, string sResultColumn)
        {
            if (sFindValue == null)
            {
                return null;
            }
            DataTable dt = GetTable(sListName, null);
            if (dt == null)
            {
                return null;
            }
            foreach (DataRow dr in dt.Rows)
            {
                if (Convert.ToString(dr[sFindColumn]) == sFindValue)
                {
                    return Convert.ToString(dr[sResultColumn]);
                }
            }
            return null;
        }

        #endregion Helpers
    }
}
