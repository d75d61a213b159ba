/*
 * Exposes the page's backing controls (the fields ending in Var) as properties, so that the rest
 * of the class and the BoardPage base work with stable names instead of raw fields. Most
 * properties that override BoardPage members hand the shared base logic this page's own grids,
 * labels and buttons. Several getters pick between a mobile control and a desktop control on every
 * read using PlatformTool.IsMobile, so the result can differ by platform but not between calls on
 * one device. The mobile buttons and popup layouts are plain auto-properties that stay null until
 * something assigns them.
 */
using Classic.dialogs;
using Classic.uiutils;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using IButton = TalreLia.uiutils.IButton;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Classic.pages
{
	public partial class ClassicPage : BoardPage, IToppingAndClassicLayout
	{
        /// <summary>
        /// Overriding lets code in BoardPage reach this page's root grid without knowing the
        /// Classic layout; every override in this class returns this page's own control except
        /// ReplayLeftButton.
        /// </summary>
        protected override Grid MainGrid { get { return MainGridVar; } }
        #region Buttons

        /// <summary>
        /// The base class receives only the grid holding the controls; the private stack of Classic
        /// control buttons below stays visible to this class alone.
        /// </summary>
        protected override Grid ControlsLayout { get { return ControlsLayoutVar; } }
		private CustomStackLayout ClassicControlButtonsLayout { get { return ClassicControlButtonsLayoutVar; } }

		#region Control stack

		#region HandLetters

		protected override Grid HandLettersControlButtons { get { return HandLettersControlButtonsVar; } }
		private Image BelowHandLettersImage { get { return BelowHandLettersImageVar; } }
		/// <summary>
		/// Unlike its neighbours, this auto-property has no backing control, so it is null until
		/// assigned elsewhere in the class.
		/// </summary>
		private ClassicHandLettersAndReliquateLayout ClassicHandLettersAndReliquateLayout { get; set; }

        #endregion

        #region ControlButton

        /// <summary>
        /// The sort, shuffle and take-back buttons are overrides, so the base page can wire their
        /// actions; their mobile counterparts are separate properties near the end of the class.
        /// </summary>
        protected override CustomImageGridButton SortLettersButton { get { return SortLettersButtonVar; } }
		protected override CustomImageGridButton ShuffleLettersButton { get { return ShuffleLettersButtonVar; } }
		protected override CustomImageGridButton TakeBackLastLetterButton { get { return TakeBackLastLetterButtonVar; } }

		#endregion

		#endregion

		#region Round

		/// <summary>
		/// Groups the score and time area handed to the base page; the user's score view and its
		/// spannable text label follow.
		/// </summary>
		protected override Grid ScoreTimeLayout
		{
			get { return ScoreTimeLayoutVar; }
		}

		protected override Grid UserScoreViewLayout
		{
			get { return UserScoreViewLayoutVar; }
		}

        protected override CustomSpannableLabel UserScoreTextView { get { return UserScoreTextViewVar; } }

		#endregion

		#region Play

		#region Board

        /// <summary>
        /// This override is public rather than protected, so code outside the page hierarchy can
        /// read the board grid.
        /// </summary>
        public override BoardLettersGrid BoardLettersGrid
        {
	        get { return BoardLettersGridVar; }
        }

        /// <summary>
        /// Each menu comes as a pair: an overall grid and the inner grid that holds the menu
        /// content.
        /// </summary>
        protected override Grid MoreMenuOverallGrid { get { return MoreMenuOverallGridVar; } }
        protected override Grid MoreMenuGrid { get { return MoreMenuGridVar; } }

        protected override Grid SettingsMenuOverallGrid { get { return SettingsMenuOverallGridVar; } }
        protected override Grid SettingsMenuGrid { get { return SettingsMenuGridVar; } }

        protected override Grid OptionsMenuOverallGrid { get { return OptionsMenuOverallGridVar; } }
        protected override Grid OptionsMenuGrid { get { return OptionsMenuGridVar; } }

        /// <summary>
        /// Shared by the menus as the dimming layer behind them.
        /// </summary>
        protected override BoxView MenuBackgroundOpacityView { get { return MenuBackgroundOpacityViewVar; } }

        /// <summary>
        /// One layout for each board edge, so the column numbers show above and below the board and
        /// the row numbers on both sides.
        /// </summary>
        protected override CustomStackLayout BoardColumnsNumbersTopLayout { get { return BoardColumnsNumbersTopLayoutVar; } }
        protected override CustomStackLayout BoardColumnsNumbersBottomLayout { get { return BoardColumnsNumbersBottomLayoutVar; } }
        protected override CustomStackLayout BoardRowsNumbersLeftLayout { get { return BoardRowsNumbersLeftLayoutVar; } }
        protected override CustomStackLayout BoardRowsNumbersRightLayout { get { return BoardRowsNumbersRightLayoutVar; } }

        #endregion

        #region Messages

        /// <summary>
        /// The absolute layout is handed over with the toast label and its container, so the base
        /// page can place non-blocking messages over the page.
        /// </summary>
        protected override AbsoluteLayout MainAbsoluteLayout { get { return MainAbsoluteLayoutVar; } }
		protected override Label NotInvasiveToastLabel { get { return NotInvasiveToastLabelVar; } }
        protected override Grid NotInvasiveToastContainer { get { return NotInvasiveToastGridVar; } }

        #endregion

        #endregion

        #region replay

        /// <summary>
        /// The getter builds a new button on each read, and the button is not attached to any
        /// layout shown here, so two reads never return the same object.
        /// </summary>
        protected override CustomImageGridButton ReplayLeftButton { get { return new CustomImageGridButton(); } }

        #endregion

        #region Online

        #region Online menu

        /// <summary>
        /// Chosen again on each read: mobile devices get the mobile chat layout, other platforms
        /// the chat container grid.
        /// </summary>
        protected override Grid TchatContainerGrid
        {
	        get { return PlatformTool.IsMobile ? MobileTchatLayoutVar : TchatContainerGridVar; }
        }

        protected override CustomStackLayout OnlineMenuLayout { get { return OnlineMenuLayoutVar; } }

        #endregion

        #region Play on going

        #region Score and latency

        /// <summary>
        /// The online mode layout, the latency label and the online scores layout make up the score
        /// and latency display during an online game.
        /// </summary>
        protected override CustomStackLayout OnlineModeLayout { get { return OnlineModeLayoutVar; } }
        protected override Label LatencyLabel { get { return LatencyLabelVar; } }
        protected override CustomStackLayout OnlineModeScoresLayout { get { return OnlineModeScoresLayoutVar; } }

        #endregion

        #region All round displaying - guest mode

        private ClassicPlayersLayout ClassicPlayersLayout { get { return ClassicPlayersLayoutVar; } }

        #endregion

        #region Results

        #region Players round results

        /// <summary>
        /// These result members are public, unlike most controls here, so they can be reached from
        /// outside the class.
        /// </summary>
        public Grid BestEnteredWordLayout { get { return BestEnteredWordLayoutVar; } }
        public Grid BestEnteredWordLayoutContent { get { return BestEnteredWordLayoutContentVar; } }

        public CustomStackLayout LastEnteredWordLayout { get { return LastEnteredWordLayoutVar; } }

        #endregion

        #region Spectator round results battle

        /// <summary>
        /// The public names mix Classic and Topping, but every getter in this group reads a Classic
        /// backing field.
        /// </summary>
        public Grid LastRoundResultLayout { get { return ClassicLastRoundResultLayoutVar; } }
        
        public Grid ToppingLastRoundWordLayout { get { return ClassicLastRoundWordLayoutVar; } }
        public HorizontalStackLayout ToppingLastRoundScoreLayout { get { return ClassicLastRoundScoreLayoutVar; } }

        public Label LastEnteredWordTitleLabel { get { return LastEnteredWordTitleLabelVar; } }
        public CustomSpannableLabel LastEnteredWordWordLabel { get { return LastEnteredWordWordLabelVar; } }
        public Label LastEnteredWordPositionLabel { get { return LastEnteredWordPositionLabelVar; } }
        public Label LastEnteredWordScoreLabel { get { return LastEnteredWordScoreLabelVar; } }
        public Grid LastEnteredWordValidityInfoContainer { get { return LastEnteredWordValidityInfoContainerVar; } }
        public Label LastEnteredWordValidityInfoLabel { get { return LastEnteredWordValidityInfoLabelVar; } }
        public Label BestEnteredWordTitleLabel { get { return BestEnteredWordTitleLabelVar; } }
        public CustomImageGridButton LastEnteredWordInfoButton { get { return LastEnteredWordInfoButtonVar; } }

        public CustomSpannableLabel ClassicScoreResultLabel { get { return ClassicScoreResultLabelVar; } }
        /// <summary>
        /// Always returns null, so any caller has to check for null before using this button.
        /// </summary>
        public CustomImageGridButton ClassicScoreResultInfoButton { get { return null; } }

        public CustomSpannableLabel ClassicWordResultWordLabel { get { return ClassicWordResultWordLabelVar; } }
        public Label ClassicWordResultPositionLabel { get { return ClassicWordResultPositionLabelVar; } }
        public Label ClassicWordResultScoreLabel { get { return ClassicWordResultScoreLabelVar; } }
        public CustomImageGridButton ClassicWordResultInfoButton { get { return ClassicWordResultInfoButtonVar; } }

        #endregion

        #endregion

        #region Contest, check, play, skip

        /// <summary>
        /// Backing controls for the action buttons: the switch-letters button has its own type, the
        /// contest button uses ContestActionButton, and check, play and skip are plain ActionButton
        /// instances.
        /// </summary>
        private SwitchLettersActionButton SwitchLettersButton { get { return SwitchLettersButtonVar; } }
        private ActionButton CheckWordActionButton { get { return CheckWordActionButtonVar; } }
        private ActionButton PlayButton { get { return PlayButtonVar; } }
        private ContestActionButton ContestButton { get { return ContestButtonVar; } }
        private ActionButton SkipRoundButton { get { return SkipRoundButtonVar; } }

        /// <summary>
        /// The labels and the image sit inside the action buttons, so their text and artwork can be
        /// changed without touching the buttons.
        /// </summary>
        private CustomRegularLabel SwitchLettersButtonLettersNumberLabel { get { return SwitchLettersButtonLettersNumberLabelVar; } }
        private CustomBoldLabel SwitchLettersButtonLabel { get { return SwitchLettersButtonLabelVar; } }
        private CustomBoldLabel PlayButtonLabel { get { return PlayButtonLabelVar; } }
        private CustomBoldLabel ContestButtonLabel { get { return ContestButtonLabelVar; } }
        private CustomBoldLabel SkipRoundButtonLabel { get { return SkipRoundButtonLabelVar; } }
        private CustomImage PlayButtonImage { get { return PlayButtonImageVar; } }

        #region Classic button area

        /// <summary>
        /// Two layouts of the same type: one for normal play and one for replay.
        /// </summary>
        private ClassicActionButtonsLayout ClassicStandardLayout { get { return ClassicStandardLayoutVar; } }
        private ClassicActionButtonsLayout ClassicReplayLayout { get { return ClassicReplayLayoutVar; } }

        #endregion

        #endregion

        /// <summary>
        /// The cast to IButton gives both branches of the conditional a common type. On mobile the
        /// getter returns a NewRoundButton auto-property, which is null until assigned, while other
        /// platforms get the backing button control.
        /// </summary>
        private IButton ReplayFastBackwardButton { get { return PlatformTool.IsMobile ? (IButton)ReplayFastBackwardMobileButton : ReplayFastBackwardButtonVar; } }
        private IButton ReplayBackwardButton { get { return PlatformTool.IsMobile ? (IButton)ReplayBackwardMobileButton : ReplayBackwardButtonVar; } }
        private IButton ReplayForwardButton { get { return PlatformTool.IsMobile ? (IButton)ReplayForwardMobileButton : ReplayForwardButtonVar; } }
        private IButton ReplayFastForwardButton { get { return PlatformTool.IsMobile ? (IButton)ReplayFastForwardMobileButton : ReplayFastForwardButtonVar; } }
        /// <summary>
        /// The lock checkbox has no mobile alternative and always returns the same backing control.
        /// </summary>
        private CustomImageCheckBox ReplayLockButton { get { return ReplayLockButtonVar; } }

        #region Dialogs

        /// <summary>
        /// The reliquate popup uses an overall grid and an inner grid, as the menus do; its mobile
        /// layout is a separate auto-property.
        /// </summary>
        private Grid ReliquatePopupOverallGrid { get { return ReliquatePopupOverallGridVar; } }
        private Grid ReliquatePopupGrid { get { return ReliquatePopupGridVar; } }
        /// <summary>
        /// Null until assigned, like the other mobile layouts.
        /// </summary>
        private MobileReliquatePopupLayout MobileReliquatePopupLayout { get; set; }
        /// <summary>
        /// The right menu panel pair overrides base members, so the base page can open and close
        /// the panel.
        /// </summary>
        protected override Grid RightMenuPanelOverallGrid { get { return RightMenuPanelOverallGridVar; } }
        protected override Grid RightMenuPanelGrid { get { return RightMenuPanelGridVar; } }

        private Grid SpecsPopupOverallGrid { get { return SpecsPopupOverallGridVar; } }
        private Grid SpecsPopupGrid { get { return SpecsPopupGridVar; } }
        /// <summary>
        /// Null until assigned, like MobileReliquatePopupLayout.
        /// </summary>
        private MobileSpecsPopupLayout MobileSpecsPopupLayout { get; set; }

        #region Spec

        /// <summary>
        /// The players and history sections are overrides for the base page, while the top words
        /// section and its switch button are private to this class.
        /// </summary>
        protected override CustomStackLayout SpecLayout { get { return SpecLayoutVar; } }
        protected override CustomStackLayout SpecSwitchButtons { get { return SpecSwitchButtonsVar; } }
        protected override CustomStackLayout SpecPlayersLayout { get { return SpecPlayersLayoutVar; } }
        protected override CustomStackLayout SpecHistoryLayout { get { return SpecHistoryLayoutVar; } }
        private CustomStackLayout SpecTopWordsLayout { get { return SpecTopWordsLayoutVar; } }

        protected override SimpleGridButton SpecPlayersSwitchButton { get { return SpecPlayersSwitchButtonVar; } }
        protected override SimpleGridButton SpecHistorySwitchButton { get { return SpecHistorySwitchButtonVar; } }
        private SimpleGridButton SpecTopWordsSwitchButton { get { return SpecTopWordsSwitchButtonVar; } }

        /// <summary>
        /// Each spec list comes with a layout and a label that show when the list has nothing to
        /// display.
        /// </summary>
        private SpecHistoryListView SpecHistoryListView { get { return SpecHistoryListViewVar; } }
        private Grid SpecHistoryNoRoundLayout { get { return SpecHistoryNoRoundLayoutVar; } }
        private CustomLabel SpecHistoryNoRoundLabel { get { return SpecHistoryNoRoundLabelVar; } }

        /// <summary>
        /// The cast lets the mobile top words list and the desktop one share the
        /// SpecTopWordsListView type in the conditional. The list, its empty-state layout and its
        /// label switch on the same PlatformTool.IsMobile check, so they always come from the same
        /// platform set.
        /// </summary>
        private SpecTopWordsListView SpecTopWordsListView { get { return PlatformTool.IsMobile ? (SpecTopWordsListView)MobileTopWordsListViewVar : SpecTopWordsListViewVar; } }
        private Grid SpecTopWordsNoWordOrWaitLayout { get { return PlatformTool.IsMobile ? MobileTopWordsNoWordOrWaitLayoutVar : SpecTopWordsNoWordOrWaitLayoutVar; } }
        private CustomLabel SpecTopWordsNoWordOrWaitLabel { get { return PlatformTool.IsMobile ? MobileTopWordsNoWordOrWaitLabelVar : SpecTopWordsNoWordOrWaitLabelVar; } }

        #endregion

        #endregion

        #endregion

        #region Mobile

        /// <summary>
        /// Every mobile control below is a settable auto-property with no backing control, so it
        /// stays null until assigned. The replay getters above depend on the four replay buttons in
        /// this group being set before they are read on mobile.
        /// </summary>
        private LastWordMobileButton LastWordMobileButton { get; set; }

        private ContestActionNewButton ContestMobileButton { get; set; }
        private PlaySkipActionNewButton PlaySkipMobileButton { get; set; }
        private SwitchLettersActionNewButton SwitchLettersMobileButton { get; set; }
        /// <summary>
        /// The back-to-menu mobile button uses the base ActionNewButton type, while contest,
        /// play-skip and switch-letters each have their own type.
        /// </summary>
        private ActionNewButton GoBackToMenuMobileButton { get; set; }

        /// <summary>
        /// The chat button has its own type, and the other round buttons share NewRoundButton.
        /// </summary>
        private TchatNewRoundButton TchatMobileButton { get; set; }
        private NewRoundButton CheckWordMobileButton { get; set; }
        private NewRoundButton SpecsMobileButton { get; set; }
        private NewRoundButton ReliquateMobileButton { get; set; }
        private NewRoundButton SortLettersMobileButton { get; set; }
        private NewRoundButton ShuffleLettersMobileButton { get; set; }
        private NewRoundButton TakeBackLastLetterMobileButton { get; set; }
        private NewRoundButton ReplayFastBackwardMobileButton { get; set; }
        private NewRoundButton ReplayBackwardMobileButton { get; set; }
        private NewRoundButton ReplayForwardMobileButton { get; set; }
        private NewRoundButton ReplayFastForwardMobileButton { get; set; }
        private NewRoundButton TopWordsMobileButton { get; set; }

        #endregion

        #endregion

        #endregion
    }
}
