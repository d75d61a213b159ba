/*
 * Counts, over the stored moves of a history, how many tops and scrabbles the user found. Each
 * entry must have a BestWord; UserWord may be null, and such moves never count as found.
 */
using TalreLia.pages;
using Newtonsoft.Json;

namespace TalreLia.utils
{
    [System.Serializable]
    public abstract class MovesHistory<Smr>
        : BaseMovesHistory<Smr>, IMovesHistory
        where Smr : StoredMoveResult
    {
        /// <summary>
        /// Recomputed on each read and left out of JSON; equal points count as a top even when the
        /// words differ.
        /// </summary>
        [JsonIgnore]
        public virtual int FoundTopsNumber
        {
            get
            {
                int number = 0;
                foreach (Smr smr in this)
                {
                    if (smr.UserWord != null && smr.UserWord.Points == smr.BestWord.Points)
                        number++;
                }

                return number;
            }
        }

        public virtual int GetFoundScrabblesNumber(int scrabbleLettersNumber)
        {
            int number = 0;
            foreach (Smr smr in this)
            {
                // With 7, a move counts only when both words used 7 hand letters; user 7 with best
                // 6 does not count.
                if (smr.UserWord != null &&
                    smr.UserWord.UsedFromHandLettersNumber == scrabbleLettersNumber &&
                    smr.BestWord.UsedFromHandLettersNumber == scrabbleLettersNumber)
                {
                    number++;
                }
            }
            return number;
        }

        public virtual int GetTotalScrabblesNumber(int scrabbleLettersNumber)
        {
            int number = 0;
            foreach (Smr smr in this)
            {
                if (smr.BestWord.UsedFromHandLettersNumber == scrabbleLettersNumber)
                {
                    number++;
                }
            }
            return number;
        }
    }
}
