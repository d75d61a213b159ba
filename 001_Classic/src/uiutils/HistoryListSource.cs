/*
 * Turns a list of round results into an observable list of row view models for a game history
 * list, one row per round, numbered from 1. HistoryListSource is built only through NewInstance,
 * which fills it once, so later changes to RoundResults do not show in the rows. Each row formats
 * its text from its ClassicRoundResult and the current client. RoundUpdated raises change notice
 * for every derived property at once.
 */
#region

using Classic.connection;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Maui.Controls;
using Colors = TalreLia.utils.Colors;

#endregion

namespace Classic.uiutils
{
    public class HistoryListSource : ObservableCollection<HistoryListViewItemViewModel>
    {
        /// <summary>
        /// Outside code gets instances from NewInstance, which fills the rows right after
        /// construction.
        /// </summary>
        protected HistoryListSource(List<ClassicRoundResult> roundResults)
        {
            RoundResults = roundResults;
        }

        /// <summary>
        /// The same list instance the caller passed in; IsRoundsListEmpty and RoundsNumber read it
        /// live.
        /// </summary>
        public List<ClassicRoundResult> RoundResults { get; }

        public bool IsRoundsListEmpty => !RoundResults.Any();

        public int RoundsNumber => RoundResults.Count;

        public static HistoryListSource NewInstance(List<ClassicRoundResult> roundResults)
        {
            HistoryListSource historyListSource = new HistoryListSource(roundResults);
            historyListSource.Init();

            return historyListSource;
        }

        private void Init()
        {
            // Index i becomes round number i + 1, so the first result is round 1.
            for (int index = 0; index < RoundsNumber; index++)
            {
                ClassicRoundResult roundResult = RoundResults[index];

                // Without a current client the row color falls back to the default text color
                // instead of asking a client.
                Add(new HistoryListViewItemViewModel
                {
                    RoundResult = roundResult,
                    RoundNum = index + 1,
                    PlayerColor =
                        BasePage.CurrentClient != null
                            ? BasePage.CurrentClient.GetPlayerColor(roundResult.PlayerId)
                            : Colors.defaultTextColor
                });
            }
        }
    }

    public class HistoryListViewItemViewModel : ObservableProperty
    {
        private int roundNum;
        private ClassicRoundResult roundResult;
        private Color playerColor;

        /// <summary>
        /// 16 on tiny screens and 18 otherwise; every formatted text below uses it.
        /// </summary>
        private static int ItemFontSize => BasePage.ScreenTool.IsTinyScreen() ? 16 : 18;

        public string RoundNumStr => RoundNum.ToString();

        public int RoundNum
        {
            get => roundNum;
            set
            {
                // There is no equality check, so every set raises notices, even for the same
                // number.
                roundNum = value;
                RoundUpdated();
            }
        }

        public ClassicRoundResult RoundResult
        {
            get => roundResult;
            set
            {
                // An equal result is ignored to avoid redundant notices; the value must be
                // non-null, since Equals is called on it.
                if (value.Equals(roundResult))
                {
                    return;
                }

                roundResult = value;
                RoundUpdated();
            }
        }

        public FormattedString PlayerAndPoints
        {
            get
            {
                // Returns only the player's truncated name in bold, with no points; it needs a
                // current client, unlike Init's fallback.
                string playerId = roundResult.PlayerId;
                string playerName = BasePage.CurrentClient.GetGenericOnlinePlayerFromId(playerId).TruncatedName;

                return TextTool.MakeBold(TextTool.DefaultPlainTextFontType, playerName, ItemFontSize);
            }
        }

        public Color PlayerColor
        {
            get => playerColor;
            set
            {
                if (value.Equals(playerColor))
                {
                    return;
                }

                playerColor = value;
                OnPropertyChanged();
            }
        }

        public FormattedString Word
        {
            get
            {
                // The first matching flag wins, in this order: validated word, forfeit during the
                // turn, letter swap, time out, skipped turn; with none set the text stays empty.
                string wordInfo = "";

                if (roundResult.HasWordBeenValidated)
                {
                    wordInfo = "a joué " + TextTool.GetJokerColoredWord(TextTool.DefaultPlainTextFontType,
                                   roundResult.Word, true, ItemFontSize, true);
                }
                else if (roundResult.ForfeitedDuringItsTurn)
                {
                    wordInfo += "a déclaré forfait durant son tour";
                }
                else if (roundResult.HasLettersBeenSwitched)
                {
                    // Letters are joined without separators, and each space is shown as '?'.
                    wordInfo += "a échangé " + string.Join("", roundResult.SwitchedLetters).Replace(' ', '?');
                }
                else if (roundResult.HasTimeExpired)
                {
                    wordInfo += " n'a pas joué dans le temps imparti";
                }
                else if (roundResult.HasRoundBeenSkipped)
                {
                    wordInfo += "a passé son tour";
                }

                return TextTool.MakeBold(TextTool.DefaultPlainTextFontType, wordInfo, ItemFontSize);
            }
        }

        public string Info
        {
            get
            {
                string infoToDisplay = "";

                // Only a validated word gets the position, the points and, when the client uses a
                // chrono, the elapsed time; the cast assumes the client is a ClassicClient.
                if (roundResult.HasWordBeenValidated)
                {
                    infoToDisplay = "(" + roundResult.Word.PositionString + ", " +
                                    roundResult.Word.Points.HandlePlural("pt") + ")" +
                                    (((ClassicClient) BasePage.CurrentClient).UseChrono
                                        ? " en " + TimeTool.FormatMsToSecondsAndDs(roundResult.TimeMs, false)
                                        : "");

                    // Either contest outcome adds the same marker.
                    if (roundResult.HasBeenRightlyContested || roundResult.HasBeenWronglyContested)
                    {
                        infoToDisplay += " (C)";
                    }
                }

                if (roundResult.AdditionalMinuteTriggered)
                {
                    // The marker gets a leading space only when text comes before it; for example,
                    // a validated, contested word that also triggered the extra minute ends in
                    // "(C) (M)", while a round with only the extra minute yields just "(M)".
                    infoToDisplay += (infoToDisplay.Any() ? " " : "") + "(M)";
                }

                return infoToDisplay;
            }
        }

        /// <summary>
        /// Called whenever RoundNum or RoundResult changes, since every listed property is computed
        /// from those fields.
        /// </summary>
        public void RoundUpdated()
        {
            OnPropertyChanged(nameof(RoundNumStr));
            OnPropertyChanged(nameof(PlayerAndPoints));
            OnPropertyChanged(nameof(Word));
            OnPropertyChanged(nameof(Info));
            OnPropertyChanged(nameof(PlayerColor));
        }
    }
}
