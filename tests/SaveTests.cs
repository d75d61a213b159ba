using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using SQLite;
using TalreLia.board;
using TalreLia.Code;
using TalreLia.dawg;
using TalreLia.dawg.builder;
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.save;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.ToppingTournament.GameGeneration;
using TalreLia.utils;
using Xunit;

namespace TalreLia.Tests
{
    /// <summary>
    /// WordsList, the host's services and the preferences are global: these tests run alone.
    /// </summary>
    [CollectionDefinition("WordsList", DisableParallelization = true)]
    public class WordsListCollection
    {
    }

    [Collection("WordsList")]
    public class SaveTests
    {
        static SaveTests()
        {
            // The host's services and the platform tools AppDelegate.CreateMauiApp registers.
            UIKit.MacHost.StartInBackground();
            DependencyService.Register<MacOsDependant>();
            DependencyService.Register<MacOsFileTool>();
            DependencyService.Register<MacOsScreenTool>();
            DependencyService.Register<MacOsSecurityTool>();
            DependencyService.Register<MacOsTextTool>();
        }

        // Header {"alg":"RS256","typ":"JWT"}, a licensed player's claims, and a signature that was
        // not made with the program's key.
        private const string FORGED_TOKEN = "eyJhbGciOiJSUzI1NiIsInR5cCI6IkpXVCJ9" +
            ".eyJkYXRhIjoie1widHlwZVwiOjEsXCJsaWNlbmNlXCI6XCIwMDAwMDAwXCJ9IiwiZXhwIjo0MTAyNDQ0ODAwfQ.Zm9yZ2Vk";

        [Fact]
        public void LicenceCheckRefusesAMissingOrForgedToken()
        {
            var plist = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library", "Preferences", "com.renneto.plist");
            var kept = File.Exists(plist) ? File.ReadAllBytes(plist) : null;
            try
            {
                if (File.Exists(plist)) File.Delete(plist);
                string license = null, clubCode = null, jti = null;
                var type = 0;
                Assert.NotNull(BasePage.SecurityTool.CheckProtection(ref license, ref clubCode, ref jti, ref type));

                Directory.CreateDirectory(Path.GetDirectoryName(plist)!);
                BasePage.FileTool.UpdateJwt(FORGED_TOKEN);
                Assert.Equal(FORGED_TOKEN, BasePage.FileTool.GetStoredJwt());
                Assert.NotNull(BasePage.SecurityTool.CheckProtection(ref license, ref clubCode, ref jti, ref type));
                Assert.Null(license);
                Assert.Null(jti);
            }
            finally
            {
                if (kept != null) File.WriteAllBytes(plist, kept);
                else if (File.Exists(plist)) File.Delete(plist);
            }
        }

        [Fact]
        public void TournamentConfigWrittenByTheGeneratorIsReadBack()
        {
            LoopbackTests.LoadTwoLetterWords();
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "online_game.db");
            var settings = new OnlineGameGenerationSettings(new GameSettings(7, 7, ScrabbleBonusValues.DefaultAllBonusValue), false,
                VocLevel.ADULT, new DuplicateTimeSettings(90, true), TournamentGameMode.TOPPING, false, 1, 15);
            var generator = new TournamentConfigFileGenerator("", null, null, 42, true, false, true, false, false, false, false, "", 9,
                new List<OnlineGameGenerationSettings> { settings }, path);
            var generated = 0;

            Assert.True(generator.GenerateGames(new Progress<double>(), CancellationToken.None, ref generated, 1));

            // Read as TournamentGamesGenerationPage reads an imported online game file.
            var connection = new SQLiteConnection(path, SQLiteOpenFlags.ReadOnly);
            Assert.Equal(101, DatabaseTool.LoadTournamentDatabaseMaster(connection).Format);
            Assert.Equal(42, DatabaseTool.LoadBaseTournamentInfo(connection, false).PublicId);
            var divisions = DatabaseTool.LoadDivisionConfigs(connection);
            var games = DatabaseTool.LoadGames(connection, false);
            DatabaseTool.CloseReadOnlyDatabase(connection);
            Assert.Equal(new[] { 1, 2, 3, 4 }, divisions.ConvertAll(d => d.Division));
            Assert.All(divisions, d => Assert.Equal((90, 15), (d.RoundTime, d.OvertimePenaltySec)));
            var game = Assert.Single(games).Value;
            Assert.Equal((TournamentGameMode.TOPPING, 1, 7), (game.TournamentGameMode, game.TruncatedGameRoundsNumber, game.GameSettings.PulledLettersNumber));
        }

        /// <summary>
        /// One topping game generated into a tournament file, with the word list loaded, and read
        /// back as TournamentDataHandler hands a game to TrainingPage.BeginGame.
        /// </summary>
        private static DrivenGame GenerateAndReadOneGame(int truncatedGameRoundsNumber)
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "online_game.db");
            var settings = new OnlineGameGenerationSettings(new GameSettings(7, 7, ScrabbleBonusValues.DefaultAllBonusValue), false,
                VocLevel.ADULT, new DuplicateTimeSettings(90, true), TournamentGameMode.TOPPING, false, truncatedGameRoundsNumber, 15);
            var generated = 0;
            Assert.True(new TournamentConfigFileGenerator("", null, null, 42, true, false, true, false, false, false, false, "", 9,
                new List<OnlineGameGenerationSettings> { settings }, path).GenerateGames(new Progress<double>(), CancellationToken.None, ref generated, 1));

            var connection = new SQLiteConnection(path, SQLiteOpenFlags.ReadOnly);
            var game = Assert.Single(DatabaseTool.LoadGames(connection, false)).Value.DrivenGame;
            DatabaseTool.CloseReadOnlyDatabase(connection);
            return game;
        }

        [Fact]
        public void TournamentGameReadFromTheGeneratedFileIsAValidGameWithNoScoreYet()
        {
            LoopbackTests.LoadTwoLetterWords();
            var game = GenerateAndReadOneGame(1);

            // No loading error, and no best score before the first one is added.
            Assert.True(game.IsValid);
            Assert.Null(game.ErrorText);
            Assert.Null(game.GetBestScoreContainer(null, PreciseTrainingMode.TALRELIA_TOPPING));
        }

        /// <summary>
        /// Vowel pairs alone: a rack comes that allows no word while letters are left. The game
        /// ends there, as a training game does, instead of failing the generation.
        /// </summary>
        [Fact]
        public void GeneratedGameEndsAtARackThatAllowsNoWord()
        {
            LoopbackTests.LoadTwoLetterWords("AEIOU");
            Assert.True(GenerateAndReadOneGame(0).IsValid);
        }
    }

    /// <summary>
    /// Trial games played and saved on the program's free-training page, as the start command
    /// opens it.
    /// </summary>
    [Collection("MacHost")]
    public class TrialGameTests
    {
        [Fact]
        public void TrialPlayerGetsAtMostTenFreeGames()
        {
            // A player who has played nine trial games plays the tenth to its end.
            var started = DateTime.Now.AddSeconds(-1);
            var page = StartTests.OpenTrialGame(10);

            StartTests.StartGame(page);
            while (StartTests.StateOf(page) != State.GAME_ENDED)
            {
                StartTests.EndRound(page);
                StartTests.NextRound(page);
            }

            // Its end counts it and saves it as text; Ctrl+Enter (the main button) on the ended game
            // offers the licence, not an eleventh game.
            Assert.Equal(11, SecurityTool.FreeGameToPlayNum);
            Assert.Contains(Directory.GetFiles(BasePaths.TalreLiaGamesDirectoryPath, "*.txt", SearchOption.AllDirectories), file => File.GetLastWriteTime(file) >= started);
            Assert.True(SpinWait.SpinUntil(() =>
            {
                StartTests.Press(UIKit.UIKeyboardHidUsage.KeyboardReturnOrEnter, "", UIKit.UIKeyModifierFlags.Control);
                return StartTests.ClickIfShown(page, "Me licencier");
            }, 10000));
            StartTests.LeaveGame(page);
        }

        /// <summary>
        /// A trial game with a word played and its second round begun, saved by the program's own task.
        /// </summary>
        private static FreeTrainingPage SavedTrialGame()
        {
            var page = StartTests.OpenTrialGame(1);
            StartTests.StartGame(page);
            StartTests.PlaceWord(page, 'H', 5, "ELLE");
            StartTests.EndRound(page);
            StartTests.NextRound(page);
            new SaveNormalFreeTrainingGameTask(page, WhatToStoreHelper.AllValues, false).Run(3);
            return page;
        }

        [Fact]
        public void SavedFreeTrainingGameLoadsBackTheSame()
        {
            var page = SavedTrialGame();
            var loaded = new FreeTrainingGameStorer().LoadGame();

            Assert.Equal(JsonConvert.SerializeObject(page.Board.BoardLetters), JsonConvert.SerializeObject(loaded.BoardLetters));
            Assert.Equal(JsonConvert.SerializeObject(page.BaseHandLetters), JsonConvert.SerializeObject(loaded.HandLetters));
            Assert.Equal(JsonConvert.SerializeObject(page.StoredMovesHistory), JsonConvert.SerializeObject(loaded.FreeTrainingMovesHistory));
            Assert.Equal((page.UserScore, page.MaxScore, page.Board.MovesNumber, 3), (loaded.UserScore, loaded.MaxScore, loaded.MovesNumber, loaded.UserWordIndex));
            StartTests.LeaveGame(page);
        }

        [Fact]
        public void GameIsSavedOverASaveFileCutOffMidWrite()
        {
            var page = SavedTrialGame();

            // The write was cut off: the file keeps an odd number of its characters.
            var file = Path.Combine(FileTool.SaveFolder, "free_training");
            var written = File.ReadAllText(file);
            File.WriteAllText(file, written.Substring(0, written.Length / 2 | 1));

            // The next save still writes the game, and it loads back.
            new SaveNormalFreeTrainingGameTask(page, WhatToStoreHelper.AllValues, false).Run(3);
            var loaded = new FreeTrainingGameStorer().LoadGame();

            Assert.Equal(JsonConvert.SerializeObject(page.Board.BoardLetters), JsonConvert.SerializeObject(loaded.BoardLetters));
            Assert.Equal((page.UserScore, page.Board.MovesNumber), (loaded.UserScore, loaded.MovesNumber));
            StartTests.LeaveGame(page);
        }
    }
}
