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
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.Operations.Commands;

public static class ABPDMediaResources
{
    public static int ColorScheme { get; }
    public static void SelectColorSchemeOne() { throw null; }
    public static void SelectColorSchemeTwo() { throw null; }
    public static LinearGradientBrush GetNextGradientBrush() { throw null; }
    public static double dColumnWidth { get; }
    public static double dFontSize { get; }
    public static GradientBrush gbMainWindowBackground { get; }
    public static LinearGradientBrush lgbGridHeader { get; }
    public static LinearGradientBrush lgbSectionRollover { get; }
    public static LinearGradientBrush lgbSubsectionEnabled { get; }
    public static LinearGradientBrush lgbSubsectionDisabled { get; }
    public static SolidColorBrush scbBorder { get; }
    public static SolidColorBrush scbBorderHalfOpacity { get; }
    public static SolidColorBrush scbBorderLight { get; }
    public static SolidColorBrush scbBorderLightHalfOpacity { get; }
    public static SolidColorBrush scbError { get; }
    public static SolidColorBrush scbWarning { get; }
    public static SolidColorBrush scbGroupboxBorder { get; }
    public static SolidColorBrush scbGroupboxTitle { get; }
    public static SolidColorBrush scbHeaderForeground { get; }
    public static SolidColorBrush scbLabelForeground { get; }
    public static SolidColorBrush scbRecipeTextColor { get; }
    public static SolidColorBrush scbSubHeaderForeground { get; }
    public static SolidColorBrush scbSubHeaderDisabled { get; }
    public static SolidColorBrush scbValueUser { get; }
    public static SolidColorBrush scbValueDefault { get; }
    public static Color clrRequired { get; }
    public static Color clrError { get; }
    public static OuterGlowBitmapEffect ogbeError { get; }
    public static OuterGlowBitmapEffect ogbeWarning { get; }
    public static OuterGlowBitmapEffect ogbeFocus { get; }
    public static OuterGlowBitmapEffect ogbeSearch { get; }
    public static OuterGlowBitmapEffect ogbeLocateError { get; }
    public static OuterGlowBitmapEffect ogbeLocateWarning { get; }
    public static OuterGlowBitmapEffect ogbeExpandCollapse { get; }
    public static DoubleAnimation daGlowSize { get; }
    public static DoubleAnimation daGlowSizeError { get; }
    public static DoubleAnimation daGlowSizeWarning { get; }
    public static DoubleAnimation daGlowError { get; }
    public static DoubleAnimation daGlowWarning { get; }
}
