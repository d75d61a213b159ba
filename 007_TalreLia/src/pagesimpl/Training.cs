/*
 * Generic training logic shared by free training and topping. It answers round, top and scrabble
 * counts from the moves history, exports the rounds as text, and restores the page from a
 * TrainingGameStorage. Best-score containers come from a driven game when one is given, otherwise
 * from the subclass's own GetBestScoreContainer. GetBestScoresContainers returns a pair: the first
 * built with isSecondary false, the second with it true.
 */
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.save;
using TalreLia.utils;

namespace TalreLia.pagesimpl
{
    public interface ITraining : IBoard
    {
        public StoredMoveResult GetStoredMoveResult(int roundIndex);

        public Pair<GameScoreContainer, GameScoreContainer> GetBestScoresContainers(TrainingContainer
            noTypedTrainingContainer, DrivenGame concernedDrivenGame, PreciseTrainingMode preciseTrainingMode,
            bool isTheEndOfGame = false);

        public int GetFoundScrabblesNumber(int lettersNumber);

        public int GetTotalScrabblesNumber(int lettersNumber);

        public int GetPlayedRoundsNumber();

        public int GetFoundTopsNumber();

        public string GetTextRounds();
    }

    public abstract class TrainingImpl<Tp, Mh, Smr, Tc, Tgs> : BoardImpl<Tp, Mh, Tgs, Smr>, ITraining
        where Tp : TrainingPage
        where Mh : MovesHistory<Smr>
        where Smr : StoredMoveResult
        where Tc : TrainingContainer
        where Tgs : TrainingGameStorage<Smr>
    {
        protected TrainingImpl(Mh storedMovesHistory) : base(storedMovesHistory)
        {
        }

        public StoredMoveResult GetStoredMoveResult(int roundIndex)
        {
            // Index range and out-of-range behaviour are those of the history's Get.
            return StoredMovesHistory.Get(roundIndex);
        }

        protected abstract GameScoreContainer GetBestScoreContainer(Tc trainingContainer, bool includeLastOne);

        public Pair<GameScoreContainer, GameScoreContainer> GetBestScoresContainers(TrainingContainer
                noTypedTrainingContainer, DrivenGame concernedDrivenGame, PreciseTrainingMode preciseTrainingMode,
            bool isTheEndOfGame)
        {
            // Throws InvalidCastException unless the container is of this subclass's container
            // type.
            var container = (Tc)noTypedTrainingContainer;
            var gameScoreContainer = GetBestScoreContainer(container, preciseTrainingMode, concernedDrivenGame,
                isTheEndOfGame, false);
            var gameScoreContainerNotIncludingLastOne = GetBestScoreContainer(container, preciseTrainingMode,
                concernedDrivenGame,
                isTheEndOfGame, true);
            return new Pair<GameScoreContainer, GameScoreContainer>(gameScoreContainer,
                gameScoreContainerNotIncludingLastOne);
        }

        public int GetFoundScrabblesNumber(int lettersNumber)
        {
            return StoredMovesHistory.GetFoundScrabblesNumber(lettersNumber);
        }

        public int GetTotalScrabblesNumber(int lettersNumber)
        {
            return StoredMovesHistory.GetTotalScrabblesNumber(lettersNumber);
        }

        public int GetPlayedRoundsNumber()
        {
            return StoredMovesHistory.Count;
        }

        public int GetFoundTopsNumber()
        {
            return StoredMovesHistory.FoundTopsNumber;
        }

        public string GetTextRounds()
        {
            return GetTextRounds(StoredMovesHistory);
        }

        /// <summary>
        /// One exported round per stored move, in history order, built from its hand letters text
        /// and best word.
        /// </summary>
        private static string GetTextRounds(Mh roundsHistory)
        {
            var gameRounds = new List<GameGenerator.GameRound>();
            foreach (var storedMoveResult in roundsHistory)
            {
                gameRounds.Add(new GameGenerator.GameRound(
                    storedMoveResult.HandLettersText.ToString(),
                    storedMoveResult.BestWord,
                    -1));
            }

            return GameFileExport.GetTextRounds(gameRounds);
        }

        protected override void LoadGame(Tgs trainingGameStorage)
        {
            // Base first, so the page loads the whole storage, then its score, word index, game
            // file path and relative-path flag.
            base.LoadGame(trainingGameStorage);

            GetPage().LoadGame(trainingGameStorage.UserScore, trainingGameStorage.UserWordIndex,
                trainingGameStorage.GameFilePath, trainingGameStorage.IsPathRelative);
        }

        protected override void UpdateAfterLoadGame(Tgs trainingGameStorage)
        {
            // Replaces the base step, so UpdateNewMoveUi(null, -1) is not called here; the page
            // receives the storage instead.
            GetPage().UpdateAfterLoadGame(trainingGameStorage);
        }

        /// <summary>
        /// With a driven game, the primary call passes a null container and the secondary passes
        /// the container, both with !isTheEndOfGame. Without one, the primary asks the subclass
        /// with includeLastOne = !isTheEndOfGame and the secondary is null. So mid-game with no
        /// driven game the pair is (subclass result including the last move, null).
        /// </summary>
        private GameScoreContainer GetBestScoreContainer(Tc trainingContainer, PreciseTrainingMode preciseTrainingMode,
            DrivenGame drivenGame, bool isTheEndOfGame, bool isSecondary)
        {
            if (drivenGame != null)
            {
                return drivenGame.GetBestScoreContainer(isSecondary ? trainingContainer : null, preciseTrainingMode,
                    !isTheEndOfGame);
            }

            return !isSecondary
                ? GetBestScoreContainer(trainingContainer, null, preciseTrainingMode, !isTheEndOfGame)
                : null;
        }

        private GameScoreContainer GetBestScoreContainer(Tc trainingContainer, DrivenGame drivenGame,
            PreciseTrainingMode preciseTrainingMode, bool includeLastOne)
        {
            // Called above only with a null driven game, so there the subclass branch is always
            // taken.
            return drivenGame == null
                ? GetBestScoreContainer(trainingContainer, includeLastOne)
                : drivenGame.GetBestScoreContainer(trainingContainer, preciseTrainingMode);
        }
    }
}
