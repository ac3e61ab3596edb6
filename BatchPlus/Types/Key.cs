using System;
using System.Globalization;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// The identity of a data element: operation type, group type, group and subgroup index,
    /// element type and type text. The encoded forms are computed from the current parts each time
    /// they are read, so a caller may change a part (for example Type = "UOM") and read the key of
    /// the partner element.
    /// </summary>
    public class Key
    {
        /// <summary>
        /// The fixed table of type texts; the position in the table is the type index of the key.
        /// </summary>
        private static readonly string[] asTypeTexts = new string[] { "", "Value", "UOM", "String", "List", "Check", "Selection", "Comment", "Page", "Recipe" };

        private const ulong ulOperationTypeRadix = 1024;
        private const ulong ulGroupTypeRadix = 262144;
        private const ulong ulGroupIndexRadix = 256;
        private const ulong ulSubgroupIndexRadix = 16;
        private const ulong ulDataElementTypeRadix = 262144;
        private const ulong ulTypeRadix = 64;

        private string sType = "";

        /// <summary>
        /// An empty key; the parts are set afterwards.
        /// </summary>
        public Key()
        {
        }

        /// <summary>
        /// Decodes an encoded key. Both EncodedKey and EncodedKeySegmentType decode; the latter gives
        /// subgroup index 0.
        /// </summary>
        public Key(ulong ulEncodedKey)
        {
            ulong ulRest = ulEncodedKey;
            int nTypeIndex = (int)(ulRest % ulTypeRadix);
            ulRest = ulRest / ulTypeRadix;
            DataElementTypeID = (int)(ulRest % ulDataElementTypeRadix);
            ulRest = ulRest / ulDataElementTypeRadix;
            SubgroupIndex = (int)(ulRest % ulSubgroupIndexRadix);
            ulRest = ulRest / ulSubgroupIndexRadix;
            GroupIndex = (int)(ulRest % ulGroupIndexRadix);
            ulRest = ulRest / ulGroupIndexRadix;
            GroupTypeID = (int)(ulRest % ulGroupTypeRadix);
            ulRest = ulRest / ulGroupTypeRadix;
            OperationTypeID = (int)ulRest;
            if (nTypeIndex >= asTypeTexts.Length || ulRest >= ulOperationTypeRadix)
            {
                throw new ArgumentException("The encoded key " + ulEncodedKey + " is not a valid key.");
            }
            sType = asTypeTexts[nTypeIndex];
        }

        /// <summary>
        /// The full encoded key: the key of the element in DataOperation.DataElements.
        /// </summary>
        public ulong EncodedKey
        {
            get
            {
                return Encode(GroupIndex, SubgroupIndex);
            }
        }

        /// <summary>
        /// The type-level key: the same as EncodedKey with subgroup index 0. Elements carry
        /// subgroup index 0, so for them both forms are the same key.
        /// </summary>
        public ulong EncodedKeySegmentType
        {
            get
            {
                return Encode(GroupIndex, 0);
            }
        }

        public int OperationTypeID { get; set; }

        public int DataElementTypeID { get; set; }

        public int GroupTypeID { get; set; }

        public int GroupIndex { get; set; }

        public int SubgroupIndex { get; private set; }

        /// <summary>
        /// The type text; one of the fixed table ("" or null, "Value", "UOM", "String", "List",
        /// "Check", "Selection", "Comment", "Page", "Recipe"). Any other text throws
        /// ArgumentException.
        /// </summary>
        public string Type
        {
            get
            {
                return sType;
            }
            set
            {
                GetTypeIndex(value);
                sType = (value == null) ? "" : value;
            }
        }

        /// <summary>
        /// The help topic of the element is its element type ID; the help file number is the
        /// operation type ID (the form opens "BatchPlus" + number + ".chm").
        /// </summary>
        public string CalculateHelpTopicID(out ulong ulHelpFileID)
        {
            ulHelpFileID = (ulong)OperationTypeID;
            return DataElementTypeID.ToString(CultureInfo.InvariantCulture);
        }

        private ulong Encode(int nGroupIndex, int nSubgroupIndex)
        {
            ulong ulKey = CheckPart(OperationTypeID, ulOperationTypeRadix, "OperationTypeID");
            ulKey = ulKey * ulGroupTypeRadix + CheckPart(GroupTypeID, ulGroupTypeRadix, "GroupTypeID");
            ulKey = ulKey * ulGroupIndexRadix + CheckPart(nGroupIndex, ulGroupIndexRadix, "GroupIndex");
            ulKey = ulKey * ulSubgroupIndexRadix + CheckPart(nSubgroupIndex, ulSubgroupIndexRadix, "SubgroupIndex");
            ulKey = ulKey * ulDataElementTypeRadix + CheckPart(DataElementTypeID, ulDataElementTypeRadix, "DataElementTypeID");
            ulKey = ulKey * ulTypeRadix + (ulong)GetTypeIndex(sType);
            return ulKey;
        }

        private static ulong CheckPart(int nPart, ulong ulRadix, string sName)
        {
            if (nPart < 0 || (ulong)nPart >= ulRadix)
            {
                throw new ArgumentOutOfRangeException(sName, nPart, "The key part must lie between 0 and " + (ulRadix - 1) + ".");
            }
            return (ulong)nPart;
        }

        private static int GetTypeIndex(string sTypeText)
        {
            if (string.IsNullOrEmpty(sTypeText))
            {
                return 0;
            }
            for (int nIndex = 1; nIndex < asTypeTexts.Length; nIndex++)
            {
                if (asTypeTexts[nIndex] == sTypeText)
                {
                    return nIndex;
                }
            }
            throw new ArgumentException("The key type '" + sTypeText + "' is not one of the known type texts.");
        }
    }
}
