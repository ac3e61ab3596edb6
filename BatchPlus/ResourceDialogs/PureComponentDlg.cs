using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.ResourceDialogs
{
    /// <summary>
    /// Modal editor of the project's pure components (materials).
    /// </summary>
    public class PureComponentDlg : ResourceEditorWindow
    {
        /// <summary>
        /// Opens on the given material (-1: none); the flags and the existing components are not used.
        /// </summary>
        public PureComponentDlg(ABPDProjectNamesLocations pnl, DataOperation dop, bool b1, bool b2, bool b3, long lMaterialID, long[] alExisting)
            : base(null, new ResourceEditor(pnl, dop, "Material"), "Pure Components", lMaterialID)
        {
        }
    }
}
