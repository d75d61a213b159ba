/*
 * Answers a players list request with a sequence of SimpleEloPlayer, deserialized from the players
 * array on receipt.
 */
using TalreLia.connection.clientserver;
using TalreLia.utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Classic.connection
{
	[Serializable]
	public class PlayersListRequestResponsePayload : Payload
	{
		public const string PLAYERS_KEY = "players";

		public PlayersListRequestResponsePayload(IEnumerable<SimpleEloPlayer> players)
		{
			Players = players;
		}

		[JsonConstructor]
		public PlayersListRequestResponsePayload(string payloadJson)
		{
			var json = JObject.Parse(payloadJson);

			// ToObject is called directly on the players token, so an absent players key throws
			// instead of leaving Players null.
			Players = json[PLAYERS_KEY].ToObject<IEnumerable<SimpleEloPlayer>>();
		}

		[JsonProperty("players")]
		public IEnumerable<SimpleEloPlayer> Players { get; set; }
	}
}
