namespace BelneLia.BatchPlus.Operations.Commands
{
    /// <summary>
    /// The events that run the commands of a member (TypeCommand.Event); also the second key of an
    /// element's error messages.
    /// </summary>
    public enum CommandEvents
    {
        /// <summary>
        /// Raised for every element on each validation pass of the form; also the key of the form's
        /// required-field and range error messages.
        /// </summary>
        OnEditValueChanged,

        /// <summary>
        /// Raised after the user edits a text or combo box, and after a section copy or move.
        /// </summary>
        ValueChanged,

        /// <summary>
        /// Raised after a check box is clicked.
        /// </summary>
        ClickCheckBox,

        /// <summary>
        /// Raised after a radio choice is selected.
        /// </summary>
        ClickMe,

        /// <summary>
        /// Raised before a grid row is deleted.
        /// </summary>
        beforeDeleteRow,

        /// <summary>
        /// Only the key of the grid's row-limit error message.
        /// </summary>
        beforeOscommandende,

        /// <summary>
        /// Raised after a page-controller entry is added or deleted; also the key of its
        /// validation message.
        /// </summary>
        High,

        /// <summary>
        /// Raised after a stream rename rewrote a field.
        /// </summary>
        CommandHardcodeAttempt
    }
}
