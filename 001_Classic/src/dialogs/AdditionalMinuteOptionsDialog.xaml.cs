/*
 * Lets the user turn an additional-minute option and a penalty-point option on or off, then
 * reports the choice to the game start dialog that created it. NewInstance builds the dialog,
 * attaches the cancel and validate buttons, then runs Init and AdjustSize. Each checkbox click
 * flips its flag and redraws through UpdateUi. Validating sends the minute flag and a penalty of
 * -10 or 0 to the start dialog, then dismisses.
 */
using TalreLia.dialogs;
using Microsoft.Maui.Controls.Xaml;
using TalreLia.utils;
using TalreLia.tools;
using System;
using TalreLia.uiutils;
using TalreLia.pages;
using Microsoft.Maui.Controls;

namespace Classic.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdditionalMinuteOptionDialog : BaseAskDialog
    {
        
        /// <summary>
        /// Protected, so callers go through NewInstance, which also attaches the buttons and runs
        /// Init and AdjustSize.
        /// </summary>
        protected AdditionalMinuteOptionDialog(ClassicGameStartDialog gameStartDialog, bool isAdditionalMinuteEnabled, bool isAnyPointsPenalty) : base("Minute additionnelle", null, "additional_minute_option_dialog", false, true, false, null)
        {
            InitializeComponent();

            GameStartDialog = gameStartDialog;
            IsAdditionalMinuteEnabled = isAdditionalMinuteEnabled;
            IsAnyPointsPenalty = isAnyPointsPenalty;
        }

        bool IsAdditionalMinuteEnabled { get; set; }
        bool IsAnyPointsPenalty { get; set; }
        ClassicGameStartDialog GameStartDialog { get; }

        public static AdditionalMinuteOptionDialog NewInstance(ClassicGameStartDialog gameStartDialog, bool isAdditionalMinuteEnabled, bool isAnyPointsPenalty)
        {
            var dialog = new AdditionalMinuteOptionDialog(gameStartDialog, isAdditionalMinuteEnabled, isAnyPointsPenalty);

            dialog.SetButton(ButtonType.NEGATIVE, "Annuler", () =>
            {
                dialog.Dismiss(">CancelAdditionalMinuteOptionDialog");
            });

            dialog.SetButton(ButtonType.POSITIVE, "Valider", dialog.ClickOnValidateButton);

            dialog.Init();
            dialog.AdjustSize();

            return dialog;
        }
        
        void ClickOnValidateButton()
        {
            // A checked penalty becomes -10 points and an unchecked one becomes 0.
            GameStartDialog.ValidateAdditionalMinuteSetting(IsAdditionalMinuteEnabled, IsAnyPointsPenalty ? -10 : 0);

            this.Dismiss(">ValidateAdditionalMinuteSettingsDialog");            
        }

        protected override void Init(BasePage basePage = null)
        {
            base.Init();            

            InitLabels();
            UpdateUi();
        }

        void InitLabels()
        {
            // Tiny screens get size 16 labels and all others get size 18.
            var fontSize = BasePage.ScreenTool.IsTinyScreen() ? 16 : 18;

            IsAdditionalMinuteEnabledLabelVar.FontSize = fontSize;
            PenaltyPointsLabelVar.FontSize = fontSize;
            // Math.Abs(-10) passes 10 to HandlePlural, and the minus sign is added in front. The
            // -10 matches the penalty sent on validation.
            PenaltyPointsLabelVar.Text = $"-{TextTool.HandlePlural(Math.Abs(-10), new[] { "point" })} de pénalité";
        }
        
        void IsAdditionalMinuteEnabledCheckBox_OnClicked(object sender, EventArgs e)
        {
            // The flag, not a checkbox control, holds the state, so UpdateUi redraws the images
            // from it.
            IsAdditionalMinuteEnabled = !IsAdditionalMinuteEnabled;

            UpdateUi();
        }

        void PenaltyPointsCheckBox_OnClicked(object sender, EventArgs e)
        {
            IsAnyPointsPenalty = !IsAnyPointsPenalty;

            UpdateUi();
        }
        
        void UpdateUi()
        {
            // The penalty option applies only while the additional minute is on.
            // IsAnyPointsPenalty keeps its value while the option is disabled, so the box shows as
            // checked again once the minute is re-enabled.
            var isPenaltyPointAllowed = IsAdditionalMinuteEnabled;

            IsAdditionalMinuteEnabledImageVar.ImageSourceName = IsAdditionalMinuteEnabled ? "checkbox_checked_background" : "checkbox_unchecked_background";
            PenaltyPointsImageVar.ImageSourceName = IsAnyPointsPenalty && isPenaltyPointAllowed ? "checkbox_checked_background" : "checkbox_unchecked_background";

            PenaltyPointsCheckBoxVar.IsButtonEnabled = isPenaltyPointAllowed;
            PenaltyPointsCheckBoxVar.Opacity = isPenaltyPointAllowed ? 1 : .4;
        }

        /// <summary>
        /// These overrides give the base dialog its layout, title label and button grid from the
        /// XAML.
        /// </summary>
        protected override Grid MainDialogLayout { get { return ContestOptionDialogMainLayoutVar; } }
        protected override Label DialogTitleLabel { get { return ContestOptionDialogTitleLabelVar; } }
        protected override Grid ButtonsGrid { get { return ContestOptionDialogButtonsGridVar; } }
    }
}
