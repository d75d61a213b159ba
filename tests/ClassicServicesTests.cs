/*
 * Integration tests that join a loopback ClassicServer, its match backups and a stub federation
 * backend, then drive two ClassicClients (licences 2001 and 2002) through delayed games,
 * matchmaking and ranked live matches. Each test logs in both players, plays up to the point under
 * test, uses WaitFor until the clients' state and the backend's recordings match what is expected,
 * then asserts on both. The backend's recordings are read through Recorded with an event name and
 * an id_match filter, and their fields come back as strings. Two static values are shared between
 * tests: LoopbackFileTool.BaseUrl and the platform's current page. The constructor sets both, and
 * Dispose stops the backend before restoring the base class's page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Classic.connection;
using Classic.connection.serverbackup;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Stubs.Servers;
using TalreLia.connection.clientserver;
using TalreLia.connection.serverbackup;
using TalreLia.pages;
using Xunit;

namespace TalreLia.Tests
{
    /// <summary>
    /// Classic's outside services as the program joins them: the ClassicServer on a free loopback
    /// port saves its matches through ServerBackupTool to the match-backup replacement (stubs/Servers)
    /// on another free loopback port, and its ClassicClients play against it. The players are the
    /// licensed players of the loopback licence register, as they log in.
    /// </summary>
    [Collection("Loopback")]
    public class ClassicServicesTests : ClassicLoopbackTests, IDisposable
    {
        // Started before the ClassicServer (field initialisers run before the base constructor),
        // which asks the backend for the ranks when it starts.
        private readonly FederationServer backend = StartBackend();

        /// <summary>
        /// Static because it is called from a field initialiser, which in C# cannot reach instance
        /// members. It writes the players file, starts the backend and points LoopbackFileTool at
        /// it before the base constructor runs.
        /// </summary>
        private static FederationServer StartBackend()
        {
            // Each test instance gets its own temporary directory, so each backend reads its own
            // players file.
            var data = Directory.CreateTempSubdirectory().FullName;
            // The federation's licensed players, as the backend knows them (licence;password;names)
            File.WriteAllText(Path.Combine(data, "players.txt"), "2001;mots-2001;P2001;Test\n2002;mots-2002;P2002;Test\n");
            // The licences written here, 2001 and 2002, are the ids the tests pass to LogIn.
            var backend = new FederationServer(data);
            backend.Start();
            // This is set during field initialisation, so the base constructor already sees this
            // backend's url.
            LoopbackFileTool.BaseUrl = backend.BaseUrl;
            return backend;
        }

        /// <summary>
        /// The clients' page, keeping what they tell it of the opponent's requests.
        /// </summary>
        private class ServicesPage : HostPage
        {
            /// <summary>
            /// Both fields stay null until the matching message arrives, and the tests wait on that
            /// change. Both clients share one current page, so either client's message lands here.
            /// </summary>
            public string AdjournAsker;
            public override void AskAdjournGameMessageReceived(string playerId) => AdjournAsker = playerId;
            public string CancelAsker;
            public override void AskCancelGameMessageReceived(string opponentName) => CancelAsker = opponentName;
        }

        /// <summary>
        /// The cast throws if the current page is not a ServicesPage. DeclinedPage passes because
        /// it derives from it, while the MatchPage installed in the contest test would not.
        /// </summary>
        private static ServicesPage Page => (ServicesPage)tools.PlatformDependant.CurrentPage;

        /// <summary>
        /// A ranked live match as the match settings dialog makes it, with the extra minute allowed.
        /// </summary>
        private static ClassicSettings Ranked() => new(true, false, true, ClassicSettings.DEFAULT_ADDITIONAL_MINUTE_PENALTY,
            true, ClassicSettings.DEFAULT_CONTEST_PENALTY_POINTS, false, true, false);

        /// <summary>
        /// A static constructor runs once, before the first instance is built, so the screen tool
        /// is registered before any page is created.
        /// </summary>
        static ClassicServicesTests()
        {
            // The page's dialogs are laid out for the host's screen.
            DependencyService.Register<TalreLia.Code.MacOsScreenTool>();
        }

        public ClassicServicesTests()
        {
            // Setting it again after the base constructor has run makes sure the static holds this
            // instance's backend url whatever the base did.
            LoopbackFileTool.BaseUrl = backend.BaseUrl;
            // The page is built on the main thread, and the test thread blocks on the result
            // before it becomes the current page.
            tools.PlatformDependant.UpdateCurrentPage(MainThread.InvokeOnMainThreadAsync(() => new ServicesPage()).GetAwaiter().GetResult());
        }

        /// <summary>
        /// The backend stops first: what the closing server still sends (its players leaving) fails
        /// instead of reaching the next test's backend. No page of these tests stays on screen.
        /// </summary>
        public new void Dispose()
        {
            // The order matters for the reason given above. Calling base.Dispose first would let
            // the closing server reach a backend that is still running.
            backend.Stop();
            base.Dispose();
            // Puts back the base class's own page in place of this test's ServicesPage.
            tools.PlatformDependant.UpdateCurrentPage(hostPage);
        }

        /// <summary>
        /// The first player invites the second, connected, to a delayed game; the second accepts and
        /// is taken into it.
        /// </summary>
        private (ClassicClient first, ClassicClient second, int matchId) StartDelayedGame()
        {
            // The second player gets its own ClassicConnector, so the two clients hold separate
            // connections to the server.
            var first = LogIn((ClassicConnector)connector, "2001");
            var second = LogIn(new ClassicConnector(), "2002");
            // The invited list holds only player 2002, so that is the only client that should
            // receive the invitation.
            first.AskCreateRoom(null, first.GameSettings, first.IsJokerGame, null, null, first.OdsNum, first.VocLevel,
                new ClassicDgSettings(false, true, false), new List<IOnlinePlayer> { first.GetOnlinePlayerFromId("2002") }, 0, true);
            WaitFor(() => first.GameRoomId != null);
            first.SendReadyToStartGame();
            // Waiting for exactly one entry lets Single below find the match id. It would throw if
            // the second player had more than one delayed game.
            WaitFor(() => second.DelayedGamesInfo.Count == 1);
            var matchId = second.DelayedGamesInfo.Keys.Single();
            second.AcceptDgInvitation(matchId, "2001");
            // The game has started only when the second client is in the match and it is the first
            // player's turn.
            WaitFor(() => second.MatchId == matchId && second.IsGameInProgress && first.IsMyTurnToPlay);
            return (first, second, matchId);
        }

        /// <summary>
        /// The other player of a delayed game forces its first player to abandon, and wins.
        /// </summary>
        [Fact]
        public void TheOpponentInADelayedGameForcesAPlayerToAbandon()
        {
            var (_, second, matchId) = StartDelayedGame();

            // Player index 0 is the inviter. The assertion below checks that the backend recorded
            // that same index as "0".
            second.MakeOpponentAbandonGame(matchId, "2001", 0);
            WaitFor(() => backend.Recorded("match:abandon", ("id_match", matchId.ToString())).Any());
            Assert.Equal("0", (string)backend.Recorded("match:abandon", ("id_match", matchId.ToString())).Single()["index_joueur"]);
        }

        [Fact]
        public void MatchmakingFindsTheWaitingDelayedGame()
        {
            var first = LogIn((ClassicConnector)connector, "2001");
            var second = LogIn(new ClassicConnector(), "2002");
            // The same settings object is used to create the waiting game and to search for one,
            // so the search can match it.
            var settings = new MatchmakingGameSettings(new ClassicDgSettings(false, true, true), first.GameSettings, first.IsJokerGame, first.OdsNum);

            // With an empty invited list, the game waits for any opponent instead of going to a
            // named one.
            first.AskCreateRoom(null, settings.GameSettings, settings.IsJokerGame, null, null, settings.OdsNum, first.VocLevel,
                settings.Settings, new List<IOnlinePlayer>(), 0, true);
            WaitFor(() => first.GameRoomId != null);
            first.SendReadyToStartGame();
            // The first client's own match id must be known and listed among its delayed games
            // before the second player searches.
            WaitFor(() => first.MatchId != null && first.DelayedGamesInfo.ContainsKey(first.MatchId.Value));
            var matchId = first.MatchId!.Value;
            second.TryFindMatchmakingGame(MatchmakingGameType.NORMAL, settings);

            WaitFor(() => second.DelayedGamesInfo.ContainsKey(matchId));
            // The player order is the creator first, then the one who joined through matchmaking.
            Assert.Equal(new[] { "2001", "2002" }, second.DelayedGamesInfo[matchId].Players);
            // The creator also learns that player 2002 has joined.
            WaitFor(() => first.DelayedGamesInfo[matchId].Players.Contains("2002"));
        }

        [Fact]
        public void AnAdjournedMatchIsResumedFromTheBackup()
        {
            var (first, second) = StartLiveMatch(Ranked());
            // Whoever holds the turn plays, because the server chooses who starts.
            var player = first.IsMyTurnToPlay ? first : second;
            var word = FindWord(player);
            player.ValidateWord(word, 3000);
            NextRound(first, second, 1);
            var matchId = first.MatchId!.Value;

            first.AskAdjournGame();
            // The request reached the page only when the stored id is the asker's own.
            WaitFor(() => Page.AdjournAsker == first.PlayerId);
            second.AcceptAdjournGame();
            // The wait covers both the backend's recording of the adjournment and the client's own
            // flag, so the match is saved before anyone leaves.
            WaitFor(() => backend.Recorded("match:ajourner", ("id_match", matchId.ToString())).Any() && first.IsGameAdjourned);
            // Both players leave before the match is rejoined from the backup.
            first.LeaveGameRoom();
            WaitFor(() => first.GameRoomId == null);
            second.LeaveGameRoom();
            WaitFor(() => second.GameRoomId == null);

            first.JoinBackupGame(matchId, false);
            // Round 1 must come back from the backup holding the word that was played.
            WaitFor(() => first.GameRoomId != null && first.MatchId == matchId && first.RoundsResults.ContainsKey(1));
            Assert.Equal(word.Word, first.RoundsResults[1].Word.Word);
            // One round was played before the adjournment, so play resumes at round 2.
            Assert.Equal(2, first.CurrentPlayedRoundNum);
        }

        [Fact]
        public void TheExtraMinuteIsSavedAndCostsItsPenalty()
        {
            var (first, second) = StartLiveMatch(Ranked());
            var player = first.IsMyTurnToPlay ? first : second;
            var opponent = player == first ? second : first;
            // The match id is needed to filter the backend's recordings, and it may not be known
            // yet when the match starts.
            WaitFor(() => player.MatchId != null);

            player.TriggerAdditionalMinute();
            WaitFor(() => backend.Recorded("match:minute_additionnelle", ("id_match", player.MatchId.ToString())).Any());
            var word = FindWord(player);
            player.ValidateWord(word, 3000);
            NextRound(first, second, 1);

            Assert.True(opponent.RoundsResults[1].AdditionalMinuteTriggered);
            // The expected score is the word's points plus the penalty constant. For example, a
            // 20-point word with penalty P gives 20 + P.
            Assert.Equal(word.Points + ClassicSettings.DEFAULT_ADDITIONAL_MINUTE_PENALTY, opponent.RoundsResults[1].ComputeScore(player.PlayerId, opponent.Settings, false));
        }

        [Fact]
        public void ACancelledMatchIsRecordedCancelled()
        {
            var (first, second) = StartLiveMatch(Ranked());
            WaitFor(() => first.MatchId != null);
            // The id is captured while the cancelled match is still the current one, before the
            // room's next game starts.
            var matchId = first.MatchId.ToString();

            // Asked from the match page's menu (it shows a waiting dialog)
            MainThread.InvokeOnMainThreadAsync(first.AskCancelGame).GetAwaiter().GetResult();
            // The page records the opponent's name once the cancel request arrives.
            WaitFor(() => Page.CancelAsker != null);
            second.AcceptCancelGame();

            // The room's next game follows at once and clears the clients' Elo evolution: the backend is read.
            WaitFor(() => backend.Recorded("match:fin_match", ("id_match", matchId)).Any());
            // The backend's end-of-match record carries "1" in its annule field for this match.
            Assert.Equal("1", (string)backend.Recorded("match:fin_match", ("id_match", matchId)).Single()["annule"]);
        }

        [Fact]
        public void TheChatOfADelayedGameIsKeptForThePlayersReturn()
        {
            var (first, second, matchId) = StartDelayedGame();
            // A GUID makes the text unique, so Any and Single below find only this message.
            var text = "Bonne partie " + Guid.NewGuid();
            first.TryBroadcastTchatMessage(text);
            WaitFor(() => second.TchatMessages.Any(message => message.Message == text));
            first.LeaveGameRoom();
            WaitFor(() => first.GameRoomId == null);
            second.LeaveGameRoom();
            WaitFor(() => second.GameRoomId == null);

            // Unlike the adjournment test, this passes true as the second argument.
            second.JoinBackupGame(matchId, true);

            WaitFor(() => second.GameRoomId != null && second.TchatMessages.Any(message => message.Message == text));
            // The message kept by the backup still names its sender, player 2001.
            Assert.Equal("2001", second.TchatMessages.Single(message => message.Message == text).Sender.Id);
        }

        [Fact]
        public void AValidWordContestedCostsTheContesterItsPenaltyAndIsSaved()
        {
            var (first, second) = StartLiveMatch(Ranked());
            var player = first.IsMyTurnToPlay ? first : second;
            var opponent = player == first ? second : first;
            player.ValidateWord(FindWord(player), 3000);
            NextRound(first, second, 1);
            // The current page becomes a MatchPage, so the Page property's cast would fail from
            // here on.
            tools.PlatformDependant.UpdateCurrentPage(MainThread.InvokeOnMainThreadAsync(() => (BasePage)new MatchPage()).GetAwaiter().GetResult());

            // The opponent contests the word, and the word is valid.
            opponent.EndContestTime(true);

            WaitFor(() => player.RoundsResults[1].ContestState == ContestState.CONTESTED);
            Assert.True(player.RoundsResults[1].HasBeenWronglyContested);
            // The round's score computed for the contester's id equals the contest penalty
            // constant.
            Assert.Equal(ClassicSettings.DEFAULT_CONTEST_PENALTY_POINTS, player.RoundsResults[1].ComputeScore(opponent.PlayerId, player.Settings, false));
            WaitFor(() => backend.Recorded("match:contestation", ("id_match", player.MatchId.ToString())).Any());
            // The recorded contest carries an empty chevalet field.
            Assert.Equal("", (string)backend.Recorded("match:contestation", ("id_match", player.MatchId.ToString())).Single()["chevalet"]);
        }

        [Fact]
        public void CancellingThePreviousRoundPutsTheWordBackInTheHand()
        {
            var (first, second) = StartLiveMatch(Ranked());
            var player = first.IsMyTurnToPlay ? first : second;
            var opponent = player == first ? second : first;
            // The hand is saved before the word is played, so it can be compared once the round is
            // undone.
            var hand = player.CurrentPersonalHandLetters.ToString();
            player.ValidateWord(FindWord(player), 3000);
            NextRound(first, second, 1);
            var matchId = player.MatchId!.Value;

            // Asked from the match page's menu ("Annuler le coup précédent")
            player.CancelPreviousRound();

            // Both clients must be back at round 1 and the opponent must hold no round results
            // before the turn and hand are checked.
            WaitFor(() => first.CurrentPlayedRoundNum == 1 && second.CurrentPlayedRoundNum == 1 && opponent.RoundsResults.IsEmpty);
            Assert.True(player.IsMyTurnToPlay);
            Assert.Equal(hand, player.CurrentPersonalHandLetters.ToString());
            Assert.Equal(0, opponent.GetScore(player.PlayerId));
            WaitFor(() => backend.Recorded("match:annuler_coup_precedent", ("id_match", matchId.ToString())).Any());
            // The backup is read back through ServerBackupTool, and every score in its second item
            // must be zero.
            var backup = ServerBackupTool.GetMatch<MatchSettingsBackupJson, ClassicSettings>(matchId, false, true).GetAwaiter().GetResult();
            Assert.All(backup.second.Scores, score => Assert.Equal(0, score));
        }

        [Fact]
        public void AnEndedMatchIsListedAndOpenedForViewing()
        {
            var (first, second) = StartLiveMatch(Ranked());
            var player = first.IsMyTurnToPlay ? first : second;
            var opponent = player == first ? second : first;
            var word = FindWord(player);
            player.ValidateWord(word, 3000);
            NextRound(first, second, 1);
            var matchId = player.MatchId!.Value;
            // The opponent abandons after round 1, which ends the match.
            opponent.TryAbandonGame(opponent.PlayerId, 1000, false);
            // Round 2's result appears once the abandon is handled. The player then confirms it is
            // ready, which lets the backend record the abandon.
            WaitFor(() => player.RoundsResults.ContainsKey(2));
            player.PlayerReadyForNextRound();
            WaitFor(() => backend.Recorded("match:abandon", ("id_match", matchId.ToString())).Any());
            player.LeaveGameRoom();
            WaitFor(() => player.GameRoomId == null);

            // The menu's saved matches: the list, then the chosen match opened
            var matchs = new List<IRetrievedBaseClassicMatchInfo>();
            // A null return is what the test expects here. The list is filled through the matchs
            // argument.
            Assert.Null(ServerBackupTool.GetMatchsList<MatchSettingsBackupJson, ClassicSettings>(matchs, player.PlayerId, null, 0, false, true).GetAwaiter().GetResult());
            Assert.Equal(MatchState.ENDED, matchs.Single(match => match.MatchId == matchId).State);
            // The match is opened on the main thread, as the menu would do, using the current
            // ServicesPage.
            MainThread.InvokeOnMainThreadAsync(() => BasePage.RetrieveMatch(Page, player, matchId)).GetAwaiter().GetResult();

            WaitFor(() => player.GameRoomId != null && player.MatchId == matchId && player.RoundsResults.ContainsKey(1));
            Assert.Equal(word.Word, player.RoundsResults[1].Word.Word);
        }

        /// <summary>
        /// The page, keeping who declined the invitation its player sent.
        /// </summary>
        private class DeclinedPage : ServicesPage
        {
            /// <summary>
            /// This stays null until the decline reaches the inviter.
            /// </summary>
            public string DeclinerName;
            public override void InvitationDgDeclinedMessageReceived(bool isInMatch, string opponentName, bool toInviter)
            {
                // Only the inviter's notification is kept. The declining player's own
                // notification, with toInviter false, leaves the field unset.
                if (toInviter)
                    DeclinerName = opponentName;
            }
        }

        [Fact]
        public void ADeclinedDelayedGameInvitationIsToldToTheInviterAndSaved()
        {
            var first = LogIn((ClassicConnector)connector, "2001");
            var second = LogIn(new ClassicConnector(), "2002");
            // The page is installed before the invitation is sent, so it is current when the
            // decline message arrives.
            var page = MainThread.InvokeOnMainThreadAsync(() => new DeclinedPage()).GetAwaiter().GetResult();
            tools.PlatformDependant.UpdateCurrentPage(page);
            first.AskCreateRoom(null, first.GameSettings, first.IsJokerGame, null, null, first.OdsNum, first.VocLevel,
                new ClassicDgSettings(false, true, false), new List<IOnlinePlayer> { first.GetOnlinePlayerFromId("2002") }, 0, true);
            WaitFor(() => first.GameRoomId != null);
            first.SendReadyToStartGame();
            WaitFor(() => second.DelayedGamesInfo.Count == 1);
            var matchId = second.DelayedGamesInfo.Keys.Single();
            // The inviter must list the match before the decline, so its later removal is seen.
            WaitFor(() => first.DelayedGamesInfo.ContainsKey(matchId));

            // The invitation's "Décliner" button
            second.DeclineDgInvitation(matchId, "2001");

            // The wait needs all three: the inviter told, the match gone from the inviter's list,
            // and the invitee holding no delayed games.
            WaitFor(() => page.DeclinerName != null && !first.DelayedGamesInfo.ContainsKey(matchId) && second.DelayedGamesInfo.IsEmpty);
            // Exactly one decline is recorded for the match.
            Assert.Single(backend.Recorded("match:refuser_differe", ("id_match", matchId.ToString())));
        }
    }
}
