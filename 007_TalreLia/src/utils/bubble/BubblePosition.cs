namespace TalreLia.utils.bubble
{
    /// <summary>
    /// Where a tutorial bubble stands relative to its anchor view.
    /// </summary>
    public enum BubblePosition
    {
        ABOVE,
        BELOW,
        LEFT,
        RIGHT_OPPOSITE,
        XCENTERED_BELOW
    }
}
