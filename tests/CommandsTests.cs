/*
 * Drives the shared CommandsProcessor singleton: commands are registered for a source element with
 * CreateEventFunction, and GetCommandsToRun is then asked which of them run for an element, an
 * event and a priority pass. The tests check filtering by event, by the High flag and by the
 * condition on the source's current value, registration order, duplicate registrations, how
 * targets and source lists are resolved to elements by data type, and registration keyed by data
 * type within a group. The static IsConditionMet and the depth-first element list of a section are
 * tested on their own.
 */
using System.Collections.Generic;
using BelneLia.BatchPlus.Operations.Commands;
using BelneLia.BatchPlus.Types;
using Xunit;

namespace OperationsUICWPF.Tests
{
    /// <summary>
    /// Which commands the processor runs for an element and event, and the section element list.
    /// </summary>
    public class CommandsTests
    {
        /// <summary>
        /// Both data types must be defined in the definitions the type manager loads, because
        /// AddElement takes each element's ID and type from there.
        /// </summary>
        private const string SOURCE = "CommentTypeID";
        private const string TARGET = "CommentText";

        /// <summary>
        /// Adds an element of a data type (as the definitions know it) in a group to the operation.
        /// </summary>
        private static DataElement AddElement(DataOperation dop, string sDataType, int nGroupTypeID, int nGroupIndex, string sValue)
        {
            TypeDataElement tde = OperationsTypeManager.GetOperationsTypeManagerSingleton().GetDataElementType(sDataType);
            Key key = new Key();
            // Operation type 1 matches the DataOperation(1, ...) that every test builds.
            key.OperationTypeID = 1;
            key.GroupTypeID = nGroupTypeID;
            key.GroupIndex = nGroupIndex;
            key.DataElementTypeID = tde.DataElementID;
            key.Type = tde.Type;
            DataElement de = new DataElement(key, sDataType, TypeValues.String);
            dop.AddDataElement(de);
            de.Value = sValue;
            return de;
        }

        private static TypeCommand Command(CommandEvents ce, string sPriority, string sFunction, string sTarget, string sArgument, string sCondition)
        {
            TypeCommand tc = new TypeCommand();
            tc.Event = ce;
            tc.Priority = sPriority;
            tc.Function = sFunction;
            tc.Target = sTarget;
            tc.Argument = sArgument;
            tc.Condition = sCondition;
            return tc;
        }

        [Fact]
        public void RunsRegisteredCommandsOfEventAndPriorityInOrderOnSameGroupTarget()
        {
            CommandsProcessor cp = CommandsProcessor.GetCommandProcessorSingleton();
            DataOperation dop = new DataOperation(1, null, null);
            // deOther has the target's data type but sits in group index 0, so seeing deTarget as
            // the target shows that it is taken from the source's own group instance (5, 1).
            DataElement deOther = AddElement(dop, TARGET, 5, 0, null);
            DataElement deSource = AddElement(dop, SOURCE, 5, 1, "1");
            DataElement deTarget = AddElement(dop, TARGET, 5, 1, null);
            TypeCommand tcDisable = Command(CommandEvents.ValueChanged, "Normal", "SetDisabled", TARGET, null, "Equals:1");
            TypeCommand tcHigh = Command(CommandEvents.ValueChanged, "High", "SetValue", TARGET, "x", null);
            TypeCommand tcClick = Command(CommandEvents.ClickCheckBox, "Normal", "SetEnabled", TARGET, null, null);
            TypeCommand tcNotMet = Command(CommandEvents.ValueChanged, "Normal", "SetEnabled", TARGET, null, "Equals:2");
            TypeCommand tcValue = Command(CommandEvents.ValueChanged, null, "SetValue", TARGET, "y", "");
            cp.CreateEventFunction(5, 1, deSource, tcDisable, dop, null);
            cp.CreateEventFunction(5, 1, deSource, tcHigh, dop, null);
            cp.CreateEventFunction(5, 1, deSource, tcClick, dop, null);
            cp.CreateEventFunction(5, 1, deSource, tcNotMet, dop, null);
            cp.CreateEventFunction(5, 1, deSource, tcValue, dop, null);
            // tcDisable is registered a second time; the list below still holds it once, at the
            // place of its first registration.
            cp.CreateEventFunction(5, 1, deSource, tcDisable, dop, null);

            // With value "1": tcDisable (Equals:1) is met, tcHigh needs the High pass, tcClick has
            // another event, tcNotMet (Equals:2) fails, and tcValue runs because a null priority
            // counts as the normal pass and an empty condition as no condition. That leaves two
            // runs.
            List<CommandRun> lstNormal = cp.GetCommandsToRun(deSource, CommandEvents.ValueChanged, false);
            Assert.Equal(2, lstNormal.Count);
            Assert.Same(tcDisable, lstNormal[0].Command);
            Assert.Same(tcValue, lstNormal[1].Command);
            Assert.Same(deTarget, lstNormal[0].Target);
            Assert.Same(deTarget, lstNormal[1].Target);

            // Passing true selects only the commands whose priority is "High".
            List<CommandRun> lstHigh = cp.GetCommandsToRun(deSource, CommandEvents.ValueChanged, true);
            Assert.Single(lstHigh);
            Assert.Same(tcHigh, lstHigh[0].Command);

            // The condition is read on the current value.
            deSource.Value = "2";
            // Now Equals:1 fails and Equals:2 holds, so tcNotMet takes tcDisable's place while
            // registration order is kept.
            lstNormal = cp.GetCommandsToRun(deSource, CommandEvents.ValueChanged, false);
            Assert.Equal(2, lstNormal.Count);
            Assert.Same(tcNotMet, lstNormal[0].Command);
            Assert.Same(tcValue, lstNormal[1].Command);
            // The target element has no registrations of its own, so nothing runs for it.
            Assert.Empty(cp.GetCommandsToRun(deTarget, CommandEvents.ValueChanged, false));
        }

        [Fact]
        public void TargetFromOtherGroupUnknownTargetSkippedSourceListResolved()
        {
            CommandsProcessor cp = CommandsProcessor.GetCommandProcessorSingleton();
            DataOperation dop = new DataOperation(1, null, null);
            DataElement deSource = AddElement(dop, SOURCE, 7, 0, null);
            DataElement deTarget = AddElement(dop, TARGET, 5, 2, null);
            // No element has this data type, so the command gets no run.
            TypeCommand tcUnknown = Command(CommandEvents.High, "Normal", "SetDisabled", "NoSuchDataType", null, null);
            TypeCommand tcList = Command(CommandEvents.High, "Normal", "SetSourceList", TARGET, SOURCE, null);
            cp.CreateEventFunction(7, 0, deSource, tcUnknown, dop, null);
            cp.CreateEventFunction(7, 0, deSource, tcList, dop, null);

            // The target lives in group type 5 while the source sits in group type 7; it is still
            // found. SetSourceList's argument, a data type, is resolved to an element as well,
            // here the source itself.
            List<CommandRun> lstRuns = cp.GetCommandsToRun(deSource, CommandEvents.High, false);
            Assert.Single(lstRuns);
            Assert.Same(tcList, lstRuns[0].Command);
            Assert.Same(deTarget, lstRuns[0].Target);
            Assert.Same(deSource, lstRuns[0].SourceList);
        }

        [Fact]
        public void GroupKeyedRegistrationFindsTheGroupsElementOnce()
        {
            CommandsProcessor cp = CommandsProcessor.GetCommandProcessorSingleton();
            DataOperation dop = new DataOperation(1, null, null);
            DataElement deOtherGroup = AddElement(dop, SOURCE, 9, 0, null);
            DataElement deSource = AddElement(dop, SOURCE, 9, 1, null);
            AddElement(dop, TARGET, 9, 1, null);
            TypeCommand tc = Command(CommandEvents.ClickMe, "Normal", "SetEnabled", TARGET, null, "IsEmpty");
            // With no element but a data type name, the registration is resolved to that type's
            // element in group (9, 1), which is deSource.
            cp.CreateEventFunction(9, 1, null, tc, dop, SOURCE);
            // Registering the same command again directly on deSource, and then with neither an
            // element nor a data type, adds no second run.
            cp.CreateEventFunction(9, 1, deSource, tc, dop, null);
            cp.CreateEventFunction(9, 1, null, tc, dop, null);

            // IsEmpty is met because deSource has no value.
            Assert.Single(cp.GetCommandsToRun(deSource, CommandEvents.ClickMe, false));
            // deOtherGroup has the same data type but sits in group index 0, which the data type
            // registration did not cover.
            Assert.Empty(cp.GetCommandsToRun(deOtherGroup, CommandEvents.ClickMe, false));
        }

        [Fact]
        public void Conditions()
        {
            // No condition is always met, and "Equals:" with nothing after it matches a null
            // value.
            Assert.True(CommandsProcessor.IsConditionMet(null, null));
            Assert.True(CommandsProcessor.IsConditionMet("Equals:", null));
            Assert.False(CommandsProcessor.IsConditionMet("NotEquals:a", "a"));
            Assert.True(CommandsProcessor.IsConditionMet("NotEquals:a", "b"));
            // "0" is a value: HasValue holds and IsEmpty does not.
            Assert.True(CommandsProcessor.IsConditionMet("HasValue", "0"));
            Assert.False(CommandsProcessor.IsConditionMet("HasValue", ""));
            Assert.False(CommandsProcessor.IsConditionMet("IsEmpty", "0"));
            // The blank list entry counts as empty.
            Assert.True(CommandsProcessor.IsConditionMet("IsEmpty", " "));
            // A condition name that is not recognised is not met.
            Assert.False(CommandsProcessor.IsConditionMet("Whatever", "0"));
        }

        [Fact]
        public void SectionElementsDepthFirstEachOnceWithoutTheSelector()
        {
            DataOperation dop = new DataOperation(1, null, null);
            // The selector element belongs to the section's root node, and the list leaves it out.
            DataElement deSelector = AddElement(dop, SOURCE, 11, 0, null);
            DataElement de1 = AddElement(dop, SOURCE, 11, 1, null);
            DataElement de2 = AddElement(dop, TARGET, 11, 1, null);
            DataElement de3 = AddElement(dop, SOURCE, 11, 2, null);
            DataElement de4 = AddElement(dop, TARGET, 11, 2, null);

            SchemeNode snSection = new SchemeNode();
            snSection.DataElement = deSelector;
            SchemeNode snA = new SchemeNode();
            snA.DataElement = de1;
            SchemeNode snB = new SchemeNode();
            snB.DataElement = de2;
            SchemeNode snC = new SchemeNode();
            snC.DataElement = de3;
            // A second node for de1, which must not give de1 a second entry.
            SchemeNode snShared = new SchemeNode();
            snShared.DataElement = de1;
            // A node without an element, whose children are still walked.
            SchemeNode snGroup = new SchemeNode();
            SchemeNode snD = new SchemeNode();
            snD.DataElement = de4;
            snA.Children.Add(snB);
            snA.Children.Add(snC);
            snGroup.Children.Add(snD);
            snSection.Children.Add(snA);
            snSection.Children.Add(snShared);
            snSection.Children.Add(snGroup);

            // The depth-first walk visits snA (de1), snB (de2), snC (de3), snShared (de1 again,
            // skipped), snGroup (no element) and snD (de4).
            List<DataElement> lstElements = InputValidateOnlyPreviousSubSectionHasValue.GetDataElementInSection(snSection);
            Assert.Equal(new DataElement[] { de1, de2, de3, de4 }, lstElements);
            // Each call returns a new list.
            Assert.NotSame(lstElements, InputValidateOnlyPreviousSubSectionHasValue.GetDataElementInSection(snSection));
        }
    }
}
