/*
 * Builds a non-cancelable dialog that lists matchmaking game types, one row per supplied
 * MatchmakingGameSettings, each with a label and a "Choisir" button, plus a button to create a new
 * game. NewInstance constructs the dialog, fills the XAML layouts in Init and then sizes it. A
 * row's button starts a matchmaking search with that row's settings. The create button replaces
 * any open classic matchmaking start dialog with a fresh one and closes this list.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using Classic.connection;
using Classic.pages;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.pages;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Classic.dialogs
{
   [XamlCompilation(XamlCompilationOptions.Compile)]
   public partial class MatchmakingGameTypesListDialog
   {
      public const string DIALOG_ID = "mm_game_types_list_dialog";

      #region Properties

      /// <summary>
      /// The cast assumes the current page is a ClassicMenuPage; any other page type throws
      /// InvalidCastException when this is read.
      /// </summary>
      private static ClassicMenuPage ClassicMenuPage => (ClassicMenuPage)PlatformDependant.CurrentPage;
      private IEnumerable<MatchmakingGameSettings> GamesSettings { get; }

      #endregion


      public MatchmakingGameTypesListDialog(IEnumerable<MatchmakingGameSettings> gamesSettings)
         : base("Styles de partie disponibles", DIALOG_ID, true, LeftOrRight.BOTTOM, true)
      {
         InitializeComponent();
         GamesSettings = gamesSettings;
         SetCancelable(false);
      }

      protected override DialogManager.DialogWidth DialogWidth => DialogManager.DialogWidth.SMALL;

      /// <summary>
      /// Init must run after the constructor has stored GamesSettings, and AdjustSize after Init so
      /// the size reflects the added rows.
      /// </summary>
      public static MatchmakingGameTypesListDialog NewInstance(IEnumerable<MatchmakingGameSettings> gamesSettings)
      {
         var instance = new MatchmakingGameTypesListDialog(gamesSettings);

         instance.Init();
         instance.AdjustSize();
         return instance;
      }

      protected override void Init(BasePage basePage = null)
      {
         base.Init();

         // Requires at least one entry, since an empty list would show only the create button.
         AssertTool.AssertIsTrue(GamesSettings.Any());

         foreach (var gameSettings in GamesSettings)
         {
            // The && binds tighter than ||, so the suffix shows either when both date checks hold
            // or when OdsNum is not 9; e.g. OdsNum 8 always yields "... - ODS 8", while OdsNum 9
            // gets no suffix outside that date window.
            var showODSMention = DateTime.Now.Date.Year < 2024 && DateTime.Now.Date > Constants.LastOdsVersionAdditionDate ||
                                 gameSettings.OdsNum != 9;

            var gameTypeLabel = TrainingPage.GetGameModeCompleteDisplayText(gameSettings.GameSettings, gameSettings.IsJokerGame, false, true) + (showODSMention ? " - ODS " + gameSettings.OdsNum : "");

            // The bonus line is added only when the bonus values differ from the default for this
            // game's max played letters, so default games keep a single-line label.
            if (!gameSettings.GameSettings.ScrabbleBonusValues.Equals(ScrabbleBonusValues.DefaultAllBonusValue, gameSettings.GameSettings.MaxPlayedLettersNumber))
               gameTypeLabel += "\nPrimes : " + gameSettings.GameSettings.ScrabbleBonusValues.GetBonusText(gameSettings.GameSettings.MaxPlayedLettersNumber);

            var gameTypeLabelView = new CustomSpannableLabel
            {
               HorizontalOptions = LayoutOptions.FillAndExpand,
               FontSize = GetMessageFontSize(),
               SecureFormattedString = TextTool.MakeBold(TextTool.DefaultPlainTextFontType, gameTypeLabel, GetMessageFontSize()),
               VerticalOptions = LayoutOptions.Center,
            };

            var selectButton = CreateSelectButton(gameSettings);

            // The fixed 60-unit height keeps rows uniform even when the label wraps onto the bonus
            // line.
            var gameSettingsLayout = new CustomStackLayout
            {
               Orientation = StackOrientation.Horizontal,
               HorizontalOptions = LayoutOptions.FillAndExpand,
               HeightRequest = 60,
               Margin = new Thickness(10, 5, 0, 0),
               Children = { gameTypeLabelView, selectButton }
            };

            GamesLayoutVar.Children.Add(gameSettingsLayout);
         }

         var createNewGameButton = CreateNewGameButton();
         CreateNewGameButtonLayoutVar.Children.Add(createNewGameButton);
      }

      protected override Grid MainDialogLayout => MatchmakingGameTypesListDialogMainLayoutVar;

      protected override Label DialogTitleLabel => MatchmakingGameTypesListDialogTitleLabelVar;

      protected override StackLayout CrossToQuitStackLayout => MatchmakingGameTypesListDialogTitleLayoutVar;

      #region Actions

      private static View CreateSelectButton(MatchmakingGameSettings gameSettings)
      {
         // Both implementations are cast back to View for layout properties, so each must derive
         // from View.
         ISimpleLabelButton selectButton = PlatformTool.IsWpf
            ? (ISimpleLabelButton)new TalreLia.uiutils.wpf.WpfSimpleLabelButton(true, false)
            : new SimpleLabelButton(true, false);
         selectButton.Text = "Choisir";

         ((View)selectButton).HorizontalOptions = LayoutOptions.End;
         ((View)selectButton).WidthRequest = BasePage.ScreenTool.IsTinyScreen() ? 80 : 100;
         selectButton.TextColor = Colors.defaultTextColor;
         ((View)selectButton).Margin = new Thickness(2, 0);

         selectButton.FontSize = GetMessageFontSize();
         selectButton.HorizontalTextAlignment = TextAlignment.Center;
         // The lambda captures this row's gameSettings, so each button searches with its own
         // settings.
         selectButton.Clicked += (sender, args) => SelectButton_OnClicked(gameSettings);

         return (View)selectButton;
      }

      private View CreateNewGameButton()
      {
         ISimpleLabelButton newGameButton = PlatformTool.IsWpf
            ? (ISimpleLabelButton)new TalreLia.uiutils.wpf.WpfSimpleLabelButton(true, false)
            : new SimpleLabelButton(true, false);

         newGameButton.Text = "Créer une nouvelle partie";

         ((View)newGameButton).HorizontalOptions = LayoutOptions.FillAndExpand;
         ((View)newGameButton).VerticalOptions = LayoutOptions.FillAndExpand;
         newGameButton.TextColor = Colors.defaultTextColor;

         newGameButton.FontSize = GetMessageFontSize();
         newGameButton.HorizontalTextAlignment = TextAlignment.Center;
         newGameButton.Clicked += (sender, args) => NewGameButton_OnClicked();

         return (View)newGameButton;
      }

      private static void SelectButton_OnClicked(MatchmakingGameSettings gameSettings)
      {
         // Searches with type INDIFFERENT and this row's settings; this handler does not dismiss
         // the list dialog itself.
         ClassicMatchmakingStartDialog.TryFindMatchmakingGame(MatchmakingGameType.INDIFFERENT, gameSettings, false);
      }

      private void NewGameButton_OnClicked()
      {
         // Closing an existing start dialog first avoids stacking two; the null-conditional covers
         // the case where none is open.
         ClassicMenuPage.FindDialogById("classic_matchmaking_start_dialog")?.Dismiss();
         ClassicMenuPage.ShowDialog(ClassicMatchmakingStartDialog.NewInstance(BasePage.CurrentClient, MatchmakingGameType.INDIFFERENT));

         // The list closes only after the new start dialog has been shown.
         Dismiss();
      }

      #endregion
   }
}
