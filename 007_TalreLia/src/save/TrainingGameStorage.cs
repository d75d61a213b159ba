/*
 * Adds to GameStorage the training fields needed to rebuild the last history move, the user's word
 * index, the max score and the driven game file path.
 */
using TalreLia.board;
using TalreLia.utils;
using Newtonsoft.Json;

namespace TalreLia.save;

[Serializable]
public class TrainingGameStorage<Smr> : GameStorage<Smr>, ITrainingGameStorage where Smr : StoredMoveResult
{
    // Properties
    [JsonProperty("user_word_index")]
    public int UserWordIndex { get; set; }

    [JsonProperty("last_history_move_words_list")]
    public SolutionsList? LastHistoryMoveWordsList { get; set; }

    [JsonProperty("last_history_move_chosen_word_index")]
    public int LastHistoryMoveChosenWordIndex { get; set; }

    [JsonProperty("max_score")]
    public int MaxScore { get; set; }

    [JsonProperty("game_file_path")]
    public string? GameFilePath { get; set; }

    [JsonProperty("is_path_relative")]
    public bool IsPathRelative { get; set; }

    // Override
    [JsonIgnore]
    public override bool HasLastHistoryMoveData => LastHistoryMoveWordsList != null;

    /// <summary>
    /// Always builds a MoveResult, even from a null words list; HasLastHistoryMoveData is what
    /// tells whether the list was stored.
    /// </summary>
    public override MoveResult? BuildMoveResult()
    {
        return new MoveResult(LastHistoryMoveWordsList, LastHistoryMoveChosenWordIndex);
    }
}
