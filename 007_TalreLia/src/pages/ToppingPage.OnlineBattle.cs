/*
 * Runs the online battle side of the topping page: it reacts to server messages (round ended, new
 * game starting, game retrieved, game start, next round, game ended, spectator penalties), draws
 * per-player score rows with penalty boxes and a penalty countdown, and keeps the tournament time
 * labels current. Most handlers do their page-specific work and then defer to the base class;
 * `RoundEndedMessageReceived`, `BattleRoundTimeLimitReached` and `InitSpectateLayout` do theirs
 * first. `BattleClient` is the shared `Client` seen as a battle client. `ScoresCountdownLabels` is
 * filled while score rows are built, and cleared before each rebuild.
 * `LoadingInProgressBattleGame` suppresses last-round result updates while a running game is being
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

using Microsoft.Maui.Graphics;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.templates;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.uiutils.spectate;
using TalreLia.utils;
using Microsoft.Maui.Layouts;
using Grid = Microsoft.Maui.Controls.Grid;
using Image = Microsoft.Maui.Controls.Image;
using Point = Microsoft.Maui.Graphics.Point;
using Polygon = Microsoft.Maui.Controls.Shapes.Polygon;
using StackLayout = Microsoft.Maui.Controls.StackLayout;
using String = System.String;
using Thickness = Microsoft.Maui.Thickness;
using Frame = Microsoft.Maui.Controls.Frame;
using View = Microsoft.Maui.Controls.View;
using ProgressBar = Microsoft.Maui.Controls.ProgressBar;
using Timer = System.Timers.Timer;
using System.Net.Sockets;
using Colors = Microsoft.Maui.Graphics.Colors;
using ILabel = TalreLia.uiutils.ILabel;
using Utils = TalreLia.utils;

namespace TalreLia.pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ToppingPage : TrainingPage, IToppingAndClassicLayout
{
    /// <summary>
    /// Builds the French explanation of the topping score from the `ToppingImpl` bonus constants,
    /// so the text follows those values. The two-clue example is computed in the string as
    /// topFoundBonus minus twice the per-clue reduction, and the stated maximum comes from
    /// `MaxAverageScore`.
    /// </summary>
    private void ShowToppingScoreExplanationDialog()
    {
        var message =
            $"Le //score de Topping// est différent du score de la partie.\n\n" +
            $"Ce score est calculé de la manière suivante, pour chaque coup :\n" +
            $"    1) Tout d'abord, //vous gagnez les points correspondant au pourcentage de votre mot sur le top//. " +
            $"Si vous trouvez le top, vous gagnez donc 100 pts, et si vous proposez un mot à 25 pts alors que le top est à 50 pts, " +
            $"vous gagnez 50 pts (25/50 = 50%).\n" +
            $"    2) Si vous trouvez le top, //vous gagnez en plus un bonus qui dépend du nombre d'indices utilisés//. " +
            $"Si vous n'avez utilisé aucun indice, vous gagnez {ToppingImpl.topFoundBonus} pts. " +
            $"Pour chaque indice utilisé, {ToppingImpl.topFoundBonusReductionPerHelpValueUsed} pts sont retirés de ce bonus. " +
            $"Si vous utilisez par exemple 2 indices, vous gagnez {ToppingImpl.topFoundBonus} - (2 x {ToppingImpl.topFoundBonusReductionPerHelpValueUsed}) = " +
            $"{ToppingImpl.topFoundBonus - (2 * ToppingImpl.topFoundBonusReductionPerHelpValueUsed)} pts.\n" +
            $"    3) Si vous n'avez utilisé aucun indice et que vous avez trouvé le top, //vous gagnez également un bonus de temps qui correspond au nombre de secondes restantes avant la fin du " +
            $"tour//, au moment où vous trouvez le top. Par exemple, si vous trouvez le top alors qu'il reste 1 minutes 30, vous gagnez 90 pts. Si, en revanche, vous trouvez le " +
            $"top à 2 minutes de la fin mais que vous avez pour cela utilisé un indice, vous ne gagnez pas de bonus de temps.\n\n" +
            $"À chaque fin de tour, //la somme de ces points est calculée, et la moyenne est faite sur tous les autres coups déjà joués//.\n" +
            $"À la fin de la partie, si vous avez trouvé tous les tops, //vous obtenez un bonus supplémentaire si vous avez " +
            $"utilisé peu d'indices//. Un bonus de {ToppingImpl.completePartyBonusNoHelpUsed} pts est accordé si vous n'avez utilisé aucun indice durant la partie, " +
            $"{ToppingImpl.completePartyBonusOneHelpUsed} pts si vous en avez utilisé 1 seul, et {ToppingImpl.completePartyBonusTwoHelpsUsed} pts si vous en avez utilisé 2." +
            $"\n\n" +
            $"//Le score maximum final possible est donc {MaxAverageScore} pts//, si vous trouvez le top à chaque coup de la partie sans aucun indice et en moins de 1 seconde. " +
            $"C'est bien sûr impossible, mais cela vous laissera donc toujours une marge de progression ! ;)";

        // The wide OK dialog is registered under this id, so other code can find or dismiss it by
        // that string.
        var dialog = BaseOkDialog.NewInstanceWide(this, message, "topping_score_explanation_dialog");
        ShowDialog(dialog);
    }

    /// <summary>
    /// Static so any `IToppingAndClassicLayout` can share it. A temporary word shown in the words
    /// list overrides the caller and forces full mode, and also drops the outer and inner margins
    /// to zero.
    /// </summary>
    public static void SwitchBestWordLayoutStyle(IToppingAndClassicLayout toppingAndClassicLayout, bool switchToFullMode)
    {
        var isTemporaryWordInWordsList = toppingAndClassicLayout.IsTemporaryWordInWordsList;
        if (isTemporaryWordInWordsList)
        {
            switchToFullMode = true;
        }

        //---
        toppingAndClassicLayout.BestEnteredWordLayout.HeightRequest = switchToFullMode ? -1 : 90;
        toppingAndClassicLayout.BestEnteredWordLayout.Margin = isTemporaryWordInWordsList ? 0 : Constants.toppingBestWordExpandedLayoutMargin;
        toppingAndClassicLayout.BestEnteredWordLayout.BackgroundColor = switchToFullMode ? Colors.Transparent : Colors.Black;
        // The inner margin is 0 for a temporary word, 1 in full mode and 2 in compact mode. In
        // compact mode the outer layout is black, so the 2-unit margin around the coloured content
        // shows as a black frame. In full mode both backgrounds are transparent.
        toppingAndClassicLayout.BestEnteredWordLayoutContent.Margin = new Thickness(isTemporaryWordInWordsList ? 0 : switchToFullMode ? 1 : 2);
        toppingAndClassicLayout.BestEnteredWordLayoutContent.BackgroundColor = switchToFullMode ? Colors.Transparent : Utils.Colors.toppingBestWordLayoutBackground;
        toppingAndClassicLayout.BestEnteredWordTitleLabel.IsVisible = !switchToFullMode;
    }

    /// <summary>
    /// Decides whether the round must be closed locally. With the round still running, elapsed time
    /// is now minus `RoundStartTimeMs`. The round is forced to end, and the end-round UI updated,
    /// when the limit is 0, the limit is below the elapsed time, or the user is spectating.
    /// Example: limit 60000 ms and 61000 ms elapsed forces the end; 30000 ms elapsed does not. An
    /// idle board during a game only logs. Any other state just updates the UI. The base handler
    /// always runs last.
    /// </summary>
    public override void RoundEndedMessageReceived(int endedRoundNum)
    {
        bool updateOnlineModeEndRoundUi = false;

        //---
        if (TrainingManager.IsRoundRunning)
        {
            //--- Force round end
            var topFoundTimeMs = BattleClient.RoundLimitTimeMs;
            // Diagnostic only: a zero limit for an active player is logged, but it still forces
            // the round end below.
            if (topFoundTimeMs == 0 && !Client.IsSpectatingOrWaitingForNewGame)
            {
                Logger.Log("topFoundTimeMs should not be 0");
            }

            var endOfRoundTimeMs = TimeUtils.CurrentTickTimeMillis();
            var roundTimeMs = endOfRoundTimeMs - RoundStartTimeMs;
            if (topFoundTimeMs == 0 || topFoundTimeMs < roundTimeMs || Client.IsSpectatingOrWaitingForNewGame)
            {
                updateOnlineModeEndRoundUi = true;
                ForceEndRound();
            }
        }
        else if (TrainingManager.State == board.State.IDLE && Client.IsGameInProgress)
        {
            // The board is idle while a game is in progress: nothing is ended or redrawn here,
            // only a zero limit is logged.
            if (BattleClient.RoundLimitTimeMs == 0 && !Client.IsSpectatingOrWaitingForNewGame)
            {
                Logger.Log("topFoundTimeMs should not be -1");
            }
        }
        else
        {
            updateOnlineModeEndRoundUi = true;
        }

        //---
        if (updateOnlineModeEndRoundUi)
        {
            UpdateOnlineModeEndRoundUi(endedRoundNum);
        }
        //---

        base.RoundEndedMessageReceived(endedRoundNum);
    }

    /// <summary>
    /// Adds one extra row with a null player and a null state. The overrides below turn that row
    /// into the "Non trouvé(s)" line, which shows how many tops nobody found.
    /// </summary>
    protected override void AddAdditionalOnlineModePlayerScoreLayout(double itemFontSize)
    {
        base.AddAdditionalOnlineModePlayerScoreLayout(itemFontSize);

        //---
        AddOnlineModePlayerScoreLayout(null, null, itemFontSize, false);
    }

    /// <summary>
    /// A null state counts as neither spectating nor waiting, so the extra null-player row gets a
    /// score.
    /// </summary>
    protected override void TryAddOnlineModeScoreAdditionalLayout(OnlinePlayer player,
        PlayerState? playerState, double itemFontSize, Color textColor, bool forceOneColumnOnly, Grid baseGrid)
    {
        var isSpectatingOrWaitingForNewGame = playerState == PlayerState.SPECTATING || playerState == PlayerState.WAITING_FOR_NEW_GAME;

        //---
        AddOnlineModeScoreAdditionalLayout(player, isSpectatingOrWaitingForNewGame, itemFontSize, textColor, forceOneColumnOnly, baseGrid);
    }

    /// <summary>
    /// Fills the score row grid. Column 1 (width 80) holds the score, column 2 (star) the
    /// penalties, column 3 (width 70) the local player's countdown. The countdown label is created
    /// and registered for the local player even when only one column is drawn, so
    /// `UpdateScoresLayoutCountdownLabel` can still refresh it.
    /// </summary>
    private void AddOnlineModeScoreAdditionalLayout(OnlinePlayer player, bool isSpectatingOrWaitingForNewGame, double itemFontSize,
        Color textColor, bool forceOneColumnOnly, Grid baseGrid)
    {
        // A score is shown only during a game, for the null-player row or for a player who is
        // actually playing.
        var displayScore = Client.IsGameInProgress && (player == null || !isSpectatingOrWaitingForNewGame);
        var scoreLabel = new CustomBoldLabel
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            HorizontalTextAlignment = TextAlignment.End,
            Text = GetOnlineModePlayerScoreLabelText(displayScore, player),
            FontSize = itemFontSize,
            TextColor = textColor,
            Margin = new Thickness(0, 0, 30, 0)
        };

        if (displayScore && !forceOneColumnOnly)
        {
            baseGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            baseGrid.Add(scoreLabel, 1, 0);
        }

        //----- Timer countdown label
        var playerIsMe = player != null && player.Id.Equals(Client.PlayerId);
        // Only the local player gets a countdown label, because the countdown shows this client's
        // own penalty time.
        if (playerIsMe)
        {
            var countdownLabel = new CustomBoldLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = itemFontSize
            };
            // Keyed by player id. `UpdateOnlineModeScoresLayout` clears the map before rows are
            // rebuilt, so the same id is not added twice.
            ScoresCountdownLabels.Add(player.Id, countdownLabel);
            UpdateScoresLayoutCountdownLabel(player.Id);
        }

        if (displayScore && !forceOneColumnOnly)
        {
            //----- Penalties layout
            baseGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            baseGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
            if (player != null)
            {
                var penaltiesLayout = BuildBattlePenaltiesLayout(player);
                baseGrid.Add(penaltiesLayout, 2, 0);

                //----- Timer countdown label
                if (playerIsMe)
                {
                    baseGrid.Add(ScoresCountdownLabels[player.Id], 3, 0);
                }
            }
        }
    }

    /// <summary>
    /// The null-player row is the "not found" line, not a real player.
    /// </summary>
    protected override string GetOnlineModePlayerNameLabelText(PlayerState? playerState, OnlinePlayer player)
    {
        switch (player)
        {
            case null:
                return "Non trouvé(s)";
            default:
                return base.GetOnlineModePlayerNameLabelText(playerState, player);
        }
    }

    /// <summary>
    /// For the null-player row, the "score" is the number of tops no player found.
    /// </summary>
    protected override string GetOnlineModePlayerScoreLabelText(bool displayScore, OnlinePlayer player)
    {
        switch (player)
        {
            case null:
                return BattleClient.GetTopsNotFoundNumber().ToString();
            default:
                return base.GetOnlineModePlayerScoreLabelText(displayScore, player);
        }
    }

    /// <summary>
    /// Highlights the round's best word in the first toper colour, or in black when there are no
    /// colours for that round. It then refreshes the last-round result before the base update.
    /// `BestWordsForCurrentMove` must already be set.
    /// </summary>
    protected override void UpdateOnlineModeEndRoundUi(int endedRoundNum)
    {
        AssertTool.AssertNotNull(BestWordsForCurrentMove);

        var colors = BattleClient.GetToperColors(endedRoundNum);
        HighlightWordTopView.HighlightWord(BestWordsForCurrentMove.Get(0), colors?[0] ?? Colors.Black);

        UpdateBattleLastRoundResult();
        //---
        base.UpdateOnlineModeEndRoundUi(endedRoundNum);
    }

    /// <summary>
    /// The round is ended locally before the base class reacts to the time limit.
    /// </summary>
    protected override void BattleRoundTimeLimitReached()
    {
        ForceEndRound();
        base.BattleRoundTimeLimitReached();
    }

    /// <summary>
    /// Only spectators react beyond the base handling. The followed player's layout, cast to
    /// `BattleSpecPlayerLayout`, starts its penalty countdown and redraws its penalty boxes from
    /// the server's info. The followed player also triggers a red flash on the board.
    /// </summary>
    public override void SpecPenaltyTriggeredMessageReceived(string playerId)
    {
        base.SpecPenaltyTriggeredMessageReceived(playerId);

        if (Client.IsSpectatingOrWaitingForNewGame)
        {
            if (SpecPlayerLayouts.ContainsKey(playerId))
            {
                var specPlayerLayout = (BattleSpecPlayerLayout)SpecPlayerLayouts[playerId];
                var battleSpecPlayerInfo = BattleClient.GetBattleSpecPlayerInfo(playerId);
                specPlayerLayout.TryStartCountdown(battleSpecPlayerInfo);
                specPlayerLayout.UpdatePenaltiesLayout(battleSpecPlayerInfo);
            }

            if (Client.IsSpecFollowedPlayer(playerId))
            {
                FlashTopView.ShowRedFlash();
            }
        }
    }

    /// <summary>
    /// A new game replaces any running game that was still being loaded: the word search is
    /// cancelled, the flag is cleared, and the loading dialog is closed before the wait dialog
    /// opens.
    /// </summary>
    public override void NewGameStartingReceived()
    {
        base.NewGameStartingReceived();

        //---
        if (LoadingInProgressBattleGame)
        {
            TryCancelFindWordsTask();
            LoadingInProgressBattleGame = false;
            FindDialogById(DISMISSABLE_ONLINE_GAME_PROGRESS_DIALOG_ID)?.Dismiss();
        }

        //---
        ShowWaitNewGameProgressDialog("Génération de partie", "Veuillez patienter pendant que le serveur génère une nouvelle partie...", true);
    }

    /// <summary>
    /// With a game in progress, the page loads it so this client can join mid-game. Otherwise any
    /// pending start is cancelled, the start and team dialogs are closed, and a fresh game opens on
    /// its start dialog, with the spectate, history and results layouts reset. The menu and the
    /// base update run in both cases.
    /// </summary>
    public override void GameRetrieved(params String[] progressDialogsToDismissId)
    {
        if (Client.IsGameInProgress)
        {
            TryLoadInProgressBattleGame(BattleDrivenGameToPlay);
        }
        else
        {
            StartBattleCancellationToken?.Cancel();
            FindDialogById("topping_game_start_dialog")?.Dismiss();
            FindDialogById(ASK_CHOOSE_TEAM_DIALOG_ID)?.Dismiss();

            //---
            StartNewGame(true, BattleDrivenGameToPlay, StartNewGameActionType.SHOW_START_DIALOG);
            UpdateCheckWordButtonImage();
            UpdateSpectateLayoutVisibility(false);
            TryResetSpectatePlayersLayout();
            TryResetHistoryLayout();
            UpdateOnlineModeResultsLayout();
        }

        UpdateOnlineMenuLayout();
        base.GameRetrieved(progressDialogsToDismissId);
    }

    /// <summary>
    /// The first layout gets a visibility from the game state and settings. Only when those
    /// conditions hold and the row is the local player is it replaced by a visible layout filled
    /// with penalty boxes. Other players get an empty layout. Missing settings count as 0
    /// authorized words, but the row then stays hidden.
    /// </summary>
    private StackLayout BuildBattlePenaltiesLayout(OnlinePlayer player)
    {
        var authorizedInvalidWordsNumber = BattleClient.Settings != null ? BattleClient.Settings.AuthorizedInvalidWordsNumber : 0;

        //---
        var battlePenaltiesLayout = new CustomStackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            IsVisible = !Client.IsSpectatingOrWaitingForNewGame
                && TrainingManager.State != board.State.IDLE
                && TrainingManager.State != board.State.GAME_ENDED
                && BattleClient.Settings != null
                && BattleClient.Settings.AuthorizedInvalidWordsNumber >= 0
        };

        if (!Client.IsSpectatingOrWaitingForNewGame
            && (TrainingManager.State != board.State.IDLE && TrainingManager.State != board.State.GAME_ENDED)
            && BattleClient.Settings != null && BattleClient.Settings.AuthorizedInvalidWordsNumber >= 0
            && player.Id.Equals(BattleClient.PlayerId))
        {
            battlePenaltiesLayout = new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Box width is the available width, minus one separator per gap, divided by the box
            // count, capped at 12 and floored. Example: width 50, separator 2, 3 boxes gives (50 -
            // 4) / 3 = 15.3, which is capped to 12.
            if (authorizedInvalidWordsNumber > 0)
            {
                var availableWidth = LayoutTool.GetBattlePenaltiesAvailableLayoutWidth();
                var penaltyItemWidth = (int)Math.Floor(Math.Min(12, (availableWidth - ((authorizedInvalidWordsNumber - 1) * Constants.battlePenaltiesSeparationBoxWidth))
                                                                    / authorizedInvalidWordsNumber));
                for (var i = 1; i <= authorizedInvalidWordsNumber; i++)
                {
                    // Boxes are filled from the left, one per penalty taken. With 3 allowed and 1
                    // penalty, the first box is red and the other two use the not-triggered
                    // colour.
                    var active = i <= BattleClient.PenaltiesNumber;

                    var backgroundColor = active ? Colors.Red : Utils.Colors.BattlePenaltyNotTriggeredColor;
                    var lastBox = new BoxView
                    {
                        VerticalOptions = LayoutOptions.Center,
                        BackgroundColor = backgroundColor,
                        WidthRequest = penaltyItemWidth,
                        HeightRequest = 20,
                        Margin = new Thickness(i == 1 ? 0 : Constants.battlePenaltiesSeparationBoxWidth, 0, 0, 0)
                    };
                    battlePenaltiesLayout.Children.Add(lastBox);
                }
            }
            else if (authorizedInvalidWordsNumber == 0)
            {
                var textLabel = new CustomRegularLabel
                {
                    Text = "Pénalité directe",
                    FontSize = BaseDialogWithTitle.GetMessageFontSize(),
                    VerticalOptions = LayoutOptions.Center,
                };
                var grid = new Grid();
                grid.Children.Add(textLabel);
                battlePenaltiesLayout.Children.Add(grid);
            }
        }

        return battlePenaltiesLayout;
    }

    /// <summary>
    /// Builds a suffix such as " (+5 pour A, B)" naming the teams or players with positive points
    /// in the round. In team mode only keys "1" and "2" are read; otherwise every entry is. Only
    /// the last positive value is kept as the reward shown for everyone listed. The result is empty
    /// when nobody has positive points or the round has no entry.
    /// </summary>
    private string GetNotTopersButRemuneratedPlayers(int roundIndex)
    {
        var roundReward = 0f;
        var notTopersButRemuneratedTeams = new List<string>();
        if (BattleClient.RoundsPoints.ContainsKey(roundIndex))
        {
            if (BattleClient.PlayInTeam)
            {
                for (var i = 1; i <= 2; i++)
                {
                    var roundPoints = BattleClient.RoundsPoints[roundIndex][i.ToString()];
                    if (roundPoints > 0)
                    {
                        roundReward = roundPoints;
                        notTopersButRemuneratedTeams.Add(i.ToString());
                    }
                }
            }
            else
            {
                foreach (var roundPointsPair in BattleClient.RoundsPoints[roundIndex])
                {
                    if (roundPointsPair.Value > 0)
                    {
                        roundReward = roundPointsPair.Value;
                        notTopersButRemuneratedTeams.Add(roundPointsPair.Key);
                    }
                }
            }
        }

        //---
        var unitName = "";
        for (var index = 0; index < notTopersButRemuneratedTeams.Count; index++)
        {
            // Entries are team keys in team mode and player ids otherwise, so each one is turned
            // into a team name or a player's full name.
            unitName += (index > 0 ? ", " : "") + (Client.PlayInTeam ? Client.GetTeamName(notTopersButRemuneratedTeams[index]) :
                // ReSharper disable once AccessToStaticMemberViaDerivedType
                Client.GetOnlinePlayerFromId(notTopersButRemuneratedTeams[index]).CompleteName);
        }

        return notTopersButRemuneratedTeams.Any() ? $" (+{roundReward} pour {unitName})" : "";
    }

    /// <summary>
    /// Refreshes the waiting dialog so it shows whether everyone is ready, after the base has
    /// recorded the new player.
    /// </summary>
    public override void NewRoomPlayerAddedUiUpdate(OnlinePlayer player)
    {
        base.NewRoomPlayerAddedUiUpdate(player);

        //---
        (FindDialogById("wait_for_battle_players_progress_dialog") as WaitForOnlinePlayersProgressDialog)?.UpdateMessage(Client.IsEveryoneReadyToStart(false));
    }

    protected override string GameStartDialogId
    {
        get
        {
            return "topping_game_start_dialog";
        }
    }

    /// <summary>
    /// A spectator with no start dialog begins the game directly, unless a game error is shown
    /// (then the page closes and no countdown starts). A spectator whose dialog is open starts the
    /// game through it. A player just has the dialog dismissed. Unless an error was shown, a
    /// countdown of `GameStartAfterSec` × 1000 ms then starts.
    /// </summary>
    public override void StartGameReceived()
    {
        base.StartGameReceived();

        //---
        var dismissStartDialog = true;

        //---
        var startDialog = (GameStartDialog)FindDialogById(GameStartDialogId);
        if (Client.IsSpectating)
        {
            if (startDialog == null)
            {
                var drivenGame = BattleDrivenGameToPlay;
                if (TryDisplayGameError(drivenGame, ClosePage))
                {
                    dismissStartDialog = false;
                }
                else
                {
                    BeginGameFromStartDialog(drivenGame, BattleClient.CurrentContainer, BattleClient.ChronoOptions, false);
                }
            }
            else
            {
                startDialog.StartGame<ToppingContainer,
                    DuplicateTimeSettings>();
            }
        }
        else
        {
            if (startDialog != null)
            {
                startDialog.Dismiss();
            }
        }

        if (dismissStartDialog)
        {
            StartOnlineGameCountDown(BoardPage.GameStartAfterSec * 1000);
        }
    }

    /// <summary>
    /// While a running game is being loaded, the last-round result is not redrawn for rounds being
    /// replayed.
    /// </summary>
    public override void StartNextRoundReceived(int fromTimeMs = -1, bool isServerWaitingForUsToBeReady = false)
    {
        if (!LoadingInProgressBattleGame)
        {
            UpdateBattleLastRoundResult();
        }

        base.StartNextRoundReceived(fromTimeMs, isServerWaitingForUsToBeReady);
    }

    protected override bool LoadingInProgressGame
    {
        get { return LoadingInProgressBattleGame; }
    }

    /// <summary>
    /// Same guard as for the next round, so loading an in-progress game does not redraw the last
    /// result.
    /// </summary>
    public override void GameEndedReceived()
    {
        //---
        if (!LoadingInProgressBattleGame)
        {
            UpdateBattleLastRoundResult();
        }

        base.GameEndedReceived();
    }

    /// <summary>
    /// Penalty time is `StoredTopNotFoundPenaltySec` times the rounds without a top. Example: 10
    /// rounds, 7 tops and 30 s give 3 × 30 = 90 s, formatted from 90000 ms. The live total is then
    /// refreshed with no current round time.
    /// </summary>
    protected override void UpdateTournamentTimeInfo(bool includeDecS = false)
    {
        var userToppingRoundsNumber = ToppingImpl.GetPlayedRoundsNumber();
        var userToppingRoundsWithBonusNumber = ToppingImpl.GetFoundTopsNumber();

        var toppingRoundsNotTopedNumber = userToppingRoundsNumber - userToppingRoundsWithBonusNumber;
        var penaltyTimeS = StoredTopNotFoundPenaltySec * toppingRoundsNotTopedNumber;

        var averageTimeFormattedTime = TimeTool.FormatMsToHourMinSec(UserAverageTimeMs, includeDecS, true);
        var penaltyTimeFormattedTime = TimeTool.FormatMsToHourMinSec(penaltyTimeS * 1000, false, false);

        TournamentToppingAverageTimeLabelVar.Text = averageTimeFormattedTime;
        TournamentToppingPenaltyTimeLabelVar.Text = penaltyTimeFormattedTime;

        UpdateLiveTimeInfo(0, includeDecS);
    }

    /// <summary>
    /// The total adds the running round's time to the stored total, and the label is only rewritten
    /// when its text changes.
    /// </summary>
    protected override void UpdateLiveTimeInfo(long currentRoundTimeMs, bool includeDecS = false)
    {
        base.UpdateLiveTimeInfo(currentRoundTimeMs, includeDecS);

        var totalTimeFormattedTime = TimeTool.FormatMsToHourMinSec(UserTotalTimeMs + currentRoundTimeMs, includeDecS, false);
        if (!totalTimeFormattedTime.Equals(TournamentToppingTotalTimeLabelVar.Text))
        {
            TournamentToppingTotalTimeLabelVar.Text = totalTimeFormattedTime;
        }
    }

    /// <summary>
    /// Countdown labels belong to the rows being replaced, so they are dropped before the base
    /// rebuilds and the row builders register new ones.
    /// </summary>
    protected override void UpdateOnlineModeScoresLayout()
    {
        ScoresCountdownLabels.Clear();
        base.UpdateOnlineModeScoresLayout();
    }

    /// <summary>
    /// After a listening error the game is paused unless it is already paused.
    /// </summary>
    public override void ClientErrorWhileListeningMessages()
    {
        base.ClientErrorWhileListeningMessages();

        if (!IsGameInPause)
        {
            PauseResumeGame(false);
        }
    }

    protected override void InitSpectateLayout()
    {
        HandleInitSpectateLayoutWordsLayouts(this);
        base.InitSpectateLayout();
    }

    /// <summary>
    /// Static so both topping and classic layouts share it. The last entered word is always hidden;
    /// the best word is hidden (GONE) when the last-round result is visible and INVISIBLE
    /// otherwise.
    /// </summary>
    public static void HandleInitSpectateLayoutWordsLayouts(IToppingAndClassicLayout toppingAndClassicLayout)
    {
        LayoutTool.SetLayoutVisibility(toppingAndClassicLayout.LastEnteredWordLayout, LayoutTool.VisibilityType.GONE);
        LayoutTool.SetLayoutVisibility(toppingAndClassicLayout.BestEnteredWordLayout, toppingAndClassicLayout.InitSpectateLayoutBestEnteredWordLayoutVisibility);
    }

    public LayoutTool.VisibilityType InitSpectateLayoutBestEnteredWordLayoutVisibility
    {
        get
        {
            return LastRoundResultLayout.IsVisible ? LayoutTool.VisibilityType.GONE : LayoutTool.VisibilityType.INVISIBLE;
        }
    }

    /// <summary>
    /// The flag is ignored; on this page the result layout is never shown when a letter is added.
    /// </summary>
    public LayoutTool.VisibilityType AddLetterLastRoundResultLayoutVisibility(bool isFirstRound)
    {
        return LayoutTool.VisibilityType.GONE;
    }

    /// <summary>
    /// Only resets spectators' current penalties, and only while spectating; the base reset is not
    /// called.
    /// </summary>
    protected override void TryResetSpectatePlayersLayout()
    {
        if (Client.IsSpectatingOrWaitingForNewGame)
        {
            ResetSpecsCurrentPenalty();
        }
    }

    private void SpecPlayersSwitchButton_OnClicked(object sender, EventArgs e)
    {
        ClickOnSpecPlayersSwitchButton();
    }

    private void SpecHistorySwitchButton_OnClicked(object sender, EventArgs e)
    {
        ClickOnSpecHistorySwitchButton();
    }
    /// <summary>
    /// `Client` seen as a `BattleClient`. The explicit cast throws if the client is of another
    /// type.
    /// </summary>
    private static BattleClient BattleClient
    {
        get { return (BattleClient)Client; }
    }

    /// <summary>
    /// Ignores `playerId`: only the local player has a countdown label, so the local penalty state
    /// decides.
    /// </summary>
    protected override bool ShouldDisplayScoresLayoutCountdown(string playerId)
    {
        return BattleClient.IsPenalized;
    }

    protected override string GetScoresLayoutCountdownValueToDisplay(string playerId)
    {
        return TimeTool.FormatMsToSecondsAndDs(BattleClient.GetPenaltyLeftMs(), false);
    }

    protected override Color GetScoresLayoutCountdownColor(string playerId)
    {
        return Utils.Colors.wordIsNotValidTextColor;
    }

    /// <summary>
    /// Does nothing for players without a label. A null `Client` hides the label with empty text
    /// and the default colour.
    /// </summary>
    protected override void UpdateScoresLayoutCountdownLabel(string playerId)
    {
        if (ScoresCountdownLabels.ContainsKey(playerId))
        {
            ScoresCountdownLabels[playerId].IsVisible = Client != null && ShouldDisplayScoresLayoutCountdown(playerId);
            ScoresCountdownLabels[playerId].Text = Client != null ? GetScoresLayoutCountdownValueToDisplay(playerId) : "";
            ScoresCountdownLabels[playerId].TextColor = Client != null ? GetScoresLayoutCountdownColor(playerId) : Utils.Colors.defaultTextColor;
        }
    }

    /// <summary>
    /// After the client records the invalid word, the score rows are rebuilt so the penalty boxes
    /// show the new count.
    /// </summary>
    private void BattleInvalidWordEntered()
    {
        BattleClient.InvalidWordEntered();
        UpdateOnlineModeScoresLayout();
    }

    /// <summary>
    /// Stores the found words first, because the history entry and the end-round word both read
    /// them. The move is recorded with zero penalties and the round length from the stored time
    /// settings. The words are added to the end-round list before the next round starts quietly.
    /// </summary>
    public void BattleWordsFoundQuietly(SolutionsList bestWords)
    {
        BestWordsForCurrentMove = bestWords;
        AddNewMoveToHistory(BaseHandLetters, OldHandLetters, AreAllLettersRejected, BestWordsForCurrentMove.Get(0),
            null, BestWordsForCurrentMove,
            GetTimeSecondsFromStoredTimeSettings() * 1000, AbsoluteRoundStartTime,
            DateTime.Now, GetPenaltiesNumberDetail(0, 0, 0, 0),
            GetPenaltiesTimeSecDetail(0, 0, 0, 0), null, null);

        AddEndRoundNewWord(BestWordsForCurrentMove, true, -1, new HashSet<Square>(), true);

        StartNewBattleRoundQuietly();
    }

    /// <summary>
    /// The properties below expose this page's named controls to the base class's layout code.
    /// </summary>
    protected override MainLayout MainLayout => MainLayoutVar;
    protected override Grid MainLeftLayout => MainLeftLayoutVar;

    protected override Grid BoardLayoutContainer => BoardLayoutContainerVar;

    protected override StackLayout BoardLayout => BoardLayoutVar;

    protected override Grid BoardContainerGrid => BoardMainGridVar;

    protected override BoxView BoardRightSeparatorView => BoardRightSeparatorViewVar;

    protected override BoxView BoardTopSeparatorView => BoardTopSeparatorViewVar;

    protected override BoxView ControlsTopSeparatorView => ControlsTopSeparatorViewVar;

    protected override Grid RightButtonsLayout => RightButtonsLayoutVar;

    protected override CustomImageGridButton ChatButton => ChatButtonVar;

    protected override CustomImageGridButton MainButton => MainButtonVar;

    protected override CustomImageGridButton CheckWordOrOptionsButton => CheckWordButtonVar;

    protected override CustomImageGridButton MoreButton => MoreButtonVar;

    protected override CustomImageGridButton HideWordsListLeftButton => HideWordsListLeftButtonVar;

    protected override CustomImageGridButton HideWordsListRightButton => HideWordsListRightButtonVar;

    protected override BestWordsListView BestWordsListView => BestWordsListViewVar;

    protected override Grid MainGrid => MainGridVar;

    protected override Grid ControlsLayout => ControlsLayoutVar;

    /// <summary>
    /// In online mode, the cumul slot shows the score label instead.
    /// </summary>
    protected override ILabel GetLabelToDisplayCumul
    {
        get
        {
            return IsInOnlineMode ? GetLabelToDisplayScore : base.GetLabelToDisplayCumul;
        }
    }

    /// <summary>
    /// In online mode, the right title repeats the left one.
    /// </summary>
    protected override String GetTopRightLabelTitle
    {
        get
        {
            return IsInOnlineMode ? GetTopLeftLabelTitle : base.GetTopRightLabelTitle;
        }
    }

    protected override Grid HandLettersControlButtons => HandLettersControlButtonsVar;

    protected override CustomImageGridButton SortLettersButton => SortLettersButtonVar;

    protected override CustomImageGridButton ShuffleLettersButton => ShuffleLettersButtonVar;

    protected override CustomImageGridButton TakeBackLastLetterButton => TakeBackLastLetterButtonVar;

    protected override Grid ScoreTimeLayout => ScoreTimeLayoutVar;

    private GridButton ScoreButtonGrid => ScoreButtonGridVar;

    protected override Grid UserScoreViewLayout => UserScoreViewLayoutVar;
    protected override CustomSpannableLabel UserScoreTextView => UserScoreTextViewVar;

    public override BoardLettersGrid BoardLettersGrid => BoardLettersGridVar;

    private Grid ToppingControlButtonsLayout => ToppingControlButtonsLayoutVar;

    private ClueButtonsLayout ClueButtonsLayout => ClueButtonsLayoutVar;

    public Grid LastRoundResultLayout => ToppingLastRoundResultLayoutVar;
    public Grid ToppingLastRoundWordLayout => ToppingLastRoundWordLayoutVar;
    public HorizontalStackLayout ToppingLastRoundScoreLayout => ToppingLastRoundScoreLayoutVar;

    public Label LastEnteredWordTitleLabel => LastEnteredWordTitleLabelVar;
    public CustomSpannableLabel LastEnteredWordWordLabel => LastEnteredWordWordLabelVar;
    public Label LastEnteredWordPositionLabel => LastEnteredWordPositionLabelVar;
    public Label LastEnteredWordScoreLabel => LastEnteredWordScoreLabelVar;
}
