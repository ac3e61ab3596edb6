using System.Collections.Generic;
using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.Operations.Commands
{
    /// <summary>
    /// Validation command for subsections; the copy/move dialog uses its helper that lists the
    /// elements of a subsection.
    /// </summary>
    public class InputValidateOnlyPreviousSubSectionHasValue
    {
        /// <summary>
        /// Returns the data elements under a subsection node: its children's elements, depth first
        /// in child order, each element once (radio choices share one element). The node's own
        /// element (the subsection selector) is not included. A new list on every call, so two
        /// subsections of the same shape give lists that match by position.
        /// </summary>
        public static List<DataElement> GetDataElementInSection(SchemeNode snSection)
        {
            List<DataElement> lstElements = new List<DataElement>();
            if (snSection != null)
            {
                AddChildElements(snSection, lstElements);
            }
            return lstElements;
        }

        /// <summary>
        /// Adds the elements of sn's children and their descendants to lstElements.
        /// </summary>
        private static void AddChildElements(SchemeNode sn, List<DataElement> lstElements)
        {
            if (sn.Children == null)
            {
                return;
            }
            foreach (SchemeNode snChild in sn.Children)
            {
                DataElement de = snChild.DataElement;
                if (de != null && !lstElements.Contains(de))
                {
                    lstElements.Add(de);
                }
                AddChildElements(snChild, lstElements);
            }
        }
    }
}
