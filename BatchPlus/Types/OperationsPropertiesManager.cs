using System;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Properties of data element types for the user: display names and help topics. Either key form
    /// (EncodedKey or EncodedKeySegmentType) is accepted; both lead to the element type (its ID and
    /// type text).
    /// </summary>
    public class OperationsPropertiesManager
    {
        private static OperationsPropertiesManager opmSingleton = null;

        /// <summary>
        /// Returns the one properties manager.
        /// </summary>
        public static OperationsPropertiesManager GetOperationsPropertiesManagerSingleton()
        {
            if (opmSingleton == null)
            {
                opmSingleton = new OperationsPropertiesManager();
            }
            return opmSingleton;
        }

        /// <summary>
        /// The field name the user sees; the element type's name when it has no display name, the key
        /// as text when the type is unknown.
        /// </summary>
        public string GetDataElementDisplayName(ulong ulKey)
        {
            TypeDataElement tde = GetTypeDataElement(ulKey);
            if (tde == null)
            {
                return ulKey.ToString();
            }
            if (tde.DisplayName == null)
            {
                return tde.Name;
            }
            return tde.DisplayName;
        }

        /// <summary>
        /// Help topic ID of the element type; null when unknown or none.
        /// </summary>
        public string GetDataElementHelpID(ulong ulKeySegmentType)
        {
            TypeDataElement tde = GetTypeDataElement(ulKeySegmentType);
            if (tde == null)
            {
                return null;
            }
            return tde.HelpId;
        }

        /// <summary>
        /// The element type of the key; null when there is none or the number is not a key.
        /// </summary>
        private TypeDataElement GetTypeDataElement(ulong ulKey)
        {
            try
            {
                Key k = new Key(ulKey);
                return OperationsTypeManager.GetOperationsTypeManagerSingleton().GetDataElementType(k.DataElementTypeID, k.Type);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
