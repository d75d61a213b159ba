/*
 * Sets up the start screen for a new Classic game, either live or delayed, on top of the shared
 * ClassicGameStartDialog base. Each abstract layout property of the base is bound to a control
 * generated from this dialog's XAML. The help text is assembled from parts that depend on the game
 * kind and on client flags. NewInstance builds the French title, runs the constructor, then calls
 * Init and AdjustSize before returning the dialog. The two click handlers only forward to
 * base-class actions.
 */
using Classic.uiutils.gamestartdialog;
using Classic.utils;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.uiutils.GameStartDialog;
using TalreLia.utils;
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Color = Microsoft.Maui.Graphics.Color;

namespace Classic.dialogs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ClassicLiveAndDelayedGameStartDialog : ClassicGameStartDialog
	{
		/// <summary>
		/// Hides the base constant with `new`, so `DIALOG_ID` inside this class means this value;
		/// NewInstance passes it on as the dialog id.
		/// </summary>
		public new const string DIALOG_ID = "classic_live_and_delayed_game_start_dialog";

		/// <summary>
		/// The text is rebuilt on each read. For a delayed game, everything after the game-type
		/// list is dropped: time, starting player, private match, instant play, additional minute,
		/// contest and dictionary. For a live game, the starting-player part needs
		/// ShouldDisplayStartingPlayerLayout, the private-match part appears only when
		/// ClassicClient.IsLocal is false, and the instant-play part only when HideInstantPlay is
		/// false. The literal 10 is turned into the text "10" by string concatenation.
		/// </summary>
		protected override string HelpText => "Sur cet écran, choisissez les //paramètres// de la partie à jouer.\n\n" +
		                                      "//Partie classée// :\n" +
		                                      "    Si vous jouez une partie classée, elle comptera pour le classement ELO.\n\n" +
		                                      "//Type de partie// :\n" +
		                                      "    - //Normal// : partie habituelle\n" +
		                                      "    - //7 sur 8// : à chaque tour, //8 lettres sont tirées//, mais vous ne pouvez //poser que 7 lettres//.\n" +
		                                      "    - //7 et 8// : à chaque tour, //8 lettres sont tirées//, et vous pouvez poser les 8 lettres du tirage. //Une prime de 75 points est attribuée si vous posez les 8 lettres// (la prime de 50 points si vous posez 7 lettres reste active).\n" +
		                                      "    - //Personnalisé// : choisissez vous-même combien de lettres sont tirées à chaque tour, et combien peuvent être posées (jusqu'à " + 10 + " lettres)." +
		                                      (IsDelayedGame ? "" :
		                                       "\n\n" +
		                                       "//Temps total par joueur// :\n" +
		                                       "    Vous pouvez choisir un des 3 temps proposés, ou bien définir manuellement le temps par joueur en choisissant \"Personnalisé\".\n\n" +
		                                       (ShouldDisplayStartingPlayerLayout ? "//Premier joueur// :\n" + "    Choisissez quel joueur va jouer en premier, ou laissez le hasard faire.\n\n" : "") +
		                                       (ClassicClient.IsLocal ? "" : "//Match privé// :\n    " + "Si vous choisissez de jouer en match privé, les spectateurs ne sont pas autorisés.\n\n") +
		                                       (HideInstantPlay ? "" : "//Jeu immédiat du robot// :\n    " + "Si le jeu immédiat est coché, le robot jouera //au bout de 2 secondes//, mais son temps sera décompté comme s'il n'avait pas joué tout de suite.\n\n") +
		                                       "//Minute additionnelle// :\n" + "    Si vous activez la minute additionnelle, une minute supplémentaire est accordée lorsque le temps d'un joueur est écoulé, moyennant une pénalité ou non selon l'option choisie.\n\n" +
		                                       "//Contestation// :\n" + "    Vous pouvez choisir entre contestation //automatique// (aucun mot invalide ne peut être joué) ou //manuelle// (l'adversaire peut contester un mot joué).\n\n" +
		                                       "//Accès dictionnaire// :\n" + "    Vous pouvez choisir si le dictionnaire peut être consulté ou non pendant la partie (pour vérifier uniquement la validité d'un mot)."
		                                      );

		/// <summary>
		/// From here down, each override returns a field that InitializeComponent creates from the
		/// XAML. These fields are only set once the constructor body has run, after the base
		/// constructor, so they hold null before that point.
		/// </summary>
		protected override Grid MainDialogLayout => ClassicGameStartDialogMainLayoutVar;
		protected override HorizontalStackLayout GameSettingsLayout => GameModeLayoutVar;
		protected override HorizontalStackLayout TimeSettingsLayout => TimeModeLayoutVar;
		protected override CustomLabel MobileGameSettingsTitle => MobileGameSettingsTitleVar;
		protected override CustomLabel MobileTimeSettingsTitle => MobileTimeSettingsTitleVar;
		protected override CustomStackLayout MobileRankedLayout => MobileRankedLayoutVar;
		protected override CustomStackLayout MobileJokerLayout => MobileJokerLayoutVar;
		protected override CustomStackLayout MobileAdditionalSettings => MobileAdditionalSettingsVar;
		protected override CustomStackLayout MobileStartingPlayerLayout => MobileStartingPlayerLayoutVar;
		protected override CustomStackLayout MobileOdsLayout => MobileOdsLayoutVar;
		protected override CustomStackLayout MobilePrivateRoomLayout => MobilePrivateRoomLayoutVar;
		protected override CustomStackLayout MobileInstantPlayLayout => MobileInstantPlayLayoutVar;
		protected override CustomStackLayout MobilePlayInTeamLayout => MobilePlayInTeamLayoutVar;
		protected override CustomStackLayout MobileAdditionalMinuteLayout => MobileAdditionalMinuteLayoutVar;
		protected override CustomStackLayout MobileContestLayout => MobileContestLayoutVar;
		protected override CustomStackLayout MobileCanConsultDicLayout => MobileCanConsultDicLayoutVar;
		protected override HorizontalStackLayout OdsAndJokerLayout => OdsAndJokerLayoutVar;
		
		/// <summary>
		/// The private-room-and-team slot is filled by the XAML container named
		/// StartingPlayerPrivateRoomAndTeamLayoutVar, not by a container of its own.
		/// </summary>
		protected override HorizontalStackLayout PrivateRoomAndTeamLayout => StartingPlayerPrivateRoomAndTeamLayoutVar;
		protected override PrivateRoomPickerLayout PrivateRoomPickerLayout => PrivateRoomPickerLayoutVar;
		protected override PlayInTeamPickerLayout PlayInTeamPickerLayout => PlayInTeamPickerLayoutVar;
		/// <summary>
		/// Casts whatever TimeSettingsPickerLayout returns. With no chrono that value is null, and
		/// the cast passes the null through. If the control were not a
		/// ClassicTimeSettingsPickerLayout, the cast would throw InvalidCastException.
		/// </summary>
		protected override ClassicTimeSettingsPickerLayout ClassicTimeSettingsPickerLayout => (ClassicTimeSettingsPickerLayout)TimeSettingsPickerLayout;
		// A delayed game has no chrono: its time picker is left empty and hidden, so there is none to read.
		protected override TimeSettingsPickerLayout TimeSettingsPickerLayout => UseChrono ? TimeModePickerLayoutVar : null;
		protected override GameSettingsPickerLayout GameSettingsPickerLayout => GameModePickerLayoutVar;
		protected override JokerGamePickerLayout JokerPickerLayout => JokerGamePickerLayoutVar;
		protected override SpectatePickerLayout SpectatePickerLayout => SpectatePickerLayoutVar;
		protected override LastOdsVersionPickerLayout LastOdsVersionPickerLayout => LastOdsVersionPickerLayoutVar;
		protected override RankedGamePickerLayout RankedGamePickerLayout => RankedGamePickerLayoutVar;
		protected override CustomStackLayout AdditionalMinuteAndContestLayout => AdditionalMinuteAndContestLayoutVar;
		protected override AdditionalMinutePickerLayout AdditionalMinutePickerLayout => AdditionalMinutePickerLayoutVar;
		protected override ContestPickerLayout ContestPickerLayout => ContestPickerLayoutVar;
		protected override CanConsultDicPickerLayout CanConsultDicPickerLayout => CanConsultDicPickerLayoutVar;
		protected override InstantPlayPickerLayout InstantPlayPickerLayout => InstantPlayPickerLayoutVar;
		protected override StartingPlayerPickerLayout StartingPlayerPickerLayout => StartingPlayerPickerLayoutVar;

		protected override Label DialogTitleLabel => ClassicGameStartDialogTitleLabelVar;
		protected override CustomImageButton AboutIcon => AboutIconVar;
		protected override Grid ButtonsGrid => ClassicGameStartDialogButtonsGridVar;
		protected override CustomSpannableLabel BestScoreLabel => BestScoreLabelVar;
		protected override CustomSpannableLabel MessageLabel => ClassicGameStartDialogMessageLabelVar;
		protected override CustomImageGridButton RightImageButton => RightImageButtonVar;
		protected override Grid TopMessageLayout => TopMessageLayoutVar;
		protected override ScrollView MainScrollView => MainScrollViewVar;

		/// <summary>
		/// The base constructor gets all arguments first; InitializeComponent then builds the XAML
		/// controls that the property overrides above return.
		/// </summary>
		public ClassicLiveAndDelayedGameStartDialog(int botLevel, IClient client, bool isDelayedGame, string dialogId, string title, params IOnlinePlayer[] playersToInvite) : base(botLevel, client, isDelayedGame, dialogId, title, playersToInvite)
		{
			InitializeComponent();
		}

		/// <summary>
		/// Builds a ready-to-show dialog; botLevel defaults to 0, and the dialog is live unless
		/// isDelayedGame is set. For example, isDelayedGame = true gives the title "Nouvelle partie
		/// en différé", and false gives just "Nouvelle partie". Any players to invite go straight
		/// to the constructor.
		/// </summary>
		public static BaseDialog NewInstance(IClient client, int botLevel = 0, bool isDelayedGame = false, params IOnlinePlayer[] playersToInvite)
		{
			string title = "Nouvelle partie" + (isDelayedGame ? " en différé" : "");
			ClassicLiveAndDelayedGameStartDialog liveAndDelayedGameStartDialog = new ClassicLiveAndDelayedGameStartDialog(botLevel, client, isDelayedGame, DIALOG_ID, title, playersToInvite);
			// Init is called only after the constructor has finished, so the XAML controls already
			// exist; AdjustSize follows Init, so sizing acts on the dialog as Init left it.
			liveAndDelayedGameStartDialog.Init();
			liveAndDelayedGameStartDialog.AdjustSize();
			return liveAndDelayedGameStartDialog;
		}

		/// <summary>
		/// Private handler with no caller in this class; it only hands the click to the base
		/// ClickOnHelpButton.
		/// </summary>
		private void HelpButton_OnClicked(object sender, EventArgs e)
		{
			ClickOnHelpButton();
		}

		/// <summary>
		/// Forwards the right image button's click to the base ClickOnRightImageButton, with no
		/// handling of its own.
		/// </summary>
		private void RightImageButton_OnClicked(object sender, EventArgs e)
		{
			ClickOnRightImageButton();
		}
	}
}
