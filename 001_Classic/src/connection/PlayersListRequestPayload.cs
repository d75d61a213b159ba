/*
 * Asks for a list of players by start letters; Build is the entry point for senders.
 */
using TalreLia.connection.clientserver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Classic.connection
{
	[Serializable]
	public class PlayersListRequestPayload : Payload
	{
		public const string START_LETTERS_KEY = "start_letters";

		/// <summary>
		/// The bool only gives this constructor a signature distinct from the one-string JSON
		/// constructor, and its value is not stored.
		/// </summary>
		public PlayersListRequestPayload(string startLetters, bool ignored)
		{
			StartLetters = startLetters;
		}

		public static PlayersListRequestPayload Build(string startLetters)
		{
			return new PlayersListRequestPayload(startLetters, false);
		}

		[JsonConstructor]
		public PlayersListRequestPayload(string payloadJson)
		{
			var json = JObject.Parse(payloadJson);

			StartLetters = (string)json[START_LETTERS_KEY];
		}

		[JsonProperty("start_letters")]
		public string StartLetters { get; set; }
	}
}
