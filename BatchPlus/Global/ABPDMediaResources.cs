using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

/// <summary>
/// Theme resources shared by every control of the editor: brushes, colours, glow effects and
/// glow animations. The objects are created once and stay unfrozen, because callers change them
/// (colours, glow colours, animation settings), and a colour-scheme switch recolours the same
/// objects in place, since the controls keep the references.
/// </summary>
public static class ABPDMediaResources
{
    /// <summary>
    /// The dark-set section header gradients, handed out in turn by GetNextGradientBrush.
    /// </summary>
    private static List<LinearGradientBrush> lstlgbSections = new List<LinearGradientBrush>();
    private static int nNextGradientBrush = 0;

    static ABPDMediaResources()
    {
        dColumnWidth = 100;
        dFontSize = 12;

        gbMainWindowBackground = CreateVerticalGradient();
        lgbGridHeader = CreateVerticalGradient();
        lgbSectionRollover = CreateVerticalGradient();
        lgbSubsectionEnabled = CreateVerticalGradient();
        lgbSubsectionDisabled = CreateVerticalGradient();
        for (int i = 0; i < 4; i++)
        {
            lstlgbSections.Add(CreateVerticalGradient());
        }

        scbBorder = new SolidColorBrush();
        scbBorderHalfOpacity = new SolidColorBrush();
        scbBorderLight = new SolidColorBrush();
        scbBorderLightHalfOpacity = new SolidColorBrush();
        scbWarning = new SolidColorBrush(ColorFromArgb(0xFFF0A030));
        scbGroupboxBorder = new SolidColorBrush();
        scbGroupboxTitle = new SolidColorBrush();
        scbHeaderForeground = new SolidColorBrush();
        scbLabelForeground = new SolidColorBrush();
        scbRecipeTextColor = new SolidColorBrush();
        scbSubHeaderForeground = new SolidColorBrush();
        scbSubHeaderDisabled = new SolidColorBrush();
        scbValueUser = new SolidColorBrush(Colors.Black);
        scbValueDefault = new SolidColorBrush(ColorFromArgb(0xFF707070));

        // Required and error colours stay the same in both schemes: the section header switches
        // scbError and ogbeError between them.
        clrRequired = ColorFromArgb(0xFF9900CC);
        clrError = ColorFromArgb(0xFFE00000);
        scbError = new SolidColorBrush(clrError);

        ogbeError = CreateGlow(clrError, 4);
        ogbeWarning = CreateGlow(ColorFromArgb(0xFFF0A030), 4);
        ogbeFocus = CreateGlow(ColorFromArgb(0xFF3399FF), 4);
        ogbeSearch = CreateGlow(ColorFromArgb(0xFFFFD700), 6);
        ogbeLocateError = CreateGlow(clrError, 6);
        ogbeLocateWarning = CreateGlow(ColorFromArgb(0xFFF0A030), 6);
        ogbeExpandCollapse = CreateGlow(ColorFromArgb(0xFF6593CF), 6);

        // The pulses run once here; ABPDUitlities sets their repeat and Completed handlers.
        daGlowSize = new DoubleAnimation(2, 12, new Duration(TimeSpan.FromSeconds(0.5)));
        daGlowSizeError = new DoubleAnimation(2, 10, new Duration(TimeSpan.FromSeconds(0.25)));
        daGlowSizeWarning = new DoubleAnimation(2, 10, new Duration(TimeSpan.FromSeconds(0.25)));
        // The steady glows breathe slowly for as long as the mark stays.
        daGlowError = new DoubleAnimation(3, 5, new Duration(TimeSpan.FromSeconds(1.5)));
        daGlowError.AutoReverse = true;
        daGlowError.RepeatBehavior = RepeatBehavior.Forever;
        daGlowWarning = new DoubleAnimation(3, 5, new Duration(TimeSpan.FromSeconds(1.5)));
        daGlowWarning.AutoReverse = true;
        daGlowWarning.RepeatBehavior = RepeatBehavior.Forever;

        SelectColorSchemeOne();
    }

    /// <summary>
    /// The active scheme: 1 = default, 2 = alternate. The form stores it as text and restores
    /// the alternate scheme only from "2".
    /// </summary>
    public static int ColorScheme { get; private set; }

    /// <summary>
    /// Recolours every themed brush with the default (blue) scheme.
    /// </summary>
    public static void SelectColorSchemeOne()
    {
        SetGradient(gbMainWindowBackground, 0xFFE4EDF8, 0xFFC6D9F0);
        SetGradient(lgbGridHeader, 0xFFF3F7FC, 0xFFCADDF2);
        SetGradient(lgbSectionRollover, 0xFFFFF6D8, 0xFFFFD87A);
        SetGradient(lgbSubsectionEnabled, 0xFFF7FAFE, 0xFFDCE8F6);
        SetGradient(lgbSubsectionDisabled, 0xFFF2F2F2, 0xFFDADADA);
        SetGradient(lstlgbSections[0], 0xFFE8F1FC, 0xFFB9D2EE);
        SetGradient(lstlgbSections[1], 0xFFEAF4F0, 0xFFBFDCD0);
        SetGradient(lstlgbSections[2], 0xFFF1ECF8, 0xFFD2C6EA);
        SetGradient(lstlgbSections[3], 0xFFFBF1E6, 0xFFEDD3B4);

        scbBorder.Color = ColorFromArgb(0xFF6593CF);
        scbBorderHalfOpacity.Color = ColorFromArgb(0x806593CF);
        scbBorderLight.Color = ColorFromArgb(0xFF9EBBDD);
        scbBorderLightHalfOpacity.Color = ColorFromArgb(0x809EBBDD);
        scbGroupboxBorder.Color = ColorFromArgb(0xFF4A78B5);
        scbGroupboxTitle.Color = ColorFromArgb(0xFF15428B);
        scbHeaderForeground.Color = ColorFromArgb(0xFF15428B);
        scbLabelForeground.Color = ColorFromArgb(0xFF1E395B);
        scbRecipeTextColor.Color = ColorFromArgb(0xFF10253F);
        scbSubHeaderForeground.Color = ColorFromArgb(0xFF15428B);
        scbSubHeaderDisabled.Color = ColorFromArgb(0xFFA0A8B4);

        ColorScheme = 1;
    }

    /// <summary>
    /// Recolours every themed brush with the alternate (graphite) scheme.
    /// </summary>
    public static void SelectColorSchemeTwo()
    {
        SetGradient(gbMainWindowBackground, 0xFFF0F0F0, 0xFFD4D8DC);
        SetGradient(lgbGridHeader, 0xFFFAFAFA, 0xFFD9DEE2);
        SetGradient(lgbSectionRollover, 0xFFEFF8E8, 0xFFC9E4B4);
        SetGradient(lgbSubsectionEnabled, 0xFFFAFAFA, 0xFFE4E7EA);
        SetGradient(lgbSubsectionDisabled, 0xFFF2F2F2, 0xFFDADADA);
        SetGradient(lstlgbSections[0], 0xFFF2F4F6, 0xFFC8CED4);
        SetGradient(lstlgbSections[1], 0xFFEFF6EC, 0xFFC5DDB9);
        SetGradient(lstlgbSections[2], 0xFFF4F1EC, 0xFFDCD2C2);
        SetGradient(lstlgbSections[3], 0xFFEDF3F6, 0xFFBFD3DD);

        scbBorder.Color = ColorFromArgb(0xFF7F8C99);
        scbBorderHalfOpacity.Color = ColorFromArgb(0x807F8C99);
        scbBorderLight.Color = ColorFromArgb(0xFFB4BEC8);
        scbBorderLightHalfOpacity.Color = ColorFromArgb(0x80B4BEC8);
        scbGroupboxBorder.Color = ColorFromArgb(0xFF5F6B78);
        scbGroupboxTitle.Color = ColorFromArgb(0xFF2E3A46);
        scbHeaderForeground.Color = ColorFromArgb(0xFF2E3A46);
        scbLabelForeground.Color = ColorFromArgb(0xFF333333);
        scbRecipeTextColor.Color = ColorFromArgb(0xFF1A1A1A);
        scbSubHeaderForeground.Color = ColorFromArgb(0xFF2E3A46);
        scbSubHeaderDisabled.Color = ColorFromArgb(0xFFA8A8A8);

        ColorScheme = 2;
    }

    /// <summary>
    /// Hands out the section header gradients in turn, starting again after the last one, so
    /// neighbouring sections get different gradients.
    /// </summary>
    public static LinearGradientBrush GetNextGradientBrush()
    {
        LinearGradientBrush lgb = lstlgbSections[nNextGradientBrush];
        nNextGradientBrush = (nNextGradientBrush + 1) % lstlgbSections.Count;
        return lgb;
    }

    /// <summary>
    /// Width of a grid column (cells, headers and the grid's combo editor).
    /// </summary>
    public static double dColumnWidth { get; private set; }

    /// <summary>
    /// Font size of the form's text boxes.
    /// </summary>
    public static double dFontSize { get; private set; }

    /// <summary>
    /// Background of the editor window and its dialogs.
    /// </summary>
    public static GradientBrush gbMainWindowBackground { get; private set; }

    /// <summary>
    /// Background of an enabled grid header and of the add-row button.
    /// </summary>
    public static LinearGradientBrush lgbGridHeader { get; private set; }

    /// <summary>
    /// Background of a section header under the mouse, and of a disabled grid header.
    /// </summary>
    public static LinearGradientBrush lgbSectionRollover { get; private set; }

    /// <summary>
    /// Background of an enabled subsection header.
    /// </summary>
    public static LinearGradientBrush lgbSubsectionEnabled { get; private set; }

    /// <summary>
    /// Background of a disabled subsection header.
    /// </summary>
    public static LinearGradientBrush lgbSubsectionDisabled { get; private set; }

    /// <summary>
    /// General border and line colour.
    /// </summary>
    public static SolidColorBrush scbBorder { get; private set; }

    /// <summary>
    /// The border colour at half opacity, for the inner text and combo boxes.
    /// </summary>
    public static SolidColorBrush scbBorderHalfOpacity { get; private set; }

    /// <summary>
    /// Light border colour of check boxes, radio buttons and group-box chevrons.
    /// </summary>
    public static SolidColorBrush scbBorderLight { get; private set; }

    /// <summary>
    /// The light border colour at half opacity, for page controllers and collapsed groups.
    /// </summary>
    public static SolidColorBrush scbBorderLightHalfOpacity { get; private set; }

    /// <summary>
    /// Error text of the section headers; its colour switches between clrRequired and clrError.
    /// </summary>
    public static SolidColorBrush scbError { get; private set; }

    /// <summary>
    /// Warning text of the section headers.
    /// </summary>
    public static SolidColorBrush scbWarning { get; private set; }

    /// <summary>
    /// Border colour of the group boxes.
    /// </summary>
    public static SolidColorBrush scbGroupboxBorder { get; private set; }

    /// <summary>
    /// Title colour of the group boxes.
    /// </summary>
    public static SolidColorBrush scbGroupboxTitle { get; private set; }

    /// <summary>
    /// Text and lines of the section headers, and the labels of the small dialogs.
    /// </summary>
    public static SolidColorBrush scbHeaderForeground { get; private set; }

    /// <summary>
    /// Text of the form's labels and buttons.
    /// </summary>
    public static SolidColorBrush scbLabelForeground { get; private set; }

    /// <summary>
    /// Colour of the recipe text.
    /// </summary>
    public static SolidColorBrush scbRecipeTextColor { get; private set; }

    /// <summary>
    /// Enabled grid header text, grid lines and the selected-row mark.
    /// </summary>
    public static SolidColorBrush scbSubHeaderForeground { get; private set; }

    /// <summary>
    /// Disabled grid header and label text.
    /// </summary>
    public static SolidColorBrush scbSubHeaderDisabled { get; private set; }

    /// <summary>
    /// Text colour of values the user entered or the project loaded.
    /// </summary>
    public static SolidColorBrush scbValueUser { get; private set; }

    /// <summary>
    /// Text colour of default values.
    /// </summary>
    public static SolidColorBrush scbValueDefault { get; private set; }

    /// <summary>
    /// Colour of the "Required" wording and glow.
    /// </summary>
    public static Color clrRequired { get; private set; }

    /// <summary>
    /// Colour of the "Error" wording and glow.
    /// </summary>
    public static Color clrError { get; private set; }

    /// <summary>
    /// Steady glow of a field with an error.
    /// </summary>
    public static DropShadowEffect ogbeError { get; private set; }

    /// <summary>
    /// Steady glow of a field with a warning.
    /// </summary>
    public static DropShadowEffect ogbeWarning { get; private set; }

    /// <summary>
    /// Glow of the focused or highlighted field.
    /// </summary>
    public static DropShadowEffect ogbeFocus { get; private set; }

    /// <summary>
    /// Pulse on a search hit.
    /// </summary>
    public static DropShadowEffect ogbeSearch { get; private set; }

    /// <summary>
    /// Pulse on the error found by F7/F8.
    /// </summary>
    public static DropShadowEffect ogbeLocateError { get; private set; }

    /// <summary>
    /// Pulse on a located warning.
    /// </summary>
    public static DropShadowEffect ogbeLocateWarning { get; private set; }

    /// <summary>
    /// Pulse while a group expands or collapses.
    /// </summary>
    public static DropShadowEffect ogbeExpandCollapse { get; private set; }

    /// <summary>
    /// Glow-size pulse of search hits and expanding groups.
    /// </summary>
    public static DoubleAnimation daGlowSize { get; private set; }

    /// <summary>
    /// Glow-size pulse of a located error.
    /// </summary>
    public static DoubleAnimation daGlowSizeError { get; private set; }

    /// <summary>
    /// Glow-size pulse of a located warning.
    /// </summary>
    public static DoubleAnimation daGlowSizeWarning { get; private set; }

    /// <summary>
    /// Slow, endless glow-size change of the steady error glow.
    /// </summary>
    public static DoubleAnimation daGlowError { get; private set; }

    /// <summary>
    /// Slow, endless glow-size change of the steady warning glow.
    /// </summary>
    public static DoubleAnimation daGlowWarning { get; private set; }

    private static Color ColorFromArgb(uint uArgb)
    {
        return Color.FromArgb((byte)(uArgb >> 24), (byte)(uArgb >> 16), (byte)(uArgb >> 8), (byte)uArgb);
    }

    /// <summary>
    /// A top-to-bottom gradient with two stops, coloured later by the scheme.
    /// </summary>
    private static LinearGradientBrush CreateVerticalGradient()
    {
        LinearGradientBrush lgb = new LinearGradientBrush();
        lgb.StartPoint = new Point(0, 0);
        lgb.EndPoint = new Point(0, 1);
        lgb.GradientStops.Add(new GradientStop(Colors.White, 0));
        lgb.GradientStops.Add(new GradientStop(Colors.White, 1));
        return lgb;
    }

    private static void SetGradient(GradientBrush gb, uint uTop, uint uBottom)
    {
        gb.GradientStops[0].Color = ColorFromArgb(uTop);
        gb.GradientStops[1].Color = ColorFromArgb(uBottom);
    }

    /// <summary>
    /// A glow around an element: a shadow with no offset, whose blur radius is the glow size.
    /// </summary>
    private static DropShadowEffect CreateGlow(Color clr, double dSize)
    {
        DropShadowEffect ogbe = new DropShadowEffect();
        ogbe.Color = clr;
        ogbe.ShadowDepth = 0;
        ogbe.BlurRadius = dSize;
        ogbe.Opacity = 0.8;
        return ogbe;
    }
}
