/*
 * Checks four helpers that run without WPF. Error reports reach the status log only when the call
 * asks for it, and they arrive as one tab-separated line. RTF turns into plain text, and input
 * that is not RTF is refused. The sort comparer puts null first and ignores case. The coverage
 * counter keeps one instance per class, with a count for each method.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BelneLia.ABPDCodeCoverage;
using BelneLia.BatchPlus.ErrorReporter;
using BelneLia.BatchPlus.Utility;
using Xunit;

namespace OperationsUICWPF.Tests
{
    /// <summary>
    /// Rules of the infrastructure helpers that run without WPF.
    /// </summary>
    public class InfraTests
    {
        [Fact]
        public void ReportError_OnlyLoggedCallsReachTheStatusLog()
        {
            // The GUID suffixes make both markers unique, so lines left in the shared status log
            // by earlier runs can neither match them nor be mistaken for them.
            string sSilent = "silent " + Guid.NewGuid().ToString();
            string sLogged = "logged " + Guid.NewGuid().ToString();

            ErrorReporter.ReportError("Infra test", ErrorLevel.Information, sSilent, false, false, false);
            // Only this call sets the last two flags to true, and only its message is expected in
            // the log.
            ErrorReporter.ReportError("Infra test", ErrorLevel.High, sLogged + "\r\nsecond line", false, true, true);

            string[] asLines = File.ReadAllLines(ErrorReporter.StatusLogPath);
            string sFound = null;
            foreach (string sLine in asLines)
            {
                Assert.DoesNotContain(sSilent, sLine);
                if (sLine.Contains(sLogged))
                {
                    sFound = sLine;
                }
            }
            Assert.NotNull(sFound);
            // The expected tail is a tab, the level name, a tab, the caption, a tab and the
            // message with its CR LF turned into a space; whatever comes before the first of these
            // tabs is not checked.
            Assert.EndsWith("\tHigh\tInfra test\t" + sLogged + " second line", sFound);
        }

        [Fact]
        public void RtfToText_KeepsTheTextAndDropsTheTables()
        {
            string sRTF = "{\\rtf1\\ansi\\uc1{\\fonttbl{\\f0 Arial;}}{\\colortbl;\\red0\\green0\\blue0;}"
                + "{\\*\\generator Writer;}\\f0\\fs20 Hello\\tab W\\'e9lt \\{x\\}\\par\r\n"
                + "Price \\u8364?5\\line end\\par}";
            string sText = "";

            Assert.True(General.RtfToText(ref sRTF, ref sText));
            Assert.Equal("Hello\tW\u00e9lt {x}\r\nPrice \u20ac5\r\nend", sText);

            string sPlain = "not rich text";
            string sUnchanged = "unchanged";
            // Input without the RTF header returns false and leaves the output argument as it was.
            Assert.False(General.RtfToText(ref sPlain, ref sUnchanged));
            Assert.Equal("unchanged", sUnchanged);
        }

        [Fact]
        public void SortHelper_SortsNullFirstThenIgnoringCase()
        {
            List<string> lst = new List<string>(new string[] { "beta", "Charlie", null, "alpha" });

            lst.Sort(SortHelper.Compare);

            // Ordinal order would put "Charlie" before "alpha", so "Charlie" coming last shows
            // that case is ignored.
            Assert.Equal(new string[] { null, "alpha", "beta", "Charlie" }, lst.ToArray());
        }

        [Fact]
        public void CodeCoverage_CountsCallsPerMethodForOneInstancePerClass()
        {
            ABPDCodeCoverage abpdcc = ABPDCodeCoverage.GetABPDCodeCoverage(typeof(InfraTests));
            MethodBase mb = MethodBase.GetCurrentMethod();

            abpdcc.LogMethodCall(mb);
            // Getting the coverage object again for the same type must give the same instance,
            // because the expected count of 2 includes this call; the null call adds nothing.
            ABPDCodeCoverage.GetABPDCodeCoverage(typeof(InfraTests)).LogMethodCall(mb);
            abpdcc.LogMethodCall(null);

            Assert.Equal(2, abpdcc.GetCallCount(mb));
            // A different type has its own instance, so its count for this method stays 0.
            Assert.Equal(0, ABPDCodeCoverage.GetABPDCodeCoverage(typeof(ErrorReporter)).GetCallCount(mb));
        }
    }
}
