/*
 * Names the starting player for a game room, built either from values or from the JSON text once
 * the base has read the room id.
 */
using TalreLia.connection.clientserver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Classic.connection
{
	public class ClassicChooseStartingPlayerPayload : GameRoomIdPayload
	{
		private const string STARTING_PLAYER_ID_KEY = "starting_player_id";

		/// <summary>
		/// Takes the starting player id first and the room id second, the reverse of the order most
		/// payload constructors here use.
		/// </summary>
		public ClassicChooseStartingPlayerPayload(string startingPlayerId, string gameRoomId) : base(gameRoomId, false)
		{
			StartingPlayerId = startingPlayerId;
		}

		[JsonConstructor]
		public ClassicChooseStartingPlayerPayload(string payloadJson) : base(payloadJson)
		{
			var json = JObject.Parse(payloadJson);

			StartingPlayerId = (string)json[STARTING_PLAYER_ID_KEY];
		}

		[JsonProperty("starting_player_id")]
		public string StartingPlayerId { get; set; }
	}
}
