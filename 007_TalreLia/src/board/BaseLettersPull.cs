/*
 * Holds the full set of 102 letter tiles, two of them blanks stored as spaces, in a static list
 * built once. Callers get copies: either the whole set, or what is left after removing the letters
 * on a Board and the letters in a hand or count table. GetNumberOf repeats the same per-letter
 * counts as a switch, so the two must be changed together.
 */
using static TalreLia.tools.AssertTool;

namespace TalreLia.board
{
    public class BaseLettersPull
    {
        /// <summary>
        /// Master tile list, filled only by the static constructor and never handed out directly,
        /// so callers cannot change it.
        /// </summary>
        private static readonly List<char> lettersPull;

        /// <summary>
        /// Populate the static list, the values come from the official rules
        /// </summary>
        static BaseLettersPull()
        {
            lettersPull = new List<char>();
            // Counts per letter: blank 2, A 9, E 15, I 8, N, O, R, S, T and U 6 each, L 5, D and M
            // 3 each, G, B, C, P, F, H and V 2 each, and J, Q, K, W, X, Y and Z 1 each, for 102 in
            // total.
            for (var i = 0; i < 2; ++i)
            {
                lettersPull.Add(' ');
            }
            for (var i = 0; i < 9; ++i)
            {
                lettersPull.Add('A');
            }
            for (var i = 0; i < 15; ++i)
            {
                lettersPull.Add('E');
            }
            for (var i = 0; i < 8; ++i)
            {
                lettersPull.Add('I');
            }
            for (var i = 0; i < 6; ++i)
            {
                lettersPull.Add('N');
            }
            for (var i = 0; i < 6; ++i)
            {
                lettersPull.Add('O');
            }
            for (var i = 0; i < 6; ++i)
            {
                lettersPull.Add('R');
            }
            for (var i = 0; i < 6; ++i)
            {
                lettersPull.Add('S');
            }
            for (var i = 0; i < 6; ++i)
            {
                lettersPull.Add('T');
            }
            for (var i = 0; i < 6; ++i)
            {
                lettersPull.Add('U');
            }
            for (var i = 0; i < 5; ++i)
            {
                lettersPull.Add('L');
            }
            for (var i = 0; i < 3; ++i)
            {
                lettersPull.Add('D');
            }
            for (var i = 0; i < 3; ++i)
            {
                lettersPull.Add('M');
            }
            for (var i = 0; i < 2; ++i)
            {
                lettersPull.Add('G');
            }
            for (var i = 0; i < 2; ++i)
            {
                lettersPull.Add('B');
            }
            for (var i = 0; i < 2; ++i)
            {
                lettersPull.Add('C');
            }
            for (var i = 0; i < 2; ++i)
            {
                lettersPull.Add('P');
            }
            for (var i = 0; i < 2; ++i)
            {
                lettersPull.Add('F');
            }
            for (var i = 0; i < 2; ++i)
            {
                lettersPull.Add('H');
            }
            for (var i = 0; i < 2; ++i)
            {
                lettersPull.Add('V');
            }
            for (var i = 0; i < 1; ++i)
            {
                lettersPull.Add('J');
            }
            for (var i = 0; i < 1; ++i)
            {
                lettersPull.Add('Q');
            }
            for (var i = 0; i < 1; ++i)
            {
                lettersPull.Add('K');
            }
            for (var i = 0; i < 1; ++i)
            {
                lettersPull.Add('W');
            }
            for (var i = 0; i < 1; ++i)
            {
                lettersPull.Add('X');
            }
            for (var i = 0; i < 1; ++i)
            {
                lettersPull.Add('Y');
            }
            for (var i = 0; i < 1; ++i)
            {
                lettersPull.Add('Z');
            }
        }

        /// <summary>
        /// Each read allocates a new copy of the master list, so the caller may remove letters
        /// freely.
        /// </summary>
        public static List<char> GetBase
        {
            get
            {
                return new List<char>(lettersPull);
            }
        }

        /// <summary>
        /// Same counts as the static constructor, without scanning the list; any character other
        /// than uppercase A to Z or space hits ShouldNotBeCalled and returns -1.
        /// </summary>
        public static int GetNumberOf(char letter)
        {
            switch (letter)
            {
                case ' ': return 2;
                case 'A': return 9;
                case 'B': return 2;
                case 'C': return 2;
                case 'D': return 3;
                case 'E': return 15;
                case 'F': return 2;
                case 'G': return 2;
                case 'H': return 2;
                case 'I': return 8;
                case 'J': return 1;
                case 'K': return 1;
                case 'L': return 5;
                case 'M': return 3;
                case 'N': return 6;
                case 'O': return 6;
                case 'P': return 2;
                case 'Q': return 1;
                case 'R': return 6;
                case 'S': return 6;
                case 'T': return 6;
                case 'U': return 6;
                case 'V': return 2;
                case 'W': return 1;
                case 'X': return 1;
                case 'Y': return 1;
                case 'Z': return 1;
                default: 
                    ShouldNotBeCalled();
                    return -1;
            }
        }

        public static List<char> GetLettersPull(Board board)
        {
            return GetLettersPull(board, new char?[0], false);
        }

        public static List<char> GetLettersPull(Board board, HandLetters handLetters)
        {
            return GetLettersPull(board, handLetters.LettersTable, false);
        }

        public static List<char> GetLettersPullSpecial(Board board, HandLetters baseHandLetters)
        {
            return GetLettersPull(board, baseHandLetters.LettersTable, true);
        }

        /// <summary>
        /// Starts from a full copy, lets the board remove the letters it holds
        /// (dontRemoveUserLetters is passed through unchanged), then removes one tile per non-null
        /// hand slot. List.Remove takes only the first match and does nothing when the letter is
        /// absent, so a hand with two E leaves 13 of the 15 E.
        /// </summary>
        private static List<char> GetLettersPull(Board board, char?[] additionalLetters, bool dontRemoveUserLetters)
        {
            var pull = new List<char>(lettersPull);
            board.RemoveExistingLettersFromList(pull, dontRemoveUserLetters);
            foreach (var letter in additionalLetters)
            {
                if (letter != null)
                {
                    pull.Remove((char)letter);
                }
            }

            return pull;
        }

        /// <summary>
        /// Same as above but with a count table: each key is removed as many times as its value, so
        /// 'E' → 3 takes three E from the copy.
        /// </summary>
        public static List<char> GetLettersPull(Board board, Dictionary<char, int> additionalLetters)
        {
            var pull = new List<char>(lettersPull);
            board.RemoveExistingLettersFromList(pull, false);
            foreach (var letter in additionalLetters.Keys)
            {
                for (var i = 0; i < additionalLetters[letter]; ++i)
                {
                    pull.Remove(letter);
                }
            }

            return pull;
        }
    }
}
