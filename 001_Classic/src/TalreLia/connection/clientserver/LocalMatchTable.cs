/*
 * Stores one local match as a SQLite row, keeping the nested data as JSON text and the counters as
 * plain columns. The full constructor seeds a new match: player 0, round 1, state 0, the full base
 * letters pull and an empty rounds map. Nothing is cached, so every read property deserializes its
 * column again, and every change follows the same pattern: deserialize, modify, then serialize
 * back into the column. For each round, AddNewRound must run exactly once and before NextRound,
 * because it asserts that CurrentRoundNum equals the number of stored rounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Classic.connection.serverbackup;
using TalreLia.board;
using TalreLia.battle;
using TalreLia.connection.clientserver.serverbackup;
using TalreLia.tools;
using Newtonsoft.Json;
using SQLite;

namespace TalreLia.connection.clientserver
{
	[Table("local_match")]
	public class LocalMatchTable
	{
		/// <summary>
		/// This is the same text as the Table attribute above, but no code links the two.
		/// </summary>
		public const string TABLE_NAME = "local_match";

		[Column("match_settings")]
		public string MatchSettingsJson { get; set; }
		[Column("game_settings")]
		public string GameSettingsJson { get; set; }
		[Column("players_info")]
		public string PlayersInfoInJson { get; set; }
		[Column("start_date")]
		public string StartDate { get; set; }
		[Column("end_date")]
		public string EndDate { get; set; }
		[Column("current_player_index")]
		public int CurrentPlayerIndex { get; set; }
		[Column("current_round_num")]
		public int CurrentRoundNum { get; set; }
		[Column("letters_pull")]
		public string LettersPullStr { get; set; }
		[Column("rounds")]
		public string RoundsJson { get; set; }
		[Column("spent_time")]
		public int SpentTime { get; set; }
		[Column("state")]
		public int State { get; set; }
		[Column("additional_minute_triggered")]
		public bool HasAdditionalMinuteBeenTriggered { get; set; }
		[Column("cumuls")]
		public string CumulsJson { get; set; }

		/// <summary>
		/// Returns a new object on every access, so changing it does not alter the row. A null or
		/// blank column gives null.
		/// </summary>
		public MatchSettingsBackupJson MatchSettings
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(MatchSettingsJson))
				{
					return JsonConvert.DeserializeObject<MatchSettingsBackupJson>(MatchSettingsJson);
				}

				return null;
			}
		}

		/// <summary>
		/// Needs GameSettingsJson to be set: if it is blank, gameSettings is null and the first
		/// member access throws.
		/// </summary>
		public GameWithRoundSettingsBackupJson GameSettingsWithRounds
		{
			get
			{
				var gameSettings = GameSettings;
				return new GameWithRoundSettingsBackupJson(
					gameSettings.IsJokerGame,
					gameSettings.MaxPlayedLettersNumber,
					gameSettings.PulledLetterNumber,
					gameSettings.OdsNum,
					gameSettings.ScrabbleBonusValues,
					Rounds);
			}
		}

		private GameSettingsInBackupJson GameSettings
		{
			get {
				if (!string.IsNullOrWhiteSpace(GameSettingsJson))
				{
					return JsonConvert.DeserializeObject<GameSettingsInBackupJson>(GameSettingsJson);
				}

				return null;
			}
		}

		/// <summary>
		/// Built from the scalar columns alone, with no JSON involved; SpentTime is passed in sixth
		/// position.
		/// </summary>
		public GameContextBackupJson GameContext
		{
			get
			{
				return new GameContextBackupJson(
					CurrentPlayerIndex,
					HasAdditionalMinuteBeenTriggered,
					CurrentRoundNum,
					LettersPullStr,
					null,
					SpentTime,
					-1
				);
			}
		}

		/// <summary>
		/// Unlike the other readers, a blank column gives an empty dictionary instead of null, so
		/// AddNewRound can add to the result without checking it.
		/// </summary>
		private Dictionary<int, GameRoundInBackupJson> Rounds
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(RoundsJson))
				{
					return JsonConvert.DeserializeObject<Dictionary<int, GameRoundInBackupJson>>(RoundsJson);
				}

				return new Dictionary<int, GameRoundInBackupJson>();
			}
		}

		/// <summary>
		/// Reads the JSON through the custom converter as PlayerInfoBackupJson and then casts each
		/// item. Cast throws InvalidCastException if an item is not a PlayerInfoInBackupJson.
		/// </summary>
		public List<PlayerInfoInBackupJson> PlayersInfosIn
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(PlayersInfoInJson))
				{
					return JsonConvert.DeserializeObject<List<PlayerInfoBackupJson>>(PlayersInfoInJson, new PlayerInfoBackupJsonConverter()).Cast<PlayerInfoInBackupJson>().ToList();
				}

				return null;
			}
		}

		/// <summary>
		/// A blank column gives null; nothing in this class writes CumulsJson.
		/// </summary>
		public List<int> CumulsList
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(CumulsJson))
				{
					return JsonConvert.DeserializeObject<List<int>>(CumulsJson);
				}

				return null;
			}
		}

		public LocalMatchTable(MatchSettingsBackupJson matchSettingsBackupJson, GameSettingsInBackupJson gameSettingsBackupJson, List<PlayerInfoInBackupJson> playersInfoInBackupJson)
		{
			MatchSettingsJson = JsonConvert.SerializeObject(matchSettingsBackupJson);
			GameSettingsJson = JsonConvert.SerializeObject(gameSettingsBackupJson);
			PlayersInfoInJson = JsonConvert.SerializeObject(playersInfoInBackupJson);
			CurrentPlayerIndex = 0;
			CurrentRoundNum = 1;
			// A new match starts from the complete base pull, with blanks stored as '?'.
			LettersPullStr = GetLettersPullStr(BaseLettersPull.GetBase);
			SpentTime = 0;
			// Dates are stored as text in a fixed format; EndDate stays null until EndGame runs.
			StartDate = DateTools.DateToString(DateTime.Now, "yyyy-MM-dd HH:mm:ss");
			EndDate = null;
			State = 0;
			var rounds = new Dictionary<int, GameRoundInBackupJson>();
			RoundsJson = JsonConvert.SerializeObject(rounds);
		}

		/// <summary>
		/// SQLite needs this parameterless constructor to build rows it reads back; columns are
		/// then filled through the setters.
		/// </summary>
		public LocalMatchTable()
		{
		}

		/// <summary>
		/// Encodes the round as text and adds it under roundNum. Dictionary.Add throws if that
		/// round number is already stored. With no word, the word and square are empty strings and
		/// points are 0.
		/// </summary>
		public void AddNewRound(int roundNum, int playerIndex, HandLetters baseHandLetters, DateTime? startDate, int timeMs, bool roundSkipped, IEnumerable<char> switchedHandLetters, OnlineWord word, IEnumerable<int> lettersIndicesOnBoardYet, bool hasTimeExpired, bool additionalMinuteTriggered)
		{
			var rounds = Rounds;
			var startDateStr = startDate?.ToString("yyyy-MM-dd HH:mm:ss");
			// Blanks in the hand become '?', so a hand shown as "AB E" is stored as "AB?E".
			var baseHandLettersStr = $"{baseHandLetters}".Replace(" ", "?");
			// A skipped round is stored as ">" whatever the switched letters are. No switched
			// letters gives an empty string.
			var switchedHandLettersStr = roundSkipped 
				? ">"
				: switchedHandLetters != null 
					? string.Join("", switchedHandLetters).Replace(" ", "?")
					: "";
			var wordString = word == null ? "" : NewWord.GetWordWithLowerCaseJoker(word);
			var square = word == null ? "" : $"{word.StartingSquare}";
			var points = word?.Points ?? 0;
			var isScrabble = word != null && word.IsScrabble;
			// Null indices are stored as an empty array.
			var indices = (lettersIndicesOnBoardYet ?? new List<int>()).ToArray();
			var backupValues = new GameRoundInBackupJson(playerIndex, startDateStr, baseHandLettersStr, switchedHandLettersStr, 1, wordString, square, points, isScrabble, timeMs, indices, new string[] {}, hasTimeExpired, additionalMinuteTriggered);
			rounds.Add(roundNum, backupValues);
			RoundsJson = JsonConvert.SerializeObject(rounds);

			// Example: a new match has CurrentRoundNum 1, and adding round 1 makes the count 1, so
			// the check passes. Calling this twice before NextRound breaks the check.
			AssertTool.AssertIsTrue(CurrentRoundNum == rounds.Count);
		}

		/// <summary>
		/// Replaces one player's hand completely, storing blanks as '?'. The index must be inside
		/// the list. If no players info is stored, this does nothing.
		/// </summary>
		public void SetHandLetters(int playerIndex, HandLetters reliquateHandLetters)
		{
			var playersInfoIn = PlayersInfosIn;
			if (playersInfoIn != null)
			{
				var playerInfoIn = playersInfoIn[playerIndex];
				playerInfoIn.HandLetters = reliquateHandLetters.HandLettersStringQuestionMark;
				PlayersInfoInJson = JsonConvert.SerializeObject(playersInfoIn);
			}
		}

		/// <summary>
		/// Appends to the stored hand instead of replacing it; for example "AB?" plus picked "CD"
		/// gives "AB?CD".
		/// </summary>
		private void AddLetters(int playerIndex, HandLetters pickedLetters)
		{
			var playersInfoIn = PlayersInfosIn;
			if (playersInfoIn != null)
			{
				var playerInfoIn = playersInfoIn[playerIndex];
				playerInfoIn.HandLetters = playerInfoIn.HandLetters + pickedLetters.HandLettersStringQuestionMark;
				PlayersInfoInJson = JsonConvert.SerializeObject(playersInfoIn);
			}
		}

		/// <summary>
		/// newRoundPlayerIndex is the player who plays next, while playerIndex is the player who
		/// receives the picked letters; the two can differ.
		/// </summary>
		public void NextRound(int newRoundPlayerIndex, int playerIndex, HandLetters pickedLetters, List<char> lettersPull)
		{
			CurrentPlayerIndex = newRoundPlayerIndex;
			CurrentRoundNum++;
			LettersPullStr = GetLettersPullStr(lettersPull);
			AddLetters(playerIndex, pickedLetters);
		}

		/// <summary>
		/// Overwrites SpentTime with the given value; it is not added to the previous one.
		/// </summary>
		public void UpdateRemainingRoundTime(int roundTimeMs)
		{
			SpentTime = roundTimeMs;
		}

		/// <summary>
		/// A one-way flag: nothing in this class sets it back to false.
		/// </summary>
		public void AdditionalMinute()
		{
			HasAdditionalMinuteBeenTriggered = true;
		}

		/// <summary>
		/// Marks every player and the match itself with state 2 and stamps the end date. Players
		/// info must be stored, otherwise the foreach over null throws.
		/// </summary>
		public void EndGame()
		{
			var playersInfoIn = PlayersInfosIn;
			foreach (var playerInfoBackupJson in playersInfoIn)
			{
				playerInfoBackupJson.PlayerStateInt = 2;
			}
			PlayersInfoInJson = JsonConvert.SerializeObject(playersInfoIn);
			EndDate = DateTools.DateToString(DateTime.Now, "yyyy-MM-dd HH:mm:ss");
			State = 2;
		}

		/// <summary>
		/// Joins the characters and turns blanks into '?', so ['A',' ','B'] becomes "A?B".
		/// </summary>
		public static string GetLettersPullStr(IEnumerable<char> lettersPull)
		{
			return string.Join("", lettersPull).Replace(" ", "?");
		}
	}
}
