/*
 * Keeps the in-progress topping tournament game as a CurrentGameBackupDb row in the tournament
 * session database instead of a file. SaveGame copies the board, hands, scores, truncated
 * last-move solutions and move history into that row, and LoadGame reads the first row back,
 * deserializes its JSON columns and loads them into a ToppingTournamentGameStorage. HasStoredGame
 * and RemoveStoredGame work on the same table.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Newtonsoft.Json;
using TalreLia.board;
using TalreLia.ToppingTournament;
using System.Linq;

namespace TalreLia.save;

public class ToppingTournamentGameStorer : TrainingGameStorer<ToppingPage, ToppingMovesHistory, ToppingTournamentGameStorage, ToppingStoredMoveResult>, IToppingGameStorer
{
    public override void RemoveStoredGame()
    {
        // Deletes by primary key 0 through SQLite-net; the null-conditional skips the call when
        // TournamentSessionDatabase is null.
        TournamentDataHandler.TournamentSessionDatabase?.Delete<CurrentGameBackupDb>(0);
    }

    public override bool HasStoredGame()
    {
        // True as soon as the table holds any row.
        return TournamentDataHandler.TournamentSessionDatabase.Table<CurrentGameBackupDb>().Any();
    }

    public override void SaveGame(ToppingPage toppingPage, ISet<WhatToStoreFlag> whatToStore, int userWordIndex)
    {
        // Ignores whatToStore: every field is written on each save, so there is no merge with an
        // earlier save as in the file storers.
        var board = toppingPage.Board;
        SolutionsList? solutionsList = null;
        var lastHistoryMove = board.LastHistoryMove;
        // Cut to Constants.MAX_STORED_WORDS_NUMBER, as TrainingGameStorer does; with no last move
        // it stays null and the chosen index below falls back to 0.
        if (lastHistoryMove != null)
            solutionsList = lastHistoryMove.MoveResult.SolutionsList.GetTruncatedList(Constants.MAX_STORED_WORDS_NUMBER);
        CurrentGameBackupDb backup = new(
            board.BoardLetters,
            board.LastHistoryMove?.HandLetters,
            solutionsList,
            board.LastHistoryMove?.MoveResult.ChosenWordIndex ?? 0,
            toppingPage.BaseHandLetters,
            toppingPage.MaxScore,
            board.MovesNumber,
            toppingPage.UserScore,
            userWordIndex,
            toppingPage.ToppingStoredMovesHistory
        );

        // InsertOrReplace overwrites a row with the same primary key rather than adding a second
        // one.
        TournamentDataHandler.TournamentSessionDatabase.InsertOrReplace(backup);
    }

    public override ToppingTournamentGameStorage? LoadGame()
    {
        // Il ne peut y avoir qu'un element dans la liste des parties en cours. On recupere donc delement unique dans la liste.
        var define = TournamentDataHandler.TournamentSessionDatabase.Table<CurrentGameBackupDb>();
        // With no row, backup is null and every value below takes its fallback: nulls for the JSON
        // parts, 0 for scores and counts, -1 for the user word index; a storage is still returned,
        // never null.
        CurrentGameBackupDb? backup = define.Any() ? define.First() : null;

        // On recupere les donnees de la partie en cours du joueurs, en prenant soin de ne RIEN modifier du joueur.
        string? boardLettersJson = backup?.BoardLettersJson;
        string? lastMoveHandLettersJson = backup?.LastMoveHandLettersJson;
        string? lastHistoryMoveSolutionsJson = backup?.LastHistoryMoveSolutionsJson;
        int lastHistoryMoveChosenWordIndex = backup?.LastHistoryMoveChosenWordIndex ?? 0;
        string? handLettersJson = backup?.HandLettersJson;
        int maxScore = backup?.MaxScore ?? 0;
        int roundsNumber = backup?.RoundsNumber ?? 0;
        int userScore = backup?.PlayerScore ?? 0;
        int userWordIndex = backup?.PlayerWordIndex ?? -1;
        var movesHistoryJson = backup?.MovesHistoryJson;

        BoardLetters? boardLetters = null;
        HandLetters? letters = null;
        SolutionsList? solutionsList = null;
        HandLetters? handLetters = null;
        ToppingMovesHistory? movesHistory = null;

        if (boardLettersJson != null)
            boardLetters = JsonConvert.DeserializeObject<BoardLetters>(boardLettersJson);
        if (lastMoveHandLettersJson != null)
            letters = JsonConvert.DeserializeObject<HandLetters>(lastMoveHandLettersJson);
        if (lastHistoryMoveSolutionsJson != null)
            solutionsList = JsonConvert.DeserializeObject<SolutionsList>(lastHistoryMoveSolutionsJson);
        if (handLettersJson != null)
            handLetters = JsonConvert.DeserializeObject<HandLetters>(handLettersJson);
        if (movesHistoryJson != null)
            movesHistory = JsonConvert.DeserializeObject<ToppingMovesHistory>(movesHistoryJson);

        // On alimente l'object storage
        ToppingTournamentGameStorage storage = CreateGameStorage();
        storage.Set(boardLetters, letters, solutionsList, lastHistoryMoveChosenWordIndex, handLetters,
            maxScore, roundsNumber, userScore, userWordIndex, movesHistory);
        return storage;
    }

    // Override
    protected override ToppingTournamentGameStorage CreateGameStorage() => new();

    /// <summary>
    /// These file-based hooks are marked by AssertTool.ShouldNotBeCalled, since this storer
    /// overrides saving, loading, checking and removing to use the database; each returns null
    /// after the assertion.
    /// </summary>
    protected override ToppingTournamentGameStorage? DeserializeContainer(string json)
    {
        AssertTool.ShouldNotBeCalled();
        return null;
    }

    protected override string? StoringFilePath
    {
        get
        {
            AssertTool.ShouldNotBeCalled();
            return null;
        }
    }
}
