/*
 * Dialog for starting an online game in one of two modes, chosen by the nullable game type given
 * at construction: with no type it searches for a matchmaking game, and with a type it creates a
 * new delayed game of that kind. It fits into the base start dialog by overriding layout
 * accessors, which map base slots to its own XAML elements or to null for sections it lacks. It
 * also overrides hooks for help text, button text, disabled settings and button sizing.
 * NewInstance returns a ready dialog by running Init and AdjustSize after construction. When the
 * create action fires, search mode with a delayed game and no invitees shows a progress dialog and
 * asks ClassicClient to find a game; otherwise the game type is stored on ClassicClient and base
 * room creation runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Classic.connection;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.uiutils.GameStartDialog;
using TalreLia.utils;
using Classic.uiutils.gamestartdialog;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Classic.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassicMatchmakingStartDialog : ClassicGameStartDialog
    {
        /// <summary>
        /// Identifier passed to the base constructor for this dialog.
        /// </summary>
        public const string DIALOG_ID = "classic_matchmaking_start_dialog";
        /// <summary>
        /// Identifier given to the progress dialog opened by the static TryFindMatchmakingGame.
        /// </summary>
        public const string FIND_MATCHMAKING_GAME_PROGRESS_DIALOG_ID = "find_matchmaking_game_progress_dialog";

        /// <summary>
        /// Read live from the type picker on each access, so it reflects the user's latest choice
        /// rather than the constructor's GameType.
        /// </summary>
        private MatchmakingGameType CurrentSelectedMatchmakingGameType => MatchmakingGameTypePickerLayout.CurrentSelectedType;
        /// <summary>
        /// Null means search mode, and any value means create mode for that type; it is set once in
        /// the constructor and many overrides branch on it.
        /// </summary>
        private MatchmakingGameType? GameType { get; }

        /// <summary>
        /// The title depends on the mode: "Recherche de partie" when gameType is null, "Nouvelle
        /// partie en différé" otherwise.
        /// </summary>
        public ClassicMatchmakingStartDialog(IClient client, MatchmakingGameType? gameType)
            : base(0, client, true, DIALOG_ID,
                   gameType == null ? "Recherche de partie" : "Nouvelle partie en différé")
        {
            this.InitializeComponent();

            this.GameType = gameType;
        }

        /// <summary>
        /// Help text covering the ranked option, the game type choice and dictionary access.
        /// </summary>
        protected override string HelpText => "Sur cet écran, choisissez les //paramètres// de la partie à rechercher.\n\n" +
                                              "//Partie classée// :\n" +
                                              "    Si vous jouez une partie classée, elle comptera pour le classement ELO.\n\n" +
                                              "//Type de partie// :\n" +
                                              "    - //Normale// : partie habituelle\n" +
                                              "    - //Originale// : parties 7 sur 8, 7 et 8, et autres parties originales personnalisées.\n" +
                                              "    - //Indifférent// : tous les types de partie sont inclus dans la recherche.\n\n" +
                                              "//Accès dictionnaire// :\n" +
                                              "    Vous pouvez choisir si le dictionnaire peut être consulté ou non pendant la partie (pour vérifier uniquement la validité d'un mot).";

        /// <summary>
        /// Search mode replaces the base button label with "Trouver un match"; create mode keeps
        /// the base label.
        /// </summary>
        protected override string FindOrCreateRoomButtonText
            => this.GameType == null ? "Trouver un match" : base.FindOrCreateRoomButtonText;

        /// <summary>
        /// Init and AdjustSize run after construction; in the constructor, GameType is assigned
        /// only after InitializeComponent.
        /// </summary>
        public static BaseDialog NewInstance(IClient client, MatchmakingGameType? gameType = null)
        {
            ClassicMatchmakingStartDialog dialog = new ClassicMatchmakingStartDialog(client, gameType);
            dialog.Init();
            dialog.AdjustSize();

            return dialog;
        }

        private void HelpButton_OnClicked(object sender, EventArgs e)
        {
            this.ClickOnHelpButton();
        }

        private void RightImageButton_OnClicked(object sender, EventArgs e)
        {
            this.ClickOnRightImageButton();
        }

        /// <summary>
        /// The settings picker appears only in create mode, where the type is already fixed.
        /// </summary>
        protected override bool ShouldShowGameSettingsPicker => this.GameType != null;

        /// <summary>
        /// Lazy iterator evaluated on each enumeration. NORMAL disables ORIGINAL, CAN_NOT_PLAY_DIAG
        /// and BOTH; ORIGINAL disables only NORMAL; null or any other type disables nothing.
        /// </summary>
        protected override IEnumerable<GameSettingsPickerLayout.GameSettingsButtonType> DisabledGameSettings
        {
            get
            {
                switch (this.GameType)
                {
                    case MatchmakingGameType.NORMAL:
                        yield return GameSettingsPickerLayout.GameSettingsButtonType.ORIGINAL;
                        yield return GameSettingsPickerLayout.GameSettingsButtonType.CAN_NOT_PLAY_DIAG;
                        yield return GameSettingsPickerLayout.GameSettingsButtonType.BOTH;
                        break;
                    case MatchmakingGameType.ORIGINAL:
                        yield return GameSettingsPickerLayout.GameSettingsButtonType.NORMAL;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Base layout setup runs first, then the matchmaking type picker is set up on top of it.
        /// </summary>
        protected override void InitAdditionalLayout(IGameStartDialogPage page)
        {
            base.InitAdditionalLayout(page);

            this.InitMatchmakingGameTypeLayout();
        }

        private void InitMatchmakingGameTypeLayout()
        {
            // The picker starts on NORMAL, and its taps go through ClickOnGameTypePicker.
            this.MatchmakingGameTypePickerLayout.Init(this.ClickOnGameTypePicker, MatchmakingGameType.NORMAL);

            // The type picker and the settings picker are never both visible: the type picker
            // shows only in search mode.
            MatchmakingGameTypePickerLayout.IsVisible = !this.ShouldShowGameSettingsPicker;
            if (PlatformTool.IsMobile)
                MatchmakingGameTypePickerLayout.HeightRequest = 42;
        }

        protected override void ApplyFontSize(double titleFontSize, double subtitleFontSize)
        {
            base.ApplyFontSize(titleFontSize, subtitleFontSize);

            this.MatchmakingGameTypePickerLayout.ApplyFontSize(titleFontSize, subtitleFontSize);
        }

        /// <summary>
        /// Keeps the base sizing, then fits the type picker's three buttons into the available
        /// width. Example: a width of 600 with a left padding of 10 gives (600 − 30) / 3 = 190, and
        /// the cast to int drops any fraction.
        /// </summary>
        protected override Pair<double, double> UpdatePickerButtonsSize(double availableWidth)
        {
            Pair<double, double> buttonsSizes = base.UpdatePickerButtonsSize(availableWidth);
            int buttonsNumber = 3;
            int buttonWidth = (int) ((availableWidth - buttonsNumber * LayoutTool.DialogContentPadding.Left) / buttonsNumber);
            buttonsSizes = UpdateButtonsSize(this.MatchmakingGameTypePickerLayout, buttonWidth, buttonsSizes);
            return buttonsSizes;
        }

        /// <summary>
        /// Create mode has one more button in the ODS and joker row than search mode.
        /// </summary>
        protected override int GetOdsAndJokerLayoutButtonsNumber => this.GameType == null ? 2 : 3;

        /// <summary>
        /// The cast throws InvalidCastException if the sender is not a View.
        /// </summary>
        private void ClickOnGameTypePicker(object sender, EventArgs e)
        {
            this.MatchmakingGameTypePickerLayout.OnClick((View)sender, false);
        }

        /// <summary>
        /// Only search mode with a delayed game and no invited players uses matchmaking; every
        /// other case, including create mode, goes through base room creation.
        /// </summary>
        protected override void CreateRoomAction()
        {
            if (this.GameType == null && this.IsMatchmakingGame())
                this.TryFindMatchmakingGame();
            else
                base.CreateRoomAction();
        }

        /// <summary>
        /// The type is stored before the base call so it is already in place while that call runs;
        /// in search mode null overwrites any earlier value.
        /// </summary>
        protected override void AskCreateRoom()
        {
            ClassicClient.MatchmakingGameType = this.GameType;
            base.AskCreateRoom();
        }

        /// <summary>
        /// Game settings are passed only when a GameType is set; from CreateRoomAction this runs in
        /// search mode, so they are null there and isCreatingGame is false.
        /// </summary>
        private void TryFindMatchmakingGame()
        {
            // The cast holds because CurrentSelectedSettings in this class always builds a
            // ClassicDgSettings.
            MatchmakingGameSettings gameSettings = new MatchmakingGameSettings((ClassicDgSettings)this.CurrentSelectedSettings,
                this.GameType == null ? null : this.CurrentSelectedGameSettings, this.CurrentSelectedIsJokerGame,
                this.CurrentSelectedOdsNum);
            ClassicMatchmakingStartDialog.TryFindMatchmakingGame(this.CurrentSelectedMatchmakingGameType, gameSettings,
                this.GameType != null);
        }

        /// <summary>
        /// Static, so it can run without an instance of this dialog. The progress dialog is shown
        /// before the client request, so the user sees feedback first; isCreatingGame only changes
        /// the wording between creation and search.
        /// </summary>
        public static void TryFindMatchmakingGame(MatchmakingGameType gameType, MatchmakingGameSettings gameSettings, bool isCreatingGame)
        {
            ProgressDialog dialog =
                ProgressDialog.NewInstance(BasePage, (isCreatingGame ? "Création" : "Recherche") + " de partie",
                    "Veuillez patienter pendant la " + (isCreatingGame ? "création" : "recherche") + " d'une partie...",
                    FIND_MATCHMAKING_GAME_PROGRESS_DIALOG_ID);
            BasePage.ShowDialog(dialog);

            ClassicClient.TryFindMatchmakingGame(gameType, gameSettings);
        }

        private bool IsMatchmakingGame()
        {
            return IsMatchmakingGame(this.IsDelayedGame, this.PlayersToInvite);
        }

        /// <summary>
        /// Any() throws ArgumentNullException on a null sequence; an empty sequence with a delayed
        /// game counts as matchmaking.
        /// </summary>
        private static bool IsMatchmakingGame(bool isDelayedGame, IEnumerable<IOnlinePlayer> playersToInvite)
        {
            return isDelayedGame && !playersToInvite.Any();
        }

        /// <summary>
        /// A new object is built on each read from the current picker values; the public flag is
        /// the inverse of the private-room choice.
        /// </summary>
        protected override OnlineGameSettings CurrentSelectedSettings
            => new ClassicDgSettings(this.CurrentCanConsultDictionary, this.CurrentIsRanked, IsMatchmakingGame(),
                !this.IsCurrentRoomPrivate, this.IsPlayInTeamEnabled);

        /// <summary>
        /// The overrides below map base layout slots to this dialog's XAML elements; slots
        /// returning null are sections this dialog does not show.
        /// </summary>
        protected override Grid MainDialogLayout => this.ClassicMatchmakingStartDialogMainLayoutVar;
        protected override HorizontalStackLayout GameSettingsLayout => this.GameModeLayoutVar;
        protected override HorizontalStackLayout TimeSettingsLayout => null;
        protected override CustomLabel MobileGameSettingsTitle => this.MobileGameSettingsTitleVar;
        protected override CustomLabel MobileTimeSettingsTitle => null;
        protected override CustomStackLayout MobileRankedLayout => this.MobileRankedLayoutVar;
        protected override CustomStackLayout MobileJokerLayout => this.MobileJokerLayoutVar;
        protected override CustomStackLayout MobileAdditionalSettings => this.MobileAdditionalSettingsVar;
        protected override CustomStackLayout MobileOdsLayout => this.MobileOdsLayoutVar;
        protected override CustomStackLayout MobileStartingPlayerLayout => null;
        protected override CustomStackLayout MobilePrivateRoomLayout => null;
        protected override CustomStackLayout MobileInstantPlayLayout => null;
        protected override CustomStackLayout MobilePlayInTeamLayout => null;
        protected override CustomStackLayout MobileAdditionalMinuteLayout => null;
        protected override CustomStackLayout MobileContestLayout => null;
        protected override CustomStackLayout MobileCanConsultDicLayout => this.MobileCanConsultDicLayoutVar;
        protected override HorizontalStackLayout OdsAndJokerLayout => this.OdsAndJokerLayoutVar;
        protected override HorizontalStackLayout PrivateRoomAndTeamLayout => null;
        protected override PrivateRoomPickerLayout PrivateRoomPickerLayout => null;
        protected override PlayInTeamPickerLayout PlayInTeamPickerLayout => null;
        protected override ClassicTimeSettingsPickerLayout ClassicTimeSettingsPickerLayout => null;
        protected override TimeSettingsPickerLayout TimeSettingsPickerLayout => null;
        /// <summary>
        /// Private because the base class has no slot for the matchmaking type picker; only this
        /// class uses it.
        /// </summary>
        private MatchmakingGameTypePickerLayout MatchmakingGameTypePickerLayout => this.MatchmakingGameTypePickerLayoutVar;
        protected override GameSettingsPickerLayout GameSettingsPickerLayout => this.GameModePickerLayoutVar;
        protected override JokerGamePickerLayout JokerPickerLayout => this.JokerGamePickerLayoutVar;
        protected override SpectatePickerLayout SpectatePickerLayout => null;
        protected override LastOdsVersionPickerLayout LastOdsVersionPickerLayout => this.LastOdsVersionPickerLayoutVar;
        protected override RankedGamePickerLayout RankedGamePickerLayout => this.RankedGamePickerLayoutVar;
        protected override CustomStackLayout AdditionalMinuteAndContestLayout => null;
        protected override AdditionalMinutePickerLayout AdditionalMinutePickerLayout => null;
        protected override ContestPickerLayout ContestPickerLayout => null;
        protected override CanConsultDicPickerLayout CanConsultDicPickerLayout => this.CanConsultDicPickerLayoutVar;
        protected override InstantPlayPickerLayout InstantPlayPickerLayout => null;
        protected override StartingPlayerPickerLayout StartingPlayerPickerLayout => null;
        protected override Label DialogTitleLabel => this.ClassicMatchmakingStartDialogTitleLabelVar;
        protected override CustomImageButton AboutIcon => this.AboutIconVar;
        protected override Grid ButtonsGrid => this.ClassicMatchmakingStartDialogButtonsGridVar;
        protected override CustomSpannableLabel BestScoreLabel => this.BestScoreLabelVar;
        protected override CustomSpannableLabel MessageLabel => this.ClassicMatchmakingStartDialogMessageLabelVar;
        protected override CustomImageGridButton RightImageButton => this.RightImageButtonVar;
        protected override Grid TopMessageLayout => this.TopMessageLayoutVar;
        protected override ScrollView MainScrollView => this.MainScrollViewVar;
    }
}
