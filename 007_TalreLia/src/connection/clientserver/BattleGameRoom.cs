/*
 * Runs the server side of a battle room, where players race each round to find the top word, and
 * turns each round's outcome into points. Round reports from clients (TopFound, TopNotFound,
 * TriggerPenalty) are checked against the current round under nested locks taken in the order
 * Players, RoundNumLock, then RoundInfo or SpecPlayersInfo, and finally RoundsResults. Each report
 * records per-player round info and may settle and broadcast the round result. Before the base
 * class moves to the next round, that round's points are computed and stored in RoundsPoints. A
 * game must be generated before game data can be sent: generation sets CurrentGame, and a settings
 * change clears it.
 */
using TalreLia.battle;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using static TalreLia.utils.GameGenerator;
using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using TalreLia.ToppingTournament;

namespace TalreLia.connection.clientserver;

public class BattleGameRoom : GameRoom<BattleSettings, DuplicateTimeSettings, BattleRoundPlayerInfo, BattleRoundResult, BattleSpecPlayerInfo, BestTimedWordPayload, BattleGameSettingsPayload>
{
    /// <summary>
    /// Round number mapped to that round's points table; each table holds player ids plus the team
    /// keys "1" up to MaxTeamsNumber. Cleared whenever a generation ends.
    /// </summary>
    private ConcurrentDictionary<int, Dictionary<string, float>> RoundsPoints { get; }

    /// <summary>
    /// Set at the start of generation and cleared by GenerateGame and EndGenerateGame; joiners read
    /// it when told whether a game is being produced.
    /// </summary>
    private bool GeneratingNewGame { get; set; }

    /// <summary>
    /// Null until a generation succeeds and again after game settings change; every game-data send
    /// checks it first.
    /// </summary>
    private Game CurrentGame { get; set; }

    private bool HasGameBeenGenerated => CurrentGame != null;

    public BattleGameRoom(string roomId, string roomName, GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel, DuplicateTimeSettings timeSettings, ChronoOptions chronoOptions, BattleSettings settings) : base(roomId, roomName, gameSettings, isJokerGame, odsNum, vocLevel, timeSettings, chronoOptions, settings)
    {
        RoundsPoints = new ConcurrentDictionary<int, Dictionary<string, float>>();
    }
    protected override SettingsPayload CreateSettingsPayload()
    {
        return new BattleSettingsPayload(RoomId, Settings);
    }

    protected override Payload CreateTimeSettingsPayload()
    {
        return new BattleTimeSettingsPayload(RoomId, TimeSettings, ChronoOptions);
    }

    protected override BattleGameSettingsPayload CreateGameSettingsPayload()
    {
        // The last argument is true when no game has been generated yet.
        return new BattleGameSettingsPayload(RoomId, GameSettings, IsJokerGame, OdsNum, VocLevel, !HasGameBeenGenerated);
    }

    protected override void UpdateSpecPlayerInfo(BattleSpecPlayerInfo specPlayerInfo, BestTimedWordPayload payload)
    {
        base.UpdateSpecPlayerInfo(specPlayerInfo, payload);
        // Keeps the found time alongside the word so the spectator view can show how fast it was
        // found.
        specPlayerInfo.BestWordFoundTimeMs = payload.TimeMs;
    }

    protected override BattleSpecPlayerInfo CreateSpecPlayerInfo(string playerId)
    {
        return new BattleSpecPlayerInfo(playerId);
    }

    /// <summary>
    /// A listed player gets the game data only when a game exists; an unknown player id throws.
    /// </summary>
    public void PlayerRequestGame(IServer server, string playerId)
    {
        if (Players.ContainsKey(playerId))
            TrySendGameData(server, [playerId]);
        else
            throw new Exception("Players should contain player ID");
    }

    /// <summary>
    /// Later joiners receive the current game at once if one has already been generated.
    /// </summary>
    protected override void NotFirstPlayerAddedToRoom(IServer server, string playerId)
    {
        TrySendGameData(server, [playerId]);
    }

    protected override void SendJoinRoomSuccessMessage(string playerId, IServer server, PlayerState playerState, bool isFirstPlayer)
    {
        // Results and points are reordered by round number so the client gets them in round order,
        // e.g. keys 3, 1, 2 give the entries for rounds 1, 2, 3.
        List<BattleRoundResult> roundsResults = RoundsResults.Keys.OrderBy(roundNum => roundNum).ToList().Select(roundNum => RoundsResults[roundNum]).ToList();
        List<Dictionary<string, float>> roundsPoints = RoundsPoints.Keys.OrderBy(roundNum => roundNum).ToList().Select(roundNum => RoundsPoints[roundNum]).ToList();
        // Only joiners who are spectating or waiting for a new game receive the spectator view;
        // everyone else gets null.
        Dictionary<string, SpecPlayerInfoTransfer?> specPlayerInfoTransfers = playerState == PlayerState.SPECTATING || playerState == PlayerState.WAITING_FOR_NEW_GAME ? 
            SpecPlayersInfo.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.SpecPlayerInfoTransfer(Settings.InvalidWordSecPenaltyAmount)) : 
            null;
        // True for the first player in the room or while a generation is running.
        bool hasBeenGenerated = isFirstPlayer || GeneratingNewGame;
        // Counts as ended only while a game is in progress and every active player has finished.
        bool isGameEnded = IsGameInProgress && IsGameEnded;
        JoinBattleRoomPayload payload = new(RoomId, RoomName, Players.Values.ToList(), isGameEnded, GameSettings, IsJokerGame, OdsNum, VocLevel, TimeSettings, ChronoOptions, Settings, CurrentPlayedRoundNum, RoundLeftTimeMs, hasBeenGenerated, PersistentGamePlayersInfos.Values.ToList(), roundsResults, roundsPoints, specPlayerInfoTransfers);
        Message message = new(MessageType.JOIN_ROOM_SUCCESS, server.Id, payload);
        server.TrySendMessage(message, [playerId]);
    }

    /// <summary>
    /// Milliseconds left in the round, e.g. RoundTime 60 with the round started 15000 ms ago gives
    /// 60000 - 15000 = 45000. Null while no round start time is set.
    /// </summary>
    private int? RoundLeftTimeMs => (int?)(StartRoundTimeMs == null ? null : TimeSettings.RoundTime * 1000 - (TimeUtils.CurrentTickTimeMillis() - StartRoundTimeMs));

    protected override void SendStartSpectateMessage(IServer server, string playerId)
    {
        Dictionary<string, SpecPlayerInfoTransfer?> specPlayerInfoTransfers = SpecPlayersInfo.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.SpecPlayerInfoTransfer(Settings.InvalidWordSecPenaltyAmount));
        Message message = new(MessageType.ACCEPT_SPECTATE, server.Id, new BattleSpecPlayersInfoPayload(RoomId, new(specPlayerInfoTransfers)));
        server.TrySendMessage(message, [playerId]);
    }

    /// <summary>
    /// The game ends when every player who is not spectating or waiting is in ENDED_GAME; with no
    /// such players it is already true.
    /// </summary>
    protected override bool IsGameEnded => DidAllActivePlayersEndGame();

    private bool DidAllActivePlayersEndGame()
    {
        foreach (GameRoomPlayer player in Players.Values)
        {
            if (!player.IsSpectatingOrWaitingForNewGame && player.State != PlayerState.ENDED_GAME)
                return false;
        }

        return true;
    }

    /// <summary>
    /// This runs only when the top was found or the half-points rule is active; otherwise it
    /// returns an empty list, a null word and time -1. Among playing players with a positive-point
    /// word, it keeps the highest points and breaks ties by earliest found time. It then collects
    /// everyone with exactly those points and that time. For example, A has 30 points at 5000 ms, B
    /// has 30 at 4000 and C has 25: only B is chosen, and A would join B only if A had also found
    /// the word at 4000.
    /// </summary>
    private BattleRoundResult BuildBestPlayersRoundResult(bool hasTopBeenFound)
    {
        List<string> bestPlayerIds = new();
        OnlineWord bestWord = null;
        // MaxValue is a sentinel, so the first scoring word always sets the best time.
        int bestTime = Int32.MaxValue;
        if (hasTopBeenFound || Settings.BattlePointAttributionRule == BattlePointAttributionRule.HALF_POINTS_FOR_BEST_QUICK_SUB_TOP)
        {
            foreach ((string playerId, BattleRoundPlayerInfo info) in RoundInfo)
            {
                if (Players.ContainsKey(playerId) && Players[playerId].IsPlaying)
                {
                    OnlineWord word = info.Word;
                    if (word != null && word.Points > 0)
                    {
                        if (bestWord == null || word.Points > bestWord.Points)
                        {
                            bestWord = word;
                            bestTime = info.WordFoundTimeMs;
                        }
                        else if (word.Points == bestWord.Points && info.WordFoundTimeMs < bestTime)
                        {
                            bestWord = word;
                            bestTime = info.WordFoundTimeMs;
                        }
                    }
                }
            }

            if (bestWord != null)
            {
                foreach ((string playerId, BattleRoundPlayerInfo info) in RoundInfo)
                {
                    if (Players.ContainsKey(playerId))
                    {
                        GameRoomPlayer player = Players[playerId];
                        if (player.IsPlaying)
                        {
                            BattleRoundPlayerInfo battleRoundPlayerInfo = info;
                            // Both points and time must match exactly, so a tie needs an identical
                            // found time.
                            if (battleRoundPlayerInfo.Word != null && battleRoundPlayerInfo.Word.Points == bestWord.Points && battleRoundPlayerInfo.WordFoundTimeMs == bestTime)
                                bestPlayerIds.Add(player.PlayerId);
                        }
                    }
                }
            }
        }
        // A time of -1 marks a result with no word.
        return new BattleRoundResult(bestPlayerIds, bestWord, bestWord != null ? bestTime : -1, hasTopBeenFound);
    }

    /// <summary>
    /// Counts an invalid word for a player in the current round. The count rises up to
    /// AuthorizedInvalidWordsNumber, and a penalty end time is stamped only when the count had
    /// already reached that limit. With a limit of 2: the first call goes 0 to 1 with no time, the
    /// second 1 to 2 with no time, and the third stays at 2 with the current time. An unknown
    /// player or a wrong round number throws.
    /// </summary>
    public void TriggerPenalty(IServer server, string playerId, int roundNum)
    {
        lock (Players)
        {
            if (Players.ContainsKey(playerId))
            {
                lock (RoundNumLock)
                {
                    if (roundNum == CurrentPlayedRoundNum)
                    {
                        lock (SpecPlayersInfo)
                        {
                            BattleSpecPlayerInfo specPlayerInfo = TryGetAddSpecPlayerInfo(playerId);
                            int penaltiesNumber = specPlayerInfo.PenaltyState?.PenaltiesNumber ?? 0;
                            long? penaltyEndTimeMs = penaltiesNumber < Settings.AuthorizedInvalidWordsNumber ? null : TimeUtils.CurrentTickTimeMillis();
                            int newPenaltiesNumber = Math.Min(penaltiesNumber + 1, Settings.AuthorizedInvalidWordsNumber);
                            specPlayerInfo.PenaltyState = new(newPenaltiesNumber, penaltyEndTimeMs);
                            // Only spectators are told about the penalty.
                            TryBroadcastPenaltyTriggered(server, playerId, specPlayerInfo.PenaltyState);
                        }
                    }
                    else
                        throw new Exception("Bad RoundNum");
                }
            }
            else
                throw new Exception("Players should contain player's ID");
        }
    }

    private void TryBroadcastPenaltyTriggered(IServer server, string playerId, BattlePenaltyState penaltyState)
    {
        // The spectator list is read once, and no message is built when there are no spectators.
        IEnumerable<string> spectatorIds = SpectatorIds;
        if (spectatorIds.Any())
        {
            PenaltyTriggeredPayload payload = new(RoomId, CurrentPlayedRoundNum, playerId, penaltyState.BattlePenaltyTransferState(Settings.InvalidWordSecPenaltyAmount));
            Message message = new(MessageType.SPEC_PENALTY_TRIGGERED, server.Id, payload);
            server.TrySendMessage(message, spectatorIds);
        }
    }

    /// <summary>
    /// Records that a player's try ended without the top, with the best word they found, which may
    /// be null. Spectators get a non-null word first. A second report from the same player in a
    /// round throws, and each report may close the round when it is the last attempt missing.
    /// </summary>
    public void TopNotFound(IServer server, string playerId, int roundNum, OnlineWord word, int foundTimeMs)
    {
        lock (Players)
        {
            if (Players.ContainsKey(playerId))
            {
                lock (RoundNumLock)
                {
                    if (roundNum == CurrentPlayedRoundNum)
                    {
                        lock (RoundInfo)
                        {
                            if (word != null)
                                TryBroadcastSpecBestWordUpdate(server, new BestTimedWordPayload(RoomId, CurrentPlayedRoundNum, word, foundTimeMs, playerId));
                            if (!RoundInfo.ContainsKey(playerId))
                            {
                                if (!RoundInfo.TryAdd(playerId, BattleRoundPlayerInfo.BuildTopNotFound(word, foundTimeMs)))
                                    throw new Exception("Round info was not added in RoundInfo");
                            }
                            else
                                throw new Exception("Round info has been registered yet for " + playerId);
                            TryBroadcastTopNotFoundInfo(server);
                        }
                    }
                    else
                        throw new Exception("Bad RoundNum");
                }
            }
            else
                throw new Exception("Players should contain player's ID");
        }
    }

    /// <summary>
    /// If every playing player has already reported a miss, the round result is recorded and
    /// broadcast instead. Otherwise the room moves straight on. roundTimeMs and forfeited are not
    /// used here.
    /// </summary>
    protected override void TryForceTriggerNextRound(IServer server, int roundTimeMs = 0, bool forfeited = false)
    {
        if (!TryBroadcastTopNotFoundInfo(server))
            TryGoToNextRoundOrEndGame(server);
    }

    /// <summary>
    /// Returns true only while a game is in progress and every playing player has a round entry
    /// without the top. In that case it stores the best sub-top result, built with hasTopBeenFound
    /// false, and sends it to the room. A result already stored for the round throws. With no
    /// playing players the check passes trivially.
    /// </summary>
    private bool TryBroadcastTopNotFoundInfo(IServer server)
    {
        if (IsGameInProgress)
        {
            bool allPlayersHaveTriedTheirChance = true;
            foreach (GameRoomPlayer player in Players.Values)
            {
                if (player.IsPlaying)
                {
                    // A missing entry means someone is still trying; a top-found entry means
                    // TopFound has already settled the round.
                    if (!RoundInfo.ContainsKey(player.PlayerId) || RoundInfo[player.PlayerId].HasTopBeenFound)
                    {
                        allPlayersHaveTriedTheirChance = false;
                        break;
                    }
                }
            }

            if (allPlayersHaveTriedTheirChance)
            {
                lock (RoundsResults)
                {
                    BattleRoundResult bestPlayersRoundResult = BuildBestPlayersRoundResult(false);
                    if (!RoundsResults.ContainsKey(CurrentPlayedRoundNum))
                    {
                        if (!RoundsResults.TryAdd(CurrentPlayedRoundNum, bestPlayersRoundResult))
                            throw new Exception("Round result was not added in RoundsResults");
                    }
                    else
                        throw new Exception("Round result has been registered yet for round " + CurrentPlayedRoundNum);
                    WordFoundInfoPayload payload = new(RoomId, CurrentPlayedRoundNum, bestPlayersRoundResult.BestPlayerIds, bestPlayersRoundResult.Word, bestPlayersRoundResult.TimeMs);
                    Message message = new(MessageType.TOP_NOT_FOUND_INFO, server.Id, payload);
                    server.TrySendMessage(message, RoomPlayerIds);
                    return true;
                }
            }
        }
        return false;
    }

    protected override void UpdateGameSettings(GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel)
    {
        base.UpdateGameSettings(gameSettings, isJokerGame, odsNum, vocLevel);
        // A settings change drops the generated game, so one must be generated again before game
        // data can be sent.
        CurrentGame = null;
    }

    /// <summary>
    /// Records a player's top find, then rebuilds the result from all top finders and overwrites
    /// any result already stored for the round. Reports can arrive out of time order: if A reports
    /// 8000 ms and then B reports 6000 ms, the stored result is replaced with B alone. Duplicate
    /// reports, unknown players and wrong rounds throw.
    /// </summary>
    public void TopFound(IServer server, string playerId, int roundNum, OnlineWord word, int foundTimeMs)
    {
        lock (Players)
        {
            if (Players.ContainsKey(playerId))
            {
                lock (RoundNumLock)
                {
                    if (roundNum == CurrentPlayedRoundNum)
                    {
                        lock (RoundInfo)
                        {
                            if (!RoundInfo.ContainsKey(playerId))
                            {
                                if (!RoundInfo.TryAdd(playerId, BattleRoundPlayerInfo.BuildTopFound(word, foundTimeMs)))
                                    throw new Exception("Round info was not added in RoundInfo");
                            }
                            else
                                throw new Exception("Round info has been registered yet for " + playerId);
                            lock (RoundsResults)
                            {
                                BattleRoundResult toperPlayersRoundResult = BuildToperPlayersRoundResult();
                                // Null means no playing player has a top-found entry, which here
                                // can only happen if the reporting player is not playing.
                                if (toperPlayersRoundResult == null)
                                    throw new Exception("Problem in BuildToperPlayersRoundResult()");
                                if (!RoundsResults.ContainsKey(CurrentPlayedRoundNum))
                                {
                                    if (!RoundsResults.TryAdd(CurrentPlayedRoundNum, toperPlayersRoundResult))
                                        throw new Exception("Round result was not added in RoundsResults");
                                }
                                else
                                    RoundsResults[CurrentPlayedRoundNum] = toperPlayersRoundResult;
                                BroadcastTopFoundInfo(server, toperPlayersRoundResult);
                            }
                        }
                    }
                    else
                        throw new Exception("Bad RoundNum");
                }
            }
            else
                throw new Exception("Players should contain player's ID");
        }
    }

    private void BroadcastTopFoundInfo(IServer server, BattleRoundResult battleRoundResult)
    {
        WordFoundInfoPayload payload = new(RoomId, CurrentPlayedRoundNum, battleRoundResult.BestPlayerIds, battleRoundResult.Word, battleRoundResult.TimeMs);
        Message message = new(MessageType.TOP_FOUND_INFO, server.Id, payload);
        server.TrySendMessage(message, RoomPlayerIds);
    }

    protected override void PlayerIsReadyForNextRound(string playerId)
    {
        base.PlayerIsReadyForNextRound(playerId);
        // Players who have spectator info get their current penalty cleared before the next round.
        if (SpecPlayersInfo.TryGetValue(playerId, out BattleSpecPlayerInfo specPlayerInfo))
            specPlayerInfo.ResetCurrentPenalty();
    }

    protected override BattleRoundPlayerInfo CreateReadyForNextRoundInfo()
    {
        return BattleRoundPlayerInfo.BuildIsReadyForNextRound();
    }

    protected override bool IsPlayerStillActiveForNextRound(PersistentPlayerInfo playerInfo)
    {
        // Besides the base check, the player must still be in the game, still in the room, and
        // playing.
        return base.IsPlayerStillActiveForNextRound(playerInfo) && playerInfo.IsStillInGame && Players.ContainsKey(playerInfo.Id) && Players[playerInfo.Id].IsPlaying;
    }

    /// <summary>
    /// The finishing round's points are stored under the round number current before the base call.
    /// HandleGoToNextRoundOrGameEndedMessage later looks them up at CurrentPlayedRoundNum - 1.
    /// </summary>
    protected override void GoToNextRoundOrEndGame(IServer server, int previousTurnPlayerIndex)
    {
        lock (RoundsPoints)
        {
            BuildAndAddCurrentRoundPoints();
            base.GoToNextRoundOrEndGame(server, previousTurnPlayerIndex);
        }
    }

    protected override bool ShouldEndGame => IsGameEnded;

    protected override Message HandleGoToNextRoundOrGameEndedMessage(IServer server, bool isGameEnded, int previousTurnPlayerIndex)
    {
        // The same payload, holding the previous round's points table and the new round number,
        // serves both the next-round and game-ended messages.
        GoToNextBattleRoundPayload payload = new(RoomId, RoundsPoints[CurrentPlayedRoundNum - 1], CurrentPlayedRoundNum);
        MessageType messageType = isGameEnded ? MessageType.GAME_ENDED : MessageType.GO_TO_NEXT_ROUND;
        return new(messageType, server.Id, payload);
    }

    private void BuildAndAddCurrentRoundPoints()
    {
        // Points already stored for this round make TryAdd fail, which throws.
        if (!RoundsPoints.TryAdd(CurrentPlayedRoundNum, ComputeRoundPoints()))
            throw new Exception("Round points were not added to RoundsPoints");
    }

    protected override void ResetSpecPlayerInfo(BattleSpecPlayerInfo specPlayerInfo)
    {
        // The penalty is cleared before the base reset runs.
        specPlayerInfo.ResetCurrentPenalty();
        base.ResetSpecPlayerInfo(specPlayerInfo);
    }

    /// <summary>
    /// Each playing player with a round entry gets the round amount if listed among the best
    /// players, otherwise 0. In team play a team is credited once, with the first scoring member's
    /// amount, however many members tie. Example with amount 1: A and B of team "2" tie, so A gets
    /// 1, B gets 1, "2" gets 1 and every other team key gets 0.
    /// </summary>
    private Dictionary<string, float> ComputeRoundPoints()
    {
        Dictionary<string, float> playerIdToRoundPoints = new();
        bool hasTopBeenFound = HasTopBeenFound;
        List<string> bestPlayerIds = BuildBestPlayersRoundResult(hasTopBeenFound).BestPlayerIds;
        float amountToGive = ComputePointsToGive(hasTopBeenFound, Settings.BattlePointAttributionRule, Settings.BattlePointsAmountRule, bestPlayerIds, CurrentPlayedRoundNum);
        Dictionary<string, float> currentTeamIdPoints = new();
        foreach (string playerId in RoundInfo.Keys)
        {
            if (Players.ContainsKey(playerId) && Players[playerId].IsPlaying)
            {
                float roundPoints = bestPlayerIds.Contains(playerId) ? amountToGive : 0;
                playerIdToRoundPoints.Add(playerId, roundPoints);
                if (Settings.PlayInTeam && roundPoints > 0 && !currentTeamIdPoints.ContainsKey(Players[playerId].TeamId))
                    currentTeamIdPoints.Add(Players[playerId].TeamId, roundPoints);
            }
        }

        // Team keys are added whether or not the room plays in teams, so every table carries them.
        for (int i = 1; i <= BasePage.Connector.MaxTeamsNumber; i++)
            playerIdToRoundPoints.Add(i.ToString(), currentTeamIdPoints.ContainsKey(i.ToString()) ? currentTeamIdPoints[i.ToString()] : 0);
        return playerIdToRoundPoints;
    }

    /// <summary>
    /// The result is the multiplier times 1 when the top was found, or times 0.5 when it was not.
    /// _1_POINT_THEN_2 gives 1 for rounds up to 10 and 2 after that, e.g. a sub-top win in round 12
    /// scores 2 × 0.5 = 1. The assertion requires an empty best list when the top was missed,
    /// unless half points are allowed.
    /// </summary>
    private static float ComputePointsToGive(bool hasTopBeenFound, BattlePointAttributionRule attributionRule, BattlePointsAmountRule amountRule, IEnumerable<string> bestPlayerIds, int roundNum)
    {
        AssertTool.AssertIsTrue(hasTopBeenFound || attributionRule == BattlePointAttributionRule.HALF_POINTS_FOR_BEST_QUICK_SUB_TOP || !bestPlayerIds.Any());
        float divisor = hasTopBeenFound ? 1f : 0.5f;
        int multiplier = amountRule switch
        {
            BattlePointsAmountRule._1_POINT => 1,
            BattlePointsAmountRule._1_POINT_THEN_2 => roundNum <= 10 ? 1 : 2,
            _ => throw new ArgumentOutOfRangeException()
        };
        return multiplier * divisor;
    }

    /// <summary>
    /// Moves the player to waiting for the next game, stops their play and tells the room about the
    /// new states.
    /// </summary>
    public void TryRequestStartNewGame(IServer server, string playerId)
    {
        lock (Players) // a lock not to cancel a player ready state during asking a new game
        {
            if (Players.ContainsKey(playerId))
            {
                Players[playerId].SetWaitingForNextGame();
                PlayerStoppedPlaying(server, true);
                BroadcastPlayersState(server);
            }
            else
                throw new Exception("Players should contain player ID");
        }
    }

    /// <summary>
    /// Runs only when no game is in progress; otherwise it just logs. Ready states are cancelled
    /// first, and broadcast only if any changed, before the new game is triggered.
    /// </summary>
    public void GenerateNewGame(IServer server)
    {
        lock (RoundNumLock) // a lock not to end any game any way
        {
            if (!IsGameInProgress)
            {
                if (TryCancelPlayersReadyState())
                    BroadcastPlayersState(server);
                TriggerNewGame(false, server);
            }
            else
                Logger.Log(OnlineMode + " ERROR | Game is trying to be generated although game is in progress");
        }
    }

    protected override string OnlineMode => BattleConnector.OnlineMode;

    /// <summary>
    /// GenerateGame runs only when the base step returns no error; a null result means success.
    /// </summary>
    protected override string StartGenerateGame(bool newGameAsked, IServer server)
    {
        GeneratingNewGame = true;
        string error = base.StartGenerateGame(newGameAsked, server);
        if (error == null)
            error = GenerateGame();
        return error;
    }

    /// <summary>
    /// Round points from the previous game are cleared. On success the fresh game is sent to every
    /// room player.
    /// </summary>
    protected override void EndGenerateGame(bool newGameAsked, IServer server, bool success)
    {
        RoundsPoints.Clear();
        GeneratingNewGame = false;
        base.EndGenerateGame(newGameAsked, server, success);
        if (success)
            SendGameData(server, RoomPlayerIds);
    }

    protected override void SendGameStartMessage(IServer server)
    {
        Message message = new(MessageType.START_GAME, server.Id, new StartGamePayload(PersistentGamePlayersInfos.Values.ToList()));
        server.TrySendMessage(message, RoomPlayerIds);
    }

    /// <summary>
    /// Silently skips the send when no game exists, unlike SendGameData.
    /// </summary>
    private void TrySendGameData(IServer server, IEnumerable<string> playerIds)
    {
        if (HasGameBeenGenerated)
            SendGameData(server, playerIds);
    }

    private void SendGameData(IServer server, IEnumerable<string> playerIds)
    {
        if (!HasGameBeenGenerated)
            throw new Exception("CurrentGame should not be null");
        Message message = new(MessageType.GAME_DATA, server.Id, new GameDataPayload(CurrentGame));
        server.TrySendMessage(message, playerIds);
    }

    protected override void SendNewGameStarting(IServer server, IEnumerable<string> playerIds)
    {
        if (!HasGameBeenGenerated)
            throw new Exception("CurrentGame should not be null");
        base.SendNewGameStarting(server, playerIds);
    }

    /// <summary>
    /// CurrentGame is cleared first, so a failure leaves no game. A topping-mode game is generated
    /// and written to a text file named after its id in the online mode directory, and it becomes
    /// current only if that export returns no error. The flag is cleared on every path.
    /// </summary>
    private string GenerateGame()
    {
        CurrentGame = null;
        Game game = GameGenerator.GenerateGame(GameSettings, IsJokerGame, OdsNum, VocLevel, TournamentGameMode.TOPPING, 0);
        string error;
        if (game != null)
        {
            error = GameFileExport.GenerateGameTextFile(Path.Combine(BasePaths.OnlineModeDirectoryPath, game.Id + ".txt"), game);
            if (error == null)
                CurrentGame = game;
        }
        else
            error = "La partie n'a pas été générée";
        GeneratingNewGame = false;
        return error;
    }

    /// <summary>
    /// Finds the earliest found time among playing players who found the top, then lists every such
    /// player with exactly that time. The word kept is taken from a top-found entry. If nothing
    /// qualifies it logs and returns null.
    /// </summary>
    private BattleRoundResult BuildToperPlayersRoundResult()
    {
        List<string> bestPlayerIds = new();
        int bestTime = Int32.MaxValue;
        OnlineWord bestWord = null;
        foreach ((string playerId, BattleRoundPlayerInfo info) in RoundInfo)
        {
            if (Players.ContainsKey(playerId) && Players[playerId].IsPlaying && info.HasTopBeenFound)
            {
                bestTime = Math.Min(bestTime, info.WordFoundTimeMs);
                bestWord = info.Word;
            }
        }

        if (bestTime == Int32.MaxValue || bestWord == null)
        {
            Logger.Log("Battle ERROR: BuildToperPlayersRoundResult | bestTime: " + bestTime + " | bestWord: " + (bestWord == null ? "null" : bestWord.Word));
            return null;
        }

        foreach ((string playerId, BattleRoundPlayerInfo info) in RoundInfo)
        {
            if (!Players.ContainsKey(playerId))
                continue;
            GameRoomPlayer player = Players[playerId];
            if (player.IsPlaying && info.HasTopBeenFound && info.WordFoundTimeMs == bestTime)
                bestPlayerIds.Add(player.PlayerId);
        }

        if (!bestPlayerIds.Any())
        {
            Logger.Log("Battle ERROR: BuildToperPlayersRoundResult | bestPlayerIds empty");
            return null;
        }

        return new BattleRoundResult(bestPlayerIds, bestWord, bestTime, true);
    }

    /// <summary>
    /// True as soon as any playing player's round entry has the top found.
    /// </summary>
    private bool HasTopBeenFound
    {
        get
        {
            bool found = false;
            foreach ((string playerId, BattleRoundPlayerInfo info) in RoundInfo)
            {
                if (Players.ContainsKey(playerId) && Players[playerId].IsPlaying && info.HasTopBeenFound)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }
    }
}
