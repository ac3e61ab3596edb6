using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.Operations.Commands;

namespace BelneLia.BatchPlus.Types
{
    public enum TypeUIs
    {
        None,
        CopyMoveDeleteSubsection,
        MultipleTabGroup,
        RadioButton,
        CommentLine,
        Comments,
        EditableGrid,
        Label,
        Bitmap,
        Checkbox,
        RecipeText,
        FilePath,
        UtilityLoader,
        StreamEditor,
        CopyValues
    }
}
