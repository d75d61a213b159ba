/*
 * Adds the id of the asking player to a room id and round number. It is built from values when
 * sent, or from the payload's JSON text when received.
 */
using TalreLia.connection.clientserver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Classic.connection
{
	[Serializable]
	public class AskCancelAdjournOrNewGamePayload : RoundNumPayload
	{
		private const string PLAYER_ID_KEY = "player_id";

		public AskCancelAdjournOrNewGamePayload(string gameRoomId, int roundNum, string playerId) : base(gameRoomId, roundNum)
		{
			PlayerId = playerId;
		}

		[JsonConstructor]
		public AskCancelAdjournOrNewGamePayload(string payloadJson) : base(payloadJson)
		{
			var json = JObject.Parse(payloadJson);

			// A missing player_id key gives a null PlayerId instead of an exception.
			PlayerId = (string)json[PLAYER_ID_KEY];
		}

		[JsonProperty("player_id")]
		public string PlayerId { get; set; }
	}
}
