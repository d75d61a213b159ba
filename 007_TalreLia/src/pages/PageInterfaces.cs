/*
 * Callbacks and accessors that pages expose to dialogs and game logic. IChoosePlayerHandler
 * receives a chosen tournament player and a password retrieved through a password dialog.
 * ILoadingGamePage gets either GameLoaded, with the storage and training mode, or
 * GameLoadingFailed. IConnectedMenuPage adds showing dialogs and finding them by id on top of the
 * game-start settings. IToppingAndClassicLayout hands out the labels, grids and buttons that show
 * entered words and round results, along with their visibility choices.
 */
using TalreLia.dialogs;
using TalreLia.save;
using TalreLia.ToppingTournament;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Controls;

namespace TalreLia.pages;

public interface IChoosePlayerHandler
{

    /// <summary>
    /// trySkipPasswordStep defaults to false, so skipping the password step has to be asked for
    /// explicitly.
    /// </summary>
    public void PlayerChosen(TournamentPlayer player, IdentificationType identificationType, bool trySkipPasswordStep = false);

    /// <summary>
    /// The tournaments list dialog and the tournament info both default to null and can be omitted.
    /// </summary>
    public void PasswordRetrieved(PlayerPasswordDialog dialog, TournamentPlayer player, string password, IdentificationType identificationType, TournamentsListDialog tournamentsListDialog = null, DownloadedTournamentInfo tournamentToOpenInfo = null);

}

public interface IConnectedMenuPage : IGameStartDialogPage
{

    public void ShowDialog(BaseDialog dialog);

    public bool IsClicking { get; }

    public BaseDialog FindDialogById(string dialogId);

}

public interface ILoadingGamePage
{

    public void ShowLoadGameDialog();

    public void GameLoaded(IGameStorage gameStorage, TrainingMode mode);

    public void GameLoadingFailed();

}

public interface IToppingAndClassicLayout
{

    public Grid BestEnteredWordLayout { get; }

    public CustomStackLayout LastEnteredWordLayout { get; }

    public Grid LastRoundResultLayout { get; }

    public Label LastEnteredWordTitleLabel { get; }

    public CustomSpannableLabel LastEnteredWordWordLabel { get; }

    public Label LastEnteredWordPositionLabel { get; }

    public Label LastEnteredWordScoreLabel { get; }

    public Grid LastEnteredWordValidityInfoContainer { get; }

    public Label LastEnteredWordValidityInfoLabel { get; }

    public CustomImageGridButton LastEnteredWordInfoButton { get; }

    public Grid BestEnteredWordLayoutContent { get; }

    public Label BestEnteredWordTitleLabel { get; }

    public bool IsTemporaryWordInWordsList { get; }

    public CustomSpannableLabel ClassicScoreResultLabel { get; }

    public CustomImageGridButton ClassicScoreResultInfoButton { get; }

    public CustomSpannableLabel ClassicWordResultWordLabel { get; }

    public Label ClassicWordResultPositionLabel { get; }

    public Label ClassicWordResultScoreLabel { get; }

    public CustomImageGridButton ClassicWordResultInfoButton { get; }

    public bool ShouldShowWordInfoIcon { get; }

    public bool IsTalreLiaTopping { get; }

    public Grid ToppingLastRoundWordLayout { get; }

    public HorizontalStackLayout ToppingLastRoundScoreLayout { get; }

    public LayoutTool.VisibilityType StartUserPlayBestEnteredWordLayoutVisibility { get; }

    /// <summary>
    /// Unlike the visibility properties, these two take isFirstRound, so their result can differ on
    /// the first round.
    /// </summary>
    public LayoutTool.VisibilityType AddLetterBestEnteredWordLayoutVisibility(bool isFirstRound);

    public LayoutTool.VisibilityType AddLetterLastRoundResultLayoutVisibility(bool isFirstRound);

    public LayoutTool.VisibilityType InitSpectateLayoutBestEnteredWordLayoutVisibility { get; }

}
