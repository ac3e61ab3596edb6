namespace BelneLia.BatchPlus.ErrorReporter
{
    /// <summary>
    /// Severity of a reported message.
    /// </summary>
    public enum ErrorLevel
    {
        /// <summary>A plain notice to the user (copy/move, rename).</summary>
        Information,
        /// <summary>An action the editor refused (stream editor).</summary>
        MediumHigh,
        /// <summary>An unexpected failure (save failed, missing facility).</summary>
        High,
        /// <summary>Feedback of the copy-values button.</summary>
        Application,
        /// <summary>A logged, non-fatal problem.</summary>
        Manageable
    }
}
