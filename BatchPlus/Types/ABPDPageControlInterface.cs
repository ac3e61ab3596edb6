namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Marks the page controller control.
    /// </summary>
    public interface ABPDPageControlInterface
    {
    }
}
