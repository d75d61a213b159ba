namespace TalreLia.utils.bubble
{
    /// <summary>
    /// The game modes a tutorial bubble step belongs to (see BubbleStepHelper).
    /// </summary>
    public enum BubbleType
    {
        FREE_TRAINING,
        CLASSIC_TOPPING,
        TALRELIA_TOPPING,
        CLASSIC
    }
}
