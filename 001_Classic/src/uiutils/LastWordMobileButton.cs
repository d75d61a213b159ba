/*
 * Shows, inside a rounded grid button, either the word being formed with its points followed by a
 * summary of the previous round, or a fixed match-sheet label when displaySumUp is set. UpdateWord
 * rebuilds the whole formatted text on every call, and FormatRound supplies the previous-round
 * part. The constructor must run InitButtonContent first, because UpdateWord writes into the label
 * that method creates.
 */
using System;
using System.Linq;
using TalreLia.board;
using Classic.connection;
using Classic.utils;
using TalreLia.uiutils;
using TalreLia.tools;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Colors = TalreLia.utils.Colors;

namespace Classic.uiutils
{
    /*
     * This button displays the current word and the result
     * of the previous round, or the match sheet label
     * if the game is ended
     */
    public class LastWordMobileButton : GridButton
    {
        /// <summary>
        /// Corner radius passed to the base GridButton.
        /// </summary>
        public const int RADIUS = 8;
        private CustomSpannableLabel Label { get; set; }
        public LastWordMobileButton() :
            base(true, true, ClassicColors.wordAndDictLayoutBackgroundColor,
                ClassicColors.wordAndDictLayoutClickedColor, false, RADIUS)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            HeightRequest = 38;

            InitButtonContent();
        }
        private void InitButtonContent()
        {
            Label = new CustomSpannableLabel
            {
                FontSize = FontSize,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Colors.defaultTextColor
            };
            Children.Add(Label);
        }

        /// <summary>
        /// Evaluated on each read: 16 on mobile, 18 elsewhere. The label and every span built below
        /// share this size.
        /// </summary>
        private static double FontSize { get { return PlatformTool.IsMobile ? 16 : 18; } }

        public void UpdateWord(NewWord currentWord, ClassicRoundResult previousRound,
            string myId, bool displaySumUp)
        {
            FormattedString label;
            // The match-sheet label replaces everything else, and currentWord and previousRound
            // are ignored in this case.
            if (displaySumUp)
            {
                var labelSumUp = TextTool.MakeFormatted(TextTool.DefaultFancyFontType,
                    "Feuille de match", FontSize);
                label = TextTool.Concat("", labelSumUp);
            }
            else
            {
                // Both parts start empty, so a null word or a null round adds nothing to the final
                // concatenation.
                FormattedString formattedCurrentWord = "";
                FormattedString roundFormatted = "";
                if(currentWord!=null)
                {
                    var wordColored = TextTool.GetJokerColoredWord(
                        TextTool.DefaultFancyFontType, currentWord, false, FontSize);
                    var ptUnit = TextTool.MakeFormatted(TextTool.DefaultFancyFontType, 
                        TextTool.HandlePlural(currentWord.Points, "pt"), FontSize);
                    var comma = TextTool.MakeFormatted(
                        TextTool.DefaultFancyFontType, ", ", FontSize);
                    // The word comes first, then ", ", then the points text that HandlePlural
                    // builds from currentWord.Points.
                    formattedCurrentWord = TextTool.Concat(wordColored, comma, ptUnit);
                }
                if(previousRound!=null)
                {
                    roundFormatted = FormatRound(previousRound, myId);
                }
                label = TextTool.Concat(formattedCurrentWord, roundFormatted);
            }
            // Assigning the whole string replaces whatever the previous call displayed.
            Label.SecureFormattedString = label;
        }

        private static FormattedString FormatRound(ClassicRoundResult round,
            string myId)
        {
            // Each branch below overwrites roundResult. The checks run in the order validated,
            // switched, skipped, so only the first true flag is shown.
            FormattedString roundResult = " > ";
            if (round.HasWordBeenValidated)
            {
                var mNewWord = round.BuildNewWord;
                var coloredWord = TextTool.GetJokerColoredWord(
                    TextTool.DefaultFancyFontType, mNewWord, 
                    false, FontSize, false);
                var pts = TextTool.MakeFormatted(
                    TextTool.DefaultFancyFontType,
                    TextTool.HandlePlural(mNewWord.Points, "pt"), FontSize, false);
                roundResult = TextTool.Concat(coloredWord, ", ", pts);
            }
            else if (round.HasLettersBeenSwitched)
            {
                // The player who switched sees the letters themselves, with each space shown as
                // '?': letters A, space, E give 'A?E' échangé. Other players only see the count,
                // e.g. "3 let. éch.".
                if (round.PlayerId.Equals(myId))
                {
                    roundResult = "'" + string.Join("", round.SwitchedLetters).Replace(' ', '?') + "' échangé";
                }
                else
                {
                    roundResult = round.SwitchedLetters.Count().ToString() + " let. éch.";
                }
            }
            else if (round.HasRoundBeenSkipped)
            {
                roundResult = "Tour passé";
            }


            // The " > " separator is prepended here, so the round part follows the current word
            // part built in UpdateWord.
            return TextTool.Concat(" > ", roundResult);
        }
    }
}
