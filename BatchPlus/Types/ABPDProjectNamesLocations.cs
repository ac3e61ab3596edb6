using System.IO;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Names the files of a project: a project is a folder holding Project.xml (the project data) and
    /// Settings.xml (the editor settings). The language database is the one shipped beside this
    /// assembly.
    /// </summary>
    public class ABPDProjectNamesLocations
    {
        public ABPDProjectNamesLocations(string sProjectFolder)
        {
            ProjectFolder = sProjectFolder;
        }

        /// <summary>
        /// The project folder; per-project singletons are keyed by it.
        /// </summary>
        public string ProjectFolder { get; private set; }

        public string FullPathProjectDatabase
        {
            get { return Path.Combine(ProjectFolder, "Project.xml"); }
        }

        public string FullPathSettings
        {
            get { return Path.Combine(ProjectFolder, "Settings.xml"); }
        }

        public string FullPathLanguageDatabase
        {
            get { return StaticListDataManager.ShippedLanguageDatabase; }
        }
    }
}
