/*
 * Adds a player id to the room id and round number of the base payload. It is set from values when
 * sent or, in the JSON constructor, by reparsing the text after the base has read its own fields.
 */
using TalreLia.connection.clientserver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Classic.connection
{
	[System.Serializable]
	public class AdditionalMinuteInfoPayload : RoundNumPayload
	{
		private const string PLAYER_ID_KEY = "player_id";

		public AdditionalMinuteInfoPayload(string gameRoomId, int roundNum, string playerId) : base(gameRoomId, roundNum)
		{
			PlayerId = playerId;
		}

		[JsonConstructor]
		public AdditionalMinuteInfoPayload(string payloadJson) : base(payloadJson)
		{
			var json = JObject.Parse(payloadJson);

			PlayerId = (string)json[PLAYER_ID_KEY];
		}

		[JsonProperty("player_id")]
		public string PlayerId { get; set; }
	}
}
