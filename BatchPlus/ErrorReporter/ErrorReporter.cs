using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;

namespace BelneLia.BatchPlus.ErrorReporter
{
    /// <summary>
    /// Reports errors and notices: shows them to the user in a message box and/or appends them to
    /// the ABPD status log, a text file in the temp folder that users send in with a problem.
    /// </summary>
    public static class ErrorReporter
    {
        private static readonly object oLogLock = new object();

        /// <summary>
        /// The ABPD status log file.
        /// </summary>
        internal static string StatusLogPath
        {
            get
            {
                return Path.Combine(Path.GetTempPath(), "ABPDStatusLog.txt");
            }
        }

        /// <summary>
        /// Reports sMessage from sSource. bLog appends a line (time, level, source, message) to
        /// the status log; bShowUser shows a message box captioned with the source and level;
        /// bDetails adds the level and source to the message box text.
        /// </summary>
        public static void ReportError(string sSource, ErrorLevel level, string sMessage, bool bShowUser, bool bLog, bool bDetails)
        {
            if (bLog)
            {
                WriteStatusLog(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                    + "\t" + level.ToString() + "\t" + OneLine(sSource) + "\t" + OneLine(sMessage));
            }
            if (bShowUser)
            {
                string sCaption = String.IsNullOrEmpty(sSource) ? level.ToString() : sSource + " - " + level.ToString();
                string sText = sMessage == null ? "" : sMessage;
                if (bDetails)
                {
                    sText = sText + Environment.NewLine + Environment.NewLine + "Details:" + Environment.NewLine
                        + "Level: " + level.ToString() + Environment.NewLine + "Source: " + sSource;
                }
                ShowMessageBox(sCaption, sText, level);
            }
        }

        /// <summary>
        /// Appends one line to the status log. A log that cannot be written is skipped: reporting
        /// must not fail.
        /// </summary>
        private static void WriteStatusLog(string sLine)
        {
            lock (oLogLock)
            {
                try
                {
                    File.AppendAllText(StatusLogPath, sLine + Environment.NewLine);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        private static string OneLine(string s)
        {
            if (s == null)
            {
                return "";
            }
            return s.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');
        }

        /// <summary>
        /// The only WPF call; kept out of line so ReportError compiles without WPF.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShowMessageBox(string sCaption, string sText, ErrorLevel level)
        {
            MessageBoxImage mbi = MessageBoxImage.Warning;
            if (level == ErrorLevel.Information || level == ErrorLevel.Application)
            {
                mbi = MessageBoxImage.Information;
            }
            else if (level == ErrorLevel.High)
            {
                mbi = MessageBoxImage.Error;
            }
            MessageBox.Show(sText, sCaption, MessageBoxButton.OK, mbi);
        }
    }
}
