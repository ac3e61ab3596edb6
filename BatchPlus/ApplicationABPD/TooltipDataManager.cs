using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.ApplicationABPD
{
    /// <summary>
    /// Loads the tooltip data of a project into its TooltipManager, which holds it.
    /// </summary>
    public static class TooltipDataManager
    {
        /// <summary>
        /// Prepares the project's tooltip manager for a new form: its headers are read again from
        /// the definitions on first use.
        /// </summary>
        public static void ConstructTooltipDataManager(ABPDProjectNamesLocations pnl)
        {
            TooltipManager.GetTooltipManager(pnl).Reload();
        }
    }
}
