/*
 * Holds one player's result for a round and derives from it the hand letters used and left,
 * whether a board square got a new tile, and each player's score. A round has a validated word, or
 * no word with switched letters, or no word and no switched letters, which counts as skipped. A
 * contested word with invalid words is rightly contested and earns nothing. A contested word with
 * none adds ContestPenaltyPoints to any other player's score.
 */
using TalreLia.battle;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Classic.connection
{
	[Serializable]
	public class ClassicRoundResult : BaseRoundResult
	{
		public ClassicRoundResult(string playerId, DateTime? startDate, OnlineWord word, HandLetters handLetters, List<int> lettersOnBoardYetIndices,
			IEnumerable<char> switchedLetters, int timeMs, List<string> invalidWords, ContestState contestState, 
			bool additionalMinuteTriggered, bool hasTimeExpired, IEnumerable<string> forfeitPlayerIds) : base(word, timeMs)
		{
			PlayerId = playerId;
			StartDate = startDate;
			HandLetters = handLetters;
			LettersOnBoardYetIndices = lettersOnBoardYetIndices;
			SwitchedLetters = switchedLetters;
			InvalidWords = invalidWords;
			ContestState = contestState;
			AdditionalMinuteTriggered = additionalMinuteTriggered;
			HasTimeExpired = hasTimeExpired;
			ForfeitPlayerIds = forfeitPlayerIds;
		}
		
		[JsonProperty("player")]
		public string PlayerId { get; set; }

		[JsonProperty("start_date")]
		public DateTime? StartDate { get; set; }

		[JsonProperty("hand_letters")]
		public HandLetters HandLetters { get; set; }

		[JsonProperty("letters_on_board_yet")]
		public List<int> LettersOnBoardYetIndices { get; set; }

		[JsonProperty("switched_letters")]
		public IEnumerable<char> SwitchedLetters { get; set; }

		[JsonProperty("invalid_words")]
		public List<string> InvalidWords { get; set; }

		[JsonProperty("contest_state")]
		public ContestState ContestState { get; set; }

		[JsonProperty("additional_minute")]
		public bool AdditionalMinuteTriggered { get; set; }

		[JsonProperty("forfeit_player_ids")]
		public IEnumerable<string> ForfeitPlayerIds { get; set; }

		[JsonProperty("has_time_expired")]
		public bool HasTimeExpired { get; set; }

		/// <summary>
		/// Returns the switched letters for a switch round and the word's hand letters when the
		/// word stands. It returns an empty list when the round was skipped or the word was rightly
		/// contested.
		/// </summary>
		[JsonIgnore]
		public ICollection<char> HandLettersUsed
		{
			get
			{
				ICollection<char> handLettersUsed = new List<char>();
				if (HasLettersBeenSwitched)
				{
					foreach (var switchedLetter in SwitchedLetters)
					{
						handLettersUsed.Add(switchedLetter);
					}
				}
				else if (HasWordBeenValidated && !HasBeenRightlyContested)
				{
					foreach (var c in HandWordLettersUsed)
					{
						handLettersUsed.Add(c);
					}
				}
				return handLettersUsed;
			}
		}

		/// <summary>
		/// Keeps each word position not listed in LettersOnBoardYetIndices and writes a space for
		/// joker positions. For example, CAT with index 1 on the board and joker index 2 gives 'C'
		/// and ' '. LettersOnBoardYetIndices must be set whenever Word is.
		/// </summary>
		[JsonIgnore]
		public ICollection<char> HandWordLettersUsed
		{
			get
			{
				ICollection<char> handLettersUsed = new List<char>();
				if (Word != null)
				{
					for (int i = 0; i < Word.Word.Length; i++)
					{
						if (!LettersOnBoardYetIndices.Contains(i))
						{
							handLettersUsed.Add(Word.JokerIndices.Contains(i) ? ' ' : Word.Word[i]);
						}
					}
				}
				return handLettersUsed;
			}
		}

		/// <summary>
		/// A player who forfeited during its own turn gets a new hand built only from the letter
		/// count. Otherwise a new HandLetters built from the hand has each used letter removed in
		/// turn.
		/// </summary>
		[JsonIgnore]
		public HandLetters HandLettersUnused
		{
			get
			{
				HandLetters handLettersUnused;
				if (ForfeitedDuringItsTurn)
				{
					handLettersUnused = new HandLetters(HandLetters.LettersNumber);
				}
				else
				{
					handLettersUnused = new HandLetters(HandLetters);
					foreach (var playedHandLetter in HandLettersUsed)
					{
						handLettersUnused.Remove(playedHandLetter);
					}
				}
				return handLettersUnused;
			}
		}

		[JsonIgnore]
		public bool HasWordBeenValidated => Word != null;

		/// <summary>
		/// Both this and HasRoundBeenSkipped are false whenever a word exists. Without a word,
		/// non-null SwitchedLetters marks a switch and null marks a skip.
		/// </summary>
		[JsonIgnore]
		public bool HasLettersBeenSwitched => !HasWordBeenValidated && SwitchedLetters != null;

		[JsonIgnore]
		public bool HasRoundBeenSkipped => !HasWordBeenValidated && SwitchedLetters == null;

		/// <summary>
		/// Null when no word was validated; otherwise passes the number of letters taken from the
		/// hand and the indices already on the board.
		/// </summary>
		[JsonIgnore]
		public NewWord BuildNewWord => Word?.BuildNewWord(HandWordLettersUsed.Count, LettersOnBoardYetIndices);

		[JsonIgnore]
		public int WordPoints => Word?.Points ?? 0;

		[JsonIgnore]
		public bool IsInvalid => InvalidWords != null && InvalidWords.Any();

		[JsonIgnore]
		public bool CanBeContested => HasWordBeenValidated && ContestState == ContestState.CAN_BE_CONTESTED;

		[JsonIgnore]
		public bool HasBeenWronglyContested => ContestState == ContestState.CONTESTED && !IsInvalid;

		[JsonIgnore]
		public bool HasBeenRightlyContested => ContestState == ContestState.CONTESTED && IsInvalid;

		/// <summary>
		/// ForfeitPlayerIds must be non-null here, since LINQ Contains throws on a null source.
		/// </summary>
		[JsonIgnore]
		public bool ForfeitedDuringItsTurn => ForfeitPlayerIds.Contains(PlayerId);

		private int ComputePlayerScore(ClassicBaseSettings settings, bool isDelayedGame)
		{
			return (HasWordBeenValidated && !HasBeenRightlyContested ? WordPoints : 0) + ComputePlayerPenaltiesAmount(settings, isDelayedGame);
		}

		private int ComputeOtherPlayerScore(int contestPenaltyPoints)
		{
			return ComputeOtherPlayerPenaltiesAmount(contestPenaltyPoints);
		}

		/// <summary>
		/// Zero unless the additional minute was used, and zero in a delayed game. Otherwise
		/// settings must be a ClassicSettings at runtime or the cast throws.
		/// </summary>
		public int ComputePlayerPenaltiesAmount(ClassicBaseSettings settings, bool isDelayedGame)
		{
			if (!AdditionalMinuteTriggered)
			{
				return 0;
			}
			return isDelayedGame ? 0 : ((ClassicSettings)(object)settings).AdditionalMinutePenaltyPoints;
		}

		public int ComputeOtherPlayerPenaltiesAmount(int contestPenaltyPoints)
		{
			if (!HasWordBeenValidated || !HasBeenWronglyContested)
			{
				return 0;
			}
			return contestPenaltyPoints;
		}

		/// <summary>
		/// The round's own player gets word points plus the additional-minute amount. Anyone else
		/// gets ContestPenaltyPoints only for a wrongly contested word, and never in a delayed
		/// game. For example, a 12-point word with the additional minute and
		/// AdditionalMinutePenaltyPoints of P gives the round's player 12 + P.
		/// </summary>
		public int ComputeScore(string playerId, ClassicBaseSettings settings, bool isDelayedGame)
		{
			return PlayerId.Equals(playerId) ? ComputePlayerScore(settings, isDelayedGame) :
				ComputeOtherPlayerScore(isDelayedGame ? 0 : ((ClassicSettings)(object)settings).ContestPenaltyPoints);
		}

		/// <summary>
		/// Walks the word's squares from StartingSquare. A matching square counts as played only if
		/// its index was not already on the board. The walk returns false once its line or column
		/// index exceeds the target's, or once the square becomes invalid.
		/// </summary>
		public bool HasTileBeenPlayed(int lineIndex, int colIndex)
		{
			if (HasWordBeenValidated && !HasBeenRightlyContested)
			{
				var moveSquare = new SquareMove(Word.StartingSquare);
				for (int i = 0; i < Word.Word.Length && moveSquare.IsValid; i++)
				{
					// It is the same square
					if (moveSquare.LineIndex == lineIndex && moveSquare.ColIndex == colIndex)
					{
						return !LettersOnBoardYetIndices.Contains(i);
					}
					// We already passed the square
					if (moveSquare.LineIndex > lineIndex || moveSquare.ColIndex > colIndex)
					{
						return false;
					}
					moveSquare.GoNext();
				}
			}
			return false;
		}
	}
}
