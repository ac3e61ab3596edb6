using System;
using System.Globalization;

namespace BelneLia.BatchPlus.Utility
{
    /// <summary>
    /// String comparison for sorting lists shown to the user.
    /// </summary>
    public static class SortHelper
    {
        /// <summary>
        /// Compares a and b by the current culture, ignoring case; null sorts first.
        /// </summary>
        public static int Compare(string a, string b)
        {
            if (a == null)
            {
                return b == null ? 0 : -1;
            }
            if (b == null)
            {
                return 1;
            }
            return String.Compare(a, b, CultureInfo.CurrentCulture, CompareOptions.IgnoreCase);
        }
    }
}
