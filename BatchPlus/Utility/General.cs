using System;
using System.Collections.Generic;
using System.Text;

namespace BelneLia.BatchPlus.Utility
{
    /// <summary>
    /// General helpers: converting rich text (RTF) to plain text.
    /// </summary>
    public static class General
    {
        /// <summary>
        /// Destinations whose text is not part of the document.
        /// </summary>
        private static readonly HashSet<string> hsSkippedDestinations = new HashSet<string>(new string[]
        {
            "fonttbl", "colortbl", "stylesheet", "info", "pict", "object", "header", "headerl", "headerr",
            "footer", "footerl", "footerr", "listtable", "listoverridetable", "rsidtbl", "generator",
            "themedata", "colorschememapping", "datastore", "latentstyles", "xmlnstbl", "fldinst", "filetbl"
        });

        /// <summary>
        /// 1: comments are stored as Unicode plain text converted from their RTF.
        /// </summary>
        public static int iUnicode
        {
            get
            {
                // A constant; no state changes it.
                return 1;
            }
        }

        /// <summary>
        /// Converts the RTF in sRTF to plain text in sText. Font, colour and style tables, document
        /// info and ignorable destinations are dropped; \par and \line become line breaks, \tab a
        /// tab, \'hh a Windows-1252 character and \uN a Unicode character (its \ucN fallback
        /// characters are skipped). The line break that ends the last paragraph is dropped. Returns
        /// false, leaving sText unchanged, when sRTF is not RTF.
        /// </summary>
        public static bool RtfToText(ref string sRTF, ref string sText)
        {
            // Leading whitespace is allowed before the header. The test is ordinal and
            // case-sensitive, so "{\RTF" is rejected.
            if (sRTF == null || !sRTF.TrimStart().StartsWith("{\\rtf", StringComparison.Ordinal))
            {
                return false;
            }
            Encoding enc = System.Text.CodePagesEncodingProvider.Instance.GetEncoding(1252);
            // When the code-pages provider has no Windows-1252 encoding, Latin-1 decodes the \'hh
            // bytes instead.
            if (enc == null)
            {
                enc = Encoding.Latin1;
            }
            StringBuilder sb = new StringBuilder();
            Stack<bool> stbSkip = new Stack<bool>();
            Stack<int> stnUc = new Stack<int>();
            bool bSkip = false;
            int nUc = 1;
            int nFallbackLeft = 0;
            int i = 0;
            int n = sRTF.Length;
            while (i < n)
            {
                char c = sRTF[i];
                if (c == '{')
                {
                    stbSkip.Push(bSkip);
                    stnUc.Push(nUc);
                    nFallbackLeft = 0;
                    i++;
                }
                else if (c == '}')
                {
                    // An unmatched '}' with empty stacks keeps the current state instead of
                    // throwing.
                    if (stbSkip.Count > 0)
                    {
                        bSkip = stbSkip.Pop();
                        nUc = stnUc.Pop();
                    }
                    nFallbackLeft = 0;
                    i++;
                }
                else if (c == '\r' || c == '\n')
                {
                    // Raw line breaks in RTF source are formatting only; paragraphs come from \par
                    // and \line.
                    i++;
                }
                else if (c != '\\')
                {
                    AppendText(sb, c.ToString(), bSkip, ref nFallbackLeft);
                    i++;
                }
                else if (i + 1 >= n)
                {
                    // A lone backslash at the very end of the input is dropped.
                    i++;
                }
                else if (IsAsciiLetter(sRTF[i + 1]))
                {
                    int j = i + 1;
                    while (j < n && IsAsciiLetter(sRTF[j]))
                    {
                        j++;
                    }
                    string sWord = sRTF.Substring(i + 1, j - i - 1);
                    int nParamStart = j;
                    if (j < n && (sRTF[j] == '-' || Char.IsDigit(sRTF[j])))
                    {
                        j++;
                        while (j < n && Char.IsDigit(sRTF[j]))
                        {
                            j++;
                        }
                    }
                    int nParam = 0;
                    bool bHasParam = Int32.TryParse(sRTF.Substring(nParamStart, j - nParamStart), out nParam);
                    // One space after a control word is its delimiter and is not text.
                    if (j < n && sRTF[j] == ' ')
                    {
                        j++;
                    }
                    i = j;

                    // Skipping lasts until the '}' that closes the current group restores the
                    // saved flag.
                    if (hsSkippedDestinations.Contains(sWord))
                    {
                        bSkip = true;
                    }
                    else if (sWord == "par" || sWord == "line")
                    {
                        AppendText(sb, "\r\n", bSkip, ref nFallbackLeft);
                    }
                    else if (sWord == "tab")
                    {
                        AppendText(sb, "\t", bSkip, ref nFallbackLeft);
                    }
                    else if (sWord == "uc" && bHasParam)
                    {
                        nUc = nParam;
                    }
                    else if (sWord == "u" && bHasParam)
                    {
                        AppendText(sb, ((char)(nParam < 0 ? nParam + 65536 : nParam)).ToString(), bSkip, ref nFallbackLeft);
                        nFallbackLeft = nUc;
                    }
                }
                else
                {
                    // A backslash followed by a non-letter is a two-character control symbol.
                    char cSymbol = sRTF[i + 1];
                    i += 2;
                    if (cSymbol == '\'')
                    {
                        int nByte;
                        // Without two hex digits nothing is appended, and scanning resumes right
                        // after the quote.
                        if (i + 2 <= n && Int32.TryParse(sRTF.Substring(i, 2), System.Globalization.NumberStyles.HexNumber, null, out nByte))
                        {
                            AppendText(sb, enc.GetString(new byte[] { (byte)nByte }), bSkip, ref nFallbackLeft);
                            i += 2;
                        }
                    }
                    else if (cSymbol == '*')
                    {
                        // \* marks the rest of the group as an ignorable destination.
                        bSkip = true;
                    }
                    else if (cSymbol == '\\' || cSymbol == '{' || cSymbol == '}')
                    {
                        AppendText(sb, cSymbol.ToString(), bSkip, ref nFallbackLeft);
                    }
                    else if (cSymbol == '~')
                    {
                        AppendText(sb, "\u00A0", bSkip, ref nFallbackLeft);
                    }
                    else if (cSymbol == '\r' || cSymbol == '\n')
                    {
                        // A backslash before a line break is a paragraph mark.
                        AppendText(sb, "\r\n", bSkip, ref nFallbackLeft);
                    }
                }
            }
            string sResult = sb.ToString();
            // Only one trailing line break is removed; earlier empty paragraphs stay.
            if (sResult.EndsWith("\r\n", StringComparison.Ordinal))
            {
                sResult = sResult.Substring(0, sResult.Length - 2);
            }
            sText = sResult;
            return true;
        }

        /// <summary>
        /// Appends s unless the group is skipped or s is a fallback character of a \uN.
        /// </summary>
        private static void AppendText(StringBuilder sb, string s, bool bSkip, ref int nFallbackLeft)
        {
            // The skip check comes first, so text inside a skipped group does not use up pending
            // fallback characters.
            if (bSkip)
            {
                return;
            }
            if (nFallbackLeft > 0)
            {
                nFallbackLeft--;
                return;
            }
            sb.Append(s);
        }

        private static bool IsAsciiLetter(char c)
        {
            // Only ASCII letters form control words, so any other character ends the word.
            return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
        }
    }
}
