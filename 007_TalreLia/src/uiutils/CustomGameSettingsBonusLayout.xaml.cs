/*
 * Settings row for bonus letter points: a label worded by the played-letter count, a points entry
 * capped at a maximum, and a checkbox that switches the row between a bold enabled look and a
 * dimmed disabled one. InitializeComponent must run first, since every later constructor step uses
 * controls created from the XAML. IsBonusEnabled and the checkbox click share UpdateUI for the
 * enabled look and apply the disabled look themselves.
 */
using TalreLia.contextualmenus.gamecontextualmenus;
using TalreLia.data;
using TalreLia.settings;
using TalreLia.utils;
using Button = Microsoft.Maui.Controls.Button;
using InputView = Microsoft.Maui.Controls.InputView;

namespace TalreLia.uiutils;

public partial class CustomGameSettingsBonusLayout : CustomStackLayout {
    public CustomGameSettingsBonusLayout(int playedLettersNumber, ScrabbleBonusValues scrabbleBonusValues) {
        InitializeComponent();
        InitLabels(playedLettersNumber);
        InitEntries(playedLettersNumber, scrabbleBonusValues);
        InitCheckBoxes();
    }

    /// <summary>
    /// True applies the enabled look and checks the box; false dims both labels to 0.3, unbolds the
    /// main label, disables the entry and unchecks the box.
    /// </summary>
    public bool IsBonusEnabled {
        set {
            if (value) {
                UpdateUI();
                BonusLettersEnablingCheckBoxVar.IsChecked = true;
            }
            else {
                BonusLettersEnablingCheckBoxVar.Style = (Style)Application.Current!.Resources["CheckBoxBlueDisabled"];
                BonusLettersMainLabelVar.Opacity = 0.3;
                BonusLettersMainLabelVar.FontAttributes = FontAttributes.None;
                BonusLettersEnablingCheckBoxVar.IsChecked = false;
                BonusLettersPointsEntryVar.IsEnabled = false;
                BonusLettersPointsLabelVar.Opacity = 0.3;
            }
        }
    }

    /// <summary>
    /// Counts up to and including PlayedLettersFor7TilesThreshold take the first wording and larger
    /// counts the second; both embed the count.
    /// </summary>
    private void InitLabels(int lettersNumber) {
        if (lettersNumber <= Constants.PlayedLettersFor7TilesThreshold) {
            BonusLettersMainLabelVar.Text = "Tous les mots de 1vous≒2vous~" + lettersNumber +
                                                  " cubes1≒2 sont bonus 2v"+2+ " mots 1≒de 1v"+lettersNumber+" vous≒à 2v"+lettersNumber+" cubes11vous≒ :";
        }
        else {
            BonusLettersMainLabelVar.Text = "Les bonus s'appliqueront si le mot placé fait 1vous≒2vous~" + lettersNumber +
                                                  " cubes1≒2 ou /v plus /vvous~:";
        }
    }

    /// <summary>
    /// The handler is attached before Text is seeded so the initial value also passes the cap.
    /// Special points apply only when the count equals the threshold exactly, so a smaller count
    /// gets the first label wording but the common points.
    /// </summary>
    private void InitEntries(int lettersNumber, ScrabbleBonusValues scrabbleBonusValues) {
        BonusLettersPointsEntryVar.ReturnButtonAction = SingletonContext.Instance.GameActivity.GameBoardView.DismissKeyboard;
        BonusLettersPointsEntryVar.TextChanged += PointsEntryOnTextChanged;
        BonusLettersPointsEntryVar.Text = lettersNumber == Constants.PlayedLettersFor7TilesThreshold ? scrabbleBonusValues.SpecialBonusLettersPoints.ToString() : scrabbleBonusValues.CommonBonusLettersPoints.ToString();
    }

    private void InitCheckBoxes() {
        BonusLettersEnablingCheckBoxVar.Clicked += BonusLettersEnablingCheckBox_OnClicked;
    }
    
    /// <summary>
    /// A parsed value above MaxValueForBonusPoints is replaced by that maximum. Writing Text raises
    /// TextChanged again, but the maximum is not greater than itself, so the second pass stops.
    /// </summary>
    private static void PointsEntryOnTextChanged(object? sender, TextChangedEventArgs e) {
        if (sender != null) {
            Entry entry = (Entry)sender;
            if (entry.Text.ToIntOrDefault() > Constants.MaxValueForBonusPoints) {
                entry.Text = Constants.MaxValueForBonusPoints.ToString();
            }
        }
    }
    
    /// <summary>
    /// The unchecked branch also swaps both images to the empty checkbox source.
    /// </summary>
    private void BonusLettersEnablingCheckBox_OnClicked(object? sender, EventArgs e) {
        if (BonusLettersEnablingCheckBoxVar.IsChecked) {
            UpdateUI();
        }
        else {
            BonusLettersEnablingCheckBoxVar.Source = BonusLettersEnablingImageVar.Source = "checkboxempty";
            BonusLettersEnablingCheckBoxVar.Style = (Style)Application.Current!.Resources["CheckBoxBlueDisabled"];
            BonusLettersMainLabelVar.Opacity = 0.3;
            BonusLettersMainLabelVar.FontAttributes = FontAttributes.None;
            BonusLettersPointsEntryVar.IsEnabled = false;
            BonusLettersPointsLabelVar.Opacity = 0.3;
        }
    }

    /// <summary>
    /// The chained assignment gives the checkbox and its image the same white checked source.
    /// </summary>
    private void UpdateUI() {
        BonusLettersEnablingCheckBoxVar.Source = BonusLettersEnablingImageVar.Source = "checkboxwhite";
        BonusLettersEnablingCheckBoxVar.Style = (Style)Application.Current!.Resources["CheckBoxBlue"];
        BonusLettersMainLabelVar.Opacity = 1;
        BonusLettersMainLabelVar.FontAttributes = FontAttributes.Bold;
        BonusLettersPointsEntryVar.IsEnabled = true;
        BonusLettersPointsLabelVar.Opacity = 1;
    }
}
