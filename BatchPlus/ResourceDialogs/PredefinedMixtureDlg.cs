using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.ResourceDialogs
{
    /// <summary>
    /// Modal editor of the project's predefined mixtures.
    /// </summary>
    public class PredefinedMixtureDlg : ResourceEditorWindow
    {
        /// <summary>
        /// Opens on the given mixture (-1: none); the flag is not used.
        /// </summary>
        public PredefinedMixtureDlg(ABPDProjectNamesLocations pnl, DataOperation dop, long lMixtureID, bool b)
            : base(null, new ResourceEditor(pnl, dop, "PredefinedMixture"), "Predefined Mixtures", lMixtureID)
        {
        }
    }
}
