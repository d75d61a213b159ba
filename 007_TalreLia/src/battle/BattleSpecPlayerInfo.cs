/*
 * Per-player spectator state in a battle, adding the time the best word was found and the penalty
 * state to the base info. Every penalty query treats a null PenaltyState as zero penalties and not
 * penalized.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalreLia.connection.clientserver;
using TalreLia.tools;

namespace TalreLia.battle
{
	public class BattleSpecPlayerInfo : BaseSpecPlayerInfo
	{
		public int? BestWordFoundTimeMs { get; set; }
		public BattlePenaltyState PenaltyState { get; set; }
		public int PenaltiesNumber { get { return PenaltyState?.PenaltiesNumber ?? 0; } }

		public BattleSpecPlayerInfo(string playerId) : base(playerId)
		{
		}

		/// <summary>
		/// The penalty part is null when the player has no penalty state.
		/// </summary>
		public SpecPlayerInfoTransfer SpecPlayerInfoTransfer(int penaltyTotalSecAmount)
		{
			return new SpecPlayerInfoTransfer(
				BestWord,
				CurrentWord,
				CurrentSquare,
				BestWordFoundTimeMs,
				PenaltyState?.BattlePenaltyTransferState(penaltyTotalSecAmount)
			);
		}
        public bool IsPenalized(int penaltyTotalSecAmount)
        {
            return PenaltyState != null && PenaltyState.IsPenalized(penaltyTotalSecAmount);
        }

        /// <summary>
        /// Asserts that the player is penalized before reading the time left; with a null state it
        /// returns 0.
        /// </summary>
        public int GetPenaltyLeftMs(int penaltyTotalSecAmount)
        {
            AssertTool.AssertIsTrue(IsPenalized(penaltyTotalSecAmount));
            return PenaltyState?.GetPenaltyLeftMs(penaltyTotalSecAmount) ?? 0;
        }

        public void ResetCurrentPenalty()
		{
			PenaltyState?.ResetCurrentPenalty();
		}

        /// <summary>
        /// Clears the best-word time along with the base word values; the penalty state is kept.
        /// </summary>
        public override void ResetWordValues()
        {
            base.ResetWordValues();
			BestWordFoundTimeMs = null;
        }
    }
}
