using TalreLia;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.uiutils;
using TalreLia.utils;
using Classic.connection;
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
            // The double converts implicitly to a uniform 15-unit Thickness on all four sides.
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
                // The ?? binds tighter than ?:, so a null ClassicClient counts as no chrono and
                // the title gets no time part; "Sans chrono" appears only when the client uses a
                // chrono but the stored settings have it disabled.
                string chronoTitleText = ClassicClient?.UseChrono ?? false ?
                        StoredTimeSettings.IsChronoEnabled ? StoredTimeSettings.DisplayExplanation : "Sans chrono"
                        : null;
                // A null or empty chrono text drops its separator, but a null online-mode text
                // still leaves an empty segment between two " - " separators, because string
                // concatenation treats null as empty.
                return base.GetWindowTitle + " - " + GetOnlineModeWindowTitle + " - " + gameModeTitleText
                        + (string.IsNullOrEmpty(chronoTitleText) ? "" : " - " + chronoTitleText);
            }
        }

        private static string GetOnlineModeWindowTitle => CurrentClient?.WindowTitleMatchText;

        /// <summary>
        /// Builds e.g. "Partie " followed by the full game-mode text from the stored settings and
        /// joker flag.
        /// </summary>
        private static string GetWindowTitleGameModeText(GameSettings gameSettings, bool isJokerGame) => "Partie " + TrainingPage.GetGameModeCompleteDisplayText(gameSettings, isJokerGame, false, true);

        public override ChronoHeightType ChronoType => ChronoHeightType.ReverseSuddenEnd;

        /// <summary>
        /// Letters are always hidden during a pause; otherwise a null ClassicClient defaults to
        /// showing them.
        /// </summary>
        public override bool ShouldDisplayHandLettersForeground => !IsGameInPause && (ClassicClient?.CanISeeMyLetters ?? true);
    }
}
