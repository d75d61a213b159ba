using TalreLia.game;
using TalreLia.pages;

namespace TalreLia.dialogs;

/// <summary>
/// Dialogue personnalisé des paramètres du temps d'un match en duplicate.
/// </summary>
public class CustomDuplicateTimeSettingsDialog : CustomTimeSettingsDialog
{
    //################
    // CONSTRUCTEUR
    //################

    private CustomDuplicateTimeSettingsDialog(GameStartDialog gameStartDialog, DuplicateTimeSettings timeSettings, ChronoOptions chronoOptions, bool isTournamentMode)
            : base(gameStartDialog, timeSettings, chronoOptions, isTournamentMode)
    {
    }



    //###################
    // METHODES STATIQUES
    //###################

    /// <summary>
    /// Crée et initialise un nouveau dialogue personnalisé des paramètres du temps d'un match en duplicate.
    /// </summary>
    /// <param name="basePage">
    /// La page de base.
    /// </param>
    /// <param name="gameStartDialog">
    /// Le dialogue de début de match.
    /// </param>
    /// <param name="timeSettings">
    /// Les paramètres du temps à afficher.
    /// </param>
    /// <param name="chronoOptions">
    /// Les options de chronomètre.
    /// </param>
    /// <param name="isTournamentMode">
    /// <b>true</b> si le dialogue est utilisé en mode tournoi, <b>false</b> sinon.
    /// </param>
    /// <returns>
    /// Le nouveau dialogue.
    /// </returns>
    public static CustomDuplicateTimeSettingsDialog NewInstance(BasePage basePage, GameStartDialog gameStartDialog, DuplicateTimeSettings timeSettings, ChronoOptions chronoOptions, bool isTournamentMode)
    {
        // The constructor is private, so this factory is the only way to get an instance, and
        // every instance goes through Init and then AdjustSize before it is returned.
        CustomDuplicateTimeSettingsDialog dialog = new CustomDuplicateTimeSettingsDialog(gameStartDialog, timeSettings, chronoOptions, isTournamentMode);
        dialog.Init();
        dialog.AdjustSize();
        return dialog;
    }



    //#############################
    // ACCES METHODES ET ATTRIBUTS
    //#############################

    /// <inheritdoc />
    protected override TimeSettings CreateTimeSettings(int roundTime, bool isChronoEnabled)
    {
        // Overridden so that the settings built by the base dialog are of the duplicate type,
        // matching the DuplicateTimeSettings this dialog receives when it is created.
        return new DuplicateTimeSettings(roundTime, IsChronoEnabled);
    }
}
