/*
 * Serializable moves history for classic moves; it adds nothing to its base.
 */
using System;
using TalreLia.utils;

namespace Classic.utils
{
	[Serializable]
	public class ClassicMovesHistory : BaseMovesHistory<ClassicStoredMoveResult>
	{
		public ClassicMovesHistory() {}
	}
}
