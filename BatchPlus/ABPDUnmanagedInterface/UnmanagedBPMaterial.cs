using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.ABPDUnmanagedInterface
{
    /// <summary>
    /// Unit conversion for the field controls (singleton). Converts like ABPDConversion, but a
    /// blank or unknown unit leaves the value as it is, so a unit change on a field without a
    /// previous unit does not stop the editor.
    /// </summary>
    public class UnmanagedBPMaterial
    {
        private static UnmanagedBPMaterial ubpmSingleton = null;

        /// <summary>
        /// Returns the one instance.
        /// </summary>
        public static UnmanagedBPMaterial GetUnManagedBPMaterialSingleton()
        {
            if (ubpmSingleton == null)
            {
                ubpmSingleton = new UnmanagedBPMaterial();
            }
            return ubpmSingleton;
        }

        /// <summary>
        /// Converts a value in unit sUOM to the internal unit.
        /// </summary>
        public double UserToInternal(string sUOM, double dValue, int n1, int n2)
        {
            if (!ABPDConversion.IsKnownUnit(sUOM))
            {
                return dValue;
            }
            return ABPDConversion.UserToInternal(sUOM, dValue, n1, n2);
        }

        /// <summary>
        /// Converts a value in the internal unit to unit sUOM.
        /// </summary>
        public double InternalToUser(string sUOM, double dValue, int n1, int n2)
        {
            if (!ABPDConversion.IsKnownUnit(sUOM))
            {
                return dValue;
            }
            return ABPDConversion.InternalToUser(sUOM, dValue, n1, n2);
        }
    }
}
