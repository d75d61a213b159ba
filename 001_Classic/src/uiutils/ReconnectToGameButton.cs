/*
 * Builds a tappable card for one classic match that a player can go back to. Three stacked labels
 * show the players with their scores, the match state, and when the match started or was
 * adjourned. The constructor computes all three texts from the match info through static helpers
 * before it creates any label, and uses smaller fonts on tiny screens. The enabled flag sets both
 * the background color given to the base GridButton and IsButtonEnabled, so a disabled card looks
 * different and is not active as a button.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using System;
using Classic.connection.serverbackup;
using Microsoft.Maui.Controls;
using Colors = TalreLia.utils.Colors;

namespace Classic.uiutils
{
    public class ReconnectToGameButton : GridButton
    {
        public ReconnectToGameButton(IRetrievedBaseClassicMatchInfo match, bool enabled) : base(true, true, GetBackgroundColor(enabled), null, true, 0)
        {
            // Tiny screens get 16 and 15 point fonts instead of 18 and 17, for the score line and
            // the two status lines.
            var isTinyScreen = BasePage.ScreenTool.IsTinyScreen();
            var scoreFontSize = isTinyScreen ? 16 : 18;
            var matchStatusFontSize = isTinyScreen ? 15 : 17;

            string firstLineContent = GetFirstLineText(match);
            string secondLineContent = GetSecondLineText(match.State);
            string thirdLineContent = GetThirdLineText(match);

            var scoreLabel = new CustomSpannableLabel
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = scoreFontSize,
                Margin = 3,
                SecureFormattedString = TextTool.MakeBold(TextTool.DefaultPlainTextFontType, firstLineContent, scoreFontSize),
                TextColor = Colors.defaultTextColor
            };

            var matchStatusSecondLineLabel = new CustomSpannableLabel
            {
                HorizontalOptions = LayoutOptions.Start,
                FontSize = matchStatusFontSize,
                Margin = new Thickness(5, 2),
                SecureFormattedString = TextTool.MakeBold(TextTool.DefaultPlainTextFontType, secondLineContent, matchStatusFontSize),
                TextColor = Colors.defaultTextColor
            };

            // Only the third line is held to one line with tail truncation, so a long date text is
            // cut with an ellipsis instead of making the card taller.
            var matchStatusThirdLineLabel = new CustomRegularLabel
            {
                HorizontalOptions = LayoutOptions.Start,
                FontSize = matchStatusFontSize,
                Margin = new Thickness(5, 2),
                Text = thirdLineContent,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = Colors.defaultTextColor,
            };

            var contentLayout = new CustomStackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = 3,
                Children = { scoreLabel, matchStatusSecondLineLabel, matchStatusThirdLineLabel }
            };

            HorizontalOptions = LayoutOptions.FillAndExpand;
            Margin = new Thickness(3, 5);
            IsButtonEnabled = enabled;
            Children.Add(contentLayout);
        }

        /// <summary>
        /// Joins the players in list order as "//name// (score)" with " vs " between them, leaving
        /// the // pairs for TextTool.MakeBold to handle. A player with no matching entry in Scores
        /// shows 0, so Scores may be shorter than Players. Example: players A and B with Scores
        /// [12] give "//A// (12) vs //B// (0)". In debug mode " | " and the match id are appended.
        /// </summary>
        private static string GetFirstLineText(IRetrievedBaseClassicMatchInfo match)
        {
            string matchText = "";

            for (var i = 0; i < match.Players.Count; i++)
            {
                var player = match.Players[i];
                var score = i < match.Scores.Count ? match.Scores[i] : 0;

                matchText += (i > 0 ? " vs " : "") + "//" + player.TruncatedName + "// (" + score + ")";
            }

            matchText += BasePage.Connector.IsDebug ? " | " + match.MatchId : "";

            return matchText;
        }

        /// <summary>
        /// Any state other than the four listed throws ArgumentOutOfRangeException, and the
        /// constructor does not catch it, so a new MatchState value needs a text here first.
        /// </summary>
        private static string GetSecondLineText(MatchState matchState)
        {
            return matchState switch
            {
                MatchState.IN_PROGRESS => "Match //en cours//",
                MatchState.ADJOURNED => "Match //ajourné//",
                MatchState.ENDED => "Match terminé",
                MatchState.CANCELED => "Match annulé",
                _ => throw new ArgumentOutOfRangeException(nameof(matchState), matchState, null)
            };
        }

        private static string GetThirdLineText(IRetrievedBaseClassicMatchInfo match)
        {
            var matchText = "";

            // The adjournment date is used only when the match is adjourned and that date is set.
            // An adjourned match without one falls back to its start date and is labeled "Débuté".
            var isAdjourned = match.State == MatchState.ADJOURNED && match.AdjournmentDate != null;
            var dateBegin = (isAdjourned ? match.AdjournmentDate : match.StartDate).Value;

            // Prefix, then the day text from DateTools, then the time in the HH'h'mm pattern, so
            // 14:05 becomes "14h05".
            matchText += (isAdjourned ? "Ajourné " : "Débuté ") + DateTools.GetDayText(dateBegin) + " à " + DateTools.DateToString(dateBegin, "HH'h'mm");

            return matchText;
        }

        /// <summary>
        /// Enabled cards use the main menu button color, and disabled cards use a fixed hex color.
        /// </summary>
        private static Color? GetBackgroundColor(bool isEnabled)
        {
            return isEnabled ? Colors.mainMenuNewButtonBackgroundColor : Color.FromHex("FFFAEA");
        }
    }
}
