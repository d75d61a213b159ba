/*
 * Runs a classic game on the shared BoardPage by overriding its hooks, many of them with fixed
 * values or empty bodies. Game state is read from ClassicClient: hand letters per round, the
 * players in turn order, the chrono settings and the ranked flag. ClassicImpl provides the board
 * and the moves history. The window title joins the base title, the online mode text, the game
 * mode and, when the client uses a chrono, the time settings. Road maps and the start dialog are
 * built from that same client, and road maps have separate mobile and desktop forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLia;
using TalreLia.board;
using TalreLia.dialogs;
using TalreLia.drivengame;
using TalreLia.connection.clientserver;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.pagesimpl;
using TalreLia.save;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.uiutils.spectate;
using TalreLia.utils;
using Classic.connection;
using Classic.pagesimpl;
using Classic.utils;
using Classic.dialogs;
using Classic.uiutils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Classic.pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassicPage : BoardPage, IToppingAndClassicLayout
    {
        // Constantes :
        private const string ASK_NEW_GAME_CONFIRMATION_DIALOG_ID = "ask_new_game_confirmation_dialog";
        private const string ASK_ADJOURN_GAME_CONFIRMATION_DIALOG_ID = "ask_adjourn_game_confirmation_dialog";
        private const string ASK_CANCEL_GAME_CONFIRMATION_DIALOG_ID = "ask_cancel_game_confirmation_dialog";
        private const string ADJOURN_OR_END_GAME_DIALOG_ID = "adjourn_or_end_game_dialog";
        private const string ADJOURN_OR_END_GAME_SPEC_DIALOG_ID = "adjourn_or_end_game_spec_dialog";
        private const string ASK_CANCEL_GAME_SPEC_DIALOG_ID = "ask_cancel_game_spec_dialog";
        private const string ASK_ADJOURN_GAME_SPEC_DIALOG_ID = "ask_adjourn_game_spec_dialog";
        private const string ADJOURNED_GAME_WILL_CONTINUE_INFO_DIALOG_ID = "adjourned_game_will_continue_info_dialog";
        private const string ASK_SKIP_ROUND_DIALOG_ID = "ask_skip_round_dialog";
        private const string SKIP_OR_VALIDATE_DIALOG_ID = "ask_classic_validate_word_dialog";

        public static Thickness ActionButtonsLayoutPadding
        {
            // MAUI converts the double implicitly into a uniform Thickness, so each of the four
            // sides gets 15.
            get => 15.0;
        }

        public static double ActionButtonsMainButtonsRowSpacing
        {
            get => 8.0;
        }

        public override Thickness TchatLayoutMargin => TchatAroundMarginStatic;

        protected override bool LoadingInProgressGame => false;

        public ClassicPage()
        {
            InitializeComponent();
        }

        protected override string GetWindowTitle
        {
            get
            {
                string gameModeTitleText = GetWindowTitleGameModeText(StoredGameSettings, StoredIsJokerGame);
                // The ?? binds tighter than ?:, so a null client or UseChrono false gives null and
                // the title drops its chrono segment. With UseChrono true, the text is
                // DisplayExplanation if the chrono is enabled, otherwise "Sans chrono".
                string chronoTitleText = ClassicClient?.UseChrono ?? false ?
                        StoredTimeSettings.IsChronoEnabled ? StoredTimeSettings.DisplayExplanation : "Sans chrono"
                        : null;
                // For example, base "A", online text "B", mode "Partie C" and a null chrono text
                // give "A - B - Partie C". Concatenating a null string adds nothing, so a null
                // online text leaves the separators around an empty gap.
                return base.GetWindowTitle + " - " + GetOnlineModeWindowTitle + " - " + gameModeTitleText
                        + (string.IsNullOrEmpty(chronoTitleText) ? "" : " - " + chronoTitleText);
            }
        }

        /// <summary>
        /// Null when there is no current client.
        /// </summary>
        private static string GetOnlineModeWindowTitle => CurrentClient?.WindowTitleMatchText;

        /// <summary>
        /// Prefixes "Partie " to the display text that TrainingPage builds for these settings and
        /// the joker flag.
        /// </summary>
        private static string GetWindowTitleGameModeText(GameSettings gameSettings, bool isJokerGame) => "Partie " + TrainingPage.GetGameModeCompleteDisplayText(gameSettings, isJokerGame, false, true);

        public override ChronoHeightType ChronoType => ChronoHeightType.NORMAL;

        /// <summary>
        /// A pause always hides the hand letters. Without a ClassicClient, the letters are shown as
        /// long as the game is not paused.
        /// </summary>
        public override bool ShouldDisplayHandLettersForeground => !IsGameInPause && (ClassicClient?.CanISeeMyLetters ?? true);

        private ClassicImpl ClassicImpl { get; set; }
        protected override IBoard GetImpl => ClassicImpl;
        public override IBaseMovesHistory StoredMovesHistory => ClassicImpl.StoredMovesHistory;
        protected override PreciseTrainingMode PreciseTrainingMode => PreciseTrainingMode.CLASSIC;
        /// <summary>
        /// Classic draws from the bag with no duplicate rule, as its bot does.
        /// </summary>
        public override LettersPullMode LettersPullMode => LettersPullMode.NO_RULE;

        /// <summary>
        /// Classic uses its own ClassicKeys for settings, so its stored values stay apart from
        /// those of other modes.
        /// </summary>
        protected override string PulledLettersNumberKey => ClassicKeys.CLASSIC_PULLED_LETTERS_NUMBERS_KEY;
        protected override string MaxPlayedLettersNumberKey => ClassicKeys.CLASSIC_MAX_PLAYED_LETTERS_NUMBERS_KEY;
        protected override string ScrabbleBonusValuesKey => ClassicKeys.CLASSIC_SCRABBLE_BONUS_VALUES_KEY;
        protected override string IsJokerGameKey => ClassicKeys.CLASSIC_IS_JOKER_GAME_KEY;
        protected override string CustomGamePulledLettersNumberKey => ClassicKeys.CLASSIC_CUSTOM_GAME_PULLED_LETTERS_NUMBERS_KEY;
        protected override string CustomGameMaxPlayedLettersNumberKey => ClassicKeys.CLASSIC_CUSTOM_GAME_MAX_PLAYED_LETTERS_NUMBERS_KEY;
        protected override string CustomGameScrabbleBonusValuesKey => ClassicKeys.CLASSIC_CUSTOM_GAME_SCRABBLE_BONUS_VALUES_KEY;
        protected override string OdsNumKey => ClassicKeys.ClassicOdsNumKey;
        protected override string VocLevelKey => ClassicKeys.CLASSIC_VOC_LEVEL_KEY;
        protected override string StoreGameFileModeText => "Classique";
        /// <summary>
        /// The score details text is simply UserScore rendered through its ToString.
        /// </summary>
        protected override string ScoreDetailsTextFile => UserScore.ToString();
        protected override string NotificationSubtitle => "Partie classique";
        protected override bool IsWordsListExpandedOrVisible => false;

        /// <summary>
        /// The game is kept by the server (and by the local backup against a bot), not by a local
        /// save task: see SavingDone.
        /// </summary>
        protected override void ExecuteSaveGameTask(ISet<WhatToStoreFlag> whatToStore, bool executeSynchronously, int userWordIndex, bool isRoundEnd)
        {
        }

        /// <summary>
        /// Nothing is stored locally (see ExecuteSaveGameTask).
        /// </summary>
        public override void RemoveStoredGame()
        {
        }

        /// <summary>
        /// Falls back to 0 seconds when no time settings are stored.
        /// </summary>
        public override int GetTimeSecondsFromStoredTimeSettings() => StoredTimeSettings?.Time ?? 0;

        /// <summary>
        /// Leaving a game is offered only in online mode.
        /// </summary>
        protected override bool CanLeaveGame => IsInOnlineMode;
        protected override bool CanExportGameToPdf => false;
        protected override bool ShowReliquateMenuItem => true;
        protected override bool ShowRoadmapMenuItem => true;
        protected override bool ShouldShowValidateWordButton => false;
        /// <summary>
        /// The float literal widens to a double close to 0.3, not exactly 0.3.
        /// </summary>
        protected override double GameEndedLabelFontSizeScale => 0.3f;

        public override string SoundAlertsMenuItemDescription =>
            "Un son retentit lorsque c'est à votre tour de jouer et lorsqu'il ne reste plus de lettres.\n\n" +
            "Pensez à augmenter le volume de votre appareil si vous n'entendez pas les alertes sonores.";

        protected override void TryToExportGameToPdf()
        {
        }

        public override void UpdateScoreBarVisibility(bool isVisible)
        {
            // Only the user's score layout is toggled by this call.
            UserScoreViewLayout.IsVisible = isVisible;
        }

        public override void ClickOnRestartGameButton() => TryStartNewGame();

        protected override void ClickOnHideShowListButton()
        {
        }

        protected override void HandleRightButtonsBar(double width, int buttonMargin)
        {
            // The margin is added on both sides: a width of 40 with a margin of 5 requests 50.
            RightButtonsLayout.WidthRequest = width + (2 * buttonMargin);
        }

        protected override void ItemChangedSearchingWord(bool fromUser = false)
        {
            // Each item change recomputes the score shown for the word on the board, whoever
            // triggered it.
            UpdateWordBoardScore();
        }

        protected override void OnItemClickNotSearchingWord(int itemClickedIndex)
        {
        }

        /// <summary>
        /// The hand comes from the server, so no word is prepared before the round.
        /// </summary>
        protected override bool StartUserPlayStart() => false;

        protected override string GetReplayTirageToCheck()
        {
            // ReplayRoundNumber indexes RoundsResults directly, so it must be a valid round index.
            // Each space in the hand string becomes '?': "AB E" turns into "AB?E".
            return ClassicClient.RoundsResults[ReplayRoundNumber].HandLetters.ToString().Replace(" ", "?");
        }

        protected override BaseDialog CreateRoadMapDialogInstance(string playerId)
        {
            // The player's own road map; the opponent is passed for the result shown in the title.
            var leftPlayer = (OnlinePlayer)GetOnlinePlayerFromId(playerId);
            // The opponent is the first player, in turn order, whose Id differs from playerId.
            // FirstOrDefault returns null when no such player exists.
            var rightPlayer = ClassicClient.GamePlayersSortedByTurnToPlay.FirstOrDefault(player => player.Id != playerId);
            return CreateClassicRoadMapDialog(leftPlayer, rightPlayer, false);
        }

        /// <summary>
        /// includeSumup shows both players side by side (the match sheet).
        /// </summary>
        private BaseDialog CreateClassicRoadMapDialog(OnlinePlayer leftPlayer, OnlinePlayer rightPlayer, bool includeSumup)
        {
            return PlatformTool.IsMobile
                ? MobileClassicRoadMapDialog.NewInstance(leftPlayer, rightPlayer, ClassicClient.GamePlayersSortedByTurnToPlay.FirstOrDefault() == leftPlayer, includeSumup, ClassicClient.Settings.IsRanked)
                : DesktopClassicRoadMapDialog.NewInstance(leftPlayer, rightPlayer, includeSumup, ClassicClient.Settings.IsRanked);
        }

        protected override BaseDialog CreateGameStartDialog(DrivenGame drivenGame)
        {
            // The dialog is built from the client alone, with the literal 0 and the client's
            // delayed-game flag. The drivenGame argument plays no part in it.
            return ClassicLiveAndDelayedGameStartDialog.NewInstance(ClassicClient, 0, ClassicClient.IsDelayedGame);
        }

        /// <summary>
        /// Classic's history is the SpecHistoryListView (TryUpdateHistoryLayout is overridden), so
        /// no per-round history layout is built.
        /// </summary>
        protected override IBaseSpecHistoryLayout CreateSpecHistoryLayout(bool noRoundPlayed = false) => null;

        /// <summary>
        /// Empty: ClassicHandReliquateLayout places the reliquate layout itself, below this one.
        /// </summary>
        protected override Grid CreateAboveOrBelowHandLayout(GridButton handReliquateLayout) => new Grid();

        /// <summary>
        /// The countdown label is refreshed through the classic player layout's own time update.
        /// </summary>
        protected override void UpdateScoresLayoutCountdownLabel(string playerId) => UpdateClassicPlayerLayoutTime(playerId);

        /// <summary>
        /// The countdown is shown only when a client exists and UseChrono is true. A null client
        /// compares unequal to true.
        /// </summary>
        protected override bool ShouldDisplayScoresLayoutCountdown(string playerId) => ClassicClient?.UseChrono == true;

        /// <summary>
        /// The remaining time computed for the player is formatted as minutes and seconds from a
        /// millisecond count.
        /// </summary>
        protected override string GetScoresLayoutCountdownValueToDisplay(string playerId) => TimeTool.FormatMsToMinSec(ComputeLeftTimeForPlayerToDisplay(playerId));

        /// <summary>
        /// The colour stays the default text colour whatever time is left.
        /// </summary>
        protected override Color GetScoresLayoutCountdownColor(string playerId) => TalreLia.utils.Colors.defaultTextColor;
    }
}
