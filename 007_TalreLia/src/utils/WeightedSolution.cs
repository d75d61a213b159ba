/*
 * Pairs a candidate word with an integer weight that can be accumulated, and offers two orderings
 * that both put larger values first. The parameterless constructor and settable properties let
 * Newtonsoft.Json rebuild instances from the "weight" and "word" keys.
 */
using System;
using TalreLia.board;
using TalreLia.tools;
using Newtonsoft.Json;

namespace TalreLia.utils
{
    [Serializable]
    public class WeightedSolution 
    {
        public WeightedSolution()
        {
        }

        public WeightedSolution(NewWord newWord, int weight = 0)
        {
            NewWord = newWord;
            Weight = weight;
        }


        [JsonProperty("weight")]
        public int Weight { get; set; }
        [JsonProperty("word")]
        public NewWord NewWord { get; set; }

        /// <summary>
        /// The higher weight sorts first, so comparing weight 5 against weight 3 gives -1. Equal
        /// weights fall back to NewWord.CompareTo.
        /// </summary>
        public int CompareToWeightFirst(WeightedSolution other)
        {
            int compareValue = other.Weight < this.Weight ? -1 : (other.Weight > this.Weight) ? 1 : 0;
            if (compareValue == 0)
            {
                compareValue = this.NewWord.CompareTo(other.NewWord);
            }
            return compareValue;
        }

        /// <summary>
        /// More points sort first, and then the higher weight sorts first. Equal points and equal
        /// weights give 0.
        /// </summary>
        public int CompareToWordPointsFirst(WeightedSolution other)
        {
            int compareValue = other.NewWord.Points.CompareTo(this.NewWord.Points);
            if (compareValue == 0)
            {
                return other.Weight >= this.Weight ? ((other.Weight > this.Weight) ? 1 : 0) : -1;
            }
            return compareValue;
        }

        /// <summary>
        /// Adds the value to the current weight, so a negative value lowers it.
        /// </summary>
        public void AddValue(int weight)
        {
            this.Weight += weight;
        }

        public override string ToString()
        {
            return NewWord.ToDebugString();
        }
    }
}
