/*
 * A dialog lets the user pick themselves from a list of licensed tournament players by typing the
 * start of their last name. Each text change refills a shared filtered list, sorts it, and shows
 * it in the list view, or shows a placeholder when it is empty. Tapping a row opens a confirmation
 * dialog. Only when that is confirmed does the picker close and the handler receive the player,
 * together with the identification type given at construction. The constructor is protected, so
 * callers go through NewInstance, which adds the update button before calling Init and AdjustSize.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Layouts;
using static TalreLia.ToppingTournament.TournamentConfig;

namespace TalreLia.dialogs;

public partial class TournamentChooseLicenciesPlayerDialog : BaseAskDialog
{
    /// <summary>
    /// This one list is reused across keystrokes: it is cleared and refilled in place, then wrapped
    /// in a new list source each time.
    /// </summary>
    private List<TournamentPlayer> FilteredPlayers { get; } = new List<TournamentPlayer>();

    protected TournamentChooseLicenciesPlayerDialog(IChoosePlayerHandler choosePlayerHandler, List<TournamentPlayer> allPlayers, IdentificationType identificationType) : base("Choisissez le joueur", null, "not_subscribed_player_dialog", false, true)
    {
        InitializeComponent();
        this.ChoosePlayerHandler = choosePlayerHandler;
        this.AllPlayers = allPlayers;
        this.IdentificationType = identificationType;
    }

    private IChoosePlayerHandler ChoosePlayerHandler { get; }
    private List<TournamentPlayer> AllPlayers { get; }
    private IdentificationType IdentificationType { get; }

    /// <summary>
    /// This is the fraction of the default screen height used for the list area: 1/3 (about 0.33)
    /// on phones and 1.6/3 (about 0.53) elsewhere.
    /// </summary>
    private static double ListViewHeightScale => (PlatformTool.IsPhone ? 1 : 1.6) / 3;

    public static TournamentChooseLicenciesPlayerDialog NewInstance(BasePage basePage, IChoosePlayerHandler choosePlayerHandler, List<TournamentPlayer> players, IdentificationType identificationType)
    {
        TournamentChooseLicenciesPlayerDialog dialog = new TournamentChooseLicenciesPlayerDialog(choosePlayerHandler, players, identificationType);
        
        dialog.SetButton(BaseAskDialog.ButtonType.NEUTRAL, "Mettre à jour", () =>
        {
            // Once the licence file check finishes, this picker is dismissed and DatabaseTool
            // shows a fresh one. This instance's AllPlayers is never refreshed in place.
            BasePage.CheckForNewLicenciesFileVersion(true, false, () =>
            {
                dialog.Dismiss();
                DatabaseTool.ShowLicenciesPlayersList(basePage, choosePlayerHandler, true, identificationType, false);
            });
        }, false);

        dialog.Init();
        dialog.AdjustSize();
        return dialog;
    }

    private void LastNameEntryEntryVar_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        FilteredPlayers.Clear();
        // With fewer than two characters typed, the list stays empty and the placeholder is shown.
        // Matching is a prefix match that ignores case and accents: typing "le" matches "Lévêque",
        // because both sides are lowercased and stripped of diacritics before StartsWith.
        if (e.NewTextValue.Length >= 2)
        {
            foreach (TournamentPlayer player in AllPlayers)
            {
                if (TextTool.RemoveDiacritics(player.LastName.ToLower()).StartsWith(TextTool.RemoveDiacritics(e.NewTextValue.ToLower())))
                {
                    FilteredPlayers.Add(player);
                }
            }
        }

        // Sorting is ordinal on the names as stored, not on the normalized text. For example,
        // "Dupont" sorts before "de Vries" because 'D' comes before 'd' in character code order.
        FilteredPlayers.Sort(new PlayersSortComparer());

        UpdatePlayersListView();
    }
    
    private void UpdatePlayersListView()
    {
        PlayersListViewVar.ItemsSource = PlayersListSource.NewInstance(FilteredPlayers);
        DisplayListView(FilteredPlayers.Count > 0);
    }

    protected override void Init(BasePage basePage = null)
    {
        base.Init(basePage);
        InitMessage();
        InitNameEntry();
        InitPlayersListView();
        InitNotInListLabel();
        
        // The placeholder and the list view get the same height, so swapping their visibility does
        // not change the dialog's size.
        UpdateListViewHeight();
    }
    
    private void UpdateListViewHeight()
    {
        ListViewPlaceholderVar.HeightRequest = ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Height) * ListViewHeightScale;
    }
    
    private void UpdatePlayersListViewHeight()
    {
        PlayersListViewVar.HeightRequest = ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Height) * ListViewHeightScale;
    }

    /// <summary>
    /// Both heights are recomputed from the screen resolution on every size change, keeping the
    /// placeholder and the list equal.
    /// </summary>
    public override void OnSizeUpdated(double width, double height)
    {
        base.OnSizeUpdated(width, height);
        UpdateListViewHeight();
        UpdatePlayersListViewHeight();
    }

    private void InitMessage()
    {
        this.ExplanationLabelVar.Text = "Entrez les premières lettres de votre nom";
    }

    private void InitNameEntry()
    {
        LastNameEntryVar.FontSize = PlatformTool.IsPhone ? 17 : 19;
        LastNameEntryVar.TextChanged += LastNameEntryEntryVar_OnTextChanged;
    }

    private void InitPlayersListView()
    {
        this.PlayersListViewVar.SelectionChanged += PlayersListView_OnSelectionChanged;
        this.PlayersListViewVar.ItemTemplate = new DataTemplate(PlayersListViewCell.GetPlayersListViewCell);
        UpdatePlayersListViewHeight();
        UpdatePlayersListView();
    }

    private void PlayersListView_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // Only a single selection is acted on. The selection is cleared 50 ms later so that
        // tapping the same row again raises SelectionChanged again. That clearing raises a change
        // with zero items, which this count check ignores.
        if (e.CurrentSelection.Count == 1)
        {
            PlayersListViewItemViewModel model = e.CurrentSelection[0] as PlayersListViewItemViewModel;
            PlayersListView_OnItemTapped(model);
            DelayTool.DelayUiThreadAction(50, () => PlayersListViewVar.SelectedItem = null);
        }
    }

    private void PlayersListView_OnItemTapped(PlayersListViewItemViewModel model)
    {
        if (model != null)
        {
            AskPlayerConfirmation(ChoosePlayerHandler, this, model.Player, IdentificationType);
        }
    }

    private static void AskPlayerConfirmation(IChoosePlayerHandler choosePlayerHandler, BaseDialog baseDialog, TournamentPlayer player, IdentificationType identificationType)
    {
        // The picker is passed in as baseDialog so that the confirm action can dismiss it. Cancel
        // leaves the picker open. The player's string form is put into the question, with a
        // no-break space before the question mark.
        BaseAskDialog dialog = SimpleAskDialog.NewInstance(BaseDialog.BasePage, "Voulez-vous vraiment jouer en tant que " + player + "\u00A0?", "sure_to_play_as_this_player_dialog");
        
        dialog.SetButton(BaseAskDialog.ButtonType.NEUTRAL, "Annuler");
        dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Confirmer", () =>
        {
            baseDialog.Dismiss();
            choosePlayerHandler.PlayerChosen(player, identificationType);
        });
        
        BaseDialog.BasePage.ShowDialog(dialog);
    }

    private void DisplayListView(bool display)
    {
        PlayersListViewVar.IsVisible = display;
        ListViewPlaceholderVar.IsVisible = !display;
    }

    public override void Show(Grid mainLayout)
    {
        base.Show(mainLayout);
        // The name entry gets focus half a second after the dialog is shown.
        DelayTool.DelayUiThreadAction(500, () => this.LastNameEntryVar.Focus());
    }

    private void InitNotInListLabel()
    {
        NotInListLabelVar.FormattedText =
            TextTool.MakeBold("Vous n'êtes pas dans la liste, ou vos informations sont erronées ? Essayez de //mettre à jour// la base de données des licencié(e)s.",
                              GetMessageFontSize());

        NotInListLabelVar.FontSize = GetMessageFontSize();
    }

    public override void Dismiss(BasePage page = null)
    {
        // The entry gives up input focus before the dialog is removed.
        LastNameEntryVar.Unfocus();
        base.Dismiss(page);
    }

    protected override Grid MainDialogLayout => TournamentChooseLicenciesPlayerDialogMainLayoutVar;
    protected override Label DialogTitleLabel => TournamentChooseLicenciesPlayerDialogTitleLabelVar;
    protected override Grid ButtonsGrid => TournamentChooseLicenciesPlayerDialogButtonsGridVar;
    /// <summary>
    /// No base message label is used; the instructions go into ExplanationLabelVar instead.
    /// </summary>
    protected override CustomSpannableLabel MessageLabel => null;
    protected override Grid CrossToQuitLayout => TournamentChooseLicenciesPlayerDialogTitleLayoutVar;

    private class PlayersSortComparer : IComparer<TournamentPlayer>
    {
        /// <summary>
        /// Players are ordered ordinally by last name, then by first name when last names are
        /// equal. Both arguments are asserted to be non-null.
        /// </summary>
        public int Compare(TournamentPlayer player1, TournamentPlayer player2)
        {
            AssertTool.AssertNotNull(player1);
            AssertTool.AssertNotNull(player2);
            int result = String.Compare(player1.LastName, player2.LastName, StringComparison.Ordinal);
            if (result == 0)
            {
                result = String.Compare(player1.FirstName, player2.FirstName, StringComparison.Ordinal);
            }

            return result;
        }
    }
}
