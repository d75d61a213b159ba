/*
 * Training save container that also carries the free-training moves history under its own JSON
 * key.
 */
using TalreLia.utils;
using Newtonsoft.Json;

namespace TalreLia.save
{
    public class FreeTrainingGameStorage : TrainingGameStorage<StoredMoveResult>
    {
        [JsonProperty("free_training_moves_history")]
        public FreeTrainingMovesHistory FreeTrainingMovesHistory { get; set; }
    }
}
