/*
 * A move history for topping games. Its two methods total one penalty type across all stored
 * rounds, looking up each round's dictionaries by the label that PenaltyTypeHelper gives that
 * type.
 */
using System;
using TalreLia.ToppingTournament;
using Newtonsoft.Json;

namespace TalreLia.utils
{
    [Serializable]
    public class ToppingMovesHistory : MovesHistory<ToppingStoredMoveResult>
    {

        /// <summary>
        /// A round that lacks the label adds nothing, so an empty history or an unused type gives
        /// 0. For example, counts of 2, absent and 1 over three rounds give 3.
        /// </summary>
        public int GetPenaltiesTotalNumber(PenaltyType penaltyType)
        {
            string type = PenaltyTypeHelper.GetLabel(penaltyType);
            int totalNumber = 0;
            foreach (var storedRoundResult in this)
            {
                if (storedRoundResult.PenaltiesNumberDetail.ContainsKey(type))
                {
                    totalNumber += storedRoundResult.PenaltiesNumberDetail[type];
                }
            }
            return totalNumber;
        }

        /// <summary>
        /// This walks the rounds the same way as the count total, but reads the seconds dictionary
        /// instead of the count dictionary.
        /// </summary>
        public int GetPenaltiesTotalTimeSec(PenaltyType penaltyType)
        {
            string type = PenaltyTypeHelper.GetLabel(penaltyType);
            int totalNumber = 0;
            foreach (var storedRoundResult in this)
            {
                if (storedRoundResult.PenaltiesTimeSecDetail.ContainsKey(type))
                {
                    totalNumber += storedRoundResult.PenaltiesTimeSecDetail[type];
                }
            }
            return totalNumber;
        }
    }
}
