/*
 * Holds the classic form of the connection-ok message, which is the base connection fields plus
 * the player's DG list and the id of a live match in progress. It can be built from values for
 * sending, or parsed from a received JSON body after the base constructor has read the shared
 * fields.
 */
using System.Collections.Generic;
using TalreLia.connection.clientserver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Classic.connection
{
    public class ClassicPlayerConnectionOkPayload : PlayerConnectedPayload<ClassicOnlinePlayer>
    {
        private const string DG_LIST_KEY = "dg_list";
        private const string LIVE_MATCH_IN_PROGRESS_ID_KEY = "live_match_in_progress_id";

        public ClassicPlayerConnectionOkPayload(
            List<ClassicOnlinePlayer> players,
            System.Collections.Generic.IEnumerable<ClassicDgSimpleInfo> dgList,
            string liveMatchInProgressRoomId,
            bool isMatchEnabled,
            bool isRankedMatchEnabled,
            bool isRennetoServerInMaintenance,
            string infoMessage
        ) : base(players, isMatchEnabled, isRankedMatchEnabled, isRennetoServerInMaintenance, infoMessage)
        {
            DgList = dgList;
            LiveMatchInProgressRoomId = liveMatchInProgressRoomId;
        }

        [JsonConstructor]
        public ClassicPlayerConnectionOkPayload(string payloadJson) : base(payloadJson)
        {
            JObject payloadObj = JObject.Parse(payloadJson);
            // The dg_list key is required, because an absent key yields a null token and the
            // ToObject call on it throws.
            DgList = payloadObj[DG_LIST_KEY].ToObject<System.Collections.Generic.IEnumerable<ClassicDgSimpleInfo>>();
            // An absent or JSON-null id comes back as null and does not throw.
            LiveMatchInProgressRoomId = (string)payloadObj[LIVE_MATCH_IN_PROGRESS_ID_KEY];
        }

        [JsonProperty(DG_LIST_KEY)]
        public System.Collections.Generic.IEnumerable<ClassicDgSimpleInfo> DgList { get; set; }

        [JsonProperty(LIVE_MATCH_IN_PROGRESS_ID_KEY)]
        public string LiveMatchInProgressRoomId { get; set; }
    }
}
