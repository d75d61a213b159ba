/*
 * These are the broad modes, without the topping split that PreciseTrainingMode makes.
 */
namespace TalreLia.utils
{
    public enum TrainingMode
    {
        FREE_TRAINING,
        TOPPING,
        CLASSIC
    }
}
