namespace BelneLia.BatchPlus.Operations.UserInterface
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using BelneLia.BatchPlus.ErrorReporter;
    using BelneLia.BatchPlus.Types;
    using BelneLia.BatchPlus.Utility;

    /// <summary>
    /// concrete implementation of a copy button
    /// </summary>
    public class ABPDCopyValues : Button, ABPDUnwinder
    {
        /// <summary>
        /// The data element targets.
        /// </summary>
        private DataElement[]   DataElementTargets;

        /// <summary>
        /// Gets or sets SchemeNode.
        /// </summary>
        private SchemeNode SchemeNode { get; set; }

        /// <summary>
        /// Gets or sets DataElement.
        /// </summary>
        private DataElement DataElement { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ABPDCopyValues"/> class.
        /// The constructor class
        /// </summary>
        /// <param name="sn">scheme node</param>
        /// <param name="sTargets">semicolon deliniated entries of target scheme nodes</param>
        public ABPDCopyValues(  SchemeNode sn, string sTargets  )
        {
            // decode the scheme and target into data entities
            this.SchemeNode         = sn;
            this.DataElement        = this.SchemeNode.DataElement;
            // Each target in sTargets is a decimal unique id, separated by semicolons; an empty or
            // non-numeric entry makes Convert.ToUInt64 throw during construction.
            Key k                   = new Key(this.DataElement.Key.EncodedKey);

            // decode all of the data element targets
            string[]    asTargets   = sTargets.Split(';');
            this.DataElementTargets = new DataElement[ asTargets.Length ];
            OperationsTypeManager otm   = OperationsTypeManager.GetOperationsTypeManagerSingleton();
            DataOperation dop           = this.SchemeNode.WPFForm().DOP;

            int iIndex  = 0;
            // resolve the unqiue ids to data elements
            foreach (string s in asTargets)
                this.DataElementTargets[iIndex++] = dop.DataElements[Convert.ToUInt64(s)];

            LabelButtonUpdate();

            this.Foreground     = ABPDMediaResources.scbLabelForeground;
            this.FontSize       = 10.0;

            // attach logic to UI event
            this.Click          += new RoutedEventHandler(this.ABPDCopyValues_Click);
        }
        private void LabelButtonUpdate()
        {
            if (this.DataElement.IsPageController)
                this.Content = "Copy values to next page.";
            else
                if (this.DataElement.IsColumn)
                    this.Content = "Copy values to next row.";
                else
                    this.Content = "Copy values to next section.";
        }

        /// <summary>
        /// Implement hanlder for click event.
        /// </summary>
        /// <param name="sender">invocation origin</param>
        /// <param name="e">information about innvokation</param>
        private void ABPDCopyValues_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataElement.Count>0)
            {
                // determine the active row
                // pull current row out of the class, avoiding upcast whenever possible
                int iR      = 0;
                // The current row comes from a grid when the control is a grid, otherwise from a
                // command control; any other control leaves the row at 0.
                if (this.DataElement.SchemeNode.Control is ABPDGridControl)
                {
                    ABPDGridControl agc = (this.DataElement.SchemeNode.Control) as ABPDGridControl;
                    iR          = agc.CurrentRowIndex;
                }
                else
                {
                    ABPDCommandControlInterface ccri    = this.DataElement.SchemeNode.Control as ABPDCommandControlInterface;
                    if (ccri != null)
                    {
                        iR                              = ccri.CCIGetCurrentIndex();
                    }
                }

                // Only the next row is written; for example, with current row 2 and Count 4, row 2
                // is copied to row 3, and with current row 3 copying is refused.
                int iC      = iR + 1;
                // Count of this element bounds the destination row, so every target must have at
                // least as many rows.
                if (iC  >= this.DataElement.Count)
                {
                    ErrorReporter.ReportError("Copy Values", ErrorLevel.Application, "No rows follow this row, current row is " + (iR + 1) + ".", true, false, false);
                    return;
                }

                string sTmp             = "";
                bool bTmpIsUser         = false;
                bool bTmpIsLoaded       = false;
                bool bTmpIsDefault      = false;
                foreach (DataElement de in this.DataElementTargets)
                {
                    de.RowIndex         = iR;
                    // The value and all three status flags are read from the source row before
                    // RowIndex moves, because RowIndex selects which row each property reads and
                    // writes.
                    sTmp                = de.Value;
                    bTmpIsUser          = de.IsUserValue;
                    bTmpIsLoaded        = de.IsLoadedValue;
                    bTmpIsDefault       = de.IsDefaultValue;
                    string sTmpItem     = de.SelectedListItem;
                    de.RowIndex         = iC;
                    de.Value            = sTmp;
                    de.SelectedListItem = sTmpItem;
                    de.IsUserValue      = bTmpIsUser;
                    de.IsLoadedValue    = bTmpIsLoaded;
                    de.IsDefaultValue   = bTmpIsDefault;
                    // Grids show every row, so a grid target shows the copied row at once.
                    if (de.SchemeNode != null && de.SchemeNode.Control is ABPDGridControl)
                        ((ABPDGridControl)de.SchemeNode.Control).ShuttleDataValues(DataShuttleDirection.BusinessObjectToUserInterface);
                }
                this.SchemeNode.WPFForm().Notification_EditOccurred(this.SchemeNode);

                // Validation runs once, after every target has been copied, so rules spanning
                // several fields see the complete destination row.
                this.SchemeNode.WPFForm().Form_Perform_Validation();

                // Row numbers in the messages are shown 1-based, while iR and iC are 0-based.
                ErrorReporter.ReportError("Copy Values", ErrorLevel.Application, "Copy of row " + (iR + 1) + " to row " + (iC + 1) + " complete.", true, false, false);
                return;
            }

            ErrorReporter.ReportError("Copy Values", ErrorLevel.Application, "No values to copy.", true, false, false);
        }

        #region Unwind
        /// <summary>
        /// clear all references to allow garbage collection
        /// </summary>
        public void Unwind()
        {
            this.SchemeNode         = null;
            this.DataElement        = null;
            if (this.DataElementTargets != null)
            {
                // Each slot is cleared before the array is released, so any other holder of this
                // array also loses the element references.
                for (int i = 0; i < this.DataElementTargets.Length; i++)
                    this.DataElementTargets[i]   = null;
            }
            this.DataElementTargets = null;
        }
        #endregion
    }
}
