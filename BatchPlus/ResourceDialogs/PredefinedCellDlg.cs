using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.ResourceDialogs
{
    /// <summary>
    /// Modal editor of the project's predefined cells.
    /// </summary>
    public class PredefinedCellDlg : ResourceEditorWindow
    {
        /// <summary>
        /// Opens on the given cell (-1: none); the flag is not used.
        /// </summary>
        public PredefinedCellDlg(ABPDProjectNamesLocations pnl, DataOperation dop, long lCellID, bool b)
            : base(null, new ResourceEditor(pnl, dop, "Cell"), "Predefined Cells", lCellID)
        {
        }
    }
}
