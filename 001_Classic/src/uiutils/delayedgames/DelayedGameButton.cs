/*
 * Builds the clickable card that summarizes one delayed game for the local player `myId`. It shows
 * a status icon and title, a players-and-scores line and a game-type line. Colors, icon and texts
 * come from static helpers that branch on `dgInfo.State` and on whose turn it is, so the
 * constructor can pass the colors to the base constructor. On desktop, an invitation waiting for
 * this player disables the card and adds inline Accept/Decline buttons. In every other case a
 * click goes through `TryOpenGame`, which on mobile turns the same invitation into a dialog.
 * Server actions all go through the `ClassicClient` of the page that is current when the action
 * runs.
 */
using System;
using Classic.connection;
using Classic.connection.serverbackup;
using TalreLia.connection;
using TalreLia.dialogs;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.uiutils.wpf;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Colors = TalreLia.utils.Colors;

namespace Classic.uiutils.delayedgames
{
    public class DelayedGameButton : GridButton
    {
        /// <summary>
        /// Re-read on every access, so handlers created here act on whichever page is current when
        /// they fire, not the page that built the card.
        /// </summary>
        private static BasePage BasePage => PlatformDependant.CurrentPage;
        /// <summary>
        /// A plain cast, so it throws InvalidCastException if the current page's client is not a
        /// `ClassicClient`.
        /// </summary>
        private static ClassicClient ClassicClient => (ClassicClient) BasePage.CurrentClient;

        /// <summary>
        /// Both colors are computed by static helpers because instance members cannot be used in a
        /// base-constructor call; the last argument is 4 on mobile and 0 elsewhere.
        /// </summary>
        public DelayedGameButton(string myId, ClassicDgSimpleInfo dgInfo) : base(true, true, GetBackgroundColor(myId, dgInfo), GetClickedColor(myId, dgInfo), !PlatformTool.IsMobile, PlatformTool.IsMobile ? 4 : 0)
        {
            // Tiny screens get fonts one point smaller: 16/15 instead of 18/17 for bold and
            // regular text.
            var isTinyScreen = BasePage.ScreenTool.IsTinyScreen();
            var fontSizeBold = isTinyScreen ? 16 : 18;
            var fontSizeRegular = isTinyScreen ? 15 : 17;
            
            var titleText = GetTitleText(myId, dgInfo);
            var playerText = GetPlayersText(myId, dgInfo);
            var gameType = GetGameTypeLabel(dgInfo);

            var titleLabel = new CustomBoldLabel {HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = fontSizeBold, Text = titleText, TextColor = Colors.defaultTextColor};

            var iconImage = new CustomImage {VerticalOptions = LayoutOptions.Center, ImageSourceName = GetTitleIcon(myId, dgInfo), Margin = new Thickness(0, 0, 5, 0), HeightRequest = 18, WidthRequest = 18};
            var titleWithIconLayout = new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, 2),
                Children = {iconImage, titleLabel}
            };
            
            var playerBox = new CustomRegularLabel {HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = fontSizeRegular, Margin = new Thickness(0, 2), Text = playerText, TextColor = Colors.defaultTextColor};
            // The cast to `CustomLabel` gives both branches of the conditional a common type;
            // mobile gets the light variant, other platforms the regular one.
            var gameTypeBox = PlatformTool.IsMobile ? (CustomLabel) new CustomLightLabel() : new CustomRegularLabel();
            gameTypeBox.HorizontalOptions = LayoutOptions.StartAndExpand;
            gameTypeBox.FontSize = fontSizeRegular;
            // A ranked game gets " • Classée" after the mode text, e.g. a ranked game whose mode
            // text is "X" shows "X • Classée".
            gameTypeBox.Text = gameType + (dgInfo.IsRanked ? " • Classée" : "");
            gameTypeBox.Margin = new Thickness(0, 2);
            // Limited to one line with tail truncation, because the mode text can grow with the
            // bonus description added by `GetGameTypeLabel`.
            gameTypeBox.MaxLines = 1;
            gameTypeBox.LineBreakMode = LineBreakMode.TailTruncation;
            gameTypeBox.TextColor = Colors.defaultTextColor;

            var layout = new CustomStackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 5),
                Children = {titleWithIconLayout, playerBox, gameTypeBox}
            };

            // Desktop only: the card itself is disabled so a click cannot open the game, and the
            // explicit buttons take over. `IsEnabledValueUpdated` at the end of the class maps the
            // flag to opacity.
            if (!PlatformTool.IsMobile && dgInfo.IsWaitingForMyAcceptation(myId))
            {
                IsButtonEnabled = false;
                // The first entry of `Players` is passed on as the inviter's id for both buttons.
                layout.Children.Add(CreateInvitationsButtonsLayout(dgInfo.MatchId, dgInfo.Players[0]));
            }
            else
            {
                // On mobile this handler also covers a pending invitation; `TryOpenGame` then
                // shows the accept/decline dialog instead of opening the game.
                Clicked += (sender, args) => {TryOpenGame(dgInfo, myId);};
            }

            HorizontalOptions = LayoutOptions.FillAndExpand;
            Margin = new Thickness(PlatformTool.IsMobile ? 0 : 3, PlatformTool.IsMobile ? 4 : 3);
            Children.Add(layout);
        }

        /// <summary>
        /// The checks run in order and the first match wins. For CAN_FORCE_OPP_ABANDON, "not my
        /// turn" gives the your-turn icon and "my turn" gives the can-be-forfeited icon. States not
        /// tested here, such as CANCELED, fall through to the opponent-turn icon.
        /// </summary>
        private static string GetTitleIcon(string myId, ClassicDgSimpleInfo dgInfo)
        {
            if (dgInfo.IsWaitingForMyAcceptation(myId))
                return "dg_your_turn_icon";
            if (dgInfo.State == MatchState.IN_PROGRESS && dgInfo.IsMyTurn(myId))
                return "dg_your_turn_icon";
            if (dgInfo.State == MatchState.WAIT_FOR_CANCEL && !dgInfo.DidAskedForCancel(myId, true))
                return "dg_your_turn_icon";
            if (dgInfo.State == MatchState.CAN_FORCE_OPP_ABANDON && !dgInfo.IsMyTurn(myId))
                return "dg_your_turn_icon";
            if (dgInfo.State == MatchState.REMIND_TO_PLAY && dgInfo.IsMyTurn(myId))
                return "dg_your_turn_icon";
            if (dgInfo.State == MatchState.CAN_FORCE_OPP_ABANDON && dgInfo.IsMyTurn(myId))
                return "dg_can_be_forfeited_icon";
            if (dgInfo.State == MatchState.ENDED)
            {
                // An ENDED game whose result is not WON, LOST or DRAW throws rather than picking
                // an icon.
                switch (dgInfo.GetGameResult(myId))
                {
                    case GameResultType.WON:
                        return "dg_won_icon";
                    case GameResultType.LOST:
                        // A loss shows the forfeit icon only when the recorded forfeiting player
                        // is this player.
                        return myId.Equals(dgInfo.ForfeitPlayerId) ? "mobile_forfeit_icon" : "dg_lost_icon";
                    case GameResultType.DRAW:
                        return "dg_draw_icon";
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return "dg_opponent_turn_icon";
        }
        
        /// <summary>
        /// Starts from the mode text built by `TrainingPage`, including the joker flag. A bracketed
        /// bonus description is appended only when the bonus values differ from
        /// `DefaultAllBonusValue`; the comparison is made for the game's `MaxPlayedLettersNumber`.
        /// </summary>
        private static string GetGameTypeLabel(ClassicDgSimpleInfo dgInfo)
        {
            var gameSettings = dgInfo.GameSettings.GameSettings;
            var gameTypeLabel = TrainingPage.GetGameModeCompleteDisplayText(gameSettings, dgInfo.GameSettings.IsJokerGame);
            if (!gameSettings.ScrabbleBonusValues.Equals(ScrabbleBonusValues.DefaultAllBonusValue, gameSettings.MaxPlayedLettersNumber)) {
                gameTypeLabel += " ("+ gameSettings.ScrabbleBonusValues.GetBonusText(gameSettings.MaxPlayedLettersNumber) +")";
            }

            return gameTypeLabel;
        }
        
        /// <summary>
        /// Places Accept and Decline side by side in a 30-unit-high row; both act on the same match
        /// and inviter.
        /// </summary>
        private static View CreateInvitationsButtonsLayout(int matchId, string inviterPlayerId)
        {
            var acceptButton = CreateInvitationButton(matchId, inviterPlayerId, true);
            var declineButton = CreateInvitationButton(matchId, inviterPlayerId, false);
            
            return new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { (View) acceptButton, (View) declineButton }
            };
        }
        
        /// <summary>
        /// WPF gets `WpfSimpleLabelButton` and other platforms `SimpleLabelButton`; both are set up
        /// the same way through `ISimpleLabelButton`.
        /// </summary>
        private static ISimpleLabelButton CreateInvitationButton(int matchId, string inviterPlayerId, bool accept)
        {
            ISimpleLabelButton button;
            if (PlatformTool.IsWpf)
            {
                button = new WpfSimpleLabelButton(true, false);
            }
            else
            {
                button = new SimpleLabelButton(true, false);
            }

            button.Text = accept ? "Accepter" : "Décliner";
            button.HorizontalOptions = LayoutOptions.FillAndExpand;
            button.VerticalOptions = LayoutOptions.FillAndExpand;
            button.TextColor = Colors.defaultTextColor;
            button.Margin = new Thickness(2, 0);
            button.FontSize = BasePage.ScreenTool.IsTinyScreen() ? 17 : 19;
            button.HorizontalTextAlignment = TextAlignment.Center;

            // The `accept` flag selects the handler. Each lambda captures `matchId` and
            // `inviterPlayerId` by value at creation, so later changes to `dgInfo` do not reach
            // it.
            if (accept)
            {
                button.Clicked += (sender, args) =>
                {
                    AcceptGameButton_OnClicked(matchId, inviterPlayerId);
                };
            }
            else
            {
                button.Clicked += (sender, args) =>
                {
                    DeclineGameButton_OnClicked(matchId, inviterPlayerId);
                };
            }
            
            return button;
        }
        
        private static View CreateMakeAbandonButtonLayout(int matchId, string forfeitingPlayerId, int forfeitingPlayerIndex)
        {
            var makeAbandonButton = CreateMakeAbandonButton(matchId, forfeitingPlayerId, forfeitingPlayerIndex);
            
            return new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { (View) makeAbandonButton }
            };
        }
        
        private static ISimpleLabelButton CreateMakeAbandonButton(int matchId, string forfeitingPlayerId, int forfeitingPlayerIndex)
        {
            ISimpleLabelButton button;
            if (PlatformTool.IsWpf)
            {
                button = new WpfSimpleLabelButton(true, false);
            }
            else
            {
                button = new SimpleLabelButton(true, false);
            }

            button.Text = "Gagner par forfait";
            button.HorizontalOptions = LayoutOptions.FillAndExpand;
            button.VerticalOptions = LayoutOptions.FillAndExpand;
            button.TextColor = Colors.defaultTextColor;
            button.Margin = new Thickness(2, 0);
            button.FontSize = BasePage.ScreenTool.IsTinyScreen() ? 17 : 19;
            button.HorizontalTextAlignment = TextAlignment.Center;
            
            button.Clicked += (sender, args) =>
            {
                MakeAbandonButton_OnClicked(matchId, forfeitingPlayerId, forfeitingPlayerIndex);
            };
            
            return button;
        }

        /// <summary>
        /// There are three outcomes, checked in priority order. Server maintenance blocks
        /// everything with an OK dialog. A mobile invitation shows an accept/decline dialog.
        /// Anything else opens the match.
        /// </summary>
        private static void TryOpenGame(ClassicDgSimpleInfo dgInfo, string myId)
        {
            if (BasePage.CurrentClient.IsRennetoServerInMaintenance)
            {
                var dialog = BaseOkDialog.NewInstance(BasePage, "Serveur en maintenance", "La partie en différé ne peut pas être ouverte car le serveur est en maintenance.\n\nVeuillez réessayer un peu plus tard.",
                    "renneto_server_in_maintenance_dialog");
                BasePage.ShowDialog(dialog);
            }
            else if (PlatformTool.IsMobile && dgInfo.IsWaitingForMyAcceptation(myId))
            {
                var inviterPlayerId = dgInfo.Players[0];
                // Both dialog buttons pass the first player as inviter, matching the desktop
                // inline buttons.
                var dialog = SimpleAskDialog.NewInstanceCrossToQuit(BasePage, "Invitation reçue", "Acceptez ou déclinez l'invitation.", "accept_or_decline_dg_inviation_dialog", true);
                dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Accepter", () => {AcceptGameButton_OnClicked(dgInfo.MatchId, inviterPlayerId);});
                dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Décliner", () => {DeclineGameButton_OnClicked(dgInfo.MatchId, inviterPlayerId);});
                BasePage.ShowDialog(dialog);
            }
            else
            {
                // Closes the menu and, when the current page is a board, collapses an expanded
                // chat and leaves replay before the match is retrieved. `IsTchatExpanded` is
                // static on `BoardPage`, not read from the instance.
                BasePage.CloseMenuLayout();
                if (BasePage is BoardPage boardPage)
                {
                    if (BoardPage.IsTchatExpanded)
                        boardPage.ClickOnChatButton();
                    if (boardPage.IsInReplay)
                        boardPage.QuitReplay();
                }

                // Retrieval receives the page and client current at click time together with the
                // match id.
                BasePage.RetrieveMatch(BasePage, BasePage.CurrentClient, dgInfo.MatchId, true);
            }
        }

        /// <summary>
        /// The progress dialog is shown and the menu closed before the acceptance is sent, so the
        /// dialog is already up when the client starts joining.
        /// </summary>
        private static void AcceptGameButton_OnClicked(int matchId, string inviterPlayerId)
        {
            BasePage.ShowDialog(JoinBackupGameProgressDialog.NewInstance());
            BasePage.CloseMenuLayout();
            ClassicClient.AcceptDgInvitation(matchId, inviterPlayerId);
        }

        /// <summary>
        /// Declining only sends the request: no dialog is shown and the menu stays as it is.
        /// </summary>
        private static void DeclineGameButton_OnClicked(int matchId, string inviterPlayerId)
        {
            ClassicClient.DeclineDgInvitation(matchId, inviterPlayerId);
        }
        
        private static void MakeAbandonButton_OnClicked(int matchId, string forfeitingPlayerId, int forfeitingPlayerIndex)
        {
            ClassicClient.MakeOpponentAbandonGame(matchId, forfeitingPlayerId, forfeitingPlayerIndex);
        }

        /// <summary>
        /// Maps the state to the title text. A pending invitation is checked first, so it takes
        /// precedence over the state. For ENDED, a win with `DidForfeit(myId, false)` reads
        /// "Victoire par forfait", a loss with `DidForfeit(myId, true)` reads "Défaite par
        /// forfait", and any other result reads "Égalité". States not listed reach
        /// `AssertTool.ShouldNotBeCalled`.
        /// </summary>
        private static string GetTitleText(string myId, ClassicDgSimpleInfo dgInfo)
        {
            string title = null;
            if (dgInfo.IsWaitingForMyAcceptation(myId))
                title = "Invitation reçue";
            else if (dgInfo.State == MatchState.WAIT_FOR_OPPONENT_ACCEPT)
                title = "Invitation envoyée";
            else if (dgInfo.State == MatchState.WAIT_FOR_OPPONENT)
                title = "En attente d'adversaire";
            else if (dgInfo.State == MatchState.ENDED)
                title = dgInfo.GetGameResult(myId) == GameResultType.WON ? "Victoire" + (dgInfo.DidForfeit(myId, false) ? " par forfait" : "") : dgInfo.GetGameResult(myId) == GameResultType.LOST ? "Défaite" + (dgInfo.DidForfeit(myId, true) ? " par forfait" : "") : "Égalité";
            else if (dgInfo.State == MatchState.CANCELED)
                title = "Partie annulée";
            else if (dgInfo.State == MatchState.IN_PROGRESS)
                title = dgInfo.IsMyTurn(myId) ? "À votre tour" : "Au tour de l'adversaire";
            else if (dgInfo.State == MatchState.WAIT_FOR_CANCEL)
                title = dgInfo.DidAskedForCancel(myId, true) ? "Vous proposez l'annulation" : "Votre adv. propose l'annulation";
            else if (dgInfo.State == MatchState.REMIND_TO_PLAY)
                title = dgInfo.IsMyTurn(myId) ? "À votre tour (relance)" : "Votre adversaire a été relancé";
            else if (dgInfo.State == MatchState.CAN_FORCE_OPP_ABANDON)
                title = dgInfo.IsMyTurn(myId) ? "Votre adv. peut gagner par forfait" : "Vous pouvez gagner par forfait";
            else
                AssertTool.ShouldNotBeCalled();

            // In debug builds the match id is appended, e.g. match 42 on my turn gives "À votre
            // tour (42)".
            if (BasePage.Connector.IsDebug)
                title += $" ({dgInfo.MatchId.ToString()})";
            return title;
        }

        /// <summary>
        /// Follows the same priority as `GetTitleIcon`. States where this player has to act use
        /// `mainMenuNewButtonBackgroundColor`; a reminder on this player's turn and a forfeit this
        /// player can suffer get their own fixed colors. Ended games are colored by result, and all
        /// other states share the fixed fallback color at the end.
        /// </summary>
        private static Color GetBackgroundColor(string myId, ClassicDgSimpleInfo dgInfo)
        {
            if (dgInfo.IsWaitingForMyAcceptation(myId))
                return Colors.mainMenuNewButtonBackgroundColor;
            if (dgInfo.State == MatchState.IN_PROGRESS)
            {
                if (dgInfo.IsMyTurn(myId))
                    return Colors.mainMenuNewButtonBackgroundColor;
                else
                    return Color.FromHex("99D4AD");
            }

            if (dgInfo.State == MatchState.WAIT_FOR_CANCEL)
            {
                if (!dgInfo.DidAskedForCancel(myId, true))
                    return Colors.mainMenuNewButtonBackgroundColor;
                else
                    return Color.FromHex("99D4AD");
            }

            if (dgInfo.State == MatchState.CAN_FORCE_OPP_ABANDON)
            {
                if (!dgInfo.IsMyTurn(myId))
                    return Colors.mainMenuNewButtonBackgroundColor;
                else
                    return Color.FromHex("FD9571");
            }

            if (dgInfo.State == MatchState.REMIND_TO_PLAY)
            {
                if (dgInfo.IsMyTurn(myId))
                    return Color.FromHex("FFC19A");
                else
                    return Color.FromHex("99D4AD");
            }

            if (dgInfo.State == MatchState.ENDED)
            {
                switch (dgInfo.GetGameResult(myId))
                {
                    case GameResultType.WON:
                        return Color.FromHex("CAFAFF");
                    case GameResultType.LOST:
                        return Color.FromHex("72A1BE");
                    case GameResultType.DRAW:
                        return Color.FromHex("9ECDEB");
                    default:
                        // Same as the icon: an ENDED game with an unlisted result throws instead
                        // of getting a color.
                        throw new ArgumentOutOfRangeException();
                }
            }

            return Color.FromHex("99D4AD");
        }

        /// <summary>
        /// The pressed color is the background darkened by 0.05 luminosity, so each state's pressed
        /// shade follows its background without a separate table; the result here is never null.
        /// </summary>
        private static Color? GetClickedColor(string myId, ClassicDgSimpleInfo dgInfo)
        {
            return GetBackgroundColor(myId, dgInfo).AddLuminosity(-0.05f);
        }

        /// <summary>
        /// The order of names follows who started the game. If this player started with 120 points
        /// against 95, it reads "Vous (120) vs Opp (95)", otherwise the two sides are swapped.
        /// WAIT_FOR_OPPONENT yields null because there is no opponent yet.
        /// </summary>
        private static string GetPlayersText(string myId, ClassicDgSimpleInfo dgInfo)
        {
            var playerText = "";
            var opponentName = dgInfo.OpponentName(myId);
            if (dgInfo.IsWaitingForMyAcceptation(myId))
                playerText = $"{opponentName} vs Vous";
            else if (dgInfo.State == MatchState.WAIT_FOR_OPPONENT_ACCEPT)
                playerText = $"Vous vs {opponentName}";
            else if (dgInfo.State == MatchState.WAIT_FOR_OPPONENT)
                playerText = null;
            else if (dgInfo.State == MatchState.ENDED || dgInfo.State == MatchState.IN_PROGRESS ||
                     dgInfo.State == MatchState.WAIT_FOR_CANCEL || dgInfo.State == MatchState.REMIND_TO_PLAY ||
                     dgInfo.State == MatchState.CAN_FORCE_OPP_ABANDON)
            {
                // `GetScore(myId, true)` gives this player's score and `GetScore(myId, false)` the
                // opponent's.
                var myPseudo = "Vous (" + dgInfo.GetScore(myId, true) + ")";
                var opponentPseudo = opponentName + " (" + dgInfo.GetScore(myId, false) + ")";
                if (dgInfo.DidIStart(myId))
                    playerText = $"{myPseudo} vs {opponentPseudo}";
                else
                    playerText = $"{opponentPseudo} vs {myPseudo}";
            }
            else if (dgInfo.State == MatchState.CANCELED)
            {
                if (dgInfo.DidIStart(myId))
                    playerText =  $"Vous vs {opponentName}";
                else
                    playerText =  $"{opponentName} vs Vous";
            }
            else
                AssertTool.ShouldNotBeCalled();
            
            return playerText;
        }

        /// <summary>
        /// Runs the base handling first, then shows a disabled card at 0.4 opacity and an enabled
        /// one fully opaque.
        /// </summary>
        protected override void IsEnabledValueUpdated()
        {
            base.IsEnabledValueUpdated();

            Opacity = IsButtonEnabled ? 1 : 0.4;
        }
    }
}
