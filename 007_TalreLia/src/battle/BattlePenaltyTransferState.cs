/*
 * Wire form of a player's penalty state: the penalty count and the milliseconds left on the
 * current penalty, under snake_case JSON keys.
 */
using Newtonsoft.Json;

namespace TalreLia.battle
{
	[System.Serializable]
	public class BattlePenaltyTransferState
	{
		[JsonProperty("penalties_number")]
		public int PenaltiesNumber { get; set; }

		[JsonProperty("current_penalty_left_time")]
		public int? CurrentPenaltyLeftTime { get; set; }

		public BattlePenaltyTransferState(int penaltiesNumber, int? currentPenaltyLeftTimeMs)
		{
			PenaltiesNumber = penaltiesNumber;
			CurrentPenaltyLeftTime = currentPenaltyLeftTimeMs;
		}
	}
}
