using System;
using System.Data;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.Operations.DynamicListManager;

namespace BelneLia.BatchPlus.ResourceDialogs
{
    /// <summary>
    /// Edits the project's resources of one kind (one table of Project.Data: Equipment, Material,
    /// PredefinedMixture, Reaction, Utility or Cell). The edits are made on a copy of the table and
    /// only reach the project on Save, which also writes the project and rebuilds the lists of that
    /// kind. No WPF here; ResourceEditorWindow shows it.
    /// </summary>
    internal class ResourceEditor
    {
        private ABPDProjectNamesLocations pnlProject;
        private DataOperation dopOperation;
        private Project prjProject;
        private DataTable dtEntries;

        /// <summary>
        /// Opens the table of the project. Equipment needs a facility: without one this throws
        /// ABPDInsufficientFacilities.
        /// </summary>
        public ResourceEditor(ABPDProjectNamesLocations pnl, DataOperation dop, string sTable)
        {
            pnlProject = pnl;
            dopOperation = dop;
            TableName = sTable;
            prjProject = Project.GetProject(pnl);
            if (sTable == "Equipment" && prjProject.Data.Tables["Facility"].Rows.Count == 0)
            {
                throw new ABPDInsufficientFacilities();
            }
            dtEntries = prjProject.Data.Tables[sTable].Copy();
        }

        /// <summary>
        /// The name of the edited table (also the name of its list).
        /// </summary>
        public string TableName { get; private set; }

        /// <summary>
        /// The entries as they are edited, in table order.
        /// </summary>
        public DataRowCollection Entries
        {
            get { return dtEntries.Rows; }
        }

        /// <summary>
        /// Adds an entry with the name and returns its ID; -1 when the name is empty or used.
        /// A new equipment gets the first facility; a new utility has no temperature until one is
        /// given.
        /// </summary>
        public long Add(string sName)
        {
            if (!IsNameFree(sName, -1))
            {
                return -1;
            }
            long lID = prjProject.NextID(TableName);
            foreach (DataRow dr in dtEntries.Rows)
            {
                long lRowID = Convert.ToInt64(dr["ID"]);
                if (lRowID >= lID)
                {
                    lID = lRowID + 1;
                }
            }
            DataRow drNew = dtEntries.NewRow();
            drNew["ID"] = lID;
            drNew["Name"] = sName.Trim();
            if (TableName == "Equipment")
            {
                drNew["FacilityID"] = prjProject.Data.Tables["Facility"].Rows[0]["ID"];
                drNew["EmissionSource"] = false;
            }
            dtEntries.Rows.Add(drNew);
            return lID;
        }

        /// <summary>
        /// Renames the entry; false when the name is empty or used by another entry.
        /// </summary>
        public bool Rename(long lID, string sName)
        {
            DataRow dr = Find(dtEntries, lID);
            if (dr == null || !IsNameFree(sName, lID))
            {
                return false;
            }
            dr["Name"] = sName.Trim();
            return true;
        }

        /// <summary>
        /// Removes the entry.
        /// </summary>
        public void Delete(long lID)
        {
            DataRow dr = Find(dtEntries, lID);
            if (dr != null)
            {
                dtEntries.Rows.Remove(dr);
            }
        }

        /// <summary>
        /// Puts the edited entries into the project table, writes the project and rebuilds the
        /// lists of this kind. False when the project could not be written.
        /// </summary>
        public bool Save()
        {
            DataTable dtProject = prjProject.Data.Tables[TableName];
            for (int i = dtProject.Rows.Count - 1; i >= 0; i--)
            {
                if (Find(dtEntries, Convert.ToInt64(dtProject.Rows[i]["ID"])) == null)
                {
                    dtProject.Rows.RemoveAt(i);
                }
            }
            foreach (DataRow dr in dtEntries.Rows)
            {
                DataRow drProject = Find(dtProject, Convert.ToInt64(dr["ID"]));
                if (drProject == null)
                {
                    dtProject.Rows.Add(dr.ItemArray);
                }
                else
                {
                    drProject["Name"] = dr["Name"];
                }
            }
            if (!prjProject.Save())
            {
                return false;
            }
            if (dopOperation != null)
            {
                DynamicListManager.GetDynamicListManagerSingleton(pnlProject, dopOperation.StepID).SourceDataListUpdateNotification(TableName, dopOperation);
            }
            return true;
        }

        private bool IsNameFree(string sName, long lExceptID)
        {
            if (sName == null || sName.Trim() == "")
            {
                return false;
            }
            foreach (DataRow dr in dtEntries.Rows)
            {
                if (Convert.ToInt64(dr["ID"]) != lExceptID && String.Equals(dr["Name"] as string, sName.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        private static DataRow Find(DataTable dt, long lID)
        {
            foreach (DataRow dr in dt.Rows)
            {
                if (Convert.ToInt64(dr["ID"]) == lID)
                {
                    return dr;
                }
            }
            return null;
        }
    }
}
