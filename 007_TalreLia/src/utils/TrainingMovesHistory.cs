/*
 * Serializable training move history that can replace its last move with a version rebuilt around
 * a best word.
 */
using System;
using TalreLia.board;

namespace TalreLia.utils;

/// <summary>
/// Moves history of a training game.
/// </summary>
[Serializable]
public sealed class TrainingMovesHistory : MovesHistory<StoredMoveResult>
{
	/// <summary>
	/// Rebuilds the last move from a copy of bestWord and wordIndex and puts it back at the end.
	/// Does nothing when the history is empty.
	/// </summary>
	public void ReplacePreviousMove(NewWord bestWord, int wordIndex)
	{
		var prev = IsEmpty ? null : MoveResults[Count - 1];
		if (prev != null) MoveResults.RemoveAt(Count - 1);
		if (prev != null)
		{
			var newMove = new StoredMoveResult(prev, new NewWord(bestWord), wordIndex);
			Add(newMove);
		}
	}
}
