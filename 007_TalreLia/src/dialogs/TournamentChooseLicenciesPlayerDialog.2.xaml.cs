/*
 * Shows a searchable list of tournament players and hands the chosen one back to the dialog's
 * caller. Each keystroke in the name entry rebuilds the list, filtered and sorted by last then
 * first name. Selecting a row sets the player's club licensee from a matching player code or the
 * current club, picks an identification type, and confirms through AskPlayerConfirmation, which
 * reports the result and dismisses. Tapping the not-in-list label dismisses with an unknown
 * licensee instead.
 */
using TalreLia._toolkit.popup;
using TalreLia.catalog;
using TalreLia.ToppingTournament;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.managers;
using TalreLia.pages;
using CommunityToolkit.Maui;
using Microsoft.Maui.Controls.Shapes;
using Colors = Microsoft.Maui.Graphics.Colors;
using Color = Microsoft.Maui.Graphics.Color;

namespace TalreLia.dialogs;

public partial class TournamentChooseLicenciesPlayerDialog : BaseAskDialog
{
    public TournamentChooseLicenciesPlayerDialog() {
        InitializeComponent();
    }


    private void LastNameEntryEntryVar_OnTextChanged(object sender, TextChangedEventArgs e) {
        UpdatePlayersListView();
    }


    private void UpdatePlayersListView() {
        PlayersListViewVar.ItemsSource = null;
        // Empty search text keeps every player; otherwise a player matches when the text appears
        // in the last name or the licensee number, ignoring case, so "dup" keeps "Dupont" and
        // "123" keeps licensee 412345.
        PlayersListViewVar.ItemsSource = Players.List.Where(p => LastNameEntryVar.Text.IsNullOrEmpty() || p.LastName.ContainsInvariantCultureIgnoreCase(LastNameEntryVar.Text) || p.Licensee.ToString().ContainsInvariantCultureIgnoreCase(LastNameEntryVar.Text)).Order(new PlayersSortComparer()).Select(player => new PlayersListViewItemViewModel(player, true));
    }

    /// <summary>
    /// The validate button is hidden because a row selection or a tap on the not-in-list label ends
    /// the dialog.
    /// </summary>
    protected override void Init(BasePage? basePage = null) {
        InitMessage();
        InitNameEntry();
        InitPlayersListView();
        InitNotInListLabel();
        UpdatePlayersListView();
        SetDialogButtonsGrid(TournamentChooseLicenciesPlayerDialogButtonsGridVar);
        HideValidateButton();
    }

    private void UpdateListViewHeight() {
        // The placeholder fills the space under the title while the list is visible, e.g. layout
        // 600 and title 80 give 490; otherwise it collapses to 0.
        ListViewPlaceholderVar.HeightRequest = PlayersListViewVar.IsVisible ? MainLayout.Height - TournamentChooseLicenciesPlayerDialogTitleLayoutVar.Height - 30 : 0;
    }

    private void UpdatePlayersListViewHeight() {
        // Math.Max clamps to 0 when the title, action button and entry together are taller than
        // the layout.
        PlayersListViewVar.HeightRequest = Math.Max(0, MainLayout.Height - TournamentChooseLicenciesPlayerDialogTitleLayoutVar.Height - ScreenUtils.GetActionButtonHeight() - LastNameEntryVar.Height);
    }

    public override void OnSizeUpdated(double width, double height) {
        base.OnSizeUpdated(width, height);
        UpdateListViewHeight();
        UpdatePlayersListViewHeight();
        SetSizeAndMargins(TournamentChooseLicenciesPlayerDialogTitleLabelVar);
        SetSizeAndMargins(ExplanationLabelVar);
        SetSizeAndMargins(LastNameEntryVar);
        SetSizeAndMargins(NotInListLabelVar);
        PlayersListViewVar.HeightRequest = GetButtonSize();
        // Width is the device-adapted 240 units, capped at 10 less than the layout width so the
        // list never overflows a narrow screen.
        PlayersListViewVar.WidthRequest = Math.Min(ScreenUtils.AdaptSizeToDesignAndDeviceRatio(240, true), MainLayout.Width - 10);

        // Labels created by the item template are sized the same way as the dialog's own labels.
        PlayersListViewVar.GetVisualTreeDescendants().OfType<Label>().ToList().ForEach(SetSizeAndMargins);
        PlayersListViewVar.Background = new Color(WindowManagerUtils.OutContainerColor);
    }

    private void InitMessage() {
        ExplanationLabelVar.Text = LangUtils.MsgTournamentChooseLicenciesPlayerDialog;
        ExplanationLabelVar.Style = AppStyles.GetLargeTextStyle();
        ExplanationLabelVar.TextColor = new Color(WindowManagerUtils.TextColor);
        ExplanationLabelVar.HorizontalOptions = LayoutOptions.Fill;
        ExplanationLabelVar.HorizontalTextAlignment = TextAlignment.Center;
    }

    private void InitNameEntry() {
        LastNameEntryVar.Background = new Color(WindowManagerUtils.EditTextBackgroundColor);
        LastNameEntryVar.TextColor = new Color(WindowManagerUtils.TextColor);
        LastNameEntryVar.HorizontalOptions = LayoutOptions.Center;
    }

    private void InitPlayersListView() {
        PlayersListViewVar.ItemTemplate = ListViewUtils.CreateLicenceeViewSelector();
        PlayersListViewVar.SelectionChanged += PlayersListView_OnSelectionChanged;
        PlayersListViewVar.Background = new Color(WindowManagerUtils.OutContainerColor);
    }

    private void PlayersListView_OnSelectionChanged(object? sender, SelectionChangedEventArgs e) {
        if (e.CurrentSelection.Count > 0) {
            PlayersListView_OnItemTapped((e.CurrentSelection[0] as PlayersListViewItemViewModel)!);
        }
    }

    /// <summary>
    /// The tapped player object from Players.List is modified in place; ClubLicensee is overwritten
    /// before confirmation.
    /// </summary>
    private void PlayersListView_OnItemTapped(PlayersListViewItemViewModel model) {
        var player = model.GetPlayer();

        // For a player from an unknown club, ClubLicensee and the identification type depend on
        // whether a player with the same code is already in the list.
        if(player.ClubLicensee.ToString() == Licensee.UnknownClub) {
            long FfttCode = Player.GetFfttCode(player.Licensee);

            // A code of -1 is only logged, so the dialog stays open and nothing is returned.
            if(FfttCode == -1) {
                LogUtils.Log("[TournamentChooseLicenciesPlayerDialog] Error in player selection. Warning ... . Player : " + player.ToString());
            } else {
                string? LicenseeInserted = Players.List.FirstOrDefault(p => p.GetFfttCode() == FfttCode)?.Licensee.ToString();

                if(LicenseeInserted == null) {
                    // No player with this code is listed, so the club licensee is cleared and the
                    // player is treated as Int.
                    player.ClubLicensee = string.Empty;
                    AskPlayerConfirmation(this, this, player, IdentificationType.Int);
                } else {
                    // A listed player shares the code, so its licensee becomes the club licensee
                    // and the type is ExtInt.
                    player.ClubLicensee = LicenseeInserted;
                    AskPlayerConfirmation(this, this, player, IdentificationType.ExtInt);
                }
            }

            
        } else {
            // Known-club players take the current club's licensee, or an empty string when no club
            // is set.
            player.ClubLicensee = UIManager.Club?.Licensee.ToString() ?? string.Empty;
            AskPlayerConfirmation(this, this, player, IdentificationType.Int);
        }
    }

    /// <summary>
    /// The handler gets the result before the dialog is dismissed; both arguments are this dialog
    /// when called from the tap handler.
    /// </summary>
    private static void AskPlayerConfirmation(IChoosePlayerHandler choosePlayerHandler, BaseDialog baseDialog, TournamentPlayer player, IdentificationType identificationType) {
        if(player.Classement == Player.NoRanking) {
            // Unranked players must first pass this story; any result other than the validate
            // value leaves the dialog open and returns nothing.
            InAppStories.ShowStory(251, result => {
                LogUtils.Log($"[TournamentChooseLicenciesPlayerDialog] AskPlayerConfirmation.251 result = {result}");
                if(result == InAppStory.DialogResult.ValidateButtonValue) {
                    choosePlayerHandler.OnPlayersResult(new PlayerIdentified(player.Licensee, player, identificationType));
                    baseDialog.Dismiss();
                }
            }, true);
        } else {
            choosePlayerHandler.OnPlayersResult(new PlayerIdentified(player.Licensee, player, identificationType));
            baseDialog.Dismiss();
        }
    }

    private void DisplayListView(bool display) {
        PlayersListViewVar.IsVisible = display;
        ListViewPlaceholderVar.IsVisible = !display;
    }
    
    public override void Show(Grid mainLayout) {
        base.Show(mainLayout);

        TournamentChooseLicenciesPlayerDialogMainLayoutVar.Background = new Color(WindowManagerUtils.DialogBackgroundColor);
    }

    private void InitNotInListLabel() {
        NotInListLabelVar.TextColor = Colors.White;

        NotInListLabelVar.GestureRecognizers.Add(
            new TapGestureRecognizer {
                Command = new Command(() => {
                    DismissWithResult(new PlayerIdentified(Licensee.UnknownLicensee));
                })
            }
        );
    }

    public override void Dismiss(BasePage? page = null) {
        // Unsubscribe from events
        PlayersListViewVar.SelectionChanged -= PlayersListView_OnSelectionChanged;
        
        base.Dismiss(page);
    }

    private class PlayersSortComparer : IComparer<TournamentPlayer>
    {
        public int Compare(TournamentPlayer? x, TournamentPlayer? y) {
            // The null-forgiving operators assume the list holds no null players; ties on last
            // name fall back to first name.
            var compare = x!.LastName.CompareTo(y!.LastName);
            if(compare == 0) {
                return x.FirstName.CompareTo(y.FirstName);
            } else {
                return compare;
            }
        }
    }
}
