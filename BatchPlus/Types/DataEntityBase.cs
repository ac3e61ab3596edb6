namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// The base of the data entities a scheme node can hold.
    /// </summary>
    public class DataEntityBase
    {
        /// <summary>
        /// The UI node bound to this entity (back link); null while the entity has no node.
        /// </summary>
        public SchemeNode SchemeNode { get; set; }
    }
}
