/*
 * Free-training version of the training logic, supplying the move history, best-score lookup,
 * history loading and page access that the base class calls.
 */
using TalreLia.pages;
using TalreLia.game;
using TalreLia.save;
using TalreLia.utils;

namespace TalreLia.pagesimpl;

public class FreeTrainingImpl : TrainingImpl<FreeTrainingPage, TrainingMovesHistory, StoredMoveResult, TrainingContainer, FreeTrainingGameStorage>
{
	/// <summary>
	/// The page is held weakly, so GetPage returns null once the page has been collected.
	/// </summary>
	private WeakReference<FreeTrainingPage> FreeTrainingPageRef { get; }

	public FreeTrainingImpl(FreeTrainingPage freeTrainingPage) : base(new TrainingMovesHistory()) { FreeTrainingPageRef = new WeakReference<FreeTrainingPage>(freeTrainingPage); }

	public static TrainingContainer GetCurrentTrainingContainer(GameSettings gameSettings, bool isJokerGame, DuplicateTimeSettings? storedDuplicateTimeSettings, int odsNum, VocLevel vocLevel)
	{
		return new TrainingContainer(gameSettings, isJokerGame, storedDuplicateTimeSettings, odsNum, vocLevel);
	}

	protected override TrainingMovesHistory CreateEmptyMoveHistory() { return new TrainingMovesHistory(); }

	protected override GameScoreContainer GetBestScoreContainer(TrainingContainer trainingContainer, bool includingLastOne = false) { return StatsHelper.GetFreeTrainingBestScoreContainer(trainingContainer, includingLastOne); }

	protected override void LoadGame(FreeTrainingGameStorage? trainingGameStorage)
	{
		base.LoadGame(trainingGameStorage);
		// The storage must be non-null here. A missing stored history becomes an empty one, so
		// StoredMovesHistory is never set to null.
		StoredMovesHistory = trainingGameStorage!.FreeTrainingMovesHistory ?? CreateEmptyMoveHistory();
	}
	protected override FreeTrainingPage? GetPage() { return FreeTrainingPageRef.TryGetTarget(out var page) ? page : null; }
}
