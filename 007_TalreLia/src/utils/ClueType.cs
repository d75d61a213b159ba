namespace TalreLia.utils
{
    /// <summary>
    /// Clues a topping player can reveal about the top word.
    /// </summary>
    public enum ClueType
    {
        POINTS,
        POSITION,
        DIRECTION,
        LENGTH
    }
}
