namespace TalreLia.utils
{
    /// <summary>
    /// TrainingMode with the topping split by its ToppingMode.
    /// </summary>
    public enum PreciseTrainingMode
    {
        FREE_TRAINING,
        TALRELIA_TOPPING,
        CLASSIC_TOPPING,
        CLASSIC
    }
}
