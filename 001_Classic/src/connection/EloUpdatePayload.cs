/*
 * Carries a map from string key to int Elo value. Unlike the room payloads, its JSON constructor
 * reads every field itself, with no base parsing.
 */
using TalreLia.connection.clientserver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Classic.connection
{
	public class EloUpdatePayload : Payload
	{
		private const string ELO_KEY = "elo";

		public EloUpdatePayload(Dictionary<string, int> playersElo)
		{
			PlayersElo = playersElo;
		}

		[JsonConstructor]
		public EloUpdatePayload(string payloadJson)
		{
			var json = JObject.Parse(payloadJson);

			PlayersElo = json[ELO_KEY].ToObject<Dictionary<string, int>>();
		}

		[JsonProperty("elo")]
		public Dictionary<string, int> PlayersElo { get; set; }
	}
}
