namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Built-in user-interface kinds of type-definition members, sets and subsections. None is a
    /// plain field whose control follows from its data element.
    /// </summary>
    public enum TypeUIs
    {
        /// <summary>No built-in kind.</summary>
        None,
        /// <summary>Subsection area with a "Copy/Move Section" button.</summary>
        CopyMoveDeleteSubsection,
        /// <summary>Choice between groups shown as radio tabs.</summary>
        MultipleTabGroup,
        /// <summary>One radio choice.</summary>
        RadioButton,
        /// <summary>Set of standard statements (no visible control).</summary>
        CommentLine,
        /// <summary>Rich comments editor.</summary>
        Comments,
        /// <summary>Editable grid.</summary>
        EditableGrid,
        /// <summary>Static label.</summary>
        Label,
        /// <summary>Embedded picture.</summary>
        Bitmap,
        /// <summary>Check box.</summary>
        Checkbox,
        /// <summary>Recipe text viewer.</summary>
        RecipeText,
        /// <summary>Text box with a browse button.</summary>
        FilePath,
        /// <summary>Button that loads a utility's values.</summary>
        UtilityLoader,
        /// <summary>Stream name box that opens the streams editor.</summary>
        StreamEditor,
        /// <summary>Button that copies values to the next row, page or section.</summary>
        CopyValues
    }
}
