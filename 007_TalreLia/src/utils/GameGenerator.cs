/*
 * Builds a complete duplicate game by playing the top-ranked move each round on a shared board and
 * rack. GenerateGame calls CreateNewRound repeatedly. Each call draws a rack, searches and ranks
 * moves, records the rack text and best word, then applies that move to the same Board and
 * HandLetters objects, so rounds must be generated in order. The collected GameRound list becomes
 * a Game whose MaxScore is the sum of the best words' points.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLia.board;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.ToppingTournament;

namespace TalreLia.utils
{
    public static class GameGenerator
    {
        /// <summary>
        /// Returns null if a round cannot be generated, never a partial game; a rack that allows no
        /// word ends the game. A truncatedGameRoundsNumber of 0 means no round limit.
        /// </summary>
        public static Game GenerateGame(GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel,
            TournamentGameMode tournamentGameMode, int truncatedGameRoundsNumber = 0)
        {
            var gameRounds = new List<GameRound>();

            var board = new Board();
            var handLetters = new HandLetters(gameSettings.PulledLettersNumber);

            bool roundsSuccessfullyGenerated;

            GameRound round;

            int roundNum;

            // The loop stops after the first null round, when IsEndOfGame reports the end for the
            // updated board and rack, or once roundNum reaches a nonzero
            // truncatedGameRoundsNumber. With a limit of 3, the check 3 < 3 fails after the third
            // round is added, leaving exactly 3 rounds.
            do
            {
                roundNum = gameRounds.Count + 1;

                // CreateNewRound changes board and handLetters, and the loop condition is checked
                // afterwards on that updated state.
                round = CreateNewRound(roundNum, board, handLetters, gameSettings, isJokerGame, odsNum, vocLevel, out var noWordPossible);
                if (round != null)
                    gameRounds.Add(round);

                // A rack that allows no word ends the game, as in training; the rounds before it make
                // the game.
                roundsSuccessfullyGenerated = round != null || (noWordPossible && gameRounds.Count > 0);
            } while (round != null && !BoardPage.IsEndOfGame(
                board, handLetters, LettersPullMode.DUPLICATE, round.BestWord, isJokerGame
            ) && (truncatedGameRoundsNumber == 0 || roundNum < truncatedGameRoundsNumber));

            // A null round caused by a sorting problem leaves noWordPossible false and makes the
            // whole result null. A first rack that allows no word also gives null, because no
            // rounds were kept before it.
            var game = roundsSuccessfullyGenerated
                ? new Game(gameRounds, gameSettings, isJokerGame, odsNum, vocLevel,
                    tournamentGameMode, truncatedGameRoundsNumber)
                : null;

            return !roundsSuccessfullyGenerated
                ? null
                : game;
        }

        /// <summary>
        /// Plays one round: draws a new rack, finds and sorts moves, applies the best one to board
        /// and rack. Returns null when no move exists (noWordPossible) or sorting reports a problem;
        /// board and rack are then left as they were after the draw.
        /// </summary>
        private static GameRound CreateNewRound(int roundNum, Board board, HandLetters handLetters,
            GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel, out bool noWordPossible)
        {
            // This copy of the rack is taken before the draw and is passed, together with the
            // drawn rack, to GetHandLettersText to build the round's rack text.
            var handTable = new HandLetters(handLetters);

            var (newHandResult, loadedVocLevel) = HandLetters.GenerateNewHand(
                handLetters, LettersPullMode.DUPLICATE, board, gameSettings, isJokerGame, odsNum, vocLevel
            );

            // A LETTERS_REJECTED draw result is passed on as forceJokerLetterPull when the rack
            // text is built.
            var forceJokerLetterPull = newHandResult == HandLetters.GenerateHandResult.LETTERS_REJECTED;

            // This is computed from the board and rack before any move is applied, and it is used
            // later when sorting.
            var lettersPull = BaseLettersPull.GetLettersPull(board, handLetters);

            var newHandTable = handLetters.NewHandTable;

            // The search always uses VocLevel.ADULT. The requested vocLevel and the loadedVocLevel
            // from the draw only reach SortSolutions.
            var solutionsList = FindWordsHelper.FindBestMoves(BasePage.PlatformDependant, null, board, newHandTable,
                gameSettings, false, odsNum, VocLevel.ADULT);

            noWordPossible = solutionsList.Empty;
            if (noWordPossible)
            {
                Logger.Log("Aucune solution trouvée avec ces lettres");
                return null;
            }

            var sortSolutionsResult = solutionsList.SortSolutions(false, LettersPullMode.DUPLICATE,
                isJokerGame, board, handLetters, lettersPull, null, odsNum, vocLevel, loadedVocLevel);

            // A non-null result signals a problem. It is logged and the round is dropped with
            // noWordPossible false, which makes GenerateGame return null.
            if (sortSolutionsResult != null)
            {
                Logger.Log(sortSolutionsResult.Tag + " / " + sortSolutionsResult.FirstLogParam + " / " +
                           sortSolutionsResult.SecondLogParam);
                return null;
            }

            var handLettersText = StoredMoveResult.GetHandLettersText(
                handTable, handLetters, forceJokerLetterPull, false, 0
            ) + "";

            // After sorting, index 0 is the move that will be played.
            var best = solutionsList.Get(0);

            NewWord jokerReplacedWord;
            // For joker games the round keeps a NewWord built from best before
            // TryReplaceJokerLetter runs on best, while AddWord below receives solutionsList after
            // that call. The stored word and its Points therefore come from the move as found.
            if (isJokerGame)
            {
                jokerReplacedWord = new NewWord(best);
                best.TryReplaceJokerLetter(board, handLetters);
            }
            else
            {
                jokerReplacedWord = best;
            }

            // The result is applied to handLetters straight away, so the next round draws against
            // the updated board and rack.
            var newBoard = board.AddWord(handLetters, solutionsList, true, odsNum);
            handLetters.Apply(newBoard);

            return new GameRound(handLettersText, jokerReplacedWord, solutionsList.IsoTopsNumber);
        }

        public class GameRound
        {
            /// <summary>
            /// isoTopsNumber defaults to -1 when a caller has no count to give.
            /// </summary>
            public GameRound(string handLetters, NewWord bestWord,
                int isoTopsNumber = -1)
            {
                HandLettersText = handLetters;
                BestWord = bestWord;
                IsoTopsNumber = isoTopsNumber;
            }

            public string HandLettersText { get; }
            public NewWord BestWord { get; }
            public int IsoTopsNumber { get; }
        }

        public class Game
        {
            public Game(List<GameRound> rounds, GameSettings gameSettings,
                bool isJokerGame, int odsNum, VocLevel vocLevel, TournamentGameMode tournamentGameMode,
                int truncatedGameRoundsNumber)
            {
                // Each Game gets a fresh identifier at construction, so two games with equal
                // rounds still have different Ids.
                Id = DatabaseTool.GenerateUuid;

                Rounds = rounds;
                GameSettings = gameSettings;
                IsJokerGame = isJokerGame;
                OdsNum = odsNum;
                VocLevel = vocLevel;
                TournamentGameMode = tournamentGameMode;
                TruncatedGameRoundsNumber = truncatedGameRoundsNumber;
            }

            public string Id { get; }
            public TournamentGameMode TournamentGameMode { get; }
            public List<GameRound> Rounds { get; }
            public GameSettings GameSettings { get; }
            public bool IsJokerGame { get; }
            public int OdsNum { get; }
            public VocLevel VocLevel { get; }
            public int TruncatedGameRoundsNumber { get; }
            /// <summary>
            /// This is recomputed on each access from Rounds, so it follows any change made to that
            /// list after construction.
            /// </summary>
            public int MaxScore => Rounds.Sum(round => round.BestWord.Points);
        }
    }
}
