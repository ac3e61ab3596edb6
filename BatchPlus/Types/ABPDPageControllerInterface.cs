namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// A control bound to a paged element: the page controller tells it when the page changes.
    /// </summary>
    public interface ABPDPageControllerInterface
    {
        /// <summary>The page changed: reload from the element for the current page.</summary>
        void PageController_IndexUpdate();
        /// <summary>Switches on input validation of type sType for field sField.</summary>
        void SetInputValidation(string sField, string sType);
    }
}
