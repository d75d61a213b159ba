namespace TalreLia.utils.bubble
{
    /// <summary>
    /// Height classes of a tutorial bubble (heights in BubbleHeightTypeHelper).
    /// </summary>
    public enum BubbleHeightType
    {
        VERY_TINY,
        TINY,
        NORMAL,
        TALL,
        VERY_SMALL,
        SMALL,
        MEDIUM,
        REGULAR,
        SHORT,
        BIG
    }
}
