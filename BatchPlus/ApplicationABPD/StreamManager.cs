using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.Operations.Commands;
using BelneLia.BatchPlus.Operations.DynamicListManager;

namespace BelneLia.BatchPlus.ApplicationABPD
{
    /// <summary>
    /// The stream names of one operation step, kept in the project's Stream table (one instance per
    /// DataOperation). A step sees the streams it defines (StepID = the step) and the custom ones
    /// (StepID = 0). Names are unique in the whole project.
    /// </summary>
    public class StreamManager
    {
        private static Dictionary<DataOperation, StreamManager> dicManagers = new Dictionary<DataOperation, StreamManager>();

        private DataOperation dop;
        private List<string> lstStreamNames;

        private StreamManager(DataOperation dopArg)
        {
            dop = dopArg;
            lstStreamNames = ReadStreamNames(dop.ABPDProjectNamesLocations, dop.StepID);
        }

        /// <summary>
        /// Rereads the stream names of every manager of this step after the step's data changed, and
        /// makes the step's list manager read its lists again.
        /// </summary>
        public static void StepDatabaseUpdated(ABPDProjectNamesLocations pnl, long lStepID)
        {
            DynamicListManager.ForgetLists(pnl, lStepID);
            foreach (StreamManager sm in dicManagers.Values)
            {
                if (sm.dop.StepID == lStepID && sm.dop.ABPDProjectNamesLocations.ProjectFolder == pnl.ProjectFolder)
                {
                    sm.lstStreamNames = ReadStreamNames(pnl, lStepID);
                }
            }
        }

        /// <summary>
        /// Returns the stream manager of this operation.
        /// </summary>
        public static StreamManager GetStreamManager(DataOperation dop)
        {
            StreamManager sm;
            if (!dicManagers.TryGetValue(dop, out sm))
            {
                sm = new StreamManager(dop);
                dicManagers[dop] = sm;
            }
            return sm;
        }

        /// <summary>
        /// The names of the streams of a step in the project's Stream table: the step's own ones and
        /// the custom ones. The dynamic list "Stream" uses the same names.
        /// </summary>
        internal static List<string> ReadStreamNames(ABPDProjectNamesLocations pnl, long lStepID)
        {
            List<string> lst = new List<string>();
            foreach (DataRow dr in Project.GetProject(pnl).Data.Tables["Stream"].Rows)
            {
                long lRowStepID = ToLong(dr["StepID"]);
                if (lRowStepID == lStepID || lRowStepID == 0)
                {
                    lst.Add(Convert.ToString(dr["Name"]));
                }
            }
            return lst;
        }

        /// <summary>
        /// The stream names this step sees.
        /// </summary>
        public List<string> StreamNames
        {
            get { return new List<string>(lstStreamNames); }
        }

        /// <summary>
        /// True when a stream of this name exists anywhere in the project.
        /// </summary>
        public bool Exists(string sName)
        {
            return FindRow(sName, false) != null;
        }

        /// <summary>
        /// Adds a stream defined by this step and saves the project; false when the name is empty or
        /// already used.
        /// </summary>
        public bool AddStream(string sName)
        {
            if (string.IsNullOrEmpty(sName) || sName.Trim().Length == 0 || Exists(sName))
            {
                return false;
            }
            Project prj = Project.GetProject(dop.ABPDProjectNamesLocations);
            DataTable dt = prj.Data.Tables["Stream"];
            DataRow dr = dt.NewRow();
            dr["ID"] = prj.NextID("Stream");
            dr["Name"] = sName;
            dr["StepID"] = dop.StepID;
            dt.Rows.Add(dr);
            lstStreamNames.Add(sName);
            prj.Save();
            return true;
        }

        /// <summary>
        /// Removes a stream of this step or a custom one and saves the project; false when this step
        /// has no such stream.
        /// </summary>
        public bool DeleteStream(string sName)
        {
            DataRow dr = FindRow(sName, true);
            if (dr == null)
            {
                return false;
            }
            dr.Table.Rows.Remove(dr);
            lstStreamNames.Remove(sName);
            Project.GetProject(dop.ABPDProjectNamesLocations).Save();
            return true;
        }

        /// <summary>
        /// Renames a stream of this step or a custom one, also in the stored values of the stream
        /// fields of every step, and saves the project. False (nothing changes) when the old name is not a stream of this
        /// step or the new name is empty or already used.
        /// </summary>
        public bool RenameStream(string sOldName, string sNewName)
        {
            DataRow dr = FindRow(sOldName, true);
            if (dr == null || string.IsNullOrEmpty(sNewName) || Exists(sNewName))
            {
                return false;
            }
            dr["Name"] = sNewName;
            int nIndex = lstStreamNames.IndexOf(sOldName);
            if (nIndex >= 0)
            {
                lstStreamNames[nIndex] = sNewName;
            }
            Project prj = Project.GetProject(dop.ABPDProjectNamesLocations);
            foreach (DataRow drValue in prj.Data.Tables["ElementValue"].Rows)
            {
                if (Convert.ToString(drValue["Value"]) == sOldName && IsStreamField(drValue))
                {
                    drValue["Value"] = sNewName;
                }
            }
            prj.Save();
            return true;
        }

        /// <summary>
        /// True when a stream field of another step stores the stream name; lStreamLinkageID is then
        /// the ID of that step, else null.
        /// </summary>
        public bool IsStreamUsed(string sName, out long? lStreamLinkageID)
        {
            lStreamLinkageID = null;
            if (string.IsNullOrEmpty(sName))
            {
                return false;
            }
            foreach (DataRow dr in Project.GetProject(dop.ABPDProjectNamesLocations).Data.Tables["ElementValue"].Rows)
            {
                long lStepID = ToLong(dr["StepID"]);
                if (lStepID != dop.StepID && Convert.ToString(dr["Value"]) == sName && IsStreamField(dr))
                {
                    lStreamLinkageID = lStepID;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when another step defines a stream of this name.
        /// </summary>
        public bool IsStreamDefinedInOtherOperation(string sName)
        {
            DataRow dr = FindRow(sName, false);
            if (dr == null)
            {
                return false;
            }
            long lStepID = ToLong(dr["StepID"]);
            return lStepID != 0 && lStepID != dop.StepID;
        }

        /// <summary>
        /// Records the error "ErrorIfStreamNameUsed" on the current row of a stream field whose value
        /// is a stream that another step defines, and clears it for any other value.
        /// </summary>
        public void CheckStreamName(DataElement de)
        {
            de.ErrorMessages_Clear("ErrorIfStreamNameUsed", CommandEvents.OnEditValueChanged);
            if (IsStreamDefinedInOtherOperation(de.Value))
            {
                de.ErrorMessages_Add("ErrorIfStreamNameUsed", CommandEvents.OnEditValueChanged, "The stream '" + de.Value + "' is defined by another operation step. Enter another name.");
            }
        }

        /// <summary>
        /// True when the stored value belongs to a stream field: an element type that the
        /// definitions show as a streams editor.
        /// </summary>
        private static bool IsStreamField(DataRow drValue)
        {
            if (drValue["EncodedKey"] == DBNull.Value)
            {
                return false;
            }
            Key k = new Key(Convert.ToUInt64(drValue["EncodedKey"], CultureInfo.InvariantCulture));
            return OperationsTypeManager.GetOperationsTypeManagerSingleton().IsStreamsEditorType(k.DataElementTypeID, k.Type);
        }

        /// <summary>
        /// A stored number as long; an empty cell counts as 0.
        /// </summary>
        private static long ToLong(object o)
        {
            if (o == null || o == DBNull.Value)
            {
                return 0;
            }
            return Convert.ToInt64(o);
        }

        /// <summary>
        /// The Stream row of this name, in the whole project or (bThisStepOnly) among the streams
        /// this step sees; null when none.
        /// </summary>
        private DataRow FindRow(string sName, bool bThisStepOnly)
        {
            if (sName == null)
            {
                return null;
            }
            foreach (DataRow dr in Project.GetProject(dop.ABPDProjectNamesLocations).Data.Tables["Stream"].Rows)
            {
                if (Convert.ToString(dr["Name"]) == sName)
                {
                    long lStepID = ToLong(dr["StepID"]);
                    if (!bThisStepOnly || lStepID == 0 || lStepID == dop.StepID)
                    {
                        return dr;
                    }
                }
            }
            return null;
        }
    }
}
