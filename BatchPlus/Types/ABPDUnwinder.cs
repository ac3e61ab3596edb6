namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Teardown of a control: it releases its references, handlers and children so a closed form
    /// can be collected.
    /// </summary>
    public interface ABPDUnwinder
    {
        /// <summary>
        /// Releases references and handlers and unwinds the children; a second call does nothing.
        /// </summary>
        void Unwind();
    }
}
