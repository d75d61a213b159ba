namespace TalreLia.utils.bubble
{
    /// <summary>
    /// How a tutorial bubble is aligned along its anchor view.
    /// </summary>
    public enum BubbleAlignPosition
    {
        WIDE,
        LEFT,
        RIGHT,
        CENTER,
        CENTERED
    }
}
