using System;

namespace BelneLia.BatchPlus.ResourceDialogs
{
    /// <summary>
    /// Thrown when equipment is edited in a project that has no facility yet.
    /// </summary>
    public class ABPDInsufficientFacilities : Exception
    {
        public ABPDInsufficientFacilities()
            : base("A facility must first be created prior to working with equipment.")
        {
        }
    }
}
