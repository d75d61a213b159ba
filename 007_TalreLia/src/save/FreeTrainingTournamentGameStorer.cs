/*
 * Keeps the free-training tournament game in the tournament session database as a
 * CurrentGameBackupDb row instead of in a file. SaveGame builds the row from the page and board
 * and writes it with InsertOrReplace. LoadGame reads the first row, deserializes its JSON fields
 * and fills a container through Set. HasStoredGame and RemoveStoredGame query and delete rows.
 * Because these overrides replace the file-based paths, the file hooks DeserializeContainer and
 * StoringFilePath only hit an assertion.
 */
using TalreLia.board;
using TalreLia.pages;
using TalreLia.ToppingTournament;
using TalreLia.tools;
using TalreLia.utils;
using Newtonsoft.Json;
using System.Linq;

namespace TalreLia.save
{
    public class FreeTrainingTournamentGameStorer : TrainingGameStorer<FreeTrainingPage, FreeTrainingMovesHistory, FreeTrainingTournamentGameStorage, StoredMoveResult>, IFreeTrainingGameStorer
    {
        public override void RemoveStoredGame() {
            // Deletes the row with primary key 0. When no session database is open, the
            // null-conditional skips the call.
            TournamentDataHandler.TournamentSessionDatabase?.Delete<CurrentGameBackupDb>(0);
        }

        public override bool HasStoredGame() {
            // Any row at all counts as a stored game.
            return TournamentDataHandler.TournamentSessionDatabase.Table<CurrentGameBackupDb>().Any();
        }

        /// <summary>
        /// whatToStore is not consulted here. Every save writes a full snapshot of the page and
        /// board, and userWordIndex is copied as given.
        /// </summary>
        public override void SaveGame(FreeTrainingPage freeTrainingPage, ISet<WhatToStoreFlag> whatToStore, int userWordIndex) {
            Board board = freeTrainingPage.Board;
            SolutionsList lastMoveSolutionsList = null;
            HistoryMove lastHistoryMove = board.LastHistoryMove;
            if (lastHistoryMove != null) {
                // Only the last move's solutions list is kept, after GetTruncatedList(1000). With
                // no history move it stays null.
                lastMoveSolutionsList = lastHistoryMove.MoveResult.SolutionsList.GetTruncatedList(1000);
            }
            // When there is no last move, its hand letters are null and its chosen word index
            // defaults to 0.
            CurrentGameBackupDb gameStorage = new CurrentGameBackupDb(board.BoardLetters, board.LastHistoryMove?.HandLetters,
                lastMoveSolutionsList, board.LastHistoryMove?.MoveResult.ChosenWordIndex ?? 0,
                freeTrainingPage.BaseHandLetters, freeTrainingPage.MaxScore,
                board.MovesNumber, freeTrainingPage.UserScore, userWordIndex, freeTrainingPage.StoredMovesHistory);

            // InsertOrReplace overwrites a row with the same primary key instead of failing on the
            // duplicate.
            TournamentDataHandler.TournamentSessionDatabase.InsertOrReplace(gameStorage);
        }
        public override FreeTrainingTournamentGameStorage LoadGame() {
            var tournamentData = TournamentDataHandler.TournamentSessionDatabase.Table<CurrentGameBackupDb>();
            // With an empty table storedData is null, and every read below falls back to a
            // default.
            CurrentGameBackupDb storedData = tournamentData.Any() ? tournamentData.First() : null;
            string boardLettersJson = storedData?.BoardLettersJson;
            string lastMoveHandLettersJson = storedData?.LastMoveHandLettersJson;
            string lastHistoryMoveWordsListJson = storedData?.LastHistoryMoveSolutionsJson;
            int lastHistoryMoveChosenWordIndex = storedData?.LastHistoryMoveChosenWordIndex ?? 0;
            string handLettersJson = storedData?.HandLettersJson;
            int maxScore = storedData?.MaxScore ?? 0;
            int roundsNumber = storedData?.RoundsNumber ?? 0;
            int playerScore = storedData?.PlayerScore ?? 0;
            // The user word index defaults to -1, while scores, rounds and the chosen index
            // default to 0. For example, an empty table yields UserWordIndex -1, MovesNumber 0 and
            // UserScore 0.
            int playerWordIndex = storedData?.PlayerWordIndex ?? -1;
            string movesHistoryJson = storedData?.MovesHistoryJson;

            BoardLetters boardLetters = null;
            HandLetters handLetters = null;
            SolutionsList lastHistoryMoveWordsList = null;
            HandLetters lastHistoryMoveHandLetters = null;
            FreeTrainingMovesHistory movesHistory = null;
            // Each JSON column is deserialized only when present. A missing column leaves its
            // object null rather than throwing.
            if (boardLettersJson != null) {
                boardLetters = JsonConvert.DeserializeObject<BoardLetters>(boardLettersJson);
            }
            if (lastMoveHandLettersJson != null) {
                handLetters = JsonConvert.DeserializeObject<HandLetters>(lastMoveHandLettersJson);
            }
            if (lastHistoryMoveWordsListJson != null) {
                lastHistoryMoveWordsList = JsonConvert.DeserializeObject<SolutionsList>(lastHistoryMoveWordsListJson);
            }
            if(handLettersJson != null) {
                lastHistoryMoveHandLetters = JsonConvert.DeserializeObject<HandLetters>(handLettersJson);
            }
            if (movesHistoryJson != null)
            {
                movesHistory = JsonConvert.DeserializeObject<FreeTrainingMovesHistory>(movesHistoryJson);
            }
            
            // CreateGameStorage gives a blank container, and Set then overwrites all of its
            // fields.
            var gameStorage = CreateGameStorage();
            // The local names are crossed: handLetters holds the last move's hand letters and
            // lastHistoryMoveHandLetters holds the current ones. Their positions match Set's
            // parameters, so each lands in the right property.
            gameStorage.Set(boardLetters, handLetters, lastHistoryMoveWordsList, lastHistoryMoveChosenWordIndex, lastHistoryMoveHandLetters, 
                maxScore, roundsNumber, playerScore, playerWordIndex, movesHistory);
            return gameStorage;
        }

        protected override FreeTrainingTournamentGameStorage CreateGameStorage() {
            return new FreeTrainingTournamentGameStorage();
        }

        /// <summary>
        /// Calling this triggers AssertTool.ShouldNotBeCalled.
        /// </summary>
        protected override FreeTrainingTournamentGameStorage DeserializeContainer(string json)
        {
            AssertTool.ShouldNotBeCalled();
            return null;
        }

        /// <summary>
        /// Calling this triggers AssertTool.ShouldNotBeCalled.
        /// </summary>
        protected override string StoringFilePath
        {
            get
            {
                AssertTool.ShouldNotBeCalled();
                return null;
            }
        }
    }
}
