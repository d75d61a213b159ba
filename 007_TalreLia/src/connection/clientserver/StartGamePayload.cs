/*
 * Has the same data and JSON shape as PersistentGamePlayersInfosPayload, a game_players_infos
 * list, and adds nothing: both constructors pass straight to the base.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class StartGamePayload : PersistentGamePlayersInfosPayload
{
    public StartGamePayload(IEnumerable<PersistentPlayerInfo> persistentGamePlayersInfos) : base(
        persistentGamePlayersInfos)
    {
    }

    [JsonConstructor]
    public StartGamePayload(string payloadJson) : base(payloadJson)
    {
    }
}
