/*
 * Reads the operation type definitions XML once into in-memory tables and answers lookups from
 * them. GetOperationsTypeManagerSingleton builds the instance under a lock and runs Load, which
 * sends each child element of the root to a reader by element name. The readers share ReadBase,
 * Attr, ReadInt and ReadUI, so a missing attribute consistently becomes null, 0 or TypeUIs.None.
 * Data element definitions are stored twice, by name and by "ID:Type" text, so both names and
 * decoded keys can find them. Lookups go through Find, which returns null for a null or unknown
 * name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using BelneLia.BatchPlus.Operations.Commands;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// The registry of the operation type definitions, read once from Data/OperationTypes.xml beside
    /// this assembly: data element types, group, group set, set and UI element types, and the
    /// operation types with their sections, subsections, members, commands and recipe sentences.
    /// </summary>
    public class OperationsTypeManager
    {
        /// <summary>
        /// Stays null until a Load has finished without throwing.
        /// </summary>
        private static OperationsTypeManager otmSingleton = null;
        /// <summary>
        /// Guards both the null check and the load, so concurrent first calls read the file only
        /// once.
        /// </summary>
        private static object oLock = new object();

        /// <summary>
        /// Data element definitions by their Name attribute.
        /// </summary>
        private Dictionary<string, TypeDataElement> dicDataElementTypes = new Dictionary<string, TypeDataElement>();
        /// <summary>
        /// The same definitions keyed by GetTypeKey, for example ID 12 with Type "UOM" gives
        /// "12:UOM"; this is the table that decoded Key parts are matched against.
        /// </summary>
        private Dictionary<string, TypeDataElement> dicDataElementTypesByKey = new Dictionary<string, TypeDataElement>();
        private Dictionary<string, TypeGroup> dicGroupTypes = new Dictionary<string, TypeGroup>();
        private Dictionary<string, TypeGroupSet> dicGroupSetTypes = new Dictionary<string, TypeGroupSet>();
        private Dictionary<string, TypeSet> dicSetTypes = new Dictionary<string, TypeSet>();
        private Dictionary<string, TypeUIElement> dicUIElementTypes = new Dictionary<string, TypeUIElement>();
        /// <summary>
        /// A list rather than a dictionary, so file order is kept and duplicate operation IDs do
        /// not throw; lookup by ID is a linear scan.
        /// </summary>
        private List<TypeOperation> lstOperationTypes = new List<TypeOperation>();

        /// <summary>
        /// Returns the one registry, reading the definitions file on first use.
        /// </summary>
        public static OperationsTypeManager GetOperationsTypeManagerSingleton()
        {
            lock (oLock)
            {
                if (otmSingleton == null)
                {
                    // The file is found relative to this assembly's folder, not the working
                    // directory.
                    string sPath = Path.Combine(Path.GetDirectoryName(typeof(OperationsTypeManager).Assembly.Location), "Data", "OperationTypes.xml");
                    OperationsTypeManager otm = new OperationsTypeManager();
                    otm.Load(sPath);
                    // Assigned only after Load returns. If Load throws (missing file, bad XML,
                    // unknown enum text, duplicate name), the field stays null and the next call
                    // tries the whole load again.
                    otmSingleton = otm;
                }
                return otmSingleton;
            }
        }

        /// <summary>
        /// Group definition by name; a group set name also finds its group set.
        /// </summary>
        public TypeGroup GetGroupType(string sGroupType)
        {
            TypeGroup tg = Find(dicGroupTypes, sGroupType);
            // A group type of the same name wins over a group set, because group sets are only
            // searched when the group lookup returns null.
            return (tg != null) ? tg : GetGroupSetType(sGroupType);
        }

        /// <summary>
        /// Group set definition by name; null when the name is unknown.
        /// </summary>
        public TypeGroupSet GetGroupSetType(string sGroupSetType)
        {
            return Find(dicGroupSetTypes, sGroupSetType);
        }

        /// <summary>
        /// Set definition by name; null when the name is unknown.
        /// </summary>
        public TypeSet GetSetType(string sSetType)
        {
            return Find(dicSetTypes, sSetType);
        }

        /// <summary>
        /// Data element definition by type name; null when the name is unknown.
        /// </summary>
        public TypeDataElement GetDataElementType(string sDataType)
        {
            return Find(dicDataElementTypes, sDataType);
        }

        /// <summary>
        /// Data element definition by element type ID and type text (the type level of a key); null
        /// when there is none.
        /// </summary>
        internal TypeDataElement GetDataElementType(int nDataElementTypeID, string sType)
        {
            // A definition without a Type attribute has a null Type and is stored as "12:". A Key
            // with no type text gives "", which also yields "12:", so the two match.
            return Find(dicDataElementTypesByKey, GetTypeKey(nDataElementTypeID, sType));
        }

        /// <summary>
        /// True when a member of a group or set shows the elements of this element type and type
        /// text as a streams editor.
        /// </summary>
        internal bool IsStreamsEditorType(int nDataElementTypeID, string sType)
        {
            TypeDataElement tde = GetDataElementType(nDataElementTypeID, sType);
            if (tde == null)
            {
                return false;
            }
            // Sets, groups and group sets are gathered into one list because the group kinds are
            // read through ReadSet and carry the same member list. Section and subsection members
            // of operation types are not searched.
            List<TypeSet> lstSets = new List<TypeSet>(dicSetTypes.Values);
            lstSets.AddRange(dicGroupTypes.Values);
            lstSets.AddRange(dicGroupSetTypes.Values);
            foreach (TypeSet ts in lstSets)
            {
                foreach (TypeMember tm in ts.Members)
                {
                    // Members refer to data elements by definition name, so the definition found
                    // by ID and type text is matched through its Name.
                    if (tm.UITypeInternal == TypeUIs.StreamEditor && tm.DataType == tde.Name)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// UI element definition by name; null when the name is unknown.
        /// </summary>
        public TypeUIElement GetUIElementType(string sUIType)
        {
            return Find(dicUIElementTypes, sUIType);
        }

        /// <summary>
        /// Operation type by ID; null when unknown.
        /// </summary>
        public TypeOperation GetOperationType(int nOperationTypeID)
        {
            foreach (TypeOperation to in lstOperationTypes)
            {
                // With duplicate IDs, the first operation type in file order is returned.
                if (to.OperationID == nOperationTypeID)
                {
                    return to;
                }
            }
            return null;
        }

        /// <summary>
        /// Every operation type of the file, in file order.
        /// </summary>
        public IEnumerable<TypeOperation> OperationTypes
        {
            get { return lstOperationTypes; }
        }

        /// <summary>
        /// Reads every definition of the file; the root's children are read by element name.
        /// </summary>
        private void Load(string sPath)
        {
            XmlDocument xd = new XmlDocument();
            xd.Load(sPath);
            // Only direct children of the root are read. Element names not handled below are
            // ignored without error.
            foreach (XmlNode xn in xd.DocumentElement.ChildNodes)
            {
                XmlElement xe = xn as XmlElement;
                // Comments, text and other non-element nodes are skipped.
                if (xe == null)
                {
                    continue;
                }
                if (xe.Name == "DataElementType")
                {
                    TypeDataElement tde = new TypeDataElement();
                    ReadBase(tde, xe);
                    tde.DataElementID = ReadInt(xe, "ID", 0);
                    tde.Type = Attr(xe, "Type");
                    tde.Name = Attr(xe, "Name");
                    tde.DisplayName = Attr(xe, "DisplayName");
                    tde.Tooltip = Attr(xe, "Tooltip");
                    tde.DefaultValue = Attr(xe, "Default");
                    tde.ListName = Attr(xe, "List");
                    // A missing ValueType means String. Enum.Parse is case-sensitive here, so text
                    // that does not exactly match a TypeValues name throws and aborts the load.
                    tde.ValueType = (TypeValues)Enum.Parse(typeof(TypeValues), Attr(xe, "ValueType") == null ? "String" : Attr(xe, "ValueType"));
                    // Only the exact text "true" sets the flag; "True" or "1" leave it false.
                    tde.Required = Attr(xe, "Required") == "true";
                    tde.AffectsSimulation = Attr(xe, "AffectsSimulation");
                    tde.TrueValue = Attr(xe, "TrueValue");
                    tde.Minimum = Attr(xe, "Minimum");
                    tde.Maximum = Attr(xe, "Maximum");
                    tde.UOMPartner = Attr(xe, "UOM");
                    // Dictionary.Add throws ArgumentException on a repeated name, and the next
                    // line throws on a repeated ID and Type pair, so either duplicate aborts the
                    // load.
                    dicDataElementTypes.Add(tde.Name, tde);
                    dicDataElementTypesByKey.Add(GetTypeKey(tde.DataElementID, tde.Type), tde);
                }
                else if (xe.Name == "GroupType")
                {
                    TypeGroup tg = new TypeGroup();
                    ReadGroup(tg, xe);
                    dicGroupTypes.Add(tg.Name, tg);
                }
                else if (xe.Name == "GroupSetType")
                {
                    TypeGroupSet tgs = new TypeGroupSet();
                    ReadGroup(tgs, xe);
                    dicGroupSetTypes.Add(tgs.Name, tgs);
                }
                else if (xe.Name == "SetType")
                {
                    TypeSet ts = new TypeSet();
                    ReadSet(ts, xe);
                    dicSetTypes.Add(ts.Name, ts);
                }
                else if (xe.Name == "UIElementType")
                {
                    TypeUIElement tui = new TypeUIElement();
                    ReadBase(tui, xe);
                    tui.Type = Attr(xe, "Type");
                    tui.Name = Attr(xe, "Name");
                    dicUIElementTypes.Add(tui.Name, tui);
                }
                else if (xe.Name == "OperationType")
                {
                    // Operation types are only collected; no uniqueness is checked.
                    lstOperationTypes.Add(ReadOperation(xe));
                }
            }
        }

        private static TypeOperation ReadOperation(XmlElement xe)
        {
            TypeOperation to = new TypeOperation();
            to.OperationID = ReadInt(xe, "ID", 0);
            to.Name = Attr(xe, "Name");
            // Only Section elements that are direct children of the operation are read, in
            // document order.
            foreach (XmlElement xeSection in xe.SelectNodes("Section"))
            {
                TypeSection ts = new TypeSection();
                ts.Type = Attr(xeSection, "Type");
                ts.Name = Attr(xeSection, "Name");
                // Members placed directly on the section are read before its subsections.
                ReadMembers(ts.lstMembers, xeSection);
                foreach (XmlElement xeSub in xeSection.SelectNodes("Subsection"))
                {
                    TypeSubsection tss = new TypeSubsection();
                    tss.DataType = Attr(xeSub, "DataType");
                    tss.GroupType = Attr(xeSub, "GroupType");
                    tss.TypeUI = ReadUI(xeSub, "TypeUI");
                    tss.IncludeResetEntry = Attr(xeSub, "IncludeResetEntry");
                    tss.Name = Attr(xeSub, "Name");
                    tss.Value = Attr(xeSub, "Value");
                    ReadMembers(tss.lstMembers, xeSub);
                    ts.Subsections.Add(tss);
                }
                to.lstSections.Add(ts);
            }
            // Collects the Sentence children of every Recipe child, in document order; an
            // operation without Recipe gets an empty sentence list.
            foreach (XmlElement xeSentence in xe.SelectNodes("Recipe/Sentence"))
            {
                TypeRecipeSentence trs = new TypeRecipeSentence();
                trs.Pretext = Attr(xeSentence, "Pretext");
                trs.DataType = Attr(xeSentence, "DataType");
                trs.Posttext = Attr(xeSentence, "Posttext");
                to.RecipeSentences.Add(trs);
            }
            return to;
        }

        private static void ReadGroup(TypeGroup tg, XmlElement xe)
        {
            // The shared set attributes and members are read first; the group-only attributes are
            // added on top.
            ReadSet(tg, xe);
            tg.GroupID = ReadInt(xe, "ID", 0);
            tg.PageManager = Attr(xe, "PageManager");
            tg.PagedBy = Attr(xe, "PagedBy");
        }

        private static void ReadSet(TypeSet ts, XmlElement xe)
        {
            ReadBase(ts, xe);
            ts.Name = Attr(xe, "Name");
            ts.Layout = Attr(xe, "Layout");
            ts.UIType = ReadUI(xe, "UIType");
            // A missing MaximumRows gives 0.
            ts.MaximumRows = ReadInt(xe, "MaximumRows", 0);
            ts.DataType = Attr(xe, "DataType");
            ReadMembers(ts.lstMembers, xe);
        }

        private static void ReadMembers(List<TypeMember> lstMembers, XmlElement xeParent)
        {
            foreach (XmlElement xe in xeParent.SelectNodes("Member"))
            {
                TypeMember tm = new TypeMember();
                ReadBase(tm, xe);
                tm.MemberType = Attr(xe, "MemberType");
                tm.GroupType = Attr(xe, "GroupType");
                tm.GroupSetType = Attr(xe, "GroupSetType");
                tm.SetType = Attr(xe, "SetType");
                // A member without GroupIndex gets 0.
                tm.GroupIndex = ReadInt(xe, "GroupIndex", 0);
                tm.Collapsible = Attr(xe, "Collapsible");
                tm.Border = Attr(xe, "Border");
                tm.DataType = Attr(xe, "DataType");
                tm.DataTypeSecond = Attr(xe, "DataTypeSecond");
                tm.ReferenceElement = Attr(xe, "ReferenceElement");
                tm.Name = Attr(xe, "Name");
                tm.Text = Attr(xe, "Text");
                tm.UITypeInternal = ReadUI(xe, "UITypeInternal");
                tm.UITypeUserDefined = Attr(xe, "UITypeUserDefined");
                tm.UIHeight = Attr(xe, "UIHeight");
                tm.IsRangeExcluded = Attr(xe, "IsRangeExcluded") == "true";
                tm.RangeUOM = Attr(xe, "RangeUOM");
                foreach (XmlElement xeCommand in xe.SelectNodes("Command"))
                {
                    TypeCommand tc = new TypeCommand();
                    // Event is required: a Command without it makes Enum.Parse receive null and
                    // throw, which aborts the load.
                    tc.Event = (CommandEvents)Enum.Parse(typeof(CommandEvents), Attr(xeCommand, "Event"));
                    // Commands without Priority are given "Normal".
                    tc.Priority = Attr(xeCommand, "Priority") == null ? "Normal" : Attr(xeCommand, "Priority");
                    tc.Function = Attr(xeCommand, "Function");
                    tc.Target = Attr(xeCommand, "Target");
                    tc.Argument = Attr(xeCommand, "Argument");
                    tc.Condition = Attr(xeCommand, "Condition");
                    tm.lstCommands.Add(tc);
                }
                lstMembers.Add(tm);
            }
        }

        private static void ReadBase(TypeDefinitionBase tdb, XmlElement xe)
        {
            tdb.HelpId = Attr(xe, "HelpID");
            tdb.Title = Attr(xe, "Title");
            tdb.ReadOnly = Attr(xe, "ReadOnly");
            tdb.UIWidth = Attr(xe, "UIWidth");
            tdb.Value = Attr(xe, "Value");
        }

        /// <summary>
        /// The definition of that name; null when there is none (or no name).
        /// </summary>
        private static T Find<T>(Dictionary<string, T> dic, string sName) where T : class
        {
            T t;
            // The null check comes first because TryGetValue throws on a null key; callers get
            // null instead.
            if (sName == null || !dic.TryGetValue(sName, out t))
            {
                return null;
            }
            return t;
        }

        /// <summary>
        /// The key of a data element definition by element type ID and type text.
        /// </summary>
        private static string GetTypeKey(int nDataElementTypeID, string sType)
        {
            // Invariant formatting keeps the ID free of culture-specific digits or separators, so
            // keys built at load time and at lookup always agree.
            return nDataElementTypeID.ToString(CultureInfo.InvariantCulture) + ":" + sType;
        }

        private static TypeUIs ReadUI(XmlElement xe, string sName)
        {
            string s = Attr(xe, sName);
            // Missing means TypeUIs.None; any present text must exactly name a TypeUIs member.
            if (s == null)
            {
                return TypeUIs.None;
            }
            return (TypeUIs)Enum.Parse(typeof(TypeUIs), s);
        }

        private static int ReadInt(XmlElement xe, string sName, int nDefault)
        {
            string s = Attr(xe, sName);
            // Only a missing attribute falls back to the default. An empty or non-numeric value
            // reaches Convert.ToInt32 and throws FormatException.
            if (s == null)
            {
                return nDefault;
            }
            return Convert.ToInt32(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The attribute's text, or null when the element does not have it.
        /// </summary>
        private static string Attr(XmlElement xe, string sName)
        {
            // GetAttribute returns "" for a missing attribute, so HasAttribute is checked first to
            // tell absent (null) from present but empty ("").
            if (xe.HasAttribute(sName))
            {
                return xe.GetAttribute(sName);
            }
            return null;
        }
    }
}
