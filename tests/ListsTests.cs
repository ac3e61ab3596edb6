/*
 * Exercises the dynamic list manager, the stream manager, unit conversion, static list data,
 * number formatting and default values, each against a project made in its own temp folder. A test
 * builds a project with NewProject. It then fills project tables with AddRow, or elements of a
 * data operation with AddElement. Next it fetches the managers through getters that take that
 * project, and it checks lookups, update notifications and stream edits. Update registration is
 * static, so the notification test removes its client in a finally block to keep other tests from
 * calling it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using BelneLia.BatchPlus.ApplicationABPD;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.Operations.DynamicListManager;
using BelneLia.BatchPlus.Types;
using Xunit;

namespace OperationsUICWPF.Tests
{
    public class ListsTests
    {
        private class ListClient : IDynamicListManagerUpdate
        {
            public List<string> lstUpdated = new List<string>();

            public void UpdateDynamicLists(string sListName)
            {
                lstUpdated.Add(sListName);
            }
        }

        private static ABPDProjectNamesLocations NewProject()
        {
            // The GUID in "N" format (32 hex digits, no hyphens) gives each call a new empty
            // folder, so no test sees another test's project files.
            string sFolder = Path.Combine(Path.GetTempPath(), "ListsTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sFolder);
            return new ABPDProjectNamesLocations(sFolder);
        }

        /// <summary>
        /// aoPairs alternates column names and values; for example ("ID", 7L, "Name", "Water")
        /// fills two columns of one new row, so the count must be even.
        /// </summary>
        private static void AddRow(DataTable dt, params object[] aoPairs)
        {
            DataRow dr = dt.NewRow();
            for (int i = 0; i < aoPairs.Length; i += 2)
            {
                dr[(string)aoPairs[i]] = aoPairs[i + 1];
            }
            dt.Rows.Add(dr);
        }

        /// <summary>
        /// Builds a key with group type 5 and the given group index, adds a string element with
        /// that key to dop, and writes sValue into row 0.
        /// </summary>
        private static DataElement AddElement(DataOperation dop, string sName, int nGroupIndex, string sType, string sValue)
        {
            Key key = new Key();
            key.OperationTypeID = 1;
            key.GroupTypeID = 5;
            key.GroupIndex = nGroupIndex;
            key.DataElementTypeID = 200001;
            key.Type = sType;
            DataElement de = new DataElement(key, sName, TypeValues.String);
            dop.AddDataElement(de);
            de.RowIndex = 0;
            de.Value = sValue;
            return de;
        }

        [Fact]
        public void Lookups_FindPresentEntriesAndGiveNullForAbsentOnes()
        {
            ABPDProjectNamesLocations pnl = NewProject();
            // Material row 7 is "Water", so the lookup by the string "7" finds it and "8" gives
            // null.
            AddRow(Project.GetProject(pnl).Data.Tables["Material"], "ID", 7L, "Name", "Water");
            DynamicListManager dlm = DynamicListManager.GetDynamicListManagerSingleton(pnl, 1);

            Assert.Equal("Water", dlm.GetDisplayNameColumn("Material", "7"));
            Assert.Null(dlm.GetDisplayNameColumn("Material", "8"));
            // The test adds no rows for these lists, so the new project itself supplies "Alarm"
            // mapped to "2", "1" mapped to "Yes" and the four comment types.
            Assert.Equal("2", dlm.GetValueColumn("RangeDefinitionsList", "Alarm"));
            Assert.Null(dlm.GetValueColumn("RangeDefinitionsList", "Nothing"));
            Assert.Equal("Yes", dlm.GetRootNameColumn("StaticList:YesNo", "1", true));
            Assert.Null(dlm.GetRootNameColumn("StaticList:YesNo", "5", true));
            Assert.Null(dlm.GetDisplayNameColumn("NoSuchList", "1"));
            // An unknown list name gives null from lookups and a DataSet without tables from
            // GetList.
            Assert.Empty(dlm.GetList("NoSuchList", null).Tables);
            Assert.True(dlm.GetAllLists().Tables.Contains("StaticList:PressureUOM"));
            Assert.Equal(4, dlm.GetCommentList("CommentTypes").Tables["CommentTypes"].Rows.Count);
        }

        [Fact]
        public void FormFieldSourcedList_FollowsTheFieldValues()
        {
            ABPDProjectNamesLocations pnl = NewProject();
            DataOperation dop = new DataOperation(1, null, pnl);
            // The three ListsTestStream elements hold S1, S2 and S1, so the list has 2 distinct
            // rows. The ListsTestOther element is left out.
            DataElement deFirst = AddElement(dop, "ListsTestStream", 0, "String", "S1");
            AddElement(dop, "ListsTestStream", 1, "String", "S2");
            AddElement(dop, "ListsTestStream", 2, "String", "S1");
            AddElement(dop, "ListsTestOther", 3, "String", "X");
            DynamicListManager dlm = DynamicListManager.GetDynamicListManagerSingleton(pnl, 1);
            string sList = "FormFieldSourcedList:ListsTestStream";

            Assert.Equal(2, dlm.GetDynamicListFromDataElement(dop, sList, true).Tables[sList].Rows.Count);
            // After this change the values are S3, S2 and S1, giving 3 rows. The second call
            // therefore reflects the current values, not the earlier result.
            deFirst.Value = "S3";
            DataTable dt = dlm.GetDynamicListFromDataElement(dop, sList, true).Tables[sList];
            Assert.Equal(3, dt.Rows.Count);
            Assert.Equal("S3", dlm.GetDisplayNameColumn(sList, "S3"));
        }

        [Fact]
        public void Notification_ReachesRegisteredClientsOnly()
        {
            ABPDProjectNamesLocations pnl = NewProject();
            DataOperation dop = new DataOperation(3, null, pnl);
            DynamicListManager dlm = DynamicListManager.GetDynamicListManagerSingleton(pnl, 3);
            ListClient lcIn = new ListClient();
            ListClient lcOut = new ListClient();
            DynamicListManager.RegisterForUpdates(lcIn);
            // Registering lcIn twice still yields one notification, as the single-entry
            // expectation below shows.
            DynamicListManager.RegisterForUpdates(lcIn);
            DynamicListManager.RegisterForUpdates(lcOut);
            DynamicListManager.UnregisterForUpdates(lcOut);
            // Unregistering a client that was never registered is expected to do nothing.
            DynamicListManager.UnregisterForUpdates(new ListClient());
            try
            {
                Assert.Null(dlm.GetDisplayNameColumn("Stream", "Feed"));
                Assert.True(StreamManager.GetStreamManager(dop).AddStream("Feed"));
                // Notifying that the "StreamsEditor" source changed is expected to refresh the
                // "Stream" list and pass that name to every registered client.
                dlm.SourceDataListUpdateNotification("StreamsEditor", dop);

                Assert.Equal(new List<string> { "Stream" }, lcIn.lstUpdated);
                Assert.Empty(lcOut.lstUpdated);
                Assert.Equal("Feed", dlm.GetDisplayNameColumn("Stream", "Feed"));
            }
            finally
            {
                DynamicListManager.UnregisterForUpdates(lcIn);
            }
        }

        [Fact]
        public void UnitConversion_GoesBothWaysAndRejectsUnknownUnits()
        {
            // 25 °C is 25 + 273.15 = 298.15 internally. Back to °F this is (298.15 − 273.15) × 9/5
            // + 32 = 77. 2 kg goes to internal units and back out as 2000 g. The last argument of
            // each Assert.Equal is the number of decimal places compared.
            Assert.Equal(298.15, ABPDConversion.UserToInternal("C", 25, 1, 1), 9);
            Assert.Equal(77, ABPDConversion.InternalToUser("F", 298.15, 1, 1), 9);
            Assert.Equal(2000, ABPDConversion.InternalToUser("g", ABPDConversion.UserToInternal("kg", 2, 1, 1), 1, 1), 9);
            // A unit the converter does not know throws ArgumentException instead of returning a
            // number.
            Assert.Throws<ArgumentException>(() => ABPDConversion.UserToInternal("furlong", 1, 1, 1));
            // A blank unit passed through the unmanaged interface leaves the value 5 unchanged.
            Assert.Equal(5, UnmanagedInterfaceConvert(" "));

            StaticListDataManager sldm = StaticListDataManager.GetStaticListDataManager(NewProject().FullPathLanguageDatabase);
            // CalculatorUOMListData maps category names to list names. The "Pressure" entry names
            // the list in which "bar" is looked up.
            Dictionary<string, string> dicCategories = sldm.GetListType("CalculatorUOMListData");
            Assert.Equal("Area", sldm.GetKey("CalculatorUOMListData", "Area"));
            Assert.Equal("bar", sldm.GetKey(dicCategories["Pressure"], "bar"));
            Assert.Null(sldm.GetListType("NoSuchList"));
        }

        private static double UnmanagedInterfaceConvert(string sUOM)
        {
            return BelneLia.BatchPlus.ABPDUnmanagedInterface.UnmanagedBPMaterial.GetUnManagedBPMaterialSingleton().UserToInternal(sUOM, 5, 1, 1);
        }

        [Fact]
        public void Numbers_AreStoredInternallyAndShownInTheCurrentCulture()
        {
            CultureInfo ciBackup = CultureInfo.CurrentCulture;
            // CurrentCulture is per thread, so the original is restored in finally; otherwise
            // later tests on the same thread would parse and show commas as decimal separators.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                LanguageManager lm = LanguageManager.GetLanguageManagerSingleton(NewProject());
                // 0.1 + 0.2 is 0.30000000000000004 as a binary double, and FormatDouble is
                // expected to round it so that the internal culture writes "0.3". It then reads
                // back as exactly 0.3 even though de-DE is current.
                double d = lm.FormatDouble(0.1 + 0.2);
                string sStored = d.ToString(LanguageManager.CultureInfoInternal);

                Assert.Equal("0.3", sStored);
                Assert.Equal(0.3, Convert.ToDouble(sStored, LanguageManager.CultureInfoInternal));
                // Display uses the current de-DE culture, so 12.5 shows as "12,5", and text that
                // is not a number is returned as given.
                Assert.Equal("12,5", lm.FormatDoubleForDisplay("12.5"));
                Assert.Equal("Feed", lm.FormatDoubleForDisplay("Feed"));
            }
            finally
            {
                CultureInfo.CurrentCulture = ciBackup;
            }
        }

        /// <summary>
        /// The stored key of the element of that data type.
        /// </summary>
        private static string StoredKey(string sDataType)
        {
            // The element type gives both the ID and the type of the key. Encoding with the
            // invariant culture makes the string match the EncodedKey column of stored values.
            TypeDataElement tde = OperationsTypeManager.GetOperationsTypeManagerSingleton().GetDataElementType(sDataType);
            Key k = new Key();
            k.OperationTypeID = 1;
            k.DataElementTypeID = tde.DataElementID;
            k.Type = tde.Type;
            return k.EncodedKey.ToString(CultureInfo.InvariantCulture);
        }

        [Fact]
        public void Streams_AreAddedRenamedAndDeleted()
        {
            ABPDProjectNamesLocations pnl = NewProject();
            // Stream "Other" belongs to step 9, and both stored values of step 9 hold "A", but
            // only the first is a stream field.
            AddRow(Project.GetProject(pnl).Data.Tables["Stream"], "ID", 1L, "Name", "Other", "StepID", 9L);
            DataTable dtValues = Project.GetProject(pnl).Data.Tables["ElementValue"];
            AddRow(dtValues, "StepID", 9L, "EncodedKey", StoredKey("FlowStream"), "Value", "A");
            // A field that is not a stream field keeps a value equal to the name.
            AddRow(dtValues, "StepID", 9L, "EncodedKey", StoredKey("HeatingMode"), "Value", "A");
            DataOperation dop = new DataOperation(4, null, pnl);
            StreamManager sm = StreamManager.GetStreamManager(dop);

            Assert.True(sm.AddStream("A"));
            // "Other" already exists in another operation, so it cannot be added here, and
            // renaming to or from it also fails.
            Assert.False(sm.AddStream("Other"));
            Assert.True(sm.Exists("Other"));
            Assert.True(sm.IsStreamDefinedInOtherOperation("Other"));
            Assert.False(sm.RenameStream("A", "Other"));
            Assert.False(sm.RenameStream("Other", "C"));
            // Renaming "A" to "B" is expected to update the step 9 stream value to "B", so "B" is
            // in use and "A" is not. The HeatingMode value in row 1 keeps "A".
            Assert.True(sm.RenameStream("A", "B"));
            long? lLinkage;
            Assert.True(sm.IsStreamUsed("B", out lLinkage));
            Assert.Equal("A", dtValues.Rows[1]["Value"]);
            Assert.False(sm.IsStreamUsed("A", out lLinkage));
            // Only streams of this operation are listed, so "Other" from step 9 is absent.
            Assert.Equal(new List<string> { "B" }, sm.StreamNames);
            Assert.True(sm.DeleteStream("B"));
            Assert.False(sm.DeleteStream(null));
            Assert.False(sm.Exists("B"));
        }

        [Fact]
        public void StreamField_NamingAnotherStepsStream_HasTheErrorUntilGivenAFreeName()
        {
            ABPDProjectNamesLocations pnl = NewProject();
            AddRow(Project.GetProject(pnl).Data.Tables["Stream"], "ID", 1L, "Name", "Other", "StepID", 9L);
            DataOperation dop = new DataOperation(4, null, pnl);
            DataElement de = AddElement(dop, "ListsTestStream", 0, "String", "Other");
            StreamManager sm = StreamManager.GetStreamManager(dop);

            // The field names a stream owned by step 9, so one error is recorded under
            // "ErrorIfStreamNameUsed". After the value changes to "Free", a second check leaves no
            // error at all, so the earlier one is removed.
            sm.CheckStreamName(de);
            Assert.Equal(1, de.ErrorMessages_Count("ErrorIfStreamNameUsed"));
            de.Value = "Free";
            sm.CheckStreamName(de);
            Assert.Equal(0, de.ErrorMessages_Count());
        }

        [Fact]
        public void DefaultValue_ComesFromTheProjectRowOfTheElementType()
        {
            ABPDProjectNamesLocations pnl = NewProject();
            // The row matches the element type ID used by AddElement and the type "Value", so only
            // the element of that type gets "42". The "UOM" element with the same ID gets null.
            AddRow(Project.GetProject(pnl).Data.Tables["UserDefault"], "DataElementTypeID", 200001, "Type", "Value", "Value", "42");
            DataOperation dop = new DataOperation(5, null, pnl);
            DataElement deValue = AddElement(dop, "ListsTestValue", 0, "Value", null);
            DataElement deUnit = AddElement(dop, "ListsTestValueUnit", 0, "UOM", null);
            DefaultValuesManager dvm = DefaultValuesManager.GetDefaultValuesManager(pnl);

            Assert.Equal("42", dvm.GetDefaultValue(deValue, dop, pnl));
            Assert.Null(dvm.GetDefaultValue(deUnit, dop, pnl));
        }
    }
}
