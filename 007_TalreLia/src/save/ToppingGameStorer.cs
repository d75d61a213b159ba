/*
 * Saves and reloads normal topping games as JSON in the topping file under the save folder,
 * layering the topping score and move history on top of the training fields.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Newtonsoft.Json;

namespace TalreLia.save;

public class ToppingGameStorer : TrainingGameStorer<ToppingPage, ToppingMovesHistory, ToppingGameStorage, ToppingStoredMoveResult>, IToppingGameStorer
{
    // Override

    protected override void FillNewContainer(
        ToppingGameStorage newContainer,
        ToppingGameStorage storedContainer,
        ToppingPage toppingPage,
        ISet<WhatToStoreFlag> whatToStore,
        int userWordIndex)
    {
        base.FillNewContainer(newContainer, storedContainer, toppingPage, whatToStore, userWordIndex);
        newContainer.ToppingMovesHistory = whatToStore.Contains(WhatToStoreFlag.MOVES_HISTORY)
            ? toppingPage.ToppingStoredMovesHistory
            : storedContainer.ToppingMovesHistory;
        // Taken from the page on every save, whatever the flags, unlike the move history above,
        // which is copied from the stored container when MOVES_HISTORY is absent.
        newContainer.ToppingScore = toppingPage.ToppingScore;
    }

    protected override ToppingGameStorage CreateGameStorage() => new();

    protected override ToppingGameStorage? DeserializeContainer(string json) =>
        JsonConvert.DeserializeObject<ToppingGameStorage>(json);

    protected override string? StoringFilePath => Path.Combine(FileTool.SaveFolder, "topping");
}
