/*
 * Tests the resource editor outside WPF. An editor works on one resource table, holds its adds,
 * renames and deletes until Save writes them to the project database, and the tests read that file
 * back from disk through Reload. Equipment needs at least one facility, and a new equipment row is
 * given the first facility. A new utility has no temperature, and the list loader yields a blank
 * entry for it.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.Operations.DynamicListManager;
using BelneLia.BatchPlus.ResourceDialogs;
using BelneLia.BatchPlus.Types;
using Xunit;

namespace OperationsUICWPF.Tests
{
    /// <summary>
    /// The non-WPF part of the resource dialogs: editing one kind of resource and saving it to the
    /// project, and the facility check of the equipment dialog.
    /// </summary>
    public class ResourceTests
    {
        private static ABPDProjectNamesLocations NewProject()
        {
            string sFolder = Path.Combine(Path.GetTempPath(), "res" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sFolder);
            return new ABPDProjectNamesLocations(sFolder);
        }

        /// <summary>
        /// Reads the project file into a new DataSet, so assertions see what Save wrote and not the
        /// project held in memory.
        /// </summary>
        private static DataTable Reload(ABPDProjectNamesLocations pnl, string sTable)
        {
            DataSet ds = new DataSet();
            ds.ReadXml(pnl.FullPathProjectDatabase);
            return ds.Tables[sTable];
        }

        [Fact]
        public void AddRenameDeleteAndSaveToTheProject()
        {
            ABPDProjectNamesLocations pnl = NewProject();
            ResourceEditor re = new ResourceEditor(pnl, null, "Material");
            long lWater = re.Add("Water");
            long lEthanol = re.Add("Ethanol");
            Assert.NotEqual(lWater, lEthanol);
            // A name that differs from an existing one only by case is refused with -1.
            Assert.Equal(-1, re.Add("water"));
            Assert.True(re.Rename(lWater, "Pure Water"));
            // A blank name is refused and the old name stays.
            Assert.False(re.Rename(lWater, " "));
            re.Delete(lEthanol);
            // Nothing reaches the project before Save (Cancel drops the edits).
            Assert.Equal(0, Project.GetProject(pnl).Data.Tables["Material"].Rows.Count);

            Assert.True(re.Save());
            DataTable dt = Reload(pnl, "Material");
            Assert.Single(dt.Rows);
            Assert.Equal(lWater, Convert.ToInt64(dt.Rows[0]["ID"]));
            Assert.Equal("Pure Water", dt.Rows[0]["Name"]);
        }

        [Fact]
        public void EquipmentNeedsAFacilityAndGetsTheFirstOne()
        {
            ABPDProjectNamesLocations pnl = NewProject();
            // With no facility row the editor cannot be built for equipment; once facility 5
            // exists, the new "Reactor" row gets FacilityID 5.
            Assert.Throws<ABPDInsufficientFacilities>(delegate { new ResourceEditor(pnl, null, "Equipment"); });

            Project.GetProject(pnl).Data.Tables["Facility"].Rows.Add(5L, "Plant");
            ResourceEditor re = new ResourceEditor(pnl, null, "Equipment");
            re.Add("Reactor");
            Assert.True(re.Save());
            DataTable dt = Reload(pnl, "Equipment");
            Assert.Equal(5L, Convert.ToInt64(dt.Rows[0]["FacilityID"]));
        }

        [Fact]
        public void NewUtilityHasNoTemperatureForTheLoader()
        {
            ABPDProjectNamesLocations pnl = NewProject();
            ResourceEditor re = new ResourceEditor(pnl, null, "Utility");
            long lSteam = re.Add("Steam");
            Assert.True(re.Save());
            DataTable dt = Reload(pnl, "Utility");
            // Passes whether the Temperature column is missing or holds DBNull for the new row.
            Assert.False(dt.Columns.Contains("Temperature") && dt.Rows[0]["Temperature"] != DBNull.Value);
            // The loader skips a blank entry.
            DynamicListManager dlm = DynamicListManager.GetDynamicListManagerSingleton(pnl, 1);
            // The utility's temperature entry is expected to come back as a single space.
            Assert.Equal(" ", dlm.GetValueColumn("InternalList:UtilityTemperature", lSteam.ToString(CultureInfo.InvariantCulture)));
        }
    }
}
