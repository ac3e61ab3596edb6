namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Marks the editable grid control.
    /// </summary>
    public interface ABPDGridControlInterface
    {
    }
}
