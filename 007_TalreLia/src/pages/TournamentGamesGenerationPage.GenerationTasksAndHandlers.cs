/*
 * Builds and runs the file-generation side of the tournament generation page, and keeps the page's
 * controls consistent with the chosen mode. There are three modes: a classic tournament file,
 * single-day online game files, and week online games grouped into batches. The generation methods
 * ask for a target path, build one TournamentConfigFileGenerator per output file, and pass them
 * all to a GenerateTournamentFileTask that is started without being awaited. The two mode
 * checkboxes are mutually exclusive, and each toggle refreshes every dependent layout through
 * UpdateLayoutAfterOnlineGameCheck. An analysis path opens an imported configuration database
 * read-only, checks its format, summarises it in a dialog and then deletes the imported copy.
 */
using SQLite;
using TalreLia.dialogs;
using TalreLia.game;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.ToppingTournament;
using TalreLia.ToppingTournament.GameGeneration;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.pages;

public partial class TournamentGamesGenerationPage
{
    /// <summary>
    /// Builds the French summary shown for week online game generation, with each value written
    /// between a pair of "//" markers. A note about synchronized games is added only when
    /// hasSynchronizedGame is set and the base answer would be misleading for those games: pause
    /// and round skip stay forbidden for them, and they still need a connection.
    /// </summary>
    private static String GetWeekSumUpText(int dbVersion, DuplicateTimeSettings timeSettings, Int32 penaltyTimeSec, Boolean isPauseAuthorized,
                                           Boolean isRoundSkipAuthorized, bool isInternetConnectionRequired, bool hasSynchronizedGame,
                                           List<BatchWeekGamesInfo> weekGamesInfo, int batchesNumber, int odsNum)
    {
        String text = "";
        text += "    Version DB : //" + dbVersion + "//\n";
        text += "\n";
        text += "    //Partie en ligne (" + TextTool.HandlePlural(batchesNumber, true, "batch") + "// de //" + TextTool.HandlePlural(weekGamesInfo.Count, true, "semaine") + "// chacun)\n";
        text += "\n";
        text += "    Pénalité : //" + (penaltyTimeSec == 0 ? "aucune" : TextTool.HandlePlural(penaltyTimeSec, true, "seconde")) + "//\n";
        String isPauseAuthorizedStr = isPauseAuthorized ? (hasSynchronizedGame ? "oui (sauf parties synchronisées)" : "oui") : "non";
        String isRoundSkipAuthorizedStr = isRoundSkipAuthorized ? (hasSynchronizedGame ? "oui (sauf parties synchronisées)" : "oui") : "non";
        String isInternetConnectionRequiredStr = isInternetConnectionRequired ? "oui" : (hasSynchronizedGame ? "non (sauf parties synchronisées)" : "non");
        text += "    Pause autorisée : //" + isPauseAuthorizedStr + "//\n";
        text += "    Possibilité de passer le tour : //" + isRoundSkipAuthorizedStr + "//\n";
        text += "    Connexion Internet requise : //" + isInternetConnectionRequiredStr + "//\n";
        text += "    ODS : //" + odsNum + "//\n";
        text += "\n";
        // Days inside a week are separated by one newline and weeks by a blank line, and no
        // separator follows the last item, so the text has no trailing newline. The last item is
        // found by comparing each entry with the list's Last() element.
        foreach (BatchWeekGamesInfo batchWeekGamesInfo in weekGamesInfo)
        {
            text += "    //Semaine " + batchWeekGamesInfo.WeekNum + "//\n";
            foreach (BatchDayGamesInfo dayGamesInfo in batchWeekGamesInfo.DayGamesInfo)
            {
                String dayName = DateTools.GetDayName(dayGamesInfo.DayOfWeek);
                // Capitalises the first letter of the day name, so the name must not be empty.
                text += "        //" + Char.ToUpper(dayName[0]) + dayName[1..] + "//\n";
                // A day with no games still gets its heading, followed by a single dash.
                if (dayGamesInfo.GamesInfo.Any())
                {
                    for (Int32 i = 0; i < dayGamesInfo.GamesInfo.Count; i++)
                    {
                        OnlineGameGenerationSettings info = dayGamesInfo.GamesInfo[i];
                        text += (i != 0 ? "\n" : "") + "            " + (i + 1) + " : " + ToppingTournamentGameStartDialog.GetGameSettingsText(info.GameSettings, info.IsJokerGame, info.VocLevel, info.TournamentGameMode, info.TruncatedGameRoundsNumber, info.IsSynchronizedGame) + " - " + info.TimeSettings.DisplayExplanation;
                    }
                }
                else
                {
                    text += "            -";
                }

                text += (dayGamesInfo != batchWeekGamesInfo.DayGamesInfo.Last()) ? "\n" : "";
            }
            text += (batchWeekGamesInfo != weekGamesInfo.Last()) ? "\n\n" : "";
        }
        return text;
    }

    /// <summary>
    /// Runs as async void, so nothing awaits it and an exception here is not passed back to the
    /// caller. Every file is described by the first entry of gameTypeInfos, and confirmationDialog
    /// is dismissed even when the user cancels the path picker.
    /// </summary>
    private static async void GenerateTournamentFile(BaseDialog confirmationDialog, String tournamentName, DateTime? startDate, DateTime? endDate, Int32 tournamentPublicId,
                                                     Boolean isOnlineGame, Boolean sendResultsToServer, Boolean isPauseAuthorized,
                                                     Boolean isRoundSkipAuthorized, Boolean isInternetConnectionRequired, Boolean isSynchronizedGame,
                                                     String tournamentPassword, int odsNum, List<OnlineGameGenerationSettings> gameTypeInfos,
                                                     Int32 filesNumberToGenerate, DateTime? onlineGameStartDate, int forcedGameNum)
    {
        ToppingTournament.TournamentGameMode tournamentGameMode = gameTypeInfos.First().TournamentGameMode;
        // For online games the suggested name gets the simplified settings text of the first game,
        // with spaces turned into dashes.
        String gameNameSuffix = isOnlineGame ? "_" + ToppingTournamentGameStartDialog.GetSimplifiedGameSettingsText(gameTypeInfos.First().GameSettings, gameTypeInfos.First().IsJokerGame, gameTypeInfos.First().VocLevel, tournamentGameMode, gameTypeInfos.First().TruncatedGameRoundsNumber, isSynchronizedGame).Replace(" ", "-") : "";
        String fileName = isOnlineGame ? "Partie-en-ligne" + gameNameSuffix : tournamentName;
        String extension = isOnlineGame ? "db" : "zip";
        String? filePath = await PlatformDependant.ChooseFilePath(fileName, extension);
        if (filePath != null)
        {
            // Appends the expected extension when the chosen path does not already end with it,
            // compared without regard to case.
            if (!filePath.Substring(filePath.Length - extension.Length - 1).ToLower().Equals("." + extension))
            {
                filePath += "." + extension;
            }
            List<TournamentConfigFileGenerator> configFileGenerators = new List<TournamentConfigFileGenerator>(); 
            // Online mode makes one generator per requested file in the chosen directory. A
            // tournament makes generators that all use the chosen path itself.
            for (Int32 i = 0; i < filesNumberToGenerate; i++)
            {
                String fileOldPath;
                if (isOnlineGame)
                {
                    AssertTool.AssertNotNull(onlineGameStartDate);
                    // Three files are laid out per day: i / 3 gives the day offset and i % 3 + 1
                    // the game number. For example, i = 4 gives the second day and game 2, unless
                    // forcedGameNum is positive, in which case every file uses that number.
                    int dayIndex = i / 3;
                    DateTime dateTime = onlineGameStartDate.Value.AddDays(dayIndex);
                    int gameNum = forcedGameNum > 0 ? forcedGameNum : (i % 3 + 1);
                    String fileNameInt = fileName + "_" + DateTools.DateToString(dateTime, "yyyy-MM-dd") + "_" + gameNum + ".db";
                    
                    fileOldPath = Path.Combine(Path.GetDirectoryName(filePath), fileNameInt);
                }
                else
                {
                    fileOldPath = filePath;
                }
                // A password is required only for online games that also require an Internet
                // connection.
                Boolean passwordRequired = isOnlineGame && isInternetConnectionRequired;
                configFileGenerators.Add(new TournamentConfigFileGenerator(tournamentName, startDate, endDate,
                    tournamentPublicId, isOnlineGame, sendResultsToServer, isPauseAuthorized, isRoundSkipAuthorized,
                    isInternetConnectionRequired, passwordRequired, isSynchronizedGame, tournamentPassword, odsNum,
                    gameTypeInfos, fileOldPath));
            }

            GenerateTournamentFileTask.GenerationTypeEnum generationType = isOnlineGame ? GenerateTournamentFileTask.GenerationTypeEnum.DAY_ONLINE_GAMES : GenerateTournamentFileTask.GenerationTypeEnum.TOURNAMENT;
            // Started in the background without awaiting it, so the dialog below is dismissed
            // while generation may still be running.
            new GenerateTournamentFileTask(configFileGenerators, generationType, null, filesNumberToGenerate).DoInBackgroundAsync();
        }
        confirmationDialog.Dismiss(null);
    }

    /// <summary>
    /// Runs as async void and generates every game of every week of every batch as its own database
    /// file, all in the chosen directory. The start date must be set, because it is dereferenced
    /// with the null-forgiving operator.
    /// </summary>
    private static async void GenerateWeekOnlineGame(BaseDialog confirmationDialog, bool isPauseAuthorized,
        bool isRoundSkipAuthorized, DuplicateTimeSettings timeSettings, Int32 penaltyTimeSec, int odsNum,
        List<BatchWeekGamesInfo> batchWeekGamesInfo, int batchesNumberToGenerate, DateTime? onlineGameStartDate)
    {
        DateTime currentWeekStartDate = onlineGameStartDate!.Value;
        int weeksNumberToGenerate = batchesNumberToGenerate *  batchWeekGamesInfo.Count;
        // The suggested name holds the start date and the total week count, which is batches times
        // weeks per batch. For example, 2 batches of 3 weeks suggest a name with 6 weeks in it.
        String fileName = "Partie-en-ligne_" + DateTools.DateToString(currentWeekStartDate, "yyyy-MM-dd") + "_" + TextTool.HandlePlural(weeksNumberToGenerate, true, "semaine").Replace(" ", "-");
        String extension = "zip";
        String? filePath = await PlatformDependant.ChooseFilePath(fileName, extension);
        if (filePath != null)
        {
            // The extension check here looks for ".db", not for the "zip" extension passed to the
            // picker, and appends ".db" when it is missing.
            if (!filePath.Substring(filePath.Length - "db".Length - 1).ToLower().Equals(".db"))
            {
                filePath += ".db";
            }

            List<TournamentConfigFileGenerator> configFileGenerators = new List<TournamentConfigFileGenerator>();
            // currentWeekStartDate is never reset between batches, so batches follow each other in
            // time. For example, with 2 weeks per batch and start day D, the weeks begin on D,
            // D+7, D+14 and D+21.
            for (int batchNum = 1; batchNum <= batchesNumberToGenerate; batchNum++)
            {
                foreach (BatchWeekGamesInfo batchWeekGame in batchWeekGamesInfo)
                {
                    DateTime dateTime = (DateTime)currentWeekStartDate.AddDays(0);
                    // Each day entry moves the date on by one, so a game's date comes from the
                    // entry's position in DayGamesInfo and not from its DayOfWeek value.
                    foreach (BatchDayGamesInfo batchDayGamesInfo in batchWeekGame.DayGamesInfo)
                    {
                        // Game numbers start again at 1 for each day and appear in each file name.
                        int gameNum = 0;
                        foreach (OnlineGameGenerationSettings onlineGameGenerationSettings in batchDayGamesInfo.GamesInfo)
                        {
                            gameNum++;
                            String gameNameSuffix = "_" + ToppingTournamentGameStartDialog
                                .GetSimplifiedGameSettingsText(onlineGameGenerationSettings.GameSettings,
                                    onlineGameGenerationSettings.IsJokerGame, onlineGameGenerationSettings.VocLevel,
                                    onlineGameGenerationSettings.TournamentGameMode,
                                    onlineGameGenerationSettings.TruncatedGameRoundsNumber, onlineGameGenerationSettings.IsSynchronizedGame)
                                .Replace(" ", "-");
                            String baseFileName = "Partie-en-ligne" + gameNameSuffix;
                            String gameFileName = baseFileName + "_" +
                                                  DateTools.DateToString(dateTime, "yyyy-MM-dd") + "_"
                                                  + gameNum + ".db";
                            string fileOldPath = Path.Combine(Path.GetDirectoryName(filePath), gameFileName);
                            List<OnlineGameGenerationSettings> gameTypeInfoSettings = new List<OnlineGameGenerationSettings>
                                { onlineGameGenerationSettings };
                            // Synchronized games always forbid pausing and round skipping, and
                            // always require a connection and a password. Other games keep the
                            // page's pause and skip choices and require neither a connection nor a
                            // password.
                            Boolean isSynchronizedGame = onlineGameGenerationSettings.IsSynchronizedGame;
                            Boolean isPauseAuthorizedInt = !isSynchronizedGame && isPauseAuthorized;
                            Boolean isRoundSkipAuthorizedInt = !isSynchronizedGame && isRoundSkipAuthorized;
                            Boolean isInternetConnectionRequired = isSynchronizedGame;
                            Boolean passwordRequired = isSynchronizedGame;
                            // Week files have no tournament name, no dates, a public id of 0 and
                            // an empty password, and they are always online games that do not send
                            // results.
                            configFileGenerators.Add(new TournamentConfigFileGenerator(null, null, null, 0, true,
                                false, isPauseAuthorizedInt, isRoundSkipAuthorizedInt, isInternetConnectionRequired,
                                passwordRequired, isSynchronizedGame, "", odsNum, gameTypeInfoSettings, fileOldPath));
                        }
                        dateTime = dateTime.AddDays(1);
                    }

                    currentWeekStartDate = currentWeekStartDate.AddDays(1 * 7);
                }
            }

            // The path handed to the task is the chosen path with any ".zip" text removed from its
            // file name.
            string zippedFilePath = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileName(filePath).Replace(".zip", ""));
            new GenerateTournamentFileTask(configFileGenerators, GenerateTournamentFileTask.GenerationTypeEnum.WEEK_ONLINE_GAMES, zippedFilePath).DoInBackgroundAsync();
        }
        confirmationDialog.Dismiss(null);
    }

    /// <summary>
    /// Shows text in an OK dialog, keyed by a fixed dialog name, to report wrong generation
    /// parameters.
    /// </summary>
    private void ShowError(String text)
    {
        BaseDialog dialog = BaseOkDialog.NewInstance(this, text, "tournament_generation_wrong_params_dialog", true);
        ShowDialog(dialog);
    }

    /// <summary>
    /// A valid name is at least 6 characters long and contains none of the characters that are
    /// reserved in file names, because the name is also offered as the tournament file name. For
    /// example, "Open" fails and "Open 2" passes.
    /// </summary>
    private static Boolean IsTournamentNameValid(String tournamentName)
    {
        return !String.IsNullOrEmpty(tournamentName)
               && tournamentName.Length > 5
               && !ContainsChars(tournamentName, ':', '\"', '\\', '/', '*', '?', '|', '<', '>');
    }

    private static Boolean ContainsChars(String tournamentName, params Char[] chars)
    {
        // Passes the string's Contains(char) as a method group, so the result is true as soon as
        // any one of the given characters appears.
        return chars.Any(tournamentName.Contains);
    }

    /// <summary>
    /// Returns null for an empty string or for text that does not match dd/MM/yyyy. Only
    /// FormatException is caught, so any other exception from the conversion is not handled here.
    /// </summary>
    private static DateTime? ParseDateTime(String dateTimeStr)
    {
        DateTime? result = null;
        if (!String.IsNullOrEmpty(dateTimeStr))
        {
            try
            {
                result = DateTools.ConvertToDateTime(dateTimeStr, "dd/MM/yyyy");
            }
            catch (FormatException)
            {
            }
        }
        return result;
    }
    
    private void QuitPageButton_OnClicked(object sender, EventArgs e)
    {
        TryToQuit();
    }

    protected override Color MainLayoutBackgroundColor => Colors.toppingTournamentMenuBackgroundColor;


    /// <summary>
    /// Asks for confirmation, and the callback closes the whole app or only this page depending on
    /// forceCloseApp.
    /// </summary>
    protected override void TryToQuit(bool forceCloseApp = false)
    {
        String text = "Voulez-vous vraiment quitter " + (forceCloseApp ? "TalreLia" : "le mode de génération de tournoi") + " ?";
        ShowSureToQuitDialog(text, () => {
            if (forceCloseApp)
                CloseApp();
            else
                ClosePage();
        });
        // When the whole app is closing, the window is brought to the front so the confirmation
        // dialog can be seen.
        if (forceCloseApp)
        {
            PlatformDependant.BringWindowToFront();
        }
    }
    
    private void AddGameButton_OnClicked(object sender, EventArgs e)
    {
        // The new game is numbered one past the current number of game layouts.
        AddGameLayout(GamesLayoutVar.Children.Count + 1);
    }
    
    private void AddMondayWeekGameButton_OnClicked(object sender, EventArgs e)
    {
        // Days are numbered 1 for Monday through 7 for Sunday across these handlers. The new game
        // takes the next main game number of that day, counting only non-alternative games, with
        // an adult vocabulary level and TOPPING mode.
        AddWeekGameLayout(1, GetNoAlternativeGamesNumber(1) + 1, null, null, false, VocLevel.ADULT, ToppingTournament.TournamentGameMode.TOPPING, false, false);
    }
    
    private void AddTuesdayWeekGameButton_OnClicked(object sender, EventArgs e)
    {
        AddWeekGameLayout(2, GetNoAlternativeGamesNumber(2) + 1, null, null, false, VocLevel.ADULT, ToppingTournament.TournamentGameMode.TOPPING, false, false);
    } 
    
    private void AddWednesdayWeekGameButton_OnClicked(object sender, EventArgs e)
    {
        AddWeekGameLayout(3, GetNoAlternativeGamesNumber(3) + 1, null, null, false, VocLevel.ADULT, ToppingTournament.TournamentGameMode.TOPPING, false, false);
    }
    
    private void AddThursdayWeekGameButton_OnClicked(object sender, EventArgs e)
    {
        AddWeekGameLayout(4, GetNoAlternativeGamesNumber(4) + 1, null, null, false, VocLevel.ADULT, ToppingTournament.TournamentGameMode.TOPPING, false, false);
    }
    
    private void AddFridayWeekGameButton_OnClicked(object sender, EventArgs e)
    {
        AddWeekGameLayout(5, GetNoAlternativeGamesNumber(5) + 1, null, null, false, VocLevel.ADULT, ToppingTournament.TournamentGameMode.TOPPING, false, false);
    }
    
    private void AddSaturdayWeekGameButton_OnClicked(object sender, EventArgs e)
    {
        AddWeekGameLayout(6, GetNoAlternativeGamesNumber(6) + 1, null, null, false, VocLevel.ADULT, ToppingTournament.TournamentGameMode.TOPPING, false, false);
    }

    private void AddSundayWeekGameButton_OnClicked(object sender, EventArgs e)
    {
        AddWeekGameLayout(7, GetNoAlternativeGamesNumber(7) + 1, null, null, false, VocLevel.ADULT, ToppingTournament.TournamentGameMode.TOPPING, false, false);
    }

    /// <summary>
    /// Counts the main, non-alternative games of a day. Every child of the day layout must be a
    /// TournamentGenerationGameLayout, or the foreach cast throws, and each one must have
    /// IsAlternativeGame set.
    /// </summary>
    private Int32 GetNoAlternativeGamesNumber(int dayNum)
    {
        CustomStackLayout weekDayLayoutFromDay = GetWeekDayLayoutFromDay(dayNum);
        Int32 no_alternative_games_number = 0;
        foreach (TournamentGenerationGameLayout gameLayout in weekDayLayoutFromDay.Children)
        {
            if (gameLayout.IsAlternativeGame!.Value == false)
            {
                no_alternative_games_number++;
            }
        }
        return no_alternative_games_number;
    }

    /// <summary>
    /// Counts the alternative games attached to main game number gameNum on the given day.
    /// </summary>
    private Int32 GetAlternativeGamesNumber(int dayNum, int gameNum)
    {
        CustomStackLayout weekDayLayoutFromDay = GetWeekDayLayoutFromDay(dayNum);
        Int32 alternative_games_number = 0;
        foreach (TournamentGenerationGameLayout gameLayout in weekDayLayoutFromDay.Children)
        {
            if (gameLayout.GameNum == gameNum)
            {
                if(gameLayout.IsAlternativeGame!.Value == true)
                {
                    alternative_games_number++;
                }
            }
        }
        return alternative_games_number;
    }

    private void AnalyzeFileButton_OnClicked(object sender, EventArgs e)
    {
        // The file picker is awaited off the UI thread, and the import runs back on the UI thread
        // with the chosen path, which is null if the user cancelled.
        Task.Run(async () =>
        {
            String? filePath = await PlatformDependant.OpenFilePicker("Analyser", ["zip", "db"]);
            PlatformDependant.RunOnUiThread(() => ImportTournamentFile(filePath));
        });
    }

    /// <summary>
    /// Expects the imported file to have been copied to FileTool.TournamentConfigImportFilePath
    /// already. On every exit path after the connection is opened, the connection is closed before
    /// the import copy is deleted.
    /// </summary>
    private void DisplayTournamentFileInfo(bool isOnlineGame)
    {
        SQLiteConnection tournamentFileConnection = new SQLiteConnection(FileTool.TournamentConfigImportFilePath, SQLiteOpenFlags.ReadOnly);
        ToppingTournament.TournamentExportDatabaseMasterDb tournamentFormat = DatabaseTool.LoadTournamentDatabaseMaster(tournamentFileConnection);
        // Format 100 is required for a tournament configuration and format 101 for an online game
        // configuration, as the error messages state. A mismatch shows the format that was found.
        if (!isOnlineGame && tournamentFormat.Format != 100)
        {
            DatabaseTool.CloseReadOnlyDatabase(tournamentFileConnection);
            ShowDialog(BaseOkDialog.NewInstance(this, "Le fichier importé n'est pas un fichier de configuration de tournoi (format " + tournamentFormat.Format + ").",  "not_valid_imported_tournament_file_format_dialog", true));
            FileTool.TryDeleteFile(FileTool.TournamentConfigImportFilePath);
            return;
        }
        if (isOnlineGame && tournamentFormat.Format != 101)
        {
            DatabaseTool.CloseReadOnlyDatabase(tournamentFileConnection);
            ShowDialog(BaseOkDialog.NewInstance(this, "Le fichier importé n'est pas un fichier de configuration de partie en ligne (format " + tournamentFormat.Format + ").",  "not_valid_imported_online_game_file_format_dialog", true));
            FileTool.TryDeleteFile(FileTool.TournamentConfigImportFilePath);
            return;
        }
        
        // Online game files only have base info. The later cast to TournamentInfo is reached only
        // in tournament mode, where LoadTournamentInfo was used.
        ToppingTournament.BaseTournamentInfo info = isOnlineGame ? DatabaseTool.LoadBaseTournamentInfo(tournamentFileConnection, false) : DatabaseTool.LoadTournamentInfo(tournamentFileConnection);
        List<ToppingTournament.DivisionConfig> divisionConfigs = DatabaseTool.LoadDivisionConfigs(tournamentFileConnection);
        Dictionary<Int32, ToppingTournament.TournamentGame>? singleDivisionGames = DatabaseTool.LoadGames(tournamentFileConnection, false);
        DatabaseTool.CloseReadOnlyDatabase(tournamentFileConnection);
        if (singleDivisionGames == null)
        {
            ShowDialog(BaseOkDialog.NewInstance(this, "Les parties du fichier importé ne sont pas valides.",  "invalid_games_tournament_file_dialog", true));
            FileTool.TryDeleteFile(FileTool.TournamentConfigImportFilePath);
            return;
        }
        // The round time and the overtime penalty come from the first division config, so the file
        // must contain at least one.
        DuplicateTimeSettings duplicateTimeSettings = new DuplicateTimeSettings(divisionConfigs[0].RoundTime, true);
        int penaltyTimeSec = divisionConfigs[0].OvertimePenaltySec;
        List<OnlineGameGenerationSettings> gameTypeInfos = new List<OnlineGameGenerationSettings>();
        // Game labels are sorted, so the summary lists the games in label order whatever the
        // dictionary's order is.
        List<Int32> singleDivisionGameLabels = singleDivisionGames.Keys.ToList();
        singleDivisionGameLabels.Sort();
        foreach (int divisionGameLabel in singleDivisionGameLabels)
        {
            ToppingTournament.TournamentGame game = singleDivisionGames[divisionGameLabel];
            gameTypeInfos.Add(new OnlineGameGenerationSettings(game.GameSettings, game.IsJokerGame, info.VocLevel,
                duplicateTimeSettings, game.TournamentGameMode, game.IsSynchronizedGame,
                game.TruncatedGameRoundsNumber, penaltyTimeSec));
        }

        Boolean sendResults = !isOnlineGame && ((ToppingTournament.TournamentInfo)info).SendTournamentResultsToServer;
        Boolean hasSynchronizedGame = HasSynchronizedGame(gameTypeInfos);
        String text = GetSumUpText(tournamentFormat.Version, isOnlineGame, info.Name, info.StartDate, info.EndDate,
            info.PublicId, sendResults, null, info.IsPauseAuthorized, info.IsRoundSkipAuthorized,
            info.IsInternetConnectionRequired, hasSynchronizedGame, gameTypeInfos,  info.OdsVersion);
        ShowDialog(BaseOkDialog.NewInstance(this, text, "tournament_file_analyse_result_dialog", true));
        FileTool.TryDeleteFile(FileTool.TournamentConfigImportFilePath);
    }
    
    private static ISimpleLabelButton CreateButton(String text, Int32 fontSize, Boolean isBold, Int32 width, Int32 height)
    {
        ISimpleLabelButton button = new SimpleLabelButton(true, isBold)
        {
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Start,
            WidthRequest = width,
            HeightRequest = height,
            Text = text,
            TextColor = Colors.defaultTextColor,
            FontSize = fontSize,
            HorizontalTextAlignment = TextAlignment.Center
        };
        return button;
    }
    
    private void PublicIDEntryVar_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        // A public id of -1 means the text is not a valid id. The send-results and online-mode
        // checkboxes depend on the id, so they are refreshed on every change.
        Boolean isTournamentPublicIdValid = GetPublicId != -1;
        ((Entry)sender).TextColor = isTournamentPublicIdValid ? Colors.wordIsValidTextColor : Colors.wordIsNotValidTextColor;
        UpdateSendResultsCheckBox();
        UpdateIsOnlineGameCheckBox();
        UpdateIsWeekOnlineGameCheckBox();
    }

    private void IsOnlineGameCheckBox_OnClicked(object sender, EventArgs e)
    {
        // Turning this mode on or off always turns week mode and result sending off, so at most
        // one online mode is active.
        IsOnlineGame = !IsOnlineGame;
        IsWeekOnlineGame = false;
        SendResults = false;
        if (IsOnlineGame)
        {
            // Entering online mode keeps only the first game and resets the time to the normal
            // base time, the file count to 1, the start date to next Monday, and the forced game
            // number to empty. Leaving the mode resets none of these fields.
            KeepOnlyFirstGame();
            TimeSettingsPickerVar.SelectedIndex = BaseTimeSettings.IndexOf(new DuplicateTimeSettings(TimeModeHelper.GetTimeSeconds(BaseTimeMode.Normal), true));
            GenerationFilesNumberEntry.Text = "1";
            GenerationFilesStartDateEntry.Text = DateTools.DateToString(NextMonday, "dd/MM/yyyy");
            GenerationFilesGameNumEntry.Text = "";
        }
        UpdateLayoutAfterOnlineGameCheck();
    }
    
    private void IsWeekOnlineGameCheckBox_OnClicked(object sender, EventArgs e)
    {
        IsWeekOnlineGame = !IsWeekOnlineGame;
        IsOnlineGame = false;
        SendResults = false;
        if (IsWeekOnlineGame)
        {
            KeepOnlyFirstGame();
            TimeSettingsPickerVar.SelectedIndex = BaseTimeSettings.IndexOf(new DuplicateTimeSettings(TimeModeHelper.GetTimeSeconds(BaseTimeMode.Normal), true));
            // Week mode defaults to 4 batches. Unlike online mode, it leaves the forced game
            // number field as it is.
            GenerationFilesNumberEntry.Text = "4";
            GenerationFilesStartDateEntry.Text = DateTools.DateToString(NextMonday, "dd/MM/yyyy");
        }
        UpdateLayoutAfterOnlineGameCheck();
    }

    /// <summary>
    /// Runs after either mode toggle, so that fields disabled by the new mode are cleared and the
    /// visibility of each section matches the mode.
    /// </summary>
    private void UpdateLayoutAfterOnlineGameCheck()
    {
        UpdateTournamentNameLayout();
        UpdateTournamentDateLayout();
        UpdateTournamentPublidIdLayout();
        UpdateTournamentPasswordLayout();
        UpdateGenerationFilesFirstLabel();
        UpdateExportFileButtonText();
        UpdateGenerationFilesNumber();
        UpdateIsOnlineGameCheckBox();
        UpdateIsWeekOnlineGameCheckBox();
        UpdateIsRoundSkipAuthorizedCheckBox();
        UpdateIsInternetConnectionRequiredCheckBox();
        UpdateGameParametersLayout();
        UpdateAddGameButton();
        UpdateWeekLayoutVisibility();
        UpdateRoundTimeLayoutUi();
    }

    private void UpdateWeekLayoutVisibility()
    {
        // The week planning panel is shown only in week mode.
        RightOverallLayoutVar.IsVisible = IsWeekOnlineGame;
        
    }

    private void UpdateGenerationFilesFirstLabel()
    {
        if (IsWeekOnlineGame)
        {
            String? weeksCountStr = null;
            if (Int32.TryParse(GenerationFilesNumberEntry.Text, out int num))
            {
                // Shows the total week count next to the batch count. For example, an entry of "4"
                // with a 6-week cycle adds " (4x6=" followed by the plural form for 24 weeks. Text
                // that is not an integer drops the suffix.
                weeksCountStr = " (" + num + "x" + WeeksNumberToGenerate + "=" + TextTool.HandlePlural(num * WeeksNumberToGenerate, true, "semaine") + ")";
            }
            GenerationFilesFirstLabel.Text = IsWeekOnlineGame ? "batch(s)" + weeksCountStr + ", à partir du" : "";
        }
        else
        {
            GenerationFilesFirstLabel.Text = IsOnlineGame ? "partie(s), à partir du" : "";
        }
    }

    /// <summary>
    /// Computed again on each read by walking the day layouts. Each main game j of each day has a
    /// cycle of its alternatives plus one, and the result is the least common multiple of all
    /// cycles. For example, Monday game 1 with one alternative (2) and Wednesday game 1 with two
    /// (3) give 6 weeks. The result is 0 when there are no main games.
    /// </summary>
    private int WeeksNumberToGenerate
    {
        get
        {
            int theNumber = 0;
            List<Int32> gameCycleLengths = new List<int>();
            for (int i = 1; i < 8; i++)
            {
                // Assumes the main games of a day are numbered from 1 up to their count.
                for (int j = 1; j <= GetNoAlternativeGamesNumber(i); j++)
                {
                    Int32 currentNoAlternativeGamesNumber = GetAlternativeGamesNumber(i, j) + 1;
                    gameCycleLengths.Add(currentNoAlternativeGamesNumber);
                }
            }

            if (gameCycleLengths.Any())
            {
                theNumber = gameCycleLengths[0];
                for (int k = 1; k < gameCycleLengths.Count; k++)
                {
                    theNumber = Ppcm(theNumber, gameCycleLengths[k]);
                }
            }
            return theNumber;
        }
    }

    /// <summary>
    /// Returns the least common multiple as the product divided by the greatest common divisor,
    /// which is found by repeated subtraction. For example, 4 and 6 go (4,6) to (4,2) to (2,2), so
    /// the gcd is 2 and the result is 24 / 2 = 12. Both values must be positive, because with a
    /// zero the loop never ends, and a large product can overflow int.
    /// </summary>
    int Ppcm(int a, int b)
    {
        int produit = a * b;

        while (a != b)
        {
            if (a < b)
                b = b - a;
            else
                a = a - b;
        }

        return produit / a;
    }
    
    private void UpdateExportFileButtonText()
    {
        // The "X" is literal text. The real count comes from the file-number entry.
        ExportFileButton.Text = "Générer " + (IsWeekOnlineGame ? "X batchs" : (IsOnlineGame ? "X fichiers" : "le fichier"));
    }
    
    private void UpdateGameParametersLayout()
    {
        // In week mode the single game parameters are hidden, because each week game carries its
        // own settings.
        GameParametersOverallLayoutVar.IsVisible = !IsWeekOnlineGame;
    }
    
    private void UpdateTournamentNameLayout()
    {
        // Name, dates, public id and password apply only to classic tournaments. In either online
        // mode these fields are disabled and their text is cleared.
        Boolean enabled = !IsOnlineGame && !IsWeekOnlineGame;
        TournamentNameLabelVar.TextColor = enabled ? Colors.defaultTextColor : Colors.darkerDisabledTextColor;
        TournamentNameEntryVar.IsEnabled = enabled;
        if (!enabled)
        {
            TournamentNameEntryVar.Text = "";
        }
    }
    
    private void UpdateTournamentDateLayout()
    {
        Boolean enabled = !IsOnlineGame && !IsWeekOnlineGame;
        DateLabelVar.TextColor = enabled ? Colors.defaultTextColor : Colors.darkerDisabledTextColor;
        StartDateEntryVar.IsEnabled = enabled;
        EndDateEntryVar.IsEnabled = enabled;
        if (!enabled)
        {
            StartDateEntryVar.Text = "";
            EndDateEntryVar.Text = "";
        }
    }
    
    private void UpdateTournamentPublidIdLayout()
    {
        Boolean enabled = !IsOnlineGame && !IsWeekOnlineGame;
        PublicIDLabelVar.TextColor = enabled ? Colors.defaultTextColor : Colors.darkerDisabledTextColor;
        PublicIDEntryVar.IsEnabled = enabled;
        if (!enabled)
        {
            PublicIDEntryVar.Text = "";
        }

        // Result sending depends on the public id, so its checkbox is refreshed after the id may
        // have been cleared.
        UpdateSendResultsCheckBox();
    }

    private void UpdateTournamentPasswordLayout()
    {
        Boolean enabled = !IsOnlineGame && !IsWeekOnlineGame;
        TournamentPasswordLabelVar.TextColor = enabled ? Colors.defaultTextColor : Colors.darkerDisabledTextColor;
        TournamentPasswordWord1EntryVar.IsEnabled = enabled;
        TournamentPasswordWord2EntryVar.IsEnabled = enabled;
        TournamentPasswordWord3EntryVar.IsEnabled = enabled;
        if (!enabled)
        {
            TournamentPasswordWord1EntryVar.Text = "";
            TournamentPasswordWord2EntryVar.Text = "";
            TournamentPasswordWord3EntryVar.Text = "";
        }
        // The random password button follows the same enabled state as the three password word
        // entries.
        GenerateRandomPasswordImageButtonVar.IsButtonEnabled = enabled;
    }
}
