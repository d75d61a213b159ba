/*
 * Shows a dialog for choosing who starts the game, either a player picked from a list or a random
 * choice. NewInstance builds the dialog, runs Init and wires the buttons. Init sets the random
 * flag from the preset starting player, fills the picker, then syncs the picker and checkbox image
 * through UpdateLayout. Toggling the checkbox flips the flag and re-syncs the layout. Validating
 * hands the picked player id, or null for random, to the game start dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Classic.connection;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.uiutils;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Classic.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseStartPlayerDialog : BaseAskDialog
    {
        public const string DIALOG_ID = "choose_start_player_dialog";
        
        /// <summary>
        /// The cast throws InvalidCastException if the current client is not a ClassicClient.
        /// </summary>
        private static ClassicClient ClassicClient => (ClassicClient) BasePage.CurrentClient;

        private ChooseStartPlayerDialog(ClassicGameStartDialog gameStartDialog, string baseStartingPlayerId) : base("Choix du premier joueur",
            "Choisissez manuellement ou aléatoirement le joueur qui commence la partie.",
            DIALOG_ID, true, true, false)
        {
            InitializeComponent();
            GameStartDialog = gameStartDialog;
            BaseStartingPlayerId = baseStartingPlayerId;
        }

        private ClassicGameStartDialog GameStartDialog { get; }
        
        private string BaseStartingPlayerId { get; }

        private bool IsRandomChoice { get; set; }

        /// <summary>
        /// Init runs before AdjustSize and the button setup. The negative button gets no callback.
        /// </summary>
        public static ChooseStartPlayerDialog NewInstance(ClassicGameStartDialog gameStartDialog, string baseStartingPlayerId)
        {
            var dialog = new ChooseStartPlayerDialog(gameStartDialog, baseStartingPlayerId);
            dialog.Init();
            dialog.AdjustSize();
            dialog.SetButton(ButtonType.NEGATIVE, "Annuler");
            dialog.SetButton(ButtonType.POSITIVE, "Valider", dialog.ClickOnValidateButton);
            return dialog;
        }

        private void ClickOnValidateButton()
        {
            // Null tells the game start dialog to choose randomly. The list is rebuilt at click
            // time, so the picker index only matches if the eligible players and their order are
            // unchanged since the picker was filled.
            var selectedStartingPlayerId = IsRandomChoice ? null : GetPotentialStartingPlayersList[ManualPlayerChoicePickerVar.SelectedIndex];
            GameStartDialog.ValidateStartingPlayerId(selectedStartingPlayerId);
        }

        protected override void Init(BasePage basePage = null)
        {
            base.Init();
            InitIsRandomChoiceCheckBox();
            InitPlayerChoicePicker();
            UpdateLayout();
        }
        
        private void UpdateLayout()
        {
            UpdatePlayerPickerUi();
            UpdateIsRandomChoiceCheckBox();
        }

        private void InitPlayerChoicePicker()
        {
            ManualPlayerChoicePickerVar.FontSize = GetMessageFontSize();
            var potentialStartingPlayersList = GetPotentialStartingPlayersList;
            foreach (var playerId in potentialStartingPlayersList)
            {
                ManualPlayerChoicePickerVar.Items.Add(ClassicClient.GetOnlinePlayerFromId(playerId).TruncatedName);
            }
            // A null preset selects the first player. A preset id not found in the list gives
            // IndexOf -1, which Math.Max turns into 0, so the first player is selected then too.
            ManualPlayerChoicePickerVar.SelectedIndex = BaseStartingPlayerId == null ? 0 : Math.Max(0, potentialStartingPlayersList.IndexOf(BaseStartingPlayerId));
        }
        
        /// <summary>
        /// Evaluated on every access and includes only players who are neither spectating nor
        /// waiting for a new game. The picker items follow this order.
        /// </summary>
        public static List<string> GetPotentialStartingPlayersList => ClassicClient.GameRoomPlayers.Values
            .Where(player => !player.IsSpectatingOrWaitingForNewGame).Select(player => player.PlayerId).ToList();

        private void InitIsRandomChoiceCheckBox()
        {
            // With no preset starting player, random choice starts checked.
            IsRandomChoice = BaseStartingPlayerId == null;
            RandomChoiceLabelVar.FontSize = GetMessageFontSize();
        }

        private void UpdateIsRandomChoiceCheckBox()
        {
            RandomChoiceCheckBoxImageVar.ImageSourceName = IsRandomChoice ? "checkbox_checked_background" : "checkbox_unchecked_background";
        }

        private void RandomChoiceCheckBox_OnClicked(object sender, EventArgs e)
        {
            // The flag alone holds the choice; UpdateLayout redraws both the checkbox image and
            // the picker's enabled state from it.
            IsRandomChoice = !IsRandomChoice;
            UpdateLayout();
        }

        private void UpdatePlayerPickerUi()
        {
            // While random is checked the picker is disabled and greyed, but it keeps its selected
            // index.
            ManualPlayerChoicePickerVar.IsEnabled = !IsRandomChoice;
            ManualPlayerChoicePickerVar.TextColor = IsRandomChoice ? Colors.disabledTextColor : Colors.defaultTextColor;
        }

        protected override Grid MainDialogLayout => ChooseStartPlayerDialogMainLayoutVar;

        protected override Label DialogTitleLabel => ChooseStartPlayerDialogTitleLabelVar;

        protected override CustomSpannableLabel MessageLabel => ChooseStartPlayerDialogMessageLabelVar;

        protected override Grid ButtonsGrid => ChooseStartPlayerDialogButtonsGridVar;
    }
}
