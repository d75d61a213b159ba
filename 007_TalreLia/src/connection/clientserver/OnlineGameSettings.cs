/*
 * Room options common to online modes; the protected constructor means only subclasses create it.
 */
namespace TalreLia.connection.clientserver;

public class OnlineGameSettings
{
    protected OnlineGameSettings(bool isRoomPublic, bool playInTeam)
    {
        IsRoomPublic = isRoomPublic;
        PlayInTeam = playInTeam;
    }

    public bool IsRoomPublic { get; }
    public bool PlayInTeam { get; }
}
