namespace BelneLia.BatchPlus.ABPDUnmanagedInterface
{
    /// <summary>
    /// Marks the operation editor that the unmanaged application opens for a step. The
    /// application drives the editor through its public methods (Form_Initialize, Form_Edit,
    /// Form_Close, Form_Finalize); nothing calls through this interface.
    /// </summary>
    public interface OperationsUserInterfaceClientInterface
    {
    }
}
