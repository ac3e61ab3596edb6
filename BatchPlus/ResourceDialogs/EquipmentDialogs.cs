using System.Windows;
using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.ResourceDialogs
{
    /// <summary>
    /// Modal editor of the project's equipment.
    /// </summary>
    public class EquipmentDialogs : ResourceEditorWindow
    {
        /// <summary>
        /// Opens on the given equipment (-1: none); the flags are not used. Throws
        /// ABPDInsufficientFacilities when the project has no facility.
        /// </summary>
        public EquipmentDialogs(Window owner, ABPDProjectNamesLocations pnl, DataOperation dop, bool b1, long lEquipmentID, int n1, int n2, bool b2)
            : base(owner, new ResourceEditor(pnl, dop, "Equipment"), "Equipment", lEquipmentID)
        {
        }
    }
}
