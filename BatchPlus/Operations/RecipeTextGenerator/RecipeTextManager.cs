using System.Collections.Generic;
using System.Text;
using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.Operations.RecipeTextGenerator
{
    /// <summary>
    /// Builds the recipe text of an operation from its operation type's recipe template and the
    /// current values of its elements. One instance per project folder; the form points DOP at
    /// its operation before any text is generated.
    /// </summary>
    public class RecipeTextManager
    {
        private static Dictionary<string, RecipeTextManager> dicManagers = new Dictionary<string, RecipeTextManager>();

        private ABPDProjectNamesLocations pnl;
        private string sCurrentString = string.Empty;

        private RecipeTextManager(ABPDProjectNamesLocations pnlArg)
        {
            pnl = pnlArg;
        }

        /// <summary>
        /// Returns the recipe text manager of the project folder, creating it on first use.
        /// </summary>
        public static RecipeTextManager GetRecipeTextManagerSingleton(ABPDProjectNamesLocations pnl)
        {
            string sFolder = pnl.ProjectFolder;
            if (sFolder == null)
            {
                sFolder = string.Empty;
            }

            lock (dicManagers)
            {
                RecipeTextManager rtm;
                if (!dicManagers.TryGetValue(sFolder, out rtm))
                {
                    rtm = new RecipeTextManager(pnl);
                    dicManagers.Add(sFolder, rtm);
                }
                return rtm;
            }
        }

        /// <summary>
        /// The operation whose recipe text is generated.
        /// </summary>
        public DataOperation DOP { get; set; }

        /// <summary>
        /// The full recipe text built by the last call of GetRecipePartList.
        /// </summary>
        public string CurrentString
        {
            get { return sCurrentString; }
        }

        /// <summary>
        /// Returns the parts of the whole recipe (the argument is not used; callers pass null) and
        /// keeps the full text in CurrentString.
        /// </summary>
        public List<RecipePart> GetRecipePartList(object o)
        {
            List<RecipePart> lstParts = BuildParts();
            sCurrentString = BuildText(lstParts, true);
            return lstParts;
        }

        /// <summary>
        /// Returns the plain recipe: only the sentences with their values and units, without range
        /// texts and comment lines.
        /// </summary>
        public string GetPureRecipeText()
        {
            return BuildText(BuildParts(), false);
        }

        /// <summary>
        /// Gives the full recipe text (sentences with values, units and range texts, then the
        /// comment lines) and the IDs of the materials the operation uses, ";"-separated.
        /// </summary>
        public void GetRecipe(out string sRecipe, out string sMaterialIDs)
        {
            sRecipe = BuildText(BuildParts(), true);
            sMaterialIDs = GetMaterialIDs();
        }

        /// <summary>
        /// Every element of DOP once, in encoded key order.
        /// </summary>
        private List<DataElement> GetElements()
        {
            List<DataElement> lstElements = new List<DataElement>(DOP.Elements);
            lstElements.Sort(delegate(DataElement de1, DataElement de2) { return de1.Key.EncodedKey.CompareTo(de2.Key.EncodedKey); });
            return lstElements;
        }

        /// <summary>
        /// One part per template sentence and value (every element of the sentence's data type,
        /// every page, every row with a value), then one part per comment line. Consecutive
        /// sentences on columns of one grid are taken row by row, so each row reads as one
        /// sentence.
        /// </summary>
        private List<RecipePart> BuildParts()
        {
            List<RecipePart> lstParts = new List<RecipePart>();
            if (DOP == null || DOP.OperationType == null)
            {
                return lstParts;
            }

            List<DataElement> lstElements = GetElements();
            List<TypeRecipeSentence> lstSentences = DOP.OperationType.RecipeSentences;
            if (lstSentences == null)
            {
                lstSentences = new List<TypeRecipeSentence>();
            }

            // The elements of each sentence's data type, in key order (all group indexes).
            OperationsTypeManager otm = OperationsTypeManager.GetOperationsTypeManagerSingleton();
            List<List<DataElement>> lstSentenceElements = new List<List<DataElement>>();
            foreach (TypeRecipeSentence trs in lstSentences)
            {
                List<DataElement> lstMatches = new List<DataElement>();
                TypeDataElement tde = otm.GetDataElementType(trs.DataType);
                if (tde != null)
                {
                    foreach (DataElement de in lstElements)
                    {
                        // The type text keeps the unit partner (same ID, Type "UOM") out.
                        if (de.Key.DataElementTypeID == tde.DataElementID && de.Key.Type == tde.Type)
                        {
                            lstMatches.Add(de);
                        }
                    }
                }
                lstSentenceElements.Add(lstMatches);
            }

            int nSentence = 0;
            while (nSentence < lstSentences.Count)
            {
                int nEnd = nSentence + 1;
                List<DataElement> lstRowSpace = GetRowSpace(lstSentenceElements[nSentence]);
                if (lstRowSpace != null)
                {
                    while (nEnd < lstSentences.Count && GetRowSpace(lstSentenceElements[nEnd]) == lstRowSpace)
                    {
                        nEnd++;
                    }
                }

                if (nEnd - nSentence > 1)
                {
                    AddRowParts(lstParts, lstSentences, lstSentenceElements, nSentence, nEnd);
                }
                else
                {
                    foreach (DataElement de in lstSentenceElements[nSentence])
                    {
                        TypeRecipeSentence trs = lstSentences[nSentence];
                        de.IterateItems(() => AddPart(lstParts, trs, de));
                    }
                }
                nSentence = nEnd;
            }

            AddCommentParts(lstParts, lstElements);
            return lstParts;
        }

        /// <summary>
        /// The shared rows of a sentence's one grid column, or null when the sentence does not
        /// have exactly one element that is a column.
        /// </summary>
        private static List<DataElement> GetRowSpace(List<DataElement> lstSentenceElements)
        {
            if (lstSentenceElements.Count != 1 || !lstSentenceElements[0].IsColumn)
            {
                return null;
            }
            return lstSentenceElements[0].AssociatedElements;
        }

        /// <summary>
        /// Adds the parts of the sentences nFirst to nEnd - 1, whose elements are columns of one
        /// grid, row by row: for each page and row, each sentence in turn.
        /// </summary>
        private void AddRowParts(List<RecipePart> lstParts, List<TypeRecipeSentence> lstSentences, List<List<DataElement>> lstSentenceElements, int nFirst, int nEnd)
        {
            DataElement deFirst = lstSentenceElements[nFirst][0];
            deFirst.IterateItems(() =>
            {
                for (int i = nFirst; i < nEnd; i++)
                {
                    DataElement de = lstSentenceElements[i][0];
                    int nOldRowIndex = de.RowIndex;
                    if (deFirst.RowIndex < de.Count)
                    {
                        de.RowIndex = deFirst.RowIndex;
                        AddPart(lstParts, lstSentences[i], de);
                    }
                    de.RowIndex = nOldRowIndex;
                }
            });
        }

        /// <summary>
        /// Adds the part of the sentence for the element's current page and row when that row has
        /// a value (HasData: not blank, not an unchecked box) and its option is chosen (for a grid
        /// row, on that row): the value (list text for a list field), the unit of the same row, the
        /// range texts, and the sentence's texts.
        /// </summary>
        private void AddPart(List<RecipePart> lstParts, TypeRecipeSentence trs, DataElement de)
        {
            if (!de.HasData || !IsChosen(de))
            {
                return;
            }

            RecipePart rp = new RecipePart();
            rp.sPretext = TrimToNull(trs.Pretext);
            rp.sValue = GetDisplayValue(de);
            rp.KeyofValue = de.Key;
            rp.sRangeText = GetRangeTexts(de);
            rp.sPosttext = TrimToNull(trs.Posttext);
            rp.nRowIndex = de.RowIndex;
            rp.nPageIndex = 0;
            if (de.IsPaged)
            {
                rp.nPageIndex = de.PageManager.PageIndex;
            }

            DataElement deUOM = de.AssociatedUOM;
            if (deUOM != null && rp.nRowIndex < deUOM.Count)
            {
                int nOldUOMRowIndex = deUOM.RowIndex;
                deUOM.RowIndex = rp.nRowIndex;
                if (deUOM.HasData)
                {
                    rp.sUOM = GetDisplayValue(deUOM);
                    rp.KeyofUOM = deUOM.Key;
                }
                deUOM.RowIndex = nOldUOMRowIndex;
            }

            lstParts.Add(rp);
        }

        /// <summary>
        /// Adds one comment line per row of the comments set whose text is not empty: the
        /// posttext starts with "\r\n" (the viewer's comment mark), then the comment type's name
        /// and the text, and ends with "\r\n" so the viewer shows each comment on its own line.
        /// </summary>
        private void AddCommentParts(List<RecipePart> lstParts, List<DataElement> lstElements)
        {
            DataElement deType = null;
            DataElement deText = null;
            foreach (DataElement de in lstElements)
            {
                if (de.Name == "CommentTypeID" && deType == null)
                {
                    deType = de;
                }
                else if (de.Name == "CommentText" && deText == null)
                {
                    deText = de;
                }
            }
            if (deText == null)
            {
                return;
            }

            int nOldTextRowIndex = deText.RowIndex;
            int nOldTypeRowIndex = 0;
            if (deType != null)
            {
                nOldTypeRowIndex = deType.RowIndex;
            }

            for (int nRowIndex = 0; nRowIndex < deText.Count; nRowIndex++)
            {
                deText.RowIndex = nRowIndex;
                string sText = deText.Value;
                if (sText == null || sText.Trim().Length == 0)
                {
                    continue;
                }

                string sLine = sText.Trim();
                if (deType != null && nRowIndex < deType.Count)
                {
                    deType.RowIndex = nRowIndex;
                    if (!string.IsNullOrEmpty(deType.Value))
                    {
                        sLine = GetDisplayValue(deType) + ": " + sLine;
                    }
                }

                RecipePart rp = new RecipePart();
                rp.KeyofValue = deText.Key;
                rp.sPosttext = "\r\n" + sLine + "\r\n";
                rp.nRowIndex = nRowIndex;
                rp.nPageIndex = 0;
                lstParts.Add(rp);
            }

            deText.RowIndex = nOldTextRowIndex;
            if (deType != null)
            {
                deType.RowIndex = nOldTypeRowIndex;
            }
        }

        /// <summary>
        /// The value of the current row as the recipe shows it: for a list field the display
        /// text of the list entry, else the value in internal format.
        /// </summary>
        private string GetDisplayValue(DataElement de)
        {
            string sValue = de.Value;
            if (de.InternalListName == null)
            {
                return sValue;
            }

            DynamicListManager.DynamicListManager dlm = DynamicListManager.DynamicListManager.GetDynamicListManagerSingleton(pnl, DOP.StepID);
            string sDisplay = dlm.GetDisplayNameColumn(de.InternalListName, sValue);
            if (string.IsNullOrEmpty(sDisplay))
            {
                sDisplay = de.SelectedListItem;
            }
            if (string.IsNullOrEmpty(sDisplay))
            {
                sDisplay = sValue;
            }
            return sDisplay;
        }

        /// <summary>
        /// One readable text per range of the element, ordered by range ID; null when none.
        /// </summary>
        private static string[] GetRangeTexts(DataElement de)
        {
            if (de.Ranges == null || de.Ranges.Count == 0)
            {
                return null;
            }

            List<int> lstIDs = new List<int>(de.Ranges.Keys);
            lstIDs.Sort();
            string[] asRangeText = new string[lstIDs.Count];
            for (int i = 0; i < lstIDs.Count; i++)
            {
                asRangeText[i] = de.Ranges[lstIDs[i]].ToString();
            }
            return asRangeText;
        }

        /// <summary>
        /// Joins the parts into text. Numbers are formatted for display (a trailing "%" is kept).
        /// The full text adds the range texts in brackets after their value and the comment lines
        /// below the sentences; the pure text has neither.
        /// </summary>
        private string BuildText(List<RecipePart> lstParts, bool bFull)
        {
            StringBuilder sbText = new StringBuilder();
            StringBuilder sbComments = new StringBuilder();
            LanguageManager lm = null;

            foreach (RecipePart rp in lstParts)
            {
                if (rp.sPosttext != null && rp.sPosttext.StartsWith("\r\n"))
                {
                    sbComments.Append(rp.sPosttext.Substring(2));
                    continue;
                }

                AppendWord(sbText, rp.sPretext);
                if (rp.sValue != null)
                {
                    string sValue = rp.sValue;
                    DataElement de;
                    if (DOP.DataElements.TryGetValue(rp.KeyofValue.EncodedKey, out de) && de.InternalListName == null)
                    {
                        if (lm == null)
                        {
                            lm = LanguageManager.GetLanguageManagerSingleton(pnl);
                        }
                        if (sValue.EndsWith("%"))
                        {
                            sValue = lm.FormatDoubleForDisplay(sValue.Substring(0, sValue.Length - 1)) + "%";
                        }
                        else
                        {
                            sValue = lm.FormatDoubleForDisplay(sValue);
                        }
                    }
                    AppendWord(sbText, sValue);
                    AppendWord(sbText, rp.sUOM);
                }
                if (bFull && rp.sRangeText != null && rp.sRangeText.Length > 0)
                {
                    AppendWord(sbText, "(" + string.Join("; ", rp.sRangeText) + ")");
                }
                AppendWord(sbText, rp.sPosttext);
            }

            if (bFull && sbComments.Length > 0)
            {
                if (sbText.Length > 0)
                {
                    sbText.Append("\r\n");
                }
                sbText.Append(sbComments.ToString().TrimEnd('\r', '\n'));
            }
            return sbText.ToString();
        }

        /// <summary>
        /// Appends a piece of text, separated from the text before it by one space unless it
        /// starts with a punctuation mark.
        /// </summary>
        private static void AppendWord(StringBuilder sbText, string sWord)
        {
            if (string.IsNullOrEmpty(sWord))
            {
                return;
            }
            if (sbText.Length > 0 && ".,;:)".IndexOf(sWord[0]) < 0)
            {
                sbText.Append(' ');
            }
            sbText.Append(sWord);
        }

        /// <summary>
        /// The distinct values of the fields whose list is "Material" (every page and row),
        /// ";"-separated.
        /// </summary>
        private string GetMaterialIDs()
        {
            List<string> lstIDs = new List<string>();
            if (DOP == null)
            {
                return string.Empty;
            }

            foreach (DataElement de in GetElements())
            {
                if (de.InternalListName != "Material")
                {
                    continue;
                }

                de.IterateItems(() =>
                {
                    if (!string.IsNullOrEmpty(de.Value) && !lstIDs.Contains(de.Value))
                    {
                        lstIDs.Add(de.Value);
                    }
                });
            }
            return string.Join(";", lstIDs.ToArray());
        }

        /// <summary>
        /// True when every predicate up the element's chain holds the value that activates it; a
        /// predicate that is a grid column is read on the element's row.
        /// </summary>
        private static bool IsChosen(DataElement de)
        {
            if (de.Predicate == null || !de.Predicate.IsColumn)
            {
                return de.AllPredicatesSelected;
            }
            int nPredicateRow = de.Predicate.RowIndex;
            de.Predicate.RowIndex = de.RowIndex;
            bool bChosen = de.AllPredicatesSelected;
            de.Predicate.RowIndex = nPredicateRow;
            return bChosen;
        }

        /// <summary>
        /// The template text without surrounding blanks (the viewer and BuildText space the
        /// pieces), or null when nothing is left.
        /// </summary>
        private static string TrimToNull(string s)
        {
            if (s == null || s.Trim().Length == 0)
            {
                return null;
            }
            return s.Trim();
        }
    }
}
