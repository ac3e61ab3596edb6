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
    public enum BatchRanges
    {
        NotUsed = 1,
        ReferenceRange = 2,
        NeverLessThan = 3,
        PlusMinusPercentage = 4,
        PlusMinusAbsolutes = 5,
        NotMoreThanReference = 6,
        NotLessThanReference = 7,
        Positive = 8,
        NonPositive = 9,
        Negative = 10
    }
}
