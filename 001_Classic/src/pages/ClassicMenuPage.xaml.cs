/*
 * Runs the Classic game's main menu: it turns button taps, client and server messages, and account
 * or activation-key results into dialogs, toasts and layout refreshes. Server switches and the
 * custom game, time and alarm choices persist through PreferencesHelper keys, and the static flags
 * read those keys again on every access. Training goes from the training button through
 * InitLocalClientServer to a bot choice. ChooseBot then either resumes a backed-up local match on
 * the local server or opens the game start dialog through CreateRoom. Online, the connection
 * callbacks refresh the menu, and entering a game room ends in GameLoaded opening a ClassicPage.
 * The two delayed-game list managers are built on the first Init, and UpdateDelayedGamesLayout
 * uses them, so that first Init has to run before any delayed-games refresh.
 */
using System;
using System.Collections.Generic;
using TalreLia.connection.clientserver;
using Microsoft.Maui.Controls.Xaml;
using TalreLia.dialogs;
using TalreLia.game;
using TalreLia.pages;
using Microsoft.Maui.Controls;
using Classic.connection;
using Classic.dialogs;
using Classic.game;
using TalreLia.tools;
using TalreLia.utils;
using TalreLia.uiutils;
using TalreLia.connection.clientserver.serverbackup;
using TalreLia.connection.serverbackup;
using Classic.uiutils.delayedgames;
using Classic.connection.serverbackup;
using Classic.utils;
using TalreLia.notlicencie;
using TalreLia.save;
using TalreLia.ToppingTournament;

namespace Classic.pages
{
    public partial class ClassicMenuPage : MenuPage, IConnectedMenuPage, IGameStartDialogPage
    {
        #region Fields
        /// <summary>
        /// Sets the ranked-match checkbox's input state and its opacity from the same flag, so that
        /// how it looks matches whether it accepts taps.
        /// </summary>
        private void UpdateRankedMatchCheckBoxUi(bool enabled)
        {
            MaintenanceRankedMatchCheckBox.IsButtonEnabled = enabled;
            MaintenanceRankedMatchCheckBox.UpdateOpacity(enabled);
        }

        /// <summary>
        /// The box is checked while maintenance runs or is scheduled. The label gets the "
        /// programmée" suffix only when it is scheduled but not started. Example: scheduled true
        /// and running false gives checked with the suffix; running true gives checked without it.
        /// </summary>
        private void UpdateMaintenanceCheckBoxUi()
        {
            RennetoServerMaintenanceCheckBox.SetChecked(IsRennetoServerInMaintenance || IsRennetoServerMaintenanceScheduled);
            RennetoServerMaintenanceCheckBox.SetText("Maintenance serveur RenneTo" + ((IsRennetoServerMaintenanceScheduled && !IsRennetoServerInMaintenance) ? " programmée" : ""));
        }
        #endregion Fields

        #region Local preferences

        /// <summary>
        /// Read from preferences on each access, false when nothing is stored; the private setter
        /// means only this class writes the key.
        /// </summary>
        public static bool IsWhitelistEnabled
        {
            get => PreferencesHelper.GetBooleanFromPrefs("is_whitelist_enabled_key", false);
            private set => PreferencesHelper.StoreBooleanInPrefs("is_whitelist_enabled_key", value);
        }

        /// <summary>
        /// Same pattern as the whitelist flag: read on each access, false when absent, written only
        /// from this class.
        /// </summary>
        public static bool IsServerCheckEnabled
        {
            get => PreferencesHelper.GetBooleanFromPrefs("is_server_check_enabled_key", false);
            private set => PreferencesHelper.StoreBooleanInPrefs("is_server_check_enabled_key", value);
        }

        /// <summary>
        /// Server switches: defaults to true when nothing is stored; they can only be written from
        /// this class.
        /// </summary>
        public static bool IsMatchEnabled
        {
            get => PreferencesHelper.GetBooleanFromPrefs("is_match_enabled_key", true);
            private set => PreferencesHelper.StoreBooleanInPrefs("is_match_enabled_key", value);
        }

        /// <summary>
        /// Ranked-match switch stored under its own key; like IsMatchEnabled it reads as true until
        /// something is stored.
        /// </summary>
        public static bool IsRankedMatchEnabled
        {
            get => PreferencesHelper.GetBooleanFromPrefs("is_ranked_match_enabled_key", true);
            private set => PreferencesHelper.StoreBooleanInPrefs("is_ranked_match_enabled_key", value);
        }

        /// <summary>
        /// The maintenance lasts as long as its scheduled triggers, which live in memory.
        /// </summary>
        public static bool IsRennetoServerInMaintenance { get; private set; }

        /// <summary>
        /// Null means no maintenance is scheduled; IsRennetoServerMaintenanceScheduled is derived
        /// from it rather than stored separately.
        /// </summary>
        public static DateTime? RennetoServerMaintenanceStartTime { get; private set; }

        /// <summary>
        /// Example: a start time set and IsRennetoServerInMaintenance false makes the maintenance
        /// checkbox show the scheduled label.
        /// </summary>
        public static bool IsRennetoServerMaintenanceScheduled => RennetoServerMaintenanceStartTime != null;

        /// <summary>
        /// Casts the shared base Server on every access; if Server holds another server type, the
        /// cast throws InvalidCastException.
        /// </summary>
        private static ClassicServer ClassicServer => (ClassicServer)Server;
        #endregion Local preferences

        /// <summary>
        /// What the window title of a running server (or server checker) holds, so that another
        /// instance can find that window by its title.
        /// </summary>
        public static string GetServerSideWindowTitlePart(bool isServer, bool isServerChecker) =>
            isServer ? " - Serveur" + (isServerChecker ? " vérificateur" : "") : "";

        /// <summary>
        /// Example: with Connector.IsServer and IsServerChecker both true the title becomes the
        /// base title plus " - Serveur vérificateur"; on a plain client it stays the base title.
        /// </summary>
        protected override string GetWindowTitle => base.GetWindowTitle + GetServerSideWindowTitlePart(Connector.IsServer, Connector.IsServerChecker);

        /// <summary>
        /// Shared id: ChooseBot opens the progress dialog under it, and
        /// JoinBackupGameFailedMessageReceived finds and dismisses it by it.
        /// </summary>
        private const string LOCAL_BOT_GAME_LOADING_PROGRESS_DIALOG_ID = "local_bot_game_loading_progress_dialog";

        /// <summary>
        /// One manager for games still in progress and one for ended games; both are created only
        /// on the first Init and refreshed together in UpdateDelayedGamesLayout.
        /// </summary>
        private DelayedGamesListManager DelayedGamesInProgressListManager { get; set; }
        private DelayedGamesListManager DelayedGamesEndedListManager { get; set; }

        public ClassicMenuPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The base Init runs first. The list managers are built once, while the new-design buttons
        /// are set up on every Init with the first-init flag passed on.
        /// </summary>
        public override void Init(bool isFirstInit)
        {
            base.Init(isFirstInit);
            if (isFirstInit)
            {
                // The last argument is the only difference between the two managers: false for the
                // in-progress list, true for the ended list. Each one gets its own title, empty
                // label and layout.
                DelayedGamesInProgressListManager = new DelayedGamesListManager(DelayedGamesInProgressTitleButtonLayoutVar, NoDelayedGamesInProgressLabelVar, DelayedGamesInProgressLayoutVar, false);
                DelayedGamesEndedListManager = new DelayedGamesListManager(DelayedGamesEndedTitleButtonLayoutVar, NoDelayedGamesEndedLabelVar, DelayedGamesEndedLayoutVar, true);
            }
            // Runs on every Init, not just the first one, so the buttons are set up again each
            // time the page is initialised.
            InitNewDesignButtons(isFirstInit);
        }

        /// <summary>
        /// "Je teste gratuitement": the free games against the bots, from the training button.
        /// </summary>
        public override void PlayFreely()
        {
            // The flag is set before the refresh so that the layout update already sees the player
            // as unsubscribed.
            SecurityTool.IsUnsubscribedPlayer = true;
            UpdatePlayerStateChangeUi();
        }

        /// <summary>
        /// The player's state (identified, subscribed, connected) changed: the menu shows the
        /// buttons of the new state.
        /// </summary>
        private void UpdatePlayerStateChangeUi()
        {
            // The single layout step behind every player-state change; account, key, connection
            // and disconnection handlers all call it.
            UpdateNewDesignButtonsLayout();
        }

        /// <summary>
        /// The connection changed: the online game buttons follow it.
        /// </summary>
        private void UpdateMainMenuContentLayout()
        {
            // Called after connecting or disconnecting manually so that the online buttons enable
            // or disable with the new connection state.
            UpdateOnlineGameButtonsEnability();
        }

        /// <summary>
        /// Shared by MaintenanceStateChangeMessageReceived and ConnectionToServerOkUiUpdate, so
        /// entering maintenance and connecting during maintenance show the same text and dialog id.
        /// </summary>
        private void DisplayRennetoServerMaintenanceDialog()
        {
            ShowDialog(BaseOkDialog.NewInstance(this, "Le serveur est en maintenance : les matchs sont pour l'instant indisponibles.\n\nVeuillez réessayer un peu plus tard.", "renneto_server_maintenance_dialog"));
        }

        /// <summary>
        /// The free games are all played: only a subscription unlocks the games again.
        /// </summary>
        public static void ShowNoMoreFreeGamesDialog(BasePage basePage)
        {
            // The count of free games is written into the text as the literal 10.
            basePage.ShowDialog(BaseOkDialog.NewInstance(basePage, "Vous avez joué vos " + 10 + " parties gratuites.\n\nAbonnez-vous pour continuer à jouer.", "no_more_free_games_dialog"));
        }
        #region Buttons

        private void HandleConnectInfoButton_OnClicked(object sender, EventArgs e)
        {
            // The text is chosen when the button is tapped: connected players are told how to
            // disconnect, others how to connect.
            ShowDialog(BaseOkDialog.NewInstance(IsOnlineClientConnected ? "Déconnectez-vous du serveur ClassiJeu." : "Connectez-vous au serveur ClassiJeu pour jouer contre d'autres joueurs en ligne.", "connect_button_explanation_dialog"));
        }

        /// <summary>
        /// These button handlers only forward to base-page or connected-menu routines and add no
        /// logic of their own.
        /// </summary>
        private void QuitAppButton_OnClicked(object sender, EventArgs e)
        {
            ClickOnQuitAppButton();
        }

        private void AboutButton_OnClicked(object sender, EventArgs e)
        {
            ClickOnAboutButton();
        }

        private void HotlineButton_OnClicked(object sender, EventArgs e)
        {
            ClickOnHotlineButton();
        }

        private void DisconnectKeyButton_OnClicked(object sender, EventArgs e)
        {
            ClickOnDisconnectKeyMenuButton();
        }

        private void ConnectedPlayersButton_OnClicked(object sender, EventArgs e)
        {
            ConnectedMenu.ClickOnConnectedPlayersButton();
        }

        private void SettingsButton_OnClicked(object sender, EventArgs e)
        {
            ClickOnSettingsButton();
        }

        private void CheckWordButton_OnClicked(object sender, EventArgs e)
        {
            base.CheckWordButton_OnClicked(sender, e);
        }
        #endregion Buttons

        #region ClientMessages
        /// <summary>
        /// Order: the menu is refreshed first, then ClassicConnectedMenu handles the error for this
        /// page, and the base handling runs last.
        /// </summary>
        public override void ClientErrorWhileListeningMessages()
        {
            UpdatePlayerStateChangeUi();
            ClassicConnectedMenu.ClientErrorWhileListeningMessages(this);
            base.ClientErrorWhileListeningMessages();
        }

        /// <summary>
        /// An empty disconnection message and an OK action that does nothing are this page's
        /// answers to the two base hooks.
        /// </summary>
        protected override string DisconnectedFromServerMessage => "";
        protected override void ClientErrorWhileListeningMessagesOkAction()
        {
        }
        #endregion ClientMessages
        #region ServerMessages
        /// <summary>
        /// The base layout updates first, then both delayed-game lists. The managers come from the
        /// first Init, so this must not run before it.
        /// </summary>
        protected override void UpdateDelayedGamesLayout()
        {
            base.UpdateDelayedGamesLayout();
            DelayedGamesInProgressListManager.Update();
            DelayedGamesEndedListManager.Update();
        }
        /// <summary>
        /// Opens the game start dialog on the online client for a delayed game: bot level 0, not
        /// matchmaking, with the one player who can be an opponent invited.
        /// </summary>
        public override void CanBeDgOpponentMessageReceived(IOnlinePlayer player)
        {
            ConnectedMenu.ShowGameStartDialog(OnlineClient, 0, true, false, new []{player});
        }
        #endregion ServerMessages
        #region Method
        private void WordVerifButton_OnClicked(object sender, EventArgs e)
        {
            ConnectedMenu.ClickOnWordVerifButton();
        }
        private void ClickOutsideMenu(object sender, EventArgs e)
        {
            base.ClickOutsideMenu(sender, e);
        }
        /// <summary>
        /// A backup database for this bot level leads to TryLoadMatch, whose first value is an
        /// error text and second the match. An error shows an OK dialog and stops. A loaded match
        /// is handed to the local server behind a progress dialog. With no file, or no match and no
        /// error, a new room is created instead.
        /// </summary>
        public void ChooseBot(int botLevel)
        {
            string botDbFilePath = LocalServerBackup.GetBotBackupDbFilePath(botLevel);
            RetrievedClassicMatchInfo<GameWithRoundSettingsBackupJson> retrievedMatchInfo = null;
            string loadingState = null;

            if (FileTool.DoesFileExist(botDbFilePath))
            {
                Pair<string, IRetrievedBaseClassicMatchInfo> values = LocalServerBackup.TryLoadMatch(botLevel);
                loadingState = values.first;
                // The loaded match is cast to the Classic backup type; a match of another type
                // would throw InvalidCastException here.
                retrievedMatchInfo = (RetrievedClassicMatchInfo<GameWithRoundSettingsBackupJson>)values.second;
            }

            // The error is checked before the match, so a failed load never goes on to resume or
            // to create a room.
            if (loadingState != null)
            {
                DisplayOkDialog(loadingState, "load_local_match_error_dialog");
                return;
            }

            if (retrievedMatchInfo != null)
            {
                // The progress dialog is shown before the local server gets the match; if joining
                // the backup game fails, JoinBackupGameFailedMessageReceived dismisses it by its
                // id.
                ShowDialog(ProgressDialog.NewInstance(this, "Chargement de la partie", "Veuillez patienter pendant le chargement de la partie...", LOCAL_BOT_GAME_LOADING_PROGRESS_DIALOG_ID));
                ((ClassicServer)LocalServer).LocalMatchRetrieved(retrievedMatchInfo, botLevel, LocalClient.PlayerId);
            }
            else
            {
                // Goes through this page's CreateRoom override, so a new training game opens the
                // game start dialog for the local client at this bot level.
                CreateRoom(LocalClient, botLevel);
            }
        }

        /// <summary>
        /// Gives the bot button's suffix: null when there is no backup file or loading reports an
        /// error, "Match terminé" when the saved match is ENDED, and "Match en cours" otherwise.
        /// Each call loads the backup from disk again.
        /// </summary>
        public static string GetLocalBotButtonText(int botLevel)
        {
            string botDbFilePath = LocalServerBackup.GetBotBackupDbFilePath(botLevel);

            string titleSuffix = null;

            if (FileTool.DoesFileExist(botDbFilePath))
            {
                Pair<string, IRetrievedBaseClassicMatchInfo> values = LocalServerBackup.TryLoadMatch(botLevel);
                // Only a load with no error text is read; a failed load leaves the suffix null,
                // and the button shows no state.
                if (values.first == null)
                {
                    RetrievedClassicMatchInfo<GameWithRoundSettingsBackupJson> retrievedMatchInfo = (RetrievedClassicMatchInfo<GameWithRoundSettingsBackupJson>)values.second;
                    bool isGameOver = retrievedMatchInfo.State == MatchState.ENDED;

                    titleSuffix = isGameOver ? "Match terminé" : "Match en cours";
                }
            }

            return titleSuffix;
        }

        /// <summary>
        /// The base handler always runs. Only entering maintenance refreshes the delayed-game lists
        /// and shows the maintenance dialog; leaving it adds nothing here.
        /// </summary>
        public override void MaintenanceStateChangeMessageReceived(bool isRennetoServerInMaintenance)
        {
            base.MaintenanceStateChangeMessageReceived(isRennetoServerInMaintenance);

            if (isRennetoServerInMaintenance)
            {
                UpdateDelayedGamesLayout();
                DisplayRennetoServerMaintenanceDialog();
            }
        }
        /// <summary>
        /// Every room creation on this page goes through the game start dialog; the options chosen
        /// there decide the room that is actually made.
        /// </summary>
        public override void CreateRoom(IClient client, int botLevel = 0, bool isDelayedGame = false, bool isMatchmakingGame = false, params IOnlinePlayer[] playersToInvite)
        {
            ConnectedMenu.ShowGameStartDialog(client, botLevel, isDelayedGame, isMatchmakingGame, playersToInvite);
        }

        /// <summary>
        /// An invitation made outside a match (the connected players' list) creates one with the
        /// invited players, through the same dialog.
        /// </summary>
        public override void CreateRoom(params OnlinePlayer[] playersToInvite)
        {
            // Uses the online client with bot level 0, not delayed and not matchmaking, passing
            // the invited players on.
            CreateRoom(OnlineClient, 0, false, false, playersToInvite);
        }

        /// <summary>
        /// Each access builds a new settings object from the current client's values, so these
        /// reflect whatever client is current at the time of the call.
        /// </summary>
        public GameSettings StoredGameSettings => new GameSettings(CurrentClient.GameSettings.PulledLettersNumber, CurrentClient.GameSettings.MaxPlayedLettersNumber, CurrentClient.GameSettings.ScrabbleBonusValues);
        /// <summary>
        /// PlayerTime needs the client cast to ClassicClient, while the chrono flag comes from the
        /// base time settings.
        /// </summary>
        public TimeSettings StoredTimeSettings => new ClassicTimeSettings(((ClassicClient)CurrentClient).TimeSettings.PlayerTime, CurrentClient.BaseTimeSettings.IsChronoEnabled);
        public ChronoOptions StoredChronoOptions => new ChronoOptions(CurrentClient.ChronoOptions.FirstAlarmTime, CurrentClient.ChronoOptions.IsFirstAlarmEnabled, CurrentClient.ChronoOptions.IsSecondAlarmEnabled);

        /// <summary>
        /// Keys for the regular chrono options. The custom alarm options use separate keys further
        /// down, so saving one set never overwrites the other.
        /// </summary>
        private static string AlarmTimeKey => "classic_alarm_time_key";
        private static string IsFirstAlarmEnabledKey => "classic_is_first_alarm_enabled_key";
        private static string IsSecondAlarmEnabledKey => "classic_is_second_alarm_enabled_key";

        /// <summary>
        /// Writes all three alarm values under the regular keys; the alarm time is stored as an
        /// int.
        /// </summary>
        public void StoreChronoOptionsInPrefs(ChronoOptions chronoOptions)
        {
            PreferencesHelper.StoreIntInPrefs(AlarmTimeKey, chronoOptions.FirstAlarmTime);
            PreferencesHelper.StoreBooleanInPrefs(IsFirstAlarmEnabledKey, chronoOptions.IsFirstAlarmEnabled);
            PreferencesHelper.StoreBooleanInPrefs(IsSecondAlarmEnabledKey, chronoOptions.IsSecondAlarmEnabled);
        }

        /// <summary>
        /// Keys for the custom game settings. Their getters fall back to 9 pulled letters, 7 max
        /// played letters and the default bonus text when nothing is stored.
        /// </summary>
        private static string CustomGamePulledLettersNumberKey => "classic_custom_game_pulled_letters_numbers_key";
        private static string CustomGameMaxPlayedLettersNumberKey => "classic_custom_game_max_played_letters_numbers_key";
        private static string CustomGameScrabbleBonusValuesKey => "classic_custom_game_scrabble_bonus_values_key";

        private static int StoredCustomGamePulledLettersNumber => PreferencesHelper.GetIntFromPrefs(CustomGamePulledLettersNumberKey, 9);
        private static int StoredCustomGameMaxPlayedLettersNumber => PreferencesHelper.GetIntFromPrefs(CustomGameMaxPlayedLettersNumberKey, 7);
        /// <summary>
        /// Bonus values round-trip as text: ToString when storing and ScrabbleBonusValues.Parse
        /// when reading, so whatever is stored has to be parseable text.
        /// </summary>
        private static ScrabbleBonusValues StoredCustomGameScrabbleBonusDictionary => ScrabbleBonusValues.Parse(PreferencesHelper.GetStringFromPrefs(CustomGameScrabbleBonusValuesKey, ScrabbleBonusValues.DefaultAllBonusTextValue));

        /// <summary>
        /// Example: with nothing stored this gives GameSettings(9, 7, the parsed default bonus
        /// values).
        /// </summary>
        public GameSettings StoredCustomGameSettings => new GameSettings(StoredCustomGamePulledLettersNumber, StoredCustomGameMaxPlayedLettersNumber, StoredCustomGameScrabbleBonusDictionary);

        /// <summary>
        /// Stores the three fields under the same keys that StoredCustomGameSettings reads back.
        /// </summary>
        public void StoreCustomGameSettingsInPrefs(GameSettings customGameSettings)
        {
            PreferencesHelper.StoreIntInPrefs(CustomGamePulledLettersNumberKey, customGameSettings.PulledLettersNumber);
            PreferencesHelper.StoreIntInPrefs(CustomGameMaxPlayedLettersNumberKey, customGameSettings.MaxPlayedLettersNumber);
            PreferencesHelper.StoreStringInPrefs(CustomGameScrabbleBonusValuesKey, customGameSettings.ScrabbleBonusValues.ToString());
        }

        /// <summary>
        /// Keys for the custom time settings: the player time and whether the chrono runs.
        /// </summary>
        private static string CustomGameRoundTimeKey => "classic_custom_time_player_time_key";
        private static string CustomTimeSettingsIsChronoEnabledKey => "classic_custom_time_is_chrono_enabled_key";

        /// <summary>
        /// The player time falls back to ClassicConstants' default, and the chrono counts as
        /// enabled until a value is stored.
        /// </summary>
        private static int StoredCustomRoundTime => PreferencesHelper.GetIntFromPrefs(CustomGameRoundTimeKey, ClassicConstants.DefaultCustomTimeSettingsPlayerTime);
        private static bool StoredCustomIsChronoEnabled => PreferencesHelper.GetBooleanFromPrefs(CustomTimeSettingsIsChronoEnabledKey, true);

        public TimeSettings StoredCustomTimeSettings => new ClassicTimeSettings(StoredCustomRoundTime, StoredCustomIsChronoEnabled);

        /// <summary>
        /// The argument is cast to ClassicTimeSettings to reach PlayerTime; another TimeSettings
        /// type throws InvalidCastException.
        /// </summary>
        public void StoreCustomTimeSettingsInPrefs(TimeSettings customTimeSettings)
        {
            PreferencesHelper.StoreIntInPrefs(CustomGameRoundTimeKey, ((ClassicTimeSettings)customTimeSettings).PlayerTime);
            PreferencesHelper.StoreBooleanInPrefs(CustomTimeSettingsIsChronoEnabledKey, customTimeSettings.IsChronoEnabled);
        }

        /// <summary>
        /// Custom alarm keys, kept apart from the regular alarm keys above.
        /// </summary>
        private static string CustomAlarmTimeKey => "classic_custom_alarm_time_key";
        private static string CustomIsFirstAlarmEnabledKey => "classic_custom_is_first_alarm_enabled_key";
        private static string CustomIsSecondAlarmEnabledKey => "classic_custom_is_second_alarm_enabled_key";

        /// <summary>
        /// When nothing is stored, the alarm time comes from ClassicConstants and both alarms count
        /// as enabled.
        /// </summary>
        private static int StoredCustomAlarmTime => PreferencesHelper.GetIntFromPrefs(CustomAlarmTimeKey, ClassicConstants.DefaultCustomChronoOptionsAlarmTime);
        private static bool StoredCustomIsFirstAlarmEnabled => PreferencesHelper.GetBooleanFromPrefs(CustomIsFirstAlarmEnabledKey, true);
        private static bool StoredCustomIsSecondAlarmEnabled => PreferencesHelper.GetBooleanFromPrefs(CustomIsSecondAlarmEnabledKey, true);

        /// <summary>
        /// Built from the three custom getters, so each missing preference falls back to its own
        /// default.
        /// </summary>
        public ChronoOptions StoredCustomChronoOptions => new ChronoOptions(StoredCustomAlarmTime, StoredCustomIsFirstAlarmEnabled, StoredCustomIsSecondAlarmEnabled);

        /// <summary>
        /// Writes the custom alarm values under the keys that StoredCustomChronoOptions reads.
        /// </summary>
        public void StoreCustomChronoOptionsInPrefs(ChronoOptions customChronoOptions)
        {
            PreferencesHelper.StoreIntInPrefs(CustomAlarmTimeKey, customChronoOptions.FirstAlarmTime);
            PreferencesHelper.StoreBooleanInPrefs(CustomIsFirstAlarmEnabledKey, customChronoOptions.IsFirstAlarmEnabled);
            PreferencesHelper.StoreBooleanInPrefs(CustomIsSecondAlarmEnabledKey, customChronoOptions.IsSecondAlarmEnabled);
        }

        /// <summary>
        /// A free-game player with no free games left gets only the no-more-games dialog. Otherwise
        /// the local client and server are started first, and the bot choice is shown only when
        /// that start returns no error text.
        /// </summary>
        private void TrainingButton_OnClicked(object sender, EventArgs e)
        {
            if (Connector.IsPlayingFreeGames && !SecurityTool.StillFreeGamesToPlay)
            {
                ShowNoMoreFreeGamesDialog(this);
            }
            else
            {
                // A non-null result is the error message; null means the local client and server
                // are ready.
                string? connectionErrorMessage = Connector.InitLocalClientServer();

                if (connectionErrorMessage != null)
                {
                    BaseOkDialog okDialog = BaseOkDialog.NewInstance($"Problème lors de l'ouverture du mode Entraînement.\n{connectionErrorMessage}", "local_connection_error_dialog");
                    ShowDialog(okDialog);
                }
                else
                {
                    ChooseBotDialog chooseBotDialog = ChooseBotDialog.NewInstance(this);
                    ShowDialog(chooseBotDialog);
                }
            }
        }


        private void TrainingInfoButton_OnClicked(object sender, EventArgs e)
        {
            // The number of bots in the text comes from OnlineBotHelper.GetMaxBotLevel(true)
            // rather than a fixed count.
            ShowDialog(BaseOkDialog.NewInstance($"Entraînez-vous contre l'ordinateur, en jouant avec {OnlineBotHelper.GetMaxBotLevel(true)} robots de niveaux différents.", "training_button_explanation_dialog"));
        }

        /// <summary>
        /// Shows the retrieved matches in a list dialog; the failure counterpart below shows the
        /// error text instead.
        /// </summary>
        public void MatchsListRetrieved(List<IRetrievedBaseClassicMatchInfo> matchsList)
        {
            RetrievedMatchsListDialog retrievedMatchsListDialog = RetrievedMatchsListDialog.NewInstance(matchsList);
            ShowDialog(retrievedMatchsListDialog);
        }

        public void MatchsListRetrievingFailed(string errorMessage)
        {
            DisplayOkDialog($"Une erreur est survenue lors de la récupération des matchs.\n{errorMessage}", "retrieving_matchs_error_id");
        }
        
        /// <summary>
        /// The opponent choice opens only when no click is being handled and the online client is
        /// connected; any other case shows the not-connected dialog.
        /// </summary>
        private void PlayDelayedGameRoomButton_OnClicked(object sender, EventArgs e)
        {
            if (!IsClicking && IsOnlineClientConnected)
            {
                TryShowPlayDgDialog();
            }
            else
            {
                TalreLia.connection.clientserver.ConnectedMenu.ShowNotConnectedToServerDialog();
            }
        }

        /// <summary>
        /// ClassicClient.CanStartNewDg decides between offering the two ways to pick an opponent
        /// and an OK dialog refusing a new delayed game.
        /// </summary>
        private void TryShowPlayDgDialog()
        {
            BaseDialog askDialog;

            if (((ClassicClient)CurrentClient).CanStartNewDg)
            {
                // The cross closes the dialog without a choice. The neutral button opens the
                // player list, and the positive one goes to matchmaking.
                askDialog = SimpleAskDialog.NewInstanceCrossToQuit(this, "Choix de l'adversaire", "Choisissez si vous voulez jouer contre un joueur en particulier, ou bien contre un joueur de votre niveau choisi par le serveur.", "opponent_choice_dialog");
                ((BaseAskDialog)askDialog).SetButton(BaseAskDialog.ButtonType.NEUTRAL, "Joueur en particulier", ShowDgOpponentsPlayersList);
                ((BaseAskDialog)askDialog).SetButton(BaseAskDialog.ButtonType.POSITIVE, "Choix automatique", ChooseMatchmakingForDelayedGame);
            }
            else
            {
                askDialog = BaseOkDialog.NewInstance("Vous ne pouvez pas débuter une nouvelle partie en différé car vous avez déjà 10 parties en cours.", "too_many_dg_in_progress_dialog");
            }

            ShowDialog(askDialog);
        }

        /// <summary>
        /// The dialog opens with an empty list before the subscription, so that player updates from
        /// RoomPlayersInfosMessageReceived find it by its id and fill it.
        /// </summary>
        private void ShowDgOpponentsPlayersList()
        {
            ShowDialog(ClassicDgPlayersDialog.NewInstance(new List<ClassicOnlinePlayer>()));
            CurrentClient.SubscribeToRoomPlayerInfosListUpdate();
        }

        private void PlayDelayedGameInfoButton_OnClicked(object sender, EventArgs e)
        {
            ShowDialog(BaseOkDialog.NewInstance("Jouer contre un autre joueur en différé.", "play_delayed_game_button_explanation_dialog"));
        }

        /// <summary>
        /// During maintenance only a dialog is shown; otherwise the list of matches is requested
        /// from ClassicConnectedMenu.
        /// </summary>
        private void ReconnectToMatchButton_OnClicked(object sender, EventArgs e)
        {
            if (OnlineClient.IsRennetoServerInMaintenance)
            {
                ShowDialog(BaseOkDialog.NewInstance("Il n'est pour l'instant pas possible de se reconnecter à un match car le serveur est en maintenance.\n\nVeuillez réessayer un peu plus tard.", "play_delayed_game_button_explanation_dialog"));
            }
            else
            {
                ClassicConnectedMenu.RetrieveMatchsList();
            }
        }

        /// <summary>
        /// Passes this page and the online client to the shared RetrieveMatch routine.
        /// </summary>
        public void RetrieveMatch(int matchId)
        {
            RetrieveMatch(this, OnlineClient, matchId);
        }

        private void ReconnectToMatchInfoButton_OnClicked(object sender, EventArgs e)
        {
            ShowDialog(BaseOkDialog.NewInstance("Reconnectez-vous à un match ajourné, ou récupérez un match terminé ou annulé.", "retrieve_match_button_explanation_dialog"));
        }

        /// <summary>
        /// Only works while the online server side is connected. A non-null result from
        /// TryUpdateRanksCache is shown as the error, and a success shows nothing.
        /// </summary>
        private void RefreshRanksButton_OnClicked(object sender, EventArgs e)
        {
            if (!IsClicking)
            {
                if (IsOnlineServerConnected)
                {
                    string? updateRanksCacheErrorMsg = ClassicServer.TryUpdateRanksCache();
                    if (updateRanksCacheErrorMsg != null)
                        ShowDialog(BaseOkDialog.NewInstance($"La mise à jour du classement ELO a échoué.\n\nErreur : {updateRanksCacheErrorMsg}", "ranks_update_error_dialog"));
                }
                else
                {
                    ShowDialog(BaseOkDialog.NewInstance("Le serveur n'est pas en ligne.", "server_not_online_dialog"));
                }
            }
        }

        private void RankingInfoButton_OnClicked(object sender, EventArgs e)
        {
            ShowDialog(BaseOkDialog.NewInstance("Affichez votre classement actuel, ou les 20 premiers du classement.", "ranking_button_explanation_dialog"));
        }

        /// <summary>
        /// Same guard as the delayed-game button: no click in progress and a connected online
        /// client, otherwise the not-connected dialog.
        /// </summary>
        private void RankingButton_OnClicked(object sender, EventArgs e)
        {
            if (!IsClicking && IsOnlineClientConnected)
            {
                RetrieveRanking();
            }
            else
            {
                TalreLia.connection.clientserver.ConnectedMenu.ShowNotConnectedToServerDialog();
            }
        }

        /// <summary>
        /// These values are read from the current client at the time of the call.
        /// </summary>
        public bool StoredIsJokerGame => CurrentClient.IsJokerGame;
        public int StoredOdsNum => CurrentClient.OdsNum;
        public VocLevel StoredVocLevel => CurrentClient.VocLevel;
        /// <summary>
        /// Left empty: timer, letter selection and score bar updates have no effect on this menu
        /// page.
        /// </summary>
        public void UpdateTimerBaseTime(TimeSettings timeSettings)
        {
        }

        public void SetSelectLetters(bool selectLetters)
        {
        }

        public void UpdateScoreBarVisibility(bool isVisible)
        {
        }
        #endregion Method
        #region Classic
        /// <summary>
        /// Online identification on this page uses the CLASSIC type, which IdentifyPlayer below
        /// handles.
        /// </summary>
        protected override IdentificationType OnlineIdentificationType => IdentificationType.CLASSIC;

        private void HandleClassicServerButton_OnClicked(object sender, EventArgs e)
        {
            ClickOnServerButton();
        }

        /// <summary>
        /// One button toggles: a connected player disconnects manually, and otherwise the client
        /// connection flow starts.
        /// </summary>
        private void HandleConnectButton_OnClicked(object sender, EventArgs e)
        {
            if (IsOnlineClientConnected)
            {
                DisconnectManuallyFromServer();
            }
            else
            {
                ClickOnClientButton();
            }
        }

        /// <summary>
        /// The manual-disconnection flag, the disabled auto-connect and the client's
        /// IsBeingManuallyDestructed flag are all set before DisconnectFromServer, so they already
        /// hold while the disconnection runs. The menu and online buttons are refreshed afterwards.
        /// </summary>
        private void DisconnectManuallyFromServer()
        {
            PlayerPasswordDialog.IsManuallyDisconnectedFromServer = true;

            Connector.IsAutoConnectToServerEnabled = false;

            OnlineClient.IsBeingManuallyDestructed = true;
            Connector.DisconnectFromServer();

            UpdatePlayerStateChangeUi();
            UpdateMainMenuContentLayout();

            ShowToast("Vous êtes bien déconnecté·e du serveur ClassiJeu");
        }

        /// <summary>
        /// The base handler always runs; only on mobile is the menu refreshed and a toast shown.
        /// </summary>
        public override void DisconnectFromAccount()
        {
            base.DisconnectFromAccount();

            if (PlatformTool.IsMobile)
            {
                UpdatePlayerStateChangeUi();
                ShowToast("Vous avez été déconnecté·e de votre compte");
            }
        }

        /// <summary>
        /// The account task is done. A login closes the login (or licensed player's password)
        /// dialog, keeps whether the account is a licensed one and ends the free trial; a created
        /// account leads to the login dialog telling of the mail sent; a sent mail is told. The
        /// menu shows the player's new state.
        /// </summary>
        public override void AccountServerTaskSucceeded(AccountServerTask.AccountTaskType taskType, string email, string identifier, string password, string firstName, string lastName, bool storeInfo, int freeGamesPlayedNumber)
        {
            // The base handler runs first. The log-in cases return early, so they skip the final
            // UpdatePlayerStateChangeUi that the other task types reach.
            base.AccountServerTaskSucceeded(taskType, email, identifier, password, firstName, lastName, storeInfo, freeGamesPlayedNumber);
            switch (taskType)
            {
                case AccountServerTask.AccountTaskType.LOG_IN_AS_NOT_LICENCIE:
                case AccountServerTask.AccountTaskType.LOG_IN_AS_LICENCIE:
                    // True only for the non-licensee log-in; a licensee log-in stores false.
                    AccountInfo.StoredIsNotLicencie = taskType == AccountServerTask.AccountTaskType.LOG_IN_AS_NOT_LICENCIE;
                    // Both dialogs are looked up because the log-in may come from either of them;
                    // a dialog that is not open is simply skipped.
                    FindDialogById(MobileAccountLoginDialog.DIALOG_ID)?.Dismiss();
                    FindDialogById("enter_player_password_dialog")?.Dismiss();
                    // An account identifies the player: the free trial ends, as a key ends it.
                    ToggleSpecificState();
                    return;
                case AccountServerTask.AccountTaskType.CREATE_ACCOUNT:
                    FindDialogById(MobileCreateAccountDialog.DIALOG_ID)?.Dismiss();
                    ShowDialog(MobileAccountLoginDialog.NewInstance(email));
                    break;
                case AccountServerTask.AccountTaskType.SEND_RESET_PASSWORD_EMAIL:
                    FindDialogById(MobileAccountPasswordResetDialog.DIALOG_ID)?.Dismiss();
                    ShowDialog(BaseOkDialog.NewInstance(this, "Un email vient d'être envoyé à l'adresse //" + email + "//.", "account_email_sent_dialog"));
                    break;
                case AccountServerTask.AccountTaskType.SEND_VERIFICATION_EMAIL:
                    ShowDialog(BaseOkDialog.NewInstance(this, "L'email a été renvoyé à l'adresse //" + email + "//.", "account_email_sent_dialog"));
                    break;
            }
            // Reached after creating an account, after either email task, and for any task type
            // not listed in the switch.
            UpdatePlayerStateChangeUi();
        }

        /// <summary>
        /// The server's refusal is shown (the free games' counter tasks run quietly); the login
        /// dialog stays open with its password cleared.
        /// </summary>
        public override void AccountServerTaskFailed(string errorMessage, string identifier, AccountServerTask.AccountTaskType taskType, bool forceDisconnection)
        {
            // The base handler runs even for the two free-game counter tasks, which then return
            // before any dialog is shown.
            base.AccountServerTaskFailed(errorMessage, identifier, taskType, forceDisconnection);
            if (taskType == AccountServerTask.AccountTaskType.NEW_FREE_GAME_STARTED || taskType == AccountServerTask.AccountTaskType.GET_FREE_GAMES_PLAYED_NUMBER)
                return;
            ShowDialog(BaseOkDialog.NewInstance(this, errorMessage, "account_server_task_error_dialog"));
            (FindDialogById(MobileAccountLoginDialog.DIALOG_ID) as MobileAccountLoginDialog)?.ResetPasswordField();
            (FindDialogById("enter_player_password_dialog") as PlayerPasswordDialog)?.ResetPasswordField();
        }

        /// <summary>
        /// Opens the platform store's subscription management page on Android or iOS; on any other
        /// platform nothing happens.
        /// </summary>
        private static void ClickOnHandleMySubscriptionMenuButton()
        {
            if (PlatformTool.IsAndroid)
            {
                PlatformDependant.OpenWebPage("https://play.google.com/store/account/subscriptions?sku=annual_subscription&package=fr.renneto.classijeu");
            }
            else if (PlatformTool.IsIos)
            {
                PlatformDependant.OpenWebPage("https://apps.apple.com/account/subscriptions");
            }
        }

        /// <summary>
        /// For CLASSIC, mobile licensees and subscribed non-licensees log in straight away with the
        /// stored credentials. Activation-key licensees use the base flow. A server checker does
        /// nothing, and any other state triggers the assertion. The licensed player's log-in
        /// (MyLicencie) and the server checker's guest log-in choose the player as the base does.
        /// </summary>
        protected override void IdentifyPlayer(IdentificationType identificationType, bool trySkipPasswordStep = false)
        {
            if (identificationType == IdentificationType.CLASSIC)
            {
                if (Connector.IsMobileLicencieIdentified ||
                    (Connector.IsNotLicencieIdentified && Connector.IsNotLicencieSubscribed))
                {
                    // Logs in with the stored identifier and password and no password dialog,
                    // which is why the dialog argument is null.
                    TryLogInToGameServer(null, AccountInfo.StoredIdentifier, AccountInfo.StoredPassword);
                }
                else if (Connector.IsActivationKeyLicencieIdentified)
                {
                    base.IdentifyPlayer(identificationType, trySkipPasswordStep);
                }
                else if (!Connector.IsServerChecker)
                {
                    AssertTool.ShouldNotBeCalled();
                }
            }
            else if (identificationType == IdentificationType.MyLicencie || identificationType == IdentificationType.GUEST_SERVER_CHECKER)
            {
                base.IdentifyPlayer(identificationType, trySkipPasswordStep);
            }
        }
        #endregion Classic

        #region Activation Keys
        public override void KeyActivatedSuccessfully(bool isVisitorKey)
        {
            base.KeyActivatedSuccessfully(isVisitorKey);

            if (PlatformTool.IsMobile)
            {
                UpdatePlayerStateChangeUi();
            }
        }
        #endregion Activation Keys
        #region Connection

        /// <summary>
        /// On mobile the connection is attempted directly with the argument true; on desktop the
        /// base client flow runs.
        /// </summary>
        protected override void ClickOnClientButton()
        {
            if (PlatformTool.IsMobile)
            {
                TryConnectDirectlyToServer(true);
            }
            else
            {
                base.ClickOnClientButton();
            }
        }

        /// <summary>
        /// Order: base handling, then menu, online buttons and delayed-game lists, a toast for a
        /// remote desktop non-checker connection, the reconnect offer, the maintenance dialog, and
        /// last the server checker's disconnection.
        /// </summary>
        public override void ConnectionToServerOkUiUpdate(bool isLocal, string? liveMatchInProgressRoomId, bool isRennetoServerInMaintenance, string? infoMessage)
        {
            base.ConnectionToServerOkUiUpdate(isLocal, liveMatchInProgressRoomId, isRennetoServerInMaintenance, infoMessage);

            UpdatePlayerStateChangeUi();
            UpdateMainMenuContentLayout();
            UpdateDelayedGamesLayout();

            if (!isLocal && !(PlatformTool.IsMobile || Connector.IsServerChecker))
            {
                ShowToast("Vous êtes bien connecté au serveur ClassiJeu");
            }

            if (liveMatchInProgressRoomId != null)
            {
                BaseAskDialog reconnectDialog = SimpleAskDialog.NewInstance(this, "Match en cours", $"Vous avez actuellement un match en cours.\nVoulez-vous vous y reconnecter ?", "live_match_in_progress_dialog");
                reconnectDialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler", null);
                // The lambda captures the room id, and OnlineClient is null-checked because the
                // client may be gone by the time the button is tapped.
                reconnectDialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Se reconnecter", () => OnlineClient?.TryJoinRoom(liveMatchInProgressRoomId, false));
                ShowDialog(reconnectDialog);
            }

            if (isRennetoServerInMaintenance)
            {
                DisplayRennetoServerMaintenanceDialog();
            }
            ServerCheckerLoginSuccessed();
        }
        /// <summary>
        /// The licensed player's account log-in ("Je suis licencié(e)"); any other identification
        /// logs in to the game server.
        /// </summary>
        public override void PasswordRetrieved(PlayerPasswordDialog dialog, TournamentPlayer player, string password, IdentificationType identificationType, TournamentsListDialog tournamentsListDialog = null, DownloadedTournamentInfo tournamentToOpenInfo = null)
        {
            // The MyLicencie identification runs the licensee account log-in task with the license
            // number as identifier; any other type goes to the game server log-in with the dialog.
            if (identificationType == IdentificationType.MyLicencie)
                AccountServerTask.RunLogInAsLicencieTask(player.LicenseNumber, password, false);
            else
                TryLogInToGameServer(dialog, player.LicenseNumber, password);
        }

        protected override bool ShouldCheckForNewAppVersion => true;

        /// <summary>
        /// A server checker (a guest that only checks that the server answers) is done once logged
        /// in: it leaves the server again.
        /// </summary>
        private void ServerCheckerLoginSuccessed()
        {
            // Only a server checker disconnects right after the login succeeds; for every other
            // client this does nothing.
            if (Connector.IsServerChecker)
            {
                Logger.Log("Server check: login OK");
                Connector.DisconnectFromServer();
            }
        }
        #endregion Connection
        #region Players room

        /// <summary>
        /// The base handling runs, and then the delayed-game players dialog is updated if it is
        /// open. A missing dialog is a no-op, while a dialog of another type under that id would
        /// make the cast throw.
        /// </summary>
        public override void RoomPlayersInfosMessageReceived(IEnumerable<IRoomPlayerInfo> roomPlayerInfos)
        {
            base.RoomPlayersInfosMessageReceived(roomPlayerInfos);
            ((ClassicDgPlayersDialog)FindDialogById("classic_dg_players_dialog"))?.UpdateConnectedPlayers(roomPlayerInfos);
        }

        public override void RoomCantBeJoinedMessageReceived(string errorMessage)
        {
            base.RoomCantBeJoinedMessageReceived(errorMessage);
            // After the base handling, the connected menu gets its own notification that the room
            // could not be joined.
            TalreLia.connection.clientserver.ConnectedMenu.RoomCantBeJoinedMessageReceived();
        }

        #endregion Players room
        #region Game room

        /// <summary>
        /// On macOS or iOS the join-backup and create-game progress dialogs are dismissed here. A
        /// move into a clone room skips the join-success handling and the game load, so the game
        /// page is not opened again.
        /// </summary>
        public override void PlayerEnteredInGameRoom(string gameRoomName, bool movedToCloneRoom)
        {
            base.PlayerEnteredInGameRoom(gameRoomName, movedToCloneRoom);
            
            if (PlatformTool.IsMacOs || (PlatformTool.IsIos && !PlatformTool.IsMacOs))
            {
                FindDialogById("join_backup_game_progress_dialog")?.Dismiss();
                FindDialogById("create_game_progress_dialog")?.Dismiss();
            }

            if (!movedToCloneRoom)
            {
                JoinBackupGameSuccessedMessageReceived();
                // No game storage is passed; the ClassicPage opened by GameLoaded reads the game
                // from the client.
                GameLoaded(null, TrainingMode.CLASSIC);
            }
        }

        /// <summary>
        /// The room is entered: its game opens on a ClassicPage, which reads it from the client (as
        /// BattleMenuPage opens its own game page; 007's LoadTrainingGamePage knows no Classic page).
        /// </summary>
        public override void GameLoaded(IGameStorage gameStorage, TrainingMode mode)
        {
            // The base handler runs for every mode, but only CLASSIC mode opens a ClassicPage.
            base.GameLoaded(gameStorage, mode);
            if (mode == TrainingMode.CLASSIC)
                LoadPage(new ClassicPage());
        }

        public override void JoinBackupGameFailedMessageReceived(string errorMessage)
        {
            base.JoinBackupGameFailedMessageReceived(errorMessage);
            
            FindDialogById("find_matchmaking_game_progress_dialog")?.Dismiss();
            // Closes the local bot loading dialog that ChooseBot opened, by the shared id, along
            // with the matchmaking progress dialog.
            FindDialogById(LOCAL_BOT_GAME_LOADING_PROGRESS_DIALOG_ID)?.Dismiss(null, this);
            TalreLia.connection.clientserver.ConnectedMenu.JoinBackupGameFailedMessageReceived();
        }

        public override void JoinBackupGameSuccessedMessageReceived()
        {
            base.JoinBackupGameSuccessedMessageReceived();
            // After the base handling, the connected menu is told that the backup game was joined.
            ConnectedMenu.JoinBackupGameSuccessedMessageReceived();
        }
        #endregion Game room
    }
}
