using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.Operations.Commands;

namespace BelneLia.BatchPlus.Operations.Configuration
{
    public class ConfiguratorManager
    {
        public static ConfiguratorManager GetConfiguratorCoreSingleton() { throw null; }
        public ABPDPrefernces GetPreferences(ABPDProjectNamesLocations pnl) { throw null; }
        public void PreferencesUpdated(ABPDProjectNamesLocations pnl) { throw null; }
        public void Load() { throw null; }
        public void LoadSettings(ABPDProjectNamesLocations pnl) { throw null; }
        public void Save() { throw null; }
        public string ColorScheme { get; set; }
        public string FormScale { get; set; }
        public string RecipeTextSize { get; set; }
        public void SetOperationFormPositionAndSize(int nOperationTypeID, double dWidth, double dHeight, double dTop, double dLeft) { throw null; }
        public void GetOperationFormPositionAndSize(int nOperationTypeID, out double dWidth, out double dHeight, out double dTop, out double dLeft) { throw null; }
        public bool UseDefaults(int nOperationID) { throw null; }
        public void SetCollpased(string sName, int nOperationID, int nSectionID, int nSubsectionID, int nGroupID, int nGroupIndex, double dWidth, double dHeight) { throw null; }
        public void UnsetCollpased(string sName, int nOperationID, int nSectionID, int nSubsectionID, int nGroupID, int nGroupIndex) { throw null; }
        public bool IsCollpased(string sName, int nOperationID, int nSectionID, int nSubsectionID, int nGroupID, int nGroupIndex) { throw null; }
        public double GetWidth(string sName, int nOperationID, int nSectionID, int nSubsectionID, int nGroupID, int nGroupIndex) { throw null; }
        public double GetHeight(string sName, int nOperationID, int nSectionID, int nSubsectionID, int nGroupID, int nGroupIndex) { throw null; }
    }
}
