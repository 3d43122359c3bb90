namespace InvRibbonUIResources
{
    /// <summary>
    /// Where the ribbon is docked in the main window.
    /// </summary>
    public enum RibbonDockPosition
    {
        Top,
        Bottom
    }

    /// <summary>
    /// Whether the docked ribbon is shown in full or minimized.
    /// </summary>
    public enum RibbonDockState
    {
        Full,
        Minimized
    }
}
