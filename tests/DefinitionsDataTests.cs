/*
 * Integration tests against the shipped operation definitions and the project data layer.
 * OperationsTypeManager provides operation, group, set and element types, OperationsDataManager
 * loads and saves a DataOperation for one step of a temporary project, and
 * OperationsPropertiesManager supplies display names. FormLookups and WalkMembers walk sections,
 * subsections, groups, group sets and sets recursively to build the list of element keys, and the
 * tests use that list both to check that every name resolves and that a loaded step holds an
 * element for each key. Saving writes the project database file, and a copy of it in another
 * folder is loaded to check the round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.Types;
using Xunit;

namespace OperationsUICWPF.Tests
{
    public class DefinitionsDataTests
    {
        /// <summary>
        /// The type manager is a singleton, so every test here shares the same definitions.
        /// </summary>
        private OperationsTypeManager otm = OperationsTypeManager.GetOperationsTypeManagerSingleton();

        /// <summary>
        /// A new project folder with step 7 of operation type 1.
        /// </summary>
        private static ABPDProjectNamesLocations NewProject()
        {
            string sFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sFolder);
            ABPDProjectNamesLocations pnl = new ABPDProjectNamesLocations(sFolder);
            // The row goes into the data of the project object that Project.GetProject returns for
            // these locations. Step 7 can then be loaded, while no row exists for step 8.
            Project.GetProject(pnl).Data.Tables["Step"].Rows.Add(7L, 1, "Step 7");
            return pnl;
        }

        [Fact]
        public void ShippedDefinitionsResolveEverySectionAndNamedType()
        {
            TypeOperation to = otm.GetOperationType(1);
            List<string> lstSectionTypes = new List<string>();
            foreach (TypeSection ts in to.Sections)
            {
                lstSectionTypes.Add(ts.Type);
            }
            // The sections must appear in exactly this order.
            Assert.Equal(new string[] { "RecipeText", "ModelValues", "AncillaryInformation", "Emissions", "Documentation", "Costing", "Scheduling" }, lstSectionTypes);
            Assert.Contains(to, otm.OperationTypes);
            Assert.NotEmpty(to.RecipeSentences);
            foreach (TypeRecipeSentence trs in to.RecipeSentences)
            {
                // Every recipe sentence names an element type that resolves.
                Assert.NotNull(otm.GetDataElementType(trs.DataType));
            }
            // An unknown type name gives null, not an exception.
            Assert.Null(otm.GetDataElementType("NoSuchType"));
            // Walking the form's lookups resolves every name or fails on it.
            Assert.True(FormLookups(to).Count > 40);
        }

        [Fact]
        public void LoadedStepHasAnElementForEveryFormLookupUnderBothKeyForms()
        {
            DataOperation dop = OperationsDataManager.GetOperationsDataManagerSingleton().LoadDataOperation(NewProject(), 7);
            OperationsPropertiesManager opm = OperationsPropertiesManager.GetOperationsPropertiesManagerSingleton();
            foreach (Key k in FormLookups(dop.OperationType))
            {
                // For each key the form would use, the element exists under both numeric forms,
                // its scheme node points back to it, and its display name is the same whichever
                // form is asked.
                DataElement de = dop.DataElements[k.EncodedKey];
                Assert.Same(de, dop.DataElements[k.EncodedKeySegmentType]);
                Assert.Same(de, de.SchemeNode.DataElement);
                Assert.Equal(otm.GetDataElementType(de.Name).DisplayName, opm.GetDataElementDisplayName(k.EncodedKey));
                Assert.Equal(opm.GetDataElementDisplayName(k.EncodedKey), opm.GetDataElementDisplayName(k.EncodedKeySegmentType));
            }
            // The copy button's targets are literal keys of the grid columns, which share their rows.
            DataElement deMaterial = dop.DataElements[31759668252642308UL];
            Assert.True(deMaterial.IsColumn);
            // The required check of the form reads the definitions' flag.
            Assert.True(deMaterial.IsRequired);
            Assert.False(dop.DataElements[31759668252642369UL].IsRequired);
            // The element of the other literal key is in the material column's AssociatedElements,
            // so the two columns share rows.
            Assert.Contains(dop.DataElements[31759668252642370UL], deMaterial.AssociatedElements);
            // The NoCalculation box sits in the page controller's group; the page manager pages its fields.
            PageManager pm = dop.GetPageManager("EmissionModel");
            Assert.True(pm.ManagerElement.IsPageController);
            Assert.Contains(pm.ManagerElement.DataGroup.DataElements, delegate(DataElement de) { return de.Name == "NoCalculation" && de.DataElementID == 100301; });
            // The controller's group holds exactly 3 elements.
            Assert.Equal(3, new List<DataElement>(pm.ManagerElement.DataGroup.DataElements).Count);
            Assert.NotEmpty(pm.ManagedElements);
            // Without a Step row for 8, loading returns null.
            Assert.Null(OperationsDataManager.GetOperationsDataManagerSingleton().LoadDataOperation(NewProject(), 8));
        }

        [Fact]
        public void SavedStepLoadsAgainWithValuesFlagsAndRangesOfEveryRowAndPage()
        {
            ABPDProjectNamesLocations pnl = NewProject();
            OperationsDataManager odm = OperationsDataManager.GetOperationsDataManagerSingleton();
            DataOperation dop = odm.LoadDataOperation(pnl, 7);
            DataElement deMaterial = dop.DataElements[31759668252642308UL];
            // Row 1 of two associated columns is filled while row 0 stays empty, and each value
            // gets a different flag.
            deMaterial.RowIndex = 1;
            deMaterial.Value = "12";
            deMaterial.IsUserValue = true;
            DataElement deMass = dop.DataElements[31759668252642369UL];
            deMass.RowIndex = 1;
            deMass.Value = "2.5";
            deMass.IsDefaultValue = true;
            // A range is added under key 3 with an ID, a low value and a unit, so the round trip
            // of ranges can be checked.
            deMass.Ranges.Add(3, new BPRange(200020, 0, 100401));
            deMass.Ranges[3].RangeNameID = 3;
            deMass.Ranges[3].LowValue = 1.5;
            deMass.Ranges[3].LowUOM = "kg";
            PageManager pm = dop.GetPageManager("EmissionModel");
            // Two Add calls give the controller 2 rows and two PageAppend calls give 2 pages; the
            // factor is then written on page 1 only.
            pm.ManagerElement.Add();
            pm.ManagerElement.Add();
            pm.ManagerElement.PageAppend();
            pm.ManagerElement.PageAppend();
            pm.PageIndex = 1;
            DataElement deFactor = null;
            // The managed element is found by its Name; if several matched, the last one would be
            // used.
            foreach (DataElement de in pm.ManagedElements)
            {
                if (de.Name == "EmissionFactor")
                {
                    deFactor = de;
                }
            }
            deFactor.Value = "0.7";
            deFactor.IsUserValue = true;
            Assert.True(odm.SaveDataValues(dop, pnl));
            // Saved user values count as stored ones afterwards.
            deMaterial.RowIndex = 1;
            Assert.False(deMaterial.IsUserValue);
            Assert.True(deMaterial.IsLoadedValue);
            // A second save after the flags changed still succeeds.
            Assert.True(odm.SaveDataValues(dop, pnl));

            // A copy of the written file is read from disk by a project of another folder.
            ABPDProjectNamesLocations pnlCopy = new ABPDProjectNamesLocations(pnl.ProjectFolder + "copy");
            Directory.CreateDirectory(pnlCopy.ProjectFolder);
            // Only the database file is copied, so what loads in the other folder comes from that
            // file.
            File.Copy(pnl.FullPathProjectDatabase, pnlCopy.FullPathProjectDatabase);
            DataOperation dopLoaded = odm.LoadDataOperation(pnlCopy, 7);
            deMaterial = dopLoaded.DataElements[31759668252642308UL];
            // The column loads with 2 rows; only row 1 holds a value, and row 0 is null and not
            // flagged as loaded.
            Assert.Equal(2, deMaterial.Count);
            deMaterial.RowIndex = 1;
            Assert.Equal("12", deMaterial.Value);
            Assert.True(deMaterial.IsLoadedValue);
            Assert.False(deMaterial.IsUserValue);
            deMaterial.RowIndex = 0;
            Assert.Null(deMaterial.Value);
            Assert.False(deMaterial.IsLoadedValue);
            // A single-value field with nothing stored starts from its default.
            DataElement deMode = null;
            // The element is found by its Name among all elements.
            foreach (DataElement de in dopLoaded.DataElements.Values)
            {
                if (de.Name == "HeatingMode")
                {
                    deMode = de;
                }
            }
            Assert.Equal("1", deMode.Value);
            Assert.True(deMode.IsDefaultValue);
            deMass = dopLoaded.DataElements[31759668252642369UL];
            deMass.RowIndex = 1;
            Assert.Equal("2.5", deMass.Value);
            // The default flag set before saving comes back after loading.
            Assert.True(deMass.IsDefaultValue);
            Assert.Equal(1.5, deMass.Ranges[3].LowValue);
            Assert.Equal("kg", deMass.Ranges[3].LowUOM);
            Assert.Equal(3, deMass.Ranges[3].RangeNameID);
            pm = dopLoaded.GetPageManager("EmissionModel");
            Assert.Equal(2, pm.PageCount);
            Assert.Equal(2, pm.ManagerElement.Count);
            // The old element's key finds the matching element in the loaded operation.
            deFactor = dopLoaded.DataElements[deFactor.Key.EncodedKey];
            // The stored factor belongs to page 1, so page 0 reads null.
            Assert.Null(deFactor.Value);
            pm.PageIndex = 1;
            Assert.Equal("0.7", deFactor.Value);
            Assert.True(deFactor.IsLoadedValue);
        }

        [Fact]
        public void SaveThatCannotWriteReturnsFalse()
        {
            ABPDProjectNamesLocations pnl = NewProject();
            DataOperation dop = OperationsDataManager.GetOperationsDataManagerSingleton().LoadDataOperation(pnl, 7);
            // A directory at the database file's path makes the write fail; the test expects
            // SaveDataValues to return false instead of throwing.
            Directory.CreateDirectory(pnl.FullPathProjectDatabase);
            Assert.False(OperationsDataManager.GetOperationsDataManagerSingleton().SaveDataValues(dop, pnl));
        }

        [Fact]
        public void CommentRowIsFoundOrAppendedToEveryCommentElement()
        {
            DataOperation dop = OperationsDataManager.GetOperationsDataManagerSingleton().LoadDataOperation(NewProject(), 7);
            // GroupIndex is left at its default value, so the key addresses group index 0.
            Key k = new Key();
            k.OperationTypeID = 1;
            k.GroupTypeID = 200050;
            k.DataElementTypeID = 100700;
            k.Type = "List";
            DataElement deType = dop.DataElements[k.EncodedKey];
            // The two calls with 3 return the same row 0, so a known value is found and not
            // appended again. The call with 1 adds row 1.
            Assert.Equal(0, TransformationManager.GetCommentRowIndex(deType, 3));
            Assert.Equal(1, TransformationManager.GetCommentRowIndex(deType, 1));
            Assert.Equal(0, TransformationManager.GetCommentRowIndex(deType, 3));
            // Every associated element grows in step, ending with 2 rows, and row 1 of the type
            // element holds "1".
            foreach (DataElement de in deType.AssociatedElements)
            {
                Assert.Equal(2, de.Count);
            }
            deType.RowIndex = 1;
            Assert.Equal("1", deType.Value);
        }

        /// <summary>
        /// The keys that ClientWPFForm.Process_FormContent_* looks up in DOP.DataElements, found by
        /// walking the operation type the way it does.
        /// </summary>
        private List<Key> FormLookups(TypeOperation to)
        {
            List<Key> lstKeys = new List<Key>();
            foreach (TypeSection ts in to.Sections)
            {
                // Section members are walked with no enclosing group and in captioned layout.
                WalkMembers(ts.Members, null, true, lstKeys);
                foreach (TypeSubsection tss in ts.Subsections)
                {
                    if (tss.DataType != null)
                    {
                        // A subsection with its own data type gives a key in its group type at
                        // group index 0.
                        lstKeys.Add(MakeKey(tss.DataType, otm.GetGroupType(tss.GroupType), 0));
                    }
                    WalkMembers(tss.Members, null, true, lstKeys);
                }
            }
            return lstKeys;
        }

        /// <summary>
        /// bCaptioned: the members are laid out one by one (a group or a plain or radio set), so a
        /// field without a text of its own needs a caption.
        /// </summary>
        private void WalkMembers(IEnumerable<TypeMember> lstMembers, TypeMember tmGroup, bool bCaptioned, List<Key> lstKeys)
        {
            // tmBefore is the last member walked that is not a loader, and it is checked as the
            // caption of the next field.
            TypeMember tmBefore = null;
            foreach (TypeMember tm in lstMembers)
            {
                // Any user-defined UI type must resolve to a UI element type.
                Assert.True(tm.UITypeUserDefined == null || otm.GetUIElementType(tm.UITypeUserDefined) != null);
                if (tm.MemberType == "Group")
                {
                    // The member is passed on as tmGroup, so fields inside take its GroupType and
                    // GroupIndex for their keys.
                    WalkMembers(otm.GetGroupType(tm.GroupType).Members, tm, true, lstKeys);
                }
                else if (tm.GroupSetType != null)
                {
                    TypeGroupSet tgs = otm.GetGroupSetType(tm.GroupSetType);
                    bool bTabs = tgs.UIType == TypeUIs.MultipleTabGroup;
                    if (bTabs)
                    {
                        // A tab group set gives a key of its own at the member's group index.
                        lstKeys.Add(MakeKey(tgs.DataType, tgs, tm.GroupIndex));
                    }
                    foreach (TypeMember tmInner in tgs.Members)
                    {
                        // Each inner member is walked on its own from CreateCopy's result. For a
                        // set that is not tabs and has a nonzero GroupIndex, that result takes the
                        // outer index.
                        TypeMember tmLeader = tmInner.CreateCopy();
                        if (!bTabs && tm.GroupIndex != 0)
                        {
                            tmLeader.GroupIndex = tm.GroupIndex;
                        }
                        WalkMembers(new TypeMember[] { tmLeader }, null, true, lstKeys);
                    }
                }
                else if (tm.MemberType == "Set")
                {
                    TypeSet ts = otm.GetSetType(tm.SetType);
                    if (ts.DataType != null)
                    {
                        // A set with a data type gives a key in the enclosing group.
                        lstKeys.Add(MakeKey(ts.DataType, otm.GetGroupType(tmGroup.GroupType), tmGroup.GroupIndex));
                    }
                    // The set's members count as captioned only when the set has no UI type or is
                    // a tab group.
                    WalkMembers(ts.Members, tmGroup, ts.UIType == TypeUIs.None || ts.UIType == TypeUIs.MultipleTabGroup, lstKeys);
                }
                else
                {
                    TypeDataElement tde = otm.GetDataElementType(tm.DataType);
                    // The caption rule applies only in captioned layout, to a resolved type with
                    // no text of its own that is not recipe text.
                    if (bCaptioned && tde != null && tm.Text == null && tm.UITypeInternal != TypeUIs.RecipeText)
                    {
                        // A field without a text of its own has a Label caption before it (before
                        // its loader), and a text box holding text uses the type text String.
                        Assert.Equal(TypeUIs.Label, tmBefore == null ? TypeUIs.None : tmBefore.UITypeInternal);
                        if (tm.UITypeUserDefined == null && tde.ValueType == TypeValues.String && tde.ListName == null)
                        {
                            Assert.Equal("String", tde.Type);
                        }
                    }
                    // One member can give up to three keys: its data type, its reference element
                    // and its second data type.
                    foreach (string sDataType in new string[] { tm.DataType, tm.ReferenceElement, tm.DataTypeSecond })
                    {
                        if (sDataType != null)
                        {
                            lstKeys.Add(MakeKey(sDataType, otm.GetGroupType(tmGroup.GroupType), tmGroup.GroupIndex));
                        }
                    }
                }
                // Loaders are skipped here, so a caption placed before a loader still counts as
                // the caption of the field after the loader.
                if (tm.UITypeInternal != TypeUIs.UtilityLoader)
                {
                    tmBefore = tm;
                }
            }
        }

        private Key MakeKey(string sDataType, TypeGroup tg, int nGroupIndex)
        {
            // The key is built for operation type 1 from the definition's element ID and Type, in
            // the given group and group index.
            TypeDataElement tde = otm.GetDataElementType(sDataType);
            Key k = new Key();
            k.OperationTypeID = 1;
            k.GroupTypeID = tg.GroupID;
            k.GroupIndex = nGroupIndex;
            k.DataElementTypeID = tde.DataElementID;
            k.Type = tde.Type;
            return k;
        }
    }
}
