using System.Globalization;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// One range of a data element (a value of DataElement.Ranges, keyed by RangeNameID): its
    /// category, its format (a BatchRanges value) and its bounds with their units.
    /// </summary>
    public class BPRange
    {
        /// <summary>
        /// A new range for the element with these key parts: no format, bounds 0, no names. The
        /// range is kept in that element's Ranges, which is where the owner is known from.
        /// </summary>
        public BPRange(long lGroupTypeID, long lSubgroupIndex, long lDataElementTypeID)
        {
        }

        public string RangeName { get; set; }

        public int RangeNameID { get; set; }

        public long RangeFormat { get; set; }

        public double LowValue { get; set; }

        public double HighValue { get; set; }

        public string LowUOM { get; set; }

        public string HighUOM { get; set; }

        /// <summary>
        /// One readable line: category, format and the bounds that the format uses, with units.
        /// </summary>
        public override string ToString()
        {
            string sName = (RangeName == null) ? "Range" : RangeName;
            string sLow = FormatBound(LowValue, LowUOM);
            string sHigh = FormatBound(HighValue, HighUOM);
            switch (RangeFormat)
            {
                case (long)BatchRanges.NotUsed:
                    return sName + ": not used";
                case (long)BatchRanges.ReferenceRange:
                    return sName + ": reference range from " + sLow + " to " + sHigh;
                case (long)BatchRanges.NeverLessThan:
                    return sName + ": never less than " + sLow;
                case (long)BatchRanges.PlusMinusPercentage:
                    return sName + ": -" + FormatBound(LowValue, "%") + " / +" + FormatBound(HighValue, "%");
                case (long)BatchRanges.PlusMinusAbsolutes:
                    return sName + ": -" + sLow + " / +" + sHigh;
                case (long)BatchRanges.NotMoreThanReference:
                    return sName + ": not more than " + sLow;
                case (long)BatchRanges.NotLessThanReference:
                    return sName + ": not less than " + sLow;
                case (long)BatchRanges.Positive:
                    return sName + ": positive";
                case (long)BatchRanges.NonPositive:
                    return sName + ": not positive";
                case (long)BatchRanges.Negative:
                    return sName + ": negative";
                default:
                    return sName + ": no format chosen";
            }
        }

        private static string FormatBound(double dValue, string sUOM)
        {
            string sText = dValue.ToString(CultureInfo.CurrentCulture);
            if (string.IsNullOrEmpty(sUOM))
            {
                return sText;
            }
            if (sUOM == "%" || sUOM == "Percent")
            {
                return sText + "%";
            }
            return sText + " " + sUOM;
        }
    }
}
