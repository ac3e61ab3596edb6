using System.Collections.Generic;
using BelneLia.BatchPlus.Operations.Commands;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// One error message of a data element row, recorded under a key and an event so the one
    /// who recorded it can clear it again.
    /// </summary>
    public class DataElementError
    {
        internal DataElementError(string sKey, CommandEvents ce, string sMessage)
        {
            ErrorKey = sKey;
            Event = ce;
            Message = sMessage;
        }

        public string Message { get; private set; }

        /// <summary>
        /// Other elements implicated by the message; null when none.
        /// </summary>
        public IEnumerable<DataElement> AssociatedDataElements { get; private set; }

        internal string ErrorKey { get; private set; }

        internal CommandEvents Event { get; private set; }
    }
}
