using System.Collections.Generic;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// The data group a data element belongs to.
    /// </summary>
    public class DataGroup
    {
        private List<DataElement> lstDataElements = new List<DataElement>();

        public DataGroup(int nGroupID, string sName)
        {
            GroupID = nGroupID;
            Name = sName;
        }

        public int GroupID { get; private set; }

        public string Name { get; private set; }

        public IEnumerable<DataElement> DataElements
        {
            get
            {
                return lstDataElements;
            }
        }

        /// <summary>
        /// Adds the element to the group and makes the group the element's DataGroup.
        /// </summary>
        public void Add(DataElement de)
        {
            lstDataElements.Add(de);
            de.DataGroup = this;
        }
    }
}
