/*
 * Client side of the battle mode. It turns server messages into round results, per-round points,
 * penalty states and a locally stored game file, and sends the player's own round outcome and
 * penalty events back through the message queue. Round ends arrive as TOP_FOUND_INFO or
 * TOP_NOT_FOUND_INFO for the current round. Each one records a BattleRoundResult and then calls
 * RoundEndedMessageReceived. Points for that round arrive later with the next-round or game-ended
 * payload. Penalties are measured locally from StartPenaltyTime and relayed to spectators as
 * TRIGGER_PENALTY.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using Microsoft.Maui.Graphics;
using TalreLia.battle;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.connection.clientserver;

public class BattleClient : BaseClient<BattleSettings, BattleSettingsPayload, JoinBattleRoomPayload, DuplicateTimeSettings,
    BattleSpecPlayerInfo, BestTimedWordPayload,
    BattleRoundResult, BattleTimeSettingsPayload, GoToNextBattleRoundPayload, StartGamePayload,
    BattleSpecPlayersInfoPayload, BattleGameSettingsPayload> {
    
    /// <summary>
    /// Counts the invalid words already forgiven in this game. Once it reaches the authorized
    /// number, it stops growing and every later invalid word starts a timed penalty.
    /// </summary>
    public int PenaltiesNumber { get; private set; }

    /// <summary>
    /// Tick time in milliseconds at which the current penalty began. A value of 0 means no penalty,
    /// which is why IsPenalized tests it before computing the time left.
    /// </summary>
    private long StartPenaltyTime { get; set; }
    
    /// <summary>
    /// Maps a round number to the points earned in that round, keyed by player id or team id.
    /// Rounds are numbered from 1.
    /// </summary>
    public ConcurrentDictionary<int, Dictionary<string, float>> RoundsPoints { get; }
    
    public bool IsServerGeneratingNewGame { get; private set; }
    
    private String? CurrentGameFilePath { get; set; }

    public bool HasGameBeenGenerated => this.CurrentGameFilePath != null;

    /// <summary>
    /// Reads and loads the stored game file again on every access. It returns null while no game
    /// has been stored.
    /// </summary>
    public DrivenGame? GetDrivenGameToPlay {
        get {
            if (! this.HasGameBeenGenerated)
                return null;
            return FileTool.LoadDrivenGame(this.CurrentGameFilePath!, false, true);
        }
    }

    /// <summary>
    /// The winning found time of the current round for an active player. It is set when the top is
    /// found and zeroed by ResetGameState.
    /// </summary>
    public int RoundLimitTimeMs { get; private set; }

    public BattleClient(string clientId) : base(clientId, new BattlePayloadHelper()) {
        this.RoundsPoints = new ConcurrentDictionary<int, Dictionary<string, float>>();
        this.PenaltiesNumber = 0;
        this.ResetPlayerTime();
    }

    protected override GameSettings DefaultGameSettings => GameSettings.DefaultBattleValue;

    protected override DuplicateTimeSettings DefaultTimeSettings => DuplicateTimeSettings.DefaultBattleValue;

    public override string OnlineMode => BattleConnector.OnlineMode;

    /// <summary>
    /// A null result lets the player enter a word. A non-null result is the message shown while a
    /// penalty is running.
    /// </summary>
    public override string? CanEnterWord {
        get {
            if (! this.IsPenalized)
                return null;

            return "Attendez la fin de votre pénalité pour entrer un mot";
        }
    }

    /// <summary>
    /// Adds the player's points over every recorded round, counting 0 for rounds where the id has
    /// no entry.
    /// </summary>
    public override float GetScore(string playerId, int untilRoundNum = -1) {
        var score = 0f;
        foreach (var roundPoints in this.RoundsPoints.Values)
            score += roundPoints.ContainsKey(playerId) ? roundPoints[playerId] : 0;
        return score;
    }

    /// <summary>
    /// Looks up the team id in the same per-round dictionaries that hold player points.
    /// </summary>
    public override float GetTeamScore(string teamId) {
        var teamScore = 0f;
        foreach (var roundPoints in this.RoundsPoints.Values)
            teamScore += roundPoints.ContainsKey(teamId) ? roundPoints[teamId] : 0;
        return teamScore;
    }

    protected override void MessageReceived(Socket srcSocket, Message message) {
        switch (message.MessageType) {
            case MessageType.GAME_DATA:
                this.GameRetrieved(message);
                break;

            // Someone found the top word. Locks are taken in the order GameRoomPlayers, then
            // GameStateChangeLock, then RoundsResults, and the not-found branch below uses the
            // same order.
            case MessageType.TOP_FOUND_INFO:
                if (message.Payload is not WordFoundInfoPayload topFoundInfoPayload)
                    throw new Exception("Bad TopFoundInfoPayload");

                lock (this.GameRoomPlayers) {
                    lock (this.GameStateChangeLock) {
                        // A message for any other round is rejected with an exception instead of
                        // being ignored.
                        if (topFoundInfoPayload.RoundNum == this.CurrentPlayedRoundNum) {
                            var currentTimeMs = topFoundInfoPayload.FoundTimeMs;

                            // Only spectators or waiting players keep per-player views, so only
                            // they copy the winning word into each best player's info and clear
                            // what that player was typing.
                            if (this.IsSpectatingOrWaitingForNewGame) {
                                var bestPlayers = topFoundInfoPayload.BestPlayers;

                                foreach (var bestPlayer in bestPlayers) {
                                    this.UpdateSpecBestWord(bestPlayer, topFoundInfoPayload.Word, currentTimeMs);
                                    this.ResetSpecCurrentWord(bestPlayer);
                                }
                            }

                            var roundResult = new BattleRoundResult(topFoundInfoPayload.BestPlayers, topFoundInfoPayload.Word,
                                    currentTimeMs, true);

                            lock (this.RoundsResults) {
                                // PlayedRoundNum was not incremented yet !
                                if (! this.RoundsResults.ContainsKey(topFoundInfoPayload.RoundNum)) {
                                    if (! this.RoundsResults.TryAdd(this.CurrentPlayedRoundNum, roundResult))
                                        throw new Exception("Round result was not added in RoundsResults");
                                } else
                                    this.RoundsResults[this.CurrentPlayedRoundNum] = roundResult;

                                // An active player keeps the winning time as the round's limit
                                // time.
                                if (! this.IsSpectatingOrWaitingForNewGame)
                                    this.RoundLimitTimeMs = currentTimeMs;

                                foreach (var id in topFoundInfoPayload.BestPlayers) {
                                    if (! this.GameRoomPlayers.ContainsKey(id))
                                        throw new Exception("GamePlayers should contain toper's ID");
                                }

                                // Called only after the result is stored and every best player id
                                // has been confirmed to be in the room.
                                this.RoundEndedMessageReceived();
                            }
                        } else
                            throw new Exception("Bad RoundNum");
                    }
                }

                break;
            // Nobody found the top word. Unlike the found case, a second result for the same round
            // throws instead of overwriting.
            case MessageType.TOP_NOT_FOUND_INFO:
                if (message.Payload is not WordFoundInfoPayload topNotFoundInfoPayload)
                    throw new Exception("Bad RoundNumPayload");

                lock (this.GameRoomPlayers) {
                    lock (this.GameStateChangeLock) {
                        if (topNotFoundInfoPayload.RoundNum == this.CurrentPlayedRoundNum) {
                            var roundResult = new BattleRoundResult(topNotFoundInfoPayload.BestPlayers,
                                topNotFoundInfoPayload.Word, topNotFoundInfoPayload.FoundTimeMs, false);

                            lock (this.RoundsResults) {
                                if (! this.RoundsResults.ContainsKey(topNotFoundInfoPayload.RoundNum)) {
                                    if (! this.RoundsResults.TryAdd(this.CurrentPlayedRoundNum, roundResult))
                                        throw new Exception("Round result was not added in RoundsResults");
                                } else
                                    throw new Exception("Round result has been registered yet for round " + this.CurrentPlayedRoundNum);

                                foreach (var id in topNotFoundInfoPayload.BestPlayers) {
                                    if (! this.GameRoomPlayers.ContainsKey(id))
                                        throw new Exception("GamePlayers should contain best player's ID");
                                }

                                this.RoundEndedMessageReceived();
                            }
                        } else
                            throw new Exception("Bad RoundNum");
                    }
                }

                break;
            // Another player's penalty, relayed for spectating. The penalty duration comes from
            // Settings, which must be set by now.
            case MessageType.SPEC_PENALTY_TRIGGERED:
                if (message.Payload is not PenaltyTriggeredPayload specPenaltyTriggeredPayload)
                    throw new Exception("Bad PenaltyStatePayload");
                if (specPenaltyTriggeredPayload.RoundNum == this.CurrentPlayedRoundNum) {
                    lock (this.SpecLock) {
                        BattlePenaltyState penaltyState = BattlePenaltyState.BuildFromPenaltyTransferState(
                            specPenaltyTriggeredPayload.PenaltyTransferState,
                            this.Settings!.InvalidWordSecPenaltyAmount);
                        // The UI update runs inside SpecLock, after the penalty state has been
                        // merged.
                        this.UpdateSpecPenalties(specPenaltyTriggeredPayload.PlayerId, penaltyState);
                        this.SpecPenaltyTriggeredMessageReceivedUiUpdate(specPenaltyTriggeredPayload.PlayerId);
                    }
                } else
                    throw new Exception("Bad RoundNum");

                break;
            default:
                base.MessageReceived(srcSocket, message);
                break;
        }
    }

    protected override void RoomJoined(JoinBattleRoomPayload joinRoomPayload) {
        base.RoomJoined(joinRoomPayload);

        this.PlayerEnteredInGameRoomUiUpdate(this.GameRoomName!);
    }

    /// <summary>
    /// Ended-game messages matter only if the local player has already ended the game or is
    /// spectating or waiting. The local player must be in GameRoomPlayers.
    /// </summary>
    protected override bool ShouldAnalyzeEndedGameMessage => this.GameRoomPlayers![this.PlayerId].HasEndedGame ||
                                                             this.GameRoomPlayers[this.PlayerId]
                                                                 .IsSpectatingOrWaitingForNewGame;

    /// <summary>
    /// Leaving the room also deletes any stored game file.
    /// </summary>
    protected override void RoomLeft() {
        base.RoomLeft();
        this.TryRemoveCurrentGame(">RoomLeft");
    }

    /// <summary>
    /// The payload carries the next round's number, so the points belong to the round just
    /// finished. For example, RoundNum 4 stores points under 3. Receiving the same round's points
    /// twice throws.
    /// </summary>
    protected override void GameEndedReceived(GoToNextBattleRoundPayload gameEndedPayload) {
        lock (this.RoundsPoints) {
            if (! this.RoundsPoints.TryAdd(gameEndedPayload.RoundNum - 1, gameEndedPayload.RoundPoints))
                throw new Exception("Round points were not added to RoundsPoints");
        }

        base.GameEndedReceived(gameEndedPayload);
    }

    /// <summary>
    /// Uses the same RoundNum - 1 rule as GameEndedReceived. Both handlers throw if that round's
    /// points were already stored.
    /// </summary>
    protected override void GoToNextRoundReceived(GoToNextBattleRoundPayload goToNextBattleRoundPayload) {
        lock (this.RoundsPoints) {
            if (! this.RoundsPoints.TryAdd(goToNextBattleRoundPayload.RoundNum - 1, goToNextBattleRoundPayload.RoundPoints))
                throw new Exception("Round points were not added to RoundsPoints");
        }

        base.GoToNextRoundReceived(goToNextBattleRoundPayload);
    }

    public void SendRequestGameMessage() {
        var message = new Message(MessageType.PLAYER_REQUEST_GAME, this.PlayerId,
            GameRoomIdPayload.Build(this.GameRoomId!));
        this.AddMessageToQueue(message);
    }

    public void AskServerGenerateGame() {
        var message = new Message(MessageType.GENERATE_NEW_GAME, this.PlayerId,
            GameRoomIdPayload.Build(this.GameRoomId!));
        this.AddMessageToQueue(message);
    }

    /// <summary>
    /// Spectating or waiting players never report a top. An active player sends the word, the
    /// current round and the time it was found.
    /// </summary>
    public void PlayerFoundTop(NewWord word, int foundTimeMs) {
        if (this.IsSpectatingOrWaitingForNewGame)
            return;

        AssertTool.AssertNotNull(word);

        var onlineWord = OnlineWord.BuildFromWord(word);

        var topFoundMessage = new Message(MessageType.TOP_FOUND, this.PlayerId,
            new WordFoundPayload(this.GameRoomId!, this.CurrentPlayedRoundNum, onlineWord, foundTimeMs));
        this.AddMessageToQueue(topFoundMessage);
    }

    /// <summary>
    /// The word may be null, and the null is then sent as is.
    /// </summary>
    public void TrySendPlayerDidntFindTop(NewWord? word, int foundTimeMs) {
        if (this.IsSpectatingOrWaitingForNewGame)
            return;

        OnlineWord? onlineWord = word != null ? OnlineWord.BuildFromWord(word) : null;

        var topFoundMessage = new Message(MessageType.TOP_NOT_FOUND, this.PlayerId,
            new WordFoundPayload(this.GameRoomId!, this.CurrentPlayedRoundNum, onlineWord, foundTimeMs));
        this.AddMessageToQueue(topFoundMessage);
    }

    /// <summary>
    /// A fresh room state starts by discarding any game file left from before, then takes the
    /// settings and time settings from the join payload.
    /// </summary>
    protected override void HandleJoinRoomPayload(JoinBattleRoomPayload joinRoomPayload) {
        this.TryRemoveCurrentGame(">HandleJoinRoomPayload");

        this.Settings = joinRoomPayload.BattleSettings;
        this.TimeSettings = joinRoomPayload.TimeSettings;

        // Rebuilds the round start time from the time left. For example, with RoundTime 60 s and
        // 45000 ms left, 15000 ms have elapsed, so the start is now minus 15000. The value is null
        // when the payload has no time left.
        var roundLeftTimeMs =
            joinRoomPayload.RoundLeftTimeMs == null ? (long?) null :
            TimeUtils.CurrentTickTimeMillis() - ((this.TimeSettings.RoundTime * 1000) - joinRoomPayload.RoundLeftTimeMs);
        this.StartRoundTimeMs = roundLeftTimeMs;

        this.IsServerGeneratingNewGame = joinRoomPayload.ServerGeneratingNewGame;

        // The payload list is 0-based and rounds are 1-based, so element i - 1 becomes round i. A
        // duplicate key throws.
        lock (this.RoundsPoints) {
            this.RoundsPoints.Clear();
            if (joinRoomPayload.RoundsPoints != null) {
                for (var i = 1; i <= joinRoomPayload.RoundsPoints.Count; i++) {
                    if (! this.RoundsPoints.TryAdd(i, joinRoomPayload.RoundsPoints[i - 1]))
                        throw new Exception("RoundPoints was not added to RoundsPoints");
                }
            }
        }
        
        // Settings, time and points are filled in before the base handling runs.
        base.HandleJoinRoomPayload(joinRoomPayload);
    }

    /// <summary>
    /// Counts the recorded rounds whose result says the top was not found.
    /// </summary>
    public int GetTopsNotFoundNumber() {
        var topsNotFoundNumber = 0;

        foreach (var roundResult in this.RoundsResults.Values) {
            if (! roundResult.HasTopBeenFound)
                topsNotFoundNumber++;
        }

        return topsNotFoundNumber;
    }

    /// <summary>
    /// Returns null when the round has no result, which is logged as an error, or when the top was
    /// not found. Otherwise it returns one colour per best player, in the order of BestPlayerIds.
    /// </summary>
    public List<Color?>? GetToperColors(int roundNum) {
        List<Color?>? toperColors = null;

        if (! this.RoundsResults.ContainsKey(roundNum))
            Logger.Log(this.OnlineMode + " ERROR | " +
                             "[GetToperColors] RoundResults should contain key '" + roundNum + "'");
        else if (this.RoundsResults[roundNum].HasTopBeenFound) {
            toperColors = new List<Color?>();
            foreach (var topPlayerId in this.RoundsResults[roundNum].BestPlayerIds) {
                AssertTool.AssertNotNull(topPlayerId);
                toperColors.Add(this.GetPlayerColor(topPlayerId));
            }
        }

        return toperColors;
    }

    /// <summary>
    /// After the base handling, copies each transferred player's penalty, when one exists, and best
    /// word into the spectator view.
    /// </summary>
    protected override void AcceptSpectate(BattleSpecPlayersInfoPayload acceptSpectatePayload) {
        base.AcceptSpectate(acceptSpectatePayload);

        lock (this.SpecPlayersInfo) {
            foreach (var entry in acceptSpectatePayload.SpecPlayersInfoTransfer!) {
                if (entry.Value.PenaltyTransferState != null)
                    this.UpdateSpecPenalties(entry.Key,
                        BattlePenaltyState.BuildFromPenaltyTransferState(entry.Value.PenaltyTransferState!,
                            this.Settings!.InvalidWordSecPenaltyAmount));

                this.UpdateSpecBestWord(entry.Key, entry.Value.BestWord, entry.Value.BestWordFoundTimeMs);
            }
        }
    }
    
    /// <summary>
    /// Creates the player's spectator entry if it is missing, then overwrites its best word and
    /// time, including with null values.
    /// </summary>
    private void UpdateSpecBestWord(string playerId, OnlineWord? bestWord, int? bestWordFoundTimeMs) {
        var specPlayerInfo = this.TryGetAddSpecPlayerInfo(playerId);
        specPlayerInfo.BestWord = bestWord;
        specPlayerInfo.BestWordFoundTimeMs = bestWordFoundTimeMs;
    }

    protected override void PlayersStateUpdated(SpectateUpdateType spectateUpdateType) {
        base.PlayersStateUpdated(spectateUpdateType);

        if (spectateUpdateType == SpectateUpdateType.SWITCH_TO_SPECTATOR ||
            spectateUpdateType == SpectateUpdateType.SWITCH_TO_WAITING_FOR_NEW_GAME)
            // Hide timer
            this.ResetPlayerTime();
    }

    /// <summary>
    /// The current penalty is cleared before the base reset runs.
    /// </summary>
    protected override void ResetSpecPlayerInfo(BattleSpecPlayerInfo specPlayerInfo, bool forNewRound = false) {
        specPlayerInfo.ResetCurrentPenalty();
        base.ResetSpecPlayerInfo(specPlayerInfo, forNewRound);
    }

    /// <summary>
    /// The base update runs first, then the time of the word is added from the timed payload.
    /// </summary>
    protected override void UpdateSpecPlayerInfo(BattleSpecPlayerInfo specPlayerInfo, BestTimedWordPayload payload) {
        base.UpdateSpecPlayerInfo(specPlayerInfo, payload);
        specPlayerInfo.BestWordFoundTimeMs = payload.TimeMs;
    }

    protected override BattleSpecPlayerInfo CreateSpecPlayerInfo(string playerId) {
        return new BattleSpecPlayerInfo(playerId);
    }

    /// <summary>
    /// Zeroes the round limit time before the base resets the rest of the game state for the new
    /// round.
    /// </summary>
    protected override void ResetGameState(int roundNum, long? startRoundTimeMs = null!) {
        this.RoundLimitTimeMs = 0;
        base.ResetGameState(roundNum, startRoundTimeMs);
    }

    /// <summary>
    /// A null transfer clears all spectator info. Otherwise entries are merged the same way as in
    /// AcceptSpectate.
    /// </summary>
    protected override void JoinRoomHandleSpecInfo(JoinBattleRoomPayload joinBattleRoomPayload) {
        lock (this.SpecPlayersInfo) {
            if (joinBattleRoomPayload.SpecPlayersInfoTransfer != null) {
                foreach (var entry in joinBattleRoomPayload.SpecPlayersInfoTransfer) {
                    if (entry.Value.PenaltyTransferState != null)
                        this.UpdateSpecPenalties(entry.Key, BattlePenaltyState.BuildFromPenaltyTransferState(
                            entry.Value.PenaltyTransferState!, this.Settings!.InvalidWordSecPenaltyAmount));

                    this.UpdateSpecBestWord(entry.Key, entry.Value.BestWord,
                        entry.Value.BestWordFoundTimeMs);
                }
            } else
                this.SpecPlayersInfo.Clear();
        }
    }

    /// <summary>
    /// Indexes the dictionary directly, so the player must have an entry.
    /// </summary>
    protected override void ResetAndRemoveSpecPlayerInfo(string playerId) {
        this.SpecPlayersInfo[playerId].ResetCurrentPenalty();
        base.ResetAndRemoveSpecPlayerInfo(playerId);
    }

    /// <summary>
    /// The first state received is stored as is. Later states are applied onto the existing one.
    /// </summary>
    private void UpdateSpecPenalties(string playerId, BattlePenaltyState penaltyState) {
        var specPlayerInfo = this.TryGetAddSpecPlayerInfo(playerId);

        if (specPlayerInfo.PenaltyState == null)
            specPlayerInfo.PenaltyState = penaltyState;
        else
            specPlayerInfo.PenaltyState.Apply(penaltyState);
    }

    /// <summary>
    /// The flag stays true until HandleRetrievedGame clears it.
    /// </summary>
    protected override void NewGameStarting() {
        this.IsServerGeneratingNewGame = true;
        base.NewGameStarting();
    }

    /// <summary>
    /// Stores the game, then closes the two waiting dialogs, identified by their keys, on the UI
    /// thread.
    /// </summary>
    protected virtual void GameRetrieved(Message message) {
        if (message.Payload is not GameDataPayload gameDataPayload)
            throw new Exception("Bad GameDataPayload");

        this.HandleRetrievedGame(gameDataPayload);

        PlatformDependant.RunOnUiThread(() =>
            MessagesHandler.BasePage.GameRetrieved(new[] {"dismissable_online_game_progress_dialog", "wait_for_server_game_generation_dialog"}));
    }

    /// <summary>
    /// The storing call returns the file path, or null on failure. The failure is only logged, so
    /// HasGameBeenGenerated stays false, but the generating flag is cleared in both cases.
    /// </summary>
    private void HandleRetrievedGame(GameDataPayload gameDataPayload) {
        this.CurrentGameFilePath = BasePage.FileTool.CipherAndStoreClientBattleGame(gameDataPayload.GameId, gameDataPayload.GameTxtContent);

        if (this.CurrentGameFilePath == null)
            Logger.Log("BATTLE ERROR | Game has not been stored (CurrentGameFilePath is null)");

        this.IsServerGeneratingNewGame = false;
    }

    /// <summary>
    /// Clears the battle-specific totals after the base reset, including the forgiven-penalty
    /// counter.
    /// </summary>
    protected override void ResetGame() {
        base.ResetGame();

        lock (this.RoundsPoints) {
            this.RoundsPoints.Clear();
        }

        this.PenaltiesNumber = 0;
    }

    protected override BattleSettings? GetSettingsFromSettingsPayload(BattleSettingsPayload settingsPayload) {
        return settingsPayload.BattleSettings;
    }

    /// <summary>
    /// When the server marks the game as outdated, a stored file is deleted and the UI is told.
    /// With no stored file, nothing more happens.
    /// </summary>
    protected override void UpdateGameSettings(BattleGameSettingsPayload gameSettingsPayload) {
        this.UpdateGameSettings(gameSettingsPayload.GameSettings, gameSettingsPayload.IsJokerGame, gameSettingsPayload.OdsNum, gameSettingsPayload.VocLevel);

        if (gameSettingsPayload.IsGameOutdated) {
            if (this.CurrentGameFilePath != null) {
                this.RemoveCurrentGame(">UpdateGameSettings");
                this.GameIsOutdatedMessageReceivedUiUpdate();
            }
        }
    }

    /// <summary>
    /// The string is a caller tag written to the log, for example "&gt;RoomLeft".
    /// </summary>
    private void TryRemoveCurrentGame(String stackTrace) {
        if (this.CurrentGameFilePath != null)
            this.RemoveCurrentGame(stackTrace);
    }

    /// <summary>
    /// Requires a stored path. TryRemoveCurrentGame is the guarded entry point.
    /// </summary>
    private void RemoveCurrentGame(String stackTrace) {
        FileTool.TryDeleteFile(this.CurrentGameFilePath!);
        this.CurrentGameFilePath = null;
        Logger.Log("Battle game deleted (" + stackTrace + ")");
    }

    /// <summary>
    /// Active players have their penalty timer cleared before the next round.
    /// </summary>
    public override void PlayerReadyForNextRound() {
        if (! this.IsSpectatingOrWaitingForNewGame)
            this.ResetPlayerTime();

        base.PlayerReadyForNextRound();
    }

    public override void RequestStartNewGame() {
        var message = new Message(MessageType.REQUEST_START_NEW_GAME, this.PlayerId,
            GameRoomIdPayload.Build(this.GameRoomId!));
        this.AddMessageToQueue(message);
    }

    protected override BattleSettings StoredSettings => BattleSettings.StoredBattleSettings;

    public override void LeaveGameRoom() {
        this.ResetPlayerTime();
        base.LeaveGameRoom();
    }

    protected override Payload CreateSettingsPayload(BattleSettings settings) =>
        new BattleSettingsPayload(this.GameRoomId!, settings);

    protected override BattleGameSettingsPayload CreateGameSettingsPayload(GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel) =>
        new BattleGameSettingsPayload(this.GameRoomId!, gameSettings, isJokerGame, odsNum, vocLevel, false);


    protected override BestWordPayload CreateBestWordUpdatePayload(OnlineWord word, int wordFoundTimeMs) {
        return new BestTimedWordPayload(this.GameRoomId!, this.CurrentPlayedRoundNum, word, wordFoundTimeMs,
            this.PlayerId);
    }

    /// <summary>
    /// Builds a new container on each access, in CLASSIC mode. GameSettings and TimeSettings must
    /// already be set.
    /// </summary>
    public TrainingContainer CurrentContainer => new ToppingContainer(
        this.GameSettings!, this.IsJokerGame, this.TimeSettings!, this.OdsNum, this.VocLevel, ToppingMode.CLASSIC, 0);

    protected override Payload CreateCreateRoomPayload(string? roomName, GameSettings gameSettings, bool isJokerGame, DuplicateTimeSettings timeSettings,
        ChronoOptions chronoOptions, int odsNum, VocLevel vocLevel,
        BattleSettings? settings, IEnumerable<OnlinePlayer> playerToInviteIds) {
        return new CreateBattleRoomPayload(roomName, gameSettings, isJokerGame, timeSettings, chronoOptions, odsNum, vocLevel, settings, playerToInviteIds);
    }

    /// <summary>
    /// True once the forgiven invalid words are used up. With AuthorizedInvalidWordsNumber 2, the
    /// first two invalid words raise the counter to 2 and the third starts a penalty.
    /// </summary>
    private bool HasNoPenaltyLeft => this.PenaltiesNumber == this.Settings!.AuthorizedInvalidWordsNumber;

    /// <summary>
    /// Only the time settings are replaced; the base implementation is not called.
    /// </summary>
    protected override void HandleTimeSettingsPayload(BattleTimeSettingsPayload timeSettingsPayload) {
        this.TimeSettings = timeSettingsPayload.TimeSettings;
    }

    /// <summary>
    /// Marks when the penalty began, before the base starts the visible countdown.
    /// </summary>
    protected override void StartPlayerCountdown(string playerId) {
        this.StartPenaltyTime = TimeUtils.CurrentTickTimeMillis();
        base.StartPlayerCountdown(playerId);
    }

    /// <summary>
    /// Zeroing the start time ends any penalty at once. The UI refresh is posted to the UI thread.
    /// </summary>
    protected override void ResetPlayerTime() {
        this.StartPenaltyTime = 0;
        base.ResetPlayerTime();

        PlatformDependant.RunOnUiThread(() =>
            MessagesHandler.BasePage.PlayerCountdownUpdated(this.PlayerId));
    }

    /// <summary>
    /// The running time is the local player's penalty, whatever id is passed in.
    /// </summary>
    protected override bool IsPlayerTimeRunning(string playerId) {
        return this.IsPenalized;
    }

    public bool IsPenalized => this.StartPenaltyTime != 0 && this.GetPenaltyLeftMs() > 0;
    
    /// <summary>
    /// The penalty length minus the time elapsed, floored at 0. For example, a 5 s penalty with
    /// 3200 ms elapsed leaves 1800.
    /// </summary>
    public int GetPenaltyLeftMs() {
        return Math.Max(0, (int) ((this.Settings!.InvalidWordSecPenaltyAmount * 1000) - (TimeUtils.CurrentTickTimeMillis() - this.StartPenaltyTime)));
    }

    /// <summary>
    /// Spectators are told about every invalid word, even one that is forgiven.
    /// </summary>
    public void InvalidWordEntered() {
        this.TrySendSpecPenaltyTriggered();
        
        if (this.HasNoPenaltyLeft) {
            this.StartPlayerCountdown(this.PlayerId);
            MessagesHandler.BasePage.ShowToast(this.Settings!.InvalidWordSecPenaltyAmount + " secondes de pénalité", PlatformTool.IsDesktop, true, false);
        } else
            this.PenaltiesNumber++;
    }

    private void TrySendSpecPenaltyTriggered()
    {
        if (this.IsSpectatingOrWaitingForNewGame)
            return;
        
        var bestTimedWord = new Message(MessageType.TRIGGER_PENALTY, this.PlayerId,
            new RoundNumPayload(this.GameRoomId!, this.CurrentPlayedRoundNum));
        this.AddMessageToQueue(bestTimedWord);
    }

    /// <summary>
    /// Returns 0 unless a game is in progress. A round whose top was found counts its found time,
    /// and any other round counts the full round time. The current round is added in full until it
    /// has a result. For example, with 60 s rounds, round 1 found at 12000 and round 2 not found, a
    /// running round 3 gives 132000.
    /// </summary>
    public int GetCumulTimeMs(int untilRoundNum = int.MaxValue) {
        var cumulTime = 0;

        if (this.IsGameInProgress) {
            foreach (var entry in this.RoundsResults) {
                if (entry.Key <= untilRoundNum)
                    cumulTime += entry.Value.HasTopBeenFound ? entry.Value.TimeMs : this.TimeSettings!.RoundTime * 1000;
            }

            if (untilRoundNum >= this.CurrentPlayedRoundNum && ! this.RoundsResults.ContainsKey(this.CurrentPlayedRoundNum))
                cumulTime += this.TimeSettings!.RoundTime * 1000;
        }

        return cumulTime;
    }

    protected virtual void GameIsOutdatedMessageReceivedUiUpdate() {
        PlatformDependant.RunOnUiThread(() => MessagesHandler.BasePage.BattleGameIsOutdatedRetrieved());
    }

    /// <summary>
    /// Returns null for a round whose points have not arrived yet.
    /// </summary>
    public override Dictionary<string, float>? GetRoundPoints(int roundNum) {
        return !this.RoundsPoints.ContainsKey(roundNum) ? null : this.RoundsPoints[roundNum];
    }

    /// <summary>
    /// Battle mode gives board squares no player colour.
    /// </summary>
    public override Color? GetSquareTileColor(int lineIndex, int colIndex) {
        return null;
    }

    public override bool CanDisplayNewTchatMessage(string senderId) {
        return true;
    }

    protected override Payload CreateTimeSettingsPayload(DuplicateTimeSettings timeSettings, ChronoOptions chronoOptions) {
        return new BattleTimeSettingsPayload(this.GameRoomId!, timeSettings, chronoOptions);
    }

    public BattleSpecPlayerInfo? GetBattleSpecPlayerInfo(string playerId) {
        return (BattleSpecPlayerInfo?) this.GetSpecPlayerInfo(playerId);
    }

    /// <summary>
    /// Spectated players are laid out by name.
    /// </summary>
    public override IComparer<OnlinePlayer> BuildSpectateLayoutPlayersComparer() {
        return new OnlinePlayerSortComparer();
    }

    /// <summary>
    /// Asserts that neither player is null, then compares CompleteName ordinally, so the comparison
    /// is case-sensitive and does not depend on culture.
    /// </summary>
    private class OnlinePlayerSortComparer : IComparer<OnlinePlayer> {
        public int Compare(OnlinePlayer? player1, OnlinePlayer? player2) {
            AssertTool.AssertNotNull(player1);
            AssertTool.AssertNotNull(player2);
            return string.Compare(player1.CompleteName, player2.CompleteName, StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// Negating the comparison sorts by score from highest to lowest. For example, 30 against 12
    /// gives a negative result, so 30 comes first.
    /// </summary>
    public class ScoresComparer : IComparer<Pair<string, float>> {
        public int Compare(Pair<string, float> s1, Pair<string, float> s2) {
            return -s1.second.CompareTo(s2.second);
        }
    }
}
