using System.Collections.Generic;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// What the configured command functions can do to a form control.
    /// </summary>
    public interface ABPDCommandControlInterface
    {
        /// <summary>Sets the control's value; false when the control takes no value.</summary>
        bool CCISetValue(string sNewValue);
        /// <summary>Display names taken elsewhere, to leave out of the control's list.</summary>
        void CCISetExclusionList(List<string> lstExclusions);
        /// <summary>Whether the control (its current row) is enabled.</summary>
        bool CCIIsEnabled();
        /// <summary>Enables the control for element de.</summary>
        void CCISetToEnabled(DataElement de);
        /// <summary>Disables the control for element de.</summary>
        void CCISetToDisabled(DataElement de);
        /// <summary>Limits deTarget's list to the values of deSourceList.</summary>
        void CCISetSourceListDataElement(DataElement deTarget, DataElement deSourceList);
        /// <summary>Maximum number of rows, as text.</summary>
        void CCISetMaximumNumberOfRows(string sMaximum);
        /// <summary>Minimum number of rows, as text.</summary>
        void CCISetMinimumNumberOfRows(string sMinimum);
        /// <summary>Number of rows shown; -1 when the control has no rows.</summary>
        int CCIGetNumberOfRows();
        /// <summary>Row or page index the control shows now.</summary>
        int CCIGetCurrentIndex();
    }
}
