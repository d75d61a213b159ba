using System;
using TalreLia.board;
using Newtonsoft.Json;

namespace TalreLia.utils;

/// <summary>
/// What every stored round keeps: the hand played, the hand before it and the user's word (null
/// when none was played).
/// </summary>
[Serializable]
public abstract class BaseStoredMoveResult {
	protected BaseStoredMoveResult(HandLetters handLetters, HandLetters oldHandLetters, NewWord userWord) {
		HandLetters = handLetters;
		OldHandLetters = oldHandLetters;
		UserWord = userWord;
	}

	protected BaseStoredMoveResult() {
	}

	[JsonProperty("hand_letters")] public HandLetters HandLetters { get; set; }

	[JsonProperty("old_hand_letters")] public HandLetters OldHandLetters { get; set; }

	[JsonProperty("user_word")] public NewWord UserWord { get; set; }
}
