/*
 * Shows a dialog for entering a penalty in seconds, prefilled with the current value, and passes a
 * checked value back to the game start dialog. NewInstance builds it, wires the Cancel and
 * Validate buttons, then runs Init to fill the label and entry before AdjustSize. Any rejected
 * input shows a toast and leaves the dialog open.
 */
using System.CodeDom.Compiler;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using View = Microsoft.Maui.Controls.View;

namespace TalreLia.dialogs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BattlePenaltySecDialog : BaseAskDialog
	{
		/// <summary>
		/// Used only to prefill the entry; validating does not update it.
		/// </summary>
		private int PenaltySec { get; }
		private ToppingGameStartDialog GameStartDialog { get; }

		/// <summary>
		/// Protected, so callers go through NewInstance, which also sets the buttons and runs Init.
		/// </summary>
		protected BattlePenaltySecDialog(ToppingGameStartDialog gameStartDialog, int penaltySec) : base("Pénalité pour mot invalide", null, "battle_penalty_sec_dialog", false, true, false, null, BaseDialog.LeftOrRight.DEFAULT)
		{
			InitializeComponent();

			GameStartDialog = gameStartDialog;
			PenaltySec = penaltySec;
		}

		public static BattlePenaltySecDialog NewInstance(BasePage basePage, ToppingGameStartDialog gameStartDialog,
			int penaltySec)
		{
			BattlePenaltySecDialog dialog = new BattlePenaltySecDialog(gameStartDialog, penaltySec);

			dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler", () => { dialog.Dismiss(); }, false);
			dialog.SetButton(ButtonType.POSITIVE, "Valider", dialog.ClickOnValidateButton, false);

			dialog.Init();
			dialog.AdjustSize();

			return dialog;
		}

		private void ClickOnValidateButton()
		{
			// An empty entry is checked first so it gets its own message. Whitespace-only text
			// fails TryParse instead.
			if (string.IsNullOrEmpty(PenaltySecEntryVar.Text))
			{
				ShowToast("Veuillez entrer un nombre");
				return;
			}

			if (!int.TryParse(PenaltySecEntryVar.Text, out int penaltySec))
			{
				ShowToast("Le nombre entré n'est pas valide");
				return;
			}

			// The range is inclusive: "1" and "30" pass, while "0" or "31" show the toast.
			if (penaltySec is < 1 or > 30)
			{
				ShowToast("La pénalité doit être entre 1 et 30 secondes");
				return;
			}

			// Only a parsed value from 1 to 30 reaches the game start dialog.
			GameStartDialog.ValidatePenaltySecSetting(penaltySec);

			Dismiss();
		}

		protected override void Init(BasePage? basePage = null)
		{
			base.Init(basePage);
			InitLabelsAndEntries();
		}

		private void InitLabelsAndEntries()
		{
			double labelsFontSize = PlatformTool.IsPhone ? 16 : 18;
			PenaltySecLabelVar.Text = "Pénalité :";
			PenaltySecLabelVar.WidthRequest = PlatformTool.IsPhone ? 60 : 100;
			PenaltySecLabelVar.FontSize = labelsFontSize;

			PenaltySecEntryVar.WidthRequest = PlatformTool.IsPhone ? 45 : 60;
			PenaltySecEntryVar.FontSize = labelsFontSize;
			PenaltySecEntryVar.Text = PenaltySec.ToString();
			// Subscribed after Text is set, so the prefilled value does not pass through this
			// handler.
			PenaltySecEntryVar.TextChanged += PenaltySecOnTextChanged;

			PenaltySecSecondsLabelVar.FontSize = labelsFontSize;
		}

		private static void PenaltySecOnTextChanged(object? sender, TextChangedEventArgs e)
		{
			CustomTimeSettingsDialog.IntegerEntry_OnTextChanged((Entry?) sender, e.NewTextValue);
		}

		public override void Dismiss(BasePage? page = null)
		{
			PenaltySecEntryVar?.Unfocus();

			base.Dismiss(page);
		}

		protected override Grid? MainDialogLayout => BattlePenaltySecDialogMainLayoutVar;
		protected override ScrollView? DialogMainScrollView => BattlePenaltySecDialogMainScrollViewVar;
		protected override Label? DialogTitleLabel => BattlePenaltySecDialogTitleLabelVar;
		/// <summary>
		/// This dialog has no message text, only the title, the entry row and the buttons.
		/// </summary>
		protected override CustomSpannableLabel? MessageLabel => null;
		protected override Grid? ButtonsGrid => BattlePenaltySecDialogButtonsGridVar;
	}
}
