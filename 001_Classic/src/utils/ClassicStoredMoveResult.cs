/*
 * Serializable classic stored move; it passes the new hand, the old hand and the user's word to
 * the base constructor.
 */
using System;
using Classic.game;
using TalreLia.board;
using TalreLia.utils;

namespace Classic.utils
{
	[Serializable]
	public class ClassicStoredMoveResult : BaseStoredMoveResult
	{
		public ClassicStoredMoveResult(HandLetters handLetters, HandLetters oldHandLetters, NewWord userWord) : base(handLetters, oldHandLetters, userWord)
		{
		}
	}
}
