using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.ResourceDialogs
{
    /// <summary>
    /// Modal editor of the project's utilities. Only names are edited; a new utility has no temperature.
    /// </summary>
    public class UtilityDlg : ResourceEditorWindow
    {
        /// <summary>
        /// Opens on the given utility (-1: none); the flag is not used.
        /// </summary>
        public UtilityDlg(ABPDProjectNamesLocations pnl, bool b, DataOperation dop, long lFacilityID)
            : base(null, new ResourceEditor(pnl, dop, "Utility"), "Utilities", lFacilityID)
        {
        }
    }
}
