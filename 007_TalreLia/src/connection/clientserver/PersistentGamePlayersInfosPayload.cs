/*
 * Carries the persistent infos of a game's players under game_players_infos, the same key
 * JoinRoomPayload uses. StartGamePayload reuses it unchanged, and PayloadHelper builds it for
 * UPDATE_PERSISTENT_PLAYERS_INFOS.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class PersistentGamePlayersInfosPayload : Payload
{
    private const string GAME_PLAYERS_INFOS = "game_players_infos";

    [Newtonsoft.Json.JsonPropertyAttribute(GAME_PLAYERS_INFOS)]
    public IEnumerable<PersistentPlayerInfo> PersistentGamePlayersInfos { get; set; }

    public PersistentGamePlayersInfosPayload(IEnumerable<PersistentPlayerInfo> persistentGamePlayersInfos)
    {
        this.PersistentGamePlayersInfos = persistentGamePlayersInfos;
    }

    [Newtonsoft.Json.JsonConstructorAttribute]
    public PersistentGamePlayersInfosPayload(string payloadJson)
    {
        JObject jObject = JObject.Parse(payloadJson);
        // A missing key fails because ToObject runs on a null token.
        this.PersistentGamePlayersInfos = jObject[GAME_PLAYERS_INFOS].ToObject<IEnumerable<PersistentPlayerInfo>>();
    }
}
