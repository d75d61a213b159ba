/*
 * Builds one player's tile for the classic game page: a background view sits behind a two-column
 * grid. The left column holds the state icon and the name. The right column shares one cell
 * between the score-and-time row and the waiting text. The constructor creates every child and
 * then runs the public Update methods once to set text, icon and visibility; other callers reuse
 * those same methods as the game moves on. A null score is treated as pre-match and hides score
 * and time. Clicks may open the roadmap dialog, and highlight or color changes raise
 * PropertyChanged so the background redraws.
 */
using System;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Colors = TalreLia.utils.Colors;

namespace Classic.uiutils
{
    public class ClassicPlayerLayout : GridButton, IClassicClickableLayout
    {
        /// <summary>
        /// Evaluated on every access rather than stored; the cast assumes the current page is a
        /// ClassicPage and throws if it is another page type.
        /// </summary>
        private static Classic.pages.ClassicPage ClassicPage =>
            (Classic.pages.ClassicPage)PlatformDependant.CurrentPage;

        private CustomLabel PlayerLabel { get; }
        private CustomImage LeftIcon { get; }
        private CustomRegularLabel WaitingInfoLabel { get; }
        private CustomStackLayout PlayerGameInfoLayout { get; }
        private CustomLabel ScoreLabel { get; }
        private CustomLabel TimeLabel { get; }
        /// <summary>
        /// Also exposed as BorderColor, so UpdatePlayerColor changes both the name color and the
        /// border the background reads.
        /// </summary>
        private Color PlayerColor { get; set; }

        /// <summary>
        /// Changed only by SetHighlighted, which compares against it to skip calls that would not
        /// change anything.
        /// </summary>
        public bool IsHighlighted { get; private set; }

        public Color BorderColor => PlayerColor;

        public double BorderThickness => 4;

        private CustomImageButton MinusMinImageButton { get; }
        private CustomImageButton MinusSecImageButton { get; }
        private CustomImageButton PlusSecImageButton { get; }
        private CustomImageButton PlusMinImageButton { get; }

        /// <summary>
        /// Set only on tablets to the info column; on other platforms it stays null, which
        /// TryUpdateTabletMiddleColumnWidth checks before use.
        /// </summary>
        private ColumnDefinition TabletMiddleColumnDefinition { get; }

        private void TryUpdateTabletMiddleColumnWidth(bool isWaiting)
        {
            if (TabletMiddleColumnDefinition != null)
                TabletMiddleColumnDefinition.Width = isWaiting ? GridLength.Auto : 80;
        }

        private void OffsetButtonHovered(object sender, EventArgs e, bool hovered)
        {
            // Turns the tile's own button state off while hovered is true and back on when it is
            // false.
            IsButtonEnabled = !hovered;
        }

        /// <summary>
        /// Each handler sends a signed second count; the minute handlers convert one minute through
        /// TimeTool and cast the result to int for SendTimeModified.
        /// </summary>
        private static void MinusMinImageButtonOnClicked(object sender, EventArgs e) => SendTimeModifiedMessage((int)TimeTool.MinToSec(-1));

        private static void MinusSecImageButtonOnClicked(object sender, EventArgs e) => SendTimeModifiedMessage(-1);

        private static void PlusSecImageButtonOnClicked(object sender, EventArgs e) => SendTimeModifiedMessage(1);

        private static void PlusMinImageButtonOnClicked(object sender, EventArgs e) => SendTimeModifiedMessage((int)TimeTool.MinToSec(1));

        /// <summary>
        /// Uses the current client directly, with no null check, unlike OnClicked.
        /// </summary>
        private static void SendTimeModifiedMessage(int seconds) => BasePage.CurrentClient.SendTimeModified(seconds);

        private static CustomStackLayout BuildPlayerIconAndName(View leftIcon,
            View playerNameView) =>
            new CustomStackLayout
            {
                HorizontalOptions = PlatformTool.IsDesktop ? LayoutOptions.CenterAndExpand : LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = { leftIcon, playerNameView }
            };

        private static CustomImage BuildLeftIcon() => new CustomImage
        {
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            HeightRequest = PlatformTool.IsMobile ? 18 : 20,
            WidthRequest = PlatformTool.IsMobile ? 18 : 20,
            Margin = PlatformTool.IsMobile ? new Thickness(0, 0, 5, 0) : new Thickness(8, 5, 5, 0)
        };

        private static CustomLabel BuildTimeLabel(bool isMe, int fontSize, double bottomMargin)
        {
            // Desktop gets the bold label, every other platform the regular one; the cast gives
            // both branches the common CustomLabel type.
            var label = !PlatformTool.IsDesktop ? (CustomLabel)new CustomFancyRegularLabel() : new CustomFancyBoldLabel();

            // Three-way choice: desktop fills its cell, tablet centers, and any other platform
            // pushes the label to the end.
            label.HorizontalOptions = PlatformTool.IsDesktop ? LayoutOptions.FillAndExpand :
                PlatformTool.IsTablet ? LayoutOptions.CenterAndExpand : LayoutOptions.EndAndExpand;
            label.VerticalOptions = PlatformTool.IsDesktop ? LayoutOptions.FillAndExpand :
                PlatformTool.IsTablet ? LayoutOptions.CenterAndExpand : LayoutOptions.EndAndExpand;

            label.HorizontalTextAlignment = PlatformTool.IsDesktop ? TextAlignment.Center : TextAlignment.End;
            label.VerticalTextAlignment = PlatformTool.IsDesktop ? TextAlignment.Center : TextAlignment.End;

            label.FontSize = fontSize;
            label.TextColor = Colors.defaultTextColor;
            // Tablets get no margin; elsewhere bottomMargin, which is 5 from the constructor,
            // lifts the text off the bottom edge.
            label.Margin = PlatformTool.IsTablet ? new Thickness(0) : new Thickness(0, 0, 0, bottomMargin);

            label.MaxLines = 1;
            return label;
        }

        private static CustomLabel BuildScoreLabel(int fontSize)
        {
            // Off desktop and tablet the score anchors at the start while the time anchors at the
            // end, so the two sit at opposite sides of their shared row.
            var label = new CustomFancyBoldLabel
            {
                HorizontalOptions = PlatformTool.IsDesktop ? LayoutOptions.FillAndExpand :
                    PlatformTool.IsTablet ? LayoutOptions.CenterAndExpand : LayoutOptions.Start,
                VerticalOptions = PlatformTool.IsDesktop ? LayoutOptions.FillAndExpand :
                    PlatformTool.IsTablet ? LayoutOptions.CenterAndExpand : LayoutOptions.EndAndExpand
            };
            label.HorizontalTextAlignment = PlatformTool.IsDesktop ? TextAlignment.Center : TextAlignment.Start;
            label.VerticalTextAlignment = PlatformTool.IsDesktop ? TextAlignment.Center : TextAlignment.End;
            label.FontSize = fontSize;
            label.TextColor = Colors.defaultTextColor;
            label.MaxLines = 1;
            return label;
        }

        private static CustomRegularLabel BuildWaitingLabel(int fontSize)
        {
            var label = new CustomFancyRegularLabel
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            label.HorizontalTextAlignment = PlatformTool.IsMobile ? TextAlignment.Start : TextAlignment.Center;
            label.VerticalTextAlignment = PlatformTool.IsTablet ? TextAlignment.End : TextAlignment.Center;
            label.FontSize = fontSize;
            // Uses a fixed hex color instead of an entry from Colors.
            label.TextColor = Color.FromHex("333333");
            return label;
        }

        private static CustomLabel BuildPlayerLabel(int fontSize, Color playerColor)
        {
            // The reverse of the time label: tablets get the regular label, every other platform
            // the bold one.
            var label = !PlatformTool.IsTablet ? (CustomLabel)new CustomFancyBoldLabel() : new CustomFancyRegularLabel();

            label.HorizontalOptions = PlatformTool.IsMobile ? LayoutOptions.FillAndExpand : LayoutOptions.StartAndExpand;
            label.VerticalOptions = LayoutOptions.CenterAndExpand;
            label.HorizontalTextAlignment = PlatformTool.IsMobile ? TextAlignment.Start : TextAlignment.Center;
            label.VerticalTextAlignment = PlatformTool.IsTablet ? TextAlignment.End : TextAlignment.Center;
            label.FontSize = fontSize;
            label.TextColor = playerColor;
            label.MaxLines = 1;
            // One line with tail truncation, so a long name is cut at its end instead of wrapping.
            label.LineBreakMode = LineBreakMode.TailTruncation;
            return label;
        }

        /// <summary>
        /// Name row (state icon and name) beside the score and time, or the waiting text while
        /// score is null. A null player id shows the placeholder name. The offset buttons stay
        /// null: no caller or resource names their images.
        /// </summary>
        public ClassicPlayerLayout(string playerId, int? score, Color playerColor, PlayerGameState playerState,
            DesktopRoadMapDialog.GameResultPlayerState playerResultState, bool isDg)
        {
            PlayerColor = playerColor;
            // Mobile gets 16 and other platforms 20; the waiting label uses two less, so 14 or 18.
            var fontSize = PlatformTool.IsMobile ? 16 : 20;
            // A null client yields a null id, and Equals with null is false, so isMe is then
            // false.
            var isMe = playerId != null && playerId.Equals(BasePage.CurrentClient?.PlayerId);

            // Added before the content grid so it lies beneath it.
            HandleBackgroundView();

            LeftIcon = BuildLeftIcon();
            PlayerLabel = BuildPlayerLabel(fontSize, playerColor);
            ScoreLabel = BuildScoreLabel(fontSize);
            TimeLabel = BuildTimeLabel(isMe, fontSize, 5);
            WaitingInfoLabel = BuildWaitingLabel(fontSize - 2);
            PlayerGameInfoLayout = new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { ScoreLabel, TimeLabel }
            };

            // Column 0 is star-sized and takes whatever width remains for the name; column 1 is
            // Auto and fits the info.
            var contentGrid = new Grid { Padding = new Thickness(5, 0) };
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            var infoColumnDefinition = new ColumnDefinition { Width = GridLength.Auto };
            contentGrid.ColumnDefinitions.Add(infoColumnDefinition);
            if (PlatformTool.IsTablet)
                TabletMiddleColumnDefinition = infoColumnDefinition;
            contentGrid.Add(BuildPlayerIconAndName(LeftIcon, PlayerLabel), 0, 0);
            contentGrid.Add(PlayerGameInfoLayout, 1, 0);
            // Shares cell (1,0) with PlayerGameInfoLayout; the visibility updates decide which of
            // the two shows.
            contentGrid.Add(WaitingInfoLabel, 1, 0);
            Children.Add(contentGrid);

            // Order matters: UpdateScore runs UpdateInfoVisibility, which on tablets sets
            // TimeLabel, and UpdateTimeVisibility then overrides TimeLabel, hiding it whenever the
            // score is null.
            UpdatePlayer(playerId);
            UpdatePlayerState(playerState, playerResultState);
            UpdatePreGameState(false);
            UpdateScore(score);
            UpdateTimeVisibility(isDg, !score.HasValue);
            // The closure captures the constructor's playerId, so a later UpdatePlayer changes the
            // shown name but not the id a click passes on.
            Clicked += (sender, args) => OnClicked(playerId);
        }

        private void UpdateTimeVisibility(bool isDg, bool isPreMatch)
        {
            // Shown only when both flags are false; for example isDg false and isPreMatch true
            // hides the time.
            TimeLabel.IsVisible = !isDg && !isPreMatch;
        }

        public void UpdateOffsetButtonsEnabling(bool isMyTurn = false, int roundNum = 0, long timeMs = -1)
        {
            // Hard cast: the current client must be a ClassicClient and must not be null.
            var classicClient = (connection.ClassicClient)BasePage.CurrentClient;
            // The default timeMs of -1 means no time is known and disables all four buttons;
            // otherwise the game must be running and not ended, and it must be this player's turn
            // or a round past the first.
            var areModifierEnabled = classicClient.IsGameInProgressAndNotEnded && (isMyTurn || roundNum > 1) && timeMs != -1;

            // The minus buttons need room below the configured time; for example, with
            // TimeSettings.Time of 300 s the minus-minute button needs timeMs under the
            // milliseconds of 240 s, and the minus-second button under those of 299 s.
            if (MinusMinImageButton != null)
                MinusMinImageButton.IsButtonEnabled = areModifierEnabled &&
                                                      timeMs < TimeTool.SecToMs(classicClient.TimeSettings.Time - TimeTool.MinToSec(1));

            if (MinusSecImageButton != null)
                MinusSecImageButton.IsButtonEnabled = areModifierEnabled &&
                                                      timeMs < TimeTool.SecToMs(classicClient.TimeSettings.Time - 1);

            // The plus buttons need time above a floor: above 2 s for plus-second, and above one
            // minute plus one second, 61,000 ms, for plus-minute.
            if (PlusSecImageButton != null)
                PlusSecImageButton.IsButtonEnabled = areModifierEnabled &&
                                                     timeMs > TimeTool.SecToMs(2);

            if (PlusMinImageButton != null)
                PlusMinImageButton.IsButtonEnabled = areModifierEnabled &&
                                                     timeMs > TimeTool.MinToMs(1) + TimeTool.SecToMs(1);
        }

        private static string GetPlayerLabelText(string playerId)
        {
            // The name comes from the player the client resolves for the id; a null id falls
            // through to the fixed placeholder text.
            if (playerId != null)
                return BasePage.CurrentClient.GetGenericOnlinePlayerFromId(playerId).TruncatedName;
            return "Aucun joueur";
        }

        public void UpdatePlayerColor(Color playerColor)
        {
            PlayerColor = playerColor;
            PlayerLabel.TextColor = playerColor;
            // Raises PropertyChanged so that subscribers, such as the background view, redraw with
            // the new color.
            OnPropertyChanged(nameof(UpdatePlayerColor));
        }

        private void HandleBackgroundView()
        {
            // WPF gets its own background class; every other platform gets the SkiaSharp canvas
            // view.
            View backgroundView = !PlatformTool.IsWpf ? (View)new ClassicPlayerLayoutBackground(this) :
                new Classic.uiutils.wpf.WpfClassicPlayerLayoutBackground(this);

            backgroundView.HorizontalOptions = LayoutOptions.FillAndExpand;
            backgroundView.VerticalOptions = LayoutOptions.FillAndExpand;
            Children.Add(backgroundView);
        }

        private void OnClicked(string playerId)
        {
            // Opens the roadmap only while a game is in progress, for any id other than
            // "virtual_mm", and only when none of the existing offset buttons is under the mouse,
            // so a press on one of them does not also open the dialog.
            if (BasePage.CurrentClient != null && BasePage.CurrentClient.IsGameInProgress && !"virtual_mm".Equals(playerId) &&
                (MinusMinImageButton == null || !MinusMinImageButton.IsMouseOver) &&
                (MinusSecImageButton == null || !MinusSecImageButton.IsMouseOver) &&
                (PlusSecImageButton == null || !PlusSecImageButton.IsMouseOver) &&
                (PlusMinImageButton == null || !PlusMinImageButton.IsMouseOver))
                ClassicPage.TryShowRoadMapDialog(playerId);
        }

        public void UpdatePreGameState(bool readyToPlay, bool onlySpecs = false)
        {
            string text;
            // The spectators-only text takes precedence over readyToPlay.
            if (onlySpecs)
            {
                text = "Seulement des spectateurs";
            }
            else
            {
                text = readyToPlay ? "prêt à jouer" : "en attente";
            }
            
            WaitingInfoLabel.Text = text;
        }

        private void UpdateInfoVisibility(bool isWaiting)
        {
            // The waiting text can only show on mobile; on other platforms it stays hidden even
            // while waiting, and the score is hidden by UpdateScore instead.
            var isMobileAndWaiting = PlatformTool.IsMobile & isWaiting;

            if (WaitingInfoLabel != null)
                WaitingInfoLabel.IsVisible = isMobileAndWaiting;

            // Tablets toggle the score and time labels one by one and leave their container
            // visible; other platforms toggle the whole container.
            if (PlatformTool.IsTablet)
            {
                ScoreLabel.IsVisible = !isMobileAndWaiting;
                TimeLabel.IsVisible = !isMobileAndWaiting;
            }
            else
            {
                PlayerGameInfoLayout.IsVisible = !isMobileAndWaiting;
            }

            TryUpdateTabletMiddleColumnWidth(isWaiting);
        }

        public void UpdateScore(int? score)
        {
            // A null score marks the waiting state and hides the score with empty text; a value
            // such as 3 shows and goes through HandlePlural with the "pt" unit.
            UpdateInfoVisibility(!score.HasValue);
            ScoreLabel.IsVisible = score.HasValue;
            ScoreLabel.Text = !score.HasValue ? "" : TextTool.HandlePlural(score.Value, "pt");
        }

        /// <summary>
        /// A game result takes precedence; the connection state picks an icon only while there is no
        /// result (DEFAULT) or a lost one. The icon is hidden whenever no icon is chosen.
        /// </summary>
        public void UpdatePlayerState(PlayerGameState playerState,
            DesktopRoadMapDialog.GameResultPlayerState playerResultState)
        {
            // Stays null when no icon applies, which hides the icon below.
            string iconToUse = null;
            switch (playerResultState)
            {
                case DesktopRoadMapDialog.GameResultPlayerState.WIN:
                    iconToUse = PlatformTool.IsMobile ? "dg_won_icon" : "trophy_icon";
                    break;
                case DesktopRoadMapDialog.GameResultPlayerState.FORFEIT:
                    iconToUse = PlatformTool.IsMobile ? "mobile_forfeit_icon" : "forfeit_icon";
                    break;
                case DesktopRoadMapDialog.GameResultPlayerState.EQUALITY:
                    iconToUse = PlatformTool.IsMobile ? "dg_draw_icon" : "draw_icon";
                    break;
                case DesktopRoadMapDialog.GameResultPlayerState.DEFAULT:
                case DesktopRoadMapDialog.GameResultPlayerState.LOSS:
                    switch (playerState)
                    {
                        case PlayerGameState.LEFT_ROOM:
                            iconToUse = PlatformTool.IsMobile ? "mobile_disconnected_icon" : "disconnected_icon";
                            break;
                        case PlayerGameState.FORFEIT:
                            iconToUse = PlatformTool.IsMobile ? "mobile_forfeit_icon" : "forfeit_icon";
                            break;
                        // Players still in the room, playing or at the end of the game, get no icon.
                        case PlayerGameState.ENDED_GAME:
                        case PlayerGameState.STARTED_GAME:
                            break;
                        default:
                            // Any other connection state is reported through AssertTool and leaves
                            // the icon unset.
                            AssertTool.NotImplemented();
                            break;
                    }
                    break;
                default:
                    // A result value outside the listed cases throws.
                    throw new ArgumentOutOfRangeException(nameof(playerResultState), playerResultState, null);
            }

            if (iconToUse != null)
                LeftIcon.ImageSourceName = iconToUse;

            LeftIcon.IsVisible = iconToUse != null;
        }

        public void UpdateTime(bool isDg, bool isPreMatch, long timeMs, bool isAdditionalMinute, bool isMyTurn, int roundNum)
        {
            // Text and color change on every call; time visibility and the offset buttons are
            // recomputed from the same arguments.
            TimeLabel.Text = TimeUtils.GetDisplayTimeFromMs(timeMs);
            // During the additional minute the time switches to the end-time color.
            TimeLabel.TextColor = isAdditionalMinute ? Colors.endTimeTimerTextColor : Colors.defaultTextColor;
            UpdateTimeVisibility(isDg, isPreMatch);
            UpdateOffsetButtonsEnabling(isMyTurn, roundNum, timeMs);
        }

        public void UpdatePlayer(string playerId)
        {
            PlayerLabel.Text = GetPlayerLabelText(playerId);
        }

        public void SetHighlighted(bool highlighted, bool isLeftPlayer = true)
        {
            // Acts only on a real change, so repeated calls neither stack shadows nor raise extra
            // events.
            if (highlighted != IsHighlighted)
            {
                IsHighlighted = highlighted;
                if (IsHighlighted)
                    BasePage.PlatformDependant.SetShadow(this, !isLeftPlayer, 2, 16);
                else
                    BasePage.PlatformDependant.RemoveShadow(this);
                // The background listens to PropertyChanged and redraws, so highlighting reaches
                // the drawing.
                OnPropertyChanged(nameof(SetHighlighted));
            }
        }
    }
}
