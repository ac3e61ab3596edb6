using System;
using System.Collections.Generic;
using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.Operations.Commands
{
    /// <summary>
    /// Runs the commands that the operation type defines on its members. The form registers each
    /// command for its source element while it builds the fields; a control then reports an event
    /// on an element, and every command registered for that element and event whose condition holds
    /// acts on the control of its target element.
    /// </summary>
    public class CommandsProcessor
    {
        /// <summary>
        /// The one processor of the application.
        /// </summary>
        private static CommandsProcessor cpSingleton;

        /// <summary>
        /// The registered commands of each source element, in registration order.
        /// </summary>
        private Dictionary<DataElement, List<CommandRegistration>> dicRegistrations = new Dictionary<DataElement, List<CommandRegistration>>();

        /// <summary>
        /// A command registered for one source element, with the operation that holds its target.
        /// </summary>
        private class CommandRegistration
        {
            public TypeCommand Command;
            public DataOperation DOP;
        }

        /// <summary>
        /// Use GetCommandProcessorSingleton.
        /// </summary>
        private CommandsProcessor()
        {
        }

        /// <summary>
        /// Returns the one command processor, creating it on first use.
        /// </summary>
        public static CommandsProcessor GetCommandProcessorSingleton()
        {
            if (cpSingleton == null)
            {
                cpSingleton = new CommandsProcessor();
            }
            return cpSingleton;
        }

        /// <summary>
        /// Registers command tc for element de. When de is null the command is registered for every
        /// element of the operation in the group (group type and group index) whose data type is
        /// sDataType; without a data type there is no source element and nothing is registered. A
        /// command already registered for an element is not added again, so the form may register
        /// the same member from the group loop and from the element factory.
        /// </summary>
        public void CreateEventFunction(int nGroupTypeID, int nGroupIndex, DataElement de, TypeCommand tc, DataOperation dop, string sDataType)
        {
            if (tc == null)
            {
                return;
            }
            if (de != null)
            {
                Register(de, tc, dop);
                return;
            }
            if (dop == null || string.IsNullOrEmpty(sDataType))
            {
                return;
            }
            TypeDataElement tde = OperationsTypeManager.GetOperationsTypeManagerSingleton().GetDataElementType(sDataType);
            if (tde == null)
            {
                return;
            }
            foreach (DataElement deMember in dop.Elements)
            {
                if (deMember.Key.GroupTypeID == nGroupTypeID
                    && deMember.Key.GroupIndex == nGroupIndex
                    && IsOfDataType(deMember, tde))
                {
                    Register(deMember, tc, dop);
                }
            }
        }

        /// <summary>
        /// Runs the high-priority commands registered for (de, ce). The callers run these for an
        /// element before its normal-priority commands.
        /// </summary>
        public void ProcessEventHighPriority(DataElement de, CommandEvents ce)
        {
            RunCommands(GetCommandsToRun(de, ce, true));
        }

        /// <summary>
        /// Runs the normal-priority commands registered for (de, ce).
        /// </summary>
        public void ProcessEventNormalPriority(DataElement de, CommandEvents ce)
        {
            RunCommands(GetCommandsToRun(de, ce, false));
        }

        /// <summary>
        /// Returns the commands to run for (de, ce) at one priority, in registration order: those
        /// whose condition holds on de's current value and whose target element is found. Each entry
        /// holds the command and its target; for SetSourceList also the element named by the
        /// argument. Touches no control.
        /// </summary>
        internal List<CommandRun> GetCommandsToRun(DataElement de, CommandEvents ce, bool bHighPriority)
        {
            List<CommandRun> lstRuns = new List<CommandRun>();
            List<CommandRegistration> lstRegistrations;
            if (de == null || !dicRegistrations.TryGetValue(de, out lstRegistrations))
            {
                return lstRuns;
            }
            foreach (CommandRegistration cr in lstRegistrations)
            {
                TypeCommand tc = cr.Command;
                if (tc.Event != ce || IsHighPriority(tc) != bHighPriority || !IsConditionMet(tc.Condition, de.Value))
                {
                    continue;
                }
                DataElement deTarget = de;
                if (!string.IsNullOrEmpty(tc.Target))
                {
                    deTarget = FindElement(cr.DOP, tc.Target, de);
                }
                if (deTarget == null)
                {
                    continue;
                }
                CommandRun run = new CommandRun();
                run.Command = tc;
                run.Target = deTarget;
                if (tc.Function == "SetSourceList")
                {
                    run.SourceList = FindElement(cr.DOP, tc.Argument, de);
                }
                lstRuns.Add(run);
            }
            return lstRuns;
        }

        /// <summary>
        /// Tells whether a condition holds on a value: empty (always), "Equals:v", "NotEquals:v",
        /// "HasValue" or "IsEmpty". An empty value and a null value are the same; an unknown
        /// condition never holds.
        /// </summary>
        internal static bool IsConditionMet(string sCondition, string sValue)
        {
            if (string.IsNullOrEmpty(sCondition))
            {
                return true;
            }
            // A blank list entry (" ") counts as empty.
            sValue = (sValue == null) ? "" : sValue.Trim();
            if (sCondition.StartsWith("Equals:", StringComparison.Ordinal))
            {
                return sValue == sCondition.Substring("Equals:".Length);
            }
            if (sCondition.StartsWith("NotEquals:", StringComparison.Ordinal))
            {
                return sValue != sCondition.Substring("NotEquals:".Length);
            }
            if (sCondition == "HasValue")
            {
                return sValue.Length > 0;
            }
            if (sCondition == "IsEmpty")
            {
                return sValue.Length == 0;
            }
            return false;
        }

        /// <summary>
        /// Adds (de, tc) to the registrations unless it is there already.
        /// </summary>
        private void Register(DataElement de, TypeCommand tc, DataOperation dop)
        {
            List<CommandRegistration> lstRegistrations;
            if (!dicRegistrations.TryGetValue(de, out lstRegistrations))
            {
                lstRegistrations = new List<CommandRegistration>();
                dicRegistrations.Add(de, lstRegistrations);
            }
            foreach (CommandRegistration crExisting in lstRegistrations)
            {
                if (crExisting.Command == tc)
                {
                    return;
                }
            }
            CommandRegistration cr = new CommandRegistration();
            cr.Command = tc;
            cr.DOP = dop;
            lstRegistrations.Add(cr);
        }

        /// <summary>
        /// "High" is high priority; anything else is normal.
        /// </summary>
        private static bool IsHighPriority(TypeCommand tc)
        {
            return tc.Priority == "High";
        }

        /// <summary>
        /// Finds the element of data type sDataType: the one in the same group (type and index) as
        /// deSource first, else the first of that data type in the operation; null when none.
        /// </summary>
        private static DataElement FindElement(DataOperation dop, string sDataType, DataElement deSource)
        {
            if (dop == null || string.IsNullOrEmpty(sDataType))
            {
                return null;
            }
            TypeDataElement tde = OperationsTypeManager.GetOperationsTypeManagerSingleton().GetDataElementType(sDataType);
            if (tde == null)
            {
                return null;
            }
            DataElement deFirst = null;
            foreach (DataElement de in dop.Elements)
            {
                if (!IsOfDataType(de, tde))
                {
                    continue;
                }
                if (de.Key.GroupTypeID == deSource.Key.GroupTypeID && de.Key.GroupIndex == deSource.Key.GroupIndex)
                {
                    return de;
                }
                if (deFirst == null)
                {
                    deFirst = de;
                }
            }
            return deFirst;
        }

        /// <summary>
        /// Tells whether an element's key names the data element type tde (ID and type text).
        /// </summary>
        private static bool IsOfDataType(DataElement de, TypeDataElement tde)
        {
            if (de.Key.DataElementTypeID != tde.DataElementID)
            {
                return false;
            }
            string sKeyType = de.Key.Type;
            string sType = tde.Type;
            if (string.IsNullOrEmpty(sKeyType) || string.IsNullOrEmpty(sType))
            {
                return string.IsNullOrEmpty(sKeyType) && string.IsNullOrEmpty(sType);
            }
            return sKeyType == sType;
        }

        /// <summary>
        /// Carries out each command on its target's control. A target without a command-aware
        /// control is skipped.
        /// </summary>
        private static void RunCommands(List<CommandRun> lstRuns)
        {
            foreach (CommandRun run in lstRuns)
            {
                ABPDCommandControlInterface cci = GetControl(run.Target);
                if (cci == null)
                {
                    continue;
                }
                TypeCommand tc = run.Command;
                switch (tc.Function)
                {
                    case "SetEnabled":
                        cci.CCISetToEnabled(run.Target);
                        break;
                    case "SetDisabled":
                        cci.CCISetToDisabled(run.Target);
                        break;
                    case "SetValue":
                        cci.CCISetValue(tc.Argument);
                        break;
                    case "SetExclusionList":
                        List<string> lstExclusions = new List<string>();
                        if (tc.Argument != null)
                        {
                            lstExclusions.AddRange(tc.Argument.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
                        }
                        cci.CCISetExclusionList(lstExclusions);
                        break;
                    case "SetSourceList":
                        if (run.SourceList != null)
                        {
                            cci.CCISetSourceListDataElement(run.Target, run.SourceList);
                        }
                        break;
                    case "SetMaximumRows":
                        cci.CCISetMaximumNumberOfRows(tc.Argument);
                        break;
                    case "SetMinimumRows":
                        cci.CCISetMinimumNumberOfRows(tc.Argument);
                        break;
                }
            }
        }

        /// <summary>
        /// The command interface of the element's control, or null. The only place that touches the
        /// WPF control, so the selection above runs without WPF.
        /// </summary>
        private static ABPDCommandControlInterface GetControl(DataElement de)
        {
            if (de.SchemeNode == null)
            {
                return null;
            }
            return de.SchemeNode.Control as ABPDCommandControlInterface;
        }
    }

    /// <summary>
    /// One command to run: the command, the element whose control it acts on and, for
    /// SetSourceList, the element that supplies the list.
    /// </summary>
    internal class CommandRun
    {
        public TypeCommand Command;
        public DataElement Target;
        public DataElement SourceList;
    }
}
