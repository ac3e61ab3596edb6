using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// One entry of a static list of the language database.
    /// </summary>
    internal class StaticListItem
    {
        public string Key;
        public string DisplayText;
        public string Value;
        public bool IsUnit;
        public double Factor;
        public double Offset;
    }

    /// <summary>
    /// Reads the static lists of a language database file (one instance per file, cached).
    /// The file holds List elements (attribute Name) with Item elements (attributes Display, Value,
    /// optional Key, and for units Factor and Offset to the internal unit).
    /// </summary>
    public class StaticListDataManager
    {
        private static Dictionary<string, StaticListDataManager> dicManagers = new Dictionary<string, StaticListDataManager>();

        private Dictionary<string, List<StaticListItem>> dicLists = new Dictionary<string, List<StaticListItem>>();
        private List<string> lstListNames = new List<string>();

        /// <summary>
        /// Returns the manager of the language database at this path, reading the file on first use.
        /// </summary>
        public static StaticListDataManager GetStaticListDataManager(string sFullPathLanguageDatabase)
        {
            string sKey = Path.GetFullPath(sFullPathLanguageDatabase);
            StaticListDataManager sldm;
            if (!dicManagers.TryGetValue(sKey, out sldm))
            {
                sldm = new StaticListDataManager(sKey);
                dicManagers[sKey] = sldm;
            }
            return sldm;
        }

        /// <summary>
        /// The path of the language database shipped beside this assembly.
        /// </summary>
        internal static string ShippedLanguageDatabase
        {
            get
            {
                return Path.Combine(Path.GetDirectoryName(typeof(StaticListDataManager).Assembly.Location), "Data", "LanguageDatabase.xml");
            }
        }

        private StaticListDataManager(string sPath)
        {
            XmlDocument xd = new XmlDocument();
            xd.Load(sPath);
            foreach (XmlElement xeList in xd.DocumentElement.GetElementsByTagName("List"))
            {
                string sName = xeList.GetAttribute("Name");
                List<StaticListItem> lstItems = new List<StaticListItem>();
                foreach (XmlElement xeItem in xeList.GetElementsByTagName("Item"))
                {
                    StaticListItem sli = new StaticListItem();
                    sli.DisplayText = xeItem.GetAttribute("Display");
                    sli.Value = xeItem.GetAttribute("Value");
                    sli.Key = xeItem.HasAttribute("Key") ? xeItem.GetAttribute("Key") : sli.Value;
                    if (xeItem.HasAttribute("Factor"))
                    {
                        sli.IsUnit = true;
                        sli.Factor = double.Parse(xeItem.GetAttribute("Factor"), CultureInfo.InvariantCulture);
                        sli.Offset = xeItem.HasAttribute("Offset") ? double.Parse(xeItem.GetAttribute("Offset"), CultureInfo.InvariantCulture) : 0d;
                    }
                    lstItems.Add(sli);
                }
                dicLists[sName] = lstItems;
                lstListNames.Add(sName);
            }
        }

        /// <summary>
        /// Display text to value of every entry of a list; null when the list does not exist.
        /// </summary>
        public Dictionary<string, string> GetListType(string sListType)
        {
            List<StaticListItem> lstItems = GetItems(sListType);
            if (lstItems == null)
            {
                return null;
            }
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (StaticListItem sli in lstItems)
            {
                dic[sli.DisplayText] = sli.Value;
            }
            return dic;
        }

        /// <summary>
        /// The internal key of the entry of a list with this display text; null when not found.
        /// </summary>
        public string GetKey(string sListType, string sDisplayText)
        {
            List<StaticListItem> lstItems = GetItems(sListType);
            if (lstItems != null)
            {
                foreach (StaticListItem sli in lstItems)
                {
                    if (sli.DisplayText == sDisplayText)
                    {
                        return sli.Key;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The names of all lists, in file order.
        /// </summary>
        internal List<string> ListNames
        {
            get { return lstListNames; }
        }

        /// <summary>
        /// The entries of a list; null when the list does not exist.
        /// </summary>
        internal List<StaticListItem> GetItems(string sListType)
        {
            List<StaticListItem> lstItems = null;
            if (sListType != null)
            {
                dicLists.TryGetValue(sListType, out lstItems);
            }
            return lstItems;
        }

        /// <summary>
        /// Finds the unit with this code in any list; null when no list has it.
        /// </summary>
        internal StaticListItem FindUnit(string sUnitCode)
        {
            foreach (string sName in lstListNames)
            {
                foreach (StaticListItem sli in dicLists[sName])
                {
                    if (sli.IsUnit && sli.Value == sUnitCode)
                    {
                        return sli;
                    }
                }
            }
            return null;
        }
    }
}
