/*
 * Saves and loads normal free-training games in a file named "free_training" in the save folder,
 * using the generic training storer's load and save flow. This class supplies the concrete
 * container, plain Newtonsoft deserialization, and one extra field, the moves history, on top of
 * the fields the base fill copies.
 */
using TalreLia.tools;
using TalreLia.utils;
using Newtonsoft.Json;

namespace TalreLia.save
{
    public class FreeTrainingGameStorer : TrainingGameStorer<pages.FreeTrainingPage, FreeTrainingMovesHistory, FreeTrainingGameStorage, StoredMoveResult>, IFreeTrainingGameStorer
    {
        protected override FreeTrainingGameStorage CreateGameStorage() {
            return new FreeTrainingGameStorage();
        }

        /// <summary>
        /// The base fill runs first. Then the moves history follows the same rule as the other
        /// fields: it comes from the page when MOVES_HISTORY is requested, otherwise it is kept
        /// from the stored container.
        /// </summary>
        protected override void FillNewContainer(FreeTrainingGameStorage newContainer, FreeTrainingGameStorage storedContainer, pages.FreeTrainingPage boardPage, ISet<WhatToStoreFlag> whatToStore, int userWordIndex) {
            base.FillNewContainer(newContainer, storedContainer, boardPage, whatToStore, userWordIndex);
            // The cast requires the page's StoredMovesHistory to be a FreeTrainingMovesHistory;
            // any other type throws InvalidCastException. If there was no readable file, the
            // stored container is a new one, so its history is null.
            newContainer.FreeTrainingMovesHistory = whatToStore.Contains(WhatToStoreFlag.MOVES_HISTORY) ? 
                (FreeTrainingMovesHistory)boardPage.StoredMovesHistory : storedContainer.FreeTrainingMovesHistory;
        }

        protected override FreeTrainingGameStorage DeserializeContainer(string json) {
            var freeTrainingMovesHistory = JsonConvert.DeserializeObject<FreeTrainingGameStorage>(json);
            return freeTrainingMovesHistory;
        }

        protected override string StoringFilePath => Path.Combine(TalreLia.tools.FileTool.SaveFolder, "free_training");

    }
}
