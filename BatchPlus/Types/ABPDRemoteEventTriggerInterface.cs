namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Entry points through which the data layer tells a control that something happened.
    /// </summary>
    public interface ABPDRemoteEventTriggerInterface
    {
        /// <summary>(sic) An edit occurred: the owning form reloads its recipe text.</summary>
        void RETI_Notification_EditOccured();
        /// <summary>Runs the form validation, with command functions blocked when asked.</summary>
        void RETI_Form_Perform_Validation(bool bBlockCommandFunctions);
    }
}
