/*
 * Drives the start-of-game settings dialog for the classic game, adding classic options to the
 * shared GameStartDialog: ranked play, the extra minute, the contest mode, dictionary consulting,
 * instant play, starting player and a typed custom time. Base initialization calls the overridden
 * Init hooks, which fill each picker from the ClassicClient's current settings and lock it when
 * settings may not be changed. Clicks go back into the pickers, then are stored and broadcast. On
 * phones, Init moves the picker views into dedicated mobile containers. When the dialog is
 * confirmed, CurrentSelectedSettings packs the picker states into ClassicDgSettings for delayed
 * games or ClassicSettings otherwise, and the same split decides which preference keys
 * StoreOnlineModeSettings writes.
 */
using Classic.connection;
using Classic.game;
using Classic.uiutils.gamestartdialog;
using Classic.utils;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.uiutils.GameStartDialog;
using TalreLia.utils;
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using static TalreLia.dialogs.BaseDialog;
using static TalreLia.dialogs.GameStartDialog;
using static TalreLia.pages.TrainingPage;

namespace Classic.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public abstract partial class ClassicGameStartDialog : GameStartDialog
    {
        /// <summary>
        /// Hides the base member with a cast view of the shared client, so it throws
        /// InvalidCastException if the client is not a ClassicClient.
        /// </summary>
        protected static new ClassicClient ClassicClient => (ClassicClient)Client;

        /// <summary>
        /// These readers fall back to false, 0 or null when a picker layout is absent, so stored
        /// preferences and built settings then carry those defaults.
        /// </summary>
        private bool IsCurrentAdditionalMinuteEnabled => AdditionalMinutePickerLayout?.IsAdditionalMinuteEnabled ?? default;
        private int CurrentAdditionalMinutePenaltyPoints => AdditionalMinutePickerLayout?.CurrentPenaltyPoints ?? default;
        private bool IsCurrentContestManual => ContestPickerLayout?.IsContestManual ?? default;
        private int CurrentContestPenaltyPoints => ContestPickerLayout?.CurrentPenaltyPoints ?? default;
        protected bool CurrentCanConsultDictionary => CanConsultDicPickerLayout.IsOverallChecked;
        private bool CurrentInstantPlay => InstantPlayPickerLayout?.IsOverallChecked ?? default;
        private string CurrentStartingPlayerId => StartingPlayerPickerLayout?.StartingPlayerId;
        protected bool CurrentIsRanked => RankedGamePickerLayout.IsOverallChecked;

        protected abstract ClassicTimeSettingsPickerLayout ClassicTimeSettingsPickerLayout { get; }
        protected abstract RankedGamePickerLayout RankedGamePickerLayout { get; }
        protected abstract CustomStackLayout AdditionalMinuteAndContestLayout { get; }
        protected abstract AdditionalMinutePickerLayout AdditionalMinutePickerLayout { get; }
        protected abstract ContestPickerLayout ContestPickerLayout { get; }
        protected abstract CanConsultDicPickerLayout CanConsultDicPickerLayout { get; }
        protected abstract InstantPlayPickerLayout InstantPlayPickerLayout { get; }
        protected abstract StartingPlayerPickerLayout StartingPlayerPickerLayout { get; }
        protected abstract CustomImageButton AboutIcon { get; }
        protected abstract ScrollView MainScrollView { get; }
        protected abstract CustomLabel MobileGameSettingsTitle { get; }
        protected abstract CustomLabel MobileTimeSettingsTitle { get; }
        protected abstract CustomStackLayout MobileRankedLayout { get; }
        protected abstract CustomStackLayout MobileJokerLayout { get; }
        protected abstract CustomStackLayout MobileAdditionalSettings { get; }
        protected abstract CustomStackLayout MobileStartingPlayerLayout { get; }
        protected abstract CustomStackLayout MobileOdsLayout { get; }
        protected abstract CustomStackLayout MobilePrivateRoomLayout { get; }
        protected abstract CustomStackLayout MobileInstantPlayLayout { get; }
        protected abstract CustomStackLayout MobilePlayInTeamLayout { get; }
        protected abstract CustomStackLayout MobileAdditionalMinuteLayout { get; }
        protected abstract CustomStackLayout MobileContestLayout { get; }
        protected abstract CustomStackLayout MobileCanConsultDicLayout { get; }


        /// <summary>
        /// The base constructor receives null as its second argument; InitializeComponent then
        /// loads the compiled XAML that the abstract layout properties expose.
        /// </summary>
        protected ClassicGameStartDialog(int botLevel, IClient client, bool isDelayedGame, string dialogId, string title, params IOnlinePlayer[] playersToInvite) : base(title, null, dialogId, botLevel, client, isDelayedGame, playersToInvite)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Phones get a full-screen dialog, other platforms a mid-wide one.
        /// </summary>
        protected override DialogManager.DialogWidth DialogWidth => PlatformTool.IsMobile ? DialogManager.DialogWidth.FULL_SCREEN : DialogManager.DialogWidth.MID_WIDE;
        /// <summary>
        /// Delayed games label the confirm button with the French word for play instead of the base
        /// text.
        /// </summary>
        protected override string GetReadyText => IsDelayedGame ? "Jouer" : base.GetReadyText;
        protected override int DisplayedTimeModeValuesNumber => ClassicTimeSettingsPickerLayout.DisplayedTimeModeValues.Length;

        /// <summary>
        /// base.Init runs first so the picker layouts exist before their mobile containers are
        /// shown and the pickers are moved into them.
        /// </summary>
        protected override void Init(TalreLia.pages.BasePage basePage = null)
        {
            base.Init();
            MobileRankedLayout.IsVisible = PlatformTool.IsMobile;
            MobileJokerLayout.IsVisible = PlatformTool.IsMobile;
            MobileAdditionalSettings.IsVisible = PlatformTool.IsMobile;
            // The section titles above the game and time pickers are the phone layout's (the base
            // dialog of the older generation showed them only there).
            MobileGameSettingsTitle?.IsVisible = PlatformTool.IsMobile;
            MobileTimeSettingsTitle?.IsVisible = PlatformTool.IsMobile;

            if (PlatformTool.IsMobile)
            {
                MobileFullScreenBaseAskDialog.MakeDialogMobileFullScreen(MainDialogLayout, MainScrollView);
                AboutIcon.ImageSourceName = "mobile_about_icon";
                AboutIcon.WidthRequest = 30;
                InitMobilePickerLayouts();
            }
        }

        /// <summary>
        /// Buttons are never stacked vertically on phones, whatever the base decides.
        /// </summary>
        protected override bool AreButtonsVertical => !PlatformTool.IsMobile && base.AreButtonsVertical;

        public override double PositiveButtonWidthScale => PlatformTool.IsMobile ? 1.5d : base.PositiveButtonWidthScale;

        /// <summary>
        /// Each picker view is reparented into its mobile slot before visibility is decided, so
        /// hiding a slot hides its picker too. Ranked shows only online, joker and team play always
        /// stay hidden, and the private room slot shows only online.
        /// </summary>
        private void InitMobilePickerLayouts()
        {
            InitMobilePickerLayout(MobileRankedLayout, RankedGamePickerLayout);
            InitMobilePickerLayout(MobileJokerLayout, JokerPickerLayout);
            InitMobilePickerLayout(MobileStartingPlayerLayout, StartingPlayerPickerLayout);
            InitMobilePickerLayout(MobileOdsLayout, LastOdsVersionPickerLayout);

            InitMobilePickerLayout(MobilePrivateRoomLayout, PrivateRoomPickerLayout);
            InitMobilePickerLayout(MobileInstantPlayLayout, InstantPlayPickerLayout);
            InitMobilePickerLayout(MobilePlayInTeamLayout, PlayInTeamPickerLayout);

            InitMobilePickerLayout(MobileAdditionalMinuteLayout, AdditionalMinutePickerLayout);
            InitMobilePickerLayout(MobileContestLayout, ContestPickerLayout);
            InitMobilePickerLayout(MobileCanConsultDicLayout, CanConsultDicPickerLayout);

            MobileRankedLayout.IsVisible = !Client.IsLocal;
            MobileJokerLayout.IsVisible = false;

            if (MobileStartingPlayerLayout != null)
            {
                MobileStartingPlayerLayout.IsVisible = ShouldDisplayStartingPlayerLayout;
            }

            if (MobilePrivateRoomLayout != null)
            {
                MobilePrivateRoomLayout.IsVisible = !Client.IsLocal;
            }

            if (MobilePlayInTeamLayout != null)
            {
                MobilePlayInTeamLayout.IsVisible = false;
            }
        }

        /// <summary>
        /// With a null mobile slot nothing happens and the picker stays in its desktop place.
        /// Otherwise the picker fills a 45-high row with its margin cleared.
        /// </summary>
        private static void InitMobilePickerLayout(CustomStackLayout mobileLayout, View pickerLayout)
        {
            if (mobileLayout != null)
            {
                mobileLayout.Children.Add(pickerLayout);
                mobileLayout.HeightRequest = 45;
                pickerLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                pickerLayout.Margin = 0;
            }
        }

        protected override double TitleFontSize => PlatformTool.IsMobile ? 21 : base.TitleFontSize;

        /// <summary>
        /// Best scores are shown as a percentage with one decimal.
        /// </summary>
        protected override string FormatBestScore<Tc>(float bestScore, Tc trainingContainer) => FormatFloatToPercent(bestScore, 1);

        protected override string GetSpecificScoreText(GameScoreContainer scoreItem)
        {
            // Asserts a driven game exists before formatting the score percent with one decimal.
            AssertTool.AssertNotNull(DrivenGame);
            return FormatFloatToPercent(scoreItem.Percent, 1);
        }

        /// <summary>
        /// Builds the training container from the current game, joker, time and dictionary picks;
        /// the "as" cast yields null if Gc is not a ClassicContainer base.
        /// </summary>
        protected override Gc CurrentTrainingContainer<Gc, Ts>() => new ClassicContainer(CurrentSelectedGameSettings, CurrentSelectedIsJokerGame, (ClassicTimeSettings)CurrentSelectedTimeSettings, CurrentSelectedOdsNum) as Gc;

        protected override void PositiveButtonAction()
        {
            // Unfocusing first lets the desktop unfocus callback, ValidateEnteredTime, apply a
            // typed custom time before the base confirm action reads the settings.
            TryUnfocusCustomTimeButtonEntry();
            base.PositiveButtonAction();
        }

        /// <summary>
        /// On top of the base rule, the dictionary hint shows in training, or online only when the
        /// opponent is not a bot.
        /// </summary>
        protected override bool ShouldShowOdsHint() => base.ShouldShowOdsHint() && (Client.IsLocal || !ClassicClient.IsAgainstBot);

        /// <summary>
        /// The base asks whether maintenance stands in the way; BasePage's check answers whether
        /// the action may go on.
        /// </summary>
        protected override bool TryDisplayMaintenanceMessage(bool displayDialog) => TalreLia.pages.BasePage.TryDisplayMaintenanceMessage(CurrentIsRanked, TalreLia.pages.BasePage.GlobalMatchAction.NextMatch, IsDelayedGame, displayDialog);

        /// <summary>
        /// Same unfocus step as confirming, so a half-typed time is validated before the dialog is
        /// dismissed.
        /// </summary>
        protected override void NegativeButtonAction()
        {
            TryUnfocusCustomTimeButtonEntry();
            base.NegativeButtonAction();
        }

        /// <summary>
        /// The time picker entry is touched only when a chrono is used; focus is removed from the
        /// page in every case.
        /// </summary>
        private void TryUnfocusCustomTimeButtonEntry()
        {
            if (UseChrono)
            {
                ClassicTimeSettingsPickerLayout.UnfocusCustomTimeButtonEntry();
            }

            BasePage.RemoveFocus();
        }

        /// <summary>
        /// The room is asked for with the chosen bot and as a delayed game or not.
        /// </summary>
        protected override void AskCreateRoom()
        {
            // The first argument is passed as null; the bot level and the delayed flag come from
            // the constructor.
            ClassicClient.AskCreateRoom(null, CurrentSelectedGameSettings, CurrentSelectedIsJokerGame, CurrentSelectedTimeSettings, CurrentChronoOptions,
                CurrentSelectedOdsNum, CurrentSelectedVocLevel, CurrentSelectedSettings, PlayersToInvite, BotLevel, IsDelayedGame);
        }

        /// <summary>
        /// Delayed games keep only dictionary and ranked choices under their own keys; live games
        /// also store the extra minute, contest and instant play choices, so the two modes remember
        /// separate preferences.
        /// </summary>
        protected override void StoreOnlineModeSettings()
        {
            base.StoreOnlineModeSettings();
            if (IsDelayedGame)
            {
                PreferencesHelper.StoreBooleanInPrefs("stored_classic_dg_settings_can_consult_dictionary_key", CurrentCanConsultDictionary);
                PreferencesHelper.StoreBooleanInPrefs("stored_classic_dg_settings_is_ranked_key", CurrentIsRanked);
            }
            else
            {
                PreferencesHelper.StoreBooleanInPrefs("stored_classic_settings_additional_minute_enabled_key", IsCurrentAdditionalMinuteEnabled);
                PreferencesHelper.StoreIntInPrefs("stored_classic_settings_additional_minute_penalty_points_key", CurrentAdditionalMinutePenaltyPoints);
                PreferencesHelper.StoreBooleanInPrefs("stored_classic_settings_is_contest_manual_key", IsCurrentContestManual);
                PreferencesHelper.StoreIntInPrefs("stored_classic_settings_contest_penalty_points_key", CurrentContestPenaltyPoints);
                PreferencesHelper.StoreBooleanInPrefs("stored_classic_settings_can_consult_dictionary_key", CurrentCanConsultDictionary);
                PreferencesHelper.StoreBooleanInPrefs("stored_classic_settings_is_ranked_key", CurrentIsRanked);
                PreferencesHelper.StoreBooleanInPrefs("stored_classic_settings_instant_play_key", CurrentInstantPlay);
            }
        }

        /// <summary>
        /// Without a chrono the whole time section is hidden. With one, desktop registers
        /// ValidateEnteredTime as the custom entry's unfocus callback, and the entry is enabled
        /// only for whoever may change settings.
        /// </summary>
        protected override void InitTimeSettingsPickerLayout(IGameStartDialogPage page)
        {
            if (!UseChrono)
            {
                if (TimeSettingsLayout != null)
                {
                    TimeSettingsLayout.IsVisible = false;
                }
            }
            else
            {
                base.InitTimeSettingsPickerLayout(page);
                if (!PlatformTool.IsMobile)
                {
                    ClassicTimeSettingsPickerLayout?.SetCustomTimeEntryUnfocusCallback(ValidateEnteredTime);
                }
                UpdateCustomTimeEntryEnablation();
            }
        }

        /// <summary>
        /// Base extras are built first, then the ranked picker, then the classic pickers.
        /// </summary>
        protected override void InitAdditionalLayout(IGameStartDialogPage page)
        {
            base.InitAdditionalLayout(page);
            InitRankedGameButton();
            InitClassicAdditionalLayout();
        }

        protected override bool ShouldShowPrivateRoomAndTeamLayout => !IsDelayedGame;

        /// <summary>
        /// Tiny screens get a 60-high private room row, others 75.
        /// </summary>
        protected override double GetPrivateRoomAndTeamLayoutHeight => TalreLia.pages.BasePage.ScreenTool.IsTinyScreen() ? 60 : 75;

        protected override void ClickOnPrivateRoomButton(object sender, EventArgs e)
        {
            TryUnfocusCustomTimeButtonEntry();
            base.ClickOnPrivateRoomButton(sender, e);
        }

        /// <summary>
        /// Shows an information dialog in place of the base behaviour, so team play is never
        /// toggled here.
        /// </summary>
        protected override void ClickOnPlayInTeamButton(object sender, EventArgs e)
        {
            TryUnfocusCustomTimeButtonEntry();
            BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage, "Il n'est pas encore possible de jouer des parties en équipe dans ClassiJeu.", "cant_play_team_games_dialog", true));
        }

        protected override void ApplyFontSize(double titleFontSize, double subtitleFontSize)
        {
            base.ApplyFontSize(titleFontSize, subtitleFontSize);
            RankedGamePickerLayout.ApplyFontSize(titleFontSize, subtitleFontSize);
            StartingPlayerPickerLayout?.ApplyFontSize(titleFontSize, subtitleFontSize);
            AdditionalMinutePickerLayout?.ApplyFontSize(titleFontSize, subtitleFontSize);
            ContestPickerLayout?.ApplyFontSize(titleFontSize, subtitleFontSize);
            CanConsultDicPickerLayout.ApplyFontSize(titleFontSize, subtitleFontSize);
            InstantPlayPickerLayout?.ApplyFontSize(titleFontSize, subtitleFontSize);
        }

        /// <summary>
        /// The extra minute, contest and dictionary pickers share the content width in thirds, e.g.
        /// 400 wide with 20 padding gives (400 - 40) / 3 = 120 per button. Font sizes are threaded
        /// through each call so every picker can adjust the pair the next one gets.
        /// </summary>
        protected override Pair<double, double> UpdatePickerButtonsSize(double availableWidth)
        {
            Pair<double, double> fontSizes = base.UpdatePickerButtonsSize(availableWidth);
            int pickerLayoutsButtonsWidth = (int)((availableWidth - 2 * LayoutTool.DialogContentPadding.Left) / 3);
            if (AdditionalMinutePickerLayout != null)
            {
                fontSizes = UpdateButtonsSize(AdditionalMinutePickerLayout, pickerLayoutsButtonsWidth, fontSizes);
            }
            if (ContestPickerLayout != null)
            {
                fontSizes = UpdateButtonsSize(ContestPickerLayout, pickerLayoutsButtonsWidth, fontSizes);
            }
            if (CanConsultDicPickerLayout != null)
            {
                fontSizes = UpdateButtonsSize(CanConsultDicPickerLayout, pickerLayoutsButtonsWidth, fontSizes);
            }

            // The ranked picker is sized by the ODS and joker button count, 3 here, so it matches
            // the thirds above.
            int buttonsNumber = GetOdsAndJokerLayoutButtonsNumber;
            int buttonsWidth = (int)((availableWidth - 2 * LayoutTool.DialogContentPadding.Left) / buttonsNumber);
            fontSizes = UpdateButtonsSize(RankedGamePickerLayout, buttonsWidth, fontSizes);
            return fontSizes;
        }

        protected override int GetOdsAndJokerLayoutButtonsNumber => 3;

        /// <summary>
        /// The starting player and instant play buttons take the same width as the private room and
        /// team buttons, chaining the font sizes.
        /// </summary>
        protected override Pair<double, double> UpdatePrivateRoomAndTeamLayoutButtonsWidth(int buttonsWidth, Pair<double, double> fontSizes)
        {
            base.UpdatePrivateRoomAndTeamLayoutButtonsWidth(buttonsWidth, fontSizes);
            if (StartingPlayerPickerLayout != null)
            {
                fontSizes = GameStartDialog.UpdateButtonsSize(StartingPlayerPickerLayout, buttonsWidth, fontSizes);
            }
            if (InstantPlayPickerLayout != null)
            {
                fontSizes = GameStartDialog.UpdateButtonsSize(InstantPlayPickerLayout, buttonsWidth, fontSizes);
            }
            return fontSizes;
        }

        /// <summary>
        /// When joining rather than creating a room, the row holds three buttons.
        /// </summary>
        protected override int GetPrivateRoomAndTeamLayoutButtonsNumber => IsCreatingRoom ? base.GetPrivateRoomAndTeamLayoutButtonsNumber : 3;

        /// <summary>
        /// Online only. Ranked is enabled outside debug when online and either joining a bot room
        /// or already ranked; e.g. joining a bot room outside debug makes it enabled and locked. It
        /// is also locked when ranked is locked by the base or in training.
        /// </summary>
        private void InitRankedGameButton()
        {
            if (TalreLia.pages.BasePage.IsInOnlineMode)
            {
                bool buttonEnabled = !TalreLia.pages.BasePage.Connector.IsDebug && (!Client.IsLocal && ((!IsCreatingRoom && ClassicClient.IsAgainstBot) || ClassicClient.Settings.IsRanked));
                bool areButtonsLocked = (!IsCreatingRoom && ClassicClient.IsAgainstBot && !TalreLia.pages.BasePage.Connector.IsDebug) || IsRankedGameSettingLocked || Client.IsLocal;
                RankedGamePickerLayout.Init(ClickOnRankedGameButton, buttonEnabled, areButtonsLocked);
            }
        }

        /// <summary>
        /// Runs only in online mode; offline the classic pickers keep their XAML defaults. Margins
        /// of the extra minute and contest row are updated after its visibility is set.
        /// </summary>
        private void InitClassicAdditionalLayout()
        {
            if (TalreLia.pages.BasePage.IsInOnlineMode)
            {
                InitStartingPlayerPickerLayout();
                InitAdditionalMinuteAndContestLayout();
                CanConsultDicPickerLayout.Init(ClickOnConsultDictionaryButton, ClassicClient.Settings.CanConsultDictionary, AreOnlineModeSettingsLocked);
                InitInstantPlayPickerLayout();
                UpdateMargin(AdditionalMinuteAndContestLayout);
            }
        }

        /// <summary>
        /// Delayed games force the extra minute off, the contest not manual and both penalties to
        /// 0, whatever the client settings hold. The shared desktop row is hidden on phones because
        /// its pickers were moved into mobile slots.
        /// </summary>
        private void InitAdditionalMinuteAndContestLayout()
        {
            bool isAdditionalMinuteEnabled = !IsDelayedGame && ClassicClient.ClassicSettings.IsAdditionalMinuteEnabled;
            bool isContestManual = !IsDelayedGame && ClassicClient.ClassicSettings.IsContestManual;
            int additionalMinutePenaltyPoints = !IsDelayedGame ? ClassicClient.ClassicSettings.AdditionalMinutePenaltyPoints : 0;
            int contestPenaltyPoints = !IsDelayedGame ? ClassicClient.ClassicSettings.ContestPenaltyPoints : 0;

            AdditionalMinutePickerLayout?.Init(ClickOnAdditionalMinuteButton, isAdditionalMinuteEnabled, additionalMinutePenaltyPoints, AreOnlineModeSettingsLocked);
            ContestPickerLayout?.Init(ClickOnContestButton, isContestManual, contestPenaltyPoints, AreOnlineModeSettingsLocked);
            if (AdditionalMinuteAndContestLayout != null)
            {
                AdditionalMinuteAndContestLayout.IsVisible = !IsDelayedGame && !PlatformTool.IsMobile;
            }

            if (ContestPickerLayout != null)
            {
                ContestPickerLayout.IsVisible = !IsDelayedGame;
            }

            if (MobileContestLayout != null)
            {
                MobileContestLayout.IsVisible = !IsDelayedGame;
            }

            if (!IsDelayedGame && AdditionalMinuteAndContestLayout != null)
            {
                // Same 60 or 75 height rule as the private room row.
                AdditionalMinuteAndContestLayout.HeightRequest = TalreLia.pages.BasePage.ScreenTool.IsTinyScreen() ? 60 : 75;
            }
        }

        /// <summary>
        /// The picker is always initialized from the client's starting player id, then hidden when
        /// it should not be displayed.
        /// </summary>
        private void InitStartingPlayerPickerLayout()
        {
            StartingPlayerPickerLayout?.Init(ClickOnStartingPlayerButton, ClassicClient.StartingPlayerId, AreOnlineModeSettingsLocked);
            if (StartingPlayerPickerLayout != null && !ShouldDisplayStartingPlayerLayout)
            {
                StartingPlayerPickerLayout.IsVisible = false;
            }
        }

        /// <summary>
        /// Shown only when joining a room, in training or against humans, and not for delayed
        /// games.
        /// </summary>
        protected bool ShouldDisplayStartingPlayerLayout => !IsCreatingRoom && (Client.IsLocal || !Client.IsAgainstBot) && !IsDelayedGame;

        /// <summary>
        /// Instant play starts off whenever it is hidden, is locked while spectating, and both its
        /// desktop and mobile views are hidden together.
        /// </summary>
        private void InitInstantPlayPickerLayout()
        {
            bool hideInstantPlay = HideInstantPlay;
            bool isInstantPlayEnabled = !hideInstantPlay && ClassicClient.IsInstantPlay;
            bool areInstantPlayButtonsLocked = ClassicClient.IsSpectating;

            InstantPlayPickerLayout?.Init(ClickOnInstantPlayButton, isInstantPlayEnabled, areInstantPlayButtonsLocked);
            if (hideInstantPlay)
            {
                if (InstantPlayPickerLayout != null)
                {
                    InstantPlayPickerLayout.IsVisible = false;
                }
                if (MobileInstantPlayLayout != null)
                {
                    MobileInstantPlayLayout.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// True online against human players; training and bot games keep the option.
        /// </summary>
        protected static bool HideInstantPlay => !ClassicClient.IsLocal && !ClassicClient.IsAgainstBot;

        /// <summary>
        /// ValidateAdditionalMinuteSetting applies a chosen value to the picker and then stores and
        /// broadcasts it.
        /// </summary>
        private void ClickOnAdditionalMinuteButton(object sender, EventArgs e)
        {
            TryUnfocusCustomTimeButtonEntry();
            BasePage.ShowDialog(AdditionalMinuteOptionDialog.NewInstance(this, IsCurrentAdditionalMinuteEnabled, CurrentAdditionalMinutePenaltyPoints == -10));
        }
        /// <summary>
        /// In training the contest mode cannot be changed, so an information dialog replaces the
        /// options dialog.
        /// </summary>
        private void ClickOnContestButton(object sender, EventArgs e)
        {
            TryUnfocusCustomTimeButtonEntry();
            if (ClassicClient.IsLocal)
            {
                BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage, "Le mode de contestation ne peut pas être modifié en entraînement.", "contest_mode_cant_be_modified_dialog", true));
            }
            else
            {
                BasePage.ShowDialog(ContestOptionDialog.NewInstance(this, IsCurrentContestManual, CurrentContestPenaltyPoints == -5));
            }
        }
        /// <summary>
        /// These three toggles flip their picker from the clicked view with false as the second
        /// argument, then store and broadcast the result.
        /// </summary>
        private void ClickOnConsultDictionaryButton(object sender, EventArgs e)
        {
            CanConsultDicPickerLayout.OnClick((View)sender, false);
            TryStoreAndBroadcastSettings();
        }
        private void ClickOnInstantPlayButton(object sender, EventArgs e)
        {
            InstantPlayPickerLayout.OnClick((View)sender, false);
            TryStoreAndBroadcastSettings();
        }
        private void ClickOnRankedGameButton(object sender, EventArgs e)
        {
            RankedGamePickerLayout.OnClick((View)sender, false);
            TryStoreAndBroadcastSettings();
        }
        private void ClickOnStartingPlayerButton(object sender, EventArgs e)
        {
            TryUnfocusCustomTimeButtonEntry();
            BasePage.ShowDialog(ChooseStartPlayerDialog.NewInstance(this, CurrentStartingPlayerId));
        }
        /// <summary>
        /// Both setters pass false as the lock flag, then store and broadcast like the toggles.
        /// </summary>
        public virtual void ValidateAdditionalMinuteSetting(bool isCurrentAdditionalMinuteEnabled, int penaltyPoints)
        {
            AdditionalMinutePickerLayout.UpdateButton(isCurrentAdditionalMinuteEnabled, penaltyPoints, false);
            TryStoreAndBroadcastSettings();
        }
        public void ValidateContestSetting(bool isContestManual, int penaltyPoints)
        {
            ContestPickerLayout.UpdateButton(isContestManual, penaltyPoints, false);
            TryStoreAndBroadcastSettings();
        }

        /// <summary>
        /// The starting player is not written to preferences, only sent, and only when online in a
        /// room.
        /// </summary>
        public virtual void ValidateStartingPlayerId(string startingPlayerId)
        {
            StartingPlayerPickerLayout.UpdateButton(startingPlayerId);
            TryBroadcastStartingPlayerId();
        }

        /// <summary>
        /// Phones go through the base flow; desktop selects the custom button and focuses its
        /// inline entry for typing minutes.
        /// </summary>
        protected override void ClickOnCustomTimeSettingsButton(View button)
        {
            if (PlatformTool.IsMobile)
            {
                base.ClickOnCustomTimeSettingsButton(button);
            }

            else
            {
                TimeSettingsPickerLayout.OnClick(button, false);
                ClassicTimeSettingsPickerLayout.FocusCustomTimeButtonEntry();
            }
        }

        /// <summary>
        /// The custom button is unlocked before the base selects the predefined one.
        /// </summary>
        protected override void ClickOnPredefinedTimeSettingsButton(View button)
        {
            ClassicTimeSettingsPickerLayout.UnlockCustomButton();
            base.ClickOnPredefinedTimeSettingsButton(button);
        }

        /// <summary>
        /// The custom entry is editable only for the room master or the room creator.
        /// </summary>
        public void UpdateCustomTimeEntryEnablation()
        {
            if (UseChrono)
            {
                ClassicTimeSettingsPickerLayout.EnableEntry(Client.IsRoomMaster || IsCreatingRoom);
            }
        }

        /// <summary>
        /// A rejected entry restores the custom button text from the temporary custom settings,
        /// shows a toast and falls back to the first predefined button.
        /// </summary>
        private void ValidateEnteredTime()
        {
            int? customTimeMin = ClassicTimeSettingsPickerLayout.GetCustomEnteredTimeMin();
            string errorMessage = GetEnteredTimeErrorMessage(customTimeMin);
            if (errorMessage != null)
            {
                TimeSettingsPickerLayout.UpdateCustomButtonText(TemporaryCustomTimeSettings);
                ShowToast(errorMessage);
                ClickOnPredefinedTimeSettingsButton(TimeSettingsPickerLayout.FirstButton);
            }
            else
            {
                // Minutes become the settings' time value, e.g. 5 gives 300; the chrono options
                // start at that time minus the settings' alert time from the end.
                ClassicTimeSettings classicTimeSettings = new ClassicTimeSettings((int)(customTimeMin.Value * 60), true);
                ChronoOptions chronoOptions = new ChronoOptions(classicTimeSettings.Time - classicTimeSettings.AlertTimeFromEnd, true, true);
                ValidateCustomTimeSettings(classicTimeSettings, chronoOptions);
            }
        }

        /// <summary>
        /// Accepts 1 to 60 inclusive and returns null when valid. Null input gives the no-time
        /// message, 0 the minimum message, 61 the maximum message.
        /// </summary>
        public static string GetEnteredTimeErrorMessage(int? customTimeMin)
        {
            string errorMessage = null;
            if (customTimeMin == null)
            {
                errorMessage = "Aucun temps n'a été entré";
            }
            else if (customTimeMin < 1)
            {
                errorMessage = "Le temps minimal est de 1 minute";
            }
            else if (customTimeMin > 60)
            {
                errorMessage = "Le temps maximal est de 60 minutes";
            }

            return errorMessage;
        }

        /// <summary>
        /// The custom time dialog opens on the temporary custom settings, cast to the classic type.
        /// </summary>
        protected override void ShowCustomTimeSettingsDialog() => BasePage.ShowDialog(CustomClassicTimeSettingsDialog.NewInstance(this, (ClassicTimeSettings)TemporaryCustomTimeSettings, TemporaryCustomChronoOptions));

        protected override void ClickOnGameSettingsPicker(object sender, EventArgs e)
        {
            TryUnfocusCustomTimeButtonEntry();
            base.ClickOnGameSettingsPicker(sender, e);
        }

        /// <summary>
        /// The public flag is the inverse of the private room pick. Delayed games carry only
        /// dictionary, ranked, public and team values; live games carry every classic option.
        /// </summary>
        protected override OnlineGameSettings CurrentSelectedSettings
        {
            get
            {
                if (IsDelayedGame)
                {
                    return new ClassicDgSettings(CurrentCanConsultDictionary, CurrentIsRanked, false, !IsCurrentRoomPrivate, IsPlayInTeamEnabled);
                }
                else
                {
                    return new ClassicSettings(!IsCurrentRoomPrivate, IsPlayInTeamEnabled, IsCurrentAdditionalMinuteEnabled, CurrentAdditionalMinutePenaltyPoints, IsCurrentContestManual, CurrentContestPenaltyPoints, CurrentCanConsultDictionary, CurrentIsRanked, CurrentInstantPlay);
                }
            }
        }

        /// <summary>
        /// The extra minute and contest pickers are reset from the client's settings, with delayed
        /// games forced to off and 0. The toggles are clicked only when their shown value differs
        /// from the client's, with true as the second argument. base.UpdateSelectedSettings runs
        /// last.
        /// </summary>
        public override void UpdateSelectedSettings()
        {
            bool isAdditionalMinuteEnabled = !IsDelayedGame && ClassicClient.ClassicSettings.IsAdditionalMinuteEnabled;
            int additionalMinutePenaltyPoints = !IsDelayedGame ? ClassicClient.ClassicSettings.AdditionalMinutePenaltyPoints : 0;
            AdditionalMinutePickerLayout.UpdateButton(isAdditionalMinuteEnabled, additionalMinutePenaltyPoints, AreOnlineModeSettingsLocked);
            bool isContestManual = !IsDelayedGame && ClassicClient.ClassicSettings.IsContestManual;
            int contestPenaltyPoints = !IsDelayedGame ? ClassicClient.ClassicSettings.ContestPenaltyPoints : 0;
            ContestPickerLayout.UpdateButton(isContestManual, contestPenaltyPoints, AreOnlineModeSettingsLocked);

            if (ClassicClient.IsInstantPlay != CurrentInstantPlay)
            {
                InstantPlayPickerLayout.OnClick(InstantPlayPickerLayout.ButtonView, true);
            }

            if (ClassicClient.Settings.CanConsultDictionary != CurrentCanConsultDictionary)
            {
                CanConsultDicPickerLayout.OnClick(CanConsultDicPickerLayout.ButtonView, true);
            }

            if (ClassicClient.Settings.IsRanked != CurrentIsRanked)
            {
                RankedGamePickerLayout.OnClick(RankedGamePickerLayout.ButtonView, true);
            }

            base.UpdateSelectedSettings();
        }

        /// <summary>
        /// Redraws the starting player picker from the client without broadcasting.
        /// </summary>
        public void UpdateStartingPlayer()
        {
            StartingPlayerPickerLayout.UpdateButton(ClassicClient.StartingPlayerId);
        }

        /// <summary>
        /// The "as" cast gives null when the settings are not classic time settings.
        /// </summary>
        protected override View GetButtonFromTimeSettings(TimeSettings timeSettings, ChronoOptions chronoOptions) => ClassicTimeSettingsPickerLayout.GetButtonFromTimeSettings(timeSettings as ClassicTimeSettings);

        /// <summary>
        /// Joker games are refused with an information dialog instead of opening the base joker
        /// picker.
        /// </summary>
        protected override void ClickOnJokerGamePicker(object sender, EventArgs e)
        {
            TryUnfocusCustomTimeButtonEntry();

            BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage, "Il n'est pas encore possible de jouer des parties Joker dans ClassiJeu.", "cant_play_joker_games_dialog", true));
        }

        protected override void ClickOnLastOdsPicker(object sender, EventArgs e)
        {
            TryUnfocusCustomTimeButtonEntry();
            base.ClickOnLastOdsPicker(sender, e);
        }

        /// <summary>
        /// Broadcasting is skipped offline or outside a room, so the pick stays local.
        /// </summary>
        private void TryBroadcastStartingPlayerId()
        {
            if (TalreLia.pages.BasePage.IsInOnlineMode && Client.IsInRoom)
            {
                BroadcastStartingPlayerId();
            }
        }

        private void BroadcastStartingPlayerId()
        {
            ClassicClient.BroadcastStartingPlayerId(CurrentStartingPlayerId);
        }

        /// <summary>
        /// Always starts the game with the classic container and time settings types; the hand
        /// letters passed to the local action are null and unused.
        /// </summary>
        protected override void TryStartGame()
        {
            void OkAction(HandLetters handLetters)
            {
                StartGame<ClassicContainer, ClassicTimeSettings>();
            }

            OkAction(null);
        }

        /// <summary>
        /// Whether a chrono is used depends only on the delayed flag, as decided by
        /// ClassicClient.StaticUseChrono.
        /// </summary>
        protected override bool UseChrono => ClassicClient.StaticUseChrono(IsDelayedGame);
    }
}
