using System.Collections;

namespace TalreLia.utils
{
    /// <summary>
    /// A game's stored rounds, whatever their kind, enumerated in play order.
    /// </summary>
    public interface IBaseMovesHistory : IEnumerable
    {
        int Count { get; }

        bool IsEmpty { get; }
    }
}
