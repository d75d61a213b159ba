/*
 * Connects free-training loading to the generic training load task. The abstract class fixes the
 * page, moves history and move result types and reports FREE_TRAINING as the mode. Each concrete
 * task only chooses which storer to build: the file-backed one for normal games or the
 * database-backed one for tournament games.
 */
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save {
    //Task launched in background for loading a FreeTraining game
    public abstract class LoadFreeTrainingGameTask<Gster,GStge> : LoadTrainingGameTask<Gster, GStge, FreeTrainingPage, FreeTrainingMovesHistory, StoredMoveResult>
        where Gster : TrainingGameStorer<FreeTrainingPage, FreeTrainingMovesHistory, GStge,StoredMoveResult>
        where GStge : TrainingGameStorage<StoredMoveResult>
    {
        public LoadFreeTrainingGameTask(ILoadingGamePage loadingGamePage) : base(loadingGamePage) {
        }

        /// <summary>
        /// Both concrete free-training tasks inherit this mode.
        /// </summary>
        protected override TrainingMode Mode => TrainingMode.FREE_TRAINING;
    }
    public class LoadNormalFreeTrainingGameTask : LoadFreeTrainingGameTask<FreeTrainingGameStorer, FreeTrainingGameStorage>
    {
        public LoadNormalFreeTrainingGameTask(ILoadingGamePage loadingGamePage) : base(loadingGamePage) { }

        /// <summary>
        /// File-backed storer that reads the "free_training" save.
        /// </summary>
        protected override FreeTrainingGameStorer CreateGameStorer() => new FreeTrainingGameStorer();
    }

    public class LoadFreeTrainingTournamentGameTask : LoadFreeTrainingGameTask<FreeTrainingTournamentGameStorer, FreeTrainingTournamentGameStorage>
    {
        public LoadFreeTrainingTournamentGameTask(ILoadingGamePage loadingGamePage) : base(loadingGamePage) { }

        /// <summary>
        /// Tournament storer that reads from the tournament session database instead of a file.
        /// </summary>
        protected override FreeTrainingTournamentGameStorer CreateGameStorer() => new FreeTrainingTournamentGameStorer();
    }


}
