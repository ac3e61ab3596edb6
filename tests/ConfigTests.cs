/*
 * Tests of ConfiguratorManager's settings. Each test builds a manager, either sets values in
 * memory or writes a settings file into a new temporary project folder, and then reads the values
 * back through the same manager or a second one. The round-trip test calls GetPreferences with the
 * project before Load and Save. The preferences test shows that a preferences object is kept in
 * memory and is read from the file again only after PreferencesUpdated.
 */
using System;
using System.IO;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Types;
using Xunit;

namespace OperationsUICWPF.Tests
{
    /// <summary>
    /// The settings file of ConfiguratorManager: values survive Save and a fresh Load, collapsed
    /// states per key, defaults, and LoadSettings filling only unset values.
    /// </summary>
    public class ConfigTests
    {
        private static ABPDProjectNamesLocations NewProject()
        {
            // A GUID in "N" form gives each call its own folder, so tests that run side by side or
            // again later do not share a settings file.
            string sFolder = Path.Combine(Path.GetTempPath(), "cfg" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sFolder);
            return new ABPDProjectNamesLocations(sFolder);
        }

        [Fact]
        public void EveryValueSurvivesSaveAndLoad()
        {
            ABPDProjectNamesLocations pnl = NewProject();
            ConfiguratorManager cm = new ConfiguratorManager();
            cm.GetPreferences(pnl);
            cm.Load();
            // With nothing stored yet for operation 7, UseDefaults reports true.
            Assert.True(cm.UseDefaults(7));
            cm.FormScale = "1.25";
            cm.RecipeTextSize = "12.5";
            cm.ColorScheme = "2";
            // The arguments after the operation ID are width, height, top and left, in the same
            // order the assertion below compares them.
            cm.SetOperationFormPositionAndSize(7, 900.5, 700, 10, 20);
            // The name, the operation ID and the four integers together form the key; the last two
            // numbers are the stored width and height.
            cm.SetCollpased("Group", 7, 1, 2, 3, 4, 300, 200);
            cm.Save();

            // A second manager on the same project can only see these values if Save wrote them to
            // the file and Load read them back.
            ConfiguratorManager cmFresh = new ConfiguratorManager();
            cmFresh.GetPreferences(pnl);
            cmFresh.Load();
            Assert.Equal("1.25", cmFresh.FormScale);
            Assert.Equal("12.5", cmFresh.RecipeTextSize);
            Assert.Equal("2", cmFresh.ColorScheme);
            double dWidth, dHeight, dTop, dLeft;
            cmFresh.GetOperationFormPositionAndSize(7, out dWidth, out dHeight, out dTop, out dLeft);
            Assert.Equal(new double[] { 900.5, 700, 10, 20 }, new double[] { dWidth, dHeight, dTop, dLeft });
            Assert.True(cmFresh.IsCollpased("Group", 7, 1, 2, 3, 4));
            Assert.Equal(300, cmFresh.GetWidth("Group", 7, 1, 2, 3, 4));
            Assert.Equal(200, cmFresh.GetHeight("Group", 7, 1, 2, 3, 4));
            // The operation now has stored states, another one still uses the defaults.
            Assert.False(cmFresh.UseDefaults(7));
            Assert.True(cmFresh.UseDefaults(8));
        }

        [Fact]
        public void CollapsedStateIsKeptPerKey()
        {
            ConfiguratorManager cm = new ConfiguratorManager();
            // The manager has no project and was never loaded, so collapsed states live in memory
            // only.
            cm.SetCollpased("Group", 7, 1, 2, 3, 4, 300, 200);
            // A key that differs only in its last index is a separate key and has no state.
            Assert.False(cm.IsCollpased("Group", 7, 1, 2, 3, 5));
            Assert.False(cm.IsCollpased("Other", 7, 1, 2, 3, 4));
            // An unknown key reads as width 0, not as an error.
            Assert.Equal(0, cm.GetWidth("Group", 8, 1, 2, 3, 4));
            // Unsetting removes the stored size as well, so the height reads 0 afterwards.
            cm.UnsetCollpased("Group", 7, 1, 2, 3, 4);
            Assert.False(cm.IsCollpased("Group", 7, 1, 2, 3, 4));
            Assert.Equal(0, cm.GetHeight("Group", 7, 1, 2, 3, 4));
        }

        [Fact]
        public void NothingStoredGivesTopMinusOneAndAUsableSize()
        {
            ConfiguratorManager cm = new ConfiguratorManager();
            // Load runs with no project given, and the test expects defaults rather than a
            // failure.
            cm.Load();
            double dWidth, dHeight, dTop, dLeft;
            cm.GetOperationFormPositionAndSize(7, out dWidth, out dHeight, out dTop, out dLeft);
            // Top -1 means no position is stored; the size is still at least 400 by 300, so the
            // form can be shown at a usable size.
            Assert.Equal(-1, dTop);
            Assert.True(dWidth >= 400 && dHeight >= 300);
        }

        [Fact]
        public void LoadSettingsKeepsValuesSetBeforeIt()
        {
            ABPDProjectNamesLocations pnl = NewProject();
            // The file gives both values as attributes of the root Settings element.
            File.WriteAllText(pnl.FullPathSettings, "<Settings FormScale=\"0.5\" RecipeTextSize=\"20\" />");
            ConfiguratorManager cm = new ConfiguratorManager();
            cm.RecipeTextSize = "14";
            // RecipeTextSize was set before LoadSettings, so it keeps "14"; FormScale was unset,
            // so it takes "0.5" from the file.
            cm.LoadSettings(pnl);
            Assert.Equal("14", cm.RecipeTextSize);
            Assert.Equal("0.5", cm.FormScale);
        }

        [Fact]
        public void PreferencesAreReadAgainAfterPreferencesUpdated()
        {
            ABPDProjectNamesLocations pnl = NewProject();
            ConfiguratorManager cm = new ConfiguratorManager();
            // Without a settings file, both default type IDs are 1.
            Assert.Equal(1, cm.GetPreferences(pnl).DefaultRangeTypeID);
            Assert.Equal(1, cm.GetPreferences(pnl).DefalutCommentTypeID);
            // The file is changed behind the manager's back, under a Preferences child element.
            File.WriteAllText(pnl.FullPathSettings, "<Settings><Preferences DefaultCommentTypeID=\"3\" DefaultRangeTypeID=\"2\" /></Settings>");
            // The earlier preferences object is still returned, so the new file content is not
            // seen yet.
            Assert.Equal(1, cm.GetPreferences(pnl).DefaultRangeTypeID);
            cm.PreferencesUpdated(pnl);
            Assert.Equal(2, cm.GetPreferences(pnl).DefaultRangeTypeID);
            Assert.Equal(3, cm.GetPreferences(pnl).DefalutCommentTypeID);
        }
    }
}
