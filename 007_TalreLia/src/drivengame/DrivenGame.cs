/*
 * Holds a game replayed from a game file: a list of rounds, each pairing a hand of drawn letters
 * with the top word to place, plus header data and a history of past scores. The main constructor
 * turns parallel lists of draws and solutions into rounds through DrivenGameRound.BuildFromTxt,
 * which parses the hand and passes the solution to DrivenGameWord.BuildFromParenthesisJoker;
 * BuildFromJson goes through BuildFromLowerCaseJoker instead. A second constructor builds an
 * invalid game that carries only an error kind, which ErrorText turns into a message. Scores
 * appended by AddScore are later filtered by training mode and time settings to pick the best one,
 * which becomes a score container.
 */
using System.Collections.Generic;
using TalreLia.board;
using TalreLia.game;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.drivengame
{
    public sealed class DrivenGame
    {
        public enum ErrorType
        {
            PARSING_ERROR,
            FILE_MISSING,
            NONE
        }

        public string GameFilePath { get; set; }
        public bool IsPathRelative { get; set; }
        /// <summary>
        /// A game whose path was switched by SetRelativeFilePath stops counting as external.
        /// </summary>
        public bool IsExternalGameFile => !IsPathRelative;

        /// <summary>
        /// Stays null for a game built with the error constructor, so RoundsNum, GetRound and
        /// ToString are meant for games built by one of the other two constructors.
        /// </summary>
        private List<DrivenGameRound> DrivenGameRounds { get; }
        public GameSettings GameSettings { get; }
        public bool IsJokerGame { get; }
        public VocLevel VocLevel { get; }
        /// <summary>
        /// May stay null until AddScore is called; GetBestScoreItem returns null while it is null.
        /// </summary>
        private List<GameFileHistoryItem> ScoresHistory { get; set; } // Nullable
        private string OdsVersion { get; }
        private ErrorType Error { get; }
        /// <summary>
        /// Holds -1 for an error game and 0 for a game built from rounds only;
        /// GetBestScoreContainer passes it on as the game's total points.
        /// </summary>
        private int TotalScore { get; }
        public bool IsValid => Error == ErrorType.NONE;

        public string ErrorText
        {
            get
            {
                // A valid game has no message, so callers get null here and not an empty string.
                if (IsValid)
                {
                    return null;
                }

                string errorText = "Un problème est survenu lors du chargement de la partie";
                // PARSING_ERROR adds no detail to the shared opening sentence, while FILE_MISSING
                // appends its reason before the closing sentence.
                switch (Error)
                {
                    case ErrorType.PARSING_ERROR:
                        break;
                    case ErrorType.FILE_MISSING:
                        errorText += " : le fichier n'existe plus";
                        break;
                }

                errorText += $".\nMalheureusement, la partie en cours va être perdue.";

                return errorText;
            }
        }

        /// <summary>
        /// Reads only the first character of OdsVersion as a digit, so "8.2" gives 8; with no
        /// version, as in the error and rounds-only constructors, it gives 9. int.Parse throws if
        /// that character is not a digit.
        /// </summary>
        public int OdsNum => OdsVersion != null ? int.Parse(OdsVersion[0].ToString()) : 9;

        /// <summary>
        /// Builds the invalid form: the header values get defaults, and DrivenGameRounds and
        /// ScoresHistory stay null.
        /// </summary>
        public DrivenGame(string gameFilePath, bool isPathRelative, ErrorType error)
        {
            GameFilePath = gameFilePath;
            IsPathRelative = isPathRelative;
            Error = error;
            OdsVersion = null;
            GameSettings = null;
            IsJokerGame = false;
            VocLevel = VocLevel.ADULT;
            TotalScore = -1;
        }

        /// <summary>
        /// Each solution pair holds the word first and the position second. tirages and solutions
        /// must have the same length, and every hand is limited by the header's
        /// PulledLettersNumber.
        /// </summary>
        public DrivenGame(string gameFilePath, bool isPathRelative, GameFileHeader gameFileHeader, int totalScore,
            IReadOnlyList<string> tirages, IReadOnlyList<Pair<string, string>> solutions,
            List<GameFileHistoryItem> scoresHistory)
        {
            Error = ErrorType.NONE;
            GameFilePath = gameFilePath;
            IsPathRelative = isPathRelative;
            OdsVersion = gameFileHeader.OdsVersion;
            GameSettings = gameFileHeader.GameSettings;
            IsJokerGame = gameFileHeader.IsJokerGame;
            VocLevel = gameFileHeader.VocLevel;
            TotalScore = totalScore;
            DrivenGameRounds = new List<DrivenGameRound>();
            AssertTool.AssertEqual(tirages.Count, solutions.Count);
            int maxHandLettersNumber = gameFileHeader.GameSettings.PulledLettersNumber;
            for (int i = 0; i < tirages.Count; i++)
            {
                var solution = solutions[i]; // Pair of string solutionWord, string position
                AssertTool.AssertNotNull(solution);
                DrivenGameRounds.Add(DrivenGameRound.BuildFromTxt(tirages[i], solution.first, solution.second, maxHandLettersNumber));
            }
            ScoresHistory = scoresHistory;
        }

        /// <summary>
        /// Only the rounds are set here. The header fields keep their defaults, so GameSettings is
        /// null and ToString falls back to GameSettings.DefaultValue.
        /// </summary>
        public DrivenGame(List<DrivenGameRound> rounds)
        {
            Error = ErrorType.NONE;
            DrivenGameRounds = rounds;
        }

        public int RoundsNum => DrivenGameRounds.Count;

        /// <summary>
        /// An index outside 0..RoundsNum-1 gives null rather than throwing, so callers can read
        /// rounds until they get null.
        /// </summary>
        public DrivenGameRound GetRound(int roundIndex)
        {
            if (roundIndex < 0 || roundIndex >= RoundsNum)
            {
                return null;
            }

            return DrivenGameRounds[roundIndex];
        }

        public GameScoreContainer GetBestScoreContainer(TrainingContainer trainingContainer, PreciseTrainingMode preciseTrainingMode)
        {
            return GetBestScoreContainer(trainingContainer, preciseTrainingMode, true);
        }

        /// <summary>
        /// When includeLastOne is false, the most recently added entry that matches the filters is
        /// left out of the comparison. A null result means there is no matching history.
        /// </summary>
        public GameScoreContainer GetBestScoreContainer(TrainingContainer trainingContainer, PreciseTrainingMode preciseTrainingMode, bool includeLastOne)
        {
            GameFileHistoryItem bestScoreHistoryItem = GetBestScoreItem(trainingContainer, preciseTrainingMode, includeLastOne);
            if (bestScoreHistoryItem == null)
            {
                return null;
            }
            return bestScoreHistoryItem.CreateGameScoreContainer(TotalScore);
        }

        private GameFileHistoryItem GetBestScoreItem(TrainingContainer trainingContainer, PreciseTrainingMode preciseTrainingMode, bool includeLastOne)
        {
            GameFileHistoryItem bestScoreItem = null;
            // An invalid game, or one that has never had AddScore called, has no best score.
            if (!IsValid || ScoresHistory == null)
            {
                return null;
            }

            List<GameFileHistoryItem> filteredList = new List<GameFileHistoryItem>();
            foreach (GameFileHistoryItem scoreItem in ScoresHistory)
            {
                if (scoreItem.@is(preciseTrainingMode))
                {
                    // A null trainingContainer skips the time-settings check, so every item whose
                    // mode matches is kept.
                    bool optionsAreEqual = (trainingContainer == null ||
                                            scoreItem.DuplicateTimeSettings.Equals(
                                                trainingContainer.TimeSettings, false));
                    if (optionsAreEqual)
                    {
                        filteredList.Add(scoreItem);
                    }
                }
            }

            // This removes the last item of the filtered list, not the last item of ScoresHistory.
            // AddScore appends, so that item is the latest matching score.
            if (!includeLastOne && filteredList.Count > 0)
            {
                filteredList.RemoveAt(filteredList.Count - 1);
            }

            // Both comparers are strict, so on a tie the earlier item stays best. For example,
            // free-training scores 300, 420, 420 give the second entry.
            foreach (GameFileHistoryItem scoreItem in filteredList)
            {
                if (bestScoreItem == null || HasBetterScoreThan(scoreItem, bestScoreItem))
                {
                    bestScoreItem = scoreItem;
                }
            }

            return bestScoreItem;
        }

        /// <summary>
        /// Picks the comparer from the runtime type of historyItem. The mode filter in
        /// GetBestScoreItem keeps every candidate of one subtype and one topping flavour, so the
        /// cast of bestScoreItem matches. An item of any other subtype never replaces the current
        /// best.
        /// </summary>
        private static bool HasBetterScoreThan(GameFileHistoryItem historyItem, GameFileHistoryItem bestScoreItem)
        {
            if (historyItem is GameFileHistoryItemFreeTraining historyItemFreeTraining)
            {
                return GameFileHistoryItemFreeTraining.HasBetterScoreThan(historyItemFreeTraining,
                    bestScoreItem as GameFileHistoryItemFreeTraining);
            }

            if (historyItem is GameFileHistoryItemTopping historyItemTopping)
            {
                return GameFileHistoryItemTopping.HasBetterScoreThan(historyItemTopping,
                    bestScoreItem as GameFileHistoryItemTopping);
            }

            return false;
        }

        /// <summary>
        /// Creates the list lazily on the first score. The new item goes last, which is the
        /// position that includeLastOne = false removes.
        /// </summary>
        public void AddScore(GameFileHistoryItem gameFileHistoryItem)
        {
            if (ScoresHistory == null)
            {
                ScoresHistory = new List<GameFileHistoryItem>();
            }

            ScoresHistory.Add(gameFileHistoryItem);
        }

        /// <summary>
        /// Writes the mode name line, then one line per round, then a final number with no newline
        /// after it.
        /// </summary>
        public override string ToString()
        {
            GameSettings gameSettings = GameSettings ?? GameSettings.DefaultValue;
            string retString =
                pages.TrainingPage.GetCompleteGameModeDisplayName(false, false, gameSettings, IsJokerGame) + "\n";
            foreach (DrivenGameRound aRound in DrivenGameRounds)
            {
                retString += aRound + "\n";
            }

            // The int addition happens before the string append, so a TotalScore of 450 appends
            // "460" and not "10450".
            retString += 10 + TotalScore; // value = 10 + score

            return retString;
        }

        public void SetRelativeFilePath(string relativeFilePath)
        {
            GameFilePath = relativeFilePath;
            IsPathRelative = true;
        }
    }

    /// <summary>
    /// One round of a driven game. The constructor is private, so rounds come only from
    /// BuildFromTxt or BuildFromJson.
    /// </summary>
    public class DrivenGameRound
    {
        public bool LettersRejected { get; }
        public HandLetters HandLetters { get; }
        public virtual DrivenGameWord TopWord { get; }

        private DrivenGameRound(HandLetters handLetters, DrivenGameWord topWord, bool lettersRejected)
        {
            HandLetters = handLetters;
            TopWord = topWord;
            LettersRejected = lettersRejected;
        }

        public static DrivenGameRound BuildFromTxt(string tirage, string solutionWord, string position, int maxHandLettersNumber)
        {
            AssertTool.AssertNotNull(tirage);
            AssertTool.AssertNotNull(solutionWord);
            AssertTool.AssertNotNull(position);
            // A leading '-' marks a rejected draw and is stripped before parsing. tirage must be
            // non-empty, or tirage[0] throws.
            bool lettersRejected = tirage[0] == '-';
            HandLetters tirageLetters = parseHandLetters(lettersRejected ? tirage.Substring(1) : tirage, maxHandLettersNumber);
            DrivenGameWord topWord = DrivenGameWord.BuildFromParenthesisJoker(solutionWord, position);
            return new DrivenGameRound(tirageLetters, topWord, lettersRejected);
        }

        public static DrivenGameRound BuildFromJson(string tirage, string word, string position, int points, int maxHandLetters)
        {
            // Here rejection is flagged when '-' appears anywhere in the draw, yet only the first
            // character is dropped before parsing.
            bool lettersRejected = tirage.Contains("-");
            HandLetters handLetters = parseHandLetters(lettersRejected ? tirage.Substring(1) : tirage, maxHandLetters);
            DrivenGameWord topWordBuilt = DrivenGameWord.BuildFromLowerCaseJoker(word, position, points);
            return new DrivenGameRound(handLetters, topWordBuilt, lettersRejected);
        }

        private static HandLetters parseHandLetters(string tirage, int maxHandLetters)
        {
            // Removes every '+' and turns each '?' into a space before HandLetters sees the text.
            // For example, "AB+?E" becomes "AB E".
            return new HandLetters(tirage.Replace("+", "").Replace('?', ' '), maxHandLetters);
        }

        public override string ToString()
        {
            // Puts back the '-' prefix that BuildFromTxt stripped.
            return (LettersRejected ? "-" : "") + HandLetters + " " + TopWord;
        }
    }

    /// <summary>
    /// A placed word: its letters, the square it starts on, and the zero-based indices of the
    /// letters that JokerIndices marks.
    /// </summary>
    [System.Serializable]
    public class DrivenGameWord
    {
        protected virtual string Word { get; }
        public virtual TalreLia.board.SquareMove StartingSquare { get; }
        public virtual System.Collections.Generic.List<int> JokerIndices { get; }

        public DrivenGameWord(string word, TalreLia.board.SquareMove startSquare, System.Collections.Generic.List<int> jokerIndices)
        {
            Word = word;
            StartingSquare = startSquare;
            JokerIndices = jokerIndices;
        }

        /// <summary>
        /// By default the word goes through TextTool.NormalizeWord. withAccentuation returns Word
        /// as stored, and both factories remove accents before storing it.
        /// </summary>
        public virtual string GetWord(bool withAccentuation = false)
        {
            return withAccentuation ? Word : tools.TextTool.NormalizeWord(Word, true);
        }

        public override string ToString()
        {
            return Word + " / " + StartingSquare + " / " + string.Join(",", JokerIndices);
        }

        /// <summary>
        /// Parses a word in which parentheses mark joker letters, for example "CH(A)T". The
        /// position text has its spaces removed before SquareMove parses it.
        /// </summary>
        public static DrivenGameWord BuildFromParenthesisJoker(string word, string position)
        {
            string wordIn = tools.TextTool.RemoveAccentuation(word);
            System.Collections.Generic.List<int> jokerIndices = new System.Collections.Generic.List<int>();

            int indexNext;
            do
            {
                // Each pass finds the first remaining '('. Parentheses met earlier have already
                // been removed, so this index is already the letter's index in the final word.
                indexNext = wordIn.IndexOf('(');
                if (indexNext >= 0)
                {
                    jokerIndices.Add(indexNext);
                    // If the character two places after '(' is not ')', the group holds two
                    // letters and both indices are recorded: "(AB)C" gives "ABC" with [0,1], while
                    // "CH(A)T" gives "CHAT" with [2]. At least two characters must follow '(' or
                    // the indexer throws.
                    if (wordIn[indexNext + 2] != ')')
                    {
                        jokerIndices.Add(indexNext + 1);
                    }

                    wordIn = tools.TextTool.ReplaceFirstOccurrence(wordIn, "(", "");
                    wordIn = tools.TextTool.ReplaceFirstOccurrence(wordIn, ")", "");
                }
            } while (indexNext > -1);

            return new DrivenGameWord(wordIn, TalreLia.board.SquareMove.ParseFromStringPosition(position.Replace(" ", "")), jokerIndices);
        }

        /// <summary>
        /// Lower-case letters mark jokers. Indices come from the original word, while the stored
        /// text is the accent-free copy in upper case, so "CHaT" gives "CHAT" with [2].
        /// </summary>
        public static DrivenGameWord BuildFromLowerCaseJoker(string word, string position, int points)
        {
            string wordIn = tools.TextTool.RemoveAccentuation(word);
            System.Collections.Generic.List<int> jokerIndices = new System.Collections.Generic.List<int>();

            for (int i = 0; i < word.Length; i++)
            {
                if (char.IsLower(word[i]))
                {
                    jokerIndices.Add(i);
                }
            }

            return new DrivenGameWord(wordIn.ToUpper(), TalreLia.board.SquareMove.ParseFromStringPosition(position), jokerIndices);
        }
    }
}
