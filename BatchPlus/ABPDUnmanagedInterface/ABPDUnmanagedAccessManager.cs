using System.Reflection;

namespace BelneLia.BatchPlus.ABPDUnmanagedInterface
{
    /// <summary>
    /// Tells whether the editor runs inside the unmanaged (native) application.
    /// </summary>
    public static class ABPDUnmanagedAccessManager
    {
        private static readonly bool bUnmanagedHost = Assembly.GetEntryAssembly() == null;

        /// <summary>
        /// True when the process was started by unmanaged code: a native host has no managed
        /// entry assembly.
        /// </summary>
        public static bool IsUnmanagedRuntimeEnvironment
        {
            get
            {
                return bUnmanagedHost;
            }
        }
    }
}
