/*
 * Extends the ready-for-next-round payload, which already holds a room id, round number and hand
 * letters, with the id of the player who drew those letters.
 */
using TalreLia.board;
using TalreLia.connection.clientserver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Classic.connection
{
	[System.Serializable]
	public class ClassicDrawnLettersPayload : ClassicReadyForNextRoundPayload
	{
		/// <summary>
		/// Public, unlike most key constants here; it must equal the JsonProperty name on PlayerId.
		/// </summary>
		public const string PLAYER_ID_KEY = "player_id";

		public ClassicDrawnLettersPayload(string gameRoomId, string playerId, int roundNum, HandLetters handLetters)
			: base(gameRoomId, roundNum, handLetters)
		{
			PlayerId = playerId;
		}

		[JsonConstructor]
		public ClassicDrawnLettersPayload(string payloadJson) : base(payloadJson)
		{
			var json = JObject.Parse(payloadJson);

			PlayerId = (string)json[PLAYER_ID_KEY];
		}

		[JsonProperty("player_id")]
		public string PlayerId { get; set; }
	}
}
