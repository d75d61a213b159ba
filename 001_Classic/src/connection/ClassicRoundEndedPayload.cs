/*
 * Describes how a round ended, adding to the base payload's word, time and player the hand
 * letters, the word positions already on the board, the switched letters, the invalid words, time
 * expiry and forfeiting players. Hand letters and switched letters travel as plain strings. The
 * value constructor flattens them, and GetHandLetters or LettersToSwitch turn them back into
 * usable forms on the receiving side.
 */
using TalreLia.battle;
using TalreLia.board;
using TalreLia.connection.clientserver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Classic.connection
{
	[System.Serializable]
	public class ClassicRoundEndedPayload : BestTimedWordPayload
	{
		private const string HAND_LETTERS_KEY = "hand_letters";
		private const string LETTERS_ON_BOARD_YET_INDICES_KEY = "letters_on_board_yet_indices";
		private const string LETTERS_TO_SWITCH_KEY = "letters_to_switch";
		private const string INVALID_WORDS_KEY = "invalid_words";
		private const string HAS_TIME_EXPIRED_KEY = "has_time_expired";
		private const string FORFEIT_PLAYER_IDS_KEY = "forfeit_players";

		public ClassicRoundEndedPayload(string gameRoomId, int roundNum, OnlineWord word, HandLetters handLetters, List<int> lettersOnBoardYetIndices,
			IEnumerable<char> lettersToSwitch, int timeMs, List<string> invalidWords, bool hasTimeExpired, IEnumerable<string> forfeitPlayerIds, string playerId):
			base(gameRoomId, roundNum, word, timeMs, playerId)
		{
			HandLettersStr = handLetters?.ToString();
			LettersOnBoardYetIndices = lettersOnBoardYetIndices;
			// Joins the letters with no separator, so 'E' and 'S' become "ES"; null stays null,
			// and LettersToSwitch returns it as null.
			LettersToSwitchStr = lettersToSwitch != null ? string.Join("", lettersToSwitch) : null;
			InvalidWords = invalidWords;
			HasTimeExpired = hasTimeExpired;
			ForfeitPlayerIds = forfeitPlayerIds;
		}

		[JsonConstructor]
		public ClassicRoundEndedPayload(string payloadJson) : base(payloadJson)
		{
			var json = JObject.Parse(payloadJson);

			HandLettersStr = (string)json[HAND_LETTERS_KEY];
			// ToObject is called directly on each looked-up token, so every list key must be
			// present in the text or this throws.
			LettersOnBoardYetIndices = json[LETTERS_ON_BOARD_YET_INDICES_KEY].ToObject<List<int>>();
			LettersToSwitchStr = (string)json[LETTERS_TO_SWITCH_KEY];
			InvalidWords = json[INVALID_WORDS_KEY].ToObject<List<string>>();
			HasTimeExpired = (bool)json[HAS_TIME_EXPIRED_KEY];
			ForfeitPlayerIds = json[FORFEIT_PLAYER_IDS_KEY].ToObject<IEnumerable<string>>();
		}

		/// <summary>
		/// Rebuilds the hand from its string using the caller's maximum pulled letters number,
		/// which the payload does not carry, and returns null when no hand letters were sent.
		/// </summary>
		public HandLetters GetHandLetters(int maxPulledLettersNumber)
		{
			if (HandLettersStr == null)
			{
				return null;
			}
			return new HandLetters(HandLettersStr, maxPulledLettersNumber);
		}

		[JsonProperty("hand_letters")]
		public string HandLettersStr { get; set; }

		/// <summary>
		/// A string already is an IEnumerable&lt;char&gt;, so the stored string is returned as is,
		/// null included.
		/// </summary>
		[JsonIgnore]
		public IEnumerable<char> LettersToSwitch => LettersToSwitchStr;

		[JsonProperty("letters_on_board_yet_indices")]
		public List<int> LettersOnBoardYetIndices { get; set; }

		[JsonProperty("letters_to_switch")]
		public string LettersToSwitchStr { get; set; }

		[JsonProperty("invalid_words")]
		public List<string> InvalidWords { get; set; }

		[JsonProperty("has_time_expired")]
		public bool HasTimeExpired { get; set; }

		[JsonProperty("forfeit_players")]
		public IEnumerable<string> ForfeitPlayerIds { get; set; }
	}
}
