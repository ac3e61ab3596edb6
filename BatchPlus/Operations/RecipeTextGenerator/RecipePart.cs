using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.Operations.RecipeTextGenerator
{
    /// <summary>
    /// One piece of recipe text: the text before a value, the value with its unit and range
    /// texts, and the text after it. A null field is not shown. A posttext that starts with
    /// "\r\n" is a comment line and carries no value.
    /// </summary>
    public class RecipePart
    {
        /// <summary>Text before the value, or null.</summary>
        public string sPretext;
        /// <summary>Value in internal format (for a list field, its display text), or null.</summary>
        public string sValue;
        /// <summary>Key of the element that holds the value.</summary>
        public Key KeyofValue;
        /// <summary>Display text of the value's unit at the same row, or null.</summary>
        public string sUOM;
        /// <summary>Key of the unit element, or null.</summary>
        public Key KeyofUOM;
        /// <summary>One readable text per range of the value, or null when it has none.</summary>
        public string[] sRangeText;
        /// <summary>Text after the value: "." ends a sentence, a leading "\r\n" marks a comment line.</summary>
        public string sPosttext;
        /// <summary>Row of the value in its element.</summary>
        public int nRowIndex;
        /// <summary>Page of the value in its element (0 when the element is not paged).</summary>
        public int nPageIndex;
    }
}
