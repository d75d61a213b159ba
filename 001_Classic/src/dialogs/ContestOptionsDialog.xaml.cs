/*
 * Lets the player choose whether contestation is manual and whether it carries a points penalty,
 * then reports the choice to the start-game dialog. The factory wires the cancel and validate
 * buttons, then runs Init, which sizes the labels and paints both checkboxes from the two flags.
 * Each tap flips one flag and repaints, and validating converts the flags before dismissing.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.utils;
using TalreLia.tools;
using TalreLia.uiutils;

namespace Classic.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContestOptionDialog : BaseAskDialog
    {
        /// <summary>
        /// Flipped by its checkbox handler; while false, the penalty option is disabled.
        /// </summary>
        private bool IsContestManual { get; set; }
        private bool IsAnyPointsPenalty { get; set; }
        private ClassicGameStartDialog GameStartDialog { get; }

        protected ContestOptionDialog(ClassicGameStartDialog gameStartDialog, bool isContestManual, bool isAnyPointsPenalty)
            : base("Contestation", null, "contest_option_dialog", false, true, false, null) {
            InitializeComponent();

            GameStartDialog = gameStartDialog;
            IsContestManual = isContestManual;
            IsAnyPointsPenalty = isAnyPointsPenalty;
        }

        public static ContestOptionDialog NewInstance(ClassicGameStartDialog gameStartDialog, bool isContestManual, bool isAnyPointsPenalty) {
            ContestOptionDialog dialog = new ContestOptionDialog(gameStartDialog, isContestManual, isAnyPointsPenalty);

            // Cancel dismisses without reporting anything to the start dialog.
            dialog.SetButton(ButtonType.NEGATIVE, "Annuler", () => dialog.Dismiss(">CancelContestOptionDialog", null), false);
            dialog.SetButton(ButtonType.POSITIVE, "Valider", dialog.ClickOnValidateButton, false);
            dialog.Init();
            // Runs after Init, once labels and images are set.
            dialog.AdjustSize();

            return dialog;
        }

        private void ClickOnValidateButton() {
            // The penalty flag becomes a points value: set gives -5, clear gives 0.
            GameStartDialog.ValidateContestSetting(IsContestManual, IsAnyPointsPenalty ? -5 : 0);
            Dismiss(">ValidateContestSettingsDialog", null);
        }

        protected override void Init(BasePage basePage = null) {
            base.Init();

            InitLabels();
            UpdateUi();
        }

        private void InitLabels() {
            // Both labels use 16 on tiny screens, 18 otherwise.
            double textSize = BasePage.ScreenTool.IsTinyScreen()
                ? 16
                : 18;

            IsContestManualLabelVar.FontSize = textSize;

            PenaltyPointsLabelVar.FontSize = textSize;
            // Absolute value of the same -5 used on validation, shown with a leading minus.
            PenaltyPointsLabelVar.Text = "-" + TextTool.HandlePlural(Math.Abs(-5), "point") + " de pénalité";
        }

        private void IsContestManualCheckBox_OnClicked(object sender, EventArgs e) {
            IsContestManual = !IsContestManual;
            UpdateUi();
        }

        private void PenaltyPointsCheckBox_OnClicked(object sender, EventArgs e) {
            IsAnyPointsPenalty = !IsAnyPointsPenalty;
            UpdateUi();
        }

        private void UpdateUi() {

            bool isContestManual = IsContestManual;
            IsContestManualImageVar.ImageSourceName = IsContestManual ? "checkbox_checked_background" : "checkbox_unchecked_background";

            // Checked only when both flags are set, so with the penalty flag on but manual contest
            // off the box draws unchecked while the flag itself is kept.
            PenaltyPointsImageVar.ImageSourceName = IsAnyPointsPenalty && isContestManual ? "checkbox_checked_background" : "checkbox_unchecked_background";
            // Without manual contest, the penalty toggle is disabled and faded to 40% opacity.
            PenaltyPointsCheckBoxVar.IsButtonEnabled = isContestManual;
            PenaltyPointsCheckBoxVar.Opacity = isContestManual ? 1.0 : 0.4;
        }

        /// <summary>
        /// Expose the XAML layout, title label and buttons grid to the base dialog.
        /// </summary>
        protected override Grid MainDialogLayout => ContestOptionDialogMainLayoutVar;
        protected override Label DialogTitleLabel => ContestOptionDialogTitleLabelVar;
        protected override Grid ButtonsGrid => ContestOptionDialogButtonsGridVar;
    }
}
