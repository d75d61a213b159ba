/*
 * Defines the classic payload bodies for DG invitations, DG state updates and match and player
 * identification. Each class has a constructor from values, used for sending, and a constructor
 * from a JSON string. The string constructor first lets its base class read the inherited keys,
 * then parses the same string again for its own keys. The key constants also serve as the
 * JsonProperty names, so serialising an instance writes the same keys that the string constructor
 * reads. Subclasses extend one another, so a subclass body holds all of its ancestors' keys as
 * well as its own.
 */
using System;
using System.Collections.Generic;
using TalreLia.connection.clientserver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Classic.connection.serverbackup;
using Classic.game;

namespace Classic.connection
{
    [Serializable]
    // @WARNING: Payload valide aussi pour DG
    public class InvitationDgDeclinedPayload : MatchIdPayload
    {
        public const string TO_INVITER_KEY = "to_inviter";

        public InvitationDgDeclinedPayload(int matchId, bool toInviter) : base(matchId)
        {
            ToInviter = toInviter;
        }

        [JsonConstructor]
        public InvitationDgDeclinedPayload(string payloadJson) : base(payloadJson)
        {
            JObject payloadObj = JObject.Parse(payloadJson);
            // to_inviter is required and must be boolean, because the explicit bool cast throws on
            // an absent key.
            ToInviter = (bool)payloadObj[TO_INVITER_KEY];
        }

        [JsonProperty(TO_INVITER_KEY)]
        public bool ToInviter { get; set; }
    }

    [Serializable]
    public class ClassicPlayerAndDgInfoPayload : OnlinePlayerPayload<ClassicOnlinePlayer>
    {
        public const string DG_INFO_KEY = "dg_info";

        public ClassicPlayerAndDgInfoPayload(ClassicOnlinePlayer gamePlayer, ClassicDgSimpleInfo dgInfo) : base(gamePlayer)
        {
            DgInfo = dgInfo;
        }

        [JsonConstructor]
        public ClassicPlayerAndDgInfoPayload(string payloadJson) : base(payloadJson)
        {
            JObject payloadObj = JObject.Parse(payloadJson);
            // dg_info is required, because ToObject on the null token from an absent key throws.
            DgInfo = payloadObj[DG_INFO_KEY].ToObject<ClassicDgSimpleInfo>();
        }

        [JsonProperty(DG_INFO_KEY)]
        public ClassicDgSimpleInfo DgInfo { get; set; }
    }

    [Serializable]
    public class DgInfoPayload : Payload
    {
        public const string DG_INFO_KEY = "dg_info";

        public DgInfoPayload(ClassicDgSimpleInfo dgInfo)
        {
            DgInfo = dgInfo;
        }

        [JsonConstructor]
        public DgInfoPayload(string payloadJson)
        {
            JObject payloadObj = JObject.Parse(payloadJson);
            DgInfo = payloadObj[DG_INFO_KEY].ToObject<ClassicDgSimpleInfo>();
        }

        [JsonProperty(DG_INFO_KEY)]
        public ClassicDgSimpleInfo DgInfo { get; set; }
    }

    [Serializable]
    public class ClassicDgUpdatePayload : MatchIdPayload
    {
        public const string SCORES_KEY = "scores";
        public const string PLAYER_TURN_INDEX_KEY = "turn_index";
        public const string MATCH_STATE_KEY = "state";
        public const string FORFEIT_PLAYER_ID_KEY = "forfeit_player";

        public ClassicDgUpdatePayload(
            int matchId,
            int playerTurnIndex,
            List<int> scores,
            MatchState? state,
            string forfeitPlayerId = null
        ) : base(matchId)
        {
            PlayerTurnIndex = playerTurnIndex;
            Scores = scores;
            State = state;
            ForfeitPlayerId = forfeitPlayerId;
        }

        [JsonConstructor]
        public ClassicDgUpdatePayload(string payloadJson) : base(payloadJson)
        {
            JObject payloadObj = JObject.Parse(payloadJson);
            // turn_index is required, because the int cast throws when the key is absent.
            PlayerTurnIndex = (int)payloadObj[PLAYER_TURN_INDEX_KEY];
            // scores is read as a list with one int per player, and the key is required for the
            // same reason.
            Scores = payloadObj[SCORES_KEY].ToObject<List<int>>();
            // State is nullable, so a JSON null under state gives null. The key itself must still
            // exist, since ToObject is called on its token.
            State = payloadObj[MATCH_STATE_KEY].ToObject<MatchState?>();
            // A missing or null forfeit_player gives null, which is also the value constructor's
            // default.
            ForfeitPlayerId = (string)payloadObj[FORFEIT_PLAYER_ID_KEY];
        }

        [JsonProperty(PLAYER_TURN_INDEX_KEY)]
        public int PlayerTurnIndex { get; set; }
        [JsonProperty(SCORES_KEY)]
        public List<int> Scores { get; set; }
        [JsonProperty(MATCH_STATE_KEY)]
        public MatchState? State { get; set; }

        [JsonProperty(FORFEIT_PLAYER_ID_KEY)]
        public string ForfeitPlayerId { get; set; }
    }

    [Serializable]
    public class ClassicMatchmakingDgUpdatePayload : ClassicDgUpdatePayload
    {
        public const string OPPONENT_ID_KEY = "opp_id";
        public const string OPPONENT_NAME_KEY = "opp_name";

        /// <summary>
        /// The non-nullable state converts implicitly to the base's nullable one. No forfeit player
        /// is passed, so ForfeitPlayerId stays null for updates built here.
        /// </summary>
        public ClassicMatchmakingDgUpdatePayload(
            int matchId,
            int playerTurnIndex,
            List<int> scores,
            MatchState state,
            string opponentId,
            string opponentName
        ) : base(matchId, playerTurnIndex, scores, state)
        {
            OpponentId = opponentId;
            OpponentName = opponentName;
        }

        [JsonConstructor]
        public ClassicMatchmakingDgUpdatePayload(string payloadJson) : base(payloadJson)
        {
            JObject payloadObj = JObject.Parse(payloadJson);
            // ToObject is called on the token here, not a string cast, so opp_id and opp_name must
            // be present even when their values are JSON null.
            OpponentId = payloadObj[OPPONENT_ID_KEY].ToObject<string>();
            OpponentName = payloadObj[OPPONENT_NAME_KEY].ToObject<string>();
        }

        [JsonProperty(OPPONENT_ID_KEY)]
        public string OpponentId { get; set; }
        [JsonProperty(OPPONENT_NAME_KEY)]
        public string OpponentName { get; set; }
    }

    [Serializable]
    public class MatchIdAndPlayerIdPayload : MatchIdPayload
    {
        public const string PLAYER_ID_KEY = "player_id";

        public MatchIdAndPlayerIdPayload(int matchId, string playerId) : base(matchId)
        {
            PlayerId = playerId;
        }

        [JsonConstructor]
        public MatchIdAndPlayerIdPayload(string payloadJson) : base(payloadJson)
        {
            JObject payloadObj = JObject.Parse(payloadJson);
            // player_id may be absent, in which case the string cast yields null.
            PlayerId = (string)payloadObj[PLAYER_ID_KEY];
        }

        [JsonProperty(PLAYER_ID_KEY)]
        public string PlayerId { get; set; }
    }

    [Serializable]
    public class MatchIdPlayerIdAndIndexPayload : MatchIdAndPlayerIdPayload
    {
        public const string PLAYER_INDEX_KEY = "player_index";

        public MatchIdPlayerIdAndIndexPayload(int matchId, string playerId, int playerIndex) : base(matchId, playerId)
        {
            PlayerIndex = playerIndex;
        }

        [JsonConstructor]
        public MatchIdPlayerIdAndIndexPayload(string payloadJson) : base(payloadJson)
        {
            JObject payloadObj = JObject.Parse(payloadJson);
            // player_index is required, because the int cast throws on an absent key.
            PlayerIndex = (int)payloadObj[PLAYER_INDEX_KEY];
        }

        [JsonProperty(PLAYER_INDEX_KEY)]
        public int PlayerIndex { get; set; }
    }
}
