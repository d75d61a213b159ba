/*
 * Read-only view of a stored game: its letters, its moves count and a rebuilt MoveResult. Training
 * storage adds a maximum score, and each storer interface only removes a stored game.
 */
using TalreLia.board;

namespace TalreLia.save;

public interface IGameStorage
{

    public BoardLetters BoardLetters { get; }

    public HandLetters HandLetters { get; }

    public HandLetters LastHistoryMoveHandLetters { get; }

    public int MovesNumber { get; }

    public bool HasLastHistoryMoveData { get; }

    public MoveResult BuildMoveResult();

}

public interface ITrainingGameStorage : IGameStorage
{

    public int MaxScore { get; }

}

public interface IFreeTrainingGameStorer
{

    public void RemoveStoredGame();

}

public interface IToppingGameStorer
{

    public void RemoveStoredGame();

}
