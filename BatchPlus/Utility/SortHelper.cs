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
            return String.Compare(a, b, CultureInfo.CurrentCulture, CompareOptions.IgnoreCase);
        }
    }
}
