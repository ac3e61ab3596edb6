namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Marks that a control can show on a field (drawn by ABPDDisplayAdornamentsServiceHandler).
    /// </summary>
    public enum Adornments
    {
        /// <summary>Error glow; wins over Warning.</summary>
        Error,
        /// <summary>Focus glow of the field being edited.</summary>
        Focus,
        /// <summary>Highlight (focus look), independent of the focus mark.</summary>
        Highlight,
        /// <summary>Pulse on a search hit; wins over Focus.</summary>
        Search,
        /// <summary>Warning glow.</summary>
        Warning
    }
}
