/*
 * Holds a JSON-serializable summary of one classic match: ids, display names, scores, whose turn
 * it is, state, settings, and who forfeited or asked to cancel. Players, PlayersName and Scores
 * are parallel lists, where index 0 is the player who started and index 1 is the other seat, and
 * TurnIndex points into Players. Each "me or opponent" query takes the caller's id and finds the
 * caller's seat by comparing it with Players[0]. An instance is built from retrieved match data,
 * from explicit values, or empty by Newtonsoft before its setters run. Update and the state
 * setters then change it in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Classic.connection.serverbackup;
using TalreLia.connection;
using TalreLia.connection.clientserver;
using TalreLia.tools;
using Newtonsoft.Json;

namespace Classic.connection
{
    [Serializable]
    public class ClassicDgSimpleInfo
    {
        /// <summary>
        /// A missing GameContext gives turn index 0. One id and one name are added per retrieved
        /// player, so Players and PlayersName keep the length and order of matchInfo.Players.
        /// </summary>
        public ClassicDgSimpleInfo(IRetrievedBaseClassicMatchInfo matchInfo)
        {
            MatchId = matchInfo.MatchId;
            Scores = matchInfo.Scores;
            TurnIndex = matchInfo.GameContext?.PlayerIndex ?? 0;
            State = matchInfo.State;
            StartTime = matchInfo.StartDate;
            IsRanked = matchInfo.IsRanked;
            GameSettings = matchInfo.GlobalGameSettings;
            ForfeitPlayerId = matchInfo.ForfeitPlayerId;
            PlayerIdAskingForCancel = matchInfo.PlayerIdAskingForCancel;

            Players = new List<string>();
            PlayersName = new List<string>();

            foreach (var playerInfo in matchInfo.Players)
            {
                string id, name;
                // An empty id while waiting for an opponent is an open seat, so it gets the
                // virtual matchmaking id and a placeholder name; an empty id in any other state is
                // kept as it is.
                if (string.IsNullOrEmpty(playerInfo.Id) && State == MatchState.WAIT_FOR_OPPONENT)
                {
                    id = ClassicOnlinePlayer.VIRTUAL_MATCHMAKING_PLAYER_ID;
                    name = "TBD";
                }
                else
                {
                    id = playerInfo.Id;
                    name = playerInfo.TruncatedName;
                }

                Players.Add(id);
                PlayersName.Add(name);
            }
        }

        /// <summary>
        /// The lists are stored as the same references the caller passed in, so later changes to
        /// them on either side are shared.
        /// </summary>
        public ClassicDgSimpleInfo(int matchId, List<string> players, List<string> playersName, List<int> scores, int turnIndex,
            MatchState state, DateTime startTime, bool isRanked, GlobalGameSettings gameSettings, string forfeitPlayerId,
            string playerIdAskingForCancel)
        {
            MatchId = matchId;
            Players = players;
            PlayersName = playersName;
            Scores = scores;
            TurnIndex = turnIndex;
            State = state;
            StartTime = startTime;
            IsRanked = isRanked;
            GameSettings = gameSettings;
            ForfeitPlayerId = forfeitPlayerId;
            PlayerIdAskingForCancel = playerIdAskingForCancel;
        }

        /// <summary>
        /// The starter is whoever sits at index 0; this throws if Players is empty.
        /// </summary>
        public bool DidIStart(string myId)
        {
            return Players[0].Equals(myId);
        }

        /// <summary>
        /// TurnIndex must be a valid index into Players.
        /// </summary>
        public bool IsMyTurn(string myId)
        {
            return Players[TurnIndex].Equals(myId);
        }

        /// <summary>
        /// Returns null when every entry equals myId or the list is empty.
        /// </summary>
        public string GetOpponentId(string myId)
        {
            return Players.FirstOrDefault(id => !id.Equals(myId));
        }

        /// <summary>
        /// Newtonsoft uses this to create an empty instance, then fills it through the JsonProperty
        /// setters.
        /// </summary>
        [JsonConstructor]
        public ClassicDgSimpleInfo()
        {
        }

        [JsonProperty("match_id")]
        public int MatchId { get; set; }

        [JsonProperty("players")]
        public List<string> Players { get; set; }

        [JsonProperty("players_name")]
        public List<string> PlayersName { get; set; }

        [JsonProperty("scores")]
        public List<int> Scores { get; set; }

        [JsonProperty("turn_index")]
        public int TurnIndex { get; set; }

        [JsonProperty("state")]
        public MatchState State { get; set; }

        [JsonProperty("start_time")]
        public DateTime StartTime { get; set; }

        [JsonProperty("is_ranked")]
        public bool IsRanked { get; set; }

        [JsonProperty("settings")]
        public GlobalGameSettings GameSettings { get; set; }

        [JsonProperty("forfeit_player")]
        public string ForfeitPlayerId { get; set; }

        [JsonProperty("player_asking_cancel")]
        public string PlayerIdAskingForCancel { get; set; }

        [JsonIgnore]
        public bool DidSomePlayerForfeit => ForfeitPlayerId != null;

        /// <summary>
        /// Only an ENDED match has a result; any other state trips the assertion and falls back to
        /// DRAW. A forfeiting side scores -1, so it loses to any non-negative score: me 120 against
        /// an opponent who forfeited gives 120 &gt; -1, WON. With no forfeit, scores [250, 300] for
        /// the starter give 250 &lt; 300, LOST.
        /// </summary>
        public GameResultType GetGameResult(string myId)
        {
            if (State == MatchState.ENDED)
            {
                int playerScore = DidForfeit(myId, true) ? -1 : GetScore(myId, true);
                int opponentScore = DidForfeit(myId, false) ? -1 : GetScore(myId, false);

                if (playerScore > opponentScore)
                {
                    return GameResultType.WON;
                }

                if (playerScore < opponentScore)
                {
                    return GameResultType.LOST;
                }

                return GameResultType.DRAW;
            }

            AssertTool.ShouldNotBeCalled();
            return GameResultType.DRAW;
        }

        /// <summary>
        /// Turn index and scores are always replaced; every other argument is applied only when
        /// non-null, so null means "keep the current value". The opponent id and name go into slot
        /// 1, so the lists need at least two entries.
        /// </summary>
        public void Update(int turnIndex, List<int> scores, MatchState? state = null, string forfeitPlayerId = null, 
            string opponentId = null, string opponentName = null)
        {
            TurnIndex = turnIndex;
            Scores = scores;

            if (state != null)
            {
                State = (MatchState)state;
            }

            if (forfeitPlayerId != null)
            {
                ForfeitPlayerId = forfeitPlayerId;
            }

            if (opponentId != null)
            {
                Players[1] = opponentId;
            }

            if (opponentName != null)
            {
                PlayersName[1] = opponentName;
            }
        }

        public void Cancel()
        {
            State = MatchState.CANCELED;
        }

        public bool IsWaitingForMyAcceptation(string myId)
        {
            return !DidIStart(myId) && State == MatchState.WAIT_FOR_OPPONENT_ACCEPT;
        }

        public int GetScore(string myId, bool getMyScore)
        {
            var index = DidIStart(myId) == getMyScore ? 0 : 1;
            if (index >= Scores.Count)
            {
                return 0;
            }
            return Scores[index];
        }

        public bool DidForfeit(string myId, bool me)
        {
            if (me)
            {
                return myId.Equals(ForfeitPlayerId);
            }

            return ForfeitPlayerId != null && !myId.Equals(ForfeitPlayerId);
        }

        /// <summary>
        /// Same rule as DidForfeit, applied to the cancel request.
        /// </summary>
        public bool DidAskedForCancel(string myId, bool me)
        {
            if (me)
            {
                return myId.Equals(PlayerIdAskingForCancel);
            }

            return PlayerIdAskingForCancel != null && !myId.Equals(PlayerIdAskingForCancel);
        }

        /// <summary>
        /// Returns the name at the other seat; needs two names.
        /// </summary>
        public string OpponentName(string myId)
        {
            return DidIStart(myId) ? PlayersName[1] : PlayersName[0];
        }
        
        public string MyName(string myId)
        {
            return !DidIStart(myId) ? PlayersName[1] : PlayersName[0];
        }

        public void SetRemindToPlay()
        {
            State = MatchState.REMIND_TO_PLAY;
        }

        public void SetCanForceOpponentAbandon()
        {
            State = MatchState.CAN_FORCE_OPP_ABANDON;
        }

        /// <summary>
        /// Returns -1 when the id is absent. Any id works here, not only an opponent's.
        /// </summary>
        public int GetPlayerTurnIndex(string opponentId)
        {
            return Players.IndexOf(opponentId);
        }

        /// <summary>
        /// True only in CAN_FORCE_OPP_ABANDON and only while it is not the given player's turn.
        /// </summary>
        public bool CanMakeOpponentAbandon(string forfeiterPlayerId)
        {
            return State == MatchState.CAN_FORCE_OPP_ABANDON && !IsMyTurn(forfeiterPlayerId);
        }
    }
}
