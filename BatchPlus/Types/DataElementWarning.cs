using System.Collections.Generic;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// One warning message of a data element row, recorded under a key.
    /// </summary>
    public class DataElementWarning
    {
        internal DataElementWarning(string sKey, string sMessage)
        {
            WarningKey = sKey;
            Message = sMessage;
        }

        public string Message { get; private set; }

        /// <summary>
        /// Other elements implicated by the message; null when none.
        /// </summary>
        public IEnumerable<DataElement> AssociatedDataElements { get; private set; }

        internal string WarningKey { get; private set; }
    }
}
