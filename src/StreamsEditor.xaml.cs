/*
 * Lets the user rename and delete the stream names that a StreamManager holds for one
 * DataOperation, listing them in lbStreams with the focused element's stream preselected. A rename
 * goes to the manager first and, only if it succeeds, rewrites each string data element of four
 * type codes that held the old name and refreshes its bound text or combo box. A delete must pass
 * two usage checks, a custom-stream check and a confirmation before the manager removes the stream
 * and the matching element is cleared. Both paths end by notifying the dynamic list manager that
 * the stream list changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls; //needed for control names and controls

using Infragistics.Windows.Controls;

using BelneLia.BatchPlus.ApplicationABPD;
using BelneLia.BatchPlus.Operations;
using BelneLia.BatchPlus.Operations.Commands;
using BelneLia.BatchPlus.Operations.DynamicListManager;
using BelneLia.BatchPlus.Operations.UnitNameManager;
using BelneLia.BatchPlus.RecipeTextGenerator;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.SynchronizationHelper;
using BelneLia.BatchPlus.Utility;
using BelneLia.BatchPlus.EventListManager;
using BelneLia.BatchPlus.ErrorReporter;
using BelneLia.BatchPlus.HelpSystem;
using BelneLia.BatchPlus.IconCacheManager;
using BelneLia.BatchPlus.ConfiguratorCommon;
using BelneLia.BatchPlus.SchemeTreeManager;
using BelneLia.BatchPlus.EditorCommon;

using BelneLia.BatchPlus.Types;

using BelneLia.BatchPlus.TypesSimple;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
    public partial class StreamsEditor : System.Windows.Window
    {

        /// <summary>
        /// Kept so a rename can walk its data elements and a delete can test and clear them.
        /// </summary>
        private DataOperation DataOperation;
        private StreamManager StreamsManager;
        /// <summary>
        /// Singleton for this operation's project locations and step, notified after each
        /// successful rename or delete.
        /// </summary>
        private DynamicListManager.DynamicListManager dlm;

        /// <summary>
        /// UpdateValueWhenMatched compares against this, and btnRename_Click overwrites it with the
        /// selected item before each rename.
        /// </summary>
        public string StreamNameOriginal { get; set; } //streamname before operation
        /// <summary>
        /// Set only after RenameStream succeeds, so UpdateValueWhenMatched writes the accepted
        /// name.
        /// </summary>
        public string StreamNameNew { get; set; } //used by Event codes.

        public StreamsEditor(DataOperation DOP, DataElement deFieldInFocusArg)
        {

            InitializeComponent();
       
            Background = ABPDMediaResources.gbMainWindowBackground;

            StreamsManager = StreamManager.GetStreamManager(DOP);
            this.DataOperation = DOP;//for dirty and renaming support

            dlm = DynamicListManager.DynamicListManager.GetDynamicListManagerSingleton(DOP.ABPDProjectNamesLocations, DOP.StepID);

            List<string> streams = StreamsManager.StreamNames;
            // Scrolling to the preselected stream is deferred to lbStreams_Loaded.
            lbStreams.Loaded += new System.Windows.RoutedEventHandler(lbStreams_Loaded);

            string streamSelected = null;
            //setup selected item
            if (deFieldInFocusArg != null)
            {
                streamSelected = deFieldInFocusArg.Value;
                StreamNameOriginal = deFieldInFocusArg.Value;
            }

            // The Contains check lists a name once even if StreamNames repeats it; selection
            // compares by string value, so a focused value not in the list leaves nothing
            // selected.
            foreach (string streamName in streams)
            {
                if (!lbStreams.Items.Contains(streamName))
                {
                    lbStreams.Items.Add(streamName);
                }

                if (streamName == streamSelected)
                    lbStreams.SelectedItem = streamSelected;
            }
        }

        void lbStreams_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            lbStreams.ScrollIntoView(lbStreams.SelectedItem);
        }

        private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        //rename selected item
        private void btnRename_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            // Nothing selected means nothing to rename.
            if (lbStreams.SelectedIndex == -1)
                return;

            StreamNameOriginal = (string)lbStreams.SelectedItem;

            RenameDialog renameDialog = new RenameDialog(StreamsManager);
            renameDialog.ItemToRename = StreamNameOriginal;
            renameDialog.Owner = this;
            renameDialog.ShowDialog();

            // Nothing changes unless the dialog confirms, the name actually differs and the
            // manager accepts it; confirming the same name is ignored.
            if (renameDialog.PerformRename == true &&
                renameDialog.ItemToRename != StreamNameOriginal)
                if (StreamsManager.RenameStream(StreamNameOriginal, renameDialog.ItemToRename) == true)
                {
                    StreamNameNew = renameDialog.ItemToRename;

                    // With A, B, C and B selected at index 1, inserting B2 at 1 gives A, B2, B, C;
                    // removing the still-selected B gives A, B2, C, and reselecting index 1 puts
                    // B2 in the old slot.
                    int selectedIndex = lbStreams.SelectedIndex;
                    lbStreams.Items.Insert(selectedIndex, StreamNameNew);
                    lbStreams.Items.Remove(lbStreams.SelectedItem);
                    lbStreams.SelectedIndex = selectedIndex;

                    // Each pass visits string elements of one type code and lets
                    // UpdateValueWhenMatched swap the old name; the last two codes are also the
                    // ones btnDelete_Click checks for custom streams.
                    DataOperation.IterateDataElements(UpdateValueWhenMatched, TypeValues.String, 100166);//valve streams CDE
                    DataOperation.IterateDataElements(UpdateValueWhenMatched, TypeValues.String, 100033);//flow stream CDE
                    DataOperation.IterateDataElements(UpdateValueWhenMatched, TypeValues.String, 100962);
                    DataOperation.IterateDataElements(UpdateValueWhenMatched, TypeValues.String, 100963);

                    dlm.SourceDataListUpdateNotification("StreamsEditor", DataOperation);
                }
        }

        /// <summary>
        /// Callback for IterateDataElements; it returns true for every element, whether or not it
        /// matched.
        /// </summary>
        private bool UpdateValueWhenMatched(DataElement de)
        {

            if (de.Value == StreamNameOriginal)
            {

                //SYN-3089 de may be linked to DE without a value thus we need to get rid of the reference
                if (de.ErrorMessages_Count("ErrorIfStreamNameUsed") < 1) //if virtual case we do not want the Value to be assigned
                {
                    de.Value = StreamNameNew;
                    de.IsUserValue = true;
                    de.IsLoadedValue = false;
                    de.IsDefaultValue = false;
                }
                else
                {
                    //this will update the hardcode AND the DE!!
                    CommandsProcessor.GetCommandProcessorSingleton().ProcessEventHighPriority(de, CommandEvents.CommandHardcodeAttempt);
                    // The same event is raised at high priority and then at normal priority.
                    CommandsProcessor.GetCommandProcessorSingleton().ProcessEventNormalPriority(de, CommandEvents.CommandHardcodeAttempt);
                }

                // Pushes the updated value back into a bound text box or combo box so the open
                // scheme shows the new name.
                if (de.SchemeNode != null && de.SchemeNode.Control is ABPDTextBox)
                    ((ABPDTextBox)de.SchemeNode.Control).ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);

                if (de.SchemeNode != null && de.SchemeNode.Control is ABPDComboBox)
                    ((ABPDComboBox)de.SchemeNode.Control).ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);
            }
            return true;
        }

        //delete selected item
        private void btnDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool ContinueDelete = true;
            // With no selection the handler does nothing.
            if (lbStreams.SelectedIndex != -1)
            {
                string streamName = (string)lbStreams.SelectedItem;

                DataElement de = null;

                // cannot delete a stream that is being used for operation step
                if (DataOperation.HasStringValue(streamName, 100166, ref de)) //streams for operations is FSG
                {
                    ErrorReporter.ErrorReporter.ReportError("Streams Editor", ErrorLevel.MediumHigh, "This stream is being used in this operation.  Please remove the usage of this stream and then delete.", true, false, false);
                    ContinueDelete = false;
                }

                //cannot delete stream being used by another operation DE
                long? streamLinkageID;
                // Asked only when the first check passed, so at most one usage error is reported
                // per click.
                if (ContinueDelete && StreamsManager.IsStreamUsed(streamName, out streamLinkageID))
                {
                    ErrorReporter.ErrorReporter.ReportError("Streams Editor", ErrorLevel.MediumHigh, "This stream is being used in another operation.  Please remove the usage of the stream and then delete.", true, false, false);
                    ContinueDelete = false;
                }

                if (ContinueDelete)
                {
                    // Cleared so the element used below comes only from the custom-stream checks,
                    // not from the earlier check on code 100166.
                    de = null; //REQ 8523 fix
                                
                    // Can only delete custom stream 
                    if (!StreamsManager.IsStreamDefinedInOtherOperation(streamName)
                        && (
                             DataOperation.HasStringValue(streamName, 100033, ref de) == true //streams for flow device all custom DE types
                             || DataOperation.HasStringValue(streamName, 100962, ref de) == true
                             || DataOperation.HasStringValue(streamName, 100963, ref de) == true
                            ))
                    {
                        // Reached only when no other operation defines the stream and one of the
                        // three custom codes holds it; the OR short-circuits, so de is the element
                        // from the first code that matched.
                        DeleteConfirm deleteConfirm = new DeleteConfirm();
                        deleteConfirm.ItemToDelete = streamName;
                        deleteConfirm.Owner = this;
                        deleteConfirm.ShowDialog();

                        // DeleteStream runs only after confirmation; if it returns false, the
                        // element and the list stay unchanged.
                        if (deleteConfirm.PerformDelete == true &&
                            StreamsManager.DeleteStream(streamName) == true)
                        {
                            de.Value = null;
                            de.IsUserValue = false;
                            de.IsLoadedValue = false;
                            de.IsDefaultValue = false;

                            if (de.SchemeNode != null && de.SchemeNode.Control is ABPDTextBox)
                                ((ABPDTextBox)de.SchemeNode.Control).ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);

                            ((ClientWPFForm)this.Owner).DataChangedNegativeCase = true;

                            // The owner was flagged just above, which requires this window's Owner
                            // to be a ClientWPFForm or the cast throws; the list entry is then
                            // removed by value.
                            lbStreams.Items.Remove(streamName);
                            dlm.SourceDataListUpdateNotification("StreamsEditor", DataOperation);
                        }
                    }
                    else
                    {
                        // Also reached when none of the three custom codes holds the stream, so
                        // this message covers both cases.
                        ErrorReporter.ErrorReporter.ReportError("Streams Editor", ErrorLevel.MediumHigh, "This stream is specified in another operation.  Please go to that operation to delete the stream.", true, false, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Kinds of edit container; Range marks input that must pass a range validation check.
    /// </summary>
    public enum TypeABPDEditContainer //ContentType
    {
        ComboBox,
        TextBox,
        NoEditText,
        Range //range validation check, input value wll have to be a signed or absolute DECIMAL value
    };

}
