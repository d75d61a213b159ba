/*
 * Keeps the board page's online scoreboard, spectate panels and road-map dialog in step with
 * game-client messages, and runs a chain of one-time hint bubbles. Each message handler refreshes
 * the derived layouts and also calls the base handler, some before and some after the refresh. The
 * score list is rebuilt from scratch while holding locks on the room's player collections. One
 * bubble is on screen at a time and is held in BubbleContainer and CurrentBubble. A per-step
 * preference flag, written when a bubble is clicked, keeps that step from showing again unless
 * forced.
 */
using System.Globalization;
using TalreLia.dialogs;
using TalreLia.tools;
using TalreLia.battle;
using TalreLia.uiutils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Plugin.Maui.Audio;
using TalreLia.connection.clientserver;
using TalreLia.game;
using TalreLia.uiutils.spectate;
using TalreLia.utils;
using TalreLia.board;
using TalreLia.utils.bubble;
using Microsoft.Maui;
using LineBreakMode = Microsoft.Maui.LineBreakMode;
using TextAlignment = Microsoft.Maui.TextAlignment;
using Size = Microsoft.Maui.Graphics.Size;
using Point = Microsoft.Maui.Graphics.Point;

namespace TalreLia.pages;

public abstract partial class BoardPage : HandLettersPage, IGameStartDialogPage
{
    protected Dictionary<string, IBaseSpecPlayerLayout>? SpecPlayerLayouts { get; set; }
    private Dictionary<int, IBaseSpecHistoryLayout>? SpecHistoryLayouts { get; set; }
    
    /// <summary>
    /// Scans the open dialogs and returns the first that implements IRoadMapDialog, or null when
    /// none of them does.
    /// </summary>
    protected IRoadMapDialog? CurrentRoadMapDialog
    {
        get
        {
            foreach (var d in DisplayedDialogs)
            {
                if (d is IRoadMapDialog dialog)
                {
                    return dialog;
                }
            }
            return null;
        }
    }
    
    /// <summary>
    /// Stops the timer before the base handling, so ticks stop refreshing the page once listening
    /// for messages has failed.
    /// </summary>
    public override void ClientErrorWhileListeningMessages()
    {
        StopTimer();
        base.ClientErrorWhileListeningMessages();
    }

    /// <summary>
    /// The spectate players and history panels are refreshed before the base handler runs.
    /// </summary>
    public override void RoundEndedMessageReceived(int endedRoundNum)
    {
        TryUpdateSpectatePlayersLayout();
        TryUpdateHistoryLayout();
        base.RoundEndedMessageReceived(endedRoundNum);
    }

    /// <summary>
    /// The base handler runs first; the players panel is refreshed for any player, but the board is
    /// redrawn only when the word belongs to the followed player.
    /// </summary>
    public override void SpecCurrentWordMessageReceived(string playerId)
    {
        base.SpecCurrentWordMessageReceived(playerId);
        TryUpdateSpectatePlayersLayout();
        
        if (Client.IsSpecFollowedPlayer(playerId))
        {
            UpdateSpectateBoard();
        }
    }
    
    /// <summary>
    /// The green flash and board redraw happen only for the followed player, while the players
    /// panel is refreshed whichever player found the word.
    /// </summary>
    public override void SpecBestWordMessageReceived(string playerId)
    {
        base.SpecBestWordMessageReceived(playerId);
        if (Client.IsSpecFollowedPlayer(playerId))
        {
            FlashTopView.ShowGreenFlash();
            UpdateSpectateBoard();
        }
        TryUpdateSpectatePlayersLayout();
    }
    
    /// <summary>
    /// While LoadingInProgressGame is set, every layout refresh and the step change are skipped,
    /// but the base handler is still called. When the server is waiting for this client to be
    /// ready, the layouts refresh but GoToNextStep is not called. The default fromTimeMs of -1 is
    /// passed on unchanged.
    /// </summary>
    public override void StartNextRoundReceived(int fromTimeMs = -1, bool isServerWaitingForUsToBeReady = false)
    {
        if (!LoadingInProgressGame)
        {
            TryUpdateSpectatePlayersLayout();
            TryUpdateHistoryLayout();
            UpdateOnlineModeResultsLayout();
            TryUpdateCurrentRoadMapDialog();
            if (!isServerWaitingForUsToBeReady)
            {
                GoToNextStep(fromTimeMs);
            }
        }
        base.StartNextRoundReceived(fromTimeMs, isServerWaitingForUsToBeReady);
    }
    
    /// <summary>
    /// Spectate visibility is forced with true before the players panel is reset; as with the
    /// next-round handler, nothing is refreshed while an in-progress game is loading.
    /// </summary>
    public override void GameEndedReceived()
    {
        if (!LoadingInProgressGame)
        {
            UpdateSpectateLayoutVisibility(true);
            TryResetSpectatePlayersLayout();
            TryUpdateHistoryLayout();
            UpdateOnlineModeResultsLayout();
            TryUpdateCurrentRoadMapDialog();
        }
        base.GameEndedReceived();
    }

    /// <summary>
    /// By default the results are only the score list; subclasses can override this to add more.
    /// </summary>
    protected virtual void UpdateOnlineModeResultsLayout()
    {        
        UpdateOnlineModeScoresLayout();
    }

    /// <summary>
    /// These are empty hooks for subclasses; the base page does nothing with live time or bot game
    /// time.
    /// </summary>
    protected virtual void UpdateLiveTimeInfo(long currentRoundTimeMs, bool includeDecS = false) {}

    /// <summary>
    /// Called on each timer tick, with the time left shown.
    /// </summary>
    protected virtual void TryUpdateTrainingBotGameTime(long displayedTimeDiffMs) {}
    
    /// <summary>
    /// Rows are added in this order: the title, the team row when playing in teams, playing players
    /// in sorted order, any subclass extras, waiting players, spectators, and then known players no
    /// longer in the room. The whole rebuild holds the lock on GameRoomPlayers so the set cannot
    /// change mid-iteration. PersistentGamePlayersInfos is locked inside it, so other code taking
    /// both locks should keep the same order.
    /// </summary>
    protected virtual void UpdateOnlineModeScoresLayout()
    {
        lock (Client.GameRoomPlayers)
        {
            // Clearing first keeps repeated calls from duplicating rows.
            OnlineModeScoresLayout.Children.Clear();
            var layout = new CustomBoldLabel
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = OnlineModeScoresLayoutTitle,
                FontSize = 23,
                TextColor = TalreLia.utils.Colors.defaultTextColor,
                Margin = new Thickness(0, 0, 0, 5)
            };
            OnlineModeScoresLayout.Children.Add(layout);

            if (Client.PlayInTeam)
            {
                AddTeamScores();
            }
            foreach (var playerItemId in GetOnlineModeScoresSortedPlayingPlayers)
            {
                var playerItem = GetOnlineModeMatchLayoutPlayerFromId(playerItemId);
                // The sorted id list and the player lookup must agree; an id with no player aborts
                // the whole rebuild.
                if (playerItem == null)
                {
                    throw new Exception("UpdateBattleScoresLayout > player should not be null");
                }
                AddOnlineModePlayerScoreLayout(playerItem, GetOnlineLayoutPlayerState(playerItemId), 21,
                    false);
            }
            // The font size 21 matches the player rows, so any extra rows added by a subclass line
            // up with them.
            AddAdditionalOnlineModePlayerScoreLayout(21);
            foreach (var playerItem in Client.GameRoomPlayers.Values)
            {
                if (playerItem.IsWaitingForNewGame)
                {
                    AddOnlineModePlayerScoreLayout(Client.GetOnlinePlayerFromId(playerItem.PlayerId), playerItem.State, 21, true);
                }
            }
            foreach (var playerItem in Client.GameRoomPlayers.Values)
            {
                if (playerItem.IsSpectating)
                {
                    AddOnlineModePlayerScoreLayout(Client.GetOnlinePlayerFromId(playerItem.PlayerId), playerItem.State, 21,
                        true);
                }
            }
            // These players left the room, so they get a null state, which renders their row gray.
            lock (Client.PersistentGamePlayersInfos)
            {
                foreach (var playerId in Client.PersistentGamePlayersInfos.Values)
                {
                    if (!Client.GameRoomPlayers.ContainsKey(playerId.Id))
                    {
                        AddOnlineModePlayerScoreLayout(Client.GetOnlinePlayerFromId(playerId.Id), null, 21, true);
                    }
                }
            }
        }
    }

    protected virtual void AddAdditionalOnlineModePlayerScoreLayout(double itemFontSize) {}

    protected virtual OnlinePlayer? GetOnlineModeMatchLayoutPlayerFromId(string playerId) => Client.GetOnlinePlayerFromId(playerId);

    protected virtual PlayerState? GetOnlineLayoutPlayerState(string playerId) => Client.GameRoomPlayers[playerId].State;

    /// <summary>
    /// Builds one score row: an outer grid with a single 2-star column holding a padded inner grid
    /// with the name label. The subclass hook can then add columns to the outer grid. The text
    /// color is chosen in three cases. A null player uses the default text color. A null,
    /// SPECTATING or WAITING_FOR_NEW_GAME state uses gray. Any other state uses the player's own
    /// color; for example, a PLAYING player gets Client.GetPlayerColor(id).
    /// </summary>
    protected void AddOnlineModePlayerScoreLayout(OnlinePlayer? player, PlayerState? playerState, double itemFontSize,
        bool forceOneColumnOnly)
    {
        // A null player is accepted only in TOPPING training mode.
        AssertTool.AssertIsTrue(player != null || CurrentTrainingMode == TrainingMode.TOPPING);
        var color = player == null ?
            TalreLia.utils.Colors.defaultTextColor :
            playerState is null or PlayerState.SPECTATING or PlayerState.WAITING_FOR_NEW_GAME ?
                Microsoft.Maui.Graphics.Colors.Gray :
                Client.GetPlayerColor(player.Id);
        var uploadStateLabel = new CustomRegularLabel
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            Text = GetOnlineModePlayerNameLabelText(playerState, player),
            FontSize = itemFontSize,
            TextColor = color,
            MaxLines = 1,
            LineBreakMode = LineBreakMode.TailTruncation
        };
        var baseGrid = new Grid
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Children = {uploadStateLabel},
            Padding = new Thickness(20, 0, 10, 0)
        };
        var grid = new Grid
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            ColumnDefinitions =
            {
                new ColumnDefinition
                {
                    Width = new GridLength(2, GridUnitType.Star)
                },
            },
            Children =
            {
                baseGrid,
            }
        };
        // The hook gets the row before it is added to the list, so any column it adds appears in
        // the same pass. forceOneColumnOnly is true for waiting, spectating and departed players.
        TryAddOnlineModeScoreAdditionalLayout(player, playerState, itemFontSize, color, forceOneColumnOnly, grid);
        OnlineModeScoresLayout.Children.Add(grid);
    }

    protected virtual void TryAddOnlineModeScoreAdditionalLayout(OnlinePlayer? player, PlayerState? playerState,
        double itemFontSize, Color textColor, bool forceOneColumnOnly, Grid baseGrid) {}
    
    /// <summary>
    /// The base update runs first, then only that player's countdown label is refreshed.
    /// </summary>
    public override void PlayerCountdownUpdated(string playerId)
    {
        base.PlayerCountdownUpdated(playerId);
        UpdateScoresLayoutCountdownLabel(playerId);
    }

    /// <summary>
    /// Combines the truncated name with the state text, which the client words differently
    /// depending on whether a game is in progress.
    /// </summary>
    protected virtual string GetOnlineModePlayerNameLabelText(PlayerState? playerState, OnlinePlayer player)
    {
        return player.TruncatedName + Client.GetOnlinePlayerStateText(playerState, Client.IsGameInProgress);
    }

    /// <summary>
    /// Returns an empty string when the score is hidden. Otherwise the score is formatted with the
    /// invariant culture, so it reads the same in every locale.
    /// </summary>
    protected virtual string GetOnlineModePlayerScoreLabelText(bool displayScore, OnlinePlayer player)
    {
        return !displayScore ? 
            "" : 
            Client.GetScore(player.Id).ToString(CultureInfo.InvariantCulture);
    }
    
    /// <summary>
    /// Builds one horizontal row laid out as team 1 name, team 1 score, team 2 score, team 2 name.
    /// The teams are keyed "1" and "2", and both keys must exist in the static TeamsColor map of
    /// the battle GameRoom type, or the indexer throws.
    /// </summary>
    private void AddTeamScores()
    {
        var team1Key = "1";
        var team2Key = "2";
        var team1Name = new CustomRegularLabel
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            HorizontalTextAlignment = TextAlignment.Start,
            Text = Client.GetTeamName(team1Key),
            FontSize = 24,
            TextColor = GameRoom<BattleSettings, DuplicateTimeSettings, BattleRoundPlayerInfo, BattleRoundResult, BattleSpecPlayerInfo, BestTimedWordPayload, BattleGameSettingsPayload>.TeamsColor[team1Key]
        };
        var team2Name = new CustomRegularLabel
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            HorizontalTextAlignment = TextAlignment.End,
            Text = Client.GetTeamName(team2Key),
            FontSize = 24,
            TextColor = GameRoom<BattleSettings, DuplicateTimeSettings, BattleRoundPlayerInfo, BattleRoundResult, BattleSpecPlayerInfo, BestTimedWordPayload, BattleGameSettingsPayload>.TeamsColor[team2Key]
        };
        var team1Score = new CustomBoldLabel
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            HorizontalTextAlignment = TextAlignment.Center,
            Text = Client.GetTeamScore(team1Key).ToString(),
            FontSize = 24,
            TextColor = GameRoom<BattleSettings, DuplicateTimeSettings, BattleRoundPlayerInfo, BattleRoundResult, BattleSpecPlayerInfo, BestTimedWordPayload, BattleGameSettingsPayload>.TeamsColor[team1Key]
        };
        var team2Score = new CustomBoldLabel
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            HorizontalTextAlignment = TextAlignment.Center,
            Text = Client.GetTeamScore(team2Key).ToString(),
            FontSize = 24,
            TextColor = GameRoom<BattleSettings, DuplicateTimeSettings, BattleRoundPlayerInfo, BattleRoundResult, BattleSpecPlayerInfo, BestTimedWordPayload, BattleGameSettingsPayload>.TeamsColor[team2Key]
        };
        var teamsLayout = new CustomStackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Children = { team1Name, team1Score, team2Score, team2Name },
            Margin = new Thickness(0, 0, 0, 5)
        };
        OnlineModeScoresLayout.Children.Add(teamsLayout);
    }
    
    public override void PlayersStateUpdated(SpectateUpdateType spectateUpdateType, bool switchedToNotReady,
        bool somePlayerStoppedPlay, bool somePlayerEndedGame, bool somePlayerSwitchedFromOrToSpec)
    {
        base.PlayersStateUpdated(spectateUpdateType, switchedToNotReady, somePlayerStoppedPlay, somePlayerEndedGame, somePlayerSwitchedFromOrToSpec);
        UpdateOnlineModeScoresLayout();
        // When this client becomes a spectator or starts waiting, its placed letters are taken
        // back without a word update before the spectate layout is built.
        if (spectateUpdateType is SpectateUpdateType.SWITCH_TO_SPECTATOR or SpectateUpdateType.SWITCH_TO_WAITING_FOR_NEW_GAME)
        {
            ClickOnTakeBackAllLettersButton(null, TrainingManager.UpdateWordType.NONE, false);
            InitSpectateLayout();
        }
        else if (somePlayerStoppedPlay || somePlayerEndedGame)
        {
            TryResetSpectatePlayersLayout();
            if (somePlayerStoppedPlay)
            {
                TryResetHistoryLayout();
            }
        }
        UpdateSpectateLayoutVisibility();
        UpdateCheckWordButtonImage();
        // The main button is disabled while this client watches or waits during a game. It is
        // re-enabled only on switching back to player or on a not-ready switch; in any other case
        // it is left as it was.
        if (Client.IsSpectatingOrWaitingForNewGame && Client.IsGameInProgress)
        {
            EnableMainActionButton(false);
        }
        else if (spectateUpdateType == SpectateUpdateType.SWITCH_TO_PLAYER || switchedToNotReady)
        {
            EnableMainActionButton(true);
        }
        
        // A switch to not-ready closes the wait-for-players dialog, if it is open, and reopens the
        // start dialog. Otherwise an open wait dialog only gets its readiness message updated.
        if (switchedToNotReady)
        {
            var waitForPlayersProgressDialog =
                FindDialogById("wait_for_battle_players_progress_dialog");
            if (waitForPlayersProgressDialog != null)
            {
                waitForPlayersProgressDialog.Dismiss();
                ShowOnlineModeStartDialog();
            }
        }
        else
        {
            if ((FindDialogById("wait_for_battle_players_progress_dialog") as WaitForOnlinePlayersProgressDialog) is { } dialog)
            {
                dialog.UpdateMessage(Client.IsEveryoneReadyToStart(false));
            }
        }
        // Any open start dialog re-evaluates its start button against the new player states.
        if ((FindDialogById(GameStartDialogId) as GameStartDialog) is { } gameStartDialog)
        {
            gameStartDialog.UpdateStartButton();
        }
        TryShowOnlySpectatorsMessage(true);
    }

    /// <summary>
    /// Round end refreshes the results and any open road-map dialog; endedRoundNum is not used by
    /// this default.
    /// </summary>
    protected virtual void UpdateOnlineModeEndRoundUi(int endedRoundNum)
    {
        UpdateOnlineModeResultsLayout();
        TryUpdateCurrentRoadMapDialog();
    }
    
    /// <summary>
    /// When the time limit is hit, the round being played is the one treated as ended.
    /// </summary>
    protected virtual void BattleRoundTimeLimitReached()
    {
        UpdateOnlineModeEndRoundUi(Client.CurrentPlayedRoundNum);
    }
    
    #region Bubble

    /// <summary>
    /// TryDismissBubble treats a non-null value as a bubble being on screen and clears it when the
    /// bubble is removed.
    /// </summary>
    private BubbleStepInfoContainer? BubbleContainer { get; set; }
    
    /// <summary>
    /// Re-shows the current bubble: it dismisses the bubble, then redisplays the same step with
    /// forcing after 500 ms on the UI thread.
    /// </summary>
    private void TryDisplayBubbleAgain()
    {
        if (IsShowingSomeBubble)
        {
            var bubbleContainer = TryDismissBubble();
            // A bubble being shown implies a container was stored, so a null here breaks that
            // rule.
            AssertTool.AssertNotNull(bubbleContainer);
            DelayTool.DelayUiThreadAction(500, () =>
            {
                TryDisplayBubbleAgain(bubbleContainer);
            });
        }
    }
    
    /// <summary>
    /// Forced redisplay per step ignores the stored flags. INSERT_WORD is only shown on desktop,
    /// and steps without a case, such as TOPPING explanations, are not shown again.
    /// </summary>
    protected virtual void TryDisplayBubbleAgain(BubbleStepInfoContainer bubbleContainer)
    {
        switch (bubbleContainer.BubbleStep)
        {
            case BubbleStep.ALERTS:
                TryShowFirstBubble(true);
                break;
            case BubbleStep.INSERT_WORD:
                if (PlatformTool.IsDesktop)
                {
                    TryDisplayInsertWordBubble(true);
                }
                break;
            case BubbleStep.BACKSPACE:
                TryDisplayBackspaceBubble(true);
                break;
            case BubbleStep.TAKE_BACK_ALL_LETTERS:
                TryDisplayTakeBackAllLettersBubble(true);
                break;
            case BubbleStep.VALIDATE_WORD:
                TryDisplayValidateWordBubble(true);
                break;
            case BubbleStep.CHECK_WORD:
                TryDisplayCheckWordBubble(true);
                break;
            case BubbleStep.MENU:
                TryDisplayMenuBubble(true);
                break;
            case BubbleStep.GAME_ENDED:
                TryDisplayReplayBubble(true);
                break;
        }
    }

    /// <summary>
    /// The first letter from the hand replaces any bubble with the backspace hint. Later letters
    /// only show a hint when no bubble is up. With two or more letters, the take-back-all hint is
    /// shown if it can still be displayed, and otherwise the validate hint. For example, three
    /// letters with take-back-all already acknowledged leads to the validate hint.
    /// </summary>
    protected virtual void TryDisplayBubbleAfterLetterAdd()
    {
        AssertTool.AssertNotNull(TrainingManager.CurrentWord);
        // This expects a current word, because it runs right after a letter was added.
        if (TrainingManager.CurrentWord!.UsedFromHandLettersNumber == 1)
        {
            TryDismissBubble();
            TryDisplayBackspaceBubble();
        }
        else if (!IsShowingSomeBubble)
        {
            if (TrainingManager.CurrentWord.UsedFromHandLettersNumber >= 2 &&
                CanDisplayBubble(BubbleStep.TAKE_BACK_ALL_LETTERS))
            {
                TryDisplayTakeBackAllLettersBubble();
            }
            else
            {
                TryDisplayValidateWordBubble();
            }
        }
    }

    /// <summary>
    /// The height is SMALL in landscape and BIG in portrait, to fit the three-sentence text.
    /// </summary>
    private void TryDisplayInsertWordBubble(bool forceDisplay = false)
    {
        if (CanDisplayWordInsertionBubble(forceDisplay))
        {
            DisplayBubble(BubbleStep.INSERT_WORD, BoardTileToDisplayBubble, BubblePosition.ABOVE,
                BubbleAlignPosition.WIDE, "Pour insérer un mot horizontal, //cliquez sur sa case de départ//. " +
                                         "Pour insérer un mot vertical, //cliquez à nouveau sur la case de départ//. " +
                                         "Ensuite, tapez les lettres au clavier.",
                BasePage.ScreenTool.IsLandscape() ? BubbleHeightType.SMALL : BubbleHeightType.BIG);
        }
    }

    /// <summary>
    /// On desktop the bubble points above the board tile and names the backspace key. Elsewhere it
    /// sits below the take-back-last-letter button.
    /// </summary>
    private void TryDisplayBackspaceBubble(bool forceDisplay = false)
    {
        if (CanDisplayBubble(BubbleStep.BACKSPACE, forceDisplay))
        {
            DisplayBubble(BubbleStep.BACKSPACE, PlatformTool.IsDesktop ? BoardTileToDisplayBubble : TakeBackLastLetterButton,
                PlatformTool.IsDesktop ? BubblePosition.ABOVE : BubblePosition.BELOW, BubbleAlignPosition.WIDE,
                (PlatformTool.IsDesktop ? "Appuyez sur la touche 'retour arrière' de votre clavier" :
                    "Appuyez sur ce bouton") + " pour //récupérer la dernière lettre posée//",
                BasePage.ScreenTool.IsLandscape() ? BubbleHeightType.TINY : BubbleHeightType.SMALL);
        }
    }

    /// <summary>
    /// Even when allowed, nothing is shown unless the current word uses at least two hand letters;
    /// a null word also shows nothing.
    /// </summary>
    private void TryDisplayValidateWordBubble(bool forceDisplay = false)
    {
        if (CanDisplayBubble(BubbleStep.VALIDATE_WORD, forceDisplay))
        {
            var word = TrainingManager.CurrentWord;
            if (word is { UsedFromHandLettersNumber: >= 2 })
            {
                DisplayBubble(BubbleStep.VALIDATE_WORD, MainButton, BubblePosition.ABOVE, BubbleAlignPosition.RIGHT,
                    "Cliquez ici " + (PlatformTool.IsDesktop ? "ou sur la touche 'entrée' de votre clavier " : "") +
                    "pour valider le mot posé sur le plateau", BasePage.ScreenTool.IsLandscape() ? BubbleHeightType.TINY : BubbleHeightType.SMALL);
            }
        }
    }

    /// <summary>
    /// The bubble is anchored left-aligned above the replay button at game end.
    /// </summary>
    private void TryDisplayReplayBubble(bool forceDisplay = false)
    {
        if (CanDisplayBubble(BubbleStep.GAME_ENDED, forceDisplay))
        {
            DisplayBubble(BubbleStep.GAME_ENDED, ReplayLeftButton, BubblePosition.ABOVE, BubbleAlignPosition.LEFT,
                "Vous pouvez revoir tous les coups de la partie en cliquant ici, et consulter ainsi les iso-tops et les sous-tops.",
                BubbleHeightType.NORMAL);
        }
    }

    /// <summary>
    /// The text names the escape key on desktop, and a tap anywhere on the board elsewhere.
    /// </summary>
    private void TryDisplayTakeBackAllLettersBubble(bool forceDisplay = false)
    {
        if (CanDisplayBubble(BubbleStep.TAKE_BACK_ALL_LETTERS, forceDisplay))
        {
            DisplayBubble(BubbleStep.TAKE_BACK_ALL_LETTERS, BoardTileToDisplayBubble, BubblePosition.ABOVE, BubbleAlignPosition.WIDE,
                "Pour //récupérer toutes les lettres// et //sortir du mode 'Insertion de mot'//, " +
                "cliquez " + (PlatformTool.IsDesktop ?
                    "sur la touche 'échap' de votre clavier" : "n'importe où sur le plateau"),
                BasePage.ScreenTool.IsLandscape() ? BubbleHeightType.SMALL : BubbleHeightType.BIG);
        }
    }

    /// <summary>
    /// While important bubbles remain, this cancels the tutorial and closes the current bubble and
    /// the menu. Once all have been seen, it instead asks for confirmation before running
    /// DoTutorialAgain, and the wording depends on whether the player is unsubscribed.
    /// </summary>
    private void TryQuitTutoOrDoTutoAgain()
    {
        if (ImportantBubblesStillToDisplay) 
        {
            CancelTuto();
            TryDismissBubble();
            CloseMenuLayout();
        }
        else
        {
            var askDoTutorialAgainDialog = SimpleAskDialog.NewInstance(this,
                "Voulez-vous refaire le tutoriel ? La partie en cours sera " +
                (SecurityTool.IsUnsubscribedPlayer ? "recommencée" : "effacée") + ".",
                "ask_start_tutorial_again_dialog", true);
            askDoTutorialAgainDialog.SetButton(BaseAskDialog.ButtonType.POSITIVE,
                "Refaire le tutoriel", DoTutorialAgain);
            askDoTutorialAgainDialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler");
            ShowDialog(askDoTutorialAgainDialog);
        }
    }

    /// <summary>
    /// The public click entry point discards the step returned by ClickOnBubble.
    /// </summary>
    public void Bubble_OnClicked(string bubbleText)
    {
        ClickOnBubble(bubbleText);
    }

    /// <summary>
    /// Dismisses first, then stores the clicked step as acknowledged. BACKSPACE chains to
    /// TAKE_BACK_ALL_LETTERS, which chains to VALIDATE_WORD, and CHECK_WORD chains to MENU. ALERTS
    /// has no case, so clicking it only dismisses. The method returns null when no bubble was
    /// showing.
    /// </summary>
    protected virtual BubbleStep? ClickOnBubble(string bubbleText)
    {
        var bubbleStep = TryDismissBubble()?.BubbleStep;
        switch (bubbleStep)
        {
            case BubbleStep.INSERT_WORD:
                BubbleHasBeenValidated(BubbleStep.INSERT_WORD);
                break;
            case BubbleStep.BACKSPACE:
                BubbleHasBeenValidated(BubbleStep.BACKSPACE);
                TryDisplayTakeBackAllLettersBubble();
                break;
            case BubbleStep.TAKE_BACK_ALL_LETTERS:
                BubbleHasBeenValidated(BubbleStep.TAKE_BACK_ALL_LETTERS);
                TryDisplayValidateWordBubble();
                break;
            case BubbleStep.VALIDATE_WORD:
                BubbleHasBeenValidated(BubbleStep.VALIDATE_WORD);
                break;
            case BubbleStep.CHECK_WORD:
                BubbleHasBeenValidated(BubbleStep.CHECK_WORD);
                TryDisplayMenuBubble();
                break;
            case BubbleStep.MENU:
                BubbleHasBeenValidated(BubbleStep.MENU);
                break;
            case BubbleStep.GAME_ENDED:
                BubbleHasBeenValidated(BubbleStep.GAME_ENDED);
                break;
        }

        return bubbleStep;
    }

    /// <summary>
    /// This default shows nothing and reports false; subclasses supply the explanation bubble.
    /// </summary>
    protected virtual bool TryDisplayToppingTalreLiaExplanationBubble(bool forceDisplay = false)
    {
        return false;
    }

    /// <summary>
    /// Word insertion by clicking tiles is only hinted on desktop.
    /// </summary>
    private bool CanDisplayWordInsertionBubble(bool forceDisplay = false)
    {
        return PlatformTool.IsDesktop && CanDisplayBubble(BubbleStep.INSERT_WORD, forceDisplay);
    }

    /// <summary>
    /// All three checks must pass. Forcing only skips the already-seen check and never overrides
    /// online mode or a bubble already on screen. For example, a stored BACKSPACE flag returns
    /// false unless forceDisplay is true.
    /// </summary>
    public bool CanDisplayBubble(BubbleStep bubbleStep, bool forceDisplay = false) =>
        CanBubbleBeDisplayed && !IsShowingSomeBubble && (forceDisplay || !HasBubbleBeenDisplayed(bubbleStep));

    /// <summary>
    /// A step counts as seen only when its preference key holds true; a step that was never stored
    /// reads false.
    /// </summary>
    protected static bool HasBubbleBeenDisplayed(BubbleStep bubbleStep)
    {
        return PreferencesHelper.GetBooleanFromPrefs(BubbleStepHelper.GetKey(bubbleStep), false);
    }
    
    /// <summary>
    /// The flag is written to preferences, so an acknowledged step stays hidden in later sessions
    /// unless forced.
    /// </summary>
    public static void BubbleHasBeenValidated(BubbleStep bubbleStep)
    {
        PreferencesHelper.StoreBooleanInPrefs(BubbleStepHelper.GetKey(bubbleStep), true);
    }

    /// <summary>
    /// Bubbles never show in online mode. In a tournament session they show only for an online game
    /// that is not synchronized.
    /// </summary>
    protected static bool CanBubbleBeDisplayed =>
        !IsInOnlineMode &&
        (!BasePage.IsTournamentSession ||
         (BasePage.TournamentDataHandler.IsOnlineGame && !BasePage.TournamentDataHandler.CurrentGameIsSynchronized));


    /// <summary>
    /// CHECK_WORD and MENU are not counted here, so the tutorial counts as done once the other six
    /// steps are acknowledged.
    /// </summary>
    public virtual bool ImportantBubblesStillToDisplay => 
        !HasBubbleBeenDisplayed(BubbleStep.ALERTS) ||
        !HasBubbleBeenDisplayed(BubbleStep.INSERT_WORD) ||
        !HasBubbleBeenDisplayed(BubbleStep.BACKSPACE) ||
        !HasBubbleBeenDisplayed(BubbleStep.TAKE_BACK_ALL_LETTERS) ||
        !HasBubbleBeenDisplayed(BubbleStep.VALIDATE_WORD) ||
        !HasBubbleBeenDisplayed(BubbleStep.GAME_ENDED);

    private BubbleLayout? CurrentBubble { get; set; }
    
    /// <summary>
    /// This removes the bubble view from the main grid and clears the container, but CurrentBubble
    /// keeps its reference. A second call returns null and removes nothing.
    /// </summary>
    protected BubbleStepInfoContainer? TryDismissBubble()
    {
        BubbleStepInfoContainer? bubbleContainer = null;
        if (BubbleContainer != null)
        {
            bubbleContainer = BubbleContainer;
            MainGridLayout.Children.Remove(CurrentBubble);
            BubbleContainer = null;
        }

        return bubbleContainer;
    }
    #endregion
}
