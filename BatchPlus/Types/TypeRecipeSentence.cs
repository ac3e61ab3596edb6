namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// One sentence of an operation type's recipe template: the text before the value, the data
    /// type name of the value's element, and the text after it.
    /// </summary>
    public class TypeRecipeSentence
    {
        public string Pretext { get; internal set; }
        public string DataType { get; internal set; }
        public string Posttext { get; internal set; }
    }
}
