/*
 * Runs a fixed set of word-finding regression cases and logs a pass or fail line for each, then a
 * final tally. Each case bundles a board layout, the letters in hand, the word placement expected
 * as the best result and the settings to search with. CheckIsoTopsAlgo feeds the cases in list
 * order to FindWordsHelper.FindWords. It then checks that the result reports iso-tops and that the
 * first solution equals the expected word. Cases flagged as not yet handled still run and log, but
 * their word mismatches are counted apart from real failures.
 */
using TalreLia.utils;
using TalreLia.board;
using TalreLia.game;

namespace TalreLia.Code.board;

/// <summary>
/// The case list is built when the class is first used, so every Board is parsed before
/// CheckIsoTopsAlgo starts timing anything.
/// </summary>
public static class IsoTopAlgoChecker
{
    /// <summary>
    /// Cases run in this order and are reported with 1-based numbers, so test N in the log is the
    /// entry at index N - 1. Inserting a case shifts the numbers of all later ones, and also moves
    /// which entry the i != 4 exception in CheckIsoTopsAlgo applies to. Each board is written as
    /// text rows joined by newlines, and the other constructor arguments go unchanged to Board,
    /// HandLetters, NewWord and GameSettings.
    /// </summary>
    private static readonly List<IsoTopTest> Tests =
    [
        new (
            "          D    \n" +
            "     N    EH   \n" +
            "     I    SI   \n" +
            "     T    AA   \n" +
            "     R    XIS  \n" +
            "     Y   FA O  \n" +
            "     L   OS F  \n" +
            "   QuELLES LIKE\n" +
            "  BU     S  O  \n" +
            "  RE     E  T  \n" +
            "  EN   C    E  \n" +
            "  MANIERONT    \n" +
            "  E    U       \n" +
            "   IMPIE       \n" +
            "       L       ",
            12,
            new HandLetters("GERMINA", 7), 
            new NewWord("MANGERIE", new SquareMove(0, 14, DirectionHelper.Direction.VERTICAL), 86, [], 7, [7]), 
            9),
        new (
            "               \n" +
            "               \n" +
            "               \n" +
            "M              \n" +
            "O              \n" +
            "I    PELAI     \n" +
            "R   NEVE       \n" +
            "E  KOTEUR      \n" +
            "ROSAMES        \n" +
            " MINER         \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               ",
            6,
            new HandLetters("AAELNT ", 7), 
            new NewWord("ETALANT", new SquareMove(4, 10, DirectionHelper.Direction.VERTICAL), 82, [6], 7, []), 
            9,
            gameSettings: new GameSettings(7, 7, ScrabbleBonusValues.DefaultAllBonusValue)),
        new (
            "      IODA  G  \n" +
            "     M MONCEAU \n" +
            "     O    L M  \n" +
            "     L    ASA  \n" +
            "     E    PUY  \n" +
            "     T VIZIR   \n" +
            "     T  C ET   \n" +
            "    TEKEE  O  B\n" +
            "     S  L  I  R\n" +
            "        U  L  I\n" +
            "      cHIALEUSE\n" +
            "       A HUE  F\n" +
            "       I       \n" +
            "   TEX DAW     \n" +
            "URBANISA       ",
            16,
            new HandLetters("DGNNORR", 7), 
            new NewWord("GRONDER", new SquareMove(4, 0, DirectionHelper.Direction.HORIZONTAL), 18, [], 6, [5]), 
            9),
        new (
            "               \n" +
            "               \n" +
            "               \n" +
            "    E          \n" +
            "    p          \n" +
            "    I          \n" +
            "    C          \n" +
            "   BERETS      \n" +
            "    R          \n" +
            "    I          \n" +
            "   DE          \n" +
            "   E           \n" +
            "   D           \n" +
            "   I           \n" +
            "   A           ",
            3,
            new HandLetters("ALOOSTU", 7),
            new NewWord("TOLUS", new SquareMove(9, 2, DirectionHelper.Direction.VERTICAL), 24, [], 5, []),
            9,
            handledYet: false),
        new (
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               ",
            0,
            new HandLetters("EUROISE", 7), 
            new NewWord("EUROISE", new SquareMove(7, 3, DirectionHelper.Direction.HORIZONTAL), 66, [], 7, []),
            9),
        new (
            "               \n" +
            "               \n" +
            "    C          \n" +
            "   PUIEZ       \n" +
            "    I          \n" +
            "    V          \n" +
            "    R          \n" +
            "   KEUMS       \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               ",
            3,
            new HandLetters("AENOOTY", 7),
            new NewWord("OYEZ", new SquareMove(0, 7, DirectionHelper.Direction.VERTICAL), 66, [], 3, [3]),
            9),
        new (
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "      WEB      \n" +
            "        INFAME \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               ",
            2,
            new HandLetters("EEIOSV ", 7), 
            new NewWord("EROSIVE", new SquareMove(5, 14, DirectionHelper.Direction.VERTICAL), 91, [1], 7, []),
            9,
            gameSettings: new GameSettings(7, 7, ScrabbleBonusValues.DefaultAllBonusValue)),
        new (
            "F      S   HALO\n" +
            "APTITUDE    N  \n" +
            "Q      R    E r\n" +
            "       ROMPUE E\n" +
            " CENSURAS     V\n" +
            "     DINAI   DO\n" +
            "       T     AI\n" +
            "      WEB  K TE\n" +
            "        INFAMES\n" +
            "     YAMS  LIE \n" +
            "          TEX  \n" +
            "          USE  \n" +
            "          I N  \n" +
            "         JE T  \n" +
            "    GRICHEZ    ",
            18, 
            new HandLetters("ABGOORV", 7),
            new NewWord("GROOVA", new SquareMove(8, 0, DirectionHelper.Direction.HORIZONTAL), 22, [], 6, []),
            9,
            gameSettings: new GameSettings(7, 7, ScrabbleBonusValues.DefaultAllBonusValue)),
        new (
            "F      S       \n" +
            "APTITUDE OVINE \n" +
            "Q      R    E r\n" +
            " OBA   ROMPUE E\n" +
            " CENSURAS     V\n" +
            "     DINAI   DO\n" +
            "       T     AI\n" +
            "      WEB  K TE\n" +
            "        INFAMES\n" +
            "     YAMS  LIE \n" +
            "          TEX  \n" +
            "          USE  \n" +
            "          I N  \n" +
            "         JE T  \n" +
            "    GRICHEZ    ",
            20, 
            new HandLetters("AGLLRRU", 7),
            new NewWord("TUBERA", new SquareMove(1, 2, DirectionHelper.Direction.VERTICAL), 18, [], 3, [0, 2, 3]),
            9,
            handledYet: false,
            isJokerGame: false),
        new (
            "LUTTANT c      \n" +
            "     I  H      \n" +
            " OUTLAW E      \n" +
            "     Q  V      \n" +
            "  BITUMIEZ     \n" +
            "     O  L      \n" +
            "     N  U      \n" +
            "   HISSES      \n" +
            "  DO           \n" +
            " JOUEE         \n" +
            "  RA           \n" +
            "  ORIENTAI     \n" +
            "  NI           \n" +
            "  S            \n" +
            "               ",
            10,
            new HandLetters("AEEFMMV", 7),
            new NewWord("FEMME", new SquareMove(10, 9, DirectionHelper.Direction.HORIZONTAL), 25, [], 5, []),
            9),
        new (
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "   CUBANT      \n" +
            "SOMITES        \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               ",
            2,
            new HandLetters("AAEFOOR", 7), 
            new NewWord("AFARES", new SquareMove(3, 0, DirectionHelper.Direction.VERTICAL), 30, [], 5, [5]),
            9,
            handledYet: false),
        new (
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               ",
            0,
            new HandLetters("BAFOUE ", 7), 
            new NewWord("BAFOUER", new SquareMove(7, 1, DirectionHelper.Direction.HORIZONTAL), 80, [6], 7, []),
            9),
        new (
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               ",
            0,
            new HandLetters("FLEURRA", 7), 
            new NewWord("FLUERA", new SquareMove(7, 3, DirectionHelper.Direction.HORIZONTAL), 26, [], 6, []),
            9),
        new (
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "               \n" +
            "    JIVE       \n" +
            "    A          \n" +
            "    D          \n" +
            "   VE          \n" +
            "   E           \n" +
            "   R           \n" +
            "   R           \n" +
            "   A           ",
            3,
            new HandLetters("OWEUFMT", 7), 
            new NewWord("WURM", SquareMove.ParseFromStringPosition("M2"), 28, [], 3, [2]),
            9)
    ];

    /// <summary>
    /// Holds one read-only case. Only boardStr, wordsNumber and odsNum reach the Board constructor;
    /// odsNum is also kept on its own because FindWords takes it as a separate argument. handledYet
    /// defaults to true, so a wrong first word on such a case counts as a real failure.
    /// </summary>
    private class IsoTopTest(string boardStr, int wordsNumber, HandLetters handLetters, NewWord word, int odsNum,
        bool handledYet = true, GameSettings? gameSettings = null, bool? isJokerGame = null)
    {
        /// <summary>
        /// Built once per case in the initializer, so the same Board instance is passed to
        /// FindWords again if CheckIsoTopsAlgo runs more than once.
        /// </summary>
        public Board Board { get; } = new (boardStr, wordsNumber, odsNum);
        public HandLetters HandLetters { get; } = handLetters;
        public NewWord Word { get; } = word;
        public int OdsNum { get; } = odsNum;
        public bool HandledYet { get; } = handledYet;
        /// <summary>
        /// Cases that pass no settings and cases that pass GameSettings(7, 7, DefaultAllBonusValue)
        /// explicitly end up searching with equal settings.
        /// </summary>
        public GameSettings GameSettings { get; } = gameSettings ?? new GameSettings(7, 7, ScrabbleBonusValues.DefaultAllBonusValue);
        /// <summary>
        /// Null, the default, becomes false; only the TUBERA case passes a value, and it passes
        /// false, so every case searches as a non-joker game.
        /// </summary>
        public bool IsJokerGame { get; } = isJokerGame.GetValueOrDefault();
    }

    /// <summary>
    /// Returns nothing and throws on no mismatch, so results are visible only in the log lines it
    /// writes.
    /// </summary>
    public static void CheckIsoTopsAlgo()
    {
        // koCount collects real failures: a missing iso-top flag on any case, whether handled or
        // not, or a wrong first word on a handled case. koNotHandled collects only wrong first
        // words on cases flagged handledYet: false.
        int koCount = 0;
        int koNotHandled = 0;
        for (int i = 0; i < Tests.Count; i++)
        {
            IsoTopTest test = Tests[i];
            // Only the FindWords call sits between the two timestamps, so the logged time excludes
            // board setup, the checks and logging.
            long start = TimeUtils.CurrentTickTimeMillis();
            SolutionsList solutionsList = FindWordsHelper.FindWords(test.Board, test.HandLetters, test.GameSettings, test.IsJokerGame, test.OdsNum);
            long time = TimeUtils.CurrentTickTimeMillis() - start;
            // Reading index 0 needs FindWords to return at least one solution for each case board,
            // since this read comes before the iso-top check.
            WeightedSolution firstSolution = solutionsList.Solutions[0];
            // The entry at index 4, the empty-board EUROISE case reported as test 5, skips the
            // iso-top requirement and is judged only on its first word.
            if (!solutionsList.HasIsoTops && i != 4)
            {
                koCount++;
                Logger.Log("TEST " + (i + 1) + " KO: No iso-tops");
            }
            else if (!firstSolution.NewWord.Equals(test.Word))
            {
                // Worked example: if the TUBERA case (handledYet: false) returns another word,
                // koCount stays the same, koNotHandled rises from 0 to 1, and its log line carries
                // the not-handled-yet marker.
                koCount += test.HandledYet ? 1 : 0;
                koNotHandled += test.HandledYet ? 0 : 1;
                // The line shows the found solution's debug text and weight, followed by the
                // expected word's debug text, so a mismatch can be read straight from the log.
                Logger.Log("TEST " + (i + 1) + " KO" + (test.HandledYet ? "" : " (not handled yet)") + ": " + solutionsList.Get(0).ToDebugString() + " (" + firstSolution.Weight + ") instead of " + test.Word.ToDebugString());
            }
            else
            {
                Logger.Log("TEST " + (i + 1) + " OK in " + time + " ms");
            }
        }
        // With the 14 cases, one handled failure plus one unhandled mismatch logs "1 / 14 KO (1
        // not handled)". Because koCount excludes unhandled mismatches, the two counts add up to
        // the number of KO lines.
        Logger.Log("ISO-TOP TEST ENDED: " + koCount + " / " + Tests.Count + " KO (" + koNotHandled + " not handled)");
    }
}
