/*
 * Storage for a normal topping game: the training fields plus the topping score and topping move
 * history, serialized under their own JSON keys.
 */
using TalreLia.utils;
using Newtonsoft.Json;

namespace TalreLia.save;

[Serializable]
public class ToppingGameStorage : TrainingGameStorage<ToppingStoredMoveResult>
{
    // Properties
    [JsonProperty("topping_score")]
    public float ToppingScore { get; set; }

    [JsonProperty("topping_moves_history")]
    public ToppingMovesHistory? ToppingMovesHistory { get; set; }

    // Public methods
    public void Set(float toppingScore)
    {
        ToppingScore = toppingScore;
    }
}
