using Newtonsoft.Json;

namespace TalreLia.board;

/// <summary>
/// The solutions found for one round and the index of the one chosen among them.
/// </summary>
[Serializable]
public class MoveResult
{
    public MoveResult()
    {
    }

    public MoveResult(SolutionsList solutionsList, int chosenWordIndex = 0)
    {
        SolutionsList = solutionsList;
        ChosenWordIndex = chosenWordIndex;
    }

    /// <summary>
    /// The copy shares the solutions list; choosing another word in it leaves the source alone.
    /// </summary>
    public MoveResult(MoveResult moveResult)
        : this(moveResult.SolutionsList, moveResult.ChosenWordIndex)
    {
    }

    [JsonProperty("solutions_list")]
    public SolutionsList SolutionsList { get; set; }

    [JsonProperty("chosen_word_index")]
    public int ChosenWordIndex { get; set; }

    [JsonIgnore]
    public NewWord CurrentMove => SolutionsList?.Get(ChosenWordIndex);

    /// <summary>
    /// Chooses the solution equal to newWord; -1 when the list does not hold it.
    /// </summary>
    public void SetWordIndexFromNewWord(NewWord newWord)
    {
        ChosenWordIndex = SolutionsList.IndexOf(newWord, false);
    }
}
