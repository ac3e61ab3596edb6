using System;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Unit conversion between user units and the internal units (kg, m3, K, s, Pa, m2), with the
    /// factors and offsets of the shipped language database.
    /// </summary>
    public static class ABPDConversion
    {
        /// <summary>
        /// Converts a value in the unit with this code to the internal unit. The two ints are kept
        /// for the callers and have no effect. An unknown unit throws.
        /// </summary>
        public static double UserToInternal(string sUnitCode, double dValue, int n1, int n2)
        {
            StaticListItem sliUnit = GetUnit(sUnitCode);
            return dValue * sliUnit.Factor + sliUnit.Offset;
        }

        /// <summary>
        /// Converts a value in the internal unit to the unit with this code. An unknown unit throws.
        /// </summary>
        public static double InternalToUser(string sUnitCode, double dValue, int n1, int n2)
        {
            StaticListItem sliUnit = GetUnit(sUnitCode);
            return (dValue - sliUnit.Offset) / sliUnit.Factor;
        }

        /// <summary>
        /// True when the shipped language database knows a unit with this code.
        /// </summary>
        internal static bool IsKnownUnit(string sUnitCode)
        {
            return StaticListDataManager.GetStaticListDataManager(StaticListDataManager.ShippedLanguageDatabase).FindUnit(sUnitCode) != null;
        }

        private static StaticListItem GetUnit(string sUnitCode)
        {
            StaticListItem sliUnit = StaticListDataManager.GetStaticListDataManager(StaticListDataManager.ShippedLanguageDatabase).FindUnit(sUnitCode);
            if (sliUnit == null)
            {
                throw new ArgumentException("Unknown unit of measure: " + sUnitCode);
            }
            return sliUnit;
        }
    }
}
