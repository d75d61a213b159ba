/*
 * Runs the server side of a two-player battle room: starting and restarting games, catching up
 * late joiners and spectators, recording penalty and top-word reports, and moving rounds forward.
 * A new game goes from TryRequestStartNewGame to GenerateNewGame, then to the EndGenerateGame
 * callback, then to SendGameStartMessage, which sends grid data and the first round. During a
 * round, TriggerPenalty, TopFound and TopNotFound set each player's HasBeenSentRoundEndInfo flag.
 * TryForceTriggerNextRound advances to GoToNextRoundOrEndGame only once every online, normally
 * behaving player carries that flag. GoToNextRoundOrEndGame feeds TopNotFound back in for players
 * who never answered, with ForcingRoundEnd set so that call cannot re-enter the advance.
 */
using TalreLia.battle;
using TalreLia.connection.discovery.message;
using TalreLia.game;
using TalreLia.utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using TalreLia.controller;
using TalreLia.util;

namespace TalreLia.connection.clientserver;

public class BattleGameRoom : GameRoom<BattleSettings, DuplicateTimeSettings, BattleRoundPlayerInfo, 
    BattleRoundResult, BattleSpecPlayerInfo, BestTimedWordPayload, BattleGameSettingsPayload>
{
    /// <summary>
    /// Set in GenerateNewGame and cleared in EndGenerateGame. While it is true,
    /// TryRequestStartNewGame neither updates play state nor starts a second generation, and it
    /// answers with the opening code instead.
    /// </summary>
    private bool GeneratingNewGame { get; set; }
    /// <summary>
    /// Holds the grids, word lists and call frequencies that every send method in this class reads;
    /// nothing in this class assigns it.
    /// </summary>
    private GameGenerator.Game CurrentGame { get; set; }
    /// <summary>
    /// True only inside the try/finally of GoToNextRoundOrEndGame, so the TopNotFound calls made
    /// there skip TryForceTriggerNextRound.
    /// </summary>
    private bool ForcingRoundEnd { get; set; }
    
    /// <summary>
    /// Left empty: battle spectator info is not changed from a best-timed-word payload.
    /// </summary>
    protected override void UpdateSpecPlayerInfo(BattleSpecPlayerInfo specPlayerInfo,
        BestTimedWordPayload payload)
    {
    }
    
    /// <summary>
    /// Before the game starts, the call is a start request. After it starts, the room creator gets
    /// first-round info plus both grids with their word list, and any other player gets a catch-up
    /// snapshot plus both grids without words.
    /// </summary>
    public void PlayerRequestGame(IServer server, string playerId)
    {
        if (!PlayState.HasGameStarted)
        {
            TryRequestStartNewGame(server, playerId);
            return;
        }
        
        // The indexer throws KeyNotFoundException for an id not in the room, so callers must pass
        // a joined player.
        var playerState = PlayerIdToPlayerState[playerId];
        
        if (IsAdmin(playerId))
        {
            Debug.WriteLine($"Player {playerId} is an ADMIN, sending message");
            // The timer is used only when every player's PreviousRoundId equals the round id of
            // the player with the turn, and CanStartTimer allows it.
            var useTimer = PlayerStates.All(player => player.PreviousRoundId == CurrentPlayerWithTurn.RoundId) &&
                           CanStartTimer;
            SendGameStartFirstRoundInfo(server, playerId, useTimer:useTimer);
            SendMatchingSpecsOnly(server, playerState, CurrentGame.Grille1, CurrentGame.Words);
            SendMatchingSpecsOnly(server, playerState, CurrentGame.Grille2, CurrentGame.Words);
            if (!CanStartTimer)
                return;
            // Picks the players already in the current round. With two players and one match, the
            // length is 1, which is at most 1, so the timer starts for that player. With both
            // matching, 2 is not below 2, so no timer starts here. With three players and two
            // matching, it starts for those two minus the turn player.
            var allPlayerStates = PlayerStates.Where(player => player.PreviousRoundId == CurrentPlayerWithTurn.RoundId).ToArray();
            if (allPlayerStates.Length <= 1)
                StartTimer(server, allPlayerStates);
            else if (allPlayerStates.Length < PlayerStates.Count)
                StartTimer(server, allPlayerStates.Where(player => player != CurrentPlayerWithTurn).ToArray());
        }
        else
        {
            // Non-admin path: rebuilds the game view from spectator info instead of resending
            // first-round info.
            NotFirstPlayerAddedToRoom(server, playerId);
            // No word list is passed here, unlike the admin branch.
            SendMatchingSpecsOnly(server, playerState, CurrentGame.Grille1);
            SendMatchingSpecsOnly(server, playerState, CurrentGame.Grille2);
        }
    }

    /// <summary>
    /// Catches up a joining player from the shared spectator info. It sends a GameStartPayload with
    /// the remaining seconds, round length, points to end, both grids and both joker flags, then a
    /// SendBestWordPayload with the best word and the grey words already found.
    /// </summary>
    protected override void NotFirstPlayerAddedToRoom(IServer server, string playerId)
    {
        var playerState = PlayerIdToPlayerState[playerId];
        var specInfo = GetSpecPlayerInfo();
        // Duplicates are removed once, before both projections, so the word array and the time
        // array stay index-aligned.
        var greyWords = specInfo.GreyWords.Distinct().ToArray();

        var greyWordsArray = greyWords.Select(onlineWord => onlineWord.Word).ToArray();
        // A word found 2.5 s after the start gives 2500; the cast drops any fractional
        // millisecond.
        var foundTimes = greyWords.Select(onlineWord => (int)onlineWord.DurationSinceStart.TotalMilliseconds).ToArray();

        var newGamePointsToEnd =
            WordNumberToPointNumberHelper.GetPointsToEnd(GameSettings.CurrentDifficultyLevel,
            CurrentGame, greyWordsArray, specInfo.IsJoker2, specInfo.IsJoker1);

        // Truncates toward zero: 12.9 s remaining is sent as 12.
        var seconds = (int)TimerRemainingTime.TotalSeconds;
        BroadcastNewMessageToSpecificPlayer(playerState, new GameStartPayload(
            seconds,
            GameSettings.BattleRoundDurationSeconds,
            newGamePointsToEnd,
            CurrentGame.Grille1,
            CurrentGame.Grille2,
            specInfo.IsJoker1,
            specInfo.IsJoker2));
        
        // When no best word is known yet, the payload carries an empty word and a time of 0.
        BroadcastNewMessageToSpecificPlayer(playerState, new SendBestWordPayload(
            specInfo.BestWord == null ? "" : specInfo.BestWord.Word, 
            specInfo.BestWord == null ? 0 : (int)specInfo.BestWord.DurationSinceStart.TotalMilliseconds,
            greyWordsArray,
            foundTimes)); 
    }
    
    /// <summary>
    /// Sends the room settings JSON together with the creator's timer button texts, colour and
    /// joker flags. WhenSent chains SendGameStartFirstRoundInfoThenSetStates after the send, so the
    /// joiner receives settings before round info.
    /// </summary>
    protected override void SendJoinRoomSuccessMessage(string playerId, IServer server, PlayerState playerState, bool isFirstPlayer)
    {
        var jsonSettings = GameSettings.ConvertToJson();
                                
        var creatorRoundPlayerInfo = PlayerStates[CreatorOfRoomIndex].RoundPlayerInfo;
        var creatorSpecPlayerInfo = GetSpecPlayerInfo();
        // Notify new player of existing game settings 
                        
        server.SendMessage(playerId, new StartJoinGetSettingsPayload(
                IsRoomFull,
                isFirstPlayer, 
                RoomId,
                jsonSettings,
                GameSettings is TimeGameSettings ? SelectedTimerType : null,
                creatorRoundPlayerInfo.TimerButtonMainText,
                creatorRoundPlayerInfo.TimerButtonSubText,
                creatorRoundPlayerInfo.TimerButtonFaceColor,
                creatorSpecPlayerInfo.IsJoker2,
                creatorSpecPlayerInfo.IsJoker1))
            .WhenSent(() => SendGameStartFirstRoundInfoThenSetStates(server, playerId));
    }
    
    /// <summary>
    /// Gives a spectator both players' totals, names and labels, then the grid data.
    /// </summary>
    protected override void SendStartSpectateMessage(IServer server, string playerId)
    {
        server.SendMessage(playerId, new SpecStartPayload(
                GameSettings.ConvertToJson(),
                CurrentPlayerWithTurn.RoundPlayerInfo.TotalPointCount,
                CurrentPlayerOnBottom.RoundPlayerInfo.TotalPointCount,
                CurrentPlayerWithTurn.RoundPlayerInfo.PlayerPseudo,
                CurrentPlayerWithTurn.RoundPlayerInfo.PlayerOrVisitorText,
                CurrentPlayerOnBottom.RoundPlayerInfo.PlayerPseudo,
                CurrentPlayerWithTurn.RoundPlayerInfo.ButtonText,
                WasLivingRoom)
        {
            PreferSenderMatchingThreadId = true
        });
        // Calls SendGameData directly, so spectators get grid data at every vocabulary level,
        // unlike the TrySendGameData gate.
        SendGameData(server, [playerId]);
    }
    
    /// <summary>
    /// Ignored when TriggerPenaltyAllowed rejects the round, when the player already has a penalty
    /// state, or when the top word was found this round. Otherwise it arms the penalty, marks the
    /// player as having round-end info, and notifies the other players.
    /// </summary>
    public void TriggerPenalty(IServer server, string playerId, int roundNum)
    {
        if (TriggerPenaltyAllowed(roundNum) == false)
            return;
        
        var state = PlayerIdToPlayerState[playerId];
        var roundInfo = state.RoundPlayerInfo;
        var specInfo = GetSpecPlayerInfo();

        if (roundInfo.PenaltyState != BattlePenaltyState.None)
            return;

        if (specInfo.HasTopBeenFoundThisRound)
            return;
        
        // Fills the best word lazily, so a later TopNotFound comparison has something to match.
        if (specInfo.BestWord == null)
            specInfo.BestWord = Game.GetBestWord();
        
        roundInfo.PenaltyState = BattlePenaltyState.CanTrigger;
        // Text shown to players with the penalty; it is sent as is.
        roundInfo.PenaltyText = "Trop lent";
        state.HasBeenSentRoundEndInfo = true;
        TryBroadcastPenaltyTriggered(server, playerId, BattlePenaltyState.CanTrigger);
    }
    
    /// <summary>
    /// Uses CurrentFullPlayerRoundEndMessages as a per-player gate. If the player has no entry, the
    /// others are told at once. If the entry is true, they are told. If the entry is false, it only
    /// flips to true and nothing is broadcast in this call.
    /// </summary>
    private void TryBroadcastPenaltyTriggered(IServer server, string playerId, BattlePenaltyState penaltyState)
    {
        var playerState = PlayerIdToPlayerState[playerId];
       if (CurrentFullPlayerRoundEndMessages.TryGetValue(playerState, out var isBroadcasted))
        {
            if (isBroadcasted)
                BroadcastNewMessageToExceptSender(playerId, new PenaltyTriggeredPayload(playerId, penaltyState));
            else
                CurrentFullPlayerRoundEndMessages[playerState] = true;
        }
        else
        {
            BroadcastNewMessageToExceptSender(playerId, new PenaltyTriggeredPayload(playerId, penaltyState));
        }
    }
    
    /// <summary>
    /// Handles a player whose round ended without the top word. It is ignored once the penalty was
    /// Sent. For a current round it marks round-end info and fills BestWord. A submitted word equal
    /// to the best word is rerouted to TopFound; otherwise the penalty resets and the round may
    /// advance.
    /// </summary>
    public void TopNotFound(IServer server, string playerId, int roundNum, OnlineWord word, int foundTimeMs)
    {
        var state = PlayerIdToPlayerState[playerId];
        var roundInfo = state.RoundPlayerInfo;
        var specInfo = GetSpecPlayerInfo();
        
        if (roundInfo.PenaltyState == BattlePenaltyState.Sent)
            return;

        if(!IsOldRound(state))
        {
            state.HasBeenSentRoundEndInfo = true;
            if (specInfo.BestWord == null)
                specInfo.BestWord = Game.GetBestWord();
        }

        // Matches on the Word string. A null word, as passed by GoToNextRoundOrEndGame, always
        // takes the else branch.
        if (word != null && specInfo.BestWord != null && 
            word.Word == specInfo.BestWord.Word)
        {
            TopFound(server, playerId, roundNum, word, foundTimeMs);
        }
        else
        {
            // roundInfo.PenaltyState will be sent the next time player sends a word
            roundInfo.PenaltyState = BattlePenaltyState.None;
            // Only a player whose turn has ended triggers the check, and never while
            // GoToNextRoundOrEndGame is already forcing the end.
            if (state.HasEnded && !ForcingRoundEnd)
                TryForceTriggerNextRound(server);
        }
    }
    
    /// <summary>
    /// Ignores offline players and those flagged AbnormalLeaveOrFirstRoundNoAnswer. All() on an
    /// empty set is true, so a room with no such players advances immediately.
    /// </summary>
    protected override void TryForceTriggerNextRound(IServer server, int roundTimeMs = 0, bool forfeited = false)
    {
        var allGoodPlayerStates = PlayerStates.Where(
            player => player.WasOnline && !player.AbnormalLeaveOrFirstRoundNoAnswer).ToArray();
        if (allGoodPlayerStates.All(player => player.HasBeenSentRoundEndInfo))
        {
            GoToNextRoundOrEndGame(server, CurrentPlayerWithTurnIndex);
        }
    }

    /// <summary>
    /// Passes the joker flag, the numeric option and the vocabulary level through to the settings
    /// object.
    /// </summary>
    protected override void UpdateGameSettings(GameSettings gameSettings, bool isJokerGame, int odsNum,
        VocLevel vocLevel)
    {
        gameSettings.UpdateValues(isJokerGame, odsNum, vocLevel);
    }

    /// <summary>
    /// Ignored once the penalty was Sent. It records a round result and adds the top word to the
    /// found words. For the current round it broadcasts the new scores to everyone; for an old
    /// round it only recomputes point counts. In both cases it finally lets UpdateStateIfOutOfMoves
    /// react.
    /// </summary>
    public void TopFound(IServer server, string playerId, int roundNum, OnlineWord word, int foundTimeMs)
    {
        var state = PlayerIdToPlayerState[playerId];
        var roundInfo = state.RoundPlayerInfo;
        
        if (roundInfo.PenaltyState == BattlePenaltyState.Sent)
            return;

        var needToBroadcastRoundInfo = !IsOldRound(state);

        CreateBattleRoundResult(playerId, word, roundInfo, needToBroadcastRoundInfo);
        AddTopFoundToWords(word);

        if (needToBroadcastRoundInfo)
        {
            // Takes the most recent entry of AllRoundResults; ^1 throws on an empty list.
            BroadcastTopFoundInfo(server, AllRoundResults[^1]);
            state.HasBeenSentRoundEndInfo = true;
        }
        else
        {
            RefreshPointCounts();
        }

        UpdateStateIfOutOfMoves(state);
    }
    
    /// <summary>
    /// Computes both players' points once, then sends each player their own point text, colour and
    /// turn text, both totals, both round points and the win sentence level. It marks every player,
    /// not only the sender, as having round-end info.
    /// </summary>
    private void BroadcastTopFoundInfo(IServer server, BattleRoundResult battleRoundResult)
    {
        var (player1Points, player2Points) = CalculateCurrentPlayerAndOtherPlayerPoints();
        foreach (var playerState in PlayerStates)
        {
            var roundPlayerInfo = playerState.RoundPlayerInfo;
            var otherRoundPlayerInfo = OtherPlayer(playerState).RoundPlayerInfo;
            
            BroadcastNewMessageToSpecificPlayer(playerState, new NewRoundInfoPayload(
                roundPlayerInfo.PlayerPointText,
                roundPlayerInfo.PlayerPointColor,
                roundPlayerInfo.MakeYourTurnText,
                otherRoundPlayerInfo.TotalPointCount,
                roundPlayerInfo.TotalPointCount,
                player1Points,
                player2Points,
                battleRoundResult.LastRoundWinSentenceLevel));
                                
            playerState.HasBeenSentRoundEndInfo = true;
        }
    }
    
    /// <summary>
    /// Unknown ids are ignored. The player leaves the round-end dictionary first. If the dictionary
    /// is then empty, the next-round timer starts at once without a point-count message. Otherwise
    /// the timer waits until every remaining entry is ready, and point counts go out just before
    /// it.
    /// </summary>
    protected override void PlayerIsReadyForNextRound(string playerId)
    {
        if (!PlayerIdToPlayerState.ContainsKey(playerId))
            return;
        var state = PlayerIdToPlayerState[playerId];
        
        RemoveFromFullPlayerRoundEndDict(state);

        if (!CurrentFullPlayerRoundEndMessages.Any())
        {
            StartNextRoundTimer();
            return;
        }

        state.IsReadyForNextRound = true;

        if (CurrentFullPlayerRoundEndMessages.All(playerMessageSent => playerMessageSent.Key.IsReadyForNextRound))
        {
            // Runs the send and the timer start with the sender's server context, since this
            // method receives no server parameter.
            WithSenderPlayerId(playerId, (server, _) =>
            {
                SendPointCountInfoToPlayers(server);
                StartNextRoundTimer();
            });
        }
    }

    /// <summary>
    /// The disconnect state is read before NextRound runs. Mid-round, it moves the turn and may
    /// push end-round info. At the last turn, or once all players have ended, it closes out silent
    /// players through TopNotFound and then ends the round when everyone has been informed or no
    /// one is left.
    /// </summary>
    protected override void GoToNextRoundOrEndGame(IServer server, int previousTurnPlayerIndex)
    {
        var noMorePlayersLeft = AllPlayersDisconnectedOrFinished;

        // If it's not the last time for the round and not all players have ended, go to the next turn
        // Otherwise, end the round
        if (!IsLastTimeForThisRound() && !AllPlayersEnded())
        {
            NextRound(server, previousTurnPlayerIndex);

            if (noMorePlayersLeft || EveryoneHasBeenSentRoundEndInfo())
                UpdateAnyPlayerToSendEndRound(server);
        }
        else
        {
            // The query is deferred and evaluated while the loop runs, after each TopNotFound
            // call.
            var playerStatesNotSentWord = PlayerStates.Where(x => x.PreviousRoundId != CurrentPlayerWithTurn.RoundId);
            ForcingRoundEnd = true;
            // The finally block clears the flag even if TopNotFound throws; otherwise later
            // TopNotFound calls would never advance the round.
            try
            {
                foreach (var player in playerStatesNotSentWord)
                {
                    TopNotFound(server, player.RoundPlayerInfo.PlayerId, player.RoundNum + 1, null, 0);
                }
            }
            finally
            {
                ForcingRoundEnd = false;
            }

            if (noMorePlayersLeft || EveryoneHasBeenSentRoundEndInfo())
                EndRound(server);
        }
    }
    
    /// <summary>
    /// Appends a snapshot of both players' current points to the spectator's per-round history.
    /// </summary>
    private void BuildAndAddCurrentRoundPoints()
    {
        var (player1Points, player2Points) = CalculateCurrentPlayerAndOtherPlayerPoints();
        var currentRoundPoints = new CurrentBattlePoints(player1Points, player2Points);
        SpecPlayerInfo.PerRoundPoints.Add(currentRoundPoints);
    }
    
    /// <summary>
    /// Only the grey words are cleared; the best word, joker flags and per-round points stay as
    /// they are.
    /// </summary>
    protected override void ResetSpecPlayerInfo(BattleSpecPlayerInfo specPlayerInfo)
    {
        specPlayerInfo.GreyWords.Clear();
    }
    
    /// <summary>
    /// The requester counts as admin only as the room creator. A request is valid before any game,
    /// at end of game, or when already in the new-game state. A valid admin generates a game; any
    /// other valid requester triggers a gated game-data send. During generation, newState is false,
    /// so the requester just gets the opening code.
    /// </summary>
    public void TryRequestStartNewGame(IServer server, string playerId)
    {
        var isAdmin = PlayerStates[CreatorOfRoomIndex].RoundPlayerInfo.PlayerId == playerId;
        var nextRoomState = PlayState.NewGameState;
        var isValid = PlayState.HasGameStarted == false || 
                      PlayState.CurrentPlayState == PlayState.EndGameState ||
                      PlayState.CurrentPlayState == nextRoomState;
        var newState = !GeneratingNewGame && isValid;

        // Play state info is updated only when no generation is running, so repeated requests
        // during generation change nothing.
        if (!GeneratingNewGame)
        {
            if (nextRoomState == PlayState.AllAskedNewGameState)
                PlayState.SetAllAskedNewGameInfoStates();
            else if (nextRoomState == PlayState.NewGameState)
                PlayState.SetNewGameInfoStates();
        }
        
        if (newState && isAdmin)
        {
            GenerateNewGame(server);
        }
        else if (newState)
        {
            var playersFinalDict = GetPlayerStateDictToSendStartGameTo(PlayerIdToPlayerState.Values.ToList());
            
            TrySendGameData(server, playersFinalDict.Keys);
        }
        else
        {
            TrySendOpeningCode(server, PlayerIdToPlayerState[playerId]);
        }
    }

    /// <summary>
    /// The flag is set before the base call, so requests that arrive while the game is generating
    /// are turned away.
    /// </summary>
    public void GenerateNewGame(IServer server)
    {
        GeneratingNewGame = true;
        
        base.GenerateNewGame(server, success => EndGenerateGame(newGameAsked: true, server, success));
    }

    /// <summary>
    /// On success the game start goes out. On failure the time settings fall back to legal
    /// defaults, which yields the failure payload sent to everyone. The generation flag is cleared
    /// afterwards.
    /// </summary>
    protected override void EndGenerateGame(bool newGameAsked, IServer server, bool success) 
    {
        if (success)
        {
            SendGameStartMessage(server);
        }
        else
        {
            GameStartFailedPayload gameStartFailedPayload = TimeGameSettings.DefaultToLegalValues();
            
            server.SendMessageToAll(gameStartFailedPayload);
        }
        
        GeneratingNewGame = false;
    }

    /// <summary>
    /// Resets each player's round states, may swap UI sides, and clears grey words. It then bumps
    /// the stored game count, logs generation statistics, and may save an opening code. Game data
    /// goes out before the first round.
    /// </summary>
    protected override void SendGameStartMessage(IServer server)
    {
        foreach (var playerState in PlayerStates)
        {
            playerState.SetGameRoundStates();
        }
        
        if (GameSettings.AlternativeSpawn)
        {
            RandomizeBattleUiSides();
        }

        ResetSpecPlayerInfo(SpecPlayerInfo);
        
        // Sends -1 when the timer cannot start.
        var timer = CanStartTimer ? (int)START_GAME_TIMER_INIT.TotalSeconds : -1;
        
        DatabaseConnection.WithDatabase(true, db => db.SetTotalGameCount());

        var cf = CurrentGame.CallFrequencies;
        ServerDebug.WriteLine($"ZIP : {CurrentGame.Zip}");
        ServerDebug.WriteLine($"Gener : {CurrentGame.NumberOfGridGenerationAttempts}");
        ServerDebug.WriteLine($"5 : {cf.CallFrequency5}");
        ServerDebug.WriteLine($"6 : {cf.CallFrequency6}");
        ServerDebug.WriteLine($"7 : {cf.CallFrequency7}");
        ServerDebug.WriteLine($"8 : {cf.CallFrequency8}");
        ServerDebug.WriteLine($"9 : {cf.CallFrequency9}");
        ServerDebug.WriteLine($"10 : {cf.CallFrequency10}");
        ServerDebug.WriteLine($"11 : {cf.CallFrequency11}");
        ServerDebug.WriteLine($"12 : {cf.CallFrequency12}");
        ServerDebug.WriteLine($"13 : {cf.CallFrequency13}");
        ServerDebug.WriteLine($"14 : {cf.CallFrequency14}");
        ServerDebug.WriteLine($"15 : {cf.CallFrequency15}");
        ServerDebug.WriteLine($"16 : {cf.CallFrequency16}");
        ServerDebug.WriteLine($"17 : {cf.CallFrequency17}");
        ServerDebug.WriteLine($"18 : {cf.CallFrequency18}");
        ServerDebug.WriteLine($"19 : {cf.CallFrequency19}");
        ServerDebug.WriteLine($"20 : {cf.CallFrequency20}");
        ServerDebug.WriteLine($"21+ : {cf.CallFrequencyRest}");
        
        // Runs at most once per room: an auto-start room's first game, with no seed saved yet and
        // not the first round of a living room.
        if (IsAutoStartRoom && TotalGames == 0 && HadFirstGameSeedSet == false && !IsFirstRoundAndLivingRoom)
        {
            var isJoker = SpecPlayerInfo.IsJoker1;
            var code = CurrentGame.ToOpeningCode(isJoker, GameSettings.CurrentDifficultyLevel, 
                GameSettings.BattleSettings.VocLevel);
            try
            {
                DatabaseConnection.WithDatabase(true, db => db.InsertOpeningCode(code));
                ServerDebug.WriteLine($"Wrote firstGame : {code}");
            }
            catch (Exception e)
            {
                ServerDebug.WriteLine($"Error saving opening code on first game");
            }
            HadFirstGameSeedSet = true;
        }
        
        TrySendGameData(server, GetPlayerStateDictToSendStartGameTo(PlayerStates).Keys);
        
        SendFirstRound(server, timer);
    }

    /// <summary>
    /// Only the Avancé vocabulary level receives grid data through this path; other levels get
    /// nothing from this call.
    /// </summary>
    private void TrySendGameData(IServer server, IEnumerable<string> playerIds)
    {
        if (GameSettings.BattleSettings.VocLevel == VocLevel.Avancé)
        {
            SendGameData(server, playerIds);
        }
    }
    
    /// <summary>
    /// Sends one GameDataPayload per id, carrying both grids, word and solution data, word
    /// coordinates, call frequencies and the level seed, and logs the request for each player.
    /// </summary>
    private void SendGameData(IServer server, IEnumerable<string> playerIds)
    {
        foreach(var playerId in playerIds)
        {
            VocLevel finalVocLevel = GameSettings.BattleSettings.VocLevel;
            int requestedLevel = (int)GameSettings.BattleSettings.VocLevel;
            ServerDebug.WriteLine($"sending input :  AskedNewGame = {PlayState.CurrentPlayState == PlayState.AllAskedNewGameState}, Requested : {finalVocLevel} = {requestedLevel}\n");
            server.SendMessage(playerId, new GameDataPayload(CurrentGame.Grille1, CurrentGame.Grille2,
                    CurrentGame.Words, CurrentGame.SolutionsSaved, CurrentGame.PlaceToWords, 
                    CurrentGame.DupliWords, 
                    CurrentGame.WordJ, CurrentGame.WordI, CurrentGame.CallFrequencyByLengthDict,
                    CurrentGame.CallFrequencies.CallFrequency5, CurrentGame.CallFrequencies.CallFrequency6,
                    CurrentGame.CallFrequencies.CallFrequency7, CurrentGame.CallFrequencies.CallFrequency8,
                    CurrentGame.CallFrequencies.CallFrequency9, CurrentGame.CallFrequencies.CallFrequency10,
                    CurrentGame.CallFrequencies.CallFrequency11, CurrentGame.CallFrequencies.CallFrequency12,
                    CurrentGame.CallFrequencies.CallFrequency13, CurrentGame.CallFrequencies.CallFrequency14,
                    CurrentGame.CallFrequencies.CallFrequency15, CurrentGame.CallFrequencies.CallFrequency16,
                    CurrentGame.CallFrequencies.CallFrequency17, CurrentGame.CallFrequencies.CallFrequency18,
                    CurrentGame.CallFrequencies.CallFrequency19, CurrentGame.CallFrequencies.CallFrequency20,
                    CurrentGame.CallFrequencies.CallFrequencyRest, 
                    GameSettings.BattleSettings.VocLevel.ToLevelSeed()));
        }
    }
    
    /// <summary>
    /// Builds the same payload as SendGameData, without the log line or the vocabulary gate; the
    /// two argument lists must change together.
    /// </summary>
    protected override void SendNewGameStarting(IServer server, IEnumerable<string> playerIds)
    {
        foreach (var playerId in playerIds)
        {
            server.SendMessage(playerId, new GameDataPayload(CurrentGame.Grille1, CurrentGame.Grille2,
                    CurrentGame.Words, CurrentGame.SolutionsSaved, CurrentGame.PlaceToWords, 
                    CurrentGame.DupliWords, 
                    CurrentGame.WordJ, CurrentGame.WordI, CurrentGame.CallFrequencyByLengthDict,
                    CurrentGame.CallFrequencies.CallFrequency5, CurrentGame.CallFrequencies.CallFrequency6,
                    CurrentGame.CallFrequencies.CallFrequency7, CurrentGame.CallFrequencies.CallFrequency8,
                    CurrentGame.CallFrequencies.CallFrequency9, CurrentGame.CallFrequencies.CallFrequency10,
                    CurrentGame.CallFrequencies.CallFrequency11, CurrentGame.CallFrequencies.CallFrequency12,
                    CurrentGame.CallFrequencies.CallFrequency13, CurrentGame.CallFrequencies.CallFrequency14,
                    CurrentGame.CallFrequencies.CallFrequency15, CurrentGame.CallFrequencies.CallFrequency16,
                    CurrentGame.CallFrequencies.CallFrequency17, CurrentGame.CallFrequencies.CallFrequency18,
                    CurrentGame.CallFrequencies.CallFrequency19, CurrentGame.CallFrequencies.CallFrequency20,
                    CurrentGame.CallFrequencies.CallFrequencyRest, 
                    GameSettings.BattleSettings.VocLevel.ToLevelSeed()));
        }
    }
}
