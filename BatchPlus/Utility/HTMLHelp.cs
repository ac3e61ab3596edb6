using System;
using System.Diagnostics;
using System.IO;

namespace BelneLia.BatchPlus.Utility
{
    /// <summary>
    /// Opens compiled HTML help (.chm) files at a topic.
    /// </summary>
    public static class HTMLHelp
    {
        /// <summary>
        /// Hands sHelpFile and lTopicID to the Windows HTML Help viewer (hh.exe -mapid). A relative
        /// file name is looked up beside the application. A null or empty file name opens the
        /// application's main help file. A viewer that cannot be started is reported to the user,
        /// not logged.
        /// </summary>
        public static void displayHelp(string sHelpFile, long lTopicID)
        {
            string sPath = String.IsNullOrEmpty(sHelpFile) ? "BatchPlus.chm" : sHelpFile;
            if (!Path.IsPathRooted(sPath))
            {
                sPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sPath);
            }
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo("hh.exe", "-mapid " + lTopicID.ToString() + " \"" + sPath + "\"");
                psi.UseShellExecute = false;
                Process prc = Process.Start(psi);
                if (prc != null)
                {
                    prc.Dispose();
                }
            }
            catch (Exception ex)
            {
                ErrorReporter.ErrorReporter.ReportError("Help", ErrorReporter.ErrorLevel.MediumHigh,
                    "The help viewer could not be started for " + sPath + ": " + ex.Message, true, false, false);
            }
        }
    }
}
