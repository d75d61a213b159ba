/*
 * Tracks what a spectator sees of one player, namely the best word, the word being entered and the
 * current square. ResetWordValues clears all three together, and subclasses can extend it.
 */
using TalreLia.battle;
using TalreLia.board;
using TalreLia.tools;

namespace TalreLia.connection.clientserver;

public abstract class BaseSpecPlayerInfo {
    protected BaseSpecPlayerInfo(string playerId) {
        this.PlayerId = playerId;
    }

    protected string PlayerId { get; }
    public OnlineWord BestWord { get; set; }
    public OnlineWord CurrentWord { get; set; }
    public SquareMove CurrentSquare { get; set; }

    public virtual void ResetWordValues() {
        this.BestWord = null;
        this.CurrentWord = null;
        this.CurrentSquare = null;
    }
}
