/*
 * Tracks a player's penalty count and the start time, in milliseconds from
 * TimeUtils.CurrentTickTimeMillis, of the penalty currently running, or null when none runs. Time
 * left is always worked out from that start time and the total length the caller passes in.
 * BattlePenaltyTransferState carries milliseconds left instead of a start time, and
 * BuildFromPenaltyTransferState turns that back into a start time on the local clock.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using TalreLia.utils;

namespace TalreLia.battle
{
	public class BattlePenaltyState
	{
		public BattlePenaltyState(int penaltiesNumber, long? currentPenaltyStartTime)
		{
			PenaltiesNumber = penaltiesNumber;
			CurrentPenaltyStartTime = currentPenaltyStartTime;
		}

		public void Apply(BattlePenaltyState penaltyState)
		{
			PenaltiesNumber = penaltyState.PenaltiesNumber;
			CurrentPenaltyStartTime = penaltyState.CurrentPenaltyStartTime;
		}

		public int PenaltiesNumber { get; private set; }
		long? CurrentPenaltyStartTime { get; set; }

		public BattlePenaltyTransferState BattlePenaltyTransferState(int penaltyTotalSecAmount)
		{
			// The left time is sent as -1 when no penalty is running.
			return new BattlePenaltyTransferState(
				PenaltiesNumber,
				CurrentPenaltyStartTime != null ? GetPenaltyLeftMs(penaltyTotalSecAmount) : -1
			);
		}

		public bool IsPenalized(int penaltyTotalSecAmount)
		{
			return CurrentPenaltyStartTime != null && GetPenaltyLeftMs(penaltyTotalSecAmount) > 0;
		}

		public int GetPenaltyLeftMs(int penaltyTotalSecAmount)
		{
			// Needs a non-null start time, since .Value throws otherwise. Example: a 10 s penalty
			// started 3000 ms ago gives 10000 - 3000 = 7000; after 12000 ms it gives -2000, which
			// is clamped to 0.
			return Math.Max(0, (int)(penaltyTotalSecAmount * 1000 - (TimeUtils.CurrentTickTimeMillis() - CurrentPenaltyStartTime.Value)));
		}

		public void ResetCurrentPenalty()
		{
			CurrentPenaltyStartTime = null;
		}

		public static BattlePenaltyState BuildFromPenaltyTransferState(BattlePenaltyTransferState penaltyTransferState, int penaltyOverallTimeSec)
		{
			// A null left time means no running penalty. Example: overall 10 s with 4000 ms left
			// gives a start of now - 6000.
			long? timeStampPenaltyState = penaltyTransferState.CurrentPenaltyLeftTime == null ?
				null :
				TimeUtils.CurrentTickTimeMillis() - (penaltyOverallTimeSec * 1000 - penaltyTransferState.CurrentPenaltyLeftTime);
			return new BattlePenaltyState(penaltyTransferState.PenaltiesNumber, timeStampPenaltyState);
		}
	}
}
