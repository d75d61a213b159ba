using System.Linq;
using Classic.game;
using TalreLia.dialogs;
using TalreLia.game;

namespace Classic.dialogs
{
    /// <summary>
    /// Boîte de dialogue permettant à l'utilisateur de choisir les paramètres de temps
    /// lorsqu'il a choisi le mode 'Personnalisé' dans la boîte de dialogue de démarrage d'une partie.
    /// </summary>
    public class CustomClassicTimeSettingsDialog : CustomTimeSettingsDialog
    {
        /// <summary>
        /// Construit une boîte de dialogue permettant à l'utilisateur de choisir les paramètres de temps
        /// lorsqu'il a choisi le mode 'Personnalisé' dans la boîte de dialogue de démarrage d'une partie.
        /// </summary>
        /// <param name="gameStartDialog">La boîte de dialogue de démarrage d'une partie, d'où est lancée la boîte de dialogue que l'on construit ici.</param>
        /// <param name="timeSettings">
        /// Les paramètres de temps chargés depuis les préférences,
        /// à partir desquels remplir les champs de la boîte de dialogue construite ici.
        /// </param>
        /// <param name="chronoOptions">
        /// Les options 'Temps supplémentaires' et 'Reportage du temps perdu' actuellement chargées
        /// (chargées depuis les préférences).
        /// </param>
        private CustomClassicTimeSettingsDialog(
            GameStartDialog gameStartDialog,
            ClassicTimeSettings timeSettings,
            ChronoOptions chronoOptions) : base(
            "Temps personnalisé", gameStartDialog, timeSettings, chronoOptions)
        {
        }

        /// <summary>
        /// Construit une boîte de dialogue permettant à l'utilisateur de choisir les paramètres de temps
        /// lorsqu'il a choisi le mode 'Personnalisé' dans la boîte de dialogue de démarrage d'une partie.
        /// </summary>
        /// <param name="gameStartDialog">La boîte de dialogue de démarrage d'une partie, d'où est lancée la boîte de dialogue que l'on construit ici.</param>
        /// <param name="timeSettings">
        /// Les paramètres de temps chargés depuis les préférences,
        /// à partir desquels remplir les champs de la boîte de dialogue construite ici.
        /// </param>
        /// <param name="chronoOptions">
        /// Les options 'Temps supplémentaires' et 'Reportage du temps perdu' actuellement chargées
        /// (chargées depuis les préférences).
        /// </param>
        /// <returns>La boîte de dialogue créée par cette fonction.</returns>
        public static CustomClassicTimeSettingsDialog NewInstance(
            GameStartDialog gameStartDialog,
            ClassicTimeSettings timeSettings,
            ChronoOptions chronoOptions)
        {
            // The constructor is private, so every instance passes through Init and then
            // AdjustSize before it is returned.
            var classicDialog = new CustomClassicTimeSettingsDialog(
                gameStartDialog, timeSettings, chronoOptions);
            classicDialog.Init();
            classicDialog.AdjustSize();
            return classicDialog;
        }

        protected override bool TryValidateTime(out int firstAlarmTime, out int time)
        {
            // An empty field reads as 0. Text that is not a plain integer, or that exceeds the
            // range of int, also reads as 0.
            firstAlarmTime = FirstAlarmTimeEntryVar!.Text.Any()
                && int.TryParse(FirstAlarmTimeEntryVar.Text, out int parsedFirstAlarmTime)
                ? parsedFirstAlarmTime
                : 0;
            // An empty or non-integer entry becomes 0 and goes through the same check as any
            // typed value.
            time = RoundTimeEntryVar!.Text.Any() && int.TryParse(RoundTimeEntryVar.Text, out int parsedTime) ? parsedTime : 0;
            string? roundTimeErrorMessage = ClassicGameStartDialog.GetEnteredTimeErrorMessage(time);

            if (roundTimeErrorMessage != null)
            {
                ShowToast(roundTimeErrorMessage);
            }

            // Validation passes only when the check returns no message. The toast is the only
            // feedback given on failure.
            return roundTimeErrorMessage == null;
        }

        protected override TimeSettings CreateTimeSettings(int time, bool isChronoEnabled)
        {
            // The entry is in minutes but the settings are stored in seconds, so 5 minutes is kept
            // as 300.
            return new ClassicTimeSettings(time * 60, isChronoEnabled);
        }

        protected override bool ShouldDisplaySecondAlarmCheckBox => false;

        /// <summary>
        /// This converts stored seconds back to whole minutes for the entry, truncating any
        /// remainder, so 330 seconds shows as 5.
        /// </summary>
        public override int RoundTimeEntryValue => (int)(SecondAlarmRoundTime / 60d);

        public override double RoundTimeMainLabelWidth => 200;

        public override string RoundTimeMainLabelText => "Temps par joueur";

        public override string RoundTimeSecondaryLabelText => "min";

        public override bool ShouldDisplayFirstAlarmLayout => false;

        public override bool ShouldDisplayChronoEnablingCheckBox => false;
    }
}
