using System.Windows;
using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.ResourceDialogs
{
    /// <summary>
    /// Modal editor of the project's reactions.
    /// </summary>
    public class ReactionDlg : ResourceEditorWindow
    {
        /// <summary>
        /// Opens on the given reaction (-1: none) over the owner.
        /// </summary>
        public ReactionDlg(Window owner, long lReactionID, DataOperation dop, ABPDProjectNamesLocations pnl)
            : base(owner, new ResourceEditor(pnl, dop, "Reaction"), "Reactions", lReactionID)
        {
        }
    }
}
