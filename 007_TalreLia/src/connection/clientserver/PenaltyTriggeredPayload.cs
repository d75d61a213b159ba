/*
 * Tells clients that a player got a penalty in a round, adding the player ID and the penalty
 * transfer state to the round payload. BattlePenaltyState.BuildFromPenaltyTransferState can turn
 * that state back into a local start time.
 */
using Newtonsoft.Json;
using System;
using Newtonsoft.Json.Linq;
using TalreLia.battle;

namespace TalreLia.connection.clientserver
{
	[Serializable]
	public class PenaltyTriggeredPayload : RoundNumPayload
	{
		private const string PLAYER_ID_KEY = "player_id";
		private const string PENALTY_STATE_KEY = "penalty_state";

        [JsonProperty(PENALTY_STATE_KEY)] public BattlePenaltyTransferState PenaltyTransferState { get; set; }
        [JsonProperty(PLAYER_ID_KEY)] public string PlayerId { get; set; }

		public PenaltyTriggeredPayload(string gameRoomId, int roundNum, string playerId, BattlePenaltyTransferState penaltyTransferState) : base(gameRoomId, roundNum)
		{
			PlayerId = playerId;
			PenaltyTransferState = penaltyTransferState;
		}

		[JsonConstructor]
		public PenaltyTriggeredPayload(string payloadJson) : base(payloadJson)
		{
			JObject payloadObject = JObject.Parse(payloadJson);
			PenaltyTransferState = payloadObject[PENALTY_STATE_KEY].ToObject<BattlePenaltyTransferState>();
			// A missing player_id gives null, not an exception, while a missing penalty_state
			// throws in ToObject.
			PlayerId = (string)payloadObject[PLAYER_ID_KEY];
		}
	}
}
