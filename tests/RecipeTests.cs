/*
 * Drives the recipe text generator on step 7 of a new project. Each test loads the step's data
 * operation through the operations data manager and assigns it to the recipe text manager's DOP
 * before generating. The tests fill element values through Find, then check the parts from
 * GetRecipePartList. They also check the full text from CurrentString and GetRecipe, and the pure
 * text from GetPureRecipeText. A part holds pretext, value, unit, range texts and posttext, plus
 * the key, row and page of its value. The full text puts these in sequence, and the pure text
 * keeps only values and units.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.Operations.RecipeTextGenerator;
using BelneLia.BatchPlus.Types;
using Xunit;

namespace OperationsUICWPF.Tests
{
    /// <summary>
    /// Recipe text of step 7 (operation type 1 of the shipped definitions, whose recipe template
    /// names the jacket temperature, the charge grid, the pressure, the flow streams of the
    /// intervals and the cost per batch).
    /// </summary>
    public class RecipeTests
    {
        private static ABPDProjectNamesLocations NewProject()
        {
            string sFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sFolder);
            ABPDProjectNamesLocations pnl = new ABPDProjectNamesLocations(sFolder);
            Project prj = Project.GetProject(pnl);
            // The Material rows 12 and 13 are what the grid test's material IDs resolve to, as
            // "Water" and "Ethanol".
            prj.Data.Tables["Step"].Rows.Add(7L, 1, "Step 7");
            prj.Data.Tables["Material"].Rows.Add(12L, "Water");
            prj.Data.Tables["Material"].Rows.Add(13L, "Ethanol");
            return pnl;
        }

        /// <summary>
        /// Linear scan that returns the first element with that name and group index, or null if
        /// none matches.
        /// </summary>
        private static DataElement Find(DataOperation dop, string sName, int nGroupIndex)
        {
            foreach (DataElement de in dop.DataElements.Values)
            {
                if (de.Name == sName && de.Key.GroupIndex == nGroupIndex)
                {
                    return de;
                }
            }
            return null;
        }

        private static RecipeTextManager Manager(ABPDProjectNamesLocations pnl, out DataOperation dop)
        {
            dop = OperationsDataManager.GetOperationsDataManagerSingleton().LoadDataOperation(pnl, 7);
            // The manager is fetched for the project, and DOP is set to the freshly loaded
            // operation before any generation call.
            RecipeTextManager rtm = RecipeTextManager.GetRecipeTextManagerSingleton(pnl);
            rtm.DOP = dop;
            return rtm;
        }

        [Fact]
        public void ValueUnitAndRangesMakeThePartAndTheFullTextWhileThePureTextKeepsOnlyValuesAndUnits()
        {
            ABPDProjectNamesLocations pnl = NewProject();
            DataOperation dop;
            RecipeTextManager rtm = Manager(pnl, out dop);
            DataElement deTemperature = Find(dop, "JacketTemperature", 0);
            deTemperature.Value = "80";
            deTemperature.AssociatedUOM.Value = "C";
            // A reference range of 70 to 90 C; its ToString is the only range text and appears in
            // parentheses after the unit in the full text, but not in the pure text.
            BPRange bpr = new BPRange(deTemperature.Key.GroupTypeID, 0, deTemperature.DataElementID);
            bpr.RangeNameID = 1;
            bpr.RangeName = "Operating";
            bpr.RangeFormat = (long)BatchRanges.ReferenceRange;
            bpr.LowValue = 70;
            bpr.HighValue = 90;
            bpr.LowUOM = "C";
            bpr.HighUOM = "C";
            deTemperature.Ranges.Add(1, bpr);
            // The equipment has no value: its sentence gives no part; a blank unit is no unit.
            Find(dop, "Pressure", 0).Value = "2";
            // The unit is a single space, so the pressure part is expected to have a null unit and
            // no unit in the text.
            Find(dop, "PressureUOM", 0).Value = " ";

            List<RecipePart> lstParts = rtm.GetRecipePartList(null);

            // Two parts result: the temperature and the pressure. The equipment sentence yields
            // none because it has no value.
            Assert.Equal(2, lstParts.Count);
            RecipePart rp = lstParts[0];
            Assert.Equal("Keep the jacket at", rp.sPretext);
            Assert.Equal("80", rp.sValue);
            Assert.Equal(deTemperature.Key.EncodedKey, rp.KeyofValue.EncodedKey);
            Assert.Equal("C", rp.sUOM);
            Assert.Equal(deTemperature.AssociatedUOM.Key.EncodedKey, rp.KeyofUOM.EncodedKey);
            Assert.Equal(new string[] { bpr.ToString() }, rp.sRangeText);
            Assert.Equal(".", rp.sPosttext);
            Assert.Null(lstParts[1].sUOM);
            Assert.Null(lstParts[1].sRangeText);
            Assert.Equal("Operate at", lstParts[1].sPretext);

            string sFull = "Keep the jacket at 80 C (" + bpr.ToString() + "). Operate at 2.";
            Assert.Equal(sFull, rtm.CurrentString);
            string sRecipe;
            string sMaterialIDs;
            rtm.GetRecipe(out sRecipe, out sMaterialIDs);
            Assert.Equal(sFull, sRecipe);
            // No material is set in this step, so the material ID string is empty.
            Assert.Equal("", sMaterialIDs);
            Assert.Equal("Keep the jacket at 80 C. Operate at 2.", rtm.GetPureRecipeText());
            // Generating leaves the cursors where they were.
            Assert.Equal(0, deTemperature.RowIndex);
        }

        [Fact]
        public void GridRowsReadRowByRowAndEveryPartCarriesTheKeyRowAndPageOfItsValue()
        {
            ABPDProjectNamesLocations pnl = NewProject();
            DataOperation dop;
            RecipeTextManager rtm = Manager(pnl, out dop);
            DataElement deMaterial = Find(dop, "ChargeMaterial", 0);
            DataElement deMass = Find(dop, "ChargeMass", 0);
            deMaterial.RowIndex = 0;
            deMaterial.Value = "12";
            // Row 1 of the material column holds 13, but the mass is filled only in row 0. Row 1
            // therefore gives only the "Charge Ethanol" part and no "Amount" part.
            deMaterial.RowIndex = 1;
            deMaterial.Value = "13";
            deMass.RowIndex = 0;
            deMass.Value = "10";
            DataElement deUnit = Find(dop, "ChargeMassUnit", 0);
            deUnit.RowIndex = 0;
            deUnit.Value = "kg";
            // The material cursor goes back to row 0 before generating.
            deMaterial.RowIndex = 0;
            // One element per subsection (group indexes 1 and 2); only the chosen subsection counts.
            Find(dop, "FlowStream", 1).Value = "S1";
            Find(dop, "FlowStream", 2).Value = "S2";
            // Interval "2" selects the subsection with group index 2, so "S2" appears and "S1"
            // does not.
            Find(dop, "ActiveInterval", 0).Value = "2";

            List<RecipePart> lstParts = rtm.GetRecipePartList(null);

            // Parts come row by row: material and mass of row 0, then the material of row 1, then
            // the stream; each carries its own element key and row, all on page 0.
            Assert.Equal(4, lstParts.Count);
            object[][] aExpected = new object[][]
            {
                new object[] { "Water", deMaterial, 0 },
                new object[] { "10", deMass, 0 },
                new object[] { "Ethanol", deMaterial, 1 },
                new object[] { "S2", Find(dop, "FlowStream", 2), 0 },
            };
            for (int i = 0; i < aExpected.Length; i++)
            {
                Assert.Equal((string)aExpected[i][0], lstParts[i].sValue);
                Assert.Equal(((DataElement)aExpected[i][1]).Key.EncodedKey, lstParts[i].KeyofValue.EncodedKey);
                Assert.Equal((int)aExpected[i][2], lstParts[i].nRowIndex);
                Assert.Equal(0, lstParts[i].nPageIndex);
            }
            Assert.Equal("kg", lstParts[1].sUOM);
            Assert.Equal("Charge Water. Amount: 10 kg. Charge Ethanol. Transfer through S2.", rtm.CurrentString);

            string sRecipe;
            string sMaterialIDs;
            rtm.GetRecipe(out sRecipe, out sMaterialIDs);
            // The material IDs of the grid rows are joined with ";" in row order.
            Assert.Equal("12;13", sMaterialIDs);
        }

        [Fact]
        public void CommentsWithTextBecomeCommentLinesOfTheFullTextOnly()
        {
            ABPDProjectNamesLocations pnl = NewProject();
            DataOperation dop;
            RecipeTextManager rtm = Manager(pnl, out dop);
            DataElement deType = Find(dop, "CommentTypeID", 0);
            DataElement deText = Find(dop, "CommentText", 0);
            // The row of type 1 stays without text and gives no line.
            TransformationManager.GetCommentRowIndex(deType, 1);
            // Only the row of comment type 2 gets text; the row of type 1 is fetched too but stays
            // empty.
            deText.RowIndex = TransformationManager.GetCommentRowIndex(deType, 2);
            deText.Value = "Wear gloves.\r\n";
            Find(dop, "CostPerBatch", 0).Value = "5";

            List<RecipePart> lstParts = rtm.GetRecipePartList(null);

            Assert.Equal(2, lstParts.Count);
            RecipePart rpComment = lstParts[1];
            // The comment part has only posttext: the "Safety:" label and the text, each ending in
            // CR LF. The full text ends without the final CR LF, and the pure text leaves the
            // comment out.
            Assert.Equal("\r\nSafety: Wear gloves.\r\n", rpComment.sPosttext);
            Assert.Null(rpComment.sPretext);
            Assert.Null(rpComment.sValue);
            Assert.Equal("Cost per batch: 5.\r\nSafety: Wear gloves.", rtm.CurrentString);
            Assert.Equal("Cost per batch: 5.", rtm.GetPureRecipeText());
        }
    }
}
