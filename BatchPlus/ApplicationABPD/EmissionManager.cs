using System.Collections.Generic;
using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.ApplicationABPD
{
    /// <summary>
    /// Emission helpers of a project for the emission page controller, whose pages are the
    /// emission configurations (one per emission-source equipment).
    /// </summary>
    public class EmissionManager
    {
        private const string sEmissionsList = "EquipmentID:EmissionsEquipmentSources";

        private static Dictionary<string, EmissionManager> dicManagers = new Dictionary<string, EmissionManager>();

        /// <summary>
        /// Returns the emission manager of the project.
        /// </summary>
        public static EmissionManager GetEmissionManager(ABPDProjectNamesLocations pnl)
        {
            EmissionManager em;
            if (!dicManagers.TryGetValue(pnl.ProjectFolder, out em))
            {
                em = new EmissionManager();
                dicManagers[pnl.ProjectFolder] = em;
            }
            return em;
        }

        /// <summary>
        /// The operation's elements that hold equipment (list "Equipment"), each once: their values
        /// are the equipment the emission page controller may configure.
        /// </summary>
        public List<DataElement> GetEmissionSourceDataElements(DataOperation dop)
        {
            List<DataElement> lst = new List<DataElement>();
            foreach (DataElement de in dop.Elements)
            {
                if (de.InternalListName == "Equipment")
                {
                    lst.Add(de);
                }
            }
            return lst;
        }

        /// <summary>
        /// Copies the non-ideal parameters of the emission configuration shown to every other
        /// configuration: the single-row fields of the emission page manager, except the fields
        /// that choose a configuration (the page controller and other list fields that are not
        /// units). True when a value was copied.
        /// </summary>
        public bool CopyNonIdealParamtersInDop(DataOperation dop)
        {
            PageManager pm = null;
            foreach (DataElement de in dop.DataElements.Values)
            {
                if (de.InternalListName == sEmissionsList && de.PageManager != null)
                {
                    pm = de.PageManager;
                    break;
                }
            }
            if (pm == null || pm.PageCount < 2)
            {
                return false;
            }
            List<DataElement> lstParameters = new List<DataElement>();
            foreach (DataElement de in pm.ManagedElements)
            {
                bool bChoosesConfiguration = de.InternalListName != null && de.AssociatedValue == null;
                if (de != pm.ManagerElement && !de.IsColumn && !bChoosesConfiguration && !lstParameters.Contains(de))
                {
                    lstParameters.Add(de);
                }
            }
            int nCurrentPage = pm.PageIndex;
            List<string> lstValues = new List<string>();
            List<bool[]> lstFlags = new List<bool[]>();
            foreach (DataElement de in lstParameters)
            {
                de.RowIndex = 0;
                lstValues.Add(de.Value);
                lstFlags.Add(new bool[] { de.IsUserValue, de.IsLoadedValue, de.IsDefaultValue });
            }
            for (int nPage = 0; nPage < pm.PageCount; nPage++)
            {
                if (nPage == nCurrentPage)
                {
                    continue;
                }
                pm.PageIndex = nPage;
                for (int i = 0; i < lstParameters.Count; i++)
                {
                    DataElement de = lstParameters[i];
                    de.RowIndex = 0;
                    de.Value = lstValues[i];
                    de.IsUserValue = lstFlags[i][0];
                    de.IsLoadedValue = lstFlags[i][1];
                    de.IsDefaultValue = lstFlags[i][2];
                }
            }
            pm.PageIndex = nCurrentPage;
            return lstParameters.Count > 0;
        }
    }
}
