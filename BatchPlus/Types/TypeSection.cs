using System.Collections.Generic;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Definition of a form section: its kind (ModelValues, AncillaryInformation, Emissions,
    /// Documentation, Costing, Scheduling; anything else is the recipe text section), its groups and
    /// group sets, and its subsections.
    /// </summary>
    public class TypeSection
    {
        internal List<TypeMember> lstMembers = new List<TypeMember>();
        private List<TypeSubsection> lstSubsections = new List<TypeSubsection>();

        public string Type { get; internal set; }
        public string Name { get; internal set; }
        public IEnumerable<TypeMember> Members { get { return lstMembers; } }
        public List<TypeSubsection> Subsections { get { return lstSubsections; } }
    }
}
