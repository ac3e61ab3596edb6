namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Adds and removes the marks (adornments) a control shows for an element. Row -1 means the
    /// whole control.
    /// </summary>
    public interface ABPDDisplayModifier
    {
        /// <summary>Adds mark a for element de at the page and row.</summary>
        void ABPDDisplayModifier_Add(Adornments a, DataElement de, int nPageIndex, int nRowIndex);
        /// <summary>Removes mark a for element de at the page and row.</summary>
        void ABPDDisplayModifier_Remove(Adornments a, DataElement de, int nPageIndex, int nRowIndex);
        /// <summary>Removes every mark for element de at the page and row.</summary>
        void ABPDDisplayModifier_Clear(DataElement de, int nPageIndex, int nRowIndex);
    }
}
