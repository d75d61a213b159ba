/*
 * Reports whether a round's word was contested, together with the room id and round number held by
 * the base payload.
 */
using TalreLia.connection.clientserver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Classic.connection
{
	[System.Serializable]
	public class ClassicContestResultPayload : RoundNumPayload
	{
		private const string CONTESTED_KEY = "contested";

		public ClassicContestResultPayload(string gameRoomId, int roundNum, bool contested) : base(gameRoomId, roundNum)
		{
			Contested = contested;
		}

		[JsonConstructor]
		public ClassicContestResultPayload(string payloadJson) : base(payloadJson)
		{
			var json = JObject.Parse(payloadJson);
			
			// A missing or null contested value makes this cast throw instead of defaulting to
			// false.
			Contested = (bool)json[CONTESTED_KEY];
		}

		[JsonProperty("contested")]
		public bool Contested { get; set; }
	}
}
