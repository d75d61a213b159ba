namespace TalreLia.utils
{
    /// <summary>
    /// A game's stored rounds, whatever their kind.
    /// </summary>
    public interface IBaseMovesHistory
    {
        int Count { get; }
    }
}
