/*
 * A serializable collection of one result type backed by the public GameResults list, which is
 * stored under "game_results". Every ICollection member delegates to that list. Count and
 * IsReadOnly are kept out of the JSON because they are derived from the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalreLia.utils
{
    [Serializable]
    public class NewOverallGameResults<T> : ICollection<T> where T : NewOverallGameResult
    {
        public NewOverallGameResults()
        {
            // Starting with an empty list lets Add work on a new instance; every member needs
            // GameResults to be non-null.
            GameResults = new List<T>();
        }

        [JsonProperty("game_results")]
        public List<T> GameResults { get; set; }

        public IEnumerator<T> GetEnumerator()
        {
            return ((ICollection<T>) GameResults).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator goes through the generic one, so both walk the same list.
            return ((ICollection<T>) this).GetEnumerator();
        }

        public void Add(T gameResult)
        {
            GameResults.Add(gameResult);
        }

        public void Clear()
        {
            GameResults.Clear();
        }

        public bool Contains(T solution)
        {
            return GameResults.Contains(solution);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            GameResults.CopyTo(array, arrayIndex);
        }

        [JsonIgnore]
        public int Count => GameResults.Count;

        [JsonIgnore]
        public bool IsReadOnly => false;

        public bool Remove(T solution)
        {
            return GameResults.Remove(solution);
        }

        /// <summary>
        /// This overload takes the base type and casts it to T, so adding a NewToppingGameResult to
        /// NewFreeTrainingGameResults throws InvalidCastException.
        /// </summary>
        public void Add(NewOverallGameResult gameResult)
        {
            GameResults.Add((T) gameResult);
        }

        public void RemoveAt(int index)
        {
            GameResults.RemoveAt(index);
        }
    }
}
