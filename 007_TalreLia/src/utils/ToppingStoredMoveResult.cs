/*
 * The stored outcome of one topping round. It reuses StoredMoveResult for the hand, words, clues,
 * solutions and timing, and adds two dictionaries keyed by penalty label: one holds counts and the
 * other holds seconds. The two total properties re-sum those dictionaries on each read and are
 * excluded from JSON, so only the detailed maps are persisted.
 */
using System;
using System.Collections.Generic;
using TalreLia.board;
using Newtonsoft.Json;

namespace TalreLia.utils
{
    [Serializable]
    public class ToppingStoredMoveResult : StoredMoveResult
    {
        /// <summary>
        /// This passes a fixed 0 for the base argument that follows roundEndTime, and keeps both
        /// dictionaries by reference exactly as given.
        /// </summary>
        public ToppingStoredMoveResult(HandLetters handLetters, HandLetters oldHandLetters, bool areAllLettersRejected, NewWord bestWord, NewWord userWord, List<ClueType> revealedClues, SolutionsList solutionsList, int spentTimeMs, DateTime roundStartTime, DateTime roundEndTime, Dictionary<string, int> penaltiesNumberDetail, Dictionary<string, int> penaltiesTimeSecDetail, List<string> invalidWords = null, NewWord invalidUserWord = null) : base(handLetters, oldHandLetters, areAllLettersRejected, bestWord, userWord, revealedClues, solutionsList, spentTimeMs, roundStartTime, roundEndTime, 0, invalidWords ,invalidUserWord)
        {
            this.PenaltiesNumberDetail = penaltiesNumberDetail;
            this.PenaltiesTimeSecDetail = penaltiesTimeSecDetail;
        }


        [JsonProperty("penalties_number_detail")]
        public Dictionary<string, int> PenaltiesNumberDetail { get; set; }

        [JsonProperty("penalties_time_sec_detail")]
        public Dictionary<string, int> PenaltiesTimeSecDetail { get; set; }

        /// <summary>
        /// Adds up every penalty count in PenaltiesNumberDetail, so {a: 2, b: 1} gives 3. The
        /// dictionary must be non-null because it is enumerated directly.
        /// </summary>
        [JsonIgnore]
        public int PenaltiesTotalNumberSec
        {
            get
            {
                int sum = 0;
                foreach (var valuePair in this.PenaltiesNumberDetail)
                {
                    sum += valuePair.Value;
                }
                return sum;
            }
        }

        /// <summary>
        /// Adds up the seconds in PenaltiesTimeSecDetail. Like the count total, it needs a non-null
        /// dictionary.
        /// </summary>
        [JsonIgnore]
        public int PenaltiesTotalTimeSec
        {
            get
            {
                int sum = 0;
                foreach (var valuePair in this.PenaltiesTimeSecDetail)
                {
                    sum += valuePair.Value;
                }
                return sum;
            }
        }
    }
}
