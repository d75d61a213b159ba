/*
 * Submits a word for a room and round through the base word payload. It adds the time taken in
 * milliseconds, the word's indices already on the board and the words found invalid.
 */
using TalreLia.battle;
using TalreLia.connection.clientserver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Classic.connection
{
	[System.Serializable]
	public class ValidateClassicWordPayload : WordPayload
	{
		private const string TIME_MS_KEY = "time_ms";
		private const string LETTERS_ON_BOARD_YET_INDICES_KEY = "letters_on_board_yet_indices";
		private const string INVALID_WORDS_KEY = "invalid_words";

		public ValidateClassicWordPayload(string gameRoomId, int roundNum, OnlineWord word, List<int> lettersOnBoardYetIndices, int timeMs, List<string> invalidWords) : base(gameRoomId, roundNum, word)
		{
			TimeMs = timeMs;
			LettersOnBoardYetIndices = lettersOnBoardYetIndices;
			InvalidWords = invalidWords;
		}

		[JsonConstructor]
		public ValidateClassicWordPayload(string payloadJson) : base(payloadJson)
		{
			var json = JObject.Parse(payloadJson);
			
			// The int cast and both ToObject calls throw if their keys are missing, unlike a
			// string field, which would become null.
			TimeMs = (int)json[TIME_MS_KEY];
			LettersOnBoardYetIndices = json[LETTERS_ON_BOARD_YET_INDICES_KEY].ToObject<List<int>>();
			InvalidWords = json[INVALID_WORDS_KEY].ToObject<List<string>>();
		}

		[JsonProperty("time_ms")]
		public int TimeMs { get; set; }

		[JsonProperty("letters_on_board_yet_indices")]
		public List<int> LettersOnBoardYetIndices { get; set; }

		[JsonProperty("invalid_words")]
		public List<string> InvalidWords { get; set; }
	}
}
