using System.Globalization;
using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.DataAccessLayer
{
    /// <summary>
    /// Maps between list entries and the rows of data elements.
    /// </summary>
    public static class TransformationManager
    {
        /// <summary>
        /// The row of the comment elements (type, text, RTF share their rows) that holds the comment of
        /// that type: the row whose type element holds the type ID. When no row does, one is appended
        /// to each of the elements and the type ID is written into the new row of the type element.
        /// </summary>
        public static int GetCommentRowIndex(DataElement deType, int nCommentTypeID)
        {
            string sCommentTypeID = nCommentTypeID.ToString(CultureInfo.InvariantCulture);
            for (int nRow = 0; nRow < deType.Count; nRow++)
            {
                deType.RowIndex = nRow;
                if (deType.Value == sCommentTypeID)
                {
                    return nRow;
                }
            }

            int nNewRow = deType.Count;
            // An element that shares its rows may already have got the new row from another's Add.
            foreach (DataElement de in deType.AssociatedElements)
            {
                if (de.Count <= nNewRow)
                {
                    de.Add();
                }
            }
            if (deType.Count <= nNewRow)
            {
                deType.Add();
            }
            deType.RowIndex = nNewRow;
            deType.Value = sCommentTypeID;
            return nNewRow;
        }
    }
}
