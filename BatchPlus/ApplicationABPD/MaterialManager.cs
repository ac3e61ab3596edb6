using System.Collections.Generic;
using BelneLia.BatchPlus.DataAccessLayer;

namespace BelneLia.BatchPlus.ApplicationABPD
{
    /// <summary>
    /// Material helper of a project (one per project). The editor only keeps it.
    /// </summary>
    public class MaterialManager
    {
        private static Dictionary<Project, MaterialManager> dicManagers = new Dictionary<Project, MaterialManager>();

        /// <summary>
        /// Returns the material manager of the project.
        /// </summary>
        public static MaterialManager GetMaterialManager(Project project)
        {
            MaterialManager mm;
            if (!dicManagers.TryGetValue(project, out mm))
            {
                mm = new MaterialManager();
                dicManagers[project] = mm;
            }
            return mm;
        }
    }
}
