using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.DataAccessLayer
{
    /// <summary>
    /// The data of one project: a DataSet read from the folder's Project.xml, holding the resources
    /// (materials, mixtures, equipment, facilities, cells, reactions, utilities, streams), the steps,
    /// each step's element values and ranges, and the user defaults. Every table below exists with its
    /// columns, even when the file is missing or empty. One instance per project folder.
    /// </summary>
    public class Project
    {
        private static Dictionary<string, Project> dicProjects = new Dictionary<string, Project>();

        private string sFullPath;

        /// <summary>
        /// Returns the project of the folder, reading its file on first use.
        /// </summary>
        public static Project GetProject(ABPDProjectNamesLocations pnl)
        {
            lock (dicProjects)
            {
                if (!dicProjects.ContainsKey(pnl.ProjectFolder))
                {
                    dicProjects.Add(pnl.ProjectFolder, new Project(pnl.FullPathProjectDatabase));
                }
                return dicProjects[pnl.ProjectFolder];
            }
        }

        private Project(string sFullPathProjectDatabase)
        {
            sFullPath = sFullPathProjectDatabase;
            Data = new DataSet("Project");
            string[] asNamed = new string[] { "Material", "PredefinedMixture", "Facility", "Cell", "Reaction" };
            foreach (string sTable in asNamed)
            {
                AddTable(sTable, "ID", typeof(long), "Name", typeof(string));
            }
            AddTable("Equipment", "ID", typeof(long), "Name", typeof(string), "FacilityID", typeof(long), "EmissionSource", typeof(bool));
            AddTable("Utility", "ID", typeof(long), "Name", typeof(string), "Temperature", typeof(string), "TemperatureUOM", typeof(string));
            AddTable("Stream", "ID", typeof(long), "Name", typeof(string), "StepID", typeof(long));
            AddTable("Step", "StepID", typeof(long), "OperationTypeID", typeof(int), "Name", typeof(string));
            AddTable("ElementValue", "StepID", typeof(long), "EncodedKey", typeof(string), "PageIndex", typeof(int), "RowIndex", typeof(int),
                "Value", typeof(string), "IsUserValue", typeof(bool), "IsLoadedValue", typeof(bool), "IsDefaultValue", typeof(bool));
            AddTable("Range", "StepID", typeof(long), "EncodedKey", typeof(string), "RangeNameID", typeof(int), "RangeName", typeof(string),
                "RangeFormat", typeof(long), "LowValue", typeof(double), "HighValue", typeof(double), "LowUOM", typeof(string), "HighUOM", typeof(string));
            AddTable("UserDefault", "DataElementTypeID", typeof(int), "Type", typeof(string), "Value", typeof(string));

            // The typed tables above stay as they are; tables or columns the file adds are read as
            // text.
            if (File.Exists(sFullPath) && new FileInfo(sFullPath).Length > 0)
            {
                Data.ReadXml(sFullPath, XmlReadMode.InferSchema);
            }
        }

        public DataSet Data { get; private set; }

        /// <summary>
        /// Writes the project file with its schema; false when it cannot be written.
        /// </summary>
        public bool Save()
        {
            try
            {
                Data.WriteXml(sFullPath, XmlWriteMode.WriteSchema);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The next free ID of a table: the largest ID (StepID for Step) plus 1.
        /// </summary>
        public long NextID(string sTable)
        {
            DataTable dt = Data.Tables[sTable];
            string sColumn = dt.Columns.Contains("ID") ? "ID" : "StepID";
            long lMax = 0;
            foreach (DataRow dr in dt.Rows)
            {
                if (dr.RowState != DataRowState.Deleted && dr[sColumn] != DBNull.Value)
                {
                    lMax = Math.Max(lMax, Convert.ToInt64(dr[sColumn]));
                }
            }
            return lMax + 1;
        }

        private void AddTable(string sTable, params object[] aoColumns)
        {
            DataTable dt = Data.Tables.Add(sTable);
            for (int i = 0; i < aoColumns.Length; i += 2)
            {
                dt.Columns.Add((string)aoColumns[i], (Type)aoColumns[i + 1]);
            }
        }
    }
}
