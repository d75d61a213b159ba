/*
 * Binds the generic training logic to ToppingPage, ToppingContainer settings and
 * ToppingStoredMoveResult moves, and exposes the fixed scoring constants the interface requires.
 * As in free training, the page is held weakly and best scores come from StatsHelper. The normal
 * and tournament variants differ in storage type and history property. Only the normal one passes
 * a saved topping score to the page.
 */
using TalreLia.game;
using TalreLia.pages;
using TalreLia.save;
using TalreLia.utils;

namespace TalreLia.pagesimpl
{
    public interface ITopping : ITraining
    {
        public ToppingMovesHistory StoredMovesHistory { get; set; }

        /// <summary>
        /// Scoring constants each implementation must expose; ToppingImpl returns fixed values.
        /// </summary>
        public int topFoundBonus { get; }
        public int topFoundBonusReductionPerHelpValueUsed { get; }
        public int completePartyBonusNoHelpUsed { get; }
        public int completePartyBonusOneHelpUsed { get; }
        public int completePartyBonusTwoHelpsUsed { get; }

        public TrainingContainer GetCurrentTrainingContainer(GameSettings gameSettings, bool isJokerGame,
            DuplicateTimeSettings timeSettings, int odsNum, VocLevel vocLevel, ToppingMode toppingMode,
            int penaltySec);
    }

    public abstract class ToppingImpl<Tgsage> : TrainingImpl<ToppingPage, ToppingMovesHistory,
        ToppingStoredMoveResult, ToppingContainer, Tgsage>, ITopping
        where Tgsage : TrainingGameStorage<ToppingStoredMoveResult>
    {
        private WeakReference<ToppingPage> ToppingPageRef { get; }

        protected ToppingImpl(ToppingPage toppingPage) : base(new ToppingMovesHistory())
        {
            ToppingPageRef = new WeakReference<ToppingPage>(toppingPage);
        }

        /// <summary>
        /// Returns a ToppingContainer typed as its base; GetBestScoresContainers casts back to
        /// ToppingContainer, so containers passed there must be of that type.
        /// </summary>
        public TrainingContainer GetCurrentTrainingContainer(GameSettings gameSettings, bool isJokerGame,
            DuplicateTimeSettings timeSettings, int odsNum, VocLevel vocLevel, ToppingMode toppingMode,
            int penaltySec)
        {
            return new ToppingContainer(gameSettings, isJokerGame, timeSettings, odsNum, vocLevel, toppingMode,
                penaltySec);
        }

        /// <summary>
        /// The bonus of a top found, less 40 a clue, as the page scores it. No end-of-game bonus is
        /// given.
        /// </summary>
        public int topFoundBonus => 200;
        public int topFoundBonusReductionPerHelpValueUsed => 40;
        public int completePartyBonusNoHelpUsed => 0;
        public int completePartyBonusOneHelpUsed => 0;
        public int completePartyBonusTwoHelpsUsed => 0;

        protected override ToppingMovesHistory CreateEmptyMoveHistory()
        {
            return new ToppingMovesHistory();
        }

        protected override ToppingPage GetPage()
        {
            // Null once the page has been collected, as the reference is weak.
            ToppingPageRef.TryGetTarget(out var toppingPage);
            return toppingPage;
        }

        protected override GameScoreContainer GetBestScoreContainer(ToppingContainer toppingContainer,
            bool includingLastOne)
        {
            return StatsHelper.GetToppingBestScoreContainer(toppingContainer, includingLastOne);
        }
    }

    public class NormalTopping : ToppingImpl<ToppingGameStorage>
    {
        public NormalTopping(ToppingPage toppingPage) : base(toppingPage)
        {
        }

        protected override void LoadGame(ToppingGameStorage toppingGameStorage)
        {
            base.LoadGame(toppingGameStorage);
            StoredMovesHistory = toppingGameStorage.ToppingMovesHistory ?? CreateEmptyMoveHistory();
            // Runs after the history swap: only the normal variant restores the saved topping
            // score on the page.
            GetPage().LoadGame(toppingGameStorage.ToppingScore);
        }
    }

    public class TournamentTopping : ToppingImpl<ToppingTournamentGameStorage>
    {
        public TournamentTopping(ToppingPage toppingPage) : base(toppingPage)
        {
        }

        protected override void LoadGame(ToppingTournamentGameStorage toppingGameStorage)
        {
            base.LoadGame(toppingGameStorage);
            // For tournament games only the history is restored, no topping score.
            StoredMovesHistory = toppingGameStorage.ToppingTournamentMovesHistory ?? CreateEmptyMoveHistory();
        }
    }
}
