/*
 * Shows what remains of a letter pull in a popup. UpdateReliquate sorts the letters into vowels,
 * ordinary consonants and expensive letters, counts each distinct letter, and writes short strings
 * such as "2A E" and the totals into the labels. When the consonant string is too long, it is
 * split onto a second line, and TwoLines records whether that happened. ComputeHeight and
 * PopupHeight read TwoLines, so the popup height is only up to date after UpdateReliquate has run.
 */
using TalreLia.uiutils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

using System;
using System.Linq;
using System.Collections.Generic;

using TalreLia.board;
using TalreLia.tools;
using TalreLia.dialogs;

namespace Classic.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MobileReliquatePopupLayout : CustomStackLayout, IPopup
    {
        public const double ONE_CONSONANTS_LINE_POPUP_HEIGHT = 115;
        public static readonly double TwoConsonantsLinesPopupHeight = PlatformTool.IsAndroid ? 135 : 125;

        /// <summary>
        /// Character count above which the consonant string is wrapped. The break goes at the first
        /// space found at or after this index.
        /// </summary>
        public const int ONE_LINE_LENGTH_LIMIT = 25;

        public static double FontSize => PlatformTool.IsMobile ? 15 : 17;

        public static Thickness MainLayoutMargin => new Thickness(0, 0, 0, 8);
        /// <summary>
        /// Before any update, TwoLines is false, so the height is 115.
        /// </summary>
        public double ComputeHeight => TwoLines ? TwoConsonantsLinesPopupHeight : ONE_CONSONANTS_LINE_POPUP_HEIGHT;

        public bool TwoLines { set; get; }

        /**
         * Standard constructor
         */
        public MobileReliquatePopupLayout()
        {
            InitializeComponent();
        }

        public void UpdateReliquate(List<char> lettersPull)
        {
            Dictionary<char, int> vowelsDict = new Dictionary<char, int>();
            Dictionary<char, int> consonantsDict = new Dictionary<char, int>();
            Dictionary<char, int> expensiveLettersDict = new Dictionary<char, int>();

            // The number labels use these helper counts and not the dictionaries below. So the
            // consonant number is not filtered by IsExpensiveLetter, unlike the consonant
            // dictionary.
            int vowelsNbr = LettersHelper.GetVowelsNumber(lettersPull);
            int consonantsNbr = LettersHelper.GetConsonantsNumber(lettersPull);

            foreach (char letter in lettersPull.Where(letter => LettersHelper.IsVowel(letter)))
            {
                if (vowelsDict.ContainsKey(letter))
                {
                    vowelsDict[letter]++;
                }
                else
                {
                    vowelsDict.Add(letter, 1);
                }
            }

            // Expensive letters are left out here so that they are listed only in the
            // expensive-letter label.
            foreach (char letter in lettersPull.Where(letter => LettersHelper.IsConsonant(letter) &&
                    !LettersHelper.IsExpensiveLetter(letter)))
            {
                if (consonantsDict.ContainsKey(letter))
                {
                    consonantsDict[letter]++;
                }
                else
                {
                    consonantsDict.Add(letter, 1);
                }
            }

            // This filter is not limited to consonants, so an expensive vowel would be listed both
            // here and among the vowels.
            foreach (char letter in lettersPull.Where(LettersHelper.IsExpensiveLetter))
            {
                if (expensiveLettersDict.ContainsKey(letter))
                {
                    expensiveLettersDict[letter]++;
                }
                else
                {
                    expensiveLettersDict.Add(letter, 1);
                }
            }

            string vowels = GetLettersStrFromDict(vowelsDict);
            string consonants = GetLettersStrFromDict(consonantsDict);
            string expensiveletters = GetLettersStrFromDict(expensiveLettersDict);
            // Holds one '?' per joker, and is empty when there are no jokers.
            string joker = new string('?', LettersHelper.GetJokersNumber(lettersPull));

            VowelsNumberLabelVar.Text = vowelsNbr.ToString();
            VowelsLabelVar.Text = vowels;
            ConsonantsNumberLabelVar.Text = consonantsNbr.ToString();
            ConsonantsLabelVar.Text = AdjustConsonantsLetters(consonants);
            JokersLabelVar.Text = joker;
            ExpensiveLettersLabelVar.Text = expensiveletters;
        }

        /// <summary>
        /// Builds entries in sorted order, separated by spaces, with the count in front when it is
        /// above one. For example, {B:2, A:1} gives "A 2B", and an empty dictionary gives "".
        /// </summary>
        private static string GetLettersStrFromDict(Dictionary<char, int> lettersNumberDict)
        {
            string lettersStr = "";
            List<char> lettersList = lettersNumberDict.Keys.ToList();
            lettersList.Sort();
            foreach (char letter in lettersList)
            {
                if (lettersNumberDict[letter] > 1)
                {
                    lettersStr += lettersNumberDict[letter] + letter.ToString();
                }
                else
                {
                    lettersStr += letter.ToString();
                }
                // Keys are distinct, so comparing against the last key adds a space after every
                // entry except the final one.
                if (!letter.Equals(lettersList.Last()))
                {
                    lettersStr += " ";
                }
            }
            return lettersStr;
        }

        /// <summary>
        /// Sets TwoLines as a side effect. For example, with a 30-character string and spaces at
        /// indexes 24 and 27, the search from 25 finds 27, and that space is replaced by a newline.
        /// If there is no space at or after index 25, the string stays on one line.
        /// </summary>
        private string AdjustConsonantsLetters(string consonants)
        {
            if(consonants.Length > ONE_LINE_LENGTH_LIMIT)
            {
                int whiteIndex = consonants.IndexOf(' ', ONE_LINE_LENGTH_LIMIT);
                if (whiteIndex > -1)
                {
                    TwoLines = true;
                    return consonants.Remove(whiteIndex, 1).Insert(whiteIndex, "\n");
                }
            }
            TwoLines = false;
            return consonants;
        }

        public double ArrowCenter => 35;

        public double PopupHeight => ComputeHeight;
    }
}
