namespace TalreLia.utils
{
    /// <summary>
    /// The stored results of one training mode, whatever the mode (TrainingPage stores them as
    /// they are).
    /// </summary>
    public interface IGameResults
    {
    }
}
