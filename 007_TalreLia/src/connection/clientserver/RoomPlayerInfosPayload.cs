/*
 * Wraps a list of RoomPlayerInfo entries under the "infos_key" JSON key. The payload is built from
 * a list or parsed from a payload string, and each entry is then read through its own property
 * mappings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace TalreLia.connection.clientserver
{

    [System.Serializable]
    public class RoomPlayerInfosPayload<Op> : Payload where Op : OnlinePlayer
    {

        private const string ROOM_PLAYER_INFOS_KEY = "infos_key";

        public RoomPlayerInfosPayload(List<RoomPlayerInfo<Op>> roomPlayerInfos)
        {
            RoomPlayerInfos = roomPlayerInfos;
        }

        [JsonConstructor]
        public RoomPlayerInfosPayload(string payloadJson)
        {
            JObject jsonObject = JObject.Parse(payloadJson);
            // A missing key gives a null token, and calling ToObject on it throws.
            RoomPlayerInfos = jsonObject[ROOM_PLAYER_INFOS_KEY].ToObject<List<RoomPlayerInfo<Op>>>();
        }

        [JsonProperty(PropertyName = ROOM_PLAYER_INFOS_KEY)]
        public List<RoomPlayerInfo<Op>> RoomPlayerInfos { get; set; }

    }
}
