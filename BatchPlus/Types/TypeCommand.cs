using BelneLia.BatchPlus.Operations.Commands;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// A command that a type member defines: when Event occurs on the member's element and the
    /// Condition on its value holds, Function acts on the Target element's control with Argument.
    /// </summary>
    public class TypeCommand
    {
        /// <summary>
        /// The event that runs the command.
        /// </summary>
        public CommandEvents Event { get; internal set; }

        /// <summary>
        /// "High" or "Normal": every high-priority command runs before any normal one.
        /// </summary>
        public string Priority { get; internal set; }

        /// <summary>
        /// SetEnabled, SetDisabled, SetValue, SetExclusionList, SetSourceList, SetMaximumRows or SetMinimumRows.
        /// </summary>
        public string Function { get; internal set; }

        /// <summary>
        /// The data type name of the element whose control the function acts on.
        /// </summary>
        public string Target { get; internal set; }

        /// <summary>
        /// The function's argument (a value, a row limit, a list of names separated by semicolons).
        /// </summary>
        public string Argument { get; internal set; }

        /// <summary>
        /// The condition on the source element's value: empty (always), "Equals:v", "NotEquals:v",
        /// "HasValue" or "IsEmpty".
        /// </summary>
        public string Condition { get; internal set; }
    }
}
