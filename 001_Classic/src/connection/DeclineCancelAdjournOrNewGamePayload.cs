/*
 * Tells a game room that a player declined the cancel, adjourn or new game request. It is built
 * from values, or on receipt by reparsing the text after the base has read the room id.
 */
using TalreLia.connection.clientserver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Classic.connection
{
	[System.Serializable]
	public class DeclineCancelAdjournOrNewGamePayload : GameRoomIdPayload
	{
		private const string PLAYER_ID_KEY = "player_id";

		public DeclineCancelAdjournOrNewGamePayload(string gameRoomId, string playerId) : base(gameRoomId, false)
		{
			PlayerId = playerId;
		}

		[JsonConstructor]
		public DeclineCancelAdjournOrNewGamePayload(string payloadJson) : base(payloadJson)
		{
			var json = JObject.Parse(payloadJson);

			PlayerId = (string)json[PLAYER_ID_KEY];
		}

		[JsonProperty("player_id")]
		public string PlayerId { get; set; }
	}
}
