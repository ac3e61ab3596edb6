using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.Operations.Configuration
{
    /// <summary>
    /// The user configuration of the operations editor: form position and size per operation type,
    /// form scale, recipe text size, colour scheme, collapsed states and the project preferences.
    /// Everything is kept in the project's settings file (pnl.FullPathSettings). Values are strings
    /// as the callers use them; numbers are written in the invariant culture.
    /// </summary>
    public class ConfiguratorManager
    {
        /// <summary>
        /// One stored collapsed state: its key parts and the size to return to.
        /// </summary>
        private class CollapsedEntry
        {
            public string Name;
            public int OperationID;
            public int SectionID;
            public int SubsectionID;
            public int GroupID;
            public int GroupIndex;
            public double Width;
            public double Height;
        }

        private static ConfiguratorManager cmSingleton = null;

        private ABPDProjectNamesLocations pnlProject = null;
        private ABPDPrefernces prefs = null;
        private string sPreferencesFolder = null;
        private Dictionary<int, double[]> dicFormPositions = new Dictionary<int, double[]>();
        private Dictionary<string, CollapsedEntry> dicCollapsed = new Dictionary<string, CollapsedEntry>();
        // Operations whose collapsed states came from the settings file: these do not use defaults.
        private HashSet<int> hsLoadedOperations = new HashSet<int>();
        // Operations whose collapsed states are written on Save (loaded or changed in this session).
        private HashSet<int> hsOperations = new HashSet<int>();

        /// <summary>
        /// The one configurator. It works on the project last given to GetPreferences or
        /// LoadSettings.
        /// </summary>
        public static ConfiguratorManager GetConfiguratorCoreSingleton()
        {
            if (cmSingleton == null)
            {
                cmSingleton = new ConfiguratorManager();
            }
            return cmSingleton;
        }

        public string ColorScheme { get; set; }
        public string FormScale { get; set; }
        public string RecipeTextSize { get; set; }

        /// <summary>
        /// The preferences of the project, read from the settings file once and then cached until
        /// PreferencesUpdated is called or another project is asked for.
        /// </summary>
        public ABPDPrefernces GetPreferences(ABPDProjectNamesLocations pnl)
        {
            Remember(pnl);
            string sFolder = (pnl == null) ? null : pnl.ProjectFolder;
            if (prefs == null || sFolder != sPreferencesFolder)
            {
                prefs = ReadPreferences(pnl);
                sPreferencesFolder = sFolder;
            }
            return prefs;
        }

        /// <summary>
        /// The preferences may have changed on disk: the next GetPreferences reads them again.
        /// </summary>
        public void PreferencesUpdated(ABPDProjectNamesLocations pnl)
        {
            Remember(pnl);
            prefs = null;
        }

        /// <summary>
        /// Forgets every value and reads the settings file of the current project.
        /// </summary>
        public void Load()
        {
            Read(true);
        }

        /// <summary>
        /// Reads the settings file of the project, filling only the values that are still unset, so
        /// values written before (by the ribbon) stay.
        /// </summary>
        public void LoadSettings(ABPDProjectNamesLocations pnl)
        {
            Remember(pnl);
            Read(false);
        }

        /// <summary>
        /// Writes every value to the settings file of the current project. The preferences part is
        /// carried over from the file as it is.
        /// </summary>
        public void Save()
        {
            if (pnlProject == null)
            {
                return;
            }
            ABPDPrefernces prefsFile = ReadPreferences(pnlProject);
            XmlDocument xd = new XmlDocument();
            XmlElement xeRoot = xd.CreateElement("Settings");
            xd.AppendChild(xeRoot);
            if (FormScale != null)
            {
                xeRoot.SetAttribute("FormScale", FormScale);
            }
            if (RecipeTextSize != null)
            {
                xeRoot.SetAttribute("RecipeTextSize", RecipeTextSize);
            }
            if (ColorScheme != null)
            {
                xeRoot.SetAttribute("ColorScheme", ColorScheme);
            }
            XmlElement xePreferences = xd.CreateElement("Preferences");
            prefsFile.ToXml(xePreferences);
            xeRoot.AppendChild(xePreferences);

            foreach (KeyValuePair<int, double[]> kvp in dicFormPositions)
            {
                XmlElement xeForm = xd.CreateElement("Form");
                xeForm.SetAttribute("OperationTypeID", IntText(kvp.Key));
                xeForm.SetAttribute("Width", DoubleText(kvp.Value[0]));
                xeForm.SetAttribute("Height", DoubleText(kvp.Value[1]));
                xeForm.SetAttribute("Top", DoubleText(kvp.Value[2]));
                xeForm.SetAttribute("Left", DoubleText(kvp.Value[3]));
                xeRoot.AppendChild(xeForm);
            }

            foreach (int nOperationID in hsOperations)
            {
                XmlElement xeOperation = xd.CreateElement("Operation");
                xeOperation.SetAttribute("ID", IntText(nOperationID));
                foreach (CollapsedEntry ce in dicCollapsed.Values)
                {
                    if (ce.OperationID != nOperationID)
                    {
                        continue;
                    }
                    XmlElement xeCollapsed = xd.CreateElement("Collapsed");
                    xeCollapsed.SetAttribute("Name", ce.Name);
                    xeCollapsed.SetAttribute("SectionID", IntText(ce.SectionID));
                    xeCollapsed.SetAttribute("SubsectionID", IntText(ce.SubsectionID));
                    xeCollapsed.SetAttribute("GroupID", IntText(ce.GroupID));
                    xeCollapsed.SetAttribute("GroupIndex", IntText(ce.GroupIndex));
                    xeCollapsed.SetAttribute("Width", DoubleText(ce.Width));
                    xeCollapsed.SetAttribute("Height", DoubleText(ce.Height));
                    xeOperation.AppendChild(xeCollapsed);
                }
                xeRoot.AppendChild(xeOperation);
            }

            try
            {
                xd.Save(pnlProject.FullPathSettings);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// Stores the form geometry for an operation type.
        /// </summary>
        public void SetOperationFormPositionAndSize(int nOperationTypeID, double dWidth, double dHeight, double dTop, double dLeft)
        {
            dicFormPositions[nOperationTypeID] = new double[] { dWidth, dHeight, dTop, dLeft };
        }

        /// <summary>
        /// The stored form geometry for an operation type; with none stored, 1000 x 800 and top and
        /// left -1 (the form then centres itself).
        /// </summary>
        public void GetOperationFormPositionAndSize(int nOperationTypeID, out double dWidth, out double dHeight, out double dTop, out double dLeft)
        {
            double[] ad;
            if (dicFormPositions.TryGetValue(nOperationTypeID, out ad))
            {
                dWidth = ad[0];
                dHeight = ad[1];
                dTop = ad[2];
                dLeft = ad[3];
            }
            else
            {
                dWidth = 1000;
                dHeight = 800;
                dTop = -1;
                dLeft = -1;
            }
        }

        /// <summary>
        /// True when the form should apply its built-in expand and collapse defaults: the settings
        /// file holds no collapsed states for the operation, or the preferences ask for defaults.
        /// </summary>
        public bool UseDefaults(int nOperationID)
        {
            if (GetPreferences(pnlProject).UseDefaultsDefault)
            {
                return true;
            }
            return !hsLoadedOperations.Contains(nOperationID);
        }

        /// <summary>
        /// Stores the item as collapsed, with the size to return to when it is expanded.
        /// </summary>
        public void SetCollpased(string sName, int nOperationID, int nSectionID, int nSubsectionID, int nGroupID, int nGroupIndex, double dWidth, double dHeight)
        {
            CollapsedEntry ce = new CollapsedEntry();
            ce.Name = sName;
            ce.OperationID = nOperationID;
            ce.SectionID = nSectionID;
            ce.SubsectionID = nSubsectionID;
            ce.GroupID = nGroupID;
            ce.GroupIndex = nGroupIndex;
            ce.Width = dWidth;
            ce.Height = dHeight;
            dicCollapsed[CollapsedKey(sName, nOperationID, nSectionID, nSubsectionID, nGroupID, nGroupIndex)] = ce;
            hsOperations.Add(nOperationID);
        }

        /// <summary>
        /// Removes the stored collapsed state of the item.
        /// </summary>
        public void UnsetCollpased(string sName, int nOperationID, int nSectionID, int nSubsectionID, int nGroupID, int nGroupIndex)
        {
            dicCollapsed.Remove(CollapsedKey(sName, nOperationID, nSectionID, nSubsectionID, nGroupID, nGroupIndex));
            hsOperations.Add(nOperationID);
        }

        /// <summary>
        /// True when the item is stored as collapsed.
        /// </summary>
        public bool IsCollpased(string sName, int nOperationID, int nSectionID, int nSubsectionID, int nGroupID, int nGroupIndex)
        {
            return dicCollapsed.ContainsKey(CollapsedKey(sName, nOperationID, nSectionID, nSubsectionID, nGroupID, nGroupIndex));
        }

        /// <summary>
        /// The width stored with the collapsed item, 0 when it is not collapsed.
        /// </summary>
        public double GetWidth(string sName, int nOperationID, int nSectionID, int nSubsectionID, int nGroupID, int nGroupIndex)
        {
            CollapsedEntry ce;
            if (dicCollapsed.TryGetValue(CollapsedKey(sName, nOperationID, nSectionID, nSubsectionID, nGroupID, nGroupIndex), out ce))
            {
                return ce.Width;
            }
            return 0;
        }

        /// <summary>
        /// The height stored with the collapsed item, 0 when it is not collapsed.
        /// </summary>
        public double GetHeight(string sName, int nOperationID, int nSectionID, int nSubsectionID, int nGroupID, int nGroupIndex)
        {
            CollapsedEntry ce;
            if (dicCollapsed.TryGetValue(CollapsedKey(sName, nOperationID, nSectionID, nSubsectionID, nGroupID, nGroupIndex), out ce))
            {
                return ce.Height;
            }
            return 0;
        }

        private void Remember(ABPDProjectNamesLocations pnl)
        {
            if (pnl != null)
            {
                pnlProject = pnl;
            }
        }

        /// <summary>
        /// Reads the settings file of the current project. With bReplace every value is forgotten
        /// first; without it only values that are still unset are filled.
        /// </summary>
        private void Read(bool bReplace)
        {
            if (bReplace)
            {
                FormScale = null;
                RecipeTextSize = null;
                ColorScheme = null;
                dicFormPositions.Clear();
                dicCollapsed.Clear();
                hsLoadedOperations.Clear();
                hsOperations.Clear();
            }
            XmlElement xeRoot = ReadRoot(pnlProject);
            if (xeRoot == null)
            {
                return;
            }
            if (FormScale == null && xeRoot.HasAttribute("FormScale"))
            {
                FormScale = xeRoot.GetAttribute("FormScale");
            }
            if (RecipeTextSize == null && xeRoot.HasAttribute("RecipeTextSize"))
            {
                RecipeTextSize = xeRoot.GetAttribute("RecipeTextSize");
            }
            if (ColorScheme == null && xeRoot.HasAttribute("ColorScheme"))
            {
                ColorScheme = xeRoot.GetAttribute("ColorScheme");
            }
            foreach (XmlElement xeForm in xeRoot.GetElementsByTagName("Form"))
            {
                int nOperationTypeID = IntValue(xeForm, "OperationTypeID");
                if (!dicFormPositions.ContainsKey(nOperationTypeID))
                {
                    SetOperationFormPositionAndSize(nOperationTypeID, DoubleValue(xeForm, "Width"), DoubleValue(xeForm, "Height"), DoubleValue(xeForm, "Top"), DoubleValue(xeForm, "Left"));
                }
            }
            foreach (XmlElement xeOperation in xeRoot.GetElementsByTagName("Operation"))
            {
                int nOperationID = IntValue(xeOperation, "ID");
                hsLoadedOperations.Add(nOperationID);
                hsOperations.Add(nOperationID);
                foreach (XmlElement xe in xeOperation.GetElementsByTagName("Collapsed"))
                {
                    string sName = xe.GetAttribute("Name");
                    int nSectionID = IntValue(xe, "SectionID");
                    int nSubsectionID = IntValue(xe, "SubsectionID");
                    int nGroupID = IntValue(xe, "GroupID");
                    int nGroupIndex = IntValue(xe, "GroupIndex");
                    if (!dicCollapsed.ContainsKey(CollapsedKey(sName, nOperationID, nSectionID, nSubsectionID, nGroupID, nGroupIndex)))
                    {
                        SetCollpased(sName, nOperationID, nSectionID, nSubsectionID, nGroupID, nGroupIndex, DoubleValue(xe, "Width"), DoubleValue(xe, "Height"));
                    }
                }
            }
        }

        /// <summary>
        /// The preferences part of the project's settings file (defaults when there is none).
        /// </summary>
        private static ABPDPrefernces ReadPreferences(ABPDProjectNamesLocations pnl)
        {
            XmlElement xeRoot = ReadRoot(pnl);
            XmlElement xePreferences = null;
            if (xeRoot != null)
            {
                xePreferences = xeRoot["Preferences"];
            }
            return ABPDPrefernces.FromXml(xePreferences);
        }

        /// <summary>
        /// The root element of the project's settings file, or null when there is no readable file.
        /// </summary>
        private static XmlElement ReadRoot(ABPDProjectNamesLocations pnl)
        {
            if (pnl == null || !File.Exists(pnl.FullPathSettings))
            {
                return null;
            }
            XmlDocument xd = new XmlDocument();
            try
            {
                xd.Load(pnl.FullPathSettings);
            }
            catch (XmlException)
            {
                return null;
            }
            catch (IOException)
            {
                return null;
            }
            return xd.DocumentElement;
        }

        private static string CollapsedKey(string sName, int nOperationID, int nSectionID, int nSubsectionID, int nGroupID, int nGroupIndex)
        {
            return IntText(nOperationID) + "|" + IntText(nSectionID) + "|" + IntText(nSubsectionID) + "|" + IntText(nGroupID) + "|" + IntText(nGroupIndex) + "|" + sName;
        }

        private static string IntText(int n)
        {
            return n.ToString(CultureInfo.InvariantCulture);
        }

        private static string DoubleText(double d)
        {
            return d.ToString("R", CultureInfo.InvariantCulture);
        }

        private static int IntValue(XmlElement xe, string sAttribute)
        {
            int n;
            Int32.TryParse(xe.GetAttribute(sAttribute), NumberStyles.Integer, CultureInfo.InvariantCulture, out n);
            return n;
        }

        private static double DoubleValue(XmlElement xe, string sAttribute)
        {
            double d;
            Double.TryParse(xe.GetAttribute(sAttribute), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
            return d;
        }
    }
}
