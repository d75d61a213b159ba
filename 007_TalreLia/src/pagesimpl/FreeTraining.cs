/*
 * Binds the generic training logic to FreeTrainingPage, plain TrainingContainer settings and
 * StoredMoveResult moves. The abstract base holds the page through a weak reference and reads best
 * scores through StatsHelper. The two concrete classes differ only in the storage type they load
 * and the history property they read from it.
 */
using TalreLia.game;
using TalreLia.pages;
using TalreLia.save;
using TalreLia.utils;

namespace TalreLia.pagesimpl
{
    public interface IFreeTraining : ITraining
    {
        public FreeTrainingMovesHistory StoredMovesHistory { get; set; }

        public TrainingContainer GetCurrentTrainingContainer(GameSettings gameSettings, bool isJokerGame,
            DuplicateTimeSettings storedDuplicateTimeSettings, int odsNum, VocLevel vocLevel);
    }

    public abstract class FreeTrainingImpl<Tgsage> : TrainingImpl<FreeTrainingPage, FreeTrainingMovesHistory,
        StoredMoveResult, TrainingContainer, Tgsage>, IFreeTraining
        where Tgsage : TrainingGameStorage<StoredMoveResult>
    {
        /// <summary>
        /// Weak, so this helper does not keep the page alive; GetPage returns null once the page is
        /// collected.
        /// </summary>
        private WeakReference<FreeTrainingPage> FreeTrainingPageRef { get; }

        public FreeTrainingImpl(FreeTrainingPage freeTrainingPage) : base(new FreeTrainingMovesHistory())
        {
            FreeTrainingPageRef = new WeakReference<FreeTrainingPage>(freeTrainingPage);
        }

        /// <summary>
        /// Builds a fresh container from the arguments on each call; no state of this helper goes
        /// into it.
        /// </summary>
        public TrainingContainer GetCurrentTrainingContainer(GameSettings gameSettings, bool isJokerGame,
            DuplicateTimeSettings storedDuplicateTimeSettings, int odsNum, VocLevel vocLevel)
        {
            return new TrainingContainer(gameSettings, isJokerGame, storedDuplicateTimeSettings, odsNum, vocLevel);
        }

        protected override FreeTrainingMovesHistory CreateEmptyMoveHistory()
        {
            return new FreeTrainingMovesHistory();
        }

        protected override GameScoreContainer GetBestScoreContainer(TrainingContainer trainingContainer,
            bool includingLastOne)
        {
            return StatsHelper.GetFreeTrainingBestScoreContainer(trainingContainer, includingLastOne);
        }

        protected override FreeTrainingPage GetPage()
        {
            FreeTrainingPageRef.TryGetTarget(out var freeTrainingPage);
            return freeTrainingPage;
        }
    }

    public class NormalFreeTraining : FreeTrainingImpl<FreeTrainingGameStorage>
    {
        public NormalFreeTraining(FreeTrainingPage freeTrainingPage) : base(freeTrainingPage)
        {
        }

        protected override void LoadGame(FreeTrainingGameStorage freeTrainingGameStorage)
        {
            // Base loading runs first and feeds the page; the history is swapped afterwards, with
            // an empty one when the save holds none.
            base.LoadGame(freeTrainingGameStorage);
            StoredMovesHistory = freeTrainingGameStorage.FreeTrainingMovesHistory ?? CreateEmptyMoveHistory();
        }
    }

    public class TournamentFreeTraining : FreeTrainingImpl<FreeTrainingTournamentGameStorage>
    {
        public TournamentFreeTraining(FreeTrainingPage freeTrainingPage) : base(freeTrainingPage)
        {
        }

        protected override void LoadGame(FreeTrainingTournamentGameStorage freeTrainingGameStorage)
        {
            base.LoadGame(freeTrainingGameStorage);
            // Same order as the normal variant, but the history comes from the tournament
            // storage's own property.
            StoredMovesHistory =
                freeTrainingGameStorage.FreeFreeTrainingTournamentMovesHistory ?? CreateEmptyMoveHistory();
        }
    }
}
