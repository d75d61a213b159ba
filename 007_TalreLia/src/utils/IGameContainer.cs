using TalreLia.game;

namespace TalreLia.utils
{
    /// <summary>
    /// The settings of a game to begin, whatever its time settings type (see GameContainer).
    /// </summary>
    public interface IGameContainer
    {
        GameSettings GameSettings { get; }
        bool? IsJokerGame { get; }
        int OdsNum { get; }
    }
}
