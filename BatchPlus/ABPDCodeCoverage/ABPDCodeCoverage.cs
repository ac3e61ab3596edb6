using System;
using System.Collections.Generic;
using System.Reflection;

namespace BelneLia.ABPDCodeCoverage
{
    /// <summary>
    /// Counts how often the methods of one class run. There is one instance per class, reached
    /// through GetABPDCodeCoverage. Logging is cheap and never throws, because it is called from
    /// property getters and during teardown.
    /// </summary>
    public class ABPDCodeCoverage
    {
        private static Dictionary<Type, ABPDCodeCoverage> dicInstances = new Dictionary<Type, ABPDCodeCoverage>();

        private Dictionary<MethodBase, int> dicCalls = new Dictionary<MethodBase, int>();

        private ABPDCodeCoverage()
        {
        }

        /// <summary>
        /// The instance of class t, created on first use. A null type shares the instance of
        /// object.
        /// </summary>
        public static ABPDCodeCoverage GetABPDCodeCoverage(Type t)
        {
            if (t == null)
            {
                t = typeof(object);
            }
            lock (dicInstances)
            {
                ABPDCodeCoverage abpdcc;
                if (!dicInstances.TryGetValue(t, out abpdcc))
                {
                    abpdcc = new ABPDCodeCoverage();
                    dicInstances.Add(t, abpdcc);
                }
                return abpdcc;
            }
        }

        /// <summary>
        /// Records one call of method mb; a null method is ignored.
        /// </summary>
        public void LogMethodCall(MethodBase mb)
        {
            if (mb == null)
            {
                return;
            }
            lock (dicCalls)
            {
                int nCalls;
                dicCalls.TryGetValue(mb, out nCalls);
                dicCalls[mb] = nCalls + 1;
            }
        }

        /// <summary>
        /// How often method mb was logged (0 if never).
        /// </summary>
        internal int GetCallCount(MethodBase mb)
        {
            lock (dicCalls)
            {
                int nCalls;
                dicCalls.TryGetValue(mb, out nCalls);
                return nCalls;
            }
        }
    }
}
