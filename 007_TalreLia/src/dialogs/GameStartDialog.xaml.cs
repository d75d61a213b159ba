using TalreLia.connection.clientserver;
using TalreLia.drivengame;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalreLia.uiutils.GameStartDialog;
using Double = System.Double;
using Path = System.IO.Path;

#if ANDROID
using Android.Views;
#endif

using Microsoft.Maui.Controls.Xaml;
using TalreLia.game;
using TalreLia.utils.bubble;
using static TalreLia.pages.BasePage;
using Color = Microsoft.Maui.Graphics.Color;
using Font = Microsoft.Maui.Font;
using SizeF = Microsoft.Maui.Graphics.SizeF;
using static TalreLia.utils.Constants;
using static TalreLia.game.GameSettings;
using static TalreLia.utils.VocLevel;
using View = Microsoft.Maui.Controls.View;
using static TalreLia.tools.PreferencesHelper;
using Math = System.Math;
using StringSplitOptions = System.StringSplitOptions;

namespace TalreLia.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public abstract partial class GameStartDialog : BaseAskDialog
    {
        protected abstract string HelpText { get; }

        public static Thickness pickerLayoutMargin = new(0, 0, 10, 0);
        public static Thickness spectatePickerLayoutMargin = new(10, 0, 0, 0);

        protected abstract void ShowCustomTimeSettingsDialog();

        private enum RightButtonType
        {
            NONE,
            REPLAY_GAME,
            CANCEL_GAME_REPLAY,
        }

        private const int RIGHT_IMAGE_BUTTON_RIGHT_MARGIN = 15;
        public const double RIGHT_IMAGE_BUTTON_SIDE = 45;
        protected const int MARGIN_BETWEEN_PICKER_LAYOUTS = 10;

        protected static bool IsCreatingRoom => IsInOnlineMode && !Client.IsInRoom;
        protected IEnumerable<OnlinePlayer> PlayersToInvite { get; }
        protected bool IsDelayedGame { get; }

        protected abstract OnlineGameSettings CurrentSelectedSettings { get; }

        protected GameStartDialog(IGameStartDialogPage boardPage, string title, DrivenGame drivenGame,
            string dialogId, params OnlinePlayer[] playersToInvite) :
            base(title, null, dialogId, true, true, false)
        {
            InitializeComponent();

            DrivenGame = drivenGame;
            TemporaryCustomGameSettings = IsInOnlineMode && Client.IsInRoom && Client.GameSettings.IsCustom || boardPage == null ? Client.GameSettings : boardPage.StoredCustomGameSettings;
            TemporaryCustomTimeSettings = IsInOnlineMode && Client.IsInRoom && Client.BaseTimeSettings.IsCustom || boardPage == null ? Client.BaseTimeSettings : boardPage.StoredCustomTimeSettings;
            TemporaryCustomChronoOptions = IsInOnlineMode && Client.IsInRoom && Client.BaseTimeSettings.IsCustom || boardPage == null ? Client.ChronoOptions : boardPage.StoredCustomChronoOptions;

            PlayersToInvite = playersToInvite;
        }

        /// <summary>
        /// The online form (Classic's rooms, shown from the menu): no page, no driven game. A
        /// delayed game is played turn by turn. The client given is BasePage's Client (the local one
        /// in a training game); the room is asked for against the bot of botLevel (0: none).
        /// </summary>
        protected GameStartDialog(string title, string message, string dialogId, int botLevel, IClient client, bool isDelayedGame, params IOnlinePlayer[] playersToInvite) :
            this(null, title, null, dialogId, playersToInvite.Cast<OnlinePlayer>().ToArray())
        {
            IsDelayedGame = isDelayedGame;
            BotLevel = botLevel;
        }

        protected int BotLevel { get; }

        protected virtual void NegativeButtonAction()
        {
            if(IsInOnlineMode)
            {
                Dismiss();
            }
            else
            {
                BasePage.ClosePage();
            }
        }

        private static string NegativeButtonText
        {
            get
            {
                return IsCreatingRoom
                    ? "Annuler"
                    : IsInOnlineMode
                        ? "Fermer"
                        : "Retourner au menu";
            }
        }

        private static BoardPage BoardPage => (BoardPage) BasePage;
        protected static IGameStartDialogPage GameStartDialogPage => BasePage as IGameStartDialogPage;

        protected DrivenGame DrivenGame { get; set; }
        private bool UserManuallyReplayedGame { get; set; }

        protected GameSettings CurrentSelectedGameSettings => GameSettingsPickerLayout.CurrentSelectedGameSettings ?? TemporaryCustomGameSettings;
        protected TimeSettings CurrentSelectedTimeSettings => TimeSettingsPickerLayout?.CurrentSelectedTimeSettings ?? TemporaryCustomTimeSettings;
        protected ChronoOptions CurrentChronoOptions => TimeSettingsPickerLayout?.IsCustomTimeSettingsButtonChecked == true
            ? TemporaryCustomChronoOptions
            : ChronoOptions.BuildDefaultFromTimeSettings(CurrentSelectedTimeSettings);

        protected bool CurrentSelectedIsJokerGame => JokerPickerLayout.IsOverallChecked;

        protected int CurrentSelectedOdsNum => LastOdsVersionPickerLayout.IsOverallChecked ? 9 : 8;

        protected virtual VocLevel CurrentSelectedVocLevel => ADULT;

        protected bool IsCurrentRoomPrivate => PrivateRoomPickerLayout.IsOverallChecked;
        protected bool IsPlayInTeamEnabled => PlayInTeamPickerLayout.IsOverallChecked;

        public GameSettings TemporaryCustomGameSettings { get; set; }
        protected TimeSettings TemporaryCustomTimeSettings { get; set; }
        protected ChronoOptions TemporaryCustomChronoOptions { get; set; }

        protected bool IsPlayingDrivenGame => DrivenGame != null;
        protected OverallGameSettings ForcedGameSettings { get; private set; }

        private static bool IsDoingTutorial(IGameStartDialogPage page)
        {
            return !IsInOnlineMode && page is BoardPage boardPage && boardPage.CanDisplayBubble(BubbleStep.ALERTS, false);
        }

        protected virtual string InModeText => "";
        protected virtual bool ShouldSelectLetters => false;

        protected virtual string FindOrCreateRoomButtonText => "Créer " + BasePage.Connector.TheRoomString;
        protected virtual string GetReadyText => "Je suis prêt";
        protected virtual string OkButtonText => IsInOnlineMode ? (IsCreatingRoom ? FindOrCreateRoomButtonText : (!Client.IsSpectating ? GetReadyText : "En attente des joueurs...")) : "Valider";

        protected virtual bool ShouldPreventClickOkButtonAgain => CurrentSelectedOdsNum == 9 && CanStartGame(out _);

        protected override void Init(BasePage basePage = null)
        {
            base.Init(basePage);

            SetCancelable(false);

            IGameStartDialogPage page = (IGameStartDialogPage)basePage;
            InitMessageView(page);

            InitTimeSettingsLayout();
            InitGameSettingsLayout();

            InitOdsAndJokerLayout();
            InitControlsLayout(page);
            page?.UpdateTimerBaseTime(CurrentSelectedTimeSettings);

            BestScoreLabel.IsVisible = false;
            SetButton(ButtonType.NEGATIVE, NegativeButtonText, NegativeButtonAction, false);
            SetButton(ButtonType.POSITIVE, OkButtonText, PositiveButtonAction, ShouldPreventClickOkButtonAgain);
        }

        public override void OnSizeUpdated(double width, double height)
        {
            base.OnSizeUpdated(width, height);
            UpdatePickerButtonsSize();
        }
            
        protected override double DialogMaximumScrollViewHeightRatio => 0.8f;

        protected virtual void ApplyFontSize(double titleFontSize, double subtitleFontSize)
        {
            LastOdsVersionPickerLayout.ApplyFontSize(titleFontSize, subtitleFontSize);
            JokerPickerLayout.ApplyFontSize(titleFontSize, subtitleFontSize);
            SpectatePickerLayout?.ApplyFontSize(titleFontSize, subtitleFontSize);
            TimeSettingsPickerLayout?.ApplyFontSize(titleFontSize, subtitleFontSize);
            GameSettingsPickerLayout.ApplyFontSize(titleFontSize, subtitleFontSize);
            PrivateRoomPickerLayout?.ApplyFontSize(titleFontSize, subtitleFontSize);
            PlayInTeamPickerLayout?.ApplyFontSize(titleFontSize, subtitleFontSize);
        }

        private void UpdatePickerButtonsSize()
        {
            //the smallest button determines all the buttons length

            double dialogWidth = MainDialogLayout.WidthRequest - marginAroundDialog.HorizontalThickness - LayoutTool.DialogContentPadding.HorizontalThickness;
            Thickness margin = MARGIN_BETWEEN_PICKER_LAYOUTS;
            double contentWidth = dialogWidth - margin.HorizontalThickness;

            Pair<double, double> newFontSizes = UpdatePickerButtonsSize(contentWidth);
            ApplyFontSize(newFontSizes.first, newFontSizes.second);
        }

        protected virtual Pair<double, double> UpdatePickerButtonsSize(double contentWidth)
        {
            int odsButtonsNumber = GetOdsAndJokerLayoutButtonsNumber;
            int odsButtonsWidth = (int)((contentWidth - (odsButtonsNumber - 1)*MARGIN_BETWEEN_PICKER_LAYOUTS) / odsButtonsNumber);
            int jokerButtonsWidth = odsButtonsWidth;
            int spectateButtonsWidth = odsButtonsWidth;
            int roomAndTeamButtonsWidth = (int)((contentWidth - (GetPrivateRoomAndTeamLayoutButtonsNumber - 1) * MARGIN_BETWEEN_PICKER_LAYOUTS) / GetPrivateRoomAndTeamLayoutButtonsNumber);

            var fontSizes = new Pair<double, double>(double.MaxValue, double.MaxValue);

            fontSizes = UpdateButtonsSize(LastOdsVersionPickerLayout, odsButtonsWidth, fontSizes);
            fontSizes = UpdateButtonsSize(JokerPickerLayout, jokerButtonsWidth, fontSizes);
            if(SpectatePickerLayout != null)
            {
                fontSizes = UpdateButtonsSize(SpectatePickerLayout, spectateButtonsWidth, fontSizes);
            }

            //for time settings, button width will be different from other pickers : give number of buttons width to the global layout
            if (TimeSettingsPickerLayout != null)
                fontSizes = UpdateButtonsSize(TimeSettingsPickerLayout,
                    (int)(contentWidth / DisplayedTimeModeValuesNumber), fontSizes);

            //for game settings, button width will be different from other pickers : give number of buttons width to the global layout
            fontSizes = UpdateButtonsSize(GameSettingsPickerLayout,
                (int)(contentWidth / GameSettingsPickerLayout.ChildrenNumber), fontSizes);

            fontSizes = UpdatePrivateRoomAndTeamLayoutButtonsWidth(roomAndTeamButtonsWidth, fontSizes);

            return fontSizes;
        }

        protected virtual int GetOdsAndJokerLayoutButtonsNumber => 2;
        protected virtual int DisplayedTimeModeValuesNumber => TimeSettingsPickerLayout.ChildrenNumber;

        protected virtual Pair<double, double> UpdatePrivateRoomAndTeamLayoutButtonsWidth(int buttonsWidth, Pair<double, double> fontSizes)
        {
            if(PrivateRoomPickerLayout != null)
            {
                fontSizes = UpdateButtonsSize(PrivateRoomPickerLayout, buttonsWidth, fontSizes);
            }
            if(PlayInTeamPickerLayout != null)
            {
                fontSizes = UpdateButtonsSize(PlayInTeamPickerLayout, buttonsWidth, fontSizes);
            }
            return fontSizes;
        }

        protected virtual int GetPrivateRoomAndTeamLayoutButtonsNumber => 2;

        protected static Pair<double, double> UpdateButtonsSize(CustomPickerLayout pickerLayout, int width, Pair<double, double> fontSizes)
        {
            Pair<double, double> newFontSizes = pickerLayout.UpdateButtonsSize(width);

            return new Pair<double, double>(Math.Min(fontSizes.first, newFontSizes.first),
                Math.Min(fontSizes.second, newFontSizes.second));
        }

        private void InitMessageView(IGameStartDialogPage page)
        {
            RightButtonType rightButtonType = RightButtonType.NONE;
            bool shouldShowTopMessageLayout = true;
            bool canCondenseText = GetBooleanFromPrefs("CAN_CONDENSE_REPLAY_GAME_TEXT_KEY", false);

            if (!TalreLia.tools.SecurityTool.IsUnsubscribedPlayer && !IsInOnlineMode && IsDoingTutorial(page))
            {
                UpdateMessage("Cliquez sur //le point d'interrogation// ci-dessus pour afficher de l'aide.");
            }
            else if (IsInOnlineMode)
            {
                string roomMessage;
                if (DrivenGame == null)
                {
                    roomMessage = "//La partie n'a pas encore été générée par le serveur//";
                    shouldShowTopMessageLayout = ShouldShowNullDrivenGameNotGeneratedGameMessage;
                }
                else if (DrivenGame.IsValid)
                {
                    string drivenGameFileName = TalreLia.tools.FileTool.GetFileNameFromPath(DrivenGame.GameFilePath).Replace(".txt", "");
                    roomMessage = "//Vous allez jouer la partie Battle "+drivenGameFileName+"//";
                    shouldShowTopMessageLayout = false;
                    ForcedGameSettings = new OverallGameSettings(Client.GameSettings, Client.IsJokerGame, Client.OdsNum, Client.VocLevel);
                    Logger.Log("BATTLE game: " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(DrivenGame.ToString())));
                }
                else
                {
                    roomMessage = "Erreur lors du chargement de la partie";
                }
                UpdateMessage(roomMessage);
                page?.SetSelectLetters(false);

                rightButtonType = RightButtonType.NONE;
            }
            else
            {
                if (DrivenGame != null)
                {
                    string drivenGameFileName;
                    if (DrivenGame.IsValid)
                    {
                        if (TalreLia.tools.SecurityTool.IsUnsubscribedPlayer)
                        {
                            drivenGameFileName = "//Vous allez jouer la partie d'essai n°" + TalreLia.tools.SecurityTool.FreeGameToPlayNum;
                        }
                        else
                        {
                            drivenGameFileName = TalreLia.tools.FileTool.GetFileNameFromPath(DrivenGame.GameFilePath).Replace(".txt", "");

                            string[] drivenGameFileNameComponents = drivenGameFileName.Split('-');
                            Pair<string, bool> replayGameDatePair = DateTools.GetTextualDateString(drivenGameFileNameComponents[0]);
                            if (replayGameDatePair != null)
                            {
                                drivenGameFileName = GetReplayGameCancelText(canCondenseText, replayGameDatePair, drivenGameFileNameComponents[1]);
                            }
                            else
                            {
                                drivenGameFileName = "//Vous allez rejouer la partie du fichier \"" + drivenGameFileName + ".txt\"//";
                            }
                        }

                        ForcedGameSettings = new OverallGameSettings(DrivenGame.GameSettings, DrivenGame.IsJokerGame, DrivenGame.OdsNum, DrivenGame.VocLevel);
                    }
                    else
                    {
                        drivenGameFileName = "Erreur lors du chargement de la partie";
                    }
                    UpdateMessage(drivenGameFileName);
                    page.SetSelectLetters(false);
                    rightButtonType = RightButtonType.CANCEL_GAME_REPLAY;
                }
                else
                {
                    UpdateMessage("Cliquez sur //le bouton à droite// pour rejouer une partie.");
                    rightButtonType = RightButtonType.REPLAY_GAME;
                }
            }

            TopMessageLayout.IsVisible = shouldShowTopMessageLayout;

            if (!TalreLia.tools.SecurityTool.IsUnsubscribedPlayer && !IsInOnlineMode && rightButtonType != RightButtonType.NONE)
            {
                RightImageButton.ImageSourceName = rightButtonType == RightButtonType.CANCEL_GAME_REPLAY
                    ? "close_button_background"
                    : "restart_game_icon";
                int imagePadding = rightButtonType == RightButtonType.CANCEL_GAME_REPLAY
                    ? 14
                    : (int)MARGIN_BETWEEN_PICKER_LAYOUTS;
                RightImageButton.ImagePadding = imagePadding;
                ((View)RightImageButton.Parent).Margin = new Thickness(0, 0, RIGHT_IMAGE_BUTTON_RIGHT_MARGIN, 0);
                RightImageButton.IsVisible = true;
            }
            else
            {
                RightImageButton.IsVisible = false;
            }
        }

        protected virtual bool ShouldShowNullDrivenGameNotGeneratedGameMessage => false;

        private static string GetReplayGameCancelText(bool isCondensed, Pair<string, bool> datePair, string timeString)
        {
            return "//Vous allez rejouer la partie "+(datePair.second ? "du " : "d'")+datePair.first+" à "+timeString
                                 +"//"
                                 + (isCondensed ? "" : " (cliquez sur la croix à droite pour annuler)");
        }

        private void InitTimeSettingsLayout()
        {
            //INIT GLOBAL
            UpdateMargin(TimeSettingsLayout);
        }

        private void InitGameSettingsLayout()
        {
            //INIT GLOBAL
            UpdateMargin(GameSettingsLayout);
            GameSettingsLayout.IsVisible = ShouldShowGameSettingsPicker;
        }

        protected virtual bool ShouldShowGameSettingsPicker => true;

        /// <summary>
        /// Game types that cannot be picked here (Classic's delayed games of a given style); none
        /// by default.
        /// </summary>
        protected virtual IEnumerable<GameSettingsPickerLayout.GameSettingsButtonType> DisabledGameSettings => Enumerable.Empty<GameSettingsPickerLayout.GameSettingsButtonType>();

        private void InitOdsAndJokerLayout()
        {
            OdsAndJokerLayout.HeightRequest = PlatformTool.IsPhone ? 45 : 50;

            UpdateMargin(OdsAndJokerLayout);
        }

        private void InitControlsLayout(IGameStartDialogPage page)
        {
            // Without a game page (an online dialog shown from the menu) the client's settings stand.
            GameSettings currentGameSettings = ForcedGameSettings?.GameSettings ?? page?.StoredGameSettings ?? Client.GameSettings;
            bool isJokerGame = ForcedGameSettings?.IsJokerGame ?? page?.StoredIsJokerGame ?? Client.IsJokerGame;
            int odsNum = ForcedGameSettings?.OdsNum ?? page?.StoredOdsNum ?? Client.OdsNum;

            InitTimeSettingsPickerLayout(page);

            GameSettingsPickerLayout.Init(ClickOnGameSettingsPicker,
                currentGameSettings,
                TemporaryCustomGameSettings,
                IsInOnlineMode ? AreOnlineModeSettingsLocked : ForcedGameSettings != null,
                DisabledGameSettings);

            JokerPickerLayout.Init(ClickOnJokerGamePicker, isJokerGame, IsInOnlineMode ? AreOnlineModeSettingsLocked : ForcedGameSettings != null);

            LastOdsVersionPickerLayout.Init(ClickOnLastOdsPicker, odsNum == 9, IsInOnlineMode ? AreOnlineModeSettingsLocked : ForcedGameSettings != null);

            if (SpectatePickerLayout != null)
            {
                SpectatePickerLayout.IsVisible = false;
            }

            UpdateMargin(GameSettingsLayout);
            UpdateMargin(TimeSettingsLayout);

            InitAdditionalLayout(page);
            UpdateControlsLayoutHeight();
        }

        protected virtual void InitTimeSettingsPickerLayout(IGameStartDialogPage page)
        {
            TimeSettingsPickerLayout.Init(ClickOnTimeSettingsPicker,
                page?.StoredTimeSettings ?? Client.BaseTimeSettings,
                TemporaryCustomTimeSettings,
                page?.StoredChronoOptions ?? Client.ChronoOptions,
                TemporaryCustomChronoOptions,
                IsInOnlineMode && AreOnlineModeSettingsLocked);
        }

        protected static bool AreOnlineModeSettingsLocked => !IsCreatingRoom && !Client.IsRoomMaster;
        protected static bool IsRankedGameSettingLocked => AreOnlineModeSettingsLocked;

        public void UpdateSpectatePickerLayout()
        {
            SpectatePickerLayout?.Update(Client.IsSpectating, false);
        }

        private void UpdateControlsLayoutHeight()
        {
            TimeSettingsLayout?.HeightRequest = GetDoubleLineLayoutHeight();
            GameSettingsLayout.HeightRequest = GetDoubleLineLayoutHeight();
        }

        public override void EscapeKeyPressed()
        {
            if (IsInOnlineMode)
            {
                Dismiss();
            }
            else
            {
                BasePage.ClosePage();
            }
        }

        public override void OnConfigurationChanged()
        {
            UpdateControlsLayoutHeight();
            base.OnConfigurationChanged();
        }

        protected virtual void InitAdditionalLayout(IGameStartDialogPage page)
        {
            if (IsInOnlineMode)
            {
                PrivateRoomPickerLayout?.Init(ClickOnPrivateRoomButton, !Client.OnlineGameSettings.IsRoomPublic, AreOnlineModeSettingsLocked);
                PlayInTeamPickerLayout?.Init(ClickOnPlayInTeamButton, Client.OnlineGameSettings.PlayInTeam, AreOnlineModeSettingsLocked);
            }

            InitPrivateRoomAndTeamLayout();
        }

        private void InitPrivateRoomAndTeamLayout()
        {
            if(PrivateRoomAndTeamLayout != null)
            {
                if (IsInOnlineMode)
                {
                    PrivateRoomAndTeamLayout.HeightRequest = GetPrivateRoomAndTeamLayoutHeight;

                    UpdateMargin(PrivateRoomAndTeamLayout);
                }
                PrivateRoomAndTeamLayout.IsVisible = ShouldShowPrivateRoomAndTeamLayout;
            }
        }

        protected virtual bool ShouldShowPrivateRoomAndTeamLayout => IsInOnlineMode;

        protected virtual double GetPrivateRoomAndTeamLayoutHeight => PlatformTool.IsPhone ? 45 : 50;

        protected virtual void ClickOnPrivateRoomButton(object sender, EventArgs e)
        {
            PrivateRoomPickerLayout?.OnClick((View) sender);
            TryStoreAndBroadcastSettings();
        }

        protected virtual void ClickOnPlayInTeamButton(object sender, EventArgs e)
        {
            PlayInTeamPickerLayout?.OnClick((View) sender);
            TryStoreAndBroadcastSettings();
        }

        protected static void UpdateMargin(View view)
        {
            view?.Margin = PlatformTool.IsPhone ? 5 : MARGIN_BETWEEN_PICKER_LAYOUTS;
        }

        private static double GetDoubleLineLayoutHeight()
        {
            return PlatformTool.IsPhone
                ? BasePage.ScreenTool.IsLandscape()
                    ? 60 // launched in landscape on phone
                    : 85 // launched in portrait on phone
                : 75; // launched on tablet
        }

        protected virtual void ClickOnTimeSettingsPicker(object sender, EventArgs e)
        {
            if (sender == TimeSettingsPickerLayout.CustomTimeSettingsButton)
            {
                ClickOnCustomTimeSettingsButton((View) sender);
            }
            else
            {
                ClickOnPredefinedTimeSettingsButton((View) sender);
            }
        }

        protected virtual void ClickOnCustomTimeSettingsButton(View button)
        {
            ShowCustomTimeSettingsDialog();
        }

        protected virtual void ClickOnPredefinedTimeSettingsButton(View button)
        {
            TimeSettingsPickerLayout.OnClick(button);
            GameStartDialogPage?.UpdateTimerBaseTime(CurrentSelectedTimeSettings);
            TryBroadcastTimeSettingsAndChrono();
        }

        protected virtual void ClickOnGameSettingsPicker(object sender, EventArgs e)
        {
            if (sender == GameSettingsPickerLayout.CustomGameSettingsButton)
            {
                BasePage.ShowDialog(CustomGameSettingsDialog.NewInstance(BoardPage, this));
            }
            else
            {
                GameSettingsPickerLayout.OnClick((View)sender);
                TryBroadcastGameSettings();
            }
        }

        private void TryBroadcastTimeSettingsAndChrono()
        {
            if(IsInOnlineMode && Client.IsInRoom)
            {
                BroadcastTimeSettingsAndChrono();
            }
        }

        private void BroadcastTimeSettingsAndChrono()
        {
            Client.BroadcastTimeSettings(CurrentSelectedTimeSettings, CurrentChronoOptions);
        }

        protected void TryBroadcastGameSettings()
        {
            if(IsInOnlineMode && Client.IsInRoom)
            {
                Client.BroadcastGameSettings(CurrentSelectedGameSettings, CurrentSelectedIsJokerGame, CurrentSelectedOdsNum, CurrentSelectedVocLevel);
            }
        }

        protected void TryStoreAndBroadcastSettings()
        {
            if(IsInOnlineMode && Client.IsInRoom)
            {
                StoreOnlineModeSettings();
                Client.BroadcastSettings(CurrentSelectedSettings);
            }
        }

        public virtual void UpdateSelectedSettings()
        {
            if(Client.OnlineGameSettings.IsRoomPublic == IsCurrentRoomPrivate)
            {
                PrivateRoomPickerLayout?.OnClick(PrivateRoomPickerLayout.ButtonView, true);
            }
            if(Client.OnlineGameSettings.PlayInTeam != IsPlayInTeamEnabled)
            {
                PlayInTeamPickerLayout?.OnClick(PlayInTeamPickerLayout.ButtonView, true);
            }
            UpdateStartButton();
        }

        public virtual void UpdateSelectedGameSettings(GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel)
        {
            View button = GameSettingsPickerLayout.GetButtonFromGameSettings(gameSettings);
            if (button == null)
            {
                button = GameSettingsPickerLayout.CustomGameSettingsButton;
                GameSettingsPickerLayout.UpdateCustomButtonText(gameSettings);
            }
            GameSettingsPickerLayout.OnClick(button, true);

            if (isJokerGame != CurrentSelectedIsJokerGame)
            {
                JokerPickerLayout.OnClick(JokerPickerLayout.ButtonView, true);
            }

            if (odsNum != CurrentSelectedOdsNum)
            {
                LastOdsVersionPickerLayout.OnClick(LastOdsVersionPickerLayout.ButtonView, true);
            }
        }

        public virtual void UpdateSelectedTimeSettings(TimeSettings timeSettings, ChronoOptions chronoOptions)
        {
            View timeSettingsButton = GetButtonFromTimeSettings(timeSettings, chronoOptions);
            if (timeSettingsButton == null)
            {
                timeSettingsButton = TimeSettingsPickerLayout.CustomTimeSettingsButton;
                TimeSettingsPickerLayout.UpdateCustomButtonText(timeSettings);
            }

            TimeSettingsPickerLayout.OnClick(timeSettingsButton, true);
        }

        protected abstract View GetButtonFromTimeSettings(TimeSettings timeSettings, ChronoOptions chronoOptions);

        protected virtual void ClickOnJokerGamePicker(object sender, EventArgs e)
        {
            JokerPickerLayout.OnClick((View)sender);
            TryBroadcastGameSettings();
        }

        protected virtual void ClickOnLastOdsPicker(object sender, EventArgs e)
        {
            LastOdsVersionPickerLayout.OnClick((View)sender);
            UpdateStartButton();
            TryBroadcastGameSettings();
        }

        private static void ClickOnSpectateGamePicker(object sender, EventArgs e)
        {
            Client.TrySwitchSpectate(true);
        }

        public virtual void ValidateCustomGameSettings(int pulledLettersNumber, int maxPlayedLettersNumber,
            ScrabbleBonusValues scrabbleBonusValues)
        {
            TemporaryCustomGameSettings = new GameSettings(pulledLettersNumber, maxPlayedLettersNumber, scrabbleBonusValues);
            TryStoreCustomGameSettings();

            GameSettingsPickerLayout.UpdateCustomButtonText(TemporaryCustomGameSettings);

            UpdateSelectedGameSettings(TemporaryCustomGameSettings, CurrentSelectedIsJokerGame, CurrentSelectedOdsNum, CurrentSelectedVocLevel);
            TryBroadcastGameSettings();
        }

        public virtual void ValidateCustomTimeSettings(TimeSettings timeSettings, ChronoOptions chronoOptions)
        {
            TemporaryCustomTimeSettings = timeSettings;
            TemporaryCustomChronoOptions = chronoOptions;
            TryStoreCustomTimeSettingsAndChronoOptions();

            TimeSettingsPickerLayout.UpdateCustomButtonText(TemporaryCustomTimeSettings);

            UpdateSelectedTimeSettings(TemporaryCustomTimeSettings, chronoOptions);

            GameStartDialogPage.UpdateTimerBaseTime(CurrentSelectedTimeSettings);
            TryBroadcastTimeSettingsAndChrono();
        }

        public void CancelCustomGameSettings()
        {
            UpdateSelectedGameSettings(CurrentSelectedGameSettings, CurrentSelectedIsJokerGame, CurrentSelectedOdsNum, CurrentSelectedVocLevel);
        }

        public void CancelCustomTimeSettings()
        {
            UpdateSelectedTimeSettings(CurrentSelectedTimeSettings, CurrentChronoOptions);
        }

        protected void ClickOnRightImageButton()
        {
            if(ForcedGameSettings == null)
            {
                OpenGameFilePicker(this);
            }
            else
            {
                Reset(null, true);
            }
        }

        private static void OpenGameFilePicker(GameStartDialog gameStartDialog)
        {
            BasePage.ShowDialog(GameFilePickerDialog.NewInstance(BoardPage, gameStartDialog));
        }

        private static Pair<string, bool> GetGameFileInfo(string gameAbsoluteFilePath)
        {
            bool internalFileGame = IsInternalFileGame(gameAbsoluteFilePath);
            string gameFilePath = internalFileGame
                ? Path.Combine(Directory.GetParent(gameAbsoluteFilePath).Name, Path.GetFileName(gameAbsoluteFilePath))
                : gameAbsoluteFilePath;

            return new Pair<string, bool>(gameFilePath, internalFileGame);
        }

        private static bool IsInternalFileGame(string gameFilePath)
        {
            DirectoryInfo directoryInfo = Directory.GetParent(gameFilePath);
            string[] directoryNameComponents = directoryInfo.Name.Split(' ');
            if (directoryNameComponents.Length == 2)
            {
                string dayMonthName = directoryNameComponents[0];
                bool isValidDayMonthName = false;
                for (int i = 1; i <= 12; i++)
                {
                    if (dayMonthName.Equals(DateTools.GetMonthName(i)))
                    {
                        isValidDayMonthName = true;
                        break;
                    }
                }
                if (isValidDayMonthName)
                {
                    if (int.TryParse(directoryNameComponents[1], out _))
                    {
                        return Directory.GetParent(directoryInfo.FullName).FullName.Equals(BasePaths.TalreLiaGamesDirectoryPath);
                    }
                }
            }

            return false;
        }

        protected void ClickOnHelpButton()
        {
            BasePage.ShowDialog(BaseOkDialog.NewInstanceWide(BasePage,
                HelpText, "game_start_help_dialog"));
        }

        private void Reset(string gameToReplayFilePath, bool isPathRelative)
        {
            bool resetGameSettings = true;
            bool shouldUpdateUi = true;
            if (gameToReplayFilePath != null)
            {
                Pair<bool, bool> resetPair = ResetWithDrivenGame(gameToReplayFilePath, isPathRelative);
                resetGameSettings = resetPair.first;
                shouldUpdateUi = resetPair.second;
            }

            if (resetGameSettings)
            {
                ForcedGameSettings = null;
                DrivenGame = null;
            }

            if (shouldUpdateUi)
            {
                UpdateResetUi();
            }
        }

        protected virtual void UpdateResetUi()
        {
            InitMessageView(GameStartDialogPage);
            UpdateLayoutDrivenGame();
        }

        protected virtual Pair<bool, bool> ResetWithDrivenGame(string gameToReplayFilePath, bool isPathRelative)
        {
            AssertTool.ShouldNotBeCalled();
            return null;
        }

        protected virtual void UpdateLayoutDrivenGame()
        {
            OverallGameSettings currentForcedGameSettings = IsInOnlineMode
                ? new OverallGameSettings(Client.GameSettings, Client.IsJokerGame, Client.OdsNum, Client.VocLevel)
                : ForcedGameSettings;
            UpdateLayoutDrivenGame(currentForcedGameSettings);
        }

        protected virtual void UpdateLayoutDrivenGame(OverallGameSettings currentForcedGameSettings)
        {
            bool isDrivenGame = currentForcedGameSettings != null;
            GameSettings gameSettingsWithAllowedBonuses = isDrivenGame ? currentForcedGameSettings.GameSettings : CurrentSelectedGameSettings;
            bool isJokerGame = isDrivenGame ? currentForcedGameSettings.IsJokerGame : CurrentSelectedIsJokerGame;
            int odsNum = isDrivenGame ? currentForcedGameSettings.OdsNum : CurrentSelectedOdsNum;

            if (!IsInOnlineMode)
            {
                if (isDrivenGame && !ForcedGameSettings.GameSettings.Equals(TemporaryCustomGameSettings, true))
                {
                    TemporaryCustomGameSettings = gameSettingsWithAllowedBonuses;
                    GameSettingsPickerLayout.UpdateCustomButtonText(TemporaryCustomGameSettings);
                }
            }

            bool lockSettings = IsInOnlineMode ? AreOnlineModeSettingsLocked : isDrivenGame;

            GameSettingsPickerLayout.Update(gameSettingsWithAllowedBonuses, TemporaryCustomGameSettings, lockSettings);
            JokerPickerLayout.Update(isJokerGame, lockSettings);
            LastOdsVersionPickerLayout.Update(odsNum == 9, lockSettings);
        }

        protected string GetBestScoreTextDrivenGame(TrainingContainer trainingContainer, GameScoreContainer bestScoreItem, GameScoreContainer secondaryScoreItem)
        {
            if (bestScoreItem == null)
            {
                return "Aucun record établi sur cette partie"+InModeText+".";
            }

            string chronoMessage = bestScoreItem.DuplicateTimeSettings.IsChronoEnabled ? " en mode de temps //" + bestScoreItem.DuplicateTimeSettings.DisplayName.Replace(".", "") + "//" : " //sans chrono//";
            return "Meilleur "+GetBestScoreUnit(trainingContainer).ToLower()+" sur cette partie : //"+bestScoreItem.DrivenGameScore+"//"
                +GetFirstAdditionalDrivenGameBestScoreText(bestScoreItem)
                +chronoMessage
                +GetSecondAdditionalDrivenGameBestScoreTest(bestScoreItem, secondaryScoreItem)
                +".";
        }

        protected virtual string GetFirstAdditionalDrivenGameBestScoreText(GameScoreContainer bestScoreItem)
        {
            return "";
        }

        private string GetSecondAdditionalDrivenGameBestScoreTest(GameScoreContainer bestScoreItem, GameScoreContainer secondaryScoreItem)
        {
            if (!CurrentSelectedTimeSettings.Equals(bestScoreItem.DuplicateTimeSettings, false))
            {
                AssertTool.AssertNotNull(DrivenGame);
                string timeModeText = GetTimeModeText(CurrentSelectedTimeSettings);

                return secondaryScoreItem != null ? " (//"+GetSpecificScoreText(secondaryScoreItem)+"// "+timeModeText+")" : " (pas de record " + timeModeText+")";
            }

            return "";
        }

        protected abstract string GetSpecificScoreText(GameScoreContainer scoreItem);

        protected abstract void TryStartGame();

        protected virtual bool ShouldShowOdsHint() => CurrentSelectedOdsNum < 9;

        /// <summary>
        /// True when no maintenance message stands in the way (one is shown if displayDialog); none
        /// by default.
        /// </summary>
        protected virtual bool TryDisplayMaintenanceMessage(bool displayDialog) => true;

        protected virtual void PositiveButtonAction()
        {
            if (!TryDisplayMaintenanceMessage(true)) return;
            if (IsCreatingRoom)
            {
                if(ShouldShowOdsHint())
                {
                    TryShowPlayWithLastOdsDialogHint(() =>
                    {
                        CreateRoomAction();
                    });
                }
                else
                {
                    CreateRoomAction();
                }
            }
            else
            {
                if (ShouldShowOdsHint() && DrivenGame == null)
                {
                    TryShowPlayWithLastOdsDialogHint(() =>
                    {
                        TryDoStartGameAction(() =>
                        {
                            TryStartGame();
                        });
                    });
                }
                else
                {
                    TryDoStartGameAction(() =>
                    {
                        TryStartGame();
                    });
                }
            }
        }

        private void TryDoStartGameAction(Action action)
        {
            if (TryValidate())
            {
                if(IsInOnlineMode && Client.PlayInTeam && !Client.IsInTeam && !Client.AreTeamsValid && !Client.IsSpectating)
                {
                    BaseDialog.BasePage.AskChooseTeam();
                    return;
                }

                if (!CanStartGame(out string errorMessage))
                {
                    BaseDialog.BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage, errorMessage,
                        "start_game_error_message_dialog", true));
                }
                else
                {
                    action();
                }
            }
        }

        protected virtual bool CanStartGame(out string errorMessage)
        {
            errorMessage = null;

            if (IsInOnlineMode && Client.IsSpectating)
            {
                errorMessage = "Vous êtes spectateur et devez attendre que tous les joueurs soient prêts pour que la partie commence.";
            }
            else
            {
                if (IsInOnlineMode && !Client.CanStartGameAdditionalCheck(out string gameAdditionalCheckErrorMessage))
                {
                    errorMessage = gameAdditionalCheckErrorMessage;
                }
                else if(IsInOnlineMode && Client.PlayInTeam && !Client.IsInTeam && !Client.AreTeamsValid && !Client.IsSpectating)
                {
                    errorMessage = "Vous n'êtes dans aucune équipe.";
                }
                else if (IsInOnlineMode && Client.PlayInTeam && !Client.AreTeamsValid)
                {
                    errorMessage = "Tous les joueurs doivent être dans une équipe et chaque équipe doit être composée d'au moins un joueur.";
                }
                else if (DrivenGame != null && !DrivenGame.IsValid)
                {
                    errorMessage = "La partie à jouer n'est pas valide.";
                }
            }

            return errorMessage == null;
        }

        protected virtual void StoreOnlineModeSettings()
        {
            StoreBooleanInPrefs("stored_is_room_public_key", !IsCurrentRoomPrivate);
            StoreBooleanInPrefs("stored_play_in_team_key", IsPlayInTeamEnabled);
        }

        protected virtual void CreateRoomAction()
        {
            StoreOnlineModeSettings();
            AskCreateRoom();
            Dismiss();
        }

        protected virtual void AskCreateRoom()
        {
            Client.AskCreateRoom(null, CurrentSelectedGameSettings, CurrentSelectedIsJokerGame, CurrentSelectedTimeSettings, CurrentChronoOptions,
                CurrentSelectedOdsNum, CurrentSelectedVocLevel, CurrentSelectedSettings, PlayersToInvite);
        }

        private static void TryShowPlayWithLastOdsDialogHint(Action okAction)
        {
            var messageToDisplay = "Le //nouveau dictionnaire officiel (ODS " + 9 + ")//, dont les nouveaux mots ont été intégrés dans " + TalreLia.tools.PlatformDependant.AppName + ", est disponible. Il est fortement conseillé de l'utiliser, en cochant la case 'ODS " + 9 + "'.";

            BaseAskDialog playWithOdsDialog = SimpleAskDialog.NewInstance(BasePage, messageToDisplay,
                "play_with_new_ods_explanation_dialog", true);
            playWithOdsDialog.SetButton(ButtonType.NEGATIVE, "Retour");
            playWithOdsDialog.SetButton(ButtonType.POSITIVE, "Jouer sans l'ODS " + 9, okAction);

            BasePage.ShowDialog(playWithOdsDialog);
        }

        protected virtual bool TryValidate()
        {
            return true;
        }

        /// <summary>
        /// Whether the game is played against the clock (Classic's delayed games are not).
        /// </summary>
        protected virtual bool UseChrono => true;

        protected static IClient Client => BasePage.Client;

        public virtual void StartGame<Gc, Ts>()
            where Gc : GameContainer<Ts>
            where Ts : TimeSettings
        {
            Dismiss();
            BeginGame<Gc, Ts>();
        }

        private void BeginGame<Gc, Ts>()
            where Gc : GameContainer<Ts>
            where Ts : TimeSettings
        {
            if (DrivenGame != null && UserManuallyReplayedGame)
            {
                StoreBooleanInPrefs("CAN_CONDENSE_REPLAY_GAME_TEXT_KEY", true);
            }

            BoardPage.BeginGameFromStartDialog(DrivenGame, CurrentTrainingContainer<Gc, Ts>(), CurrentChronoOptions);
        }

        protected abstract Gc CurrentTrainingContainer<Gc, Ts>()
            where Gc : GameContainer<Ts>
            where Ts : TimeSettings;

        private void TryStoreCustomTimeSettingsAndChronoOptions()
        {
            GameStartDialogPage.StoreCustomTimeSettingsInPrefs(TemporaryCustomTimeSettings);
            GameStartDialogPage.StoreCustomChronoOptionsInPrefs(TemporaryCustomChronoOptions);
        }

        private void TryStoreCustomGameSettings()
        {
            GameStartDialogPage.StoreCustomGameSettingsInPrefs(TemporaryCustomGameSettings);
        }

        public void GameFilePicked(string gameFilePath)
        {
            Pair<string, bool> fileInfo = GetGameFileInfo(gameFilePath);
            Reset(fileInfo.first, fileInfo.second);
            UserManuallyReplayedGame = true;
        }

        protected virtual string GetBestScoreText<Tc>(GameScoreContainer gameScoreContainer, Tc trainingContainer)
            where Tc : TrainingContainer
        {
            AssertTool.AssertIsTrue(!IsPlayingDrivenGame);
            AssertTool.AssertNotNull(trainingContainer.IsJokerGame);

            GameSettings currentGameSettings = trainingContainer.GameSettings;
            bool currentIsJokerGame = trainingContainer.IsJokerGame.Value;

            DuplicateTimeSettings timeSettings = trainingContainer.TimeSettings;

            string chronoMessage;

            string timeModeText = GetTimeModeText(timeSettings);

            string bonusesText = "";
            bool allowsBonuses = currentGameSettings.IsNormalGame;
            if (!allowsBonuses || currentIsJokerGame)
            {
                string space = !allowsBonuses && currentIsJokerGame ? " " : "";
                bonusesText += " (//" + (!allowsBonuses ? currentGameSettings.GetDisplayName(false, false) : "") + space + (currentIsJokerGame ? "Joker" : "") + "//)";
            }

            float bestScore = gameScoreContainer != null ? gameScoreContainer.SpecificScore : 0;
            if (bestScore > 0)
            {
                string bestScoreText = FormatBestScore<Tc>(bestScore, trainingContainer);

                chronoMessage = GetBestScoreUnit(trainingContainer)+" à battre "+timeModeText + bonusesText+" : //" + bestScoreText + "//";
            }
            else
            {
                chronoMessage = "Aucun record établi "+timeModeText + bonusesText+".";
            }

            return chronoMessage;
        }

        protected virtual string GetTimeModeText(TimeSettings timeSettings)
        {
            return timeSettings.IsChronoEnabled ? "en mode //" + timeSettings.DisplayName.Replace(".", "") + "//" : "//sans chrono//";
        }

        protected virtual string GetBestScoreUnit<Tc>(Tc toppingContainer) where Tc : TrainingContainer => "Score";

        protected abstract string FormatBestScore<Tc>(float bestScore, Tc trainingContainer) where Tc : TrainingContainer;

        public void UpdateBattleGameOutdated()
        {
            Reset(null, true);
            UpdateStartButton();
        }

        public void UpdateStartButton()
        {
            UpdateButtonText(ButtonType.POSITIVE, OkButtonText);
            UpdatePreventButtonClickInfo(ButtonType.POSITIVE, ShouldPreventClickOkButtonAgain);
        }

        protected abstract TimeSettingsPickerLayout TimeSettingsPickerLayout { get; }
        protected abstract GameSettingsPickerLayout GameSettingsPickerLayout { get; }
        protected abstract JokerGamePickerLayout JokerPickerLayout { get; }
        protected abstract LastOdsVersionPickerLayout LastOdsVersionPickerLayout { get; }
        protected abstract SpectatePickerLayout SpectatePickerLayout { get; }

        protected abstract HorizontalStackLayout GameSettingsLayout { get; }
        protected abstract HorizontalStackLayout TimeSettingsLayout { get; }
        protected abstract HorizontalStackLayout OdsAndJokerLayout { get; }
        protected abstract HorizontalStackLayout PrivateRoomAndTeamLayout { get; }

        protected abstract PrivateRoomPickerLayout PrivateRoomPickerLayout { get; }
        protected abstract PlayInTeamPickerLayout PlayInTeamPickerLayout { get; }
        protected abstract CustomSpannableLabel BestScoreLabel { get; }
        protected abstract CustomImageGridButton RightImageButton { get; }
        protected abstract Grid TopMessageLayout { get; }
    }
}
