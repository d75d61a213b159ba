using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Classic.Code;
using Classic.connection;
using Classic.connection.serverbackup;
using Classic.dialogs;
using Classic.pages;
using Classic.uiutils;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Stubs.Servers;
using TalreLia.board;
using TalreLia.dialogs;
using TalreLia.tools;
using TalreLia.utils;
using UIKit;
using Xunit;

namespace TalreLia.Tests
{
    /// <summary>
    /// Classic started as its start command does (Classic.Program.Main -> ClassicAppDelegate):
    /// the host's loop runs FinishedLaunching (CreateMauiApp -> MauiProgram -> Classic.App ->
    /// ClassicMenuPage). The account sign-in stand-in (stubs/Servers) is pointed at through
    /// base_url.txt in the data folder.
    /// </summary>
    [Collection("MacHost")]
    public class ClassicStartTests : IDisposable
    {
        private static readonly object StartLock = new();
        private static ClassicMenuPage menuPage;
        private static ClassicAppDelegate appDelegate;
        private static Application classicApp;

        private static readonly PlatformDependant platformDependant = new Classic.MacOS.MacOSClassicDependant();
        private static readonly FileTool fileTool = new Classic.MacOS.tools.MacClassiJeuFileTool();

        /// <summary>
        /// Classic started once, then given back to each test on its menu, with the platform tools,
        /// application and shipped word list its start gives (as StartTests.Start does for TalreLia).
        /// </summary>
        internal static ClassicMenuPage Start()
        {
            lock (StartLock)
            {
                DependencyService.RegisterSingleton(platformDependant);
                DependencyService.RegisterSingleton(fileTool);
                if (menuPage != null)
                {
                    OnLoop(() =>
                    {
                        Application.Current = classicApp;
                        // Pages left open are closed as their own close does.
                        foreach (var page in menuPage.Navigation.NavigationStack.OfType<TalreLia.pages.BasePage>().Where(page => page != menuPage).Reverse().ToList())
                            page.ClosePage();
                        return true;
                    });
                    Assert.True(SpinWait.SpinUntil(() => OnLoop(() => Shown == menuPage), 10000));
                    OnLoop(() =>
                    {
                        foreach (var dialog in menuPage.DisplayedDialogs.ToList())
                            dialog.Dismiss();
                        PlatformDependant.UpdateCurrentPage(menuPage);
                        return true;
                    });
                    // The licensed players list its start installs (while another program's tools
                    // were in use, it went to that program's folder).
                    if (!File.Exists(fileTool.LicensedPlayersEditableFilePath))
                        TalreLia.pages.BasePage.InitLicenciesDatabaseFile().GetAwaiter().GetResult();
                    if (!TalreLia.dawg.WordsList.DoesWordExist("ELLE", 9))
                        ((System.Threading.Tasks.Task)typeof(TalreLia.pages.MenuPage).GetMethod("LoadDawg", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!.Invoke(null, null)!).GetAwaiter().GetResult();
                    return menuPage;
                }
                UIKit.MacHost.StartInBackground();

                // No key, no account, no subscription, and the free games not chosen yet.
                SecurityTool.IsUnsubscribedPlayer = false;
                OnLoop(() => (appDelegate = new ClassicAppDelegate()).FinishedLaunching(null, null));
                Assert.True(SpinWait.SpinUntil(() => OnLoop(() => (Application.Current?.MainPage as NavigationPage)?.CurrentPage) is ClassicMenuPage, 20000));
                menuPage = (ClassicMenuPage)OnLoop(() => ((NavigationPage)Application.Current.MainPage).CurrentPage);
                classicApp = Application.Current;
                return menuPage;
            }
        }

        private static T OnLoop<T>(Func<T> func) => MainThread.InvokeOnMainThreadAsync(func).GetAwaiter().GetResult();

        /// <summary>
        /// The page shown: the top of the menu's navigation.
        /// </summary>
        private static Page Shown => menuPage.Navigation.NavigationStack.Last();

        private readonly FederationServer server;
        private readonly string baseUrlFile;
        private readonly byte[] keptBaseUrl;

        public ClassicStartTests()
        {
            var data = Directory.CreateTempSubdirectory().FullName;
            // A made-up account of the sign-in service (login;password;first name;last name;civility;email)
            File.WriteAllText(Path.Combine(data, "accounts.txt"), "ines.test;ines-lettres;Inès;MOREL;Mme;ines.morel@example.org\n");
            server = new FederationServer(data);
            server.Start();
            Start();
            Directory.CreateDirectory(FileTool.BaseAppDataSystemFolder);
            baseUrlFile = Path.Combine(FileTool.BaseAppDataSystemFolder, "base_url.txt");
            keptBaseUrl = File.Exists(baseUrlFile) ? File.ReadAllBytes(baseUrlFile) : null;
            File.WriteAllText(baseUrlFile, server.BaseUrl);
        }

        public void Dispose()
        {
            server.Stop();
            if (keptBaseUrl != null) File.WriteAllBytes(baseUrlFile, keptBaseUrl);
            else File.Delete(baseUrlFile);
        }

        internal static void Click(View view, string text) =>
            view.GetVisualTreeDescendants().OfType<TalreLia.uiutils.SimpleLabelButton>().First(button => button.Text == text).SendClicked();

        private static void WaitFor(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(() => OnLoop(condition), 15000));

        internal static string Texts(Element element) => string.Join(" | ", element.GetVisualTreeDescendants().OfType<Label>()
            .Select(label => label.Text ?? label.FormattedText?.ToString()));

        /// <summary>
        /// "Je ne suis pas licencié(e)": the login dialog it opens.
        /// </summary>
        private static MobileAccountLoginDialog OpenLoginDialog(ClassicMenuPage page)
        {
            var button = MenuButton(page, "Je ne suis pas licencié(e)");
            return OnLoop(() =>
            {
                PlatformDependant.UpdateCurrentPage(page);
                button.SendClicked();
                return page.DisplayedDialogs.OfType<MobileAccountLoginDialog>().First();
            });
        }

        /// <summary>
        /// "Je ne suis pas licencié(e)", then the login dialog filled and validated.
        /// </summary>
        private static MobileAccountLoginDialog LogIn(ClassicMenuPage page, string identifier, string password)
        {
            var dialog = OpenLoginDialog(page);
            return OnLoop(() =>
            {
                var entries = dialog.GetVisualTreeDescendants().OfType<Entry>().ToList();
                entries[0].Text = identifier;
                entries[1].Text = password;
                Click(dialog, "Se connecter");
                return dialog;
            });
        }

        /// <summary>
        /// The menu's button whose title is the given text.
        /// </summary>
        private static MainMenuNewButton MenuButton(ClassicMenuPage page, string title) =>
            OnLoop(() => page.GetVisualTreeDescendants().OfType<MainMenuNewButton>()
                .First(button => button.GetVisualTreeDescendants().OfType<Label>().Any(label => label.Text == title)));

        [Fact]
        public void TheStartShowsTheClassicMenuWithItsFreeGamesButton()
        {
            var page = Start();

            Assert.NotNull(MenuButton(page, "Je teste gratuitement"));
        }

        /// <summary>
        /// "Je teste gratuitement", "Entraînement", the robot of the level (the weakest by default; the
        /// two strongest stay shut to the trial), the robot's immediate play ticked and "Créer le
        /// match": its game opens on a ClassicPage, a new one (the level's backup removed).
        /// </summary>
        private static ClassicPage OpenRobotGame(ClassicMenuPage page, bool newGame = true, int level = 1)
        {
            OnLoop(() =>
            {
                TalreLia.pages.BasePage.Connector.AccountInfo = null;
                PreferencesHelper.RemoveKeys("free_game_to_play_num_key");
                if (newGame) File.Delete(LocalServerBackup.GetBotBackupDbFilePath(level));
                PlatformDependant.UpdateCurrentPage(page);
                MenuButton(page, "Je teste gratuitement").SendClicked();
                MenuButton(page, "Entraînement").SendClicked();
                var bots = page.DisplayedDialogs.OfType<ChooseBotDialog>().First().GetVisualTreeDescendants().OfType<LocalBotButton>().ToList();
                Assert.Equal(new[] { false, false, true, true }, bots.Select(bot => bot.IsButtonEnabled));
                bots[bots.Count - level].SendClicked();
                if (newGame)
                {
                    var dialog = page.DisplayedDialogs.OfType<ClassicLiveAndDelayedGameStartDialog>().First();
                    var instantPlay = dialog.GetVisualTreeDescendants().OfType<Classic.uiutils.gamestartdialog.InstantPlayPickerLayout>().First();
                    // Ticked once, the dialog keeps it for the next match.
                    if (!instantPlay.IsOverallChecked) ((TalreLia.uiutils.GridButton)instantPlay.ButtonView).SendClicked();
                    Click(dialog, "Créer le match");
                }
                return true;
            });
            WaitFor(() => Shown is ClassicPage);
            return OnLoop(() => (ClassicPage)Shown);
        }

        /// <summary>
        /// The game page closed (its local server goes with it), back on the menu.
        /// </summary>
        private static void LeaveRobotGame(ClassicPage game)
        {
            OnLoop(() => { game.ClosePage(); return true; });
            WaitFor(() => TalreLia.pages.BasePage.LocalServer == null && Shown is ClassicMenuPage);
        }

        private static ClassicClient Client => (ClassicClient)TalreLia.pages.BasePage.LocalClient;

        private static void Key(UIKeyboardHidUsage code, string characters = "") =>
            appDelegate.PressesBegan(new Foundation.NSSet<UIPress>(new UIPress { Key = new UIKey { KeyCode = code, Characters = characters } }), new UIPressesEvent());

        /// <summary>
        /// The player's round running on the page: the player's turn, the "Jouer" button on.
        /// </summary>
        private static void WaitPlayersRound(ClassicPage game) =>
            WaitFor(() => Client.IsMyTurnToPlay && game.FindByName<ActionButton>("PlayButtonVar").IsButtonEnabled
                          && game.TrainingManager.State == TalreLia.board.State.SEARCHING_FOR_WORD);

        /// <summary>
        /// The player's round passed with the page's "Passer" button and its confirmation.
        /// </summary>
        private static void SkipRound(ClassicPage game) =>
            OnLoop(() => { game.FindByName<ActionButton>("SkipRoundButtonVar").SendClicked(); Click(game.FindDialogById("ask_skip_round_dialog"), "Passer"); return true; });

        /// <summary>
        /// The word's first square clicked (twice for a vertical word), its letters not yet on the
        /// board typed, "Jouer" pressed.
        /// </summary>
        private static void PlayWord(ClassicPage game, NewWord word)
        {
            var side = LayoutTool.GetBoardSide() / 15;
            var point = new Microsoft.Maui.Graphics.Point((word.StartingSquare.ColIndex + 0.5) * side, (word.StartingSquare.LineIndex + 0.5) * side);
            var grid = OnLoop(() => game.GetVisualTreeDescendants().OfType<TalreLia.uiutils.BoardLettersGrid>().First());
            for (int click = 0; click < (word.StartingSquare.Direction == DirectionHelper.Direction.HORIZONTAL ? 1 : 2); click++)
                OnLoop(() =>
                {
                    grid.GestureHandler.OnDown(new CALVINEX.Gestures.DownUpEventArgs(new[] { point }, new[] { CALVINEX.Gestures.TouchSource.Left }));
                    grid.GestureHandler.OnUp(new CALVINEX.Gestures.DownUpEventArgs(new[] { point }, new[] { CALVINEX.Gestures.TouchSource.Left }));
                    return true;
                });
            var square = new SquareMove(word.StartingSquare);
            foreach (var letter in word.Word)
            {
                if (OnLoop(() => game.Board.GetBoardLetter(square.LineIndex, square.ColIndex).IsEmpty))
                    OnLoop(() => { Key(UIKeyboardHidUsage.KeyboardA, letter.ToString().ToLower()); return true; });
                square.GoNext();
            }
            OnLoop(() => { game.FindByName<ActionButton>("PlayButtonVar").SendClicked(); return true; });
        }

        /// <summary>
        /// The best moves for the player's hand on the board of the rounds played, as the robot
        /// finds its own.
        /// </summary>
        private static List<NewWord> Moves() => OnLoop(() =>
        {
            var board = new Board();
            foreach (var result in Client.RoundsResults.OrderBy(round => round.Key).Select(round => round.Value).Where(result => result.HasWordBeenValidated))
                board.AddClassicWord(result.BuildNewWord, new HandLetters(result.HandLetters), Client.OdsNum, null, Client.VocLevel);
            return FindWordsHelper.FindBestMoves(TalreLia.pages.BasePage.PlatformDependant, null, board, Client.CurrentPersonalHandLetters.NewHandTable,
                Client.GameSettings, false, Client.OdsNum, Client.VocLevel).GetIsoWords().ToList();
        });

        private static int RobotRounds => OnLoop(() => Client.RoundsResults.Values.Count(result => result.PlayerId != Client.PlayerId));

        /// <summary>
        /// A move with one of its hand letters changed for another of the hand, two of them swapped,
        /// or one more hand letter after it, that is no word of the list (a letter the hand lacks
        /// takes its joker).
        /// </summary>
        private static NewWord NotAWord(List<NewWord> moves)
        {
            var hand = OnLoop(() => Client.CurrentPersonalHandLetters.ToString());
            var board = OnLoop(() => ((ClassicPage)Shown).Board);
            return moves.SelectMany(move =>
            {
                var spare = hand.Replace(" ", "").ToList();
                for (int i = 0; i < move.Word.Length; i++)
                    if (!move.LettersOnBoardYetIndices.Contains(i) && !move.JokerIndices.Contains(i)) spare.Remove(move.Word[i]);
                var end = new SquareMove(move.LastSquare);
                end.GoNext();
                var own = Enumerable.Range(0, move.Word.Length).Where(i => !move.LettersOnBoardYetIndices.Contains(i)).ToList();
                return spare.SelectMany(letter => own.Select(i => move.Word.Remove(i, 1).Insert(i, letter.ToString()))
                        .Append(end.IsValid && OnLoop(() => board.GetBoardLetter(end.LineIndex, end.ColIndex).IsEmpty) ? move.Word + letter : move.Word))
                    .Concat(from i in own from j in own where i < j
                            select move.Word.Remove(j, 1).Insert(j, move.Word[i].ToString()).Remove(i, 1).Insert(i, move.Word[j].ToString()))
                    .Select(word => new NewWord(word, move.StartingSquare, 0, new List<int>(), 0, move.LettersOnBoardYetIndices));
            }).First(word => !TalreLia.dawg.WordsList.DoesWordExist(word.Word, Client.OdsNum));
        }

        /// <summary>
        /// The page's round follows the game's: a word not in the list refused (automatic contest),
        /// a word and a pass played, the robot answering each and the player's round starting again;
        /// the game left from its menu is resumed from its backup with the player's round running.
        /// </summary>
        [Fact]
        public void ARobotGameIsPlayedLeftAndResumedFromItsBackup()
        {
            var page = Start();
            var game = OpenRobotGame(page);
            // Once the robot is in the room.
            WaitFor(() => Client.GameRoomPlayers.Count == 2);
            OnLoop(() => { Click(game.DisplayedDialogs.OfType<ClassicLiveAndDelayedGameStartDialog>().First(), "Je suis prêt"); return true; });
            WaitPlayersRound(game);

            var rounds = OnLoop(() => Client.RoundsResults.Count);
            PlayWord(game, NotAWord(Moves()));
            // "Mot invalide : ..." or, beside a word on the board, "Mots invalides : ... et ...".
            Assert.Matches("Mots? invalides? :", OnLoop(() => Texts(game)));
            Assert.Equal(rounds, OnLoop(() => Client.RoundsResults.Count));
            OnLoop(() => { Key(UIKeyboardHidUsage.KeyboardEscape); return true; });
            var robotRounds = RobotRounds;
            PlayWord(game, Moves().First());
            WaitFor(() => RobotRounds > robotRounds);
            WaitPlayersRound(game);
            robotRounds = RobotRounds;
            SkipRound(game);
            WaitFor(() => RobotRounds > robotRounds);
            WaitPlayersRound(game);

            var played = OnLoop(() => Client.RoundsResults.Count);
            OnLoop(() =>
            {
                game.FindByName<TalreLia.uiutils.GridButton>("MoreButtonVar").SendClicked();
                game.GetVisualTreeDescendants().OfType<TalreLia.uiutils.ContextualMenuButton>().First(button => Texts(button) == "Quitter le match").SendClicked();
                Click(game.DisplayedDialogs.First(), "Oui");
                return true;
            });
            WaitFor(() => TalreLia.pages.BasePage.LocalServer == null);
            var resumed = OpenRobotGame(page, false);
            WaitFor(() => Client.RoundsResults.Count == played);
            WaitPlayersRound(resumed);
            LeaveRobotGame(resumed);
        }

        /// <summary>
        /// Once a round of the robot game has ended on the page, its button to hide the words list
        /// is shown.
        /// </summary>
        [Fact]
        public void TheHideListButtonIsShownOnceARoundHasEnded()
        {
            var page = Start();
            var game = OpenRobotGame(page);
            WaitFor(() => Client.GameRoomPlayers.Count == 2);
            OnLoop(() => { Click(game.DisplayedDialogs.OfType<ClassicLiveAndDelayedGameStartDialog>().First(), "Je suis prêt"); return true; });
            WaitPlayersRound(game);
            var robotRounds = RobotRounds;
            SkipRound(game);
            WaitFor(() => RobotRounds > robotRounds);
            WaitPlayersRound(game);

            Assert.True(OnLoop(() => new[] { "HideWordsListLeftButtonVar", "HideWordsListRightButtonVar" }
                .Any(name => game.FindByName<TalreLia.uiutils.CustomImageGridButton>(name).IsVisible)));
            LeaveRobotGame(game);
        }

        /// <summary>
        /// The robots of levels 1 and 2 play the child and the teenager vocabulary: while the player
        /// passes, each plays words of its level in most of its rounds (not a swap each time).
        /// </summary>
        [Fact]
        public void TheTwoWeakestRobotsPlayWordsOfTheirVocabulary()
        {
            var page = Start();
            foreach (var level in new[] { 1, 2 })
            {
                var game = OpenRobotGame(page, level: level);
                WaitFor(() => Client.GameRoomPlayers.Count == 2);
                OnLoop(() => { Click(game.DisplayedDialogs.OfType<ClassicLiveAndDelayedGameStartDialog>().First(), "Je suis prêt"); return true; });
                for (int round = 0; round < 4; round++)
                {
                    WaitPlayersRound(game);
                    var robotRounds = RobotRounds;
                    SkipRound(game);
                    WaitFor(() => RobotRounds > robotRounds);
                }
                var words = OnLoop(() => Client.RoundsResults.Values.Where(result => result.PlayerId != Client.PlayerId && result.HasWordBeenValidated)
                    .Select(result => result.BuildNewWord.Word).ToList());
                Assert.True(words.Count * 2 > RobotRounds, string.Join(" ", words));
                Assert.All(words, word => Assert.True(YoungVoc.IsIncludedInWordLevel(word, (VocLevel)level), word));
                LeaveRobotGame(game);
            }
        }

        [Fact]
        public void ANonLicensedAccountLogsInFromTheMenu()
        {
            var page = Start();

            var dialog = LogIn(page, "ines.test", "ines-lettres");

            Assert.True(SpinWait.SpinUntil(() => OnLoop(() => TalreLia.pages.BasePage.Connector.AccountInfo?.Identifier == "ines.test"), 10000));
            Assert.DoesNotContain(dialog, OnLoop(() => page.DisplayedDialogs.ToList()));
            Assert.True(OnLoop(() => TalreLia.pages.BasePage.Connector.IsNotLicencieIdentified));
            Assert.Equal("Inès", TalreLia.notlicencie.AccountInfo.StoredNotLicencieFirstName);
        }

        [Fact]
        public void AWrongPasswordIsRefused()
        {
            var page = Start();
            var account = OnLoop(() => TalreLia.pages.BasePage.Connector.AccountInfo);

            var dialog = LogIn(page, "ines.test", "mauvais");

            // The server's refusal is shown over the login dialog, which stays open.
            Assert.True(SpinWait.SpinUntil(() => OnLoop(() => page.FindDialogById("account_server_task_error_dialog") != null), 10000));
            Assert.True(OnLoop(() => page.FindDialogById("account_server_task_error_dialog").GetVisualTreeDescendants().OfType<Label>().Any(label => label.FormattedText?.ToString().Length > 0)));
            Assert.Contains(dialog, OnLoop(() => page.DisplayedDialogs.ToList()));
            Assert.Equal("", OnLoop(() => dialog.GetVisualTreeDescendants().OfType<Entry>().ElementAt(1).Text));
            Assert.Same(account, OnLoop(() => TalreLia.pages.BasePage.Connector.AccountInfo));
            OnLoop(() => { page.FindDialogById("account_server_task_error_dialog").Dismiss(); dialog.Dismiss(); return true; });
        }

        private static TalreLia.connection.clientserver.Connector Connector => TalreLia.pages.BasePage.Connector;

        /// <summary>
        /// "Je suis licencié(e)": the licensed player chosen from the list, a wrong password refused
        /// with the server's message, the right one logging the account in as a licensed one.
        /// </summary>
        [Fact]
        public void ALicensedPlayerLogsInAfterAWrongPasswordIsRefused()
        {
            var page = Start();
            // The start installs the licensed players list once its word lists are loaded; a made-up
            // player is added to it, with a password at the sign-in service.
            var list = TalreLia.pages.BasePage.FileTool.LicensedPlayersEditableFilePath;
            Assert.True(SpinWait.SpinUntil(() => File.Exists(list), 30000));
            // (once the start has written it whole)
            byte[] kept = null;
            Assert.True(SpinWait.SpinUntil(() => { try { kept = File.ReadAllBytes(list); return true; } catch (IOException) { return false; } }, 30000));
            using (var db = new SQLite.SQLiteConnection(list))
                db.Insert(new TalreLia.ToppingTournament.LicensedPlayer { FirstName = "Zoé", LastName = "ESSAI", FullName = "ESSAI Zoé", LicenseNumber = "900042",
                    Ranking = "7C", Category = "SE", Federation = "BE", Club = "", Country = "BE", Season = 1 });
            File.WriteAllText(Path.Combine(server.DataFolder, "players.txt"), "900042;mots-de-passe\n");
            var button = MenuButton(page, "Je suis licencié(e)");
            OnLoop(() => { Connector.AccountInfo = null; PlatformDependant.UpdateCurrentPage(page); button.SendClicked(); return true; });
            WaitFor(() => page.DisplayedDialogs.OfType<TournamentChooseLicenciesPlayerDialog>().Any());
            OnLoop(() =>
            {
                var chooser = page.DisplayedDialogs.OfType<TournamentChooseLicenciesPlayerDialog>().First();
                chooser.GetVisualTreeDescendants().OfType<Entry>().First().Text = "Essai";
                var list = chooser.GetVisualTreeDescendants().OfType<CollectionView>().First();
                list.SelectedItem = list.ItemsSource.Cast<object>().First();
                Click(page.FindDialogById("sure_to_play_as_this_player_dialog"), "Confirmer");
                return true;
            });
            void EnterPassword(string password) => OnLoop(() =>
            {
                var dialog = page.DisplayedDialogs.OfType<PlayerPasswordDialog>().First();
                dialog.GetVisualTreeDescendants().OfType<Entry>().First().Text = password;
                Click(dialog, "Valider");
                return true;
            });

            EnterPassword("mauvais");
            WaitFor(() => page.FindDialogById("account_server_task_error_dialog") != null);
            Assert.Contains("Le numéro de licence ou le mot de passe est incorrect.", OnLoop(() => Texts(page.FindDialogById("account_server_task_error_dialog"))));
            OnLoop(() => { page.FindDialogById("account_server_task_error_dialog").Dismiss(); return true; });
            // A dialog's button takes a new click 800 ms after the last one.
            Thread.Sleep(1000);
            EnterPassword("mots-de-passe");

            WaitFor(() => Connector.IsMobileLicencieIdentified);
            Assert.Equal("900042", OnLoop(() => Connector.AccountInfo.Identifier));
            Assert.Empty(OnLoop(() => page.DisplayedDialogs.OfType<PlayerPasswordDialog>().ToList()));
            File.WriteAllBytes(list, kept);
        }

        /// <summary>
        /// "Je n'ai pas encore de compte": the account created leads to the login dialog telling of
        /// the mail that gives its identifier, with which the account then logs in.
        /// </summary>
        [Fact]
        public void ACreatedAccountLogsInWithTheIdentifierItsMailGives()
        {
            var page = Start();
            var login = OpenLoginDialog(page);
            OnLoop(() =>
            {
                Click(login, "Je n'ai pas encore de compte");
                var form = page.FindDialogById(MobileCreateAccountDialog.DIALOG_ID);
                var pickers = form.GetVisualTreeDescendants().OfType<Picker>().ToList();
                pickers[0].SelectedItem = "Mme";
                pickers[1].SelectedItem = "France";
                var entries = form.GetVisualTreeDescendants().OfType<Entry>().ToList();
                (entries[0].Text, entries[1].Text, entries[2].Text, entries[3].Text, entries[4].Text) = ("Lambert", "Zoé", "zoe.lambert@example.org", "zoe-mots", "zoe-mots");
                Click(form, "Créer le compte");
                Click(page.FindDialogById("complete_name_displayed_dialog"), "Continuer");
                return true;
            });

            WaitFor(() => page.FindDialogById(MobileAccountLoginDialog.DIALOG_ID) is { } dialog && Texts(dialog).Contains("zoe.lambert@example.org"));
            var identifier = (string)server.Recorded("creer_compte").Single()["login"];
            OnLoop(() =>
            {
                var dialog = page.FindDialogById(MobileAccountLoginDialog.DIALOG_ID);
                var entries = dialog.GetVisualTreeDescendants().OfType<Entry>().ToList();
                (entries[0].Text, entries[1].Text) = (identifier, "zoe-mots");
                Click(dialog, "Se connecter");
                return true;
            });
            WaitFor(() => Connector.AccountInfo?.Identifier == identifier && Connector.IsNotLicencieIdentified);
        }

        [Fact]
        public void AForgottenPasswordTellsTheMailWent()
        {
            var page = Start();
            var login = OpenLoginDialog(page);
            OnLoop(() =>
            {
                Click(login, "Identifiant ou mot de passe oublié");
                var dialog = page.FindDialogById(MobileAccountPasswordResetDialog.DIALOG_ID);
                dialog.GetVisualTreeDescendants().OfType<Entry>().First().Text = "ines.morel@example.org";
                Click(dialog, "Envoyer l'email");
                return true;
            });

            WaitFor(() => page.FindDialogById("account_email_sent_dialog") != null);
            Assert.Contains("ines.morel@example.org", OnLoop(() => Texts(page.FindDialogById("account_email_sent_dialog"))));
            Assert.Null(OnLoop(() => page.FindDialogById(MobileAccountPasswordResetDialog.DIALOG_ID)));
            Assert.Single(server.Recorded("reinitialiser_mdp_compte", ("email", "ines.morel@example.org")));
            OnLoop(() => { foreach (var dialog in page.DisplayedDialogs.Where(dialog => dialog is not UserValidationKeyDialog).ToList()) dialog.Dismiss(); return true; });
        }

        /// <summary>
        /// A trial player who then logs in is offered the subscription by "Tout débloquer"; "Je
        /// m'abonne" goes to the store, whose unpaid answer ends the wait with the app's message.
        /// </summary>
        [Fact]
        public void ATrialPlayerLoggedInIsOfferedTheSubscriptionWhichEndsUnpaid()
        {
            var page = Start();
            OnLoop(() => { PlatformDependant.UpdateCurrentPage(page); MenuButton(page, "Je teste gratuitement").SendClicked(); return true; });
            LogIn(page, "ines.test", "ines-lettres");
            WaitFor(() => Connector.AccountInfo?.Identifier == "ines.test" && Connector.IsNotLicencieIdentified);

            OnLoop(() =>
            {
                MenuButton(page, "Tout débloquer").SendClicked();
                page.DisplayedDialogs.OfType<SubscribeOffersDialog>().First().GetVisualTreeDescendants().OfType<TalreLia.uiutils.SubscribeOfferOkButton>()
                    .First(offer => offer.Text == "Je m'abonne").SendClicked();
                return true;
            });

            WaitFor(() => page.FindDialogById("purchase_result_dialog") != null);
            Assert.Contains("L'abonnement n'a pas pu être effectué", OnLoop(() => Texts(page.FindDialogById("purchase_result_dialog"))));
            Assert.Null(OnLoop(() => page.FindDialogById(SubscribeOffersDialog.PENDING_SUBSCRIPTION_PROGRESS_DIALOG_KEY)));
            Assert.False(OnLoop(() => Connector.IsNotLicencieSubscribed));
            Assert.DoesNotContain(server.Recorded("connexion"), login => login["id_abonnement"] != null);
        }

        [Fact]
        public void AKeyEnteredInTheProtectionDialogIsRefused()
        {
            var page = Start();
            bool wasUnsubscribed = SecurityTool.IsUnsubscribedPlayer;
            SecurityTool.IsUnsubscribedPlayer = false;

            OnLoop(() =>
            {
                // The menu's protection check, as at the start: no key, so the key dialog shows.
                PlatformDependant.UpdateCurrentPage(page);
                page.TryHandleProtectionStuff();
                var dialog = page.DisplayedDialogs.OfType<UserValidationKeyDialog>().First();
                var areas = dialog.GetVisualTreeDescendants().OfType<Entry>().ToList();
                for (int i = 0; i < 4; i++) areas[i].Text = "ABCDEFGHIJKLMNOP".Substring(4 * i, 4);
                Click(dialog, "Valider la clé");
                return true;
            });

            Assert.True(SpinWait.SpinUntil(() => OnLoop(() => page.FindDialogById("key_activation_error_dialog") != null), 10000));
            Assert.Null(PreferencesHelper.GetStringFromPrefs("talrelia_stored_activation_key", null));
            SecurityTool.IsUnsubscribedPlayer = wasUnsubscribed;
        }
    }
}
