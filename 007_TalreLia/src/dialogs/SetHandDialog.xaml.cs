/*
 * A dialog where the player sets the hand of letters for the next training round. Letters are
 * added from an on-screen keyboard, removed by tapping hand tiles, rejected all at once, or
 * generated at random. Two hands are kept: OldHandLetters holds the leftover letters from the
 * previous round, and NewHandLetters is the hand being edited. After each edit,
 * UpdateCurrentHandLetters redraws the hand row and UpdateStillInBagNumberTile recomputes the
 * keyboard counts from the board's remaining letters minus the new hand. Démarrer checks the
 * hand's size, its jokers and its vocabulary level before StartNextRound, which clears
 * IsDismissedManually so that Dismiss skips its reset steps. Instances come from NewInstance,
 * which runs the constructor, then Init, then AdjustSize.
 */
using TalreLia.board;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.uiutils.tilelayout;
using TalreLia.utils;
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SetHandDialog : RowAndKeyboardDialog
{
    /// <summary>
    /// Height of the label above the hand row, which counts toward AdditionalItemsFixedHeight.
    /// </summary>
    internal const double HAND_LETTERS_LABEL_HEIGHT = 30;

    /// <summary>
    /// Bottom margin under the hand row: 20 on phones and 40 otherwise. Its vertical thickness also
    /// counts toward the fixed height.
    /// </summary>
    internal static Thickness handLettersRowMargin = new Thickness(0, 0, 0, PlatformTool.IsPhone ? 20 : 40);

    /// <summary>
    /// Starts true. StartNextRound sets it false before dismissing, so Dismiss only resets the
    /// round vocabulary level and re-inserts the word joker when the dialog is closed without
    /// starting a round.
    /// </summary>
    private bool IsDismissedManually { get; set; } = true;

    public SetHandDialog(HandLetters existingHandLetters) : base("set_hand_dialog",
        /* On left of screen except if landscape */ BasePage.ScreenTool.IsLandscape()
            ? LeftOrRight.RIGHT
            : LeftOrRight.LEFT)
    {
        InitializeComponent();
        // The old hand gets a joker only when the passed hand is non-empty, that is, a leftover.
        // The new hand tries to get one even when empty, so a fresh hand already holds the joker
        // in a joker game.
        OldHandLetters = CreateOldHandLetters(existingHandLetters);
        NewHandLetters = CreateNewHandLetters(existingHandLetters);

        HandLettersLabelVar.FontSize = PlatformTool.IsPhone ? 18 : 20;
    }

    /// <summary>
    /// Casts the shared base page, so any page other than a TrainingPage throws
    /// InvalidCastException.
    /// </summary>
    private static TrainingPage TrainingPage => (TrainingPage)BasePage;
    private HandLetters OldHandLetters { get; }

    private HandLetters NewHandLetters { get; }

    protected override int RowTilesNumber => OldHandLetters.MaxLettersNumber;
    /// <summary>
    /// The literal 40 matches the ButtonsGridVar.HeightRequest set in Init.
    /// </summary>
    protected override double AdditionalItemsFixedHeight =>
        HAND_LETTERS_LABEL_HEIGHT + handLettersRowMargin.VerticalThickness + 40 +
        BaseDialog.buttonsGridMargin.VerticalThickness;
    /// <summary>
    /// Set only through SetHandLettersRejected. It is passed on to StartNextRoundWithLetters.
    /// </summary>
    private bool AreAllLettersRejected { get; set; }
    /// <summary>
    /// Column 3, row 4 of the keyboard grid. GetStillNumberTileLayout turns this into a child
    /// index.
    /// </summary>
    protected override Pair<int, int> StillOverallNumberTilePosition => new Pair<int, int>(3, 4);

    /* Ask confirmation only if hand has at least one letter and has already at least one move on board
       because when the move is canceled, it will be asked to start a new round and re-use the same
       hand in any case */
    private bool ShouldAskConfirmation => !AreAllLettersRejected && TrainingPage.Board.MovesNumber > 0 &&
                                          !OldHandLetters.IsEmpty;

    /// <summary>
    /// Init has to run before AdjustSize because Init adds the buttons and the extra tiles that the
    /// size depends on.
    /// </summary>
    public static SetHandDialog NewInstance(BasePage basePage, HandLetters existingHand)
    {
        SetHandDialog setHandDialog = new SetHandDialog(existingHand);
        setHandDialog.Init();
        setHandDialog.AdjustSize();
        return setHandDialog;
    }

    protected override void Init(BasePage? basePage = null)
    {
        base.Init(basePage);

        ButtonsGridVar.HeightRequest = 40;
        // On the first round the dialog cannot be cancelled. The back button then closes the whole
        // page instead.
        SetCancelable(!TrainingPage.IsFirstRound);

        ISimpleLabelButton backButton = BaseAskDialog.CreateButton(BackButton_OnClicked,
            TrainingPage.IsFirstRound ? "Retour au menu" : "Retour");
        Grid.SetColumn((View)backButton, 0);
        ButtonsGridVar.Children.Add((View)backButton);

        ISimpleLabelButton beginButton = BaseAskDialog.CreateButton(BeginButton_OnClicked, "Démarrer");
        Grid.SetColumn((View)beginButton, 1);
        ButtonsGridVar.Children.Add((View)beginButton);

        // Two star columns of equal weight give the back and begin buttons half the width each.
        for (int i = 0; i < 2; i++)
        {
            ButtonsGridVar.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(50, GridUnitType.Star)
            });
        }

        // Without this call the keyboard counts would ignore the letters already in the hand.
        UpdateStillInBagNumberTile();
    }

    protected override void InitAdditionalTiles(bool isFirstTime, List<char> lettersPull)
    {
        base.InitAdditionalTiles(isFirstTime, lettersPull);

        // The reject and random tiles go in columns 4 and 5 of row 4, next to the overall-count
        // tile in column 3.
        InitRejectHandTile();
        InitRandomHandTile();
    }

    protected override IReliquateDialogOverallStillNumberTileLayout GetStillNumberTileLayout()
    {
        // Index is column + 6 × row, which assumes six children per row in order. For (3, 4) this
        // gives 3 + 24 = 27.
        return (IReliquateDialogOverallStillNumberTileLayout)LettersKeyboardGrid.Children[
            StillOverallNumberTilePosition.first + 6 * StillOverallNumberTilePosition.second];
    }

    public override void KeyPressed(char letter)
    {
        // Keyboard children are in alphabetical order, so 'C' - 'A' = 2 selects the third tile.
        // The letter must be an uppercase A–Z.
        ClickOnKeyboardTile((IReliquateLetterTileLayout)LettersKeyboardGrid.Children[letter - 'A'], letter);
    }

    public override void EnterKeyPressed()
    {
        // Enter runs the same validation as the Démarrer button.
        BeginButton_OnClicked(null, EventArgs.Empty);
    }

    public override void SpaceKeyPressed()
    {
        AddJoker();
    }

    public override void BackspaceKeyPressed()
    {
        // Removes the last letter through ClickOnLetterToRemove, so a locked leftover tile shows a
        // toast instead of being removed.
        int last = NewHandLetters.LastLetterIndex;
        if (last >= 0)
            ClickOnLetterToRemove(last);
        else
            ShowNoLettersInHandToast();
    }

    public override void InterrogationPointEntered()
    {
        AddJoker();
    }

    private void AddJoker()
    {
        // The joker tile is child 26, right after 'Z'. The joker is written as a space character.
        ClickOnKeyboardTile((IReliquateLetterTileLayout)LettersKeyboardGrid.Children[26], ' ');
    }

    private void InitRejectHandTile()
    {
        GridButton rejectHandTile = InstantiateIconTile("reject_hand_tile_background", RejectHandTile_OnClicked);

        LettersKeyboardGrid.Add(rejectHandTile, 4, 4);
    }

    private void InitRandomHandTile()
    {
        GridButton randomHandTile = InstantiateIconTile("generate_hand_tile_background", RandomHandTile_OnClicked);

        LettersKeyboardGrid.Add(randomHandTile, 5, 4);
    }

    /// <summary>
    /// Wraps an image in a GridButton whose invalidation is tied to the tile layout. Clicks are
    /// forwarded with their sender and arguments to the given handler.
    /// </summary>
    private GridButton InstantiateIconTile(string imageName, Action<object?, EventArgs> clickedAction)
    {
        SetHandDialogIconTileLayout tileLayout = new SetHandDialogIconTileLayout(this, null);
        GridButton tileButton = new GridButton(tileLayout.Invalidate);
        tileLayout.SetModel(tileButton);

        CustomImage background = new CustomImage
        {
            ImageSourceName = imageName
        };

        tileButton.Add(tileLayout);
        tileButton.Add(background);

        tileButton.Clicked += (sender, args) => { clickedAction(sender, args); };

        return tileButton;
    }

    private void RejectHandTile_OnClicked(object? sender, EventArgs e)
    {
        // Rejecting needs at least one letter in the hand. Otherwise it clears the hand, re-adds
        // the joker if one is still available, records the rejection and refreshes the view. A
        // confirmation is asked first only when ShouldAskConfirmation holds.
        if (NewHandLetters.IsEmpty)
        {
            ShowNoLettersInHandToast();
            return;
        }

        if (ShouldAskConfirmation)
        {
            // Example: a leftover of 3 letters plus 2 added gives 5 > 3, so the question also
            // mentions the new letters.
            string question = (NewHandLetters.LettersNumber > OldHandLetters.LettersNumber
                ? "Souhaitez-vous rejeter les nouvelles lettres ainsi que le reliquat ?"
                : "Souhaitez-vous rejeter le reliquat ?");
            BaseAskDialog askDialog = SimpleAskDialog.NewInstance(BasePage, question,
                "ask_hand_dialog_reject_letters_dialog", true);
            askDialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Retour", null);

            askDialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Rejeter", () =>
            {
                NewHandLetters.Clear();
                TryAddJoker();
                SetHandLettersRejected();
                UpdateCurrentHandLetters();
                UpdateStillInBagNumberTile();
            });

            BasePage.ShowDialog(askDialog);
        }
        else
        {
            NewHandLetters.Clear();
            TryAddJoker();
            SetHandLettersRejected();
            UpdateCurrentHandLetters();
            UpdateStillInBagNumberTile();
        }
    }

    private void TryAddJoker()
    {
        // In a joker game, the joker is appended at the end (index -1) only while the board's pull
        // still contains a space.
        if (TrainingPage.StoredIsJokerGame && BaseLettersPull.GetLettersPull(TrainingPage.Board).Contains(' '))
            NewHandLetters.AddLetter(' ', -1);
    }

    private void ShowNoLettersInHandToast()
    {
        BaseDialog.ShowToast("Il n'y a pas de lettres dans la main");
    }

    private void RandomHandTile_OnClicked(object? sender, EventArgs e)
    {
        // The callback applies the generated hand and refreshes the view. If the page reports that
        // all letters were rejected, the flag is set here too.
        TrainingPage.TryGenerateNewHand(NewHandLetters, newHandLetters =>
        {
            NewHandLetters.Apply(newHandLetters);
            if (TrainingPage.AreAllLettersRejected)
                    SetHandLettersRejected();
            UpdateCurrentHandLetters();
            UpdateStillInBagNumberTile();
        }, false);
        // Compares the stored level with the round level after the generation call. A difference
        // is reported to the player.
        if (TrainingPage.StoredVocLevel != TrainingPage.RoundVocLevel)
        {
            BaseDialog.ShowToast("Seule une main avec un top de niveau " +
                VocLevelHelper.GetDisplayName(TrainingPage.RoundVocLevel, false) + " a pu être générée");
        }
    }

    private void BeginButton_OnClicked(object? sender, EventArgs e)
    {
        string? errorMessage = null;
        // The pull excludes the new hand, so it lists what is still left to draw.
        List<char> pullLetters = BaseLettersPull.GetLettersPull(TrainingPage.Board, NewHandLetters);

        // The hand must be full unless nothing is left to draw. Example: 7 letters pulled per
        // round, 5 in the hand and a non-empty pull gives an error.
        if (NewHandLetters.LettersNumber != BoardPage.StoredPulledLettersNumber && pullLetters.Count != 0)
            errorMessage = "Complétez la main pour continuer";
        else if (TrainingPage.StoredIsJokerGame)
        {
            // if game must contain a joker, exactly one letter must be a 'space'
            if ((NewHandLetters.JokersNumber == 0 && pullLetters.Count(c => c == ' ') > 0)
                || (NewHandLetters.JokersNumber == 2 && pullLetters.Count != 0))
            {
                errorMessage = "Votre main doit contenir exactement un joker";
            }
        }

        if (errorMessage != null)
        {
            BaseDialog.ShowToast(errorMessage);
            return;
        }

        TryStartNextRoundWithLetters();
    }

    private void TryStartNextRoundWithLetters()
    {
        // Three outcomes: true starts the round, null means no solution exists, and false asks
        // whether to accept a top above the chosen level.
        bool? matchesVoc = BoardPage.DoesTopCorrespondsToVocLevel(NewHandLetters, TrainingPage.Board,
            TrainingPage.StoredGameSettings, TrainingPage.StoredOdsNum, TrainingPage.RoundVocLevel);
        if (matchesVoc == true)
        {
            StartNextRound();
            return;
        }

        if (matchesVoc == null)
        {
            BaseDialog.ShowToast("Il n'y a aucune solution possible avec ces lettres");
            return;
        }

        string message = "Le top ne correspond pas au vocabulaire " +
            VocLevelHelper.GetDisplayName(TrainingPage.StoredVocLevel, false) +
            " ou ne répond pas aux règles fixées pour ce vocabulaire.\nVoulez-vous tout de même valider ce tirage ?";

        BaseAskDialog askValidateHigherVocHand =
            SimpleAskDialog.NewInstance(BaseDialog.BasePage, message, "top_doesnt_correspond_to_voc_dialog", true);
        askValidateHigherVocHand.SetButton(/* negative button */ BaseAskDialog.ButtonType.NEGATIVE, "Annuler", null);
        askValidateHigherVocHand.SetButton(/* positive button */ BaseAskDialog.ButtonType.POSITIVE,
            "Valider", ForceValidateHigherVocLevelTirage);

        TrainingPage.ShowDialog(askValidateHigherVocHand);
    }

    private void StartNextRound()
    {
        // Must be cleared before Dismiss, which reads it.
        IsDismissedManually = false;

        Dismiss();
        TrainingPage.StartNextRoundWithLetters(NewHandLetters, AreAllLettersRejected);
    }

    private void ForceValidateHigherVocLevelTirage()
    {
        // Searches upward from the level just above the stored one for the first level whose top
        // matches. If none matches, i ends at VocLevel.ADULT and the round uses that value.
        VocLevel i = TrainingPage.StoredVocLevel + 1;
        // Level ADULT itself is never tested; it is the fallback value.
        while (i < VocLevel.ADULT)
        {
            if (BoardPage.DoesTopCorrespondsToVocLevel(NewHandLetters, TrainingPage.Board,
                TrainingPage.StoredGameSettings, TrainingPage.StoredOdsNum, i) is true)
            {
                break;
            }

            i++;
        }

        // Stored as the round level before StartNextRound so the round uses the level that was
        // found.
        TrainingPage.RoundVocLevel = i;

        StartNextRound();
    }

    private void BackButton_OnClicked(object? sender, EventArgs e)
    {
        if (TrainingPage.IsFirstRound) // we are on set hand dialog when the page starts
        {
            TrainingPage.ClosePage(); // no page to go back to
            return;
        }

        Dismiss();
    }

    private static HandLetters CreateOldHandLetters(HandLetters baseHandLetters)
    {
        HandLetters result = new HandLetters(baseHandLetters);

        if (!result.IsEmpty) // we are in a reliquate
            TryIncludeJoker(result);

        return result;
    }

    private static HandLetters CreateNewHandLetters(HandLetters baseHandLetters)
    {
        HandLetters result = new HandLetters(baseHandLetters);

        TryIncludeJoker(result);
        return result;
    }

    /// <summary>
    /// Puts the joker at the left, at index 0. For OldHandLetters, that places it inside the locked
    /// leftover range.
    /// </summary>
    private static void TryIncludeJoker(HandLetters oldHandLetters)
    {
        /* It must be a joker game, joker must not be already in hand and it must not be already on board */
        if (TrainingPage.StoredIsJokerGame && !oldHandLetters.Contains(' ')
            && BaseLettersPull.GetLettersPull(TrainingPage.Board).Contains(' '))
        {
            oldHandLetters.AddLetterToLeft(' ');
        }
    }

    protected override IHandTileLayout InstantiateHandTile(int rowTileIndex)
    {
        IHandDialogHandTileLayout tileLayout = new HandDialogHandTileLayout(this);
        UpdateHandTile(tileLayout, rowTileIndex);
        // The closure captures the tile index, so each tile always removes the letter at its own
        // position.
        tileLayout.Clicked += (sender, e) =>
        {
            ClickOnLetterToRemove(rowTileIndex);
        };

        return tileLayout;
    }

    private void ClickOnLetterToRemove(int rowTileIndex)
    {
        // Locked tiles belong to the leftover and can only be cleared with the reject tile.
        if (IsTileLocked(rowTileIndex))
        {
            BaseDialog.ShowToast("Cliquez sur la poubelle si vous voulez rejeter le reliquat");
            return;
        }

        RemoveLetterFromHand(rowTileIndex);
    }

    private void RemoveLetterFromHand(int tileIndex)
    {
        NewHandLetters.RemoveAt(tileIndex);
        UpdateCurrentHandLetters();
        UpdateStillInBagNumberTile();
    }

    private void UpdateStillInBagNumberTile()
    {
        // Refreshes the count on every letter key and the overall count, not only the tile that
        // changed.
        List<char> lettersPull = BaseLettersPull.GetLettersPull(TrainingPage.Board, NewHandLetters);

        InitKeyboardPureLetters(false, lettersPull);
        InitStillOverallNumberTile(false, lettersPull);
    }

    private void UpdateHandTile(IHandDialogHandTileLayout handTileLayout, int rowTileIndex)
    {
        // A position past the hand's letters is shown as empty, a leftover position as locked, and
        // any other as a filled, removable tile.
        char? letter = NewHandLetters.GetLetterAt(rowTileIndex);

        if (letter == null)
        {
            handTileLayout.SetIsEmpty();
        }
        else if (IsTileLocked(rowTileIndex))
        {
            handTileLayout.SetIsLocked(letter.Value);
        }
        else
        {
            handTileLayout.SetIsFilled(letter.Value);
        }
    }

    private bool IsTileLocked(int letterTileIndex)
    {
        // Example: with a 3-letter leftover and confirmation required, tiles 0 to 2 are locked.
        // With no move on the board, or after a rejection, no tile is locked.
        return ShouldAskConfirmation && letterTileIndex < OldHandLetters.LettersNumber;
    }

    protected override void ClickOnKeyboardTile(IReliquateLetterTileLayout keyboardTileLayout, char letter)
    {
        // Adding a letter only updates the tapped key's count and the overall count, not the whole
        // keyboard.
        void AddLetterToHandRunnable()
        {
            NewHandLetters.AddLetter(letter, -1);
            UpdateCurrentHandLetters();
            UpdateStillInBagNumberTile(keyboardTileLayout, letter);
        }

        int pulledLettersNumber = BoardPage.StoredPulledLettersNumber;
        // A full hand blocks further additions, whatever the letter.
        if (NewHandLetters.LettersNumber == pulledLettersNumber)
        {
            BaseDialog.ShowToast("Il y a déjà " + pulledLettersNumber +
                " lettres dans votre main : cliquez sur les lettres en haut pour en supprimer");
            return;
        }

        // CanPullLetter decides whether the bag still has this letter once the hand is taken into
        // account.
        if (!TrainingPage.CanPullLetter(NewHandLetters, letter))
            BaseDialog.ShowToast(GetCantPullLetterMessage(letter));
        else
            AddLetterToHandRunnable();
    }

    private void UpdateStillInBagNumberTile(IReliquateLetterTileLayout tileLayout, char tileLetter)
    {
        List<char> lettersPull = BaseLettersPull.GetLettersPull(TrainingPage.Board, NewHandLetters);
        UpdateStillInBagNumberTile(tileLayout, tileLetter, lettersPull, true);
    }

    private void UpdateStillInBagNumberTile(IReliquateLetterTileLayout tileLayout, char tileLetter,
        List<char> lettersPull, bool updateOverallTilesNumber)
    {
        // Example: if two 'E's remain in the pull after the hand, the 'E' key shows 2.
        int selectableNumber = lettersPull.Count(c => c == tileLetter);
        tileLayout.StillLettersNumber = selectableNumber;

        if (updateOverallTilesNumber)
            InitStillOverallNumberTile(false, lettersPull);
    }

    private static string GetCantPullLetterMessage(char pulledLetter)
    {
        return "Il n'y a plus de " +
            (pulledLetter == ' '
                ? "joker"
                : "lettre " + pulledLetter) + " dans le sac";
    }

    private void UpdateCurrentHandLetters()
    {
        // Assumes the row layout holds RowTilesNumber hand tiles in position order.
        for (int i = 0; i < RowTilesNumber; i++)
        {
            IHandDialogHandTileLayout handTileLayout = (IHandDialogHandTileLayout)RowTilesLayout.Children[i];
            UpdateHandTile(handTileLayout, i);
        }
    }

    private void SetHandLettersRejected()
    {
        // Rejecting when there is no leftover does not count as a rejection.
        AreAllLettersRejected = !OldHandLetters.IsEmpty;
    }

    public override void Dismiss(BasePage? page = null)
    {
        base.Dismiss(page);

        // The main button is re-enabled on every close, whether or not a round starts.
        TrainingPage.EnableMainButton(true);
        if (IsDismissedManually)
        {
            TrainingPage.ResetRoundVocLevel();
            TrainingPage.TryInsertWordJokerBack();
        }
    }

    /// <summary>
    /// These map the base dialog's abstract layouts onto the elements named in this dialog's XAML.
    /// </summary>
    protected override Grid MainDialogLayout => SetHandDialogMainLayoutVar;
    protected override Grid LettersKeyboardGrid => SetHandDialogLettersKeyboardGridVar;
    protected override CustomStackLayout RowTilesLayout => SetHandDialogHandLettersRowLayoutVar;
}
