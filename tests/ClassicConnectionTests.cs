using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Classic.connection;
using Classic.game;
using Classic.pages;
using Microsoft.Maui.ApplicationModel;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.dawg;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Xunit;

namespace TalreLia.Tests
{
    /// <summary>
    /// Classic's server and clients over loopback, as the program joins them: a Classic connector
    /// starts the server on a free port and the clients reach it through TALRELIA_SERVER_IP.
    /// </summary>
    public abstract class ClassicLoopbackTests : LoopbackTests
    {
        /// <summary>
        /// A contesting player's match page, its round clock still running.
        /// </summary>
        protected class MatchPage : ClassicPage
        {
            public override long ComputeEndRoundTimeMs => long.MaxValue;
        }

        /// <summary>
        /// The outside servers' address points at a closed loopback port: the match backups and
        /// ranks the server asks for fail at once, as when their server is down.
        /// </summary>
        protected ClassicLoopbackTests() : base(new ClassicConnector())
        {
            LoadTwoLetterWords();
            LoopbackFileTool.BaseUrl = "http://127.0.0.1:" + FreePort() + "/";
        }

        protected ClassicClient LogIn(ClassicConnector clientConnector, string playerId) => LogIn<ClassicClient>(clientConnector, playerId);

        /// <summary>
        /// The page of the players outside a match, made the current one: it keeps the connected
        /// players list, the last invitation and the last log-in refusal it is told.
        /// </summary>
        protected class LobbyPage : HostPage
        {
            public List<IRoomPlayerInfo> ConnectedPlayers = new();
            public OnlinePlayer Inviter;
            public string NotWhitelistedError;
            public override void RoomPlayersInfosMessageReceived(IEnumerable<IRoomPlayerInfo> roomPlayerInfos) => ConnectedPlayers = roomPlayerInfos.ToList();
            public override void InvitationReceived(OnlinePlayer inviterPlayer) => Inviter = inviterPlayer;
            public override void NotWhitelistedPlayerUiUpdate(string errorMessage) => NotWhitelistedError = errorMessage;
        }

        protected static LobbyPage ShowLobbyPage()
        {
            var page = MainThread.InvokeOnMainThreadAsync(() => new LobbyPage()).GetAwaiter().GetResult();
            PlatformDependant.UpdateCurrentPage(page);
            return page;
        }

        /// <summary>
        /// Two players log in, one creates a live match (no chrono: no match page counts the time), the
        /// other joins and both start it.
        /// </summary>
        protected (ClassicClient first, ClassicClient second) StartLiveMatch(ClassicSettings settings = null)
        {
            var first = LogIn((ClassicConnector)connector, "2001");
            var second = LogIn(new ClassicConnector(), "2002");
            first.AskCreateRoom(null, first.GameSettings, first.IsJokerGame, new ClassicTimeSettings(first.TimeSettings.PlayerTime, false), first.ChronoOptions,
                first.OdsNum, first.VocLevel, settings ?? first.Settings, new List<IOnlinePlayer>());
            WaitFor(() => first.GameRoomId != null);
            second.TryJoinRoom(first.GameRoomId!, false);
            WaitFor(() => first.GameRoomId == second.GameRoomId && first.GameRoomPlayers.Count == 2);
            first.SendReadyToStartGame();
            second.SendReadyToStartGame();
            WaitFor(() => first.IsGameInProgress && second.IsGameInProgress);
            return (first, second);
        }

        /// <summary>
        /// The best move the program's word finder gives for the hand on an empty board.
        /// </summary>
        protected static NewWord FindWord(ClassicClient client) =>
            FindWordsHelper.FindBestMoves(BasePage.PlatformDependant, null, new Board(), client.CurrentPersonalHandLetters.NewHandTable,
                client.GameSettings, false, client.OdsNum, client.VocLevel).GetIsoWords().First();

        /// <summary>
        /// Both players ready for the next round once the previous one ended, as their pages do.
        /// </summary>
        protected static void NextRound(ClassicClient first, ClassicClient second, int roundNum)
        {
            WaitFor(() => first.RoundsResults.ContainsKey(roundNum) && second.RoundsResults.ContainsKey(roundNum));
            first.PlayerReadyForNextRound();
            second.PlayerReadyForNextRound();
            WaitFor(() => first.CurrentPlayedRoundNum == roundNum + 1 && second.CurrentPlayedRoundNum == roundNum + 1);
        }
    }

    /// <summary>
    /// Classic's live matches and training game, as the program plays them over loopback.
    /// </summary>
    [Collection("Loopback")]
    public class ClassicConnectionTests : ClassicLoopbackTests
    {
        [Fact]
        public void TwoPlayersPlayAWordAPassAndASwapInALiveMatch()
        {
            var (first, second) = StartLiveMatch();
            var player = first.IsMyTurnToPlay ? first : second;
            var opponent = player == first ? second : first;

            var word = FindWord(player);
            player.ValidateWord(word, 3000);
            NextRound(first, second, 1);
            Assert.Equal(word.Points, opponent.RoundsResults[1].ComputeScore(player.PlayerId, opponent.Settings, false));
            Assert.True(word.Points > 0);

            Assert.True(opponent.IsMyTurnToPlay);
            opponent.SkipRound(2000);
            NextRound(first, second, 2);
            Assert.True(player.RoundsResults[2].HasRoundBeenSkipped);

            var hand = player.CurrentPersonalHandLetters.ToString();
            player.SwitchLetters(hand.Substring(0, 2), 2000);
            NextRound(first, second, 3);
            Assert.Equal(hand.Substring(0, 2), string.Concat(opponent.RoundsResults[3].SwitchedLetters));
        }

        [Fact]
        public void AWordOfLettersNotInTheHandIsRefusedAndThePlayerTold()
        {
            var (first, second) = StartLiveMatch();
            var player = first.IsMyTurnToPlay ? first : second;
            var letter = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".First(c => !player.CurrentPersonalHandLetters.ToString().Contains(c));
            var word = new NewWord(letter + "A", new SquareMove(7, 7, DirectionHelper.Direction.HORIZONTAL), 4, new List<int>(), 2, new List<int>());

            player.ValidateWord(word, 3000);

            WaitFor(() => hostPage.RoomError != null);
            Assert.Equal("La main ne contient pas de [" + letter + "].", hostPage.RoomError);
            Assert.Empty(player.RoundsResults);
        }

        [Fact]
        public void AWordNotInTheListIsRefusedOnContest()
        {
            var (first, second) = StartLiveMatch();
            var player = first.IsMyTurnToPlay ? first : second;
            var opponent = player == first ? second : first;
            var hand = player.CurrentPersonalHandLetters.ToString().Replace(" ", "");
            var notAWord = new NewWord(hand.Substring(0, 3), new SquareMove(7, 7, DirectionHelper.Direction.HORIZONTAL), 12, new List<int>(), 3, new List<int>());
            Assert.False(WordsList.DoesWordExist(notAWord.Word, player.OdsNum));

            player.ValidateWord(notAWord, 3000, new List<string> { notAWord.Word });
            NextRound(first, second, 1);
            PlatformDependant.UpdateCurrentPage(MainThread.InvokeOnMainThreadAsync(() => (BasePage)new MatchPage()).GetAwaiter().GetResult());
            opponent.EndContestTime(true);

            WaitFor(() => player.RoundsResults[1].ContestState == ContestState.CONTESTED);
            Assert.True(player.RoundsResults[1].HasBeenRightlyContested);
            Assert.Equal(0, player.RoundsResults[1].ComputeScore(player.PlayerId, player.Settings, false));
        }

        /// <summary>
        /// A local training game against the bot of level 3, started: the local server and client, the
        /// room with the bot, the player ready.
        /// </summary>
        private ClassicClient StartLocalBotGame(ClassicConnector classicConnector)
        {
            Assert.Null(classicConnector.InitLocalClientServer());
            var client = (ClassicClient)classicConnector.LocalClient!;
            // Logged in once the local server's answer lists the player.
            WaitFor(() => client.ConnectedPlayers.ContainsKey(client.PlayerId));
            // The training game's settings, the bot playing at once (instant play); level 3 knows
            // every word of the list (the lower levels only a child's or a teenager's words).
            var settings = new ClassicSettings(true, false, false, 0, false, 0, false, false, true);
            client.AskCreateRoom(null, client.GameSettings, client.IsJokerGame, client.TimeSettings, client.ChronoOptions,
                client.OdsNum, client.VocLevel, settings, new List<IOnlinePlayer>(), botLevel: 3);
            WaitFor(() => client.GameRoomId != null && client.GameRoomPlayers.Count == 2);
            client.SendReadyToStartGame();
            WaitFor(() => client.IsGameInProgress);
            return client;
        }

        [Fact]
        public void TheBotAnswersWithAMoveInALocalTrainingGame()
        {
            var classicConnector = (ClassicConnector)connector;
            var client = StartLocalBotGame(classicConnector);
            if (client.IsMyTurnToPlay)
            {
                client.SkipRound(1000);
                WaitFor(() => client.RoundsResults.ContainsKey(1));
                client.PlayerReadyForNextRound();
            }

            WaitFor(() => client.RoundsResults.Values.Any(result => result.PlayerId != client.PlayerId && result.HasWordBeenValidated));
            classicConnector.DisconnectFromLocalServer();
        }

        [Fact]
        public void APlayerSeesTheOtherInTheConnectedPlayersAndInvitesHimToAMatch()
        {
            var page = ShowLobbyPage();
            var first = LogIn((ClassicConnector)connector, "2001");
            var second = LogIn(new ClassicConnector(), "2002");

            // The connected players dialog subscribes to the list; inviting from it outside a match creates one.
            first.SubscribeToRoomPlayerInfosListUpdate();
            WaitFor(() => page.ConnectedPlayers.Any(info => info.GetPlayer.Id == second.PlayerId));
            var invited = page.ConnectedPlayers.First(info => info.GetPlayer.Id == second.PlayerId).GetPlayer;
            first.AskCreateRoom(null, first.GameSettings, first.IsJokerGame, first.TimeSettings, first.ChronoOptions,
                first.OdsNum, first.VocLevel, first.Settings, new List<IOnlinePlayer> { invited });

            WaitFor(() => page.Inviter != null);
            Assert.Equal(first.PlayerId, page.Inviter.Id);
            second.AcceptInvitation(page.Inviter);
            WaitFor(() => first.GameRoomId != null && second.GameRoomId == first.GameRoomId);
        }

        [Fact]
        public void ASpectatorOfALiveMatchReceivesItsMoves()
        {
            var (first, second) = StartLiveMatch();
            var spectator = LogIn(new ClassicConnector(), "1001");
            spectator.TryJoinRoom(first.GameRoomId!, true);
            WaitFor(() => spectator.GameRoomId == first.GameRoomId && spectator.IsSpectating);
            var player = first.IsMyTurnToPlay ? first : second;

            var word = FindWord(player);
            player.ValidateWord(word, 3000);

            WaitFor(() => spectator.RoundsResults.ContainsKey(1));
            Assert.Equal(player.PlayerId, spectator.RoundsResults[1].PlayerId);
            Assert.Equal(word.Points, spectator.RoundsResults[1].WordPoints);
        }

        [Fact]
        public void WithTheWhitelistOnAPlayerNotListedIsRefusedWithTheServersMessage()
        {
            var page = ShowLobbyPage();
            var whitelist = Path.Combine(BasePaths.AppDirectoryPath, "whitelist.txt");
            var previous = File.Exists(whitelist) ? File.ReadAllText(whitelist) : null;
            Directory.CreateDirectory(BasePaths.AppDirectoryPath);
            File.WriteAllText(whitelist, "//Le mode Classique est réservé aux testeurs.\n2001 # testeur\n");
            // The admin's switch on the server's menu page.
            var menu = MainThread.InvokeOnMainThreadAsync(() => new ClassicMenuPage()).GetAwaiter().GetResult();
            void ClickWhitelistCheckBox() => MainThread.InvokeOnMainThreadAsync(() => menu.GetVisualTreeDescendants().OfType<CustomCheckBox>()
                .First(box => box.GetVisualTreeDescendants().OfType<Label>().Any(label => label.Text == "Liste blanche")).SendClicked()).Wait();
            ClickWhitelistCheckBox();
            Assert.True(ClassicMenuPage.IsWhitelistEnabled);
            try
            {
                LogIn((ClassicConnector)connector, "2001");
                var refusedConnector = new ClassicConnector();
                refusedConnector.InitClient(refusedConnector.IpAddress, port, "2002");

                WaitFor(() => page.NotWhitelistedError != null);
                Assert.Equal("Le mode Classique est réservé aux testeurs.", page.NotWhitelistedError);
                Assert.False(refusedConnector.Client.IsConnectedAsPlayer);
            }
            finally
            {
                ClickWhitelistCheckBox();
                if (previous == null) File.Delete(whitelist);
                else File.WriteAllText(whitelist, previous);
            }
        }

        [Fact]
        public void ALocalBotGameLeftAfterAMoveIsResumedFromItsBackupWithThePlayedRound()
        {
            var classicConnector = (ClassicConnector)connector;
            var client = StartLocalBotGame(classicConnector);
            WaitFor(() => client.IsMyTurnToPlay || client.RoundsResults.ContainsKey(1));
            if (client.IsMyTurnToPlay && !client.RoundsResults.ContainsKey(1))
            {
                client.SkipRound(1000);
                WaitFor(() => client.RoundsResults.ContainsKey(1));
                client.PlayerReadyForNextRound();
                WaitFor(() => client.RoundsResults.ContainsKey(2));
            }
            // The bot has moved: the player is ready for his own round, which the room writes into
            // the bot_backup db on its backup queue; then the page is left and the local server goes.
            var played = client.RoundsResults.Count;
            var playerOfRound1 = client.RoundsResults[1].PlayerId;
            client.PlayerReadyForNextRound();
            Classic.connection.serverbackup.RetrievedClassicMatchInfo<TalreLia.connection.clientserver.serverbackup.GameWithRoundSettingsBackupJson> Backup() =>
                (Classic.connection.serverbackup.RetrievedClassicMatchInfo<TalreLia.connection.clientserver.serverbackup.GameWithRoundSettingsBackupJson>)Classic.connection.serverbackup.LocalServerBackup.TryLoadMatch(3).second;
            WaitFor(() => Backup() is { } backup && backup.GameContext.RoundNum == played + 1 && backup.GameSettingsBackup.Rounds.Count == played);
            classicConnector.DisconnectFromLocalServer();

            // The menu's resume path: the training mode opens again and the bot of level 3 is chosen.
            Assert.Null(classicConnector.InitLocalClientServer());
            client = (ClassicClient)classicConnector.LocalClient!;
            WaitFor(() => client.ConnectedPlayers.ContainsKey(client.PlayerId));
            ((ClassicServer)classicConnector.LocalServer!).LocalMatchRetrieved(Backup(), 3, client.PlayerId);

            WaitFor(() => client.IsGameInProgress && client.RoundsResults.Count == played);
            Assert.Equal(playerOfRound1, client.RoundsResults[1].PlayerId);
            Assert.Equal(played + 1, client.CurrentPlayedRoundNum);
            classicConnector.DisconnectFromLocalServer();
        }
    }
}

namespace TalreLia.Tests
{
    using TalreLia.connection;
    using TalreLia.dialogs;

    /// <summary>
    /// A live match as Classic's menu and match page play it: the server created from the menu, the
    /// licensed player connected from it, the match created from the start dialog, played on its
    /// page and forfeited from it, the ranking then shown from the menu; the other player is a client
    /// of its own.
    /// </summary>
    [Collection("MacHost")]
    public class ClassicMenuLiveMatchTests : IDisposable
    {
        private readonly Stubs.Servers.FederationServer federation;
        private readonly string data;
        private readonly string baseUrlFile;
        private ClassicConnector opponent;
        private readonly bool wasNotLicencie;

        public ClassicMenuLiveMatchTests()
        {
            Environment.SetEnvironmentVariable("TALRELIA_SERVER_IP", "127.0.0.1");
            data = Directory.CreateTempSubdirectory().FullName;
            federation = new Stubs.Servers.FederationServer(data);
            federation.Start();
            ClassicStartTests.Start();
            wasNotLicencie = TalreLia.notlicencie.AccountInfo.StoredIsNotLicencie;
            baseUrlFile = Path.Combine(FileTool.BaseAppDataSystemFolder, "base_url.txt");
            File.WriteAllText(baseUrlFile, federation.BaseUrl);
        }

        public void Dispose()
        {
            opponent?.DisconnectFromServer();
            OnLoop(() => { BasePage.Connector.DisconnectFromServer(); return true; });
            BasePage.Connector.AccountInfo = null;
            TalreLia.notlicencie.AccountInfo.StoredIsNotLicencie = wasNotLicencie;
            // Back to the menu, the match page closed as its own close does, before the next tests take the current page.
            OnLoop(() => { if (Page is not ClassicMenuPage) Page.ClosePage(); return true; });
            WaitFor(() => Page is ClassicMenuPage);
            // The server destroyed from the menu, which then offers "Créer un serveur" again.
            if (BasePage.IsServerConnected)
            {
                Click("Gérer le serveur");
                Click("Détruire le serveur");
            }
            federation.Stop();
            File.Delete(baseUrlFile);
        }

        private static T OnLoop<T>(Func<T> func) => MainThread.InvokeOnMainThreadAsync(func).GetAwaiter().GetResult();

        private static void WaitFor(Func<bool> condition, int ms = 30000) => Assert.True(SpinWait.SpinUntil(() => OnLoop(condition), ms));

        private static BasePage Page => PlatformDependant.CurrentPage;

        /// <summary>The button (or menu button) of the current page or its top dialog showing the text.</summary>
        private static void Click(string text) => OnLoop(() =>
        {
            var roots = Page.DisplayedDialogs.Cast<Microsoft.Maui.IVisualTreeElement>().Append(Page);
            roots.SelectMany(root => root.GetVisualTreeDescendants().OfType<GridButton>())
                .First(button => button.IsVisible && (button is SimpleLabelButton label ? label.Text == text
                    : button.GetVisualTreeDescendants().OfType<Microsoft.Maui.Controls.Label>().Any(l => l.Text == text))).SendClicked();
            return true;
        });

        private static void Key(UIKit.UIKeyboardHidUsage code, string characters = "") => OnLoop(() =>
        {
            new Classic.Code.ClassicAppDelegate().PressesBegan(new Foundation.NSSet<UIKit.UIPress>(new UIKit.UIPress { Key = new UIKit.UIKey { KeyCode = code, Characters = characters } }), null);
            return true;
        });

        [Fact]
        public void ALiveMatchCreatedFromTheMenuOpensItsPageWhereTheWordPlayedReachesTheOpponent()
        {
            var licences = ServeAndConnect();

            Click("Jouer un match");
            Click("Jouer en direct");
            Click("Créer le match");
            WaitFor(() => Page is ClassicPage && BasePage.OnlineClient.GameRoomId != null);
            var other = ConnectOpponent(licences[1]);
            other.TryJoinRoom(BasePage.OnlineClient.GameRoomId, false);
            WaitFor(() => BasePage.OnlineClient.GameRoomPlayers.Count == 2);
            // The room master's changes in the room's start dialog reach the other player: a quick, ranked match.
            Click("Rapide");
            if (!other.Settings.IsRanked)
                Click("Partie classée");
            WaitFor(() => other.TimeSettings.Time == 420 && other.Settings.IsRanked);
            Click("Je suis prêt");
            other.SendReadyToStartGame();
            var player = (ClassicClient)BasePage.OnlineClient;
            WaitFor(() => player.IsGameInProgress && other.IsGameInProgress);
            if (!player.IsMyTurnToPlay)
            {
                other.SkipRound(1000);
                // Ready for the next round, as its page would be.
                WaitFor(() => other.RoundsResults.ContainsKey(1));
                other.PlayerReadyForNextRound();
                WaitFor(() => player.IsMyTurnToPlay);
            }

            var word = PlayAWordWithTheKeys(player);

            WaitFor(() => other.RoundsResults.Values.Any(result => result.PlayerId == player.PlayerId));
            Assert.Equal(word.Points, other.RoundsResults.Values.First(result => result.PlayerId == player.PlayerId).WordPoints);

            // The player forfeits from the page's menu; the other, ready for the next round as its page is, wins.
            other.PlayerReadyForNextRound();
            WaitFor(() => other.IsMyTurnToPlay && player.CurrentPlayedRoundNum == other.CurrentPlayedRoundNum && player.MatchId != null);
            var round = other.CurrentPlayedRoundNum;
            var page = (ClassicPage)Page;
            OnLoop(() => { page.FindByName<GridButton>("MoreButtonVar").SendClicked(); return true; });
            Click("Abandonner la partie");
            Click("Abandonner");
            WaitFor(() => other.RoundsResults.ContainsKey(round) && Page is ClassicMenuPage);
            other.PlayerReadyForNextRound();
            WaitFor(() => other.PlayersEloEvol.ContainsKey(other.PlayerId));

            // The server's ranking updated from the menu, then the player's ranking shown: the winner first, with his new Elo.
            Click("Mettre à jour le classement");
            OnLoop(() => { ((IButtonController)Page.GetVisualTreeDescendants().OfType<CustomImageButton>().First(button => button.ImageSourceName == "mobile_ranking_icon")).SendClicked(); return true; });
            WaitFor(() => Page.DisplayedDialogs.OfType<PlayersRankingDialog>().Any());
            var ranking = OnLoop(() => Page.DisplayedDialogs.OfType<PlayersRankingDialog>().Single().GetVisualTreeDescendants().OfType<Microsoft.Maui.Controls.Label>().Select(label => label.Text).ToList());
            Assert.Equal((1500 + other.PlayersEloEvol[other.PlayerId]).ToString(), ranking[ranking.IndexOf("1") + 1]);
            Assert.True(other.PlayersEloEvol[other.PlayerId] > 0);

            // "Rejoindre un match" searched by the other's name lists his room only (the robots' players have no last name).
            Click("Rejoindre un match");
            OnLoop(() => Page.DisplayedDialogs.OfType<JoinRoomDialog>().Single().GetVisualTreeDescendants().OfType<Microsoft.Maui.Controls.Entry>().First().Text = player.GetOnlinePlayerFromId(other.PlayerId).LastName);
            WaitFor(() => Page.DisplayedDialogs.OfType<JoinRoomDialog>().Single().GetVisualTreeDescendants().OfType<Microsoft.Maui.Controls.CollectionView>().First().ItemsSource?
                .Cast<OnlineRoomInfosListViewItemViewModel>().Select(room => room.GameRoomTransfer.Id).SequenceEqual(new[] { other.GameRoomId }) == true);
        }

        /// <summary>
        /// The room master of a live match picks the other player in the start dialog's "Premier
        /// joueur" list, random unticked, and validates: both players are told the other starts.
        /// </summary>
        [Fact]
        public void TheOtherPlayerChosenToStartInTheLiveMatchRoomIsToldToBoth()
        {
            var licences = ServeAndConnect();
            Click("Jouer un match");
            Click("Jouer en direct");
            Click("Créer le match");
            WaitFor(() => Page is ClassicPage && BasePage.OnlineClient.GameRoomId != null);
            var other = ConnectOpponent(licences[1]);
            other.TryJoinRoom(BasePage.OnlineClient.GameRoomId, false);
            var player = (ClassicClient)BasePage.OnlineClient;
            // Read under the lock the client posts the page's update in, so his arrival, which closes
            // the choice dialog, is on the loop before the dialog is opened.
            WaitFor(() => { lock (player.GameRoomPlayers) return player.GameRoomPlayers.Count == 2; });
            Microsoft.Maui.Controls.Picker Picker() => Page.DisplayedDialogs.OfType<Classic.dialogs.ChooseStartPlayerDialog>().Single().FindByName<Microsoft.Maui.Controls.Picker>("ManualPlayerChoicePickerVar");

            Click("Premier joueur");
            Click("Choix aléatoire");
            OnLoop(() => Picker().SelectedIndex = Picker().Items.IndexOf(player.GetOnlinePlayerFromId(other.PlayerId).TruncatedName));
            Click("Valider");
            WaitFor(() => player.StartingPlayerId == other.PlayerId && other.StartingPlayerId == other.PlayerId);
        }

        /// <summary>
        /// A word of the hand across the centre of the empty board, placed with the keys as on the board:
        /// the arrows, the letters, then "Jouer".
        /// </summary>
        private static NewWord PlayAWordWithTheKeys(ClassicClient player)
        {
            var page = (ClassicPage)Page;
            // The word is searched in the hand as it stands once the page lets the player play (its
            // letters may still be arriving); a letter the hand lacks is typed on its joker.
            NewWord word = null;
            WaitFor(() =>
            {
                if (!page.CanManuallyAddWord || page.IsDialogDisplayed)
                    return false;
                var hand = player.CurrentPersonalHandLetters.ToString();
                word = FindWordsHelper.FindBestMoves(BasePage.PlatformDependant, null, page.Board, player.CurrentPersonalHandLetters.NewHandTable,
                        player.GameSettings, false, player.OdsNum, player.VocLevel).Solutions.Select(solution => solution.NewWord)
                    .FirstOrDefault(w => w.StartingSquare.Direction == TalreLia.board.DirectionHelper.Direction.HORIZONTAL && w.JokerIndices.All(index => !hand.Contains(w.Word[index])));
                return word != null;
            });
            Key(UIKit.UIKeyboardHidUsage.KeyboardLeftArrow);
            for (var column = 7; column > word.StartingSquare.ColIndex; column--)
                Key(UIKit.UIKeyboardHidUsage.KeyboardLeftArrow);
            foreach (var letter in word.Word)
                Key(default, letter.ToString());
            OnLoop(() => { page.FindByName<GridButton>("PlayButtonVar").SendClicked(); return true; });
            return word;
        }

        /// <summary>
        /// Each player's phone gives the server its push token, as the push service hands it to the app.
        /// </summary>
        private static void SendPushTokens(List<string> licences)
        {
            foreach (var licence in licences)
                Classic.tools.FirebaseMessagingTools.ConnectAndSendNewTokenMessage("phone-" + licence, licence, PushToken(licence));
        }

        private static string PushToken(string licence) => "device-token-" + licence;

        private static int Pushes(string licence, DgNotificationType type) =>
            Stubs.Push.PushMessaging.Sent.Count(push => push.Token == PushToken(licence) && push.Data["type"] == DgNotificationTypeHelper.GetKey(type));

        /// <summary>
        /// The opponent chosen among the connected players, then the start dialog of the delayed game
        /// and its "Jouer".
        /// </summary>
        private void CreateDelayedGameFromTheMenuAgainst(string opponentLicence)
        {
            Click("Jouer un match");
            Click("Jouer en différé");
            Click("Joueur en particulier");
            CollectionView List() => Page.DisplayedDialogs.OfType<Classic.dialogs.ClassicDgPlayersDialog>().Single().FindByName<CollectionView>("PlayersListViewVar");
            object Row() => ((IEnumerable<Classic.uiutils.ClassicDgPlayersListViewItemViewModel>)List().ItemsSource).FirstOrDefault(row => row.Player.Id == opponentLicence);
            WaitFor(() => Row() != null);
            // His row tapped, then the invitation confirmed.
            OnLoop(() => List().SelectedItem = Row());
            Click("Confirmer");
            WaitFor(() => Page.DisplayedDialogs.OfType<Classic.dialogs.ClassicLiveAndDelayedGameStartDialog>().Any());
            Click("Créer le match");
            WaitFor(() => Page is ClassicPage && Page.DisplayedDialogs.OfType<Classic.dialogs.ClassicLiveAndDelayedGameStartDialog>().Any());
            Click("Jouer");
        }

        /// <summary>
        /// The server created from the menu and its licensed player connected from it ("Connexion");
        /// gives the licences of the player and of another the sign-in knows.
        /// </summary>
        private List<string> ServeAndConnect()
        {
            // The dialogs the start and the other tests left open are closed, but the key's.
            OnLoop(() => { foreach (var dialog in Page.DisplayedDialogs.Where(d => d is not UserValidationKeyDialog).ToList()) dialog.Dismiss(); return true; });
            Click("Créer un serveur");
            Click("Créer le serveur");
            WaitFor(() => BasePage.IsOnlineServerConnected);

            // Two players of the licence register the program installs after its start (the loopback
            // tests' own register when they are loaded), known to the sign-in with a password.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(BasePage.FileTool.LicensedPlayersEditableFilePath), 30000));
            // The program creates the file before it copies the register into it: read once it holds both.
            List<string> licences = new();
            Assert.True(SpinWait.SpinUntil(() =>
            {
                try
                {
                    using var register = new SQLite.SQLiteConnection(BasePage.FileTool.LicensedPlayersEditableFilePath, SQLite.SQLiteOpenFlags.ReadOnly);
                    licences = register.Table<TalreLia.ToppingTournament.LicensedPlayer>().Take(2).ToList().Select(player => player.LicenseNumber).ToList();
                }
                catch (SQLite.SQLiteException)
                {
                }
                return licences.Count == 2;
            }, 30000));
            File.WriteAllLines(Path.Combine(data, "players.txt"), licences.Select(licence => licence + ";mots-" + licence));

            // The licensed player's account and the sign-in's token, placed as the licensed log-in
            // leaves them (and as ServersTests places the stored token); "Connexion" then logs in.
            OnLoop(() =>
            {
                BasePage.FileTool.UpdateJwt("licensed-state-token");
                BasePage.Connector.AccountInfo = new TalreLia.notlicencie.AccountInfo(licences[0], "mots-" + licences[0], "Prénom", "Nom");
                TalreLia.notlicencie.AccountInfo.StoredIsNotLicencie = false;
                return true;
            });
            Click("Connexion");
            WaitFor(() => BasePage.IsOnlineClientConnected);
            return licences;
        }

        /// <summary>
        /// The other player connected to the menu's server as a client of its own.
        /// </summary>
        private ClassicClient ConnectOpponent(string licence)
        {
            opponent = new ClassicConnector();
            opponent.InitClient("127.0.0.1", BasePage.Connector.Port, licence);
            var other = (ClassicClient)opponent.Client;
            WaitFor(() => other.IsConnectedAsPlayer);
            return other;
        }

        /// <summary>
        /// "Joueurs connectés" opened from the menu beside the server's robots (no last name, club
        /// or ranking): searched by the other player's last name, it lists him only.
        /// </summary>
        [Fact]
        public void TheConnectedPlayersSearchedByAPlayersLastNameListHimOnly()
        {
            var other = ConnectOpponent(ServeAndConnect()[1]);

            OnLoop(() => { ((IButtonController)Page.GetVisualTreeDescendants().OfType<CustomImageButton>().First(button => button.ImageSourceName == "connected_players_menu_icon")).SendClicked(); return true; });
            ConnectedPlayersDialog Dialog() => Page.DisplayedDialogs.OfType<ConnectedPlayersDialog>().Single();
            IEnumerable<string> Listed() => ((IEnumerable<OnlinePlayerInfosListViewItemViewModel>)Dialog().FindByName<CollectionView>("PlayersListViewVar").ItemsSource).Select(row => row.RoomPlayerInfo.GetPlayer.Id);
            WaitFor(() => Listed().Contains(other.PlayerId) && Listed().Any(OnlineBotHelper.IsBot));
            OnLoop(() => Dialog().FindByName<Microsoft.Maui.Controls.Entry>("SearchEntryVar").Text = BasePage.OnlineClient.GetOnlinePlayerFromId(other.PlayerId).LastName);
            WaitFor(() => Listed().SequenceEqual(new[] { other.PlayerId }));
            Key(UIKit.UIKeyboardHidUsage.KeyboardEscape);
            WaitFor(() => !Page.DisplayedDialogs.OfType<ConnectedPlayersDialog>().Any());
        }

        [Fact]
        public void ADelayedGameCreatedFromTheMenuAgainstAConnectedPlayerIsAcceptedAndATurnPlayedByEach()
        {
            var licences = ServeAndConnect();
            var other = ConnectOpponent(licences[1]);
            SendPushTokens(licences);
            CreateDelayedGameFromTheMenuAgainst(licences[1]);

            // The creator plays first, on the page, while his invitation waits; then it is accepted and the other passes.
            WaitFor(() => other.DelayedGamesInfo.Count == 1 && Pushes(licences[1], DgNotificationType.INVITATION) > 0);
            var matchId = other.DelayedGamesInfo.Keys.Single();
            var player = (ClassicClient)BasePage.OnlineClient;
            var word = PlayAWordWithTheKeys(player);
            WaitFor(() => player.RoundsResults.ContainsKey(1));
            other.AcceptDgInvitation(matchId, licences[0]);
            WaitFor(() => other.MatchId == matchId && other.IsMyTurnToPlay && other.RoundsResults.ContainsKey(1) && other.GameRoomId != null);
            Assert.Equal(word.Points, other.RoundsResults[1].WordPoints);
            other.SkipRound(0);
            WaitFor(() => player.RoundsResults.ContainsKey(2) && player.IsMyTurnToPlay && Pushes(licences[0], DgNotificationType.OPPONENT_PLAYED) > 0);
            Assert.True(player.RoundsResults[2].HasRoundBeenSkipped);
            WaitFor(() => federation.Recorded("match:enreg_coup", ("id_match", matchId.ToString())).Count == 2);
        }

        /// <summary>
        /// In a delayed game the player proposes its cancellation from the page's menu and the other
        /// declines it: only the request is pushed, to the other; the decline pushes no request.
        /// </summary>
        [Fact]
        public void ADeclinedCancellationOfADelayedGamePushesNoCancellationRequest()
        {
            var licences = ServeAndConnect();
            var other = ConnectOpponent(licences[1]);
            SendPushTokens(licences);
            int AskCancelPushes(string licence) => Pushes(licence, DgNotificationType.OPPONENT_ASKED_CANCEL);
            var (askerPushes, otherPushes) = (AskCancelPushes(licences[0]), AskCancelPushes(licences[1]));

            // The delayed game created from the menu against the other, who accepts it.
            CreateDelayedGameFromTheMenuAgainst(licences[1]);
            WaitFor(() => other.DelayedGamesInfo.Count == 1);
            var matchId = other.DelayedGamesInfo.Keys.Single();
            var player = (ClassicClient)BasePage.OnlineClient;
            other.AcceptDgInvitation(matchId, licences[0]);
            WaitFor(() => other.MatchId == matchId && other.GameRoomId != null && player.DelayedGamesInfo[matchId].State == Classic.connection.serverbackup.MatchState.IN_PROGRESS);

            // "Proposer l'annulation de la partie" from the page's menu, then the other declines.
            var page = (ClassicPage)Page;
            OnLoop(() => { page.FindByName<GridButton>("MoreButtonVar").SendClicked(); return true; });
            Click("Proposer l'annulation de la partie");
            Click("Proposer");
            WaitFor(() => federation.Recorded("match:demander_annulation", ("id_match", matchId.ToString())).Any());
            other.DeclineCancelGame();
            WaitFor(() => federation.Recorded("match:refuser_annulation", ("id_match", matchId.ToString())).Any());

            Assert.Equal(askerPushes, AskCancelPushes(licences[0]));
            Assert.Equal(otherPushes + 1, AskCancelPushes(licences[1]));
        }
    }
}
