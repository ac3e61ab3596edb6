// Stand-in for the third-party ribbon library: kinds of quick-access placeholder targets.
namespace Infragistics.Windows.Ribbon
{
    /// <summary>
    /// What a quick-access placeholder stands for.
    /// </summary>
    public enum QatPlaceholderToolType
    {
        /// <summary>A tool, found by its Id.</summary>
        Tool
    }
}
