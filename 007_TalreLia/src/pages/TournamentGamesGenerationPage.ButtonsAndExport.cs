/*
 * Builds the export and add-game controls of the tournament generation page, wires their click
 * handlers and validates the page's inputs before generation. Export then takes one of two paths.
 * In weekly online mode it expands the per-day game layouts into a week/day/game list, rotating
 * alternative games from one week to the next. Otherwise it collects a flat list of game settings
 * and requires every game to use the same mode. Both paths show a summary in a confirmation
 * dialog, and only its positive button starts generation, using the values captured when
 * validation ran.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLia.dialogs;
using TalreLia.game;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.ToppingTournament;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace TalreLia.pages;
#pragma warning disable IDE0028
public partial class TournamentGamesGenerationPage
{
    #region Buttons

    /// <summary>
    /// Creates every control first, then subscribes handlers, places each control in its layout and
    /// finally calls the Update methods. The Update methods dereference these fields, so they must
    /// run last.
    /// </summary>
    private void InitButtons()
    {
        // The general button and the seven weekday buttons share the same label and size. Only
        // their handlers and target layouts tell them apart.
        AddGameButton = CreateButton("Ajouter une partie", 16, false, 160, 30);
        AddMondayGameButton = CreateButton("Ajouter une partie", 16, false, 160, 30);
        AddTuesdayMondayGameButton = CreateButton("Ajouter une partie", 16, false, 160, 30);
        AddWednesdayGameButton = CreateButton("Ajouter une partie", 16, false, 160, 30);
        AddThursdayGameButton = CreateButton("Ajouter une partie", 16, false, 160, 30);
        AddFridayGameButton = CreateButton("Ajouter une partie", 16, false, 160, 30);
        AddSaturdayGameButton = CreateButton("Ajouter une partie", 16, false, 160, 30);
        AddSundayGameButton = CreateButton("Ajouter une partie", 16, false, 160, 30);
        var analyzeFileButton = CreateButton("Analyser le fichier", 20, true, 200, 40);
        ExportFileButton = CreateButton("Générer le fichier", 20, true, 200, 40);
        // Entry for the number of files (online game) or batches (weekly online game). Each text
        // change refreshes the label that follows it.
        GenerationFilesNumberEntry = new CustomBoldEntry { WidthRequest = 60, HeightRequest = 40, Margin = new Thickness(20, 0, 0, 0), HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontSize = 20 };
        GenerationFilesNumberEntry.TextChanged += GenerationFilesNumberEntryOnTextChanged;
        // Starts with empty text; UpdateGenerationFilesFirstLabel fills it in from the count
        // entry.
        GenerationFilesFirstLabel = new CustomRegularLabel { FontSize = 18, Text = "" };
        GenerationFilesFirstLabelGrid = new Grid { HeightRequest = 35, Children = { GenerationFilesFirstLabel }, VerticalOptions = LayoutOptions.End, Margin = new Thickness(5, 0) };
        GenerationFilesStartDateEntry = new CustomBoldEntry { WidthRequest = 140, HeightRequest = 40, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontSize = 20 };
        var generationFilesSecondLabel = new CustomRegularLabel { FontSize = 18, Text = ", numéro" };
        GenerationFilesSecondLabelGrid = new Grid { HeightRequest = 35, Children = { generationFilesSecondLabel }, VerticalOptions = LayoutOptions.End, Margin = new Thickness(5, 0) };
        GenerationFilesGameNumEntry = new CustomBoldEntry { WidthRequest = 40, HeightRequest = 40, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontSize = 20 };

        ((View)analyzeFileButton).VerticalOptions = LayoutOptions.Center;
        ((View)analyzeFileButton).HorizontalOptions = LayoutOptions.Center;
        ((View)ExportFileButton).VerticalOptions = LayoutOptions.Center;
        ((View)ExportFileButton).HorizontalOptions = LayoutOptions.Center;
        ((View)analyzeFileButton).Margin = 5;
        ((View)ExportFileButton).Margin = 5;

        // Each weekday button gets its own handler, so each one adds a game to its own day's
        // layout.
        AddGameButton.Clicked += AddGameButton_OnClicked;
        AddMondayGameButton.Clicked += AddMondayWeekGameButton_OnClicked;
        AddTuesdayMondayGameButton.Clicked += AddTuesdayWeekGameButton_OnClicked;
        AddWednesdayGameButton.Clicked += AddWednesdayWeekGameButton_OnClicked;
        AddThursdayGameButton.Clicked += AddThursdayWeekGameButton_OnClicked;
        AddFridayGameButton.Clicked += AddFridayWeekGameButton_OnClicked;
        AddSaturdayGameButton.Clicked += AddSaturdayWeekGameButton_OnClicked;
        AddSundayGameButton.Clicked += AddSundayWeekGameButton_OnClicked;
        analyzeFileButton.Clicked += AnalyzeFileButton_OnClicked;
        ExportFileButton.Clicked += ExportFileButton_OnClicked;

        // Each add-game button goes into its own layout, while the export row below holds several
        // controls.
        AddGameButtonLayoutVar.Add((View)AddGameButton);
        AddMondayGameButtonLayoutVar.Add((View)AddMondayGameButton);
        AddTuesdayGameButtonLayoutVar.Add((View)AddTuesdayMondayGameButton);
        AddWednesdayGameButtonLayoutVar.Add((View)AddWednesdayGameButton);
        AddThursdayGameButtonLayoutVar.Add((View)AddThursdayGameButton);
        AddFridayGameButtonLayoutVar.Add((View)AddFridayGameButton);
        AddSaturdayGameButtonLayoutVar.Add((View)AddSaturdayGameButton);
        AddSundayGameButtonLayoutVar.Add((View)AddSundayGameButton);
        // The order of these Add calls is the on-screen order: analyze, export, count, first
        // label, start date, ", numéro", then game number.
        ExportFileLayoutVar.Add((View)analyzeFileButton);
        ExportFileLayoutVar.Add((View)ExportFileButton);
        ExportFileLayoutVar.Add(GenerationFilesNumberEntry);
        ExportFileLayoutVar.Add(GenerationFilesFirstLabelGrid);
        ExportFileLayoutVar.Add(GenerationFilesStartDateEntry);
        ExportFileLayoutVar.Add(GenerationFilesSecondLabelGrid);
        ExportFileLayoutVar.Add(GenerationFilesGameNumEntry);

        // Syncs the label text and the visibility of the controls with the current mode as soon as
        // they exist.
        UpdateGenerationFilesFirstLabel();
        UpdateAddGameButton();
        UpdateGenerationFilesNumber();
    }

    private void GenerationFilesNumberEntryOnTextChanged(object sender, TextChangedEventArgs e)
    {
        UpdateGenerationFilesFirstLabel();
    }
    #endregion

    /// <summary>
    /// The count, its label and the start date appear in both online modes. The ", numéro" label
    /// and the game-number entry appear only for a single online game, the only mode where a forced
    /// game number applies.
    /// </summary>
    private void UpdateGenerationFilesNumber()
    {
        GenerationFilesNumberEntry.IsVisible = IsOnlineGame || IsWeekOnlineGame;
        GenerationFilesFirstLabelGrid.IsVisible = IsOnlineGame || IsWeekOnlineGame;
        GenerationFilesStartDateEntry.IsVisible = IsOnlineGame || IsWeekOnlineGame;
        GenerationFilesSecondLabelGrid.IsVisible = IsOnlineGame;
        GenerationFilesGameNumEntry.IsVisible = IsOnlineGame;
    }

    /// <summary>
    /// The general add-game button is hidden whenever either online mode is active.
    /// </summary>
    private void UpdateAddGameButton()
    {
        ((View)AddGameButton).IsVisible = !IsOnlineGame && !IsWeekOnlineGame;
    }

    /// <summary>
    /// All validation and dialog handling happen in TryGenerateTournamentFile; this handler only
    /// forwards the click.
    /// </summary>
    private void ExportFileButton_OnClicked(object sender, EventArgs e)
    {
        TryGenerateTournamentFile();
    }

    /// <summary>
    /// Walks weeks 1..WeeksNumberToGenerate, days 1..7 and, for each day, base games
    /// 1..GetNoAlternativeGamesNumber(day), building one settings object per game slot.
    /// </summary>
    private List<BatchWeekGamesInfo> GenerateWeekGamesList()
    {
        List<BatchWeekGamesInfo> weeksGameInfos = [];
        for (int i = 1; i <= WeeksNumberToGenerate; i++)
        {
            List<BatchDayGamesInfo> dayGamesInfos = [];
            for (int j = 1; j <= 7; j++)
            {
                List<OnlineGameGenerationSettings> gameTypeInfos = [];
                for (int k = 1; k <= GetNoAlternativeGamesNumber(j); k++)
                {
                    int alternativeGamesNum = GetAlternativeGamesNumber(j, k);
                    TournamentGenerationGameLayout gameLayout;
                    if (alternativeGamesNum > 0)
                    {
                        // Rotates through the base game and its alternatives by week index. With 2
                        // alternatives the divisor is 3, so week 1 gives 0 (base), week 2 gives 1,
                        // week 3 gives 2 and week 4 gives 0 again.
                        int alternativeGameNumToUse = (i - 1) % (alternativeGamesNum + 1);
                        // Index 0 always means the base game; any value from 1 up picks that
                        // alternative by its position after the base.
                        gameLayout = alternativeGameNumToUse == 0 ? GetNoAlternativeGameLayout(j, k) : GetAlternativeGameLayout(j, k, alternativeGameNumToUse);
                    }
                    else
                    {
                        gameLayout = GetNoAlternativeGameLayout(j, k);
                    }

                    // Copies the chosen layout's settings into the list; the last constructor
                    // argument is 0 for every weekly game.
                    gameTypeInfos.Add(new OnlineGameGenerationSettings(gameLayout.GameSettings, gameLayout.IsJokerGame, gameLayout.VocLevel, gameLayout.TimeSettings, gameLayout.TournamentGameMode, gameLayout.IsSynchronizedGame, gameLayout.TruncatedGameRoundsNumber, 0));
                }

                // The loop's day number j is turned into a DayOfWeek by
                // DateTools.GetDayOfWeekFromInt, and the same j selects the day layout.
                dayGamesInfos.Add(new BatchDayGamesInfo(DateTools.GetDayOfWeekFromInt(j), gameTypeInfos));
            }

            weeksGameInfos.Add(new BatchWeekGamesInfo(i, dayGamesInfos));
        }

        return weeksGameInfos;
    }

    /// <summary>
    /// Returns the first non-alternative child of the day's layout whose GameNum matches, or null
    /// if none does. Every child must be a TournamentGenerationGameLayout, or Cast throws, and must
    /// have IsAlternativeGame set, or .Value throws.
    /// </summary>
    private TournamentGenerationGameLayout GetNoAlternativeGameLayout(int dayNum, int gameNum)
    {
        foreach (var child in GetWeekDayLayoutFromDay(dayNum).Children.Cast<TournamentGenerationGameLayout>())
        {
            if (!child.IsAlternativeGame!.Value && child.GameNum == gameNum)
            {
                return child;
            }
        }
        return null;
    }

    /// <summary>
    /// Finds the base game with the given GameNum and returns the child alternativeGameNum
    /// positions after it. This relies on a base game's alternatives being placed directly after it
    /// in the children order. For example, a base at index 3 with alternativeGameNum 2 returns the
    /// child at index 5.
    /// </summary>
    private TournamentGenerationGameLayout GetAlternativeGameLayout(int dayNum, int gameNum, int alternativeGameNum)
    {
        var asList = GetWeekDayLayoutFromDay(dayNum).Children.ToList();
        for (int i = 0; i < asList.Count; i++)
        {
            TournamentGenerationGameLayout child = (TournamentGenerationGameLayout)asList[i];
            if (!child.IsAlternativeGame!.Value && child.GameNum == gameNum)
            {
                return (TournamentGenerationGameLayout)asList[i + alternativeGameNum];
            }
        }
        return null;
    }

    /// <summary>
    /// Checks inputs in order and stops at the first failure, showing one error. Outside online
    /// modes the file count stays 1, the forced game number stays 0 and the online start date stays
    /// null.
    /// </summary>
    private void TryGenerateTournamentFile()
    {
        DateTime? onlineGameStartDate = null;
        int filesOrBatchsNumberToGenerate = 1;
        int forcedGameNum = 0;
        if (IsOnlineGame || IsWeekOnlineGame)
        {
            if (string.IsNullOrEmpty(GenerationFilesNumberEntry.Text))
            {
                // The message says "batchs" in weekly mode and "fichiers" for a single online
                // game, matching what the count means in each.
                ShowError($"Veuillez spécifier le nombre de {(IsWeekOnlineGame ? "batchs" : "fichiers")} à générer.");
                return;
            }

            if (!int.TryParse(GenerationFilesNumberEntry.Text, out filesOrBatchsNumberToGenerate))
            {
                ShowError($"Le nombre de {(IsWeekOnlineGame ? "batchs" : "fichiers")} à générer est invalide.");
                return;
            }

            if (filesOrBatchsNumberToGenerate <= 0)
            {
                ShowError($"Le nombre de {(IsWeekOnlineGame ? "batchs" : "fichiers")} à générer doit être supérieur à 0.");
                return;
            }

            if (string.IsNullOrEmpty(GenerationFilesStartDateEntry.Text))
            {
                ShowError("Veuillez spécifier la date de départ.");
                return;
            }

            try
            {
                // The start date must parse as dd/MM/yyyy. Any exception from the conversion is
                // reported as an invalid date.
                onlineGameStartDate = DateTools.ConvertToDateTime(GenerationFilesStartDateEntry.Text, "dd/MM/yyyy");
            }
            catch (Exception)
            {
                ShowError("La date de départ est invalide.");
                return;
            }

            // An empty game number is allowed and leaves forcedGameNum at 0, which the check below
            // treats as "not forced".
            if (!string.IsNullOrEmpty(GenerationFilesGameNumEntry.Text) && !int.TryParse(GenerationFilesGameNumEntry.Text, out forcedGameNum))
            {
                ShowError("Le numéro de partie est invalide.");
                return;
            }

            // A forced game number only makes sense for a single file. An explicit "0" counts as
            // unforced and passes.
            if ((filesOrBatchsNumberToGenerate > 1) && (forcedGameNum != 0))
            {
                ShowError("Le numéro de partie ne doit pas être spécifié s'il y a plusieurs parties à générer.");
                return;
            }
        }
        // Chooses the DB version by mode; the value is shown in the summaries and is not otherwise
        // used in this method.
        int dbVersion = (IsOnlineGame || IsWeekOnlineGame) ? 3 : 7;
        string tournamentName = GetTournamentName;
        // This and the next tournament-level checks (name, dates, public ID, password) only block
        // the offline tournament. Online modes ignore these fields even when they are invalid.
        if (!IsOnlineGame && !IsWeekOnlineGame && (tournamentName == null))
        {
            ShowError("Le nom du tournoi n'est pas valide.");
            return;
        }
        DateTime? startDate = GetStartDateTime;
        if (!IsOnlineGame && !IsWeekOnlineGame && !startDate.HasValue)
        {
            ShowError("La date de début du tournoi n'est pas valide.");
            return;
        }
        DateTime? endDate = GetEndDateTime;
        if (!IsOnlineGame && !IsWeekOnlineGame && !endDate.HasValue)
        {
            ShowError("La date de fin du tournoi n'est pas valide.");
            return;
        }
        // An empty public ID becomes 0, which the summary shows as "aucun". GetPublicId returns -1
        // for invalid input.
        int tournamentPublicId = string.IsNullOrEmpty(PublicIDEntryVar.Text) ? 0 : GetPublicId;
        if (!IsOnlineGame && !IsWeekOnlineGame && (tournamentPublicId == -1))
        {
            ShowError("L'ID public du tournoi n'est pas valide.");
            return;
        }
        string tournamentPassword = GetOverallPassword;
        if (!IsOnlineGame && !IsWeekOnlineGame && (tournamentPassword == null))
        {
            ShowError("Le mot de passe du tournoi n'est pas valide.");
            return;
        }
        // Results are sent only when the checkbox is enabled and its value is set.
        bool sendResultsToServer = SendResultCheckBoxVar.IsButtonEnabled && SendResults;
        bool isRoundSkipAuthorized = IsRoundSkipAuthorized;
        // Weekly online games never require an Internet connection, whatever the checkbox says.
        bool isInternetConnectionRequired = !IsWeekOnlineGame && IsInternetConnectionRequired;
        DuplicateTimeSettings timeSettings = GetDuplicateTimeSettings;
        if (timeSettings == null)
        {
            ShowError("Le temps entré n'est pas valide.");
            return;
        }
        int penaltyTimeSec = GetPenaltyTimeSec;
        if (penaltyTimeSec == -1)
        {
            ShowError("La pénalité en cas de top non trouvé n'est pas valide.");
            return;
        }
        // ReSharper disable once MergeIntoPattern
        int odsNum = IsWeekOnlineGame ? 9 - (!UseWeekLastOds ? 1 : 0) : 9 - (!UseLastOds ? 1 : 0);
        if (IsWeekOnlineGame)
        {
            // The week list is built once, before the dialog opens, and the Générer lambda
            // captures it. Layout edits made while the dialog is open are not included.
            List<BatchWeekGamesInfo> batchWeekGamesInfo = GenerateWeekGamesList();
            bool hasSynchronizedGame = HasSynchronizedGame(batchWeekGamesInfo);
            // Total files = batch count × games per batch. For example, 2 batches of weeks
            // totalling 10 and 12 games give 2 × 22 = 44.
            int totalWeekFilesToGenerate = GetTotalWeekFilesToGenerate(filesOrBatchsNumberToGenerate, batchWeekGamesInfo);
            if (totalWeekFilesToGenerate == 0)
            {
                ShowError("Ajoutez des parties afin de générer des fichiers.");
                return;
            }
            string sumUpText = GetWeekSumUpText(dbVersion, timeSettings, penaltyTimeSec, IsPauseAuthorized, isRoundSkipAuthorized, isInternetConnectionRequired, hasSynchronizedGame, batchWeekGamesInfo, filesOrBatchsNumberToGenerate, odsNum);
            var confirmationDialog = SimpleAskDialog.NewInstance(this, $"Vous allez générer {totalWeekFilesToGenerate.HandlePlural(true, "fichier")} avec les paramètres suivants :\n\n" + sumUpText, "generate_tournament_file_confirmation_dialog");
            confirmationDialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler", () =>
            {
                confirmationDialog.Dismiss();
            });
            confirmationDialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Générer", () =>
            {
                // onlineGameStartDate is set here, since weekly mode ran the date validation
                // above.
                GenerateWeekOnlineGame(confirmationDialog, IsPauseAuthorized, isRoundSkipAuthorized, timeSettings, penaltyTimeSec, odsNum, batchWeekGamesInfo, filesOrBatchsNumberToGenerate, onlineGameStartDate);
            });
            ShowDialog(confirmationDialog);
            // The Monday check is only a warning. It is shown after the confirmation dialog and
            // does not stop generation.
            if (onlineGameStartDate.Value.DayOfWeek != DayOfWeek.Monday)
            {
                ShowDialog(BaseOkDialog.NewInstance(this, "Attention, la date sélectionnée n'est pas un lundi !", "not_monday_dialog_id"));
            }
        }
        else
        {
            // The flat list carries the page's vocabulary level, time settings and penalty for the
            // single-file and online-game paths.
            List<OnlineGameGenerationSettings> gameTypeInfos = GetGameTypeInfos(GetVocLevel, timeSettings, penaltyTimeSec);
            if (gameTypeInfos.Count == 0)
            {
                ShowError("Ajoutez des parties afin de générer des fichiers.");
                return;
            }
            bool hasSynchronizedGame = HasSynchronizedGame(gameTypeInfos);
            // Topping games and duplicate-tournament games cannot be mixed in one file, so mixed
            // modes get an explanatory dialog instead of a confirmation.
            if (AreGamesSameMode(gameTypeInfos))
            {
                string sumUpText = GetSumUpText(dbVersion, IsOnlineGame, tournamentName, startDate, endDate, tournamentPublicId, sendResultsToServer, tournamentPassword, IsPauseAuthorized, isRoundSkipAuthorized, isInternetConnectionRequired, hasSynchronizedGame, gameTypeInfos, odsNum);
                var confirmationDialog = SimpleAskDialog.NewInstance(this, $"Vous allez générer {filesOrBatchsNumberToGenerate.HandlePlural(true, "fichier")} avec les paramètres suivants :\n\n" + sumUpText, "generate_tournament_file_confirmation_dialog");
                confirmationDialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler", () =>
                {
                    confirmationDialog.Dismiss();
                });
                confirmationDialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Générer", () =>
                {
                    // Every value passed here was validated or computed before the dialog opened,
                    // so the lambda does not read the form again.
                    GenerateTournamentFile(confirmationDialog, tournamentName, startDate, endDate, tournamentPublicId, IsOnlineGame, sendResultsToServer, IsPauseAuthorized,
                        isRoundSkipAuthorized, isInternetConnectionRequired, hasSynchronizedGame, tournamentPassword, odsNum, gameTypeInfos, filesOrBatchsNumberToGenerate, onlineGameStartDate, forcedGameNum);
                });
                ShowDialog(confirmationDialog);
            }
            else
            {
                BaseOkDialog dialog = BaseOkDialog.NewInstance(this, "Vous ne pouvez pas générer un tournoi qui propose à la fois une partie en Topping et une partie en mode Tournoi duplicate.", "different_tournament_game_types_dialog");
                ShowDialog(dialog);
            }
        }
    }

    /// <summary>
    /// Compares every game's mode with the first one. First() throws on an empty collection, so
    /// callers check Count == 0 before calling.
    /// </summary>
    private static bool AreGamesSameMode(IReadOnlyCollection<OnlineGameGenerationSettings> gameTypeInfos)
    {
        var baseGameMode = gameTypeInfos.First().TournamentGameMode;
        return gameTypeInfos.All(gameTypeInfo => baseGameMode == gameTypeInfo.TournamentGameMode);
    }

    private static bool HasSynchronizedGame(IEnumerable<OnlineGameGenerationSettings> gameTypeInfos)
    {
        return gameTypeInfos.Any(gameTypeInfo => gameTypeInfo.IsSynchronizedGame);
    }

    /// <summary>
    /// True if any game on any day of any week is synchronized; it reuses the flat overload for
    /// each day's games.
    /// </summary>
    private static bool HasSynchronizedGame(IEnumerable<BatchWeekGamesInfo> weekGamesInfo)
    {
        return weekGamesInfo.Any(weekGameInfo => weekGameInfo.DayGamesInfo.Any(dayGamesInfo => HasSynchronizedGame(dayGamesInfo.GamesInfo)));
    }

    private int GetTotalWeekFilesToGenerate(int filesOrBatchsNumberToGenerate, List<BatchWeekGamesInfo> batchWeekGamesInfo)
    {
        return filesOrBatchsNumberToGenerate * GetBatchFilesToGenerate(batchWeekGamesInfo);
    }

    /// <summary>
    /// Sums TotalGamesNumber over all weeks of one batch, starting from 0, so an empty list gives 0
    /// and triggers the "add games" error.
    /// </summary>
    private static int GetBatchFilesToGenerate(IEnumerable<BatchWeekGamesInfo> batchWeekGamesInfo)
    {
        return batchWeekGamesInfo.Aggregate(0, (current, weekGamesInfo) => current + weekGamesInfo.TotalGamesNumber);
    }

    /// <summary>
    /// Builds the confirmation text, with each value wrapped in "//" delimiters. Time settings and
    /// penalty are read from the first game only, so the list must not be empty.
    /// </summary>
    private static string GetSumUpText(int dbVersion, bool isOnlineGame, string tournamentName, DateTime? startDate, DateTime? endDate, int tournamentPublicId, bool sendResultsToServer, string tournamentPassword, bool isPauseAuthorized, bool isRoundSkipAuthorized, bool isInternetConnectionRequired,
        bool hasSynchronizedGame, IReadOnlyList<OnlineGameGenerationSettings> gameTypeInfos, int odsNum)
    {
        var firstGame = gameTypeInfos.First();
        var timeSettings = firstGame.TimeSettings;
        var penaltyTimeSec = firstGame.PenaltyTimeSec;
        string sumUpText = "    Version DB : //" + dbVersion + "//\n\n";
        if (isOnlineGame)
        {
            sumUpText += "    //Partie en ligne//\n";
        }
        else
        {
            sumUpText += "    Nom du tournoi : //" + tournamentName + "//" +"\n";
            // The null-forgiving .Value on both dates relies on the caller having rejected missing
            // dates in offline mode.
            sumUpText += "    Date : //" + DateTools.DateToString(startDate!.Value, "dd/MM/yyyy") + " - " + DateTools.DateToString(endDate!.Value, "dd/MM/yyyy") + "//" + "\n";
            sumUpText += "    ID public : //" + (tournamentPublicId == 0 ? "aucun" : tournamentPublicId.ToString()) + "//" + "\n";
            sumUpText += "    Envoi des résultats : //" + (sendResultsToServer ? "oui" : "non") + "//" + "\n";
            // A null password leaves the line out, and an empty one is shown as "aucun".
            if (tournamentPassword != null)
            {
                sumUpText += "    Mot de passe : //" + (tournamentPassword.Any() ? tournamentPassword : "aucun") + "//" + "\n";
            }
        }

        sumUpText += "\n";
        sumUpText += "    Temps par tour : //" + timeSettings.PickerDisplayText + "//" + "\n";
        sumUpText += "    Pénalité : //" + (penaltyTimeSec == 0 ? "aucune" : penaltyTimeSec.HandlePlural(true, "seconde")) + "//" + "\n";
        // Pause and round skip share one rule: if allowed and some game is synchronized, the text
        // says "oui (sauf parties synchronisées)", because synchronized games are the exception.
        string pauseText = isPauseAuthorized ? (hasSynchronizedGame ? "oui (sauf parties synchronisées)" : "oui") : "non";
        sumUpText += "    Pause autorisée : //" + pauseText + "//" + "\n";
        string roundSkipText = isRoundSkipAuthorized ? (hasSynchronizedGame ? "oui (sauf parties synchronisées)" : "oui") : "non";
        // The rule is reversed for the Internet connection: when it is not required, synchronized
        // games are named as the exception that still needs it.
        string requiredIntText = isInternetConnectionRequired ? "oui" : (hasSynchronizedGame ? "non (sauf parties synchronisées)" : "non");
        sumUpText += "    Possibilité de passer le tour : //" + roundSkipText + "//" + "\n";
        sumUpText += "    Connexion Internet requise : //" + requiredIntText + "//" + "\n";
        sumUpText += "    Partie synchronisée : //" + (hasSynchronizedGame ? "oui" : "non") + "//" + "\n";
        sumUpText += "\n";
        // Header with the pluralized game count and the ODS number, for example "3 parties (ODS
        // 9)" before the numbered list.
        sumUpText += $"    //{gameTypeInfos.Count.HandlePlural(true, "partie")} (ODS {odsNum}) ://\n";
        for (int i = 0; i < gameTypeInfos.Count; i++)
        {
            var gameTypeInfo = gameTypeInfos[i];
            // Games are numbered from 1, and every entry but the first starts on a new line, so
            // the text has no trailing newline.
            sumUpText += (i == 0 ? "" : "\n") + "        " + (i + 1) + " : " + ToppingTournamentGameStartDialog.GetGameSettingsText(gameTypeInfo.GameSettings, gameTypeInfo.IsJokerGame, gameTypeInfo.VocLevel, gameTypeInfo.TournamentGameMode, gameTypeInfo.TruncatedGameRoundsNumber, gameTypeInfo.IsSynchronizedGame);
        }

        return sumUpText;
    }
}
