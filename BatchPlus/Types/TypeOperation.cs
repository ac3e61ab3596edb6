using System.Collections.Generic;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Definition of an operation type: its sections and its recipe sentence template.
    /// </summary>
    public class TypeOperation
    {
        internal List<TypeSection> lstSections = new List<TypeSection>();
        private List<TypeRecipeSentence> lstRecipeSentences = new List<TypeRecipeSentence>();

        public int OperationID { get; internal set; }
        public string Name { get; internal set; }
        public IEnumerable<TypeSection> Sections { get { return lstSections; } }

        /// <summary>
        /// The sentences of the recipe text, in order.
        /// </summary>
        public List<TypeRecipeSentence> RecipeSentences { get { return lstRecipeSentences; } }
    }
}
