using System.Collections.Generic;
using System.Globalization;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Number formatting of a project: numbers are stored in the internal (invariant) culture and
    /// shown in the current culture.
    /// </summary>
    public class LanguageManager
    {
        private static Dictionary<string, LanguageManager> dicManagers = new Dictionary<string, LanguageManager>();

        /// <summary>
        /// Returns the language manager of the project.
        /// </summary>
        public static LanguageManager GetLanguageManagerSingleton(ABPDProjectNamesLocations pnl)
        {
            LanguageManager lm;
            if (!dicManagers.TryGetValue(pnl.ProjectFolder, out lm))
            {
                lm = new LanguageManager();
                dicManagers[pnl.ProjectFolder] = lm;
            }
            return lm;
        }

        /// <summary>
        /// The culture of stored numbers: "12.5" reads the same under every locale.
        /// </summary>
        public static CultureInfo CultureInfoInternal
        {
            get { return CultureInfo.InvariantCulture; }
        }

        /// <summary>
        /// Rounds the double to 10 significant digits, which drops the noise of unit conversions
        /// (0.30000000000000004 becomes 0.3).
        /// </summary>
        public double FormatDouble(double d)
        {
            if (double.IsNaN(d) || double.IsInfinity(d))
            {
                return d;
            }
            return double.Parse(d.ToString("G10", CultureInfoInternal), NumberStyles.Float, CultureInfoInternal);
        }

        /// <summary>
        /// Turns a number stored in the internal culture into the text shown in the current culture.
        /// Text that is not a number is returned unchanged.
        /// </summary>
        public string FormatDoubleForDisplay(string s)
        {
            double d;
            if (s == null || !double.TryParse(s.Trim(), NumberStyles.Float, CultureInfoInternal, out d))
            {
                return s;
            }
            return FormatDouble(d).ToString(CultureInfo.CurrentCulture);
        }
    }
}
