/*
 * Contracts for training boards. IBoard loads a stored game and gives the last hand letters.
 * ITraining adds statistics on rounds, tops and scrabbles, plus per-round results. IFreeTraining
 * and ITopping each add their own moves history type and a builder for the current training
 * container.
 */
using TalreLia.board;
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.save;
using TalreLia.utils;

namespace TalreLia.pagesimpl;

public interface IBoard
{

    public HandLetters GetLastHandLetters { get; }

    public bool TryLoadGame(IGameStorage gameStorage);

    public void InitStoredMovesHistory();

}

public interface ITraining : IBoard
{

    public Pair<GameScoreContainer, GameScoreContainer> GetBestScoresContainers(TrainingContainer noTypedTrainingContainer, DrivenGame drivenGame, PreciseTrainingMode preciseTrainingMode, bool isTheEndOfGame);

    public int GetFoundScrabblesNumber(int lettersNumber);

    public int GetTotalScrabblesNumber(int lettersNumber);

    public int GetPlayedRoundsNumber();

    public int GetFoundTopsNumber();

    public string GetTextRounds();

    public StoredMoveResult GetStoredMoveResult(int roundIndex);

}

public interface IFreeTraining : ITraining, IBoard
{

    public FreeTrainingMovesHistory StoredMovesHistory { get; set; }

    public TrainingContainer GetCurrentTrainingContainer(GameSettings gameSettings, bool isJokerGame, DuplicateTimeSettings timeSettings, int odsNum, VocLevel vocLevel);

}

public interface ITopping : ITraining, IBoard
{

    public ToppingMovesHistory StoredMovesHistory { get; set; }

    /// <summary>
    /// Takes the same arguments as the free-training builder, plus a ToppingMode and a penalty in
    /// seconds for a top not found.
    /// </summary>
    public TrainingContainer GetCurrentTrainingContainer(GameSettings gameSettings, bool isJokerGame, DuplicateTimeSettings timeSettings, int odsNum, VocLevel vocLevel, ToppingMode toppingMode, int topNotFoundPenaltySec);

}
