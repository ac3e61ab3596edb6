/*
 * Builds and runs a modal WPF editor for one operation: a ribbon plus seven expandable sections
 * whose controls are generated from the operation type and bound to a DataOperation's
 * DataElements. Form_Initialize must run before Form_Edit. It builds the ribbon and containers,
 * then walks sections, groups, sets and elements into a SchemeNode tree that links each control to
 * its element, and gathers each section's elements into a roll-call list. Loading and edits run
 * Form_Perform_Validation, which rebuilds error messages and posts numbered errors to the section
 * headers that F7 and F8 step through. The ribbon save refuses while roll-call elements have
 * errors, closing prompts about user values, and Form_Finalize tears everything down.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Infragistics.Windows.Ribbon;
using BelneLia.BatchPlus.ABPDUnmanagedInterface;
using BelneLia.BatchPlus.ApplicationABPD;
using BelneLia.BatchPlus.Configurator;
using BelneLia.BatchPlus.Operations.Commands;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.ErrorReporter;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Operations.DynamicListManager;
using BelneLia.BatchPlus.ResourceDialogs;
using BelneLia.BatchPlus.Utility;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.Operations.RecipeTextGenerator;
using BelneLia.ABPDCodeCoverage;
using System.Windows.Shapes;
using Key = BelneLia.BatchPlus.Types.Key;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
    // This is the implementation of OperationsUserInterfaceClientInterface used by unmanaged
    //  code to access the functionality defined in this project

    /// <summary>
    /// Operations editor.
    ///   Ribbon bar and special components.
    /// </summary>
    public class ClientWPFForm : Window, OperationsUserInterfaceClientInterface, ABPDSchemeNodeOwnerInterface
    {
        /// <summary>
        /// Every type-definition lookup during form building (group, group set, set, data element
        /// and UI element types) goes through otm. rtm receives this operation's DOP in the
        /// constructor.
        /// </summary>
        OperationsTypeManager otm;
        RecipeTextManager rtm;
        CommandsProcessor cp;

        /// <summary>
        /// Recipe text control, assigned only when an element with the RecipeText UI type is built.
        /// Activation, edit notification, the roll call and both saves dereference it without a
        /// null check, so they rely on the type definition producing such an element. Form_Edit
        /// returns null when it was never created.
        /// </summary>
        ABPDRecipeTextControl bprtv;                         // RecipeText
        /// <summary>
        /// Created while building the Search tab; Notification_EditOccurred resets it after every
        /// edit.
        /// </summary>
        ABPDRibbonSearchBox rsbSearchControl;                // Search Control
        /// <summary>
        /// Set when a Comments set is built, and a later Comments set replaces an earlier one.
        /// EndEdits calls its Event_LostFocus handler directly, as if focus had left it.
        /// </summary>
        ABPDCommentsEditor ABPDCommentsEditor;

        /// <summary>
        /// Backing field for FieldIndexesAreUpdating; this class stores and returns it but does not
        /// act on it.
        /// </summary>
        bool bFieldIndexesAreUpdating;

        /// <summary>
        /// Element builders assign it only while it is still null, so the first focusable input
        /// control built becomes the one that Loaded focuses.
        /// </summary>
        UIElement uieStartingControl;       // For the initial setting of the form focus.
        /// <summary>
        /// The ribbon Apply and the menu Apply reset it to false right after saving. OK leaves it
        /// true, which lets the closing handler skip the change prompt.
        /// </summary>
        bool bSaveCompleted;                // True if the data were successfully saved to the database.
        /// <summary>
        /// Derived in the constructor as the folder of this assembly, keeping the trailing
        /// backslash.
        /// </summary>
        string sExecutionDirectory;         // Execution directory

        /// <summary>
        /// Indexes into abperSections and agdSectionsConent. The number in each section caption,
        /// and the section number stored with collapse settings, is the index plus one; for example
        /// SECTION_EMISSIONS is 3 and its caption is "4. Emissions".
        /// </summary>
        private const int SECTION_RECIPE_TEXT = 0;
        private const int SECTION_MODEL_VALUES = 1;
        private const int SECTION_AUXILIARY_INFORMATION = 2;
        private const int SECTION_EMISSIONS = 3;
        private const int SECTION_DOCUMENTATION = 4;
        private const int SECTION_COSTING = 5;
        private const int SECTION_SCHEDULING = 6;

        /// <summary>
        /// Supplies the values returned by Form_GetDefaultValue.
        /// </summary>
        DefaultValuesManager dvm;
        /// <summary>
        /// Coverage logger for this type. Almost every member starts by logging its own MethodBase
        /// through it, so it has to exist before any other call; this is why the constructor
        /// fetches it first.
        /// </summary>
        ABPDCodeCoverage.ABPDCodeCoverage abpdcc;
        /// <summary>
        /// Set to the pure recipe text at the start of a save and back to null if the database save
        /// fails; Form_Edit returns it when the dialog closes.
        /// </summary>
        string AcceptChangesState;
        /// <summary>
        /// Copied from Form_Edit's argument; when true, Loaded validates the form and then closes
        /// it at once.
        /// </summary>
        bool AutoEnd;

        /// <summary>
        /// Provides helper functions with respect to DE materials and ranges.
        /// </summary>
        private MaterialManager MaterialManager
        {
            get; set;
        }

        public LanguageManager LanguageManager
        {
            get; set;
        }

        public EmissionManager EmissionManager
        {
            get; set;
        }

        public DynamicListManager.DynamicListManager DynamicListManager
        {
            get; set;
        }

        public ConfiguratorManager ConfiguratorManager
        {
            get; set;
        }

        public ABPDPrefernces ABPDPrefernces
        {
            get; set;
        }

        /// <summary>
        /// Root of the SchemeNode tree, set by Form_Initialize. Form_Finalize walks everything
        /// reachable from it and then drops it.
        /// </summary>
        private SchemeNode Scheme
        {
            get; set;
        }

        /// <summary>
        /// Formats the double based on Development/Knowledgebase separator required
        /// </summary>
        /// <param name="d">The double to format</param>
        /// <returns>A double</returns>
        public double FormatDouble(double d)
        {
            // Delegates to LanguageManager, so formatting follows that project-wide singleton.
            return LanguageManager.FormatDouble(d);
        }

        #region Implementraion of OperationUserInterfaceClientInterface
        /// <summary>
        /// The members of this region forward unchanged to the DynamicListManager singleton chosen
        /// in the constructor for this project and step, giving callers of
        /// OperationsUserInterfaceClientInterface list access without holding that manager
        /// themselves.
        /// </summary>
        public string GetDisplayNameColumn(string sListName, string sRowWithThisValueColumn)
        {
            return DynamicListManager.GetDisplayNameColumn(sListName, sRowWithThisValueColumn);
        }
        public string GetRootNameColumn(string sListName, string sRowWithThisValueColumn, bool bUseValue)
        {
            return DynamicListManager.GetRootNameColumn(sListName, sRowWithThisValueColumn, bUseValue);
        }
        public string GetValueColumn(string sListName, string sRowWithThisDisplayColumn)
        {
            return DynamicListManager.GetValueColumn(sListName, sRowWithThisDisplayColumn);
        }

        public DataSet GetList(string sListName, DataOperation dop)
        {
            return DynamicListManager.GetList(sListName, dop);
        }
        public DataSet GetAllLists()
        {
            return DynamicListManager.GetAllLists();
        }
        public int GetListWidth(string sListName)
        {
            return DynamicListManager.GetListWidth(sListName);
        }
        public DataSet GetDynamicListFromDataElement(DataOperation DOP, string sKeyOfField, bool bMustReload)
        {
            return DynamicListManager.GetDynamicListFromDataElement(DOP, sKeyOfField, bMustReload);
        }

        /// <summary>
        /// Set from the constructor argument and set to null in Form_Finalize. Its DataElements
        /// dictionary is keyed by Key.EncodedKey, which every builder below reconstructs from type
        /// IDs to find an element.
        /// </summary>
        public DataOperation DOP { get; private set; }

        public ABPDProjectNamesLocations ABPDProjectNamesLocations { get; private set; }
        #endregion

        /// <summary>
        /// True from construction until Loaded has validated every row. Form_Perform_Validation
        /// returns at once while it is true, so any validation request made before Loaded finishes
        /// does nothing.
        /// </summary>
        public bool IsFormLoading { get; set; }

        /// <summary>
        /// Layout tree: dpMainForm docks the ribbon at the top, sbRight at the right and sbBottom
        /// at the bottom, and fills the rest with svMainForm. svMainForm holds spMainForm, which
        /// holds spRecipeAndSections: the recipe-text expander first, then svSections2to7, whose
        /// stack holds sections two to seven. Only those six scroll, while recipe text stays above
        /// them.
        /// </summary>
        private DockPanel dpMainForm = new DockPanel();
        private StackPanel spMainForm = new StackPanel();
        private ScrollViewer svMainForm = new ScrollViewer();
        private StackPanel spRecipeAndSections = new StackPanel();
        private ScrollViewer svSections2to7 = new ScrollViewer();
        private StackPanel spSections2To7 = new StackPanel();
        private XamRibbon xrMainFormRibbon = new XamRibbon();
        private ScrollBar sbRight = new ScrollBar();
        private ScrollBar sbBottom = new ScrollBar();
        /// <summary>
        /// One expander per section, filled by Form_Initialize_Containers. F7/F8, the roll call and
        /// both save scans index or iterate all seven and assume none is null; Form_Finalize nulls
        /// them afterwards.
        /// </summary>
        private ABPDExpander[] abperSections = new ABPDExpander[7];
        /// <summary>
        /// Each entry is the AreaContent of the matching expander's GroupsContainer; the only use
        /// here is clearing their children in Form_Finalize.
        /// </summary>
        private WrapPanel[] agdSectionsConent = new WrapPanel[7];
        /// <summary>
        /// Scale applied to spMainForm as a render transform in Loaded. The View ribbon changes its
        /// scale and the custom scrollbars move its centre.
        /// </summary>
        private ScaleTransform stForm = new ScaleTransform(1d, 1d, 0d, 0d);
        /// <summary>
        /// Ribbon components (help, search, calculator, view size, colour scheme) whose Unwind runs
        /// in Form_Finalize.
        /// </summary>
        private List<ABPDUnwinder> unwinderList = new List<ABPDUnwinder>();
        /// <summary>
        /// Starts true and is set false by a save that finds errors. Every roll call copies it to
        /// each section header's RequiredState, and nothing here sets it back to true.
        /// </summary>
        private bool bRequiredState = true;
        /// <summary>
        /// Position of the F7/F8 error cursor: an error index within the section held in
        /// nCurrentTackingErrorSectionNumber. A section value of -1 means there is no current
        /// position. The roll call resets both to -1 whenever it rebuilds the header error lists.
        /// </summary>
        private int nCurrentTrackingErrorNumber = -1;
        private int nCurrentTackingErrorSectionNumber = -1;

        /// <summary>
        /// The order matters. The coverage logger comes first, then the project and step singletons
        /// that later code reads through properties, then rtm gets DOP, then the window events are
        /// attached. Nothing visible is built here; Form_Initialize does that.
        /// </summary>
        public ClientWPFForm(DataOperation dopSource, ABPDProjectNamesLocations abpdpnl, long lStepIDArg)
        {
            abpdcc = ABPDCodeCoverage.ABPDCodeCoverage.GetABPDCodeCoverage(GetType());
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());

            IsFormLoading = true;
            // Under an unmanaged host the window starts topmost; Loaded clears Topmost again.
            if (ABPDUnmanagedAccessManager.IsUnmanagedRuntimeEnvironment)
            {
                Topmost = true;
            }
            ABPDProjectNamesLocations = abpdpnl;
            DOP = dopSource;
            // StreamManager is told the step's database was updated when the form opens;
            // Event_Closed repeats the call on close.
            StreamManager.StepDatabaseUpdated(ABPDProjectNamesLocations, DOP.StepID);


            // Each manager comes from a singleton or factory keyed by the project, and the list
            // manager also by step.
            DynamicListManager = Operations.DynamicListManager.DynamicListManager.GetDynamicListManagerSingleton(abpdpnl, DOP.StepID);
            EmissionManager = EmissionManager.GetEmissionManager(abpdpnl);
            DynamicListManager.GetRangeDefinitionsList();
            LanguageManager = LanguageManager.GetLanguageManagerSingleton(abpdpnl);
            MaterialManager = MaterialManager.GetMaterialManager(Project.GetProject(abpdpnl));

            otm = OperationsTypeManager.GetOperationsTypeManagerSingleton();
            rtm = RecipeTextManager.GetRecipeTextManagerSingleton(abpdpnl);
            cp = CommandsProcessor.GetCommandProcessorSingleton();
            ConfiguratorManager = Operations.Configuration.ConfiguratorManager.GetConfiguratorCoreSingleton();
            dvm = DefaultValuesManager.GetDefaultValuesManager(abpdpnl);
            ABPDPrefernces = ConfiguratorManager.GetPreferences(abpdpnl);
            ConfiguratorManager.Load();
            TooltipDataManager.ConstructTooltipDataManager(abpdpnl);

            // The recipe-text singleton reads from this DOP. The saves later fetch recipe text
            // from the same singleton, so this must happen before any save.
            rtm.DOP = DOP;

            // Each handler is a thin private wrapper around a public fnc method, so the same logic
            // can also be called directly; Form_Close, for instance, calls fncEvent_Closing
            // itself.
            this.Activated += Event_Activated;
            this.Closing += Event_Closing;
            this.Closed += Event_Closed;
            this.LocationChanged += Event_LocationChanged;
            this.Loaded += Event_Loaded;
            this.GotFocus += Event_GotFocus;
            this.KeyDown += Event_KeyDown;

            this.Background = ABPDMediaResources.gbMainWindowBackground;

            // Keeps everything up to and including the last backslash of the assembly path; for
            // example X:\Tools\Ops.dll becomes X:\Tools\. A path with no backslash is kept whole.
            sExecutionDirectory = typeof(BelneLia.BatchPlus.Operations.UserInterface.ClientWPFForm).Assembly.Location;
            int nLastIndexOfBackslash = sExecutionDirectory.LastIndexOf('\\');
            if (nLastIndexOfBackslash != -1)
            {
                sExecutionDirectory = sExecutionDirectory.Substring(0, nLastIndexOfBackslash + 1);
            }
        }
        /// <summary>
        /// Every window move persists position and size for this operation.
        /// </summary>
        private void Event_LocationChanged(object sender, EventArgs e)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            Form_StoreDimensions();
        }
        /// <summary>
        /// Defaults come from DefaultValuesManager for this operation and project.
        /// </summary>
        public  String Form_GetDefaultValue(DataElement de)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            return dvm.GetDefaultValue(de, DOP, ABPDProjectNamesLocations);
        }
        private void Event_KeyDown(object sender, KeyEventArgs e)
        {
            fncEvent_KeyDown(sender, e);
        }
        /// <summary>
        /// F1 opens context help. F8 and F7 move the error cursor forward and backward through the
        /// errors listed in the section headers, wrapping past the last or first section. Example
        /// with index 1 holding two errors and index 4 holding one: F8 from no position goes to
        /// (1,0), then (1,1), then (4,0), then wraps to (1,0). "No more errors" appears only when
        /// no section has any error.
        /// </summary>
        public void fncEvent_KeyDown(object sender, KeyEventArgs e)
        {

            abpdcc.LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            if (e.Key == System.Windows.Input.Key.F1)
            {
                Event_HelpRequested();
            }
            else if (e.Key == System.Windows.Input.Key.F8)
            {
                // Try to iterate forward through error groups
                bool bErrorFound = false;
                // No current position, so start at the first error of the first section that has
                // any.
                if (nCurrentTackingErrorSectionNumber == -1)
                {
                    for (int i = 0; i < 7; i++)
                    {
                        if (abperSections[i].SectionHeader.Errors_Count > 0)
                        {
                            nCurrentTackingErrorSectionNumber = i;
                            nCurrentTrackingErrorNumber = 0;
                            bErrorFound = true;
                            break;
                        }
                    }
                }
                else
                {
                    // Advance within the current section; past its last error, look in later
                    // sections.
                    nCurrentTrackingErrorNumber++;
                    if (nCurrentTrackingErrorNumber >= abperSections[nCurrentTackingErrorSectionNumber].SectionHeader.Errors_Count)
                    {
                        nCurrentTackingErrorSectionNumber++;
                        // Later sections are scanned only while the index is still inside the
                        // seven sections.
                        if (nCurrentTackingErrorSectionNumber < 7)
                        {
                            for (int i = nCurrentTackingErrorSectionNumber; i < 7; i++)
                            {
                                if (abperSections[i].SectionHeader.Errors_Count > 0)
                                {
                                    nCurrentTackingErrorSectionNumber = i;
                                    nCurrentTrackingErrorNumber = 0;
                                    bErrorFound = true;
                                    break;
                                }
                            }
                        }
                        // Nothing after the current section has errors, so wrap around and scan
                        // from the first section. This finds the current section again if it is
                        // the only one with errors.
                        if (!bErrorFound)
                        {
                            for (int i = 0; i < 7; i++)
                            {
                                if (abperSections[i].SectionHeader.Errors_Count > 0)
                                {
                                    nCurrentTackingErrorSectionNumber = i;
                                    nCurrentTrackingErrorNumber = 0;
                                    bErrorFound = true;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The next error is still in the same section.
                        bErrorFound = true;
                    }
                }
                if (bErrorFound)
                {
                    // The error entry's scheme node control is the widget that produced the error.
                    // It is revealed and Display_FindErrorState is given it so the user is taken to it.
                    // The entry is read once: bringing it into view can end an edit, whose
                    // validation resets the tracking counters.
                    DataElement deError = abperSections[nCurrentTackingErrorSectionNumber].SectionHeader.Errors_Entry(nCurrentTrackingErrorNumber);
                    ABPDUitlities.RestoreExpandAndBringIntoView(deError.SchemeNode);
                    ABPDUitlities.Display_FindErrorState(deError.SchemeNode.Control);
                }
                else
                {
                    // Reaching here means no section has any error; -1 makes the next press start
                    // a fresh scan.
                    MessageBox.Show("No more errors.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    nCurrentTackingErrorSectionNumber = -1;
                }
            }
            else if (e.Key == System.Windows.Input.Key.F7)
            {
                // Try to iterate backward through error groups
                bool bErrorFound = false;
                // No current position, so start at the last error of the last section that has
                // any.
                if (nCurrentTackingErrorSectionNumber == -1)
                {
                    for (int i = 6; i > -1; i--)
                    {
                        if (abperSections[i].SectionHeader.Errors_Count > 0)
                        {
                            nCurrentTackingErrorSectionNumber = i;
                            // Errors_Count - 1 is the last error's index; for example, 3 errors
                            // give index 2.
                            nCurrentTrackingErrorNumber = abperSections[i].SectionHeader.Errors_Count - 1;
                            bErrorFound = true;
                            break;
                        }
                    }
                }
                else
                {
                    // Step back within the current section. Below zero, move to the nearest
                    // earlier section with errors and take its last error.
                    nCurrentTrackingErrorNumber--;
                    if (nCurrentTrackingErrorNumber < 0)
                    {
                        nCurrentTackingErrorSectionNumber--;
                        if (nCurrentTackingErrorSectionNumber > -1)
                        {
                            for (int i = nCurrentTackingErrorSectionNumber; i > -1; i--)
                            {
                                if (abperSections[i].SectionHeader.Errors_Count > 0)
                                {
                                    nCurrentTackingErrorSectionNumber = i;
                                    nCurrentTrackingErrorNumber = abperSections[i].SectionHeader.Errors_Count - 1;
                                    bErrorFound = true;
                                    break;
                                }
                            }
                        }
                        // No earlier section has errors, so wrap around and scan from the last
                        // section.
                        if (!bErrorFound)
                        {
                            for (int i = 6; i > -1; i--)
                            {
                                if (abperSections[i].SectionHeader.Errors_Count > 0)
                                {
                                    nCurrentTackingErrorSectionNumber = i;
                                    nCurrentTrackingErrorNumber = abperSections[i].SectionHeader.Errors_Count - 1;
                                    bErrorFound = true;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The previous error is still in the same section.
                        bErrorFound = true;
                    }
                }
                if (bErrorFound)
                {
                    // Same reveal-and-mark sequence as for F8.
                    DataElement deError = abperSections[nCurrentTackingErrorSectionNumber].SectionHeader.Errors_Entry(nCurrentTrackingErrorNumber);
                    ABPDUitlities.RestoreExpandAndBringIntoView(deError.SchemeNode);
                    ABPDUitlities.Display_FindErrorState(deError.SchemeNode.Control);
                }
                else
                {
                    MessageBox.Show("No more errors.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    // Resetting to -1 makes the next F7 or F8 restart the search.
                    nCurrentTackingErrorSectionNumber = -1;
                }
            }
        }
        /// <summary>
        /// Walks from the node up through Parent links and returns the first non-empty HelpId of a
        /// TypeDefintionUI, or null once the root is passed without finding one. A node with no
        /// TypeDefintionUI is skipped, not treated as the end.
        /// </summary>
        private String getGroupHelpID(SchemeNode node)
        {
            if (node == null) return null;
            while (node != null)
            {
                if (node.TypeDefintionUI != null && !String.IsNullOrEmpty(node.TypeDefintionUI.HelpId)) return node.TypeDefintionUI.HelpId;
                node = node.Parent;
            }
            return null;
        }

        /// <summary>
        /// Picks a help topic in this priority order: the focused group's own HelpId; the nearest
        /// ancestor HelpId above that group; the focused field's element help ID from
        /// OperationsPropertiesManager; the nearest ancestor HelpId above the field's node; and
        /// finally a topic computed from the field's key in a per-element help file. With nothing
        /// focused it opens the operation's file at topic 1. int.Parse requires every help ID to be
        /// numeric text.
        /// </summary>
        public void Event_HelpRequested()
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            string sTopic = DOP.OperationType.OperationID.ToString();
            ulong ulHelpFileElementId = 0;
            // The group check reads SchemeNode.TypeDefintionUI directly, so it relies on group
            // nodes having one, which the group and group-set builders assign.
            if ((GroupFocused != null)
                && !String.IsNullOrEmpty(GroupFocused.SchemeNode.TypeDefintionUI.HelpId))
            {
                HTMLHelp.displayHelp(null, int.Parse(GroupFocused.SchemeNode.TypeDefintionUI.HelpId));
                return;
            }
            if (GroupFocused != null)
            {
                string sGroupTopic = getGroupHelpID(GroupFocused.SchemeNode);
                if (!String.IsNullOrEmpty(sGroupTopic))
                {
                    HTMLHelp.displayHelp(null, int.Parse(sGroupTopic));
                    return;
                }
            }
            if ((FieldFocused != null)
                && (FieldFocused.DataElement != null))
            {
                sTopic = OperationsPropertiesManager.GetOperationsPropertiesManagerSingleton().GetDataElementHelpID(FieldFocused.DataElement.Key.EncodedKeySegmentType);
                if (!String.IsNullOrEmpty(sTopic))
                {
                    // the field had a help ID. show it.
                    HTMLHelp.displayHelp(null, int.Parse(sTopic));
                    return;
                }
                if (!String.IsNullOrEmpty(sTopic = getGroupHelpID(FieldFocused.DataElement.SchemeNode)))
                {
                    HTMLHelp.displayHelp(null, int.Parse(sTopic));
                    return;
                }
                // CalculateHelpTopicID returns the topic and, through the out argument, the number
                // used to build the help file name from a fixed prefix and ".chm".
                sTopic = FieldFocused.DataElement.Key.CalculateHelpTopicID(out ulHelpFileElementId);
                HTMLHelp.displayHelp("BatchPlus" + ulHelpFileElementId + ".chm", int.Parse(sTopic));
            }
            else
            {
                // The operation ID is the number in the file name; for example, operation 12 gives
                // the prefix followed by 12 and ".chm", opened at topic 1.
                HTMLHelp.displayHelp("BatchPlus" + sTopic + ".chm", 1);
            }
        }
        private void Event_GotFocus(object sender, RoutedEventArgs e)
        {
            fncEvent_GotFocus(sender, e);
        }
        /// <summary>
        /// When the routed focus event's source is the sections scroll viewer, pending edits in the
        /// recipe-text control are ended. The null check covers focus arriving before that control
        /// exists.
        /// </summary>
        public void fncEvent_GotFocus(object sender, RoutedEventArgs e)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            if ((e.Source == svSections2to7)
                && (null != bprtv)
                )
            {
                bprtv.EndEdits();
            }
        }
        private void Event_Loaded(object sender, RoutedEventArgs e)
        {
            fncEvent_Loaded(sender, e);
        }

        /// <summary>
        /// Runs once the window is laid out. It validates every row of every element, then clears
        /// IsFormLoading and runs full validation, refreshes the recipe text, focuses the first
        /// input control, and closes at once when AutoEnd is set. The scale scrollbars are computed
        /// last, from the laid-out sizes.
        /// </summary>
        public void fncEvent_Loaded(object sender, RoutedEventArgs e)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            // Clears the topmost flag that the constructor sets for unmanaged hosts.
            Topmost = false;
            // The scale transform is attached only now; a factor applied to stForm during
            // Form_Initialize takes effect here.
            spMainForm.RenderTransform = stForm;
            foreach (DataElement de in DOP.DataElements.Values)
            {
                // Paged elements are validated page by page, every row up to PageSize on each
                // page; for example, 3 pages of 5 rows validate 15 positions.
                if (de.IsPaged)
                {
                    for (int pageIndex = 0; pageIndex < de.PageManager.PageCount; pageIndex++)
                    {
                        de.PageManager.PageIndex = pageIndex;
                        for (int rowIndex = 0; rowIndex < de.PageManager.PageSize; rowIndex++)
                        {
                            de.RowIndex = rowIndex;
                            de.ValidateValue();
                        }
                    }
                }
                else
                {
                    // Unpaged elements validate rows 0 to Count-1, so an element with Count 0 is
                    // not validated here.
                    for (int rowIndex = 0; rowIndex < de.Count; rowIndex++)
                    {
                        de.RowIndex = rowIndex;
                        de.ValidateValue();
                    }
                }

            }

            // Must come before Form_Perform_Validation, which returns immediately while
            // IsFormLoading is true.
            this.IsFormLoading = false;
            this.Form_Perform_Validation();
            // A null node is passed; the call resets search and reloads the recipe text.
            this.Notification_EditOccurred(null);

            if (null != uieStartingControl)
            {
                uieStartingControl.Focus();
            }

            // Closing here still goes through the Closing handler and its change prompt.
            if (AutoEnd)
            {
                Close();
            }

            Form_RecalculateScaleScroll();
        }

        void Event_Closed(object sender, EventArgs e)
        {
            fncEvent_Closed(sender, e);
        }

        /// <summary>
        /// Persists the current colour scheme and configurator settings, tells StreamManager the
        /// step was updated, then releases the form through Form_Finalize.
        /// </summary>
        public void fncEvent_Closed(object sender, EventArgs e)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            ConfiguratorManager.ColorScheme = ABPDMediaResources.ColorScheme.ToString();
            ConfiguratorManager.Save();
            StreamManager.StepDatabaseUpdated(DOP.ABPDProjectNamesLocations, DOP.StepID);
            Form_Finalize(null);
        }

        private void Event_Activated(object sender, EventArgs e)
        {
            fncEvent_Activated(sender, e);

        }

        /// <summary>
        /// Runs on every activation, including the return from the modal dialogs the ribbon opens.
        /// The recipe text is reloaded and the scroll region resized.
        /// </summary>
        public void fncEvent_Activated(object sender, EventArgs e)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            bprtv.ReloadViewer();
            Form_ReclaculateScrollableRegion();
        }

        private DateTime dtStart { get; set; }

        /// <summary>
        /// Shows the form modally and blocks until it closes; bAutoEnd makes Loaded close it
        /// straight after validation. Any exception escaping ShowDialog is reported, not rethrown.
        /// Returns AcceptChangesState when a recipe-text control was built, otherwise null.
        /// </summary>
        public string Form_Edit(bool bAutoEnd)
        {

            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            try
            {
                AutoEnd = bAutoEnd;
                this.ShowDialog();
            }
            catch (Exception e)
            {
                ErrorReporter.ErrorReporter.ReportError("ClientWPFForm", ErrorLevel.High, "ABPD encountered an unexpected error. Please save your work, close and restart. Details of this error are below.\n\nPlease send this report stored in the ABPD status log to support@vendor.example.\n\nUnexpected Error: " + e.ToString() + "", true, true, true);
            }
            if (null != bprtv)
            {
                return AcceptChangesState;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Resizes the scrolling area that holds sections two to seven. A non-positive height, as
        /// before the first layout, leaves the old height in place.
        /// </summary>
        public void Form_ReclaculateScrollableRegion()
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            double winHeight = Form_RecalculateRegionSection2to7Height();
            if (winHeight > 0)
            {
                this.svSections2to7.Height = winHeight;
            }
        }
        /// <summary>
        /// Takes the window height minus the ribbon, the recipe-text section, the caption, and two
        /// of each border metric. Example: an 800-high window with a 140 ribbon and a 200 recipe
        /// section leaves 460 before the system metrics are taken off. A window height of zero or
        /// less is returned unchanged.
        /// </summary>
        public double Form_RecalculateRegionSection2to7Height()
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            double retHeight = this.ActualHeight;
            if (retHeight > 0)
            {
                if (null != this.xrMainFormRibbon)
                {
                    retHeight -= this.xrMainFormRibbon.ActualHeight;
                }
                if (null != abperSections[SECTION_RECIPE_TEXT])
                {
                    retHeight -= abperSections[SECTION_RECIPE_TEXT].ActualHeight;
                }
                retHeight -= SystemParameters.CaptionHeight;
                retHeight -= SystemParameters.BorderWidth;
                retHeight -= SystemParameters.BorderWidth;
                retHeight -= SystemParameters.FixedFrameHorizontalBorderHeight;
                retHeight -= SystemParameters.FixedFrameHorizontalBorderHeight;
            }
            return retHeight;
        }

        public bool FieldIndexesAreUpdating
        {
            get
            {
                abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
                return bFieldIndexesAreUpdating;
            }
            set
            {
                abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
                bFieldIndexesAreUpdating = value;
            }
        }

        /// <summary>
        /// Scales the whole form uniformly, saves the factor for the next session, and shows or
        /// hides the scale scrollbars.
        /// </summary>
        public void Notification_Form_ViewScaleChange(double d)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            stForm.ScaleX = d;
            stForm.ScaleY = d;
            // The scale is stored as text in the internal culture, as the ribbon reads it.
            ConfiguratorManager.FormScale = d.ToString(LanguageManager.CultureInfoInternal);
            Form_RecalculateScaleScroll();
        }

        /// <summary>
        /// Writes a value from the ribbon calculator into the focused field and returns true only
        /// when something was written. A text box must be editable; when it has an associated unit
        /// element, the unit must exist in that unit's list, and the unit is written before the
        /// number. A grid needs an associated unit, a valid current row and an editor in the
        /// column's cell. Every successful path marks the value as user-entered, shows it, notifies
        /// the edit and revalidates.
        /// </summary>
        public bool Notification_PasteValueFromCalculator(double dConverted, string sUOM)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            // With no focused field there is nothing to paste into.
            if (FieldFocused != null)
            {
                ABPDTextBox tbTarget = FieldFocused.Control as ABPDTextBox;
                if (null != tbTarget && !tbTarget.IsReadOnly)
                {
                    // The value goes to the row the box shows.
                    SetDataElementCurrentRowIndexToEditViewedIndex();
                    // With a unit element the value is pasted only when the unit is accepted, so
                    // the number is not written on its own.
                    if (null != tbTarget.DataElementConnection.AssociatedUOM)
                    {
                        ABPDComboBox cbUOM = tbTarget.DataElementConnection.AssociatedUOM.SchemeNode.Control as ABPDComboBox;
                        // GetDisplayNameColumn returning null means sUOM is not in the unit
                        // combo's list, and the paste is refused.
                        if (null != cbUOM && null != DynamicListManager.GetDisplayNameColumn(cbUOM.DataElementConnection.InternalListName, sUOM))
                        {
                            // The unit is written on the same row as the target box.
                            cbUOM.DataElementConnection.RowIndex = tbTarget.DataElementConnection.RowIndex;
                            cbUOM.DataElementConnection.Value = sUOM;
                            // These three flags mark the value as typed by the user rather than
                            // defaulted or loaded; the closing prompt looks for user values
                            // through IsUserValue.
                            cbUOM.DataElementConnection.IsUserValue = true;
                            cbUOM.DataElementConnection.IsDefaultValue = false;
                            cbUOM.DataElementConnection.IsLoadedValue = false;
                            cbUOM.ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);

                            // G9 keeps nine significant digits, written in the internal culture;
                            // for example, 1.234567891234 becomes 1.23456789.
                            tbTarget.DataElementConnection.Value = dConverted.ToString("G9", LanguageManager.CultureInfoInternal);
                            tbTarget.DataElementConnection.IsUserValue = true;
                            tbTarget.DataElementConnection.IsDefaultValue = false;
                            tbTarget.DataElementConnection.IsLoadedValue = false;
                            tbTarget.ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);

                            tbTarget.DataElementConnection.ValidateValue();

                            Notification_EditOccurred(tbTarget.SchemeNode);
                            this.Form_Perform_Validation();

                            return true;
                        }
                    }
                    else
                    {
                        // Without a unit element, the number uses default formatting in the
                        // internal culture and is accepted as it is.
                        tbTarget.DataElementConnection.Value = dConverted.ToString(LanguageManager.CultureInfoInternal);
                        tbTarget.DataElementConnection.IsUserValue = true;
                        tbTarget.DataElementConnection.IsDefaultValue = false;
                        tbTarget.DataElementConnection.IsLoadedValue = false;
                        tbTarget.ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);
                        tbTarget.DataElementConnection.ValidateValue();
                        Notification_EditOccurred(tbTarget.SchemeNode);
                        this.Form_Perform_Validation();

                        return true;
                    }
                }
                else
                {
                    // The control is not an editable text box, so try a grid whose focused column
                    // has a unit element.
                    ABPDGridControl gcTarget = FieldFocused.Control as ABPDGridControl;
                    // CurrentRowIndex must be inside Rows, and the cell at this element's column
                    // must have its tbEditor, before anything is written.
                    if (null != gcTarget && null != FieldFocused.DataElement.AssociatedUOM && gcTarget.CurrentRowIndex < gcTarget.Rows.Count && null != gcTarget.Rows[gcTarget.CurrentRowIndex].Cells[FieldFocused.DataElement.ColumnIndex].tbEditor)
                    {
                        // Both the value element and its unit element are pointed at the grid's
                        // current row before writing.
                        FieldFocused.DataElement.RowIndex = gcTarget.CurrentRowIndex;

                        DataElement deUOM = FieldFocused.DataElement.AssociatedUOM;
                        deUOM.RowIndex = gcTarget.CurrentRowIndex;

                        string sDisplayColumnOfMatchingValue = DynamicListManager.GetDisplayNameColumn(deUOM.InternalListName, sUOM);
                        if (sDisplayColumnOfMatchingValue != null)
                        {
                            deUOM.Value = sUOM;
                            deUOM.SelectedListItem = sDisplayColumnOfMatchingValue;
                            deUOM.IsUserValue = true;
                            deUOM.IsDefaultValue = false;
                            deUOM.IsLoadedValue = false;
                            // The number goes into the cell editor's text, then the grid shuttles
                            // its values to the user interface.
                            gcTarget.Rows[gcTarget.CurrentRowIndex].Cells[FieldFocused.DataElement.ColumnIndex].tbEditor.Text = dConverted.ToString(LanguageManager.CultureInfoInternal);
                            gcTarget.ShuttleDataValues(DataShuttleDirection.BusinessObjectToUserInterface);
                            Notification_EditOccurred(FieldFocused);
                            this.Form_Perform_Validation();

                            return true;
                        }
                    }
                    // Either the grid conditions or the unit lookup failed.
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// At scale 1.0 both scale scrollbars are hidden. Otherwise each spans zero to the content
        /// size, with the window size as viewport, a small step of a tenth and a large step of a
        /// fifth; for example, content 1200 high gives maximum 1200, small 120 and large 240.
        /// Values are reset to zero; when that changes a value, its handler moves the scale centre
        /// back.
        /// </summary>
        private void Form_RecalculateScaleScroll()
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            // The comparison is exact, so any other factor, such as 0.99, shows the scrollbars.
            if (stForm.ScaleX == 1.0)
            {
                sbRight.Visibility = Visibility.Collapsed;
                sbBottom.Visibility = Visibility.Collapsed;
            }
            else
            {
                sbRight.Visibility = Visibility.Visible;
                sbRight.Minimum = 0;
                sbRight.Maximum = spMainForm.ActualHeight;
                sbRight.Value = 0;
                sbRight.ViewportSize = ActualHeight;
                sbRight.SmallChange = sbRight.Maximum / 10;
                sbRight.LargeChange = sbRight.Maximum / 5;

                sbBottom.Visibility = Visibility.Visible;
                sbBottom.Minimum = 0;
                sbBottom.Maximum = spMainForm.ActualWidth;
                sbBottom.Value = 0;
                sbBottom.ViewportSize = ActualWidth;
                sbBottom.SmallChange = sbBottom.Maximum / 10;
                sbBottom.LargeChange = sbBottom.Maximum / 5;
            }
        }

        /// <summary>
        /// The horizontal bar sets the transform's X centre, so scaling pivots around the scrolled
        /// position; at ScaleX 2 with CenterX 300, the point at x = 300 stays where it was.
        /// </summary>
        void Event_ScrollBarBottom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            stForm.CenterX = e.NewValue;
        }

        /// <summary>
        /// Vertical counterpart: the bar's value becomes the scale centre Y.
        /// </summary>
        void Event_ScrollBarRight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            stForm.CenterY = e.NewValue;
        }

        public double RecipeTextViewSize { get; set; }
        /// <summary>
        /// Stores the recipe-text view size, persists it as internal-culture text, and applies it
        /// to the recipe-text control if it already exists.
        /// </summary>
        public void Notification_RecipeTextEditor_ViewSizeChange(double d)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            RecipeTextViewSize = d;
            ConfiguratorManager.RecipeTextSize = d.ToString(LanguageManager.CultureInfoInternal);
            if (null != bprtv)
            {
                bprtv.ViewSize = RecipeTextViewSize;
            }
        }

        /// <summary>
        /// While true, edit notifications skip reloading the recipe-text viewer.
        /// </summary>
        public bool RecipeTextGenerationBlock { get; set; }

        /// <summary>
        /// Called after a value change. It resets the search box and, unless
        /// RecipeTextGenerationBlock is set, reloads the recipe-text viewer.
        /// </summary>
        public void Notification_EditOccurred(SchemeNode sn)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            if (rsbSearchControl != null)
            {
                rsbSearchControl.Reset();
            }
            if (!RecipeTextGenerationBlock)
            {
                bprtv.ReloadViewer();
            }
        }

        private SchemeNode fieldFocused = null;
        public SchemeNode FieldFocused
        {
            get
            {
                return fieldFocused;
            }
            // Setting a field clears GroupFocused, so help follows the field just focused.
            // group_MouseDown sets GroupFocused without touching this field.
            set
            {
                GroupFocused = null;
                fieldFocused = value;
            }
        }

        /// <summary>
        /// Set by a mouse press on a group box; Event_HelpRequested consults it first.
        /// </summary>
        public ABPDConvertableConfigurableGroupBox GroupFocused { get; set; }

        /// <summary>
        /// Before focus moves, pending edits in the recipe-text control and in any grid cell still
        /// editing are ended. The new node then becomes FieldFocused, which also clears
        /// GroupFocused.
        /// </summary>
        public void Notification_FocusedObject(SchemeNode sn)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            if (null != bprtv)
            {
                bprtv.EndEdits();
            }

            if (ABPDGridCell.ABPDGridCellInEdit != null)
            {
                ABPDGridCell.EndPreviousEdit();
            }

            FieldFocused = sn;
        }

        /// <summary>
        /// A window resize recomputes the scrolling region and persists the new size.
        /// </summary>
        void Event_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            Form_ReclaculateScrollableRegion();
            Form_StoreDimensions();
        }

        /// <summary>
        /// Saves width, height, top and left under this operation's ID; Form_Initialize reads them
        /// back the next time this operation is edited.
        /// </summary>
        private void Form_StoreDimensions()
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            double dWidth = ActualWidth;
            double dHeight = ActualHeight;
            double dTop = Top;
            double dLeft = Left;
            ConfiguratorManager.SetOperationFormPositionAndSize(DOP.OperationID, dWidth, dHeight, dTop, dLeft);
        }

        /// <summary>
        /// External notification that a value changed: only the recipe-text viewer is refreshed,
        /// and no validation runs.
        /// </summary>
        public void Event_NotifyValueChanged()
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            if (null != bprtv)
            {
                bprtv.ReloadViewer();
            }
        }

        /// <summary>
        /// Builds the whole form from the root node; call it once, before Form_Edit. The order is:
        /// the ribbon (its search box takes the root), the seven section containers, the dock
        /// layout, configuration and stored window placement, the form content from the operation
        /// type, then the stored scale. Content building needs the section expanders that the
        /// container step creates.
        /// </summary>
        public void Form_Initialize(SchemeNode sn)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            Scheme = sn;
            Scheme.Owner = this;
            // The root node is linked both ways: it knows this form as Owner, and the DOP knows it
            // as Scheme.
            Scheme.Name = "FormRoot";
            DOP.Scheme = Scheme;

            Form_Initialize_RibbonBar(Scheme);
            Form_Initialize_Containers();
            // With LastChildFill set, the last child added, svMainForm, takes the remaining space,
            // so the ribbon and scrollbars must be added and docked before it.
            dpMainForm.LastChildFill = true;
            dpMainForm.Children.Add(xrMainFormRibbon);
            DockPanel.SetDock(xrMainFormRibbon, Dock.Top);
            sbRight.Orientation = Orientation.Vertical;
            sbRight.Visibility = Visibility.Collapsed;
            // The scale scrollbars start collapsed; Form_RecalculateScaleScroll shows them when
            // the scale is not 1.
            sbRight.ValueChanged += new RoutedPropertyChangedEventHandler<double>(Event_ScrollBarRight_ValueChanged);
            dpMainForm.Children.Add(sbRight);
            DockPanel.SetDock(sbRight, Dock.Right);
            sbBottom.Orientation = Orientation.Horizontal;
            sbBottom.Visibility = Visibility.Collapsed;
            sbBottom.ValueChanged += new RoutedPropertyChangedEventHandler<double>(Event_ScrollBarBottom_ValueChanged);
            dpMainForm.Children.Add(sbBottom);
            DockPanel.SetDock(sbBottom, Dock.Bottom);

            svMainForm.Content = spMainForm;
            // The outer viewer shows no scroll bars of its own; the sections scroll in
            // svSections2to7.
            svMainForm.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            svMainForm.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            dpMainForm.Children.Add(svMainForm);
            this.Content = dpMainForm;
            // Resize handling is attached only here, after the content tree exists.
            this.SizeChanged += new SizeChangedEventHandler(Event_SizeChanged);

            Title = DOP.OperationType.Name + " Operation Editor - Aspen Batch Process Developer";

            // First, load the configuration settings from the config file

            Operations.Configuration.ConfiguratorManager.GetConfiguratorCoreSingleton().LoadSettings(ABPDProjectNamesLocations);


            // Then, pick up individual overrides from the database
            double dWidth, dHeight, dTop, dLeft;
            ConfiguratorManager.GetOperationFormPositionAndSize(DOP.OperationID, out dWidth, out dHeight, out dTop, out dLeft);
            this.Width = dWidth;
            this.Height = dHeight;
            // A stored top of -1 means there is no saved placement, so the window is centred;
            // otherwise the saved top and left are used as they are.
            if (dTop == -1)
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                Top = dTop;
                Left = dLeft;
            }
            // Generates every section's controls and scheme nodes from the operation type.
            Process_FormContent_Operations(sn);

            // Set form scale
            if (!String.IsNullOrEmpty(ConfiguratorManager.FormScale))
            {
                // A scale that fails to parse is treated as 0, and 0 leaves the scale at 1; for
                // example, "1.25" applies 1.25, while an unparsable value changes nothing.
                double d = 0;
                try
                {
                    d = Convert.ToDouble(ConfiguratorManager.FormScale, LanguageManager.CultureInfoInternal);
                }
                catch (Exception)
                {
                    d = 0;
                }
                if (d != 0)
                {
                    Notification_Form_ViewScaleChange(d);
                }
            }
            // When this global environment flag is set, every section is forced open.
            if (GlobalValue.IsSilkTestEnvirnoment)
            {
                foreach (ABPDExpander e in this.abperSections)
                {
                    e.IsExpanded = true;
                }
            }
        }

        /// <summary>
        /// Creates the seven section expanders with their icons from embedded resources. The
        /// recipe-text expander goes straight into spRecipeAndSections and the other six into the
        /// scrolling stack, and each expander's content area is recorded in agdSectionsConent.
        /// Expansion then comes from defaults or from stored collapse settings, and the scrolling
        /// stack is placed under the recipe section.
        /// </summary>
        protected void Form_Initialize_Containers()
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            BitmapImage bi;

            bi = new BitmapImage();
            bi.BeginInit();
            // EndInit throws when no stream source is set, so each resource name must match an
            // embedded resource exactly.
            bi.StreamSource = this.GetType().Assembly.GetManifestResourceStream("OperationsUICWPF.Resources.TextRecipe.ico");
            bi.EndInit();
            Image imgSection = new Image();
            imgSection.Source = bi;
            imgSection.Width = bi.Width;
            imgSection.Height = bi.Height;
            imgSection.ToolTip = "Text Recipe Section";

            this.svSections2to7.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            this.svSections2to7.Content = spSections2To7;

            // The assignment inside Add both stores the expander in abperSections and adds it to
            // the panel.
            this.spRecipeAndSections.Children.Add(abperSections[SECTION_RECIPE_TEXT] = new ABPDExpander(this, "1. Recipe Text", imgSection, SECTION_RECIPE_TEXT, -1, false));

            agdSectionsConent[SECTION_RECIPE_TEXT] = abperSections[SECTION_RECIPE_TEXT].GroupsContainer.AreaContent;

            bi = new BitmapImage();
            bi.BeginInit();
            bi.StreamSource = this.GetType().Assembly.GetManifestResourceStream("OperationsUICWPF.Resources.ModelValues.ico");
            bi.EndInit();
            imgSection = new Image();
            imgSection.Source = bi;
            imgSection.Width = bi.Width;
            imgSection.Height = bi.Height;
            imgSection.ToolTip = "Model Values Section";
            this.spSections2To7.Children.Add(abperSections[SECTION_MODEL_VALUES] = new ABPDExpander(this, "2. Model Values", imgSection, SECTION_MODEL_VALUES, -1, false));
            agdSectionsConent[SECTION_MODEL_VALUES] = abperSections[SECTION_MODEL_VALUES].GroupsContainer.AreaContent;

            bi = new BitmapImage();
            bi.BeginInit();
            bi.StreamSource = this.GetType().Assembly.GetManifestResourceStream("OperationsUICWPF.Resources.AuxiliaryInfo.ico");
            bi.EndInit();
            imgSection = new Image();
            imgSection.Source = bi;
            imgSection.Width = bi.Width;
            imgSection.Height = bi.Height;
            imgSection.ToolTip = "Auxiliary Information Section";
            this.spSections2To7.Children.Add(abperSections[SECTION_AUXILIARY_INFORMATION] = new ABPDExpander(this, "3. Auxiliary Information", imgSection, SECTION_AUXILIARY_INFORMATION, -1, false));
            agdSectionsConent[SECTION_AUXILIARY_INFORMATION] = abperSections[SECTION_AUXILIARY_INFORMATION].GroupsContainer.AreaContent;

            bi = new BitmapImage();
            bi.BeginInit();
            bi.StreamSource = this.GetType().Assembly.GetManifestResourceStream("OperationsUICWPF.Resources.Emissions.ico");
            bi.EndInit();
            imgSection = new Image();
            imgSection.Source = bi;
            imgSection.Width = bi.Width;
            imgSection.Height = bi.Height;
            imgSection.ToolTip = "Emissions Section";
            this.spSections2To7.Children.Add(abperSections[SECTION_EMISSIONS] = new ABPDExpander(this, "4. Emissions", imgSection, SECTION_EMISSIONS, -1, false));
            agdSectionsConent[SECTION_EMISSIONS] = abperSections[SECTION_EMISSIONS].GroupsContainer.AreaContent;

            bi = new BitmapImage();
            bi.BeginInit();
            bi.StreamSource = this.GetType().Assembly.GetManifestResourceStream("OperationsUICWPF.Resources.Documentation.ico");
            bi.EndInit();
            imgSection = new Image();
            imgSection.Source = bi;
            imgSection.Width = bi.Width;
            imgSection.Height = bi.Height;
            imgSection.ToolTip = "Documentation Section";
            this.spSections2To7.Children.Add(abperSections[SECTION_DOCUMENTATION] = new ABPDExpander(this, "5. Documentation", imgSection, SECTION_DOCUMENTATION, -1, false));
            agdSectionsConent[SECTION_DOCUMENTATION] = abperSections[SECTION_DOCUMENTATION].GroupsContainer.AreaContent;

            bi = new BitmapImage();
            bi.BeginInit();
            bi.StreamSource = this.GetType().Assembly.GetManifestResourceStream("OperationsUICWPF.Resources.Costing.ico");
            bi.EndInit();
            imgSection = new Image();
            imgSection.Source = bi;
            imgSection.Width = bi.Width;
            imgSection.Height = bi.Height;
            imgSection.ToolTip = "Costing Section";
            this.spSections2To7.Children.Add(abperSections[SECTION_COSTING] = new ABPDExpander(this, "6. Costing", imgSection, SECTION_COSTING, -1, false));
            agdSectionsConent[SECTION_COSTING] = abperSections[SECTION_COSTING].GroupsContainer.AreaContent;

            bi = new BitmapImage();
            bi.BeginInit();
            bi.StreamSource = this.GetType().Assembly.GetManifestResourceStream("OperationsUICWPF.Resources.Scheduling.ico");
            bi.EndInit();
            imgSection = new Image();
            imgSection.Source = bi;
            imgSection.Width = bi.Width;
            imgSection.Height = bi.Height;
            imgSection.ToolTip = "Scheduling Section";
            this.spSections2To7.Children.Add(abperSections[SECTION_SCHEDULING] = new ABPDExpander(this, "7. Scheduling", imgSection, SECTION_SCHEDULING, -1, false));
            agdSectionsConent[SECTION_SCHEDULING] = abperSections[SECTION_SCHEDULING].GroupsContainer.AreaContent;

            // APD but not defaults (see bottom of ConfiguratorManager.UseDefaults)
            // BP uses user defaults (bottom of ConfiguratorManager.UseDefaults)
            // APD uses code default (Preferences.UseDefaultsDefault = true)
            if (ConfiguratorManager.UseDefaults(DOP.OperationID))
            {
                abperSections[SECTION_RECIPE_TEXT].IsExpanded = true;
                abperSections[SECTION_MODEL_VALUES].IsExpanded = true;
                abperSections[SECTION_AUXILIARY_INFORMATION].IsExpanded = true;

                ConfiguratorManager.SetCollpased(abperSections[SECTION_EMISSIONS].Name, DOP.OperationID, SECTION_EMISSIONS + 1, 0, 0, 0, 0, 0);
                ConfiguratorManager.SetCollpased(abperSections[SECTION_DOCUMENTATION].Name, DOP.OperationID, SECTION_DOCUMENTATION + 1, 0, 0, 0, 0, 0);
                ConfiguratorManager.SetCollpased(abperSections[SECTION_COSTING].Name, DOP.OperationID, SECTION_COSTING + 1, 0, 0, 0, 0, 0);
                ConfiguratorManager.SetCollpased(abperSections[SECTION_SCHEDULING].Name, DOP.OperationID, SECTION_SCHEDULING + 1, 0, 0, 0, 0, 0);
            }
            else {
                // Without defaults, each section follows its stored state, looked up under the
                // same index + 1 number.
                for (int nSectionNum = 0; nSectionNum < 7; nSectionNum++)
                {
                    if (ConfiguratorManager.IsCollpased(abperSections[nSectionNum].Name, DOP.OperationID, nSectionNum + 1, 0, 0, 0))
                    {
                        abperSections[nSectionNum].IsExpanded = false;
                    }
                    else
                    {
                        abperSections[nSectionNum].IsExpanded = true;
                    }
                }
            }

            // Added after the recipe section so that sections two to seven sit below it.
            this.spRecipeAndSections.Children.Add(svSections2to7);

            this.spMainForm.Children.Add(spRecipeAndSections);
        }

        /// <summary>
        /// Loads an embedded resource by name into a BitmapImage; LoadImage uses it for the ribbon
        /// buttons.
        /// </summary>
        BitmapImage LoadBitmapImage(string sURL)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.StreamSource = this.GetType().Assembly.GetManifestResourceStream(sURL);
            bi.EndInit();
            return bi;
        }

        /// <summary>
        /// Wraps the bitmap in an Image sized to the bitmap's own width and height.
        /// </summary>
        Image LoadImage(string sURL)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            BitmapImage bi = LoadBitmapImage(sURL);
            return new Image { Source = bi, Width = bi.Width, Height = bi.Height };
        }

        /// <summary>
        /// Builds the ribbon. It has an application menu with Apply and Cancel; OK, Apply and
        /// Cancel buttons reached through quick-access placeholders; a Resources tab with seven
        /// resource buttons and help; and Search, Calculators and View tabs. OK, Apply and Cancel
        /// have no click handlers of their own: one routed handler on the ribbon dispatches by
        /// button caption.
        /// </summary>
        protected void Form_Initialize_RibbonBar(SchemeNode sn)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            ABPDRibbonViewSize bpdvsr;
            ABPDRibbonCalculator bprr;
            ABPDRibbonColorScheme bpdccr;

            this.xrMainFormRibbon.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            this.xrMainFormRibbon.VerticalAlignment = VerticalAlignment.Top;
            this.xrMainFormRibbon.AutoHideEnabled = true;

            // The application menu holds Apply and Cancel with frozen icons; its Apply calls the
            // same save as the toolbar Apply.
            xrMainFormRibbon.ApplicationMenu = new ApplicationMenu();
            // Create the apply to menu item
            ToolMenuItem applyToMenuItem = new ToolMenuItem();
            applyToMenuItem.Header = "Apply";
            BitmapImage applyToImageBitmapImage = new BitmapImage();
            applyToImageBitmapImage.BeginInit();
            applyToImageBitmapImage.StreamSource = this.GetType().Assembly.GetManifestResourceStream("OperationsUICWPF.Resources.Save2007.ico");
            applyToImageBitmapImage.EndInit();
            // Freezing the finished bitmap makes it read-only and shareable.
            applyToImageBitmapImage.Freeze();
            Image applyToImage = new Image();
            applyToImage.Source = applyToImageBitmapImage;
            applyToMenuItem.Icon = applyToImage;
            // Like the quick-access Apply, the menu Apply keeps the form open, so it resets the completed flag.
            applyToMenuItem.Click += delegate { Event_Save_Click(null, null); this.bSaveCompleted = false; };
            xrMainFormRibbon.ApplicationMenu.Items.Add(applyToMenuItem);

            // Create the Cancel menu item
            ToolMenuItem cancelMenuItem = new ToolMenuItem();
            cancelMenuItem.Header = "Cancel";
            BitmapImage cancelImage = new BitmapImage();
            cancelImage.BeginInit();
            cancelImage.StreamSource = this.GetType().Assembly.GetManifestResourceStream("OperationsUICWPF.Resources.Cancel.ico");
            cancelImage.EndInit();
            cancelImage.Freeze();
            Image cancelMenuImage = new Image();
            cancelMenuImage.Source = cancelImage;
            cancelMenuItem.Icon = cancelMenuImage;
            cancelMenuItem.Click += new RoutedEventHandler(Event_Exit_Click);
            xrMainFormRibbon.ApplicationMenu.Items.Add(cancelMenuItem);

            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = this.GetType().Assembly.GetManifestResourceStream("OperationsUICWPF.Resources.AspenLeaf24x24.ico");
            image.EndInit();

            xrMainFormRibbon.ApplicationMenu.Image = image;
            image.Freeze();

            // Tools kept outside the ribbon appear in the quick-access toolbar through
            // placeholders whose TargetId must equal the tool's Id, such as "ABPDSaveClose" for
            // OK.
            ButtonTool tool = new ButtonTool();
            tool.Id = "ABPDSaveClose";
            tool.Content = "OK";
            xrMainFormRibbon.ToolsNotInRibbon.Add(tool);
            var tool2 = new QatPlaceholderTool();
            tool2.TargetId = "ABPDSaveClose";
            tool2.TargetType = QatPlaceholderToolType.Tool;
            xrMainFormRibbon.QuickAccessToolbar.Items.Add(tool2);


            tool = new ButtonTool();
            tool.Id = "ABPDSave";
            tool.Content = "Apply";
            xrMainFormRibbon.ToolsNotInRibbon.Add(tool);

            // Every ButtonBase click inside the ribbon bubbles to Event_Ribbonbar_Tools, including
            // the Resources buttons, so each such click first ends pending edits and revalidates.
            // Dispatch then compares the button's Content text with "Apply", "OK" and "Cancel", so
            // changing a caption changes which action runs.
            xrMainFormRibbon.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(Event_Ribbonbar_Tools));

            var tool3 = new QatPlaceholderTool();
            tool3.TargetId = "ABPDSave";
            tool3.TargetType = QatPlaceholderToolType.Tool;
            xrMainFormRibbon.QuickAccessToolbar.Items.Add(tool3);

            tool = new ButtonTool();
            tool.Id = "ABPDCancel";
            tool.Content = "Cancel";
            var tool4 = new QatPlaceholderTool();
            tool4.TargetId = "ABPDCancel";
            tool4.TargetType = QatPlaceholderToolType.Tool;
            xrMainFormRibbon.QuickAccessToolbar.Items.Add(tool4);
            xrMainFormRibbon.ToolsNotInRibbon.Add(tool);

            // ------------------RESOURCES TAB-----------------------

            RibbonGroup RibbonGroupResources = new RibbonGroup();
            RibbonGroupResources.HorizontalAlignment = HorizontalAlignment.Left;
            RibbonGroupResources.Caption = "Resources";

            StackPanel spResourceRibbonGroup = new StackPanel();
            spResourceRibbonGroup.Orientation = Orientation.Vertical;



            // The Predefined Cells button is built first but added to its group last, and Items
            // order is the display order.
            Button spCellButton = new Button();
            spCellButton.Click += Event_PredefinedCell_Click;
            // Each resource button holds a StackPanel with its icon and caption label, with a
            // transparent background and border so only that content shows.
            spResourceRibbonGroup = new StackPanel();

            // Adding the pictures
            spResourceRibbonGroup.Children.Add(LoadImage("OperationsUICWPF.Resources.Cell.ico"));

            // Adding the text
            Label spCellButtonText = new Label();
            spCellButtonText.Content = "Predefined Cells";
            spResourceRibbonGroup.Children.Add(spCellButtonText);

            // Adding the whole thing 
            spCellButton.Content = spResourceRibbonGroup;
            spCellButton.Background = Brushes.Transparent;
            spCellButton.BorderBrush = Brushes.Transparent;
            spCellButton.BorderThickness = new Thickness(0);


            Button spEquipmentButton = new Button();
            spEquipmentButton.Click += Event_Equipment_Click;
            spResourceRibbonGroup = new StackPanel();

            spResourceRibbonGroup.Children.Add(LoadImage("OperationsUICWPF.Resources.Equipment.ico"));

            // Adding the text
            Label spEquipmentButtonText = new Label();
            spEquipmentButtonText.Content = "Equipment";
            spResourceRibbonGroup.Children.Add(spEquipmentButtonText);

            // Adding the whole thing 
            spEquipmentButton.Content = spResourceRibbonGroup;
            spEquipmentButton.Background = Brushes.Transparent;
            spEquipmentButton.BorderBrush = Brushes.Transparent;
            spEquipmentButton.BorderThickness = new Thickness(0);



            Button spMaterialButton = new Button();
            spMaterialButton.Click += Event_Material_Click;
            spResourceRibbonGroup = new StackPanel();

            spResourceRibbonGroup.Children.Add(LoadImage("OperationsUICWPF.Resources.PureComponent.ico"));

            // Adding the text
            Label spMaterialButtonText = new Label();
            spMaterialButtonText.Content = "Pure Components";
            spResourceRibbonGroup.Children.Add(spMaterialButtonText);

            // Adding the whole thing 
            spMaterialButton.Content = spResourceRibbonGroup;
            spMaterialButton.Background = Brushes.Transparent;
            spMaterialButton.BorderBrush = Brushes.Transparent;
            spMaterialButton.BorderThickness = new Thickness(0);




            Button spPredefinedMixtureButton = new Button();
            spPredefinedMixtureButton.Click += Event_PredefinedMixture_Click;
            spResourceRibbonGroup = new StackPanel();

            spResourceRibbonGroup.Children.Add(LoadImage("OperationsUICWPF.Resources.PredefinedMixture.ico"));

            // Adding the text
            Label spPredefinedMixtureButtonText = new Label();
            spPredefinedMixtureButtonText.Content = "Predefined Mixtures";
            spResourceRibbonGroup.Children.Add(spPredefinedMixtureButtonText);

            // Adding the whole thing 
            spPredefinedMixtureButton.Content = spResourceRibbonGroup;
            spPredefinedMixtureButton.Background = Brushes.Transparent;
            spPredefinedMixtureButton.BorderBrush = Brushes.Transparent;
            spPredefinedMixtureButton.BorderThickness = new Thickness(0);

            Button spReactionsButton = new Button();
            spReactionsButton.Click += Event_Reactions_Click;
            spResourceRibbonGroup = new StackPanel();

            spResourceRibbonGroup.Children.Add(LoadImage("OperationsUICWPF.Resources.Reaction.ico"));

            // Adding the text
            Label spReactionsButtonText = new Label();
            spReactionsButtonText.Content = "Reactions";
            spResourceRibbonGroup.Children.Add(spReactionsButtonText);

            // Adding the whole thing 
            spReactionsButton.Content = spResourceRibbonGroup;
            spReactionsButton.Background = Brushes.Transparent;
            spReactionsButton.BorderBrush = Brushes.Transparent;
            spReactionsButton.BorderThickness = new Thickness(0);

            Button spStreamsButton = new Button();
            spStreamsButton.Click += Event_Streams_Click;
            spResourceRibbonGroup = new StackPanel();

            spResourceRibbonGroup.Children.Add(LoadImage("OperationsUICWPF.Resources.Stream-32.ico"));

            // Adding the text
            Label spStreamsButtonText = new Label();
            spStreamsButtonText.Content = "Streams";
            spResourceRibbonGroup.Children.Add(spStreamsButtonText);

            // Adding the whole thing 
            spStreamsButton.Content = spResourceRibbonGroup;
            spStreamsButton.Background = Brushes.Transparent;
            spStreamsButton.BorderBrush = Brushes.Transparent;
            spStreamsButton.BorderThickness = new Thickness(0);




            Button spUtilityButton = new Button();
            spUtilityButton.Click += Event_Utilities_Click;
            spResourceRibbonGroup = new StackPanel();

            spResourceRibbonGroup.Children.Add(LoadImage("OperationsUICWPF.Resources.Utilities.ico"));

            // Adding the text
            Label spUtilityButtonText = new Label();
            spUtilityButtonText.Content = "Utilities";
            spResourceRibbonGroup.Children.Add(spUtilityButtonText);

            // Adding the whole thing 
            spUtilityButton.Content = spResourceRibbonGroup;
            spUtilityButton.Background = Brushes.Transparent;
            spUtilityButton.BorderBrush = Brushes.Transparent;
            spUtilityButton.BorderThickness = new Thickness(0);


            // Display order: Equipment, Pure Components, Predefined Mixtures, Reactions, Streams,
            // Utilities, Predefined Cells.
            RibbonGroupResources.Items.Add(spEquipmentButton);
            RibbonGroupResources.Items.Add(spMaterialButton);
            RibbonGroupResources.Items.Add(spPredefinedMixtureButton);
            RibbonGroupResources.Items.Add(spReactionsButton);
            RibbonGroupResources.Items.Add(spStreamsButton);
            RibbonGroupResources.Items.Add(spUtilityButton);
            RibbonGroupResources.Items.Add(spCellButton);

            RibbonGroup ribbonGroupReferences = new RibbonGroup();
            ribbonGroupReferences.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            ribbonGroupReferences.Caption = "References";

            ABPDRibbonHelpButton helpButton = new ABPDRibbonHelpButton(this);
            // Components added to unwinderList are unwound in Form_Finalize.
            unwinderList.Add(helpButton);
            ribbonGroupReferences.Items.Add(helpButton);

            RibbonGroupCollection ribbonTabActionGroups = new RibbonGroupCollection();
            ribbonTabActionGroups.Add(RibbonGroupResources);
            ribbonTabActionGroups.Add(ribbonGroupReferences);

            // The Resources tab holds the Resources and References groups.
            RibbonTabItem tabItemAction = new RibbonTabItem();
            tabItemAction.Header = "Resources";
            tabItemAction.Content = ribbonTabActionGroups;
            xrMainFormRibbon.Tabs.Add(tabItemAction);



            // ------------------SEARCH TAB-----------------------
            RibbonGroup groupSearch = new RibbonGroup();
            groupSearch.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            groupSearch.Caption = "Search";
            // The search box receives the root scheme node, which Form_Initialize has already
            // named and linked, together with the list manager.
            rsbSearchControl = new ABPDRibbonSearchBox(xrMainFormRibbon, sn, DynamicListManager, true);
            groupSearch.Items.Add(rsbSearchControl);
            unwinderList.Add(rsbSearchControl);



            RibbonGroupCollection ribbonTabGroupSearch = new RibbonGroupCollection();
            ribbonTabGroupSearch.Add(groupSearch);

            RibbonTabItem tabGroupSearch = new RibbonTabItem();
            tabGroupSearch.Header = "Search";
            tabGroupSearch.Content = ribbonTabGroupSearch;
            xrMainFormRibbon.Tabs.Add(tabGroupSearch);

            // ------------------CALCULATORS TAB-----------------------

            RibbonGroup ribbonGroupConversion = new RibbonGroup();
            ribbonGroupConversion.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            ribbonGroupConversion.Caption = "Conversion";

            bprr = new ABPDRibbonCalculator(this);
            unwinderList.Add(bprr);
            ribbonGroupConversion.Items.Add(bprr);

            RibbonGroupCollection ribbonTabGroupCalculators = new RibbonGroupCollection();
            ribbonTabGroupCalculators.Add(ribbonGroupConversion);

            RibbonTabItem tabGroupCalculators = new RibbonTabItem();
            tabGroupCalculators.Header = "Calculators";
            tabGroupCalculators.Content = ribbonTabGroupCalculators;
            xrMainFormRibbon.Tabs.Add(tabGroupCalculators);

            // ------------------VIEW TAB-----------------------

            RibbonGroup ribbonGroupScaleView = new RibbonGroup();
            ribbonGroupScaleView.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            ribbonGroupScaleView.Caption = "Size & Scale";

            bpdvsr = new ABPDRibbonViewSize(this);
            unwinderList.Add(bpdvsr);
            ribbonGroupScaleView.Items.Add(bpdvsr);


            RibbonGroup ribbonGroupColors = new RibbonGroup();
            ribbonGroupColors.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            ribbonGroupColors.Caption = "Color Scheme";

            bpdccr = new ABPDRibbonColorScheme(this);
            unwinderList.Add(bpdccr);
            // The stored colour scheme is applied when the ribbon is built; Event_Closed saves
            // whichever scheme is current.
            bpdccr.SetColorScheme(ConfiguratorManager.ColorScheme);
            ribbonGroupColors.Items.Add(bpdccr);



            RibbonGroupCollection ribbonTabGroupsView = new RibbonGroupCollection();
            ribbonTabGroupsView.Add(ribbonGroupScaleView);
            ribbonTabGroupsView.Add(ribbonGroupColors);

            RibbonTabItem tabAppearance = new RibbonTabItem();
            tabAppearance.Header = "View";
            tabAppearance.Content = ribbonTabGroupsView;
            xrMainFormRibbon.Tabs.Add(tabAppearance);
            xrMainFormRibbon.Theme = "Office2k7Blue";

            // control collpase call back
            xrMainFormRibbon.SizeChanged += Event_xrMainFormRibbon_SizeChanged;
        }

        /// <summary>
        /// Commits every pending edit before an action: an editing grid cell, the comments editor,
        /// then the recipe-text control, and finally runs full validation. With a null argument, as
        /// from the saves, the comments editor is always committed; a click from a RepeatButton,
        /// such as a scrollbar arrow, skips it.
        /// </summary>
        public void EndEdits(RoutedEventArgs e)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            if (ABPDGridCell.ABPDGridCellInEdit != null)
            {

                ABPDGridCell.EndPreviousEdit();
            }
            // The comments editor exists only when the form has a Comments set.
            if (null != ABPDCommentsEditor)
            {
                if (null == e)
                {
                    this.ABPDCommentsEditor.Event_LostFocus(null, null);
                }
                else if (!(e.OriginalSource is RepeatButton))
                {
                    this.ABPDCommentsEditor.Event_LostFocus(null, null);
                }
            }
            if (null != bprtv)
            {
                bprtv.EndEdits();
            }
            this.Form_Perform_Validation();
        }

        /// <summary>
        /// Ends edits first so the save sees typed values, then acts on the caption. Apply saves
        /// and resets bSaveCompleted, so a later close still prompts; OK saves and closes only if
        /// the save completed; Cancel closes and leaves the closing handler to prompt. Buttons with
        /// other content, such as resource buttons whose content is a StackPanel, only get the edit
        /// commit.
        /// </summary>
        private void Event_Ribbonbar_Tools(object sender, RoutedEventArgs e)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            this.EndEdits(e);
            if (e.OriginalSource is ButtonBase)
            {
                ButtonBase bb = e.OriginalSource as ButtonBase;
                if (null != bb.Content)
                {
                    if (bb.Content.ToString() == "Apply")
                    {
                        Event_Save_Click(null, null);
                        this.bSaveCompleted = false;
                    }
                    else if (bb.Content.ToString() == "OK")
                    {
                        Event_Save_Click(null, null);
                        if (this.bSaveCompleted)
                        {
                            this.Close();
                        }
                    }
                    else if (bb.Content.ToString() == "Cancel")
                    {
                        this.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Opens the streams editor, either for the stream field whose text box sent the click or,
        /// from the ribbon, with no element. After the modal editor closes, the field's text box is
        /// refreshed from its element and the form revalidated.
        /// </summary>
        public void Event_Streams_Click(object sender, RoutedEventArgs e)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            ABPDTextBox bbt = sender as ABPDTextBox;
            string sCurrentStream = null;
            if (null != bbt)
            {
                sCurrentStream = bbt.DataElementConnection.Value;
            }
            // StreamsEditor receives the DOP and the sending field's element, or null when opened
            // from the ribbon.
            StreamsEditor se = new StreamsEditor(DOP, null == bbt ? null : bbt.DataElementConnection);
            se.Owner = this;
            se.ShowDialog();
            if (null != bbt)
            {
                bbt.ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);
            }
            this.Form_Perform_Validation();
        }

        /// <summary>
        /// Points the focused field's element at the row its control is currently showing, so reads
        /// such as GetValueLong return that row's value. Nothing changes when no field is focused
        /// or when its control does not implement ABPDCommandControlInterface.
        /// </summary>
        private void SetDataElementCurrentRowIndexToEditViewedIndex()
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            if (FieldFocused != null && FieldFocused.Control is ABPDCommandControlInterface)
            {
                int nCurrentlyViewedIndex = (FieldFocused.Control as ABPDCommandControlInterface).CCIGetCurrentIndex();

                if (FieldFocused.DataElement != null)
                {
                    FieldFocused.DataElement.RowIndex = nCurrentlyViewedIndex;
                }
            }
        }

        /// <summary>
        /// Opens the reaction dialog on the ID held by the focused field's visible row. If reading
        /// it fails for any reason, such as no focused field or a value that is not a number, -1 is
        /// passed instead.
        /// </summary>
        public void Event_Reactions_Click(object sender, RoutedEventArgs e)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            long lCurrentReactionID = -1;
            SetDataElementCurrentRowIndexToEditViewedIndex();

            try
            {
                // The read sits in a try with an empty catch; the visible row was selected just
                // before.
                lCurrentReactionID = (long)FieldFocused.DataElement.GetValueLong();
            }
            catch
            { }

            ReactionDlg ReactionForm = new ReactionDlg(this, lCurrentReactionID, DOP, ABPDProjectNamesLocations);
            ReactionForm.ShowDialog();
        }

        /// <summary>
        /// Same ID lookup as Event_Reactions_Click, then opens the utility dialog modally.
        /// </summary>
        public void Event_Utilities_Click(object sender, RoutedEventArgs e)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            long lCurrentFacilityID = -1;
            SetDataElementCurrentRowIndexToEditViewedIndex();

            try
            {
                lCurrentFacilityID = (long)FieldFocused.DataElement.GetValueLong();
            }
            catch
            { }
            UtilityDlg UtilityForm = new UtilityDlg(ABPDProjectNamesLocations, true, DOP, lCurrentFacilityID);
            UtilityForm.ShowDialog();
        }

        /// <summary>
        /// Same ID lookup, then opens the equipment dialog. ABPDInsufficientFacilities gets its own
        /// message; any other exception is reported and the form stays open.
        /// </summary>
        public void Event_Equipment_Click(object sender, RoutedEventArgs e)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            long lCurrentEquipmentID = -1;
            SetDataElementCurrentRowIndexToEditViewedIndex();

            try
            {
                lCurrentEquipmentID = (long)FieldFocused.DataElement.GetValueLong();
            }
            catch
            { }
            EquipmentDialogs EquipmentForm = null;
            try
            {
                EquipmentForm = new EquipmentDialogs(null, ABPDProjectNamesLocations, DOP, true, lCurrentEquipmentID, -1, 0, false);
                if (EquipmentForm != null)
                {
                    EquipmentForm.ShowDialog();
                }
            }
            catch (ABPDInsufficientFacilities)
            {
                ErrorReporter.ErrorReporter.ReportError("Executive Equipment Dialog", ErrorLevel.High, "A facility must first be created prior to working with equipment.\n\nPlease add a facility first.", true, true, false);
            }
            catch (Exception exException)
            {
                ErrorReporter.ErrorReporter.ReportError("Executive Equipment Dialog", ErrorLevel.High, "Attempting to recover from a critical error.\n\nPlease report this event and send the ABPD status log.\n\nError : " + exException.ToString(), true, true, true);
            }
        }
        /// <summary>
        /// Same ID lookup, then opens the pure component dialog with an empty list of existing
        /// components.
        /// </summary>
        public void Event_Material_Click(object sender, RoutedEventArgs e)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            long lCurrentMaterialID = -1;
            SetDataElementCurrentRowIndexToEditViewedIndex();

            try
            {
                lCurrentMaterialID = (long)FieldFocused.DataElement.GetValueLong();
            }
            catch
            { }

            long[] plExisitingMaterialComponents = { };
            PureComponentDlg pdlgMaterial = new PureComponentDlg(ABPDProjectNamesLocations, DOP, false, false, true, lCurrentMaterialID, plExisitingMaterialComponents);
            pdlgMaterial.ShowDialog();
        }

        /// <summary>
        /// Same ID lookup, then opens the predefined mixture dialog.
        /// </summary>
        public void Event_PredefinedMixture_Click(object sender, RoutedEventArgs e)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            long lCurrentPredefinedMixtureID = -1;
            SetDataElementCurrentRowIndexToEditViewedIndex();

            try
            {
                lCurrentPredefinedMixtureID = (long)FieldFocused.DataElement.GetValueLong();
            }
            catch
            { }

            PredefinedMixtureDlg pdlgPredefinedMixture = new PredefinedMixtureDlg(ABPDProjectNamesLocations, DOP, lCurrentPredefinedMixtureID, false);
            pdlgPredefinedMixture.ShowDialog();
        }

        /// <summary>
        /// Same ID lookup, then opens the predefined cell dialog.
        /// </summary>
        public void Event_PredefinedCell_Click(object sender, RoutedEventArgs e)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            long lCurrentPredefinedCellID = -1;
            SetDataElementCurrentRowIndexToEditViewedIndex();
            try
            {
                lCurrentPredefinedCellID = (long)FieldFocused.DataElement.GetValueLong();
            }
            catch (Exception)
            {

            }

            PredefinedCellDlg pdlgPredefinedCell = new PredefinedCellDlg(ABPDProjectNamesLocations, DOP, lCurrentPredefinedCellID, false);
            pdlgPredefinedCell.ShowDialog();
        }

        void Event_Save_Click(object sender, RoutedEventArgs e)
        {
            fncEventSave_Click(sender, e);
        }
        /// <summary>
        /// This is the save behind OK and Apply. It commits edits, moves focus to the window, and
        /// scans every section's roll-call elements on every row and page for errors. The first
        /// error stops the scan, turns bRequiredState off and refreshes the header summaries, and
        /// nothing is written. Otherwise the recipe text is stored and the DataOperation saved:
        /// success sets bSaveCompleted and clears DataChangedNegativeCase, while failure nulls
        /// AcceptChangesState and reports.
        /// </summary>
        public void fncEventSave_Click(object sender, RoutedEventArgs e)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            EndEdits(null);
            // Focus moves to the window itself, off any field control.
            Focus();
            bool bFailed = false;
            // all of these have to be grouped for some global reporting mechanism
            foreach (ABPDExpander section in abperSections)
            {
                foreach (DataElement de in section.SummaryRollCallElements)
                {
                    // Paged elements are checked on each page at the row currently selected, then
                    // on rows 0 to PageSize-1.
                    if (de.IsPaged)
                    {
                        int nPageCount = de.PageManager.PageCount;
                        int nPageSize = de.PageManager.PageSize;
                        for (int nPageIndex = 0; nPageIndex < nPageCount; nPageIndex++)
                        {
                            de.PageManager.PageIndex = nPageIndex;
                            if (de.HasErrors)
                            {
                                bFailed = true;
                                break;
                            }
                            for (int nRowIndex = 0; nRowIndex < nPageSize; nRowIndex++)
                            {
                                de.RowIndex = nRowIndex;
                                if (de.HasErrors)
                                {
                                    bFailed = true;
                                    break;
                                }
                            }
                        }
                        if (bFailed)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // Unpaged elements are checked at their current row, then on rows 0 to
                        // Count-1.
                        if (de.HasErrors)
                        {
                            bFailed = true;
                            break;
                        }
                        for (int nRowIndex = 0; nRowIndex < de.Count; nRowIndex++)
                        {
                            de.RowIndex = nRowIndex;
                            if (de.HasErrors)
                            {
                                bFailed = true;
                                break;
                            }
                        }
                    }
                    if (bFailed)
                    {
                        break;
                    }
                }
                // Refreshing the roll call shows the errors that blocked the save in the section
                // headers. bRequiredState is now false for this and every later roll call.
                if (bFailed)
                {
                    bRequiredState = false;
                    this.Form_Perform_ValidationSummaryRollCall();
                    break;
                }
            }

            if (!bFailed)
            {
                // The chained assignment stores the pure recipe text as AcceptChangesState, which
                // Form_Edit returns. The element's value is then replaced by the full recipe from
                // GetRecipe, and that is what gets saved.
                bprtv.SchemeNode.DataElement.Value = AcceptChangesState = RecipeTextManager.GetRecipeTextManagerSingleton(ABPDProjectNamesLocations).GetPureRecipeText();
                string strRecipe;
                string sMaterialIDs;
                RecipeTextManager.GetRecipeTextManagerSingleton(ABPDProjectNamesLocations).GetRecipe(out strRecipe, out sMaterialIDs);
                bprtv.SchemeNode.DataElement.Value = strRecipe;

                // A false return from SaveDataValues clears both values and reports;
                // bSaveCompleted keeps its previous value in that case.
                if (OperationsDataManager.GetOperationsDataManagerSingleton().SaveDataValues(DOP, ABPDProjectNamesLocations) == false)
                {
                    bprtv.SchemeNode.DataElement.Value = AcceptChangesState = null;
                    ErrorReporter.ErrorReporter.ReportError("OperationsUIClientWPFForm", ErrorLevel.High, "Operation failed to save.", true, true, true);
                }
                else
                {
                    bSaveCompleted = true;
                }
                if (bSaveCompleted)
                {
                    DataChangedNegativeCase = false;
                }
            }
            else
            {
                System.Windows.MessageBox.Show("All errors must be fixed before saving is possible.", "Errors", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same commit and error scan as fncEventSave_Click, but the recipe text and data are saved
        /// whether or not errors were found. Returns true when an error was found, for Form_Close.
        /// </summary>
        public bool fncEventSave()
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            EndEdits(null);
            Focus();
            bool bFailed = false;
            // all of these have to be grouped for some global reporting mechanism
            foreach (ABPDExpander bpSection in abperSections)
            {
                foreach (DataElement de in bpSection.SummaryRollCallElements)
                {
                    if (de.IsPaged)
                    {
                        int nPageCount = de.PageManager.PageCount;
                        int nPageSize = de.PageManager.PageSize;
                        for (int nPageIndex = 0; nPageIndex < nPageCount; nPageIndex++)
                        {
                            de.PageManager.PageIndex = nPageIndex;
                            if (de.HasErrors)
                            {
                                bFailed = true;
                                break;
                            }
                            for (int nRowIndex = 0; nRowIndex < nPageSize; nRowIndex++)
                            {
                                de.RowIndex = nRowIndex;
                                if (de.HasErrors)
                                {
                                    bFailed = true;
                                    break;
                                }
                            }
                        }
                        if (bFailed)
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (de.HasErrors)
                        {
                            bFailed = true;
                            break;
                        }
                        for (int nRowIndex = 0; nRowIndex < de.Count; nRowIndex++)
                        {
                            de.RowIndex = nRowIndex;
                            if (de.HasErrors)
                            {
                                bFailed = true;
                                break;
                            }
                        }
                    }
                    if (bFailed)
                    {
                        break;
                    }
                }
                if (bFailed)
                {
                    bRequiredState = false;
                    this.Form_Perform_ValidationSummaryRollCall();
                    break;
                }
            }
            string strRecipe;
            string sMaterialIDs;

            bprtv.SchemeNode.DataElement.Value = AcceptChangesState = RecipeTextManager.GetRecipeTextManagerSingleton(ABPDProjectNamesLocations).GetPureRecipeText();

            RecipeTextManager.GetRecipeTextManagerSingleton(ABPDProjectNamesLocations).GetRecipe(out strRecipe, out sMaterialIDs);

            bprtv.SchemeNode.DataElement.Value = strRecipe;

            if (OperationsDataManager.GetOperationsDataManagerSingleton().SaveDataValues(DOP, ABPDProjectNamesLocations) == false)
            {
                bprtv.SchemeNode.DataElement.Value = AcceptChangesState = null;
                ErrorReporter.ErrorReporter.ReportError("OperationsUIClientWPFForm", ErrorLevel.High, "Operation failed to save.", true, true, true);
            }
            else
            {
                bSaveCompleted = true;
            }
            if (bSaveCompleted)
            {
                DataChangedNegativeCase = false;
            }
            return bFailed;
        }
        /// <summary>
        /// Cleared by every successful save. When set, the closing prompt appears even if no
        /// element holds a user value.
        /// </summary>
        public bool DataChangedNegativeCase { get; set; }
        public bool InputError { get; set; }


        void Event_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            fncEvent_Closing(sender, e);
        }

        /// <summary>
        /// Unless a save has completed, looks for the first roll-call element holding a user value
        /// and asks whether to save if one is found or DataChangedNegativeCase is set. Yes saves,
        /// and cancels the close if that save did not complete; No closes without saving; Cancel
        /// keeps the form open.
        /// </summary>
        public void fncEvent_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            // Don't ask about changes if we've saved already.
            DataElement deChanged = null;
            // Once a closing save has completed (OK), the change prompt is skipped; Apply resets
            // the flag, so edits made after an Apply are still prompted for.
            if (!bSaveCompleted)
            {
                bool bDataChanged = false;
                foreach (ABPDExpander section in abperSections)
                {
                    foreach (DataElement de in section.SummaryRollCallElements)
                    {
                        // The first element in section order that holds a user-entered value in
                        // any row or page is the one named in the prompt. Deleted rows leave no
                        // such element, so DataChangedNegativeCase covers that case with the
                        // generic "deleted data" name.
                        bool bUserValue = false;
                        // IterateItems runs the delegate for every item of the element, so the
                        // flag ends true if any row holds a user value.
                        de.IterateItems(delegate { bUserValue = bUserValue || de.IsUserValue; });
                        if (bUserValue)
                        {
                            bDataChanged = true;
                            deChanged = de;
                            break;
                        }
                    }
                    if (bDataChanged) break;
                }
                // The generic name "deleted data" stays when only DataChangedNegativeCase caused
                // the prompt.
                if (bDataChanged || DataChangedNegativeCase)
                {
                    string sFieldEditedName = "deleted data";
                    if (deChanged != null)
                    {
                        // The prompt names the element by its display name from
                        // OperationsPropertiesManager.
                        sFieldEditedName = OperationsPropertiesManager.GetOperationsPropertiesManagerSingleton().GetDataElementDisplayName(deChanged.Key.EncodedKey);
                    }
                    MessageBoxResult mbr = MessageBoxResult.None;
                    mbr = System.Windows.MessageBox.Show("Warning! - Changes have been made on the form which will be lost.\n\nThe first modified field found was '" + sFieldEditedName + "'.\n\nDo you want to save your changes?", "Warning!", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
                    if (mbr == MessageBoxResult.Yes)
                    {
                        fncEventSave_Click(null, null);
                        if (!bSaveCompleted) // if they wanted to discard this is desired behaviour.
                        {
                            e.Cancel = true;    // usually the Save process shows an error.
                        }
                    }
                    else if (mbr == MessageBoxResult.Cancel)
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Application-menu Cancel closes the form and leaves the closing handler to prompt about
        /// changes.
        /// </summary>
        private void Event_Exit_Click(object sender, RoutedEventArgs e)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            this.Close();
        }

        private void Event_xrMainFormRibbon_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            this.Form_ReclaculateScrollableRegion();
        }

        protected void Form_Initialize_SectionHeaders(Expander e, string sSectionName, int nSectionNumber)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// Recursive function to collect all of the scheme nodes related to a scheme node
        /// (predicates, parents and children).
        /// </summary>
        /// <param name="sourceNode">The scheme node to start from.</param>
        /// <param name="toList">The list collecting the related scheme nodes.</param>
        private void AddRelatedSchemeNodeToList(SchemeNode sourceNode, List<SchemeNode> toList)
        {
            // The Contains check ends the recursion: parent, predicate and child links all point
            // back into the same graph, so without it the walk would revisit nodes forever. A null
            // link ends a branch.
            if (sourceNode == null || toList.Contains(sourceNode))
            {
                return;
            }

            // Visiting order: the node itself, then its predicate chain, then its parent chain,
            // then its children.
            toList.Add(sourceNode);
            AddRelatedSchemeNodeToList(sourceNode.Predicate, toList);
            AddRelatedSchemeNodeToList(sourceNode.Parent, toList);
            if (sourceNode.Children == null)
                return;

            foreach (SchemeNode child in sourceNode.Children)
                AddRelatedSchemeNodeToList(child, toList);
        }

        /// <summary>
        /// Tears the form down. It closes the window, unwinds every section, clears every scheme
        /// node reachable from the root, and drops the references to the root, DOP, focused field
        /// and starting control. It then empties all layout panels and finally unwinds the ribbon
        /// components.
        /// </summary>
        public void Form_Finalize(DataOperation dop)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            this.Close();

            for (int i = 0; i < abperSections.Length; i++)
            {
                // Unwinding a section releases its content and every field control in it.
                if (null != abperSections[i])
                    ((ABPDUnwinder)abperSections[i]).Unwind();

                abperSections[i] = null;
            }


            // The whole graph is collected before any node is cleared, so the walk follows every
            // link while the links are still intact.
            var relatedSchemeNodes = new List<SchemeNode>();
            AddRelatedSchemeNodeToList(Scheme, relatedSchemeNodes);
            foreach (var node in relatedSchemeNodes)
                node.Clear();

            relatedSchemeNodes.Clear();
            // References are dropped after the nodes are cleared.
            Scheme = null;
            DOP = null;
            this.Content = null;
            this.FieldFocused = null;
            uieStartingControl = null;
            this.dpMainForm.Children.Clear();
            this.spMainForm.Children.Clear();
            this.svMainForm.Content = null;
            this.spRecipeAndSections.Children.Clear();
            this.svSections2to7.Content = null;
            this.spSections2To7.Children.Clear();
            // The section content areas are emptied after the sections themselves were unwound;
            // the array keeps its entries.
            for (int i = 0; i < this.agdSectionsConent.Length; i++)
            {
                agdSectionsConent[i].Children.Clear();
            }

            foreach (var unwinder in this.unwinderList)
            {
                unwinder.Unwind();
            }

            this.unwinderList.Clear();

            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// For callers that close the form without the dialog buttons. It saves (even with errors),
        /// runs the closing prompt logic, and returns true when the save found errors.
        /// </summary>
        public bool Form_Close(DataOperation dop)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            bool inError = fncEventSave();
            // The closing handler is called directly, so the prompt's Cancel or a failed save only
            // sets Cancel on an argument that nothing reads.
            fncEvent_Closing(dop, new System.ComponentModel.CancelEventArgs());
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            return inError;
        }

        /// <summary>
        /// Maps each TypeSection to a section expander by its Type text: "Costing" goes to index 5,
        /// "AncillaryInformation" to the auxiliary section, and anything unknown to recipe text. It
        /// hangs a Section node for each under the operation node and builds its content, then a
        /// second pass fills each section's roll-call list from its subtree.
        /// </summary>
        private void Process_FormContent_Operations(SchemeNode snOperation)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());

            SchemeNode sn = null;
            int nSectionIndex = 0;

            foreach (TypeSection ts in DOP.OperationType.Sections)
            {
                Grid grdSection;

                switch (ts.Type)
                {
                    case "ModelValues":
                        nSectionIndex = SECTION_MODEL_VALUES;
                        break;
                    case "AncillaryInformation":
                        nSectionIndex = SECTION_AUXILIARY_INFORMATION;
                        break;
                    case "Emissions":
                        nSectionIndex = SECTION_EMISSIONS;
                        break;
                    case "Documentation":
                        nSectionIndex = SECTION_DOCUMENTATION;
                        break;
                    case "Costing":
                        nSectionIndex = SECTION_COSTING;
                        break;
                    case "Scheduling":
                        nSectionIndex = SECTION_SCHEDULING;
                        break;

                    default:
                        nSectionIndex = SECTION_RECIPE_TEXT;
                        break;
                }

                // Each section node uses the expander's Name and holds the expander as its
                // Control.
                sn = new SchemeNode();
                sn.Owner = this;
                sn.Name = this.abperSections[nSectionIndex].Name;
                sn.Type = "Section";
                sn.Control = this.abperSections[nSectionIndex];
                sn.Parent = snOperation;

                snOperation.Children.Add(sn);
                // A section's content is fully built under its node before the next TypeSection is
                // handled.
                Process_FormContent_Section(sn, ts, this.abperSections[nSectionIndex], nSectionIndex);
            }


            // at this point all of the DataElements should be in the Presentation.
            // Because of the difficulty in propigating the ENTIRE section change (due to
            // recursive expand collapse possibilities) the holdup into the BotanPlus system
            // is just the DataElements. The section them selves can then be freed up when the
            // process has completed.

            foreach (SchemeNode sectionnode in snOperation.Children)
            {
                // Only nodes whose Control is an expander are processed, so other kinds of child
                // under the operation node are skipped.
                ABPDExpander section = sectionnode.Control as ABPDExpander;
                if (section != null)
                {
                    Process_FormContent_Operations_RecursiveDecentToFindSectionDataElements(section.SummaryRollCallElements, sectionnode, section);
                }
            }
        }

        /// <summary>
        /// Depth-first pass over a section's subtree. Group boxes with a stored collapse state are
        /// collapsed and given their stored height and width. Every node gets SectionHeader
        /// pointing back to its section's expander, and each data element seen is added once to
        /// lstde, the section's roll-call list.
        /// </summary>
        private void Process_FormContent_Operations_RecursiveDecentToFindSectionDataElements(List<DataElement> lstde, SchemeNode sn, ABPDExpander bpshToProcess)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());

            ABPDConvertableConfigurableGroupBox ccgbgou = sn.Control as ABPDConvertableConfigurableGroupBox;
            if (ccgbgou != null)
            {
                // Collapse state is keyed by name, operation, section, subsection, group ID and
                // group index, the same values the group box was built with.
                if (ConfiguratorManager.IsCollpased(ccgbgou.Name, ccgbgou.OperationID, ccgbgou.SectionID, ccgbgou.SubsectionID, ccgbgou.GroupID, ccgbgou.GroupIndex))
                {
                    ccgbgou.Display_Collapsed(false);
                    ccgbgou.IsCollapsed = true;
                    ccgbgou.OriginalHeight = ConfiguratorManager.GetHeight(ccgbgou.Name, ccgbgou.OperationID, ccgbgou.SectionID, ccgbgou.SubsectionID, ccgbgou.GroupID, ccgbgou.GroupIndex);
                    ccgbgou.OrigianlWidth = ConfiguratorManager.GetWidth(ccgbgou.Name, ccgbgou.OperationID, ccgbgou.SectionID, ccgbgou.SubsectionID, ccgbgou.GroupID, ccgbgou.GroupIndex);
                }
            }
            // Children are visited before this node's own element is added.
            foreach (SchemeNode snChildNode in sn.Children)
            {
                Process_FormContent_Operations_RecursiveDecentToFindSectionDataElements(lstde, snChildNode, bpshToProcess);
            }
            sn.SectionHeader = bpshToProcess;   // Point back to controlling section.

            // Only nodes that carry a data element are added to the roll call, each element once.
            // Children are added before parents.
            if (sn.DataEGO is DataElement && !lstde.Contains(sn.DataElement))
            {
                lstde.Add(sn.DataElement);
            }
        }

        /// <summary>
        /// Builds one section. Its top-level groups and group sets go into the section expander. If
        /// the type has subsections, a container is added with an optional subsection selector and
        /// one expander per subsection, each filled with its own groups and group sets.
        /// </summary>
        private void Process_FormContent_Section(SchemeNode snParent, TypeSection ts, ABPDExpander bpe, int nSectionIndex)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());

            // The Model Values section is recognised by the exact name text "2. Model Values"; it
            // gets extra margins and a white subsection header below.
            bool bIsModelValuesSection = ts.Name.Equals("2. Model Values");

            ABPDConvertableConfigurableGroupBox bpGroup = null;
            SchemeNode snMember;

            foreach (TypeMember tm in ts.Members)
            {
                // Reset for each member, so a member that is neither a Group nor a GroupSet adds
                // nothing.
                bpGroup = null;

                if (tm.MemberType == "Group")
                {
                    bpGroup = Process_FormContent_Group(snParent, tm, null, null, nSectionIndex, -1);
                }
                else if (tm.MemberType == "GroupSet")
                {
                    bpGroup = Process_FormContent_GroupSet(snParent, tm, null, null, nSectionIndex, -1);
                }

                if (bpGroup != null)
                {
                    bpe.AddSectionContent(bpGroup);
                }
            }

            // To differentiate columns for model values search.
            if (bIsModelValuesSection && bpGroup != null)
            {
                // This is applied to the last member when it is a group or group set.
                bpGroup.Margin = new Thickness(0, 0, 0, 10);
            }
            // Containerize the subsections
            // 1) create a SchemeNode group for the subsections that ignores them during search processes
            // 2) create an ABPDSpatialLayoutPanel(Subsection) with a Subsection whose GroupBox is replaced by a Header :
            // 3) create a Expander( same as section but ? name) Expander will have a SchemeNode leaf consisting of a single subsection
            // 4) child the GroupsContainer of the expander with the Formulated result as whats provided by the 
            //     the subsection whose contents are usually done otherwise including the predefined subsections.
            if (ts.Subsections.Count > 0)
            {
                // Container node of type "Subsections" under the section. Its control is a
                // vertical layout panel holding the selector area and the subsection expanders.
                SchemeNode snSubsections = new SchemeNode();
                snSubsections.Type = "Subsections";
                snSubsections.Owner = this;
                snSubsections.Parent = snParent;

                ABPDSpatialLayoutPanel bpslp;
                ABPDConvertableConfigurableGroupBox bpgou;
                bpslp = new ABPDSpatialLayoutPanel(snSubsections, "Subsection", ts.Name, "Vertical");
                snSubsections.Control = bpslp;

                snParent.Children.Add(snSubsections);
                // Outer group box for the container, built with subsection, group ID and group
                // index 0.
                bpgou = new ABPDConvertableConfigurableGroupBox(snSubsections, DOP.OperationID, nSectionIndex, 0, 0, 0);
                bpgou.Background = ABPDMediaResources.gbMainWindowBackground;
                if (bIsModelValuesSection)
                {
                    bpgou.AreaContent.Margin = new Thickness(5, 10, 5, 5);
                }

                DataElement deSubsectionSelection = null;
                // The selector element is sought only when the first subsection names a DataType.
                // Its Key combines operation, element type, group type and type, and a key absent
                // from DOP leaves no selector.
                if (ts.Subsections[0].DataType != null)
                {
                    TypeSubsection tss = ts.Subsections[0];
                    TypeGroup tg_OperationsInterval = otm.GetGroupType(tss.GroupType);
                    TypeDataElement tde_OperationsIntervalType = otm.GetDataElementType(tss.DataType);
                    Key dkOperationsIntervalType = new Key();
                    dkOperationsIntervalType.OperationTypeID = DOP.OperationID;
                    dkOperationsIntervalType.DataElementTypeID = tde_OperationsIntervalType.DataElementID;
                    dkOperationsIntervalType.GroupTypeID = tg_OperationsInterval.GroupID;
                    dkOperationsIntervalType.Type = tde_OperationsIntervalType.Type;
                    if (DOP.DataElements.ContainsKey(dkOperationsIntervalType.EncodedKey))
                    {
                        deSubsectionSelection = DOP.DataElements[dkOperationsIntervalType.EncodedKey];
                    }
                }

                // The first subsection's TypeUI decides whether copy/move/delete controls appear,
                // docked right in a rounded border at the top of the container.
                if (ts.Subsections[0].TypeUI == TypeUIs.CopyMoveDeleteSubsection)
                {
                    DockPanel dpSubsectionSelctorWithMoveCopy = new DockPanel();
                    dpSubsectionSelctorWithMoveCopy.LastChildFill = false;

                    ABPDCopyMoveSubSection bpCopyMoveSubsection = new ABPDCopyMoveSubSection(snSubsections);
                    dpSubsectionSelctorWithMoveCopy.Children.Add(bpCopyMoveSubsection);
                    DockPanel.SetDock(bpCopyMoveSubsection, Dock.Right);

                    System.Windows.Controls.Border bndr = new System.Windows.Controls.Border();

                    bndr.CornerRadius = new CornerRadius(5.0d);
                    bndr.Child = dpSubsectionSelctorWithMoveCopy;
                    bpslp.Children.Add(bndr);
                }

                ABPDSubsectionSelectionComboBox bpsscb = null;
                List<ABPDSubsectionSelectionComboBoxItem> associated_subsections = null;
                List<string> associated_subsections_names = null;
                List<string> associated_subsections_values = null;

                // With a selector element, a SubsectionSelector node is added under the container
                // and a combo box is built on it. The three lists collect the items, names and
                // values offered.
                if (deSubsectionSelection != null)
                {
                    SchemeNode snDE = new SchemeNode();
                    snDE.Type = "Element:SubsectionSelector";
                    snDE.Name = deSubsectionSelection.Name;
                    snDE.DataEGO = deSubsectionSelection;
                    snDE.Parent = snSubsections;
                    snSubsections.Children.Add(snDE);
                    snDE.Owner = this;
                    bpsscb = new ABPDSubsectionSelectionComboBox(snDE);
                    associated_subsections = new List<ABPDSubsectionSelectionComboBoxItem>();
                    associated_subsections_names = new List<string>();
                    associated_subsections_values = new List<string>();
                }
                // Header box with no scheme node and subsection -1; it holds the selector row when
                // there is one.
                ABPDConvertableConfigurableGroupBox bpgou_header = new ABPDConvertableConfigurableGroupBox(null, DOP.OperationID, nSectionIndex, -1, 0, 0);
                StackPanel sp = new StackPanel();

                if (bIsModelValuesSection)
                {
                    bpgou_header.Background = Brushes.White;
                }

                if (bpsscb != null)
                {
                    sp.Orientation = Orientation.Horizontal;

                    // The selector row is a horizontal stack: a prompt label followed by the combo
                    // box.
                    Label lbl = new Label();
                    lbl.Content = "Please select the active subsection: ";
                    lbl.Foreground = ABPDMediaResources.scbLabelForeground;
                    lbl.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    lbl.Height = 28;
                    sp.Children.Add(lbl);

                    sp.Children.Add(bpsscb);
                    // A blank entry, shown and stored as a single space, comes first when
                    // IncludeResetEntry is the text "true".
                    if ((deSubsectionSelection == null) || (ts.Subsections[0].IncludeResetEntry == "true"))
                    {
                        // Allow change to blank in a subsection selector is there isn't a data element
                        //   supporting it.
                        ABPDSubsectionSelectionComboBoxItem bpscbi = new ABPDSubsectionSelectionComboBoxItem(null);
                        bpscbi.Content = " ";
                        bpsscb.Items.Add(bpscbi);
                        associated_subsections.Add(bpscbi);
                        associated_subsections_names.Add(" ");
                        // Every item receives the same associated_subsections list, which keeps
                        // growing, so after the loop each item sees all entries.
                        bpscbi.AssociatedSubsections = associated_subsections;
                        bpscbi.Value = " ";
                        associated_subsections_values.Add(" ");
                    }

                }

                bpgou_header.Header = sp;

                // The header box becomes the container's header and the layout panel its content.
                // The container goes into the section expander before the subsections are built.
                bpgou.Header = bpgou_header;
                bpgou.Content = bpslp;
                bpe.AddSectionContent(bpgou);

                SchemeNode snSubsection = null;

                int nSubsectionCount = 0;
                foreach (TypeSubsection ssType in ts.Subsections)
                {
                    Image img = new Image();
                    BitmapImage subsectionSuitcase = new BitmapImage();
                    subsectionSuitcase.BeginInit();
                    subsectionSuitcase.StreamSource = this.GetType().Assembly.GetManifestResourceStream("OperationsUICWPF.Resources.Subsection.ico");
                    subsectionSuitcase.EndInit();
                    img = new Image();
                    img.Source = subsectionSuitcase;
                    img.Width = subsectionSuitcase.Width;
                    img.Height = subsectionSuitcase.Height;
                    img.ToolTip = "Subsection";
                    // nSubsectionCount is post-incremented: the first subsection is built with 0
                    // and the counter moves to 1.
                    ABPDExpander bpeSubsection = new ABPDExpander(this, ssType.Name, img, bpe.SectionID - 1, nSubsectionCount++, true);

                    bpeSubsection.SectionHeader.Summary.Visibility = Visibility.Collapsed;
                    bpeSubsection.SectionHeader.HeaderLine1.Visibility = Visibility.Hidden;
                    // With a selector, subsections start unselected; without one, each is shown as
                    // selected.
                    if (bpsscb != null)
                    {
                        bpeSubsection.SectionHeader.Display_UnselectedState();
                    }
                    else
                    {
                        bpeSubsection.SectionHeader.Display_SelectedState();
                    }
                    // APD but not defaults (see bottom of ConfiguratorManager.UseDefaults)
                    // BPG uses user defaults (bottom of ConfiguratorManager.UseDefaults)
                    // APD uses code default (Preferences.UseDefaultsDefault = true)
                    if (ConfiguratorManager.UseDefaults(DOP.OperationID))
                    {
                        if (bpsscb != null)
                        {
                            bpeSubsection.IsExpanded = false;

                            ConfiguratorManager.SetCollpased(bpeSubsection.Name, DOP.OperationID, bpeSubsection.SectionID, bpeSubsection.SubsectionID, 0, 0, 0, 0);
                        }
                        else
                        {
                            bpeSubsection.IsExpanded = true;

                            ConfiguratorManager.UnsetCollpased(bpeSubsection.Name, DOP.OperationID, bpeSubsection.SectionID, bpeSubsection.SubsectionID, 0, 0);
                        }
                    }
                    else if (ConfiguratorManager.IsCollpased(bpeSubsection.Name, DOP.OperationID, bpeSubsection.SectionID, bpeSubsection.SubsectionID, 0, 0))
                    {
                        bpeSubsection.IsExpanded = false;
                    }
                    else
                    {
                        bpeSubsection.IsExpanded = true;
                    }

                    // Subsection expanders stack in the container panel below the optional
                    // copy/move/delete row.
                    bpslp.Children.Add(bpeSubsection);

                    // Each subsection node carries the selector element (null without one) as its
                    // DataElement and its expander as its Control.
                    snSubsection = new SchemeNode();
                    snSubsection.Name = ssType.Name;
                    snSubsection.DataElement = deSubsectionSelection;
                    snSubsection.Type = "Subsection";
                    snSubsection.Control = bpeSubsection;
                    snSubsection.Owner = this;
                    snSubsection.Parent = snSubsections;
                    snSubsections.Children.Add(snSubsection);

                    if (bpsscb != null)
                    {
                        // The subsection's groups stay disabled until it is chosen in the
                        // selector.
                        bpeSubsection.GroupsContainer.IsEnabled = false;
                        ABPDSubsectionSelectionComboBoxItem bpscbi = new ABPDSubsectionSelectionComboBoxItem(snSubsection);
                        bpscbi.Content = ssType.Name;
                        bpsscb.Items.Add(bpscbi);
                        associated_subsections.Add(bpscbi);
                        associated_subsections_names.Add(ssType.Name);
                        bpscbi.AssociatedSubsections = associated_subsections;
                        bpscbi.Value = ssType.Value;
                        associated_subsections_values.Add(ssType.Value);

                        // An empty selection takes the first subsection's value, marked as loaded
                        // rather than default or user-entered. For example, subsections with
                        // values "A" then "B" and no stored value leave "A" selected; later
                        // subsections find the value already set.
                        if (deSubsectionSelection != null && deSubsectionSelection.Value == null)
                        {
                            deSubsectionSelection.Value = ssType.Value;
                            deSubsectionSelection.IsLoadedValue = true;
                            deSubsectionSelection.IsDefaultValue = false;
                            deSubsectionSelection.IsUserValue = false;
                        }
                    }


                    // Each subsection's groups and group sets go into its own expander.
                    bpGroup = null;
                    foreach (TypeMember tmg in ssType.Members)
                    {
                        if (tmg.MemberType == "Group")
                        {
                            bpGroup = Process_FormContent_Group(snSubsection, tmg, null, null, nSectionIndex + 1, nSubsectionCount + 1);
                        }
                        else if (tmg.MemberType == "GroupSet")
                        {
                            bpGroup = Process_FormContent_GroupSet(snSubsection, tmg, null, null, nSectionIndex, nSubsectionCount);
                        }
                        if (bpGroup != null)
                        {
                            bpeSubsection.AddSectionContent(bpGroup);
                        }
                    }
                }

                // This SchemeNode (dynamic list) must be created AFTER the subsections are added
                //   so that the associated object names can be properly associated with their
                //   subsections via the subsection Value.
                if (bpsscb != null)
                {
                    // The selector's list is registered under "InternalList:" plus the node name,
                    // and the element is pointed at that name; for example, node "Mode" gives
                    // "InternalList:Mode".
                    this.DynamicListManager.GetDynamicListFromSubsectionSelector("InternalList:" + bpsscb.SchemeNode.Name, associated_subsections_names, associated_subsections_values);
                    bpsscb.SchemeNode.DataElement.InternalListName = "InternalList:" + bpsscb.SchemeNode.Name;

                }
            }
        }

        /// <summary>
        /// Builds a group: a Group node under the parent with the group type as TypeDefintionUI, a
        /// layout panel for its members, and a group box keyed by operation, section, subsection,
        /// group ID and group index. Members become sets, nested groups or elements in definition
        /// order, and each member's commands are registered with the group's ID and index. The box
        /// is returned for the caller to place.
        /// </summary>
        private ABPDConvertableConfigurableGroupBox Process_FormContent_Group(SchemeNode snParent, TypeMember tmGroup, SchemeNode snPredicate, ABPDGridControl bpdgv, int nSectionIndex, int nSubsectionIndex)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            TypeGroup tg = otm.GetGroupType(tmGroup.GroupType);
            SchemeNode sn;
            sn = new SchemeNode();
            sn.Name = tg.Name;
            sn.Type = "Group";
            sn.TypeDefintionUI = tg;
            sn.Parent = snParent;
            sn.Owner = this;
            snParent.Children.Add(sn);

            ABPDSpatialLayoutPanel bpslp;

            // A group named "RecipeText" gets a panel of kind "RecipeText"; all others get
            // "Group".
            if (tg.Name == "RecipeText")
            {
                bpslp = new ABPDSpatialLayoutPanel(sn, "RecipeText", tg.Name, tg.Layout);
            }
            else
            {
                bpslp = new ABPDSpatialLayoutPanel(sn, "Group", tg.Name, tg.Layout);
            }
            ABPDConvertableConfigurableGroupBox bpgou;
            bpgou = new ABPDConvertableConfigurableGroupBox(sn, DOP.OperationID, nSectionIndex, nSubsectionIndex, tg.GroupID, tmGroup.GroupIndex);
            // A mouse press on the box makes it GroupFocused, which help uses.
            bpgou.MouseDown += group_MouseDown;
            sn.Control = bpgou;
            // Reset border values if necessary.
            if (tmGroup.Collapsible != null)
            {
                bpgou.IsCollapsible = true;
                bpgou.SelectionName = tmGroup.Title;
            }
            if ((tmGroup.Border != null)
                && (tmGroup.Border == "Invisible"))
            {
                bpgou.HasBorder = false;
            }
            // The type title applies first; the member title, when present, replaces it on both
            // the box and the node name.
            if (tg.Title != null)
            {
                bpgou.SetTitle(tg.Title);
                sn.Name = tg.Title;
            }
            if (tmGroup.Title != null)
            {
                bpgou.SetTitle(tmGroup.Title);
                sn.Name = tmGroup.Title;
            }

            foreach (TypeMember tm in tg.Members)
            {
                UIElement p = null;

                if (tm.MemberType == "Set")
                {
                    p = Process_FormContent_Set(sn, tm, tmGroup, true, snPredicate, bpdgv, nSectionIndex, nSubsectionIndex);
                }
                else if (tm.MemberType == "Group")
                {
                    p = Process_FormContent_Group(sn, tm, snPredicate, bpdgv, nSectionIndex, nSubsectionIndex);

                }
                else
                {
                    p = Process_FormContent_Element(sn, tm, tmGroup, true, snPredicate, bpdgv);
                }
                if (p != null)
                {
                    bpslp.Children.Add(p);
                }
                foreach (TypeCommand tc in tm.Commands)
                {
                    // Group-level commands are registered with no element and with the member's
                    // DataType.
                    cp.CreateEventFunction(tg.GroupID, tmGroup.GroupIndex, null, tc, DOP, tm.DataType);
                }
            }

            bpgou.Content = bpslp;
            return bpgou;
        }

        /// <summary>
        /// Marking the press handled stops it bubbling to enclosing group boxes, so the innermost
        /// group clicked stays GroupFocused.
        /// </summary>
        void group_MouseDown(object sender, MouseButtonEventArgs e)
        {
            GroupFocused = sender as ABPDConvertableConfigurableGroupBox;
            e.Handled = true;
        }
        /// <summary>
        /// Builds a group set: a GroupSet node, a group box, and a panel. A MultipleTabGroup set
        /// becomes radio choices backed by one selection element, each choice with its own nested
        /// content; any other set builds its member groups and group sets directly.
        /// </summary>
        private ABPDConvertableConfigurableGroupBox Process_FormContent_GroupSet(SchemeNode snParent, TypeMember tmGroupSet, SchemeNode snPredicate, ABPDGridControl bpdgv, int nSectionIndex, int nSubsectionIndex)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            TypeGroupSet ltg_Header = otm.GetGroupSetType(tmGroupSet.GroupSetType);
            Panel bpslp = null;
            SchemeNode sn;
            sn = new SchemeNode();
            sn.Name = ltg_Header.Name;
            sn.Type = "GroupSet";
            sn.Parent = snParent;
            sn.Owner = this;
            sn.TypeDefintionUI = ltg_Header;
            snParent.Children.Add(sn);


            // A null Layout and "Horizontal" both give the free-flow panel; any other layout gives
            // a spatial layout panel.
            if ((null != ltg_Header.Layout) && (ltg_Header.Layout != "Horizontal"))
            {
                bpslp = new ABPDSpatialLayoutPanel(sn, "GroupSet", ltg_Header.Name, ltg_Header.Layout);
            }
            else
            {
                bpslp = new ABPDSpatialLayoutPanelFreeFlow(sn, "GroupSet", ltg_Header.Name);
            }
            ABPDConvertableConfigurableGroupBox bpgou;
            // The group-set box always uses group index 0, whatever the member's GroupIndex.
            bpgou = new ABPDConvertableConfigurableGroupBox(sn, DOP.OperationID, nSectionIndex, nSubsectionIndex, ltg_Header.GroupID, 0);
            bpgou.MouseDown += group_MouseDown;
            sn.Control = bpgou;
            bpgou.Content = bpslp;


            // Reset border values if necessary.
            if (tmGroupSet.Collapsible != null)
            {
                bpgou.IsCollapsible = true;
                bpgou.SelectionName = tmGroupSet.Title;
            }
            if ((tmGroupSet.Border != null)
                && (tmGroupSet.Border == "Invisible"))
            {
                bpgou.HasBorder = false;
            }
            if (ltg_Header.Title != null)
            {
                bpgou.SetTitle(ltg_Header.Title);
            }
            if (tmGroupSet.Title != null)
            {
                bpgou.SetTitle(tmGroupSet.Title);
            }

            if (ltg_Header.UIType == TypeUIs.MultipleTabGroup)
            {
                // Using the set DataElement type find the DE for the set and process it first
                //   get the list of values to use for tabs.
                TypeDataElement tdeDataElementType = null;
                // The set's DataType names the selection element, and the Key below reads its
                // type, so a MultipleTabGroup must have a DataType.
                if (ltg_Header.DataType != null)
                {
                    tdeDataElementType = otm.GetDataElementType(ltg_Header.DataType);
                }
                ABPDRadioButton bprb = null;
                WrapPanel bpwp = null;
                List<ABPDRadioButton> albp = new List<ABPDRadioButton>();
                Key dkKey = new Key();
                dkKey.Type = tdeDataElementType.Type;
                dkKey.DataElementTypeID = tdeDataElementType.DataElementID;
                // The key uses the group set's own GroupID and the member's GroupIndex to find the
                // shared selection element in DOP.
                dkKey.GroupTypeID = otm.GetGroupSetType(tmGroupSet.GroupSetType).GroupID;
                dkKey.GroupIndex = tmGroupSet.GroupIndex;
                dkKey.OperationTypeID = DOP.OperationID;
                DataElement deSelection = DOP.DataElements[dkKey.EncodedKey];
                sn.Type = "GroupSet:RadioSelection";

                SchemeNode tempSN = null;
                foreach (TypeMember tmTab in ltg_Header.Members)
                {
                    ABPDSpatialLayoutPanel bpslp1 = null;
                    bpslp1 = new ABPDSpatialLayoutPanel(tempSN, "SpatialLayoutPanel for RadioChoice", ltg_Header.Name, "Horizontal");

                    if (tmTab.UITypeInternal == TypeUIs.RadioButton)
                    {
                        // Each RadioButton member adds a RadioChoice node for the same selection
                        // element and points that element at row 0. The element's SchemeNode ends
                        // up as the last choice built.
                        deSelection.RowIndex = 0;
                        // Create a schemenode child to hold the radio tab choice.
                        tempSN = new SchemeNode();
                        tempSN.Name = tmTab.Name;
                        tempSN.DataEGO = deSelection;
                        tempSN.TypeDefinitionData = tdeDataElementType;
                        tempSN.Type = "RadioChoice";
                        tempSN.TypeDefintionUI = tmTab;
                        tempSN.Parent = sn;
                        tempSN.Owner = this;
                        deSelection.SchemeNode = tempSN;
                        sn.Children.Add(tempSN);

                        // add the SN to the detail registration control so that data recovery control can be known.
                        if (null != bpdgv)
                        {
                            // Inside a grid detail, the choice is registered with the grid.
                            bpdgv.AddAssociatedDetail(tempSN);
                        }

                        // Create a ABPDTab control.
                        bprb = new ABPDRadioButton(tempSN);
                        albp.Add(bprb);
                        bprb.Name = tmTab.Name;

                        Label l = new Label();
                        l.Content = tmTab.Text;
                        l.Foreground = ABPDMediaResources.scbLabelForeground;
                        bprb.Core.Content = l;

                        // All buttons share albp, so each knows all its siblings once the loop has
                        // finished.
                        bprb.AssociatedButtons = albp;
                        // A choice is enabled only when all its element's predicates are selected.
                        bprb.IsEnabled = deSelection.AllPredicatesSelected;

                        // Create commands
                        foreach (TypeCommand tc in tmTab.Commands)
                        {
                            CommandsProcessor.GetCommandProcessorSingleton().CreateEventFunction(dkKey.GroupTypeID, dkKey.GroupIndex, deSelection, tc, DOP, null);
                        }

                        bpwp = new WrapPanel();
                        bpwp.Margin = new Thickness(2, 25, 2, 2);
                        bpwp.Children.Add(bprb);
                        bpslp1.Children.Add(bpwp);
                    }

                    // Each choice panel gets a thin vertical separator line, recorded as its
                    // SectionIndicator.
                    Line sep = new Line();
                    sep.X1 = 0;
                    sep.Y1 = 26;
                    sep.X2 = 0;
                    sep.Stroke = ABPDMediaResources.scbBorder;
                    sep.StrokeThickness = .35d;
                    bpslp1.Children.Add(sep);
                    bpslp1.SectionIndicator = sep;
                    // Structure Recursive SL panel creation to search from supporting the National barrel roll.
                    if ((tmTab.MemberType == "GroupSet")
                        || (tmTab.MemberType == "Group"))
                    {
                        Control p = null;
                        if (tmTab.MemberType == "GroupSet")
                        {
                            // Nested content gets the current choice node as predicate, which ties
                            // its enabling to that choice.
                            p = Process_FormContent_GroupSet(sn, tmTab, tempSN, bpdgv, nSectionIndex, nSubsectionIndex);
                        }
                        else if (tmTab.MemberType == "Group")
                        {
                            p = Process_FormContent_Group(sn, tmTab, tempSN, bpdgv, nSectionIndex, nSubsectionIndex);
                        }
                        if (p != null)
                        {
                            bpslp1.Children.Add(p);
                        }
                    }
                    // Each member adds one choice panel to the set panel, whether or not it was a
                    // radio button.
                    bpslp.Children.Add(bpslp1);
                }
            }
            else
            {
                TypeMember tm_Leader = null;
                foreach (TypeMember tmGroup in ltg_Header.Members)
                {
                    tm_Leader = tmGroup;
                    UIElement p = null;
                    if (tmGroup.MemberType == "Group")
                    {
                        // For a set with a non-zero GroupIndex, each member is copied and given
                        // that index, so the element keys built below use the set's index while
                        // the shared type member keeps its own. For example, GroupIndex 2 makes
                        // every member group look up elements with index 2.
                        if (tmGroupSet.GroupIndex != 0)
                        {
                            tm_Leader = tm_Leader.CreateCopy();
                            tm_Leader.GroupIndex = tmGroupSet.GroupIndex;
                        }
                        p = Process_FormContent_Group(sn, tm_Leader, snPredicate, bpdgv, nSectionIndex, nSubsectionIndex);
                    }
                    else if (tmGroup.MemberType == "GroupSet")
                    {
                        if (tmGroupSet.GroupIndex != 0)
                        {
                            tm_Leader = tm_Leader.CreateCopy();
                            tm_Leader.GroupIndex = tmGroupSet.GroupIndex;
                        }
                        p = Process_FormContent_GroupSet(sn, tm_Leader, snPredicate, bpdgv, nSectionIndex, nSubsectionIndex);
                    }

                    if (p != null)
                    {
                        bpslp.Children.Add(p);
                    }
                }
            }
            return bpgou;
        }

        /// <summary>
        /// Builds a set according to its type's UIType: CommentLine (one element plus column
        /// siblings), Comments (a comments editor), EditableGrid (a grid with columns and an
        /// optional detail group set), MultipleTabGroup (radio choices), or otherwise a plain panel
        /// of nested sets and elements. Element keys use the enclosing group's type ID and index.
        /// The returned panel is also the set node's Control.
        /// </summary>
        private Panel Process_FormContent_Set(SchemeNode snParent, TypeMember tmSet, TypeMember tmGroup, bool bEnabled, SchemeNode snPredicate, ABPDGridControl bpdgv, int nSectionIndex, int nSubsectionIndex)
        {

            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            TypeSet ltssSetType = otm.GetSetType(tmSet.SetType);

            SchemeNode sn;
            sn = new SchemeNode();
            sn.Name = ltssSetType.Name;
            sn.Type = "Set";
            sn.TypeDefintionUI = ltssSetType;
            sn.Parent = snParent;
            sn.Owner = this;
            snParent.Children.Add(sn);
            ABPDSpatialLayoutPanel bpslp = new ABPDSpatialLayoutPanel(sn, "Set", ltssSetType.Name, ltssSetType.Layout);
            sn.Control = bpslp;
            if (ltssSetType.UIType == TypeUIs.CommentLine)
            {
                sn.Type = "Set:StandardStatements";
                List<DataElement> lstde = new List<DataElement>();
                SchemeNode tempSN = null;
                foreach (TypeMember tm in ltssSetType.Members)
                {
                    TypeDataElement tde_SetMember = otm.GetDataElementType(tm.DataType);
                    if (null != tde_SetMember)
                    {
                        Key dkKey = new Key();
                        dkKey.Type = tde_SetMember.Type;
                        dkKey.DataElementTypeID = tde_SetMember.DataElementID;
                        dkKey.GroupTypeID = otm.GetGroupType(tmGroup.GroupType).GroupID;
                        dkKey.GroupIndex = tmGroup.GroupIndex;
                        dkKey.OperationTypeID = DOP.OperationID;
                        DataElement deTarget = DOP.DataElements[dkKey.EncodedKey];
                        // The first member found becomes the set node's own element; the rest
                        // share lstde as AssociatedElements and get Column nodes. For example,
                        // members A, B and C put A on the set node and B and C as columns.
                        if (sn.DataElement == null)
                        {
                            sn.DataElement = deTarget;
                        }
                        else
                        {
                            lstde.Add(deTarget);
                            // All column elements share the same lstde instance, which keeps
                            // growing as members are added.
                            deTarget.AssociatedElements = lstde;

                            tempSN = new SchemeNode();
                            tempSN.TypeDefintionUI = tm;
                            tempSN.Name = tm.DataType;
                            tempSN.Type = "Column";
                            tempSN.DataElement = deTarget;
                            tempSN.TypeDefinitionData = tde_SetMember;
                            tempSN.Parent = sn;
                            sn.Children.Add(tempSN);
                        }
                    }
                }
            }
            else if (ltssSetType.UIType == TypeUIs.Comments)
            {
                sn.Type = "Set:Comments";
                DataElement deCatalogID = null;
                DataElement deText = null;
                DataElement deRTFText = null;

                SchemeNode tempSN = null;
                List<DataElement> lstde = new List<DataElement>();
                // Every member becomes a Column node, and the elements named CommentTypeID,
                // CommentText and CommentRTF are picked out for the editor.
                foreach (TypeMember tm in ltssSetType.Members)
                {
                    TypeDataElement tde_SetMember = otm.GetDataElementType(tm.DataType);
                    if (null != tde_SetMember)
                    {
                        Key dkKey = new Key();
                        dkKey.Type = tde_SetMember.Type;
                        dkKey.DataElementTypeID = tde_SetMember.DataElementID;
                        dkKey.GroupTypeID = otm.GetGroupType(tmGroup.GroupType).GroupID;
                        dkKey.GroupIndex = tmGroup.GroupIndex;
                        dkKey.OperationTypeID = DOP.OperationID;
                        DataElement deTarget = DOP.DataElements[dkKey.EncodedKey];
                        lstde.Add(deTarget);
                        deTarget.AssociatedElements = lstde;

                        tempSN = new SchemeNode();
                        tempSN.TypeDefintionUI = tm;
                        tempSN.Name = tm.DataType;
                        tempSN.Type = "Column";
                        tempSN.DataElement = deTarget;
                        tempSN.TypeDefinitionData = tde_SetMember;
                        tempSN.Parent = sn;
                        tempSN.Owner = this;
                        sn.Children.Add(tempSN);
                        deTarget.SchemeNode = tempSN;
                        if (null != deTarget)
                        {
                            if (deTarget.Name == "CommentTypeID")
                            {
                                deCatalogID = deTarget;
                            }
                            else if (deTarget.Name == "CommentText")
                            {
                                deText = deTarget;
                            }
                            else if (deTarget.Name == "CommentRTF")
                            {
                                deRTFText = deTarget;
                            }
                        }
                    }
                }
                // One comments editor serves all three elements and becomes each node's Control,
                // so all three names must be among the members.
                this.ABPDCommentsEditor = new ABPDCommentsEditor(deCatalogID, deText, deRTFText, sn, DynamicListManager, ABPDProjectNamesLocations);
                deCatalogID.SchemeNode.Control = ABPDCommentsEditor;
                deText.SchemeNode.Control = ABPDCommentsEditor;
                deRTFText.SchemeNode.Control = ABPDCommentsEditor;
                bpslp.Children.Add(ABPDCommentsEditor);

            }
            else if (ltssSetType.UIType == TypeUIs.EditableGrid)
            {
                ABPDGridControl bpdgvGrid = new ABPDGridControl(sn, this.DynamicListManager);
                // Row limit codes: 0 leaves the grid default, -1 means no limit, and -2 leaves
                // row adding and deleting to the grid itself.
                if (ltssSetType.MaximumRows != 0)
                {
                    bpdgvGrid.MaximumNumberOfRows = ltssSetType.MaximumRows;
                }
                if (ltssSetType.MaximumRows == -2)
                {
                    bpdgvGrid.RowAdditionDeletionHandledInternally = true;
                    bpdgvGrid.MaximumNumberOfRows = -2;
                    bpdgvGrid.MinimumNumberOfRows = -2;
                }
                if (tmSet.UIHeight != null)
                {
                    // UIHeight and UIWidth are numeric text, and Convert.ToInt32 throws
                    // FormatException on anything else. They cap the grid's size rather than
                    // fixing it.
                    bpdgvGrid.MaxHeight = Convert.ToInt32(tmSet.UIHeight);
                }
                if (tmSet.UIWidth != null)
                {
                    bpdgvGrid.MaxWidth = Convert.ToInt32(tmSet.UIWidth);
                }
                bpdgvGrid.Name = ltssSetType.Name;
                ABPDSpatialLayoutPanel bpslp1 = new ABPDSpatialLayoutPanel(sn, "Grid", ltssSetType.Name, ltssSetType.Layout);
                // The grid sits in the second column of a one-row Grid; the first column is a
                // fixed 20-pixel gutter.
                Grid grdGridArea = new Grid();
                RowDefinition rd;
                ColumnDefinition cd;
                rd = new RowDefinition();
                rd.Height = GridLength.Auto;
                grdGridArea.RowDefinitions.Add(rd);
                cd = new ColumnDefinition();
                cd.Width = new GridLength(20);
                grdGridArea.ColumnDefinitions.Add(cd);
                cd = new ColumnDefinition();
                cd.Width = GridLength.Auto;
                grdGridArea.ColumnDefinitions.Add(cd);
                grdGridArea.Children.Add(bpdgvGrid);
                Grid.SetRow(bpdgvGrid, 0);
                Grid.SetColumn(bpdgvGrid, 1);
                bpslp1.Children.Add(grdGridArea);
                bpslp.Children.Add(bpslp1);
                // The whole set panel highlights on interaction, and its node becomes type
                // "Set:Grid".
                bpslp.HighlightOnInteraction = true;
                sn.Type = "Set:Grid";
                sn.Owner = this;

                SchemeNode tempSN = null;
                foreach (TypeMember tm in ltssSetType.Members)
                {
                    TypeDataElement tde_Member = null;
                    if (tm.DataType != null)
                    {
                        tde_Member = otm.GetDataElementType(tm.DataType);
                    }
                    // Members with a DataType become grid columns in member order, each with a
                    // Column node.
                    if (null != tde_Member)
                    {
                        Key dkMemberKey = new Key();
                        dkMemberKey.Type = tde_Member.Type;
                        dkMemberKey.DataElementTypeID = tde_Member.DataElementID;
                        dkMemberKey.GroupTypeID = otm.GetGroupType(tmGroup.GroupType).GroupID;
                        dkMemberKey.GroupIndex = tmGroup.GroupIndex;
                        dkMemberKey.OperationTypeID = DOP.OperationID;
                        DataElement deColumn = DOP.DataElements[dkMemberKey.EncodedKey];

                        // Create the scheme node to register column
                        //
                        tempSN = new SchemeNode();
                        tempSN.TypeDefintionUI = tm;
                        tempSN.Name = tm.DataType;
                        tempSN.Type = "Column";
                        tempSN.DataElement = deColumn;
                        tempSN.TypeDefinitionData = tde_Member;
                        tempSN.Parent = sn;
                        bpdgvGrid.AddColumn(tempSN);
                        tempSN.Owner = this;
                        // Create commands
                        foreach (TypeCommand tc in tm.Commands)
                        {
                            // Column commands are registered on the column element with the
                            // group's ID and index.
                            CommandsProcessor.GetCommandProcessorSingleton().CreateEventFunction(dkMemberKey.GroupTypeID, dkMemberKey.GroupIndex, deColumn, tc, DOP, null);
                        }

                        sn.Children.Add(tempSN);
                    }
                    else if (tm.GroupSetType != null)
                    {
                        ABPDConvertableConfigurableGroupBox gbDetail = Process_FormContent_GroupSet(sn, tm, snPredicate, bpdgvGrid, nSectionIndex, nSubsectionIndex);
                        bpdgvGrid.DetailGroup = gbDetail;
                        bpdgvGrid.DetailGroup.Detail = " No Row Selected";
                        bpslp.Children.Add(gbDetail);
                    }
                    else if (tm.ReferenceElement != null)
                    {
                        // An operations time limit DE bubbled reference.
                        bpslp.Children.Add(Process_FormContent_Element(sn, tm, tmGroup, bEnabled, snPredicate, bpdgv));
                    }
                }
                // Values are pushed to the grid once all columns exist.
                bpdgvGrid.ShuttleDataValues(DataShuttleDirection.BusinessObjectToUserInterface);

                // The grid's enabling follows the first column's predicates; a grid without
                // columns follows bEnabled.
                if (bpdgvGrid.Columns.Count > 0)
                {
                    bpdgvGrid.IsEnabled = bpdgvGrid.Columns[0].DataElement.AllPredicatesSelected;
                }
                else
                {
                    bpdgvGrid.IsEnabled = bEnabled;
                }
            }
            else if (ltssSetType.UIType == TypeUIs.MultipleTabGroup)
            {
                TypeDataElement tde_SetDataType = null;
                sn.Type = "Set:RadioSelection";
                if (null != ltssSetType.DataType)
                {
                    tde_SetDataType = otm.GetDataElementType(ltssSetType.DataType);
                }
                ABPDRadioButton bprb = null;
                List<ABPDRadioButton> albp = new List<ABPDRadioButton>();
                SchemeNode tempSN = null;
                // Each RadioButton member adds a RadioChoice node and button for the set's element
                // at the group's key. Members that are Sets or other elements are built into the
                // same choice panel, with the latest choice node as their predicate.
                foreach (TypeMember tmTab in ltssSetType.Members)
                {
                    ABPDSpatialLayoutPanel bpslp1 = null;
                    bpslp1 = new ABPDSpatialLayoutPanel(tempSN, "SpatialLayoutPanel for RadioChoice", ltssSetType.Name, "Horizontal");
                    if (tmTab.UITypeInternal == TypeUIs.RadioButton)
                    {
                        // Create a schemenode child to hold the radio tab choice.
                        tempSN = new SchemeNode();
                        tempSN.Parent = sn;
                        Key dkTabKey = new Key();
                        dkTabKey.Type = tde_SetDataType.Type;
                        dkTabKey.DataElementTypeID = tde_SetDataType.DataElementID;
                        dkTabKey.GroupTypeID = otm.GetGroupType(tmGroup.GroupType).GroupID;
                        dkTabKey.GroupIndex = tmGroup.GroupIndex;
                        dkTabKey.OperationTypeID = DOP.OperationID;
                        DataElement deTab = DOP.DataElements[dkTabKey.EncodedKey];
                        if (tmTab.Text != null)
                        {
                            // A choice name is the first available of Text, Name and SetType, with
                            // the value in parentheses; for example, Text "Batch" with Value "1"
                            // gives "Batch (1)".
                            tempSN.Name = tmTab.Text + " (" + tmTab.Value + ")";
                        }
                        else if (tmTab.Name != null)
                        {
                            tempSN.Name = tmTab.Name + " (" + tmTab.Value + ")";
                        }
                        else if (tmTab.SetType != null)
                        {
                            tempSN.Name = tmTab.SetType + " (" + tmTab.Value + ")";
                        }
                        // The node type includes the element name; an element named Mode gives
                        // "RadioChoice:Mode".
                        tempSN.Type = "RadioChoice:" + deTab.Name;
                        tempSN.TypeDefintionUI = tmTab;
                        tempSN.DataEGO = deTab;
                        deTab.SchemeNode = tempSN;
                        tempSN.Owner = this;
                        sn.Children.Add(tempSN);

                        // add the SN to the detail registration control so that data recovery control can be known.
                        if (null != bpdgv)
                        {
                            bpdgv.AddAssociatedDetail(tempSN);
                        }

                        // Create a BPDTab control.
                        bprb = new ABPDRadioButton(tempSN);
                        tempSN.Control = bprb;
                        albp.Add(bprb);
                        bprb.Name = tmTab.Name;

                        Label l = new Label();
                        l.Foreground = ABPDMediaResources.scbLabelForeground;
                        l.Content = tmTab.Text;
                        bprb.Core.Content = (l);
                        bprb.IsEnabled = deTab.AllPredicatesSelected;
                        bprb.Margin = new Thickness(5, 5, 2, 5);

                        bprb.AssociatedButtons = albp;
                        bpslp1.Children.Add(bprb);
                    }

                    // Structure Recursive SL panel creation to search from supporting the National barrel roll.

                    if (tmTab.MemberType == "Set")
                    {
                        UIElement uieChild;
                        if (null != bprb)
                        {
                            // A nested set after a radio button hangs under that choice node and
                            // is enabled from the button's IsChecked; IsChecked.Value requires a
                            // non-null checked state.
                            uieChild = Process_FormContent_Set(tempSN, tmTab, tmGroup, bprb.IsChecked.Value, tempSN, bpdgv, nSectionIndex, nSubsectionIndex);
                        }
                        else
                        {
                            uieChild = Process_FormContent_Set(sn, tmTab, tmGroup, bEnabled, tempSN, bpdgv, nSectionIndex, nSubsectionIndex);
                        }
                        if (null != uieChild)
                        {
                            bpslp1.Children.Add(uieChild);
                        }
                        // The member's commands are registered at group level without an element.
                        foreach (TypeCommand tc in tmTab.Commands)
                        {
                            CommandsProcessor.GetCommandProcessorSingleton().CreateEventFunction(otm.GetGroupType(tmGroup.GroupType).GroupID, tmGroup.GroupIndex, null, tc, DOP, null);
                        }
                    }
                    else
                    {
                        UIElement uieChild = null;
                        // Radio buttons were built above, so only other element kinds are built
                        // here.
                        if (tmTab.UITypeInternal != TypeUIs.RadioButton)
                        {
                            uieChild = Process_FormContent_Element(sn, tmTab, tmGroup, bEnabled, tempSN, bpdgv);
                        }
                        if (null != uieChild)
                        {
                            bpslp1.Children.Add(uieChild);
                        }
                        foreach (TypeCommand tc in tmTab.Commands)
                        {
                            CommandsProcessor.GetCommandProcessorSingleton().CreateEventFunction(otm.GetGroupType(tmGroup.GroupType).GroupID, tmGroup.GroupIndex, null, tc, DOP, null);
                        }
                    }


                    bpslp.Children.Add(bpslp1);
                }
            }
            else
            {
                // Plain sets: nested sets recurse with the same group and predicate, and
                // everything else is built as an element.
                foreach (TypeMember tm in ltssSetType.Members)
                {
                    if (tm.MemberType == "Set")
                    {
                        UIElement p = Process_FormContent_Set(sn, tm, tmGroup, bEnabled, snPredicate, bpdgv, nSectionIndex, nSubsectionIndex);
                        if (p != null)
                        {
                            bpslp.Children.Add(p);
                        }
                        foreach (TypeCommand tc in tm.Commands)
                        {
                            CommandsProcessor.GetCommandProcessorSingleton().CreateEventFunction(otm.GetGroupType(tmGroup.GroupType).GroupID, tmGroup.GroupIndex, null, tc, DOP, null);
                        }
                    }
                    else
                    {
                        UIElement p = Process_FormContent_Element(sn, tm, tmGroup, bEnabled, snPredicate, bpdgv);
                        if (p != null)
                        {
                            bpslp.Children.Add(p);
                        }
                    }
                }
            }
            return bpslp;

        }


        /// <summary>
        /// A flag to block edit events.
        /// </summary>
        public bool BlockCommandFunctions { get; set; }


        /// <summary>
        /// Full validation, skipped while loading. First, every element's range and required errors
        /// are cleared and display adornments removed on every row and page. Then high-priority
        /// OnEditValueChanged commands run for all elements before any normal-priority ones, unless
        /// BlockCommandFunctions is set. Finally each element is validated, range and required
        /// errors are added back, and the roll call posts the results.
        /// </summary>
        public void Form_Perform_Validation()
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            if (IsFormLoading)
            {
                return;
            }
            ABPDDisplayModifier bpddm;

            foreach (DataElement de in DOP.DataElements.Values)
            {
                // The range error is cleared on every item, because it is re-added below wherever
                // the condition still holds.
                de.IterateItems(() =>
                {
                    de.ErrorMessages_Clear("OperationRangeError", CommandEvents.OnEditValueChanged);
                });
                if (de.IsPaged)
                {
                    // The original page is restored after clearing, so the visible page does not
                    // change.
                    int nOrigPageIndex = de.PageManager.PageIndex;
                    for (int nPageIndex = 0; nPageIndex < de.PageManager.PageCount; nPageIndex++)
                    {
                        de.PageManager.PageIndex = nPageIndex;
                        for (int nRowIndex = 0; nRowIndex < de.PageManager.PageSize; nRowIndex++)
                        {
                            de.RowIndex = nRowIndex;
                            de.ErrorMessages_Clear("OperationsFormValidationRequired", CommandEvents.OnEditValueChanged);
                            // Each cleared row also clears that page and row on its control's
                            // display modifier, when the control has one.
                            bpddm = de.SchemeNode.Control as ABPDDisplayModifier;
                            if (bpddm != null)
                            {
                                bpddm.ABPDDisplayModifier_Clear(de, nPageIndex, nRowIndex);
                            }
                        }
                    }
                    de.PageManager.PageIndex = nOrigPageIndex;
                }
                else if (de.Count > 0)
                {
                    for (int nRowIndex = 0; nRowIndex < de.Count; nRowIndex++)
                    {
                        de.RowIndex = nRowIndex;
                        de.ErrorMessages_Clear("OperationsFormValidationRequired", CommandEvents.OnEditValueChanged);
                        bpddm = de.SchemeNode.Control as ABPDDisplayModifier;
                        if (bpddm != null)
                        {
                            bpddm.ABPDDisplayModifier_Clear(de, -1, nRowIndex);
                        }
                    }
                }
            }


            // All high-priority commands finish before any normal-priority command or validation
            // starts, so those later steps see their results.
            foreach (DataElement de in DOP.DataElements.Values)
            {
                if (!this.BlockCommandFunctions)
                {
                    CommandsProcessor.GetCommandProcessorSingleton().ProcessEventHighPriority(de, CommandEvents.OnEditValueChanged);
                }
            }
            foreach (DataElement de in DOP.DataElements.Values)
            {
                if (!this.BlockCommandFunctions)
                {
                    CommandsProcessor.GetCommandProcessorSingleton().ProcessEventNormalPriority(de, CommandEvents.OnEditValueChanged);
                }

                // ValidateValue runs after this element's normal-priority commands.
                de.ValidateValue();

                de.IterateItems(() =>
                {
                    // An element with Ranges needs a value. A defined range with an empty value
                    // gives "This field is required when range is specified.", and for columns the
                    // 1-based row is added (row index 0 reads row 1).
                    if ((null != de.Ranges)
                        && (0 < de.Ranges.Count)
                        && string.IsNullOrEmpty(de.Value))
                    {
                        string sErrorMsg = "This field is required when range is specified.";
                        if (de.IsColumn)
                        {
                            sErrorMsg = String.Format("This field on row {0} is required when range is specified.", de.RowIndex + 1);
                        }
                        de.ErrorMessages_Add("OperationRangeError", CommandEvents.OnEditValueChanged, sErrorMsg);
                    }
                });
                if (de.IsRequired)
                {
                    // Rows that count for the required check: Count for unpaged elements,
                    // PageCount for paged columns, and 1 for paged non-columns.
                    int rowCount = de.Count;
                    if (de.IsPaged)
                    {
                        if (de.IsColumn)
                        {
                            rowCount = de.PageManager.PageCount;
                        }
                        else
                        {
                            rowCount = 1;
                        }
                    }
                    de.IterateItems(() =>
                    {
                        // A row counts when its index is below that count; for example, a paged
                        // column with 3 pages at row index 4 is not checked.
                        bool onCurrentRow = rowCount > de.RowIndex;
                        ABPDCommandControlInterface ccg = de.SchemeNode.Control as ABPDCommandControlInterface;
                        // When the control is showing this very row, its enabled state decides
                        // instead, so a disabled control's row is not required.
                        if (ccg != null && ccg.CCIGetCurrentIndex() == de.RowIndex)
                        {
                            onCurrentRow = ccg.CCIIsEnabled();
                        }
                        // The required check fails when the row has no data, all predicates are
                        // selected and the row counts. Column messages name the row: index 2 gives
                        // row 3.
                        if ((!de.HasData) && de.AllPredicatesSelected && onCurrentRow)
                        {
                            if (de.IsColumn)
                            {
                                de.ErrorMessages_Add("OperationsFormValidationRequired", CommandEvents.OnEditValueChanged, "This field on row " + (de.RowIndex + 1) + " is required.");
                            }
                            else
                            {
                                de.ErrorMessages_Add("OperationsFormValidationRequired", CommandEvents.OnEditValueChanged, "This field is required.");
                            }
                        }
                    });
                }
            }

            Form_Perform_ValidationSummaryRollCall();
        }

        /// <summary>
        /// Perform the summary error gathering and highlighting required by a group.
        /// </summary>
        public void Form_Perform_ValidationSummaryRollCall()
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            // With the global NotShowError flag set, nothing is cleared or posted.
            if (GlobalValue.NotShowError)
            {
                return;
            }

            int nErrorCount = 0;
            int nWarningCount = 0;
            // Error navigation restarts after each rebuild, since the header lists it indexes are
            // about to change.
            this.nCurrentTrackingErrorNumber = -1;
            this.nCurrentTackingErrorSectionNumber = -1;
            ABPDDisplayModifier bpddm = null;
            // First pass: clear ErrorsProcessed and remove error and warning adornments on every
            // row and page, so the second pass starts clean.
            foreach (ABPDExpander section in abperSections)
            {
                foreach (DataElement de in section.SummaryRollCallElements)
                {
                    if (de.IsPaged)
                    {
                        int nOriginalPageIndex = de.PageManager.PageIndex;
                        for (int nPageIndex = 0; nPageIndex < de.PageManager.PageCount; nPageIndex++)
                        {
                            de.PageManager.PageIndex = nPageIndex;
                            if (de.IsColumn)
                            {
                                for (int nRowIndex = 0; nRowIndex < de.PageManager.PageSize; nRowIndex++)
                                {
                                    de.RowIndex = nRowIndex;
                                    de.ErrorsProcessed = false;
                                    bpddm = de.SchemeNode.Control as ABPDDisplayModifier;
                                    if (bpddm != null)
                                    {
                                        bpddm.ABPDDisplayModifier_Remove(Adornments.Error, de, nPageIndex, de.RowIndex);
                                        bpddm.ABPDDisplayModifier_Remove(Adornments.Warning, de, nPageIndex, de.RowIndex);
                                    }
                                }
                            }
                            else
                            {
                                // Paged non-column elements have one row per page, so only row 0
                                // is touched.
                                de.RowIndex = 0;
                                de.ErrorsProcessed = false;
                                bpddm = de.SchemeNode.Control as ABPDDisplayModifier;
                                if (bpddm != null)
                                {
                                    bpddm.ABPDDisplayModifier_Remove(Adornments.Error, de, nPageIndex, de.RowIndex);
                                    bpddm.ABPDDisplayModifier_Remove(Adornments.Warning, de, nPageIndex, de.RowIndex);
                                }
                            }
                        }
                        de.PageManager.PageIndex = nOriginalPageIndex;
                    }
                    else if (de.Count < 1)
                    {
                        // An element with no rows is cleared with page and row -1.
                        de.RowIndex = 0;
                        bpddm = de.SchemeNode.Control as ABPDDisplayModifier;
                        if (bpddm != null)
                        {
                            bpddm.ABPDDisplayModifier_Remove(Adornments.Error, de, -1, -1);
                            bpddm.ABPDDisplayModifier_Remove(Adornments.Warning, de, -1, -1);
                        }
                    }
                    else
                    {
                        for (int nRowIndex = 0; nRowIndex < de.Count; nRowIndex++)
                        {
                            de.RowIndex = nRowIndex;
                            de.ErrorsProcessed = false;
                            bpddm = de.SchemeNode.Control as ABPDDisplayModifier;
                            if (bpddm != null)
                            {
                                // Unpaged rows use page 0 for adornments.
                                bpddm.ABPDDisplayModifier_Remove(Adornments.Error, de, 0, de.RowIndex);
                                bpddm.ABPDDisplayModifier_Remove(Adornments.Warning, de, 0, de.RowIndex);
                            }
                        }
                    }

                }
            }


            // Second pass, per section: clear the header's lists, show its summary, apply
            // bRequiredState, then post every error and warning. Numbering restarts at 1 in each
            // section and counts messages, not elements; one row with two errors followed by
            // another row with one gives #1, #2, #3.
            foreach (ABPDExpander section in abperSections)
            {
                nErrorCount = 0;
                nWarningCount = 0;
                section.SectionHeader.Errors_Clear();
                section.SectionHeader.Warnings_Clear();
                section.SectionHeader.Summary.Visibility = Visibility.Visible;
                bpddm = null;
                section.SectionHeader.RequiredState = bRequiredState;
                foreach (DataElement de in section.SummaryRollCallElements)
                {
                    if (de.IsPaged)
                    {
                        int nOriginalPageIndex = de.PageManager.PageIndex;
                        for (int nPageIndex = 0; nPageIndex < de.PageManager.PageCount; nPageIndex++)
                        {
                            de.PageManager.PageIndex = nPageIndex;
                            if (de.IsColumn)
                            {
                                for (int nRowIndex = 0; nRowIndex < de.PageManager.PageSize; nRowIndex++)
                                {
                                    de.RowIndex = nRowIndex;
                                    // ErrorsProcessed, cleared in the first pass, keeps an element
                                    // row's errors from being posted twice in this pass. Each
                                    // error adorns the element and any associated elements, and
                                    // adds a numbered header entry naming the element by its
                                    // display name.
                                    if (de.HasErrors && !de.ErrorsProcessed)
                                    {
                                        bpddm = de.SchemeNode.Control as ABPDDisplayModifier;
                                        if (bpddm != null)
                                        {
                                            bpddm.ABPDDisplayModifier_Add(Adornments.Error, de, nPageIndex, de.RowIndex);
                                        }

                                        foreach (DataElementError ddmError in de.ErrorMessages_Messages())
                                        {
                                            if (ddmError.AssociatedDataElements != null)
                                            {
                                                foreach (DataElement associatedDE in ddmError.AssociatedDataElements)
                                                {
                                                    bpddm = associatedDE.SchemeNode.Control as ABPDDisplayModifier;
                                                    if (bpddm != null)
                                                    {
                                                        bpddm.ABPDDisplayModifier_Add(Adornments.Error, associatedDE, nPageIndex, de.RowIndex);
                                                    }
                                                }
                                            }
                                            section.SectionHeader.Error_Add("\n #" + (++nErrorCount) + ". " + OperationsPropertiesManager.GetOperationsPropertiesManagerSingleton().GetDataElementDisplayName(de.Key.EncodedKeySegmentType) + " : " + ddmError.Message, de);
                                        }
                                        de.ErrorsProcessed = true;
                                    }
                                    // Warnings are posted every time, without a processed flag,
                                    // and name the element by its Name instead of a display name.
                                    if (de.HasWarnings)
                                    {
                                        bpddm = de.SchemeNode.Control as ABPDDisplayModifier;
                                        if (bpddm != null)
                                        {
                                            bpddm.ABPDDisplayModifier_Add(Adornments.Warning, de, nPageIndex, de.RowIndex);
                                        }

                                        foreach (DataElementWarning ddmWarnings in de.WarningMessages_Messages())
                                        {
                                            if (ddmWarnings.AssociatedDataElements != null)
                                            {
                                                foreach (DataElement associatedDE in ddmWarnings.AssociatedDataElements)
                                                {
                                                    bpddm = associatedDE.SchemeNode.Control as ABPDDisplayModifier;
                                                    if (bpddm != null)
                                                    {
                                                        bpddm.ABPDDisplayModifier_Add(Adornments.Warning, associatedDE, nPageIndex, de.RowIndex);
                                                    }
                                                }
                                            }
                                            section.SectionHeader.Warning_Add("\n #" + (++nWarningCount) + ". " + de.Name + " : " + ddmWarnings.Message, de);
                                        }
                                    }

                                }
                            }
                            else
                            {
                                // Paged non-column elements are posted the same way at the page's
                                // current row.
                                if (de.HasErrors && !de.ErrorsProcessed)
                                {
                                    bpddm = de.SchemeNode.Control as ABPDDisplayModifier;
                                    if (bpddm != null)
                                    {
                                        bpddm.ABPDDisplayModifier_Add(Adornments.Error, de, nPageIndex, de.RowIndex);
                                    }
                                    foreach (DataElementError ddmError in de.ErrorMessages_Messages())
                                    {
                                        if (ddmError.AssociatedDataElements != null)
                                        {
                                            foreach (DataElement associatedDE in ddmError.AssociatedDataElements)
                                            {
                                                bpddm = associatedDE.SchemeNode.Control as ABPDDisplayModifier;
                                                if (bpddm != null)
                                                {
                                                    bpddm.ABPDDisplayModifier_Add(Adornments.Error, associatedDE, nPageIndex, de.RowIndex);
                                                }
                                            }
                                        }
                                        section.SectionHeader.Error_Add("\n #" + (++nErrorCount) + ". " + OperationsPropertiesManager.GetOperationsPropertiesManagerSingleton().GetDataElementDisplayName(de.Key.EncodedKeySegmentType) + " : " + ddmError.Message, de);
                                    }
                                    de.ErrorsProcessed = true;
                                }
                                if (de.HasWarnings)
                                {
                                    bpddm = de.SchemeNode.Control as ABPDDisplayModifier;
                                    if (bpddm != null)
                                    {
                                        bpddm.ABPDDisplayModifier_Add(Adornments.Warning, de, nPageIndex, de.RowIndex);
                                    }
                                    foreach (DataElementWarning ddmWarnings in de.WarningMessages_Messages())
                                    {
                                        if (ddmWarnings.AssociatedDataElements != null)
                                        {
                                            foreach (DataElement associatedDE in ddmWarnings.AssociatedDataElements)
                                            {
                                                bpddm = associatedDE.SchemeNode.Control as ABPDDisplayModifier;
                                                if (bpddm != null)
                                                {
                                                    bpddm.ABPDDisplayModifier_Add(Adornments.Warning, associatedDE, nPageIndex, de.RowIndex);
                                                }
                                            }
                                        }
                                        section.SectionHeader.Warning_Add("\n #" + (++nWarningCount) + ". " + de.Name + " : " + ddmWarnings.Message, de);
                                    }
                                }
                            }
                        }
                        de.PageManager.PageIndex = nOriginalPageIndex;
                    }
                    else
                    {
                        // An element with no rows but with errors is adorned with page and row -1
                        // and posted without the processed flag.
                        if (de.Count < 1 && de.HasErrors)
                        {
                            bpddm = de.SchemeNode.Control as ABPDDisplayModifier;
                            if (bpddm != null)
                            {
                                bpddm.ABPDDisplayModifier_Add(Adornments.Error, de, -1, -1);
                            }
                            foreach (DataElementError ddmError in de.ErrorMessages_Messages())
                            {
                                if (ddmError.AssociatedDataElements != null)
                                {
                                    foreach (DataElement associatedDE in ddmError.AssociatedDataElements)
                                    {
                                        bpddm = associatedDE.SchemeNode.Control as ABPDDisplayModifier;
                                        if (bpddm != null)
                                        {
                                            bpddm.ABPDDisplayModifier_Add(Adornments.Error, associatedDE, -1, -1);
                                        }
                                    }
                                }
                                section.SectionHeader.Error_Add("\n #" + (++nErrorCount) + ". " + OperationsPropertiesManager.GetOperationsPropertiesManagerSingleton().GetDataElementDisplayName(de.Key.EncodedKeySegmentType) + " : " + ddmError.Message, de);
                            }
                        }
                        else
                        {
                            // Rows of unpaged elements are posted with page 0.
                            for (int nRowIndex = 0; nRowIndex < de.Count; nRowIndex++)
                            {
                                de.RowIndex = nRowIndex;
                                if (de.HasErrors && !de.ErrorsProcessed)
                                {
                                    bpddm = de.SchemeNode.Control as ABPDDisplayModifier;
                                    if (bpddm != null)
                                    {
                                        bpddm.ABPDDisplayModifier_Add(Adornments.Error, de, 0, de.RowIndex);
                                    }
                                    foreach (DataElementError ddmError in de.ErrorMessages_Messages())
                                    {
                                        if (ddmError.AssociatedDataElements != null)
                                        {
                                            foreach (DataElement associatedDE in ddmError.AssociatedDataElements)
                                            {
                                                bpddm = associatedDE.SchemeNode.Control as ABPDDisplayModifier;
                                                if (bpddm != null)
                                                {
                                                    bpddm.ABPDDisplayModifier_Add(Adornments.Error, associatedDE, 0, de.RowIndex);
                                                }
                                            }
                                        }
                                        section.SectionHeader.Error_Add("\n #" + (++nErrorCount) + ". " + OperationsPropertiesManager.GetOperationsPropertiesManagerSingleton().GetDataElementDisplayName(de.Key.EncodedKeySegmentType) + " : " + ddmError.Message, de);
                                    }
                                    de.ErrorsProcessed = true;
                                }
                                if (de.HasWarnings)
                                {
                                    bpddm = de.SchemeNode.Control as ABPDDisplayModifier;
                                    if (bpddm != null)
                                    {
                                        bpddm.ABPDDisplayModifier_Add(Adornments.Warning, de, 0, de.RowIndex);
                                    }
                                    foreach (DataElementWarning ddmWarnings in de.WarningMessages_Messages())
                                    {
                                        if (ddmWarnings.AssociatedDataElements != null)
                                        {
                                            foreach (DataElement associatedDE in ddmWarnings.AssociatedDataElements)
                                            {
                                                bpddm = associatedDE.SchemeNode.Control as ABPDDisplayModifier;
                                                if (bpddm != null)
                                                {
                                                    bpddm.ABPDDisplayModifier_Add(Adornments.Warning, associatedDE, 0, de.RowIndex);
                                                }
                                            }
                                        }
                                        section.SectionHeader.Warning_Add("\n #" + (++nWarningCount) + ". " + de.Name + " : " + ddmWarnings.Message, de);
                                    }
                                }

                            }
                        }
                    }
                }
            }
            // Finally, the recipe-text control shows the overall error and warning status.
            bprtv.DisplayErrorWarningStatus();
        }

        /// <summary>
        /// This is where most of the leg work of building a control for data representation happens look here
        /// </summary>
        /// <param name="snParent">Controlling container scheme node.</param>
        /// <param name="tm">Data tag producing this UI artifact.</param>
        /// <param name="tmGroup">Group tag owning this type member.</param>
        /// <param name="bEnabled">Do we enable this control.</param>
        /// <param name="snPredicate">Is anything controlling this enabled?</param>
        /// <param name="bpdgv">Is this an element or a grid column?</param>
        /// <returns>UI artifact for containment in a RWBp2007Level1 derived container.</returns>
        private UIElement Process_FormContent_Element(SchemeNode snParent, TypeMember tm, TypeMember tmGroup, bool bEnabled, SchemeNode snPredicate, ABPDGridControl bpdgv)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            // Flow: find the element for the member, get or make its scheme node and hang it under
            // the parent with its predicate, and resolve any user-defined UI type. Then build the
            // control matching the internal UI type or the carrier's type. Whatever was built
            // becomes the node's control, and members that produce nothing are reported.
            UIElement Return = null;
            TypeUIElement tuicarrier = null;
            TypeDataElement tde_TypeImpl = null;

            Key dkKey = new Key();
            DataElement deTarget = null;
            DataElement deRefTarget = null;
            SchemeNode sn = null;

            // A DataType member uses the element in DOP under its key and reuses that element's
            // existing SchemeNode, so element and control share one node.
            if (tm.DataType != null)
            {
                tde_TypeImpl = otm.GetDataElementType(tm.DataType);
                dkKey.Type = tde_TypeImpl.Type;
                dkKey.DataElementTypeID = tde_TypeImpl.DataElementID;
                dkKey.GroupTypeID = otm.GetGroupType(tmGroup.GroupType).GroupID;
                dkKey.GroupIndex = tmGroup.GroupIndex;
                dkKey.OperationTypeID = DOP.OperationID;
                deTarget = DOP.DataElements[dkKey.EncodedKey];
                sn = deTarget.SchemeNode;
            }
            else if (tm.ReferenceElement != null)
            {
                // Some elements are not bubbled to the data operation (those within set grids)
                //  These guys have to be found by direct relationship in SchemeNode registation
                //  Here, they are found by an alternative means (yuck).
                tde_TypeImpl = otm.GetDataElementType(tm.ReferenceElement);
                dkKey.Type = tde_TypeImpl.Type;
                dkKey.DataElementTypeID = tde_TypeImpl.DataElementID;
                dkKey.GroupTypeID = otm.GetGroupType(tmGroup.GroupType).GroupID;
                dkKey.GroupIndex = tmGroup.GroupIndex;
                dkKey.OperationTypeID = DOP.OperationID;
                // Only deRefTarget is set here; sn stays null, and a new node is made below.
                deRefTarget = DOP.DataElements[dkKey.EncodedKey];
            }

            // Labels, bitmaps and reference elements get a fresh node with this placeholder name,
            // which most branches then replace.
            if (sn == null)
            {
                sn = new SchemeNode();
                sn.Name = "(AllocatedOutsideDOPDE)" + "Element:";
            }
            sn.Parent = snParent;
            sn.Predicate = snPredicate;
            sn.Owner = this;
            snParent.Children.Add(sn);

            // Label and RecipeText user types are handled as internal UI types, so only other user
            // types are looked up as a carrier. A null carrier means there is no user-defined
            // type.
            if (((tm.UITypeUserDefined != null)
                && (tm.UITypeUserDefined != "Label")
                && (tm.UITypeUserDefined != "RecipeText"))
                )
            {
                tuicarrier = otm.GetUIElementType(tm.UITypeUserDefined);
            }

            int nWidth = 0;
            if (tm.UIHeight != null)
            {
                Convert.ToInt32(tm.UIHeight);
            }
            // UIWidth is numeric text; for example, "120" gives 120, while 0 lets the branch's
            // default width of 75 apply.
            if (tm.UIWidth != null)
            {
                nWidth = Convert.ToInt32(tm.UIWidth);
            }

            if (tm.UITypeInternal == TypeUIs.Label)
            {
                Label l = new Label();
                l.Content = tm.Text;
                l.Foreground = ABPDMediaResources.scbLabelForeground;
                Return = new Grid();
                ((Grid)Return).Children.Add(l);
                sn.Type = "Element:Label";
                // Label nodes are named by their trimmed text plus a trailing space.
                sn.Name = tm.Text.Trim() + " ";
                sn.Control = l;
            }
            else if (tm.UITypeInternal == TypeUIs.Bitmap)
            {
                BitmapImage bi = new BitmapImage();
                // The image comes from an embedded PNG named after the member; member "Vessel"
                // gives OperationsUICWPF.Resources.Vessel.png.
                string sBitmapResourceName = "OperationsUICWPF.Resources." + tm.Name + ".png";
                System.IO.Stream tempStream = this.GetType().Assembly.GetManifestResourceStream(sBitmapResourceName);
                bi.BeginInit();
                bi.StreamSource = tempStream;
                bi.EndInit();
                Image img = new Image();
                img.Source = bi;
                img.Width = bi.Width;
                img.Height = bi.Height;
                Return = new Grid();
                ((Grid)Return).Children.Add(img);
                sn.Type = "Element:Bitmap";
                sn.Name = tm.Name;
                sn.Control = img;
            }
            else if (tm.UITypeInternal == TypeUIs.Checkbox)
            {
                sn.Type = "Element:Checkbox:" + tm.Name;
                sn.Name = tm.Text;
                sn.DataElement = deTarget;
                sn.TypeDefinitionData = tde_TypeImpl;
                // Check-box elements get IsToBeValidated set to false, as combo boxes, stream
                // editors and single-list displays do.
                deTarget.IsToBeValidated = false;
                ABPDCheckBox bpct = new ABPDCheckBox(sn);
                Label l = new Label();
                l.Foreground = ABPDMediaResources.scbLabelForeground;
                l.Content = tm.Text;
                bpct.Core.Content = l;
                bpct.IsEnabled = deTarget.AllPredicatesSelected;
                sn.Control = bpct;
                Return = new Grid();
                bpct.Margin = new Thickness(1d, 5d, 1d, 1d);
                ((Grid)Return).Children.Add(bpct);
                // The first input control built becomes the starting focus; later ones leave it
                // unchanged.
                if (null == uieStartingControl)
                {
                    uieStartingControl = bpct.CoreControl;
                }
            }
            else if (tm.UITypeInternal == TypeUIs.RecipeText)
            {
                sn.Type = "Element:RecipeText";
                sn.Name = deTarget.Name;

                // Building the recipe-text element is what sets the form's bprtv field.
                bprtv = new ABPDRecipeTextControl(sn, DOP, this.DynamicListManager, ABPDProjectNamesLocations, this);

                sn.Control = bprtv;
                bprtv.Name = tm.Name;
                Return = new WrapPanel();
                ((WrapPanel)Return).Children.Add(bprtv);
                sn.Control = bprtv;
            }
            else if (tm.UITypeInternal == TypeUIs.FilePath)
            {
                sn.Type = "Element:FilePath";
                sn.Name = deTarget.Name;
                sn.DataEGO = deTarget;
                sn.TypeDefintionUI = tde_TypeImpl;
                // File paths use a fixed 400 by 21 text box, followed by an ABPDFilePath built on
                // that box.
                ABPDTextBox bptControlToShuttle = new ABPDTextBox(sn, false, false);
                bptControlToShuttle.Margin = new Thickness(0);
                bptControlToShuttle.Name = tde_TypeImpl.Name;
                bptControlToShuttle.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                bptControlToShuttle.Width = 400;
                bptControlToShuttle.IsEnabled = deTarget.AllPredicatesSelected;
                bptControlToShuttle.Height = 21;
                sn.Control = bptControlToShuttle;
                StackPanel spStackItUpBaby = new StackPanel();
                spStackItUpBaby.Orientation = Orientation.Horizontal;
                spStackItUpBaby.Children.Add(bptControlToShuttle);
                ABPDFilePath bfp = new ABPDFilePath(bptControlToShuttle);
                spStackItUpBaby.Children.Add(bfp);
                Return = new Grid();
                ((Grid)Return).Children.Add(spStackItUpBaby);
            }
            else if (tm.UITypeInternal == TypeUIs.UtilityLoader)
            {
                // Utility loaders work on the referenced element, so this branch needs a
                // ReferenceElement member; the member's Value is passed to the loader.
                sn.Type = "UtilityLoader";
                sn.DataElement = deRefTarget;
                ABPDUtilityLoader bpul = new ABPDUtilityLoader(sn, tm.Value);
                bpul.Margin = new Thickness(0);
                bpul.Name = tde_TypeImpl.Name;
                bpul.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                sn.Control = bpul;
                bpul.IsEnabled = deRefTarget.AllPredicatesSelected;
                bpul.Height = 21;
                Return = new Grid();
                ((Grid)Return).Children.Add(bpul);
            }
            else if (tm.UITypeInternal == TypeUIs.StreamEditor)
            {
                // Stream editors are text boxes flagged on both the element and the control;
                // MinWidth is the member width, or 75 by default.
                sn.Type = "Element:StreamsEditor:" + tm.DataType;
                // Extract the Data Element, TypeDefinitionData, TypeDefinitionUI
                //   And the Value from the element.
                sn.DataEGO = deTarget;
                sn.TypeDefintionUI = tuicarrier;
                sn.TypeDefinitionData = tde_TypeImpl;
                sn.Name = deTarget.Name;
                deTarget.IsToBeValidated = false;
                deTarget.IsStreamEditor = true;
                ABPDTextBox bpttarget = new ABPDTextBox(sn, false, false);
                sn.Control = bpttarget;
                bpttarget.Margin = new Thickness(1d);
                bpttarget.Name = tm.Name;
                bpttarget.IsStreamsEditor = true;
                if (nWidth > 0)
                {
                    bpttarget.MinWidth = nWidth;
                }
                else
                {
                    bpttarget.MinWidth = 75;
                }
                bpttarget.IsEnabled = deTarget.AllPredicatesSelected;
                bpttarget.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                if (tm.ReadOnly == "true")
                {
                    bpttarget.IsReadOnly = true;
                }
                Return = new Grid();
                ((Grid)Return).Children.Add(bpttarget);
                // Create commands
                foreach (TypeCommand tc in tm.Commands)
                {
                    CommandsProcessor.GetCommandProcessorSingleton().CreateEventFunction(deTarget.Key.GroupTypeID, deTarget.Key.GroupIndex, deTarget, tc, DOP, null);
                }
                // Elements whose AffectsSimulation is "documentation" get a small documentation
                // icon with an explanatory tooltip.
                if (deTarget.AffectsSimulation == "documentation")
                {
                    BitmapImage onlyForDocuments = new BitmapImage();
                    onlyForDocuments.BeginInit();
                    onlyForDocuments.StreamSource = this.GetType().Assembly.GetManifestResourceStream("OperationsUICWPF.Resources.DocumentTiny.bmp");
                    onlyForDocuments.EndInit();
                    Image DocumentFlag = new Image();
                    DocumentFlag.Source = onlyForDocuments;
                    DocumentFlag.Width = onlyForDocuments.Width;
                    DocumentFlag.Height = onlyForDocuments.Height;
                    DocumentFlag.ToolTip = "This field for documentation purposes only.  Not used in simulation.";
                    bpttarget.AddNotificationIcons(DocumentFlag);
                }
                if (null == uieStartingControl)
                {
                    uieStartingControl = bpttarget.CoreControl;
                }
            }
            else if (tm.UITypeInternal == TypeUIs.CopyValues)
            {
                // Copy-values controls also need a ReferenceElement; they are a fixed 150 by 21
                // and indented 20 pixels.
                sn.Type = "CopyValues";
                sn.DataElement = deRefTarget;
                ABPDCopyValues bpcv = new ABPDCopyValues(sn, tm.Value);
                bpcv.Margin = new Thickness(20, 0, 0, 0);
                bpcv.Name = tde_TypeImpl.Name;
                bpcv.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                bpcv.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                sn.Control = bpcv;
                bpcv.IsEnabled = deRefTarget.AllPredicatesSelected;
                bpcv.Height = 21;
                bpcv.Width = 150;
                Return = new Grid();
                ((Grid)Return).Children.Add(bpcv);
            }
            else if ((null != tuicarrier) && (tuicarrier.Type == "PageController"))
            {
                sn.Type = "Element:PageController:" + tuicarrier.Name;
                // Extract the Data Element, TypeDefinitionData, TypeDefinitionUI
                //   And the Value from the element.
                sn.DataEGO = deTarget;
                sn.TypeDefintionUI = tuicarrier;
                sn.TypeDefinitionData = tde_TypeImpl;
                sn.Name = deTarget.Name;

                ABPDPageController bppc;
                // A DataTypeSecond names a second element, found under the same group key, which
                // the page controller is given.
                if (tm.DataTypeSecond != null)
                {
                    TypeDataElement tde_SecondForeignKey = otm.GetDataElementType(tm.DataTypeSecond);
                    Key dkSecondForeignKey = new Key();
                    tde_SecondForeignKey.Type = tde_SecondForeignKey.Type;
                    dkSecondForeignKey.DataElementTypeID = tde_SecondForeignKey.DataElementID;
                    dkSecondForeignKey.GroupTypeID = otm.GetGroupType(tmGroup.GroupType).GroupID;
                    dkSecondForeignKey.GroupIndex = tmGroup.GroupIndex;
                    dkSecondForeignKey.OperationTypeID = DOP.OperationID;
                    dkSecondForeignKey.Type = tde_SecondForeignKey.Type;
                    DataElement deSecondForeignKey = DOP.DataElements[dkSecondForeignKey.EncodedKey];

                    bppc = new ABPDPageController(sn, this.DynamicListManager, deSecondForeignKey);
                }
                else
                {
                    bppc = new ABPDPageController(sn, this.DynamicListManager);
                }
                sn.Control = bppc;
                bppc.Margin = new Thickness(1);
                bppc.Name = tm.Name;
                bppc.IsEnabled = deTarget.AllPredicatesSelected;
                Return = new Grid();
                ((Grid)Return).Children.Add(bppc);
            }
            else if ((null != tuicarrier) && (tuicarrier.Type == "ComboBox"))
            {
                sn.Type = "Element:ComboBox:" + tuicarrier.Name;
                // Extract the Data Element, TypeDefinitionData, TypeDefinitionUI
                //   And the Value from the element.
                sn.DataEGO = deTarget;
                sn.TypeDefintionUI = tuicarrier;
                sn.TypeDefinitionData = tde_TypeImpl;
                sn.Name = deTarget.Name;
                // Combo boxes honour ReadOnly "true" and register the member's commands on the
                // element.
                deTarget.IsToBeValidated = false;
                ABPDComboBox bp_cbTarget = new ABPDComboBox(sn, false, false);
                sn.Control = bp_cbTarget;
                bp_cbTarget.Margin = new Thickness(1d);
                bp_cbTarget.Name = tm.Name;
                bp_cbTarget.IsEnabled = deTarget.AllPredicatesSelected;
                bp_cbTarget.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                if (tm.ReadOnly == "true")
                {
                    bp_cbTarget.IsReadOnly = true;
                }
                Return = new Grid();
                ((Grid)Return).Children.Add(bp_cbTarget);
                // Create commands
                foreach (TypeCommand tc in tm.Commands)
                {
                    CommandsProcessor.GetCommandProcessorSingleton().CreateEventFunction(deTarget.Key.GroupTypeID, deTarget.Key.GroupIndex, deTarget, tc, DOP, null);
                }
                if (deTarget.AffectsSimulation == "documentation")
                {
                    BitmapImage onlyForDocuments = new BitmapImage();
                    onlyForDocuments.BeginInit();
                    onlyForDocuments.StreamSource = this.GetType().Assembly.GetManifestResourceStream("OperationsUICWPF.Resources.DocumentTiny.bmp");
                    onlyForDocuments.EndInit();
                    Image DocumentFlag = new Image();
                    DocumentFlag.Source = onlyForDocuments;
                    DocumentFlag.Width = onlyForDocuments.Width;
                    DocumentFlag.Height = onlyForDocuments.Height;
                    DocumentFlag.ToolTip = "This field for documentation purposes only.  Not used in simulation.";
                    bp_cbTarget.AddNotificationIcons(DocumentFlag);
                }
                if (null == uieStartingControl)
                {
                    uieStartingControl = bp_cbTarget.CoreControl;
                }
            }
            else if ((null != tuicarrier) && (tuicarrier.Type == "ListBox"))
            {
            }
            else if ((null != tuicarrier) && (tuicarrier.Type == "SingleListValueTextboxDisplay"))
            {
                // A single-list display is a text box that is always enabled, whatever the
                // predicates.
                sn.Type = "Element:SingleListValueTextboxDisplay";
                sn.Name = deTarget.Name;
                sn.DataEGO = deTarget;
                sn.TypeDefintionUI = tuicarrier;
                sn.Owner = this;
                deTarget.IsToBeValidated = false;
                ABPDTextBox bpttarget = new ABPDTextBox(sn, false, false);
                bpttarget.Name = tde_TypeImpl.Name;
                bpttarget.IsEnabled = true;
                if (nWidth > 0)
                {
                    bpttarget.Width = nWidth;
                }
                else
                {
                    bpttarget.Width = 75;
                }
                bpttarget.Height = 21;
                bpttarget.IsSingleListValueDisplay = true;
                sn.Control = bpttarget;
                Return = new Grid();
                ((Grid)Return).Children.Add(bpttarget);
                if (null == uieStartingControl)
                {
                    uieStartingControl = bpttarget.CoreControl;
                }
            }
            else if ((null != tuicarrier) && (tuicarrier.Type == "Checkbox"))
            {
                sn.Type = "Element:Checkbox:" + tm.Name;
                sn.Name = tm.Text;
                sn.DataElement = deTarget;
                sn.TypeDefinitionData = tde_TypeImpl;
                deTarget.IsToBeValidated = false;
                ABPDCheckBox bpct = new ABPDCheckBox(sn);
                Label l = new Label();
                l.Foreground = ABPDMediaResources.scbLabelForeground;
                l.Content = tm.Text;
                bpct.Core.Content = l;
                bpct.IsEnabled = deTarget.AllPredicatesSelected;
                sn.Control = bpct;
                Return = new Grid();
                bpct.Margin = new Thickness(1d, 5d, 1d, 1d);
                ((Grid)Return).Children.Add(bpct);
                if (null == uieStartingControl)
                {
                    uieStartingControl = bpct.CoreControl;
                }
            }
            else if ((null == tuicarrier) && (null != tde_TypeImpl))
            {
                sn.Type = "Element:TextBox";
                sn.Name = deTarget.Name;
                sn.DataEGO = deTarget;
                sn.TypeDefintionUI = tde_TypeImpl;
                sn.Owner = this;
                ABPDTextBox bptbTextBox = new ABPDTextBox(sn, false, false);
                bptbTextBox.Name = tde_TypeImpl.Name;
                if (tm.ReadOnly == "true")
                {
                    bptbTextBox.IsReadOnly = true;
                }
                bptbTextBox.IsEnabled = deTarget.AllPredicatesSelected;
                if (nWidth > 0)
                {
                    bptbTextBox.Width = nWidth;
                }
                else
                {
                    bptbTextBox.Width = 75;
                }
                bptbTextBox.Height = 21;
                sn.Control = bptbTextBox;
                Return = new Grid();
                ((Grid)Return).Children.Add(bptbTextBox);
                // Create commands
                foreach (TypeCommand tc in tm.Commands)
                {
                    CommandsProcessor.GetCommandProcessorSingleton().CreateEventFunction(deTarget.Key.GroupTypeID, deTarget.Key.GroupIndex, deTarget, tc, DOP, null);
                }
                if (deTarget.AffectsSimulation == "documentation")
                {
                    BitmapImage onlyForDocuments = new BitmapImage();
                    onlyForDocuments.BeginInit();
                    onlyForDocuments.StreamSource = this.GetType().Assembly.GetManifestResourceStream("OperationsUICWPF.Resources.DocumentTiny.bmp");
                    onlyForDocuments.EndInit();
                    Image DocumentFlag = new Image();
                    DocumentFlag.Source = onlyForDocuments;
                    DocumentFlag.Width = onlyForDocuments.Width;
                    DocumentFlag.Height = onlyForDocuments.Height;
                    DocumentFlag.ToolTip = "This field for documentation purposes only.  Not used in simulation.";
                    bptbTextBox.AddNotificationIcons(DocumentFlag);
                }
                if (null == uieStartingControl)
                {
                    uieStartingControl = bptbTextBox.CoreControl;
                }
            }
            // Members that match no branch, or whose branch builds nothing, leave Return null and
            // are reported as not rendered.
            if (Return == null)
            {
                ErrorReporter.ErrorReporter.ReportError("Operations UI Engine", ErrorLevel.Manageable, "NOT RENDERED : DataType [" + tm.DataType + "] UIType [" + tm.UITypeUserDefined + "]", false, true, true);
            }
            // Whatever a branch set earlier, the node leaves with TypeDefintionUI equal to the
            // carrier (null for internal UI types) and DataEGO equal to deTarget.
            sn.TypeDefintionUI = tuicarrier;
            sn.DataEGO = deTarget;
            // add the SN to the detail registration control so that data recovery control can be known.
            if (null != bpdgv)
            {
                bpdgv.AddAssociatedDetail(sn);
            }
            // Branches that did not set a control fall back to the returned container.
            if (sn.Control == null)
            {
                sn.Control = Return;
            }
            return Return;
        }

        /// <summary>
        /// Adds a stream by name when it does not exist yet. On success it tells the list manager
        /// that the "StreamsEditor" source changed for this DOP; an existing name does nothing.
        /// </summary>
        internal void Form_Perform_StreamsUpdate(string sNewStream)
        {
            abpdcc.LogMethodCall(MethodBase.GetCurrentMethod());
            StreamManager sm = StreamManager.GetStreamManager(DOP);
            if (!sm.Exists(sNewStream))
            {
                if (sm.AddStream(sNewStream))
                {
                    DynamicListManager.SourceDataListUpdateNotification("StreamsEditor", DOP);
                }
            }

        }
    }
}
