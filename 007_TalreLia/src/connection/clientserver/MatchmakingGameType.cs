/*
 * Matchmaking choice among normal games, original games, or indifferent.
 */
namespace TalreLia.connection.clientserver
{
    public enum MatchmakingGameType
    {
        NORMAL, ORIGINAL, INDIFFERENT
    }
}
