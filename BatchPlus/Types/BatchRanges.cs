namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Formats of a range (BPRange.RangeFormat), one radio button each in the range editor.
    /// 0 is no format.
    /// </summary>
    public enum BatchRanges
    {
        /// <summary>The range is not used.</summary>
        NotUsed = 1,
        /// <summary>Low to high value, each with its unit.</summary>
        ReferenceRange = 2,
        /// <summary>Never less than the low value.</summary>
        NeverLessThan = 3,
        /// <summary>Plus or minus a percentage.</summary>
        PlusMinusPercentage = 4,
        /// <summary>Plus or minus absolute amounts (low and high).</summary>
        PlusMinusAbsolutes = 5,
        /// <summary>Not more than the reference by the low value.</summary>
        NotMoreThanReference = 6,
        /// <summary>Not less than the reference by the low value.</summary>
        NotLessThanReference = 7,
        /// <summary>Positive; no value.</summary>
        Positive = 8,
        /// <summary>Not positive.</summary>
        NonPositive = 9,
        /// <summary>Negative.</summary>
        Negative = 10
    }
}
