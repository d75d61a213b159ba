/*
 * Sends a room's spectator player info as a dictionary from string key to ClassicSpecPlayerInfo.
 * On receipt it is rebuilt by deserializing the spec_players_info object.
 */
using TalreLia.connection.clientserver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Classic.connection
{
	[System.Serializable]
	public class ClassicSpecPlayersInfoPayload : BaseSpecPlayersInfoPayload
	{
		private const string SPEC_PLAYERS_INFO_KEY = "spec_players_info";

		public ClassicSpecPlayersInfoPayload(string gameRoomId, Dictionary<string, ClassicSpecPlayerInfo> specPlayersInfo) : base(gameRoomId)
		{
			SpecPlayersInfo = specPlayersInfo;
		}

		[JsonConstructor]
		public ClassicSpecPlayersInfoPayload(string payloadJson) : base(payloadJson)
		{
			var json = JObject.Parse(payloadJson);

			// ToObject is called directly on the looked-up token, so a missing spec_players_info
			// key throws here instead of leaving the dictionary null.
			SpecPlayersInfo = json[SPEC_PLAYERS_INFO_KEY].ToObject<Dictionary<string, ClassicSpecPlayerInfo>>();
		}

		[JsonProperty("spec_players_info")]
		public Dictionary<string, ClassicSpecPlayerInfo> SpecPlayersInfo { get; set; }
	}
}
