using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalreLia.utils
{
    /// <summary>
    /// The stored rounds of a game, in play order. Stored as a JSON object holding the list.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class BaseMovesHistory<Smr> : IBaseMovesHistory, IEnumerable<Smr>
        where Smr : BaseStoredMoveResult
    {
        [JsonProperty("move_results")]
        public List<Smr> MoveResults { get; set; } = new List<Smr>();

        public int Count => MoveResults.Count;

        public bool IsEmpty => MoveResults.Count == 0;

        /// <summary>
        /// The last stored round, null when there is none.
        /// </summary>
        public Smr Last => IsEmpty ? null : MoveResults[Count - 1];

        public Smr Get(int index) => MoveResults[index];

        public void Add(Smr moveResult) => MoveResults.Add(moveResult);

        /// <summary>
        /// Removes and returns the last round, null when there is none.
        /// </summary>
        public Smr RemoveLast()
        {
            Smr last = Last;
            if (last != null)
                MoveResults.RemoveAt(Count - 1);
            return last;
        }

        public IEnumerator<Smr> GetEnumerator() => MoveResults.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
