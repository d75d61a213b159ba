/*
 * Reports a skipped round with the time spent in milliseconds and whether the player is switching
 * to spectate; ClassicSwitchLettersPayload builds on it.
 */
using TalreLia.board;
using TalreLia.connection.clientserver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Classic.connection
{
	[System.Serializable]
	public class ClassicRoundSkippedPayload : RoundNumPayload
	{
		private const string TIME_MS_KEY = "time_ms";
		private const string SWITCHING_TO_SPECTATE_KEY = "switch_spectate";

		/// <summary>
		/// switchingToSpectate defaults to false, and ClassicSwitchLettersPayload always relies on
		/// that default.
		/// </summary>
		public ClassicRoundSkippedPayload(string gameRoomId, int roundNum, int timeMs, bool switchingToSpectate = false): base(gameRoomId, roundNum)
		{
			TimeMs = timeMs;
			SwitchingToSpectate = switchingToSpectate;
		}

		[JsonConstructor]
		public ClassicRoundSkippedPayload(string payloadJson) : base(payloadJson)
		{
			var json = JObject.Parse(payloadJson);

			TimeMs = (int)json[TIME_MS_KEY];
			// Both keys must be present with non-null values, since the int and bool casts throw
			// otherwise.
			SwitchingToSpectate = (bool)json[SWITCHING_TO_SPECTATE_KEY];
		}

		[JsonProperty("time_ms")]
		public int TimeMs { get; set; }

		[JsonProperty("switch_spectate")]
		public bool SwitchingToSpectate { get; set; }
	}
}
