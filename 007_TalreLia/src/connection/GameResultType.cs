/*
 * Possible outcomes of a game: won, lost or draw.
 */
namespace TalreLia.connection
{
    public enum GameResultType
    {
        WON, LOST, DRAW
    }
}
