/*
 * Specialises the game start dialog for training. It adds a vocabulary level picker and keeps a
 * best-score label in step with the chosen settings. Each picker handler runs on ShownTopDialog's
 * dispatcher and saves the current picker and settings through LayoutAttributes before opening its
 * own settings dialog. After settings are updated or validated, TryUpdateBestScoreText moves the
 * picker to _vocLevel. When the owner is a TrainingPage, it then looks up the matching
 * TrainingPlayer under a lock and writes that player's score into bestScoreText.
 */
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

using Microsoft.Maui.Graphics;

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable CS8618
#pragma warning disable RCS1261 // Lambda may result in non-unique symbol name.
#pragma warning disable RCS1021 // Simplifier le corps de la lambda

namespace TalreLia.dialogs;

public abstract class TrainingGameStartDialog : GameStartDialog
{
  #region Init all

  protected override void Init(BasePage basePage)
  {
    // basePage must be a TrainingPage, because its TrainingPlayers list is replaced right after
    // base.Init runs.
    var trainingPage = basePage as TrainingPage;
    base.Init(basePage);
    trainingPage.TrainingPlayers = new();

    // Offers one item per VocLevel.AllLevels entry. UsedLevel serves as the index into that list,
    // both here and in ClickOnVocLevelPicker.
    vocLevelPicker = new Picker()
    {
      ItemsSource = VocLevel.AllLevels.Select(it => "Dif : " + it.ShownLevel).ToList(),
      SelectedIndex = LastPlayedparameters.vocabularyLevel.UsedLevel,
    };
    vocLevelPicker.WithStyle(ContextMenu.ToppingStyleButton).WithOnSelectedIndexChanged(ClickOnVocLevelPicker);

    // The picker is always built, but it only goes into the layout when LayoutUsedByGame is true.
    if (LayoutUsedByGame)
    {
      InitVocLevelLayout();
    }
  }

  protected override void ApplyFontSize(double titleFontSize, double subtitleFontSize)
  {
    base.ApplyFontSize(titleFontSize, subtitleFontSize);
    vocLevelLabel.FontSize = subtitleFontSize;
  }

  private void InitVocLevelLayout()
  {
    vocLevelTableVar = new Grid()
    {
      Margin = 5
    };
    vocLevelTableVar.WithStyle(ContextMenu.ToppingStyleGrid);

    // Grid.Add takes the column before the row, so the label sits in column 0 and the picker in
    // column 1, both on row 2.
    vocLevelTableVar.Add(vocLevelLabel, 0, 2);
    vocLevelTableVar.Add(vocLevelPicker, 1, 2);

    TrainingGameSettingsLayout.BackgroundColor = Color.FromHex("#ededed");
    TrainingGameSettingsLayout.Add(vocLevelTableVar);
  }

  protected override void InitAdditionalLayout(IGameStartDialogPage page)
  {
  }

  #endregion

  #region UpdateLayoutDrivenGame

  protected override void UpdateLayoutDrivenGame(OverallGameSettings currentForcedGameSettings)
  {
    base.UpdateLayoutDrivenGame(currentForcedGameSettings);
  }

  #endregion

  #region GameSettings

  protected override void ClickOnTimeSettingsPicker(object sender, EventArgs e)
  {
    // Saves the time picker's state before the time dialog opens. The other handlers save the game
    // picker instead.
    ShownTopDialog.DispatcherDispatch(() =>
    {
      LayoutAttributes.SaveLayoutParameters(_timePicker, _currentGameSettings, _scrabbleBonusValues, _vocLevel);
      ShownTopDialog.ShowTimeSettingsDialog();
    });
  }

  protected override void ShowCustomTimeSettingsDialog()
  {
    var trainingOptionsDialog = new TrainingOptionsDialog().Show(IsMultiplayer);
    // Keeps the options dialog's time picker so it can be updated later.
    pickerToUpdate = trainingOptionsDialog.TimeSettingsPicker;
  }

  protected override void ClickOnGameSettingsPicker(object sender, EventArgs e)
  {
    ShownTopDialog.DispatcherDispatch(() =>
    {
      LayoutAttributes.SaveLayoutParameters(_gamePicker, _currentGameSettings, _scrabbleBonusValues, _vocLevel);
      ShownTopDialog.ShowGameSettingsDialog(Owner is TrainingPage);
    });
  }

  private void ClickOnVocLevelPicker(object sender, EventArgs e)
  {
    ShownTopDialog.DispatcherDispatch(() =>
    {
      LayoutAttributes.SaveLayoutParameters(_gamePicker, _currentGameSettings, _scrabbleBonusValues, _vocLevel);
      // Changing the level changes the key used by GetTrainingPlayer, so the best score is looked
      // up again.
      _vocLevel = VocLevel.AllLevels[vocLevelPicker.SelectedIndex];

      if (Owner is TrainingPage trainingPage)
      {
        UpdateBestScoreText<TrainingTry>(trainingPage);
      }
    });
  }

  #endregion

  #region MainParameters

  public override void UpdateSelectedGameSettings(GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel)
  {
    base.UpdateSelectedGameSettings(gameSettings, isJokerGame, odsNum, vocLevel);

    TryUpdateBestScoreText();
  }

  protected void TryUpdateBestScoreText()
  {
    if (LayoutUsedByGame)
    {
      // Keeps the picker in step with _vocLevel after settings change elsewhere.
      vocLevelPicker.SelectedIndex = _vocLevel.UsedLevel;

      if (Owner is TrainingPage trainingPage)
      {
        UpdateBestScoreText<TrainingTry>(trainingPage);
      }
    }
  }

  public override void UpdateSelectedTimeSettings(TimeSettings timeSettings, ChronoOptions chronoOptions)
  {
    base.UpdateSelectedTimeSettings(timeSettings, chronoOptions);
    _tickingDownTimer = timeSettings.TickingDown;
  }

  #endregion

  #region TrainingSettings

  protected override void ClickOnJokerGamePicker(object sender, EventArgs e)
  {
    ShownTopDialog.DispatcherDispatch(() =>
    {
      LayoutAttributes.SaveLayoutParameters(_gamePicker, _currentGameSettings, _scrabbleBonusValues, _vocLevel);
      ShownTopDialog.ShowJokerSettingsDialog(Owner is TrainingPage);
    });
  }

  protected override void ClickOnLastOdsPicker(object sender, EventArgs e)
  {
    ShownTopDialog.DispatcherDispatch(() =>
    {
      LayoutAttributes.SaveLayoutParameters(_gamePicker, _currentGameSettings, _scrabbleBonusValues, _vocLevel);

      _ = new TrainingOptionsDialog().Show(isMultiplayer: false);
    });
  }

  public override void ValidateCustomGameSettings(int pulledLettersNumber, int maxPlayedLettersNumber, ScrabbleBonusValues scrabbleBonusValues)
  {
    base.ValidateCustomGameSettings(pulledLettersNumber, maxPlayedLettersNumber, scrabbleBonusValues);

    TryUpdateBestScoreText();
  }

  public override void ValidateCustomTimeSettings(TimeSettings timeSettings, ChronoOptions chronoOptions)
  {
    base.ValidateCustomTimeSettings(timeSettings, chronoOptions);

    TryUpdateBestScoreText();
  }

  #endregion

  protected override void UpdateResetUi()
  {
    base.UpdateResetUi();
    _ = MainThread.InvokeOnMainThreadAsync(() =>
    {
      // On the main thread, a return to the default level selects it again in the picker. Any
      // other level only greys the picker text.
      if (_vocLevel.Equals(VocLevel.DefaultLevel))
      {
        vocLevelPicker.SelectedIndex = _vocLevel.UsedLevel;
      }
      else
      {
        vocLevelPicker.TextColor = ContextMenu.GrayTextColor;
      }
    });
  }

  #region Other

  protected void UpdateBestScoreText<Tc>(TrainingPage page) where Tc : TrainingContainer
  {
    TrainingPlayer? player;
    // The lookup runs under a lock on the page's TrainingPlayers list. The mode string comes from
    // the time picker's selected item, so SelectedIndex must be valid.
    lock (page.TrainingPlayers)
    {
      player = page.GetTrainingPlayer(_currentGameSettings, Tools.ConstructTrainingModeString(_timePicker.ItemsSource[_timePicker.SelectedIndex]), _vocLevel);
      Debug.WriteLine(">>TrainingSettingsPage - GetTrainingPlayer " + page.TrainingPlayers[0].trainingScoreKey);
    }
    // The player is read inside the lock, but the label text is set later, on the dispatcher, with
    // "Meilleur score : " in front.
    _ = ShownTopDialog.DispatcherDispatch(async () =>
      await TaskUtils.SetTextWithLabel<Tc>(bestScoreText, player, labelText: "Meilleur score : ")
    );
  }

  #endregion
}
