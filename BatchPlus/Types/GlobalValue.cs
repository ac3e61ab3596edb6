using System;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Process-wide switches, read once from environment variables when first used. A switch is
    /// on when its variable is "1"; otherwise it is off.
    /// </summary>
    public static class GlobalValue
    {
        static GlobalValue()
        {
            IsSilkTestEnvirnoment = ReadSwitch("ABPD_SILKTEST");
            NotShowError = ReadSwitch("ABPD_NOTSHOWERROR");
            NotShowRecipe = ReadSwitch("ABPD_NOTSHOWRECIPE");
            NotDisplayBitmapEffect = ReadSwitch("ABPD_NOTDISPLAYBITMAPEFFECT");
        }

        /// <summary>
        /// (sic) True under the UI-automation test harness (ABPD_SILKTEST): every section starts
        /// expanded and radio buttons run their click path when checked.
        /// </summary>
        public static bool IsSilkTestEnvirnoment { get; private set; }

        /// <summary>
        /// ABPD_NOTSHOWERROR: no error/warning roll call, field marks or section-header error lists.
        /// </summary>
        public static bool NotShowError { get; private set; }

        /// <summary>
        /// ABPD_NOTSHOWRECIPE: the recipe viewer neither rebuilds nor stores the recipe text.
        /// </summary>
        public static bool NotShowRecipe { get; private set; }

        /// <summary>
        /// ABPD_NOTDISPLAYBITMAPEFFECT: field marks still change but no glow is drawn.
        /// </summary>
        public static bool NotDisplayBitmapEffect { get; private set; }

        private static bool ReadSwitch(string sVariable)
        {
            return Environment.GetEnvironmentVariable(sVariable) == "1";
        }
    }
}
