/*
 * Records one played round for later display: the hand before and after the draw, the best word,
 * the user's word, revealed clues, the solutions list, the chosen word index, timing and any
 * invalid words. Properties are serialized with Newtonsoft.Json under snake_case names, except
 * BestWord, which uses "top". The hand text shows how the hand changed during the round, colored
 * through TextTool. The copy constructor keeps everything from an earlier result except the best
 * word and the chosen index.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using TalreLia.board;
using TalreLia.tools;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;

#endregion

namespace TalreLia.utils;

[Serializable]
public class StoredMoveResult : BaseStoredMoveResult {
	public StoredMoveResult(HandLetters handLetters, HandLetters oldHandLetters, bool areAllLettersRejected,
		NewWord bestWord, NewWord userWord, List<ClueType> revealedClues, SolutionsList solutionsList,
		int spentTimeMs, DateTime roundStartTime, DateTime roundEndTime, int chosenWordIndex,
		List<string> invalidWords = null, NewWord invalidUserWord = null
	) : base(handLetters, oldHandLetters, userWord) {
		AreAllLettersRejected = areAllLettersRejected;
		BestWord = bestWord;
		RevealedClues = revealedClues;
		SolutionsList = solutionsList;
		ChosenWordIndex = chosenWordIndex;
		// Stores its own copy of the invalid word list, and keeps null rather than an empty list,
		// so the JSON holds either real entries or null.
		InvalidWords = invalidWords is not null && invalidWords.Any() ? new List<string>(invalidWords) : null;
		InvalidUserWord = invalidUserWord is not null ? new NewWord(invalidUserWord) : null;
		SpentTimeMs = spentTimeMs;
		RoundStartTime = roundStartTime;
		RoundEndTime = roundEndTime;
	}

	public StoredMoveResult() {
	}

	/// <summary>
	/// Passes the old InvalidWords and InvalidUserWord back through the main constructor, so they
	/// are copied again rather than shared with oldMoveResult.
	/// </summary>
	public StoredMoveResult(StoredMoveResult oldMoveResult, NewWord bestWord, int chosenWordIndex) : this(
		oldMoveResult.HandLetters, oldMoveResult.OldHandLetters, oldMoveResult.AreAllLettersRejected, bestWord,
		oldMoveResult.UserWord, oldMoveResult.RevealedClues, oldMoveResult.SolutionsList, oldMoveResult.SpentTimeMs,
		oldMoveResult.RoundStartTime, oldMoveResult.RoundEndTime, chosenWordIndex, oldMoveResult.InvalidWords,
		oldMoveResult.InvalidUserWord) {
	}

	[JsonProperty("spent_time_ms")] public int SpentTimeMs { get; set; }

	[JsonProperty("round_start_time")] public DateTime RoundStartTime { get; set; }

	[JsonProperty("round_end_time")] public DateTime RoundEndTime { get; set; }

	[JsonProperty("solutions_list")] public SolutionsList SolutionsList { get; set; }

	[JsonProperty("chosen_word_index")] public int ChosenWordIndex { get; set; }

	[JsonProperty("are_all_letters_rejected")]
	public bool AreAllLettersRejected { get; set; }

	[JsonProperty("revealed_clues")] public List<ClueType> RevealedClues { get; set; }

	[JsonProperty("invalid_words")] public List<string> InvalidWords { get; set; }

	[JsonProperty("invalid_user_word")] public NewWord InvalidUserWord { get; set; }

	[JsonProperty("top")] public NewWord BestWord { get; set; }

	/// <summary>
	/// Gives -1 when the user played no word. Otherwise it is the position SolutionsList.IndexOf
	/// reports for the user's word.
	/// </summary>
	[JsonIgnore]
	public int UserWordIndex {
		get {
			if (UserWord == null) {
				return -1;
			}

			return SolutionsList.IndexOf(UserWord, false);
		}
	}

	[JsonIgnore] public FormattedString HandLettersText => GetHandLettersText(OldHandLetters, HandLetters, AreAllLettersRejected);

	public FormattedString GetHandLettersText(bool isBold = false, double fontSize = 0) {
		return GetHandLettersText(OldHandLetters, HandLetters, AreAllLettersRejected, isBold, fontSize);
	}

	/// <summary>
	/// With a previous hand, the text is "-" followed by the current letters when all letters were
	/// rejected. Otherwise it is the previous letters, then "+" and the newly added letters, with
	/// the "+" only when both parts are non-empty. It works on copies of both hands rather than the
	/// caller's objects. With no previous hand, the current hand is formatted directly.
	/// </summary>
	public static FormattedString GetHandLettersText(HandLetters oldHandLetters, HandLetters handLetters, bool areAllLettersRejected,
		bool isBold = false, double fontSize = 0) {
		if (oldHandLetters != null) {
			oldHandLetters = new HandLetters(oldHandLetters);

			HandLetters localHandLetters = new HandLetters(handLetters);

			string text = areAllLettersRejected ? "-" : "";
			if (!areAllLettersRejected && !oldHandLetters.IsEmpty) {
				text += oldHandLetters.HandLettersStringQuestionMark;
			}

			HandLetters newlyAddedLetters = (areAllLettersRejected
				? localHandLetters
				: oldHandLetters.GetNewlyAddedLetters(localHandLetters));
			if (!areAllLettersRejected && !oldHandLetters.IsEmpty && !newlyAddedLetters.IsEmpty) {
				text += "+";
			}

			text += newlyAddedLetters.HandLettersStringQuestionMark;

			return TextTool.GetJokerColoredQuestionMarkString(text, false, fontSize, isBold);
		} else {
			return TextTool.GetJokerColoredHandLetter(handLetters, fontSize, isBold);
		}
	}

	public override string ToString() {
		return HandLetters + " : " + BestWord.ToStringDecorated() + " / " +
		       (UserWord == null ? "null" : UserWord.ToStringDecorated());
	}

	/// <summary>
	/// Compares points only, so a different word worth as many points as the best word also counts
	/// as found.
	/// </summary>
	public bool HasTopWordBeenFound() {
		return UserWord != null && UserWord.Points == BestWord.Points;
	}
}
