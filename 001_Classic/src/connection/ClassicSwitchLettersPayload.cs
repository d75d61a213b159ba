/*
 * A skipped-round payload that also names the letters the player switched. They are sent as one
 * string and given back as characters through LettersToSwitch.
 */
using TalreLia.board;
using TalreLia.connection.clientserver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Classic.connection
{
	[System.Serializable]
	public class ClassicSwitchLettersPayload : ClassicRoundSkippedPayload
	{
		private const string LETTERS_TO_SWITCH_KEY = "letters_to_switch";

		public ClassicSwitchLettersPayload(string gameRoomId, int roundNum, int timeMs, IEnumerable<char> lettersToSwitch)
			: base(gameRoomId, roundNum, timeMs)
		{
			// lettersToSwitch must not be null, since string.Join throws on it; 'A' and 'E' become
			// "AE".
			LettersToSwitchStr = string.Join("", lettersToSwitch);
		}

		[JsonConstructor]
		public ClassicSwitchLettersPayload(string payloadJson) : base(payloadJson)
		{
			var json = JObject.Parse(payloadJson);

			LettersToSwitchStr = (string)json[LETTERS_TO_SWITCH_KEY];
		}

		[JsonProperty("letters_to_switch")]
		public string LettersToSwitchStr { get; set; }

		[JsonIgnore]
		public IEnumerable<char> LettersToSwitch => LettersToSwitchStr;
	}
}
