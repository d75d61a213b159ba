/*
 * Turns Classic's match events and queries into POST requests on one backend script, each naming
 * its action in an "action" field, and reads the JSON answers back into response objects. Every
 * call goes through Send, which checks the "ok" flag and picks out the error text. SendEvent
 * layers the match id and the backup switch on top of it for the plain events. Creation, ending
 * and delayed-game acceptance read Elo maps from the answer. The reading calls rebuild stored
 * matches through ReadMatch; GetMatch, GetMatchsList and FindMatchmakingGame turn a parsing
 * exception into an error message that embeds the exception text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Classic.game;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalreLia.battle;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.connection.clientserver.serverbackup;
using TalreLia.game;
using TalreLia.tools;
using TalreLia.utils;

namespace Classic.connection.serverbackup
{
    /// <summary>
    /// Client of the match-backup backend: every match Classic's server plays is sent there event by
    /// event, and matches, lists and ranks are read back from it. Each call returns null (or an answer
    /// without error) on success, otherwise the message to show. While the backup is disabled
    /// (maintenance) nothing is sent: a match cannot be created, the other events are skipped.
    /// </summary>
    public static class ServerBackupTool
    {
        /// <summary>
        /// Relative path handed to ConnectionTool.SendPostRequest; every action, event or query,
        /// goes to this one script and differs only by its fields.
        /// </summary>
        private const string SUB_URL_API_BACKUP = "api/classique/sauvegarde.matchs.php";
        /// <summary>
        /// Returned only by creation and delayed-game acceptance when the backup is off; plain
        /// events return null instead, and EndGame returns an answer with no error.
        /// </summary>
        private const string DISABLED_MESSAGE = "La sauvegarde des matchs est désactivée (maintenance).";

        /// <summary>
        /// Sends one request; first is the error message, second the answer when it is ok. It waits
        /// for the answer, so a room's backup queue (ServerBackupHandler) sends its events one after
        /// the other, in their order.
        /// </summary>
        private static async Task<Pair<string, JObject>> Send(string action, Dictionary<string, string> urlParams)
        {
            // Writes the action into the caller's dictionary itself, so the request carries it as
            // one more form field next to the others.
            urlParams["action"] = action;
            JObject reply = ConnectionTool.SendPostRequest(SUB_URL_API_BACKUP, urlParams).GetAwaiter().GetResult();
            // A null reply is told apart by the network state: with no connection the connection
            // message is given, otherwise the empty-answer message.
            if (reply == null)
                return new Pair<string, JObject>(ConnectionTool.IsConnectedToTheInternet() ? "Le serveur a retourné une réponse vide." : ConnectionTool.NotConnectedMessage, null);
            // The answer must carry "ok" as text that bool.TryParse accepts, e.g. "true" or
            // "True"; a missing key, or a value such as "1", counts as an invalid answer.
            if (!reply.TryGetValue("ok", out JToken ok) || !bool.TryParse((string)ok, out bool isOk))
                return new Pair<string, JObject>("Le serveur a retourné une réponse invalide.", null);
            if (!isOk)
            {
                // On a refusal the backend's own text in "erreur" is shown; a missing or empty one
                // falls back to the generic invalid-answer message.
                string error = (string)reply["erreur"];
                return new Pair<string, JObject>(string.IsNullOrEmpty(error) ? "Le serveur a retourné une réponse invalide." : error, null);
            }
            // Success: the whole reply object goes back, so each caller reads its own keys from
            // it.
            return new Pair<string, JObject>(null, reply);
        }

        /// <summary>
        /// Shared path of the plain events: returns null at once when the backup is off, so the
        /// event is dropped as if it had succeeded, and otherwise keeps only the error text of
        /// Send.
        /// </summary>
        private static async Task<string> SendEvent(string action, int matchId, bool enableBackup, Dictionary<string, string> urlParams = null)
        {
            if (!enableBackup)
                return null;
            // Events with no extra fields pass null; a fresh dictionary then takes the match id.
            urlParams ??= new Dictionary<string, string>();
            urlParams["id_match"] = matchId.ToString();
            return (await Send(action, urlParams)).first;
        }

        /// <summary>
        /// A missing key gives a null token, hence a null map rather than an exception.
        /// </summary>
        private static Dictionary<string, int> ReadElo(JToken token) => token?.ToObject<Dictionary<string, int>>();

        #region Match events

        /// <summary>
        /// A disabled backup is an error here, as no match id then comes back for later events to
        /// use. On success "id_match" becomes the match id and "elo" the players' Elo map.
        /// </summary>
        public static async Task<CreateMatchResponse> CreateGame(string action, string matchSettingsStr, string gameSettingsStr,
            string playersInfoStr, bool isRanked, string playerId1, string playerId2, bool enableBackup)
        {
            if (!enableBackup)
                return new CreateMatchResponse(DISABLED_MESSAGE);
            // joueur2 is sent empty when there is no second player; classe carries the ranked flag
            // as "1" or "0".
            var result = await Send(action, new Dictionary<string, string>
            {
                { "reglages_match", matchSettingsStr }, { "reglages_jeu", gameSettingsStr }, { "joueurs", playersInfoStr },
                { "classe", isRanked ? "1" : "0" }, { "joueur1", playerId1 }, { "joueur2", playerId2 ?? "" }
            });
            return result.first != null
                ? new CreateMatchResponse(result.first)
                : new CreateMatchResponse((int)result.second["id_match"], ReadElo(result.second["elo"]));
        }

        /// <summary>
        /// The action is passed in rather than fixed. When word is null the word and its square go
        /// empty and the score 0; otherwise jokers are written in lower case, as in "CHaT", the
        /// square as its ToString text, and the scrabble flag follows NewWord.IsScrabble.
        /// </summary>
        public static Task<string> RecordRound(string action, int matchId, string startDateStr, int playerIndex, int roundNum,
            OnlineWord word, string invalidWordsStr, string lettersIndicesOnBoardYetStr, string switchedHandLettersStr, int timeMs,
            string reliquateHandLettersStr, bool hasTimeExpired, bool enableBackup)
        {
            return SendEvent(action, matchId, enableBackup, new Dictionary<string, string>
            {
                { "debut", startDateStr ?? "" }, { "index_joueur", playerIndex.ToString() }, { "numero_coup", roundNum.ToString() },
                { "mot", word == null ? "" : NewWord.GetWordWithLowerCaseJoker(word) }, { "ref", word == null ? "" : $"{word.StartingSquare}" },
                { "score", (word?.Points ?? 0).ToString() }, { "scrabble", word != null && word.IsScrabble ? "1" : "0" },
                { "invalide", invalidWordsStr }, { "appuis", lettersIndicesOnBoardYetStr }, { "echange", switchedHandLettersStr },
                { "temps", timeMs.ToString() }, { "reliquat", reliquateHandLettersStr }, { "temps_expire", hasTimeExpired ? "1" : "0" }
            });
        }

        /// <summary>
        /// Passes the turn: the index of the next player, along with the drawn letters and the bag
        /// text for the player at playerIndex.
        /// </summary>
        public static Task<string> NextRound(string action, int matchId, int newRoundPlayerIndex, int playerIndex,
            string pickedLettersStr, string lettersPullStr, bool enableBackup)
        {
            return SendEvent(action, matchId, enableBackup, new Dictionary<string, string>
            {
                { "index_joueur_suivant", newRoundPlayerIndex.ToString() }, { "index_joueur", playerIndex.ToString() },
                { "tirage", pickedLettersStr }, { "sac", lettersPullStr }
            });
        }

        /// <summary>
        /// Undoes a round by its number, sending the players' hands and the bag as the caller
        /// passes them.
        /// </summary>
        public static Task<string> CancelPreviousRound(string action, int matchId, int roundNum, string playersHandLettersStr,
            string lettersPullStr, bool enableBackup)
        {
            return SendEvent(action, matchId, enableBackup, new Dictionary<string, string>
            {
                { "numero_coup", roundNum.ToString() }, { "chevalets", playersHandLettersStr }, { "sac", lettersPullStr }
            });
        }

        /// <summary>
        /// Its action name is fixed, unlike creation's. A disabled backup returns no error and null
        /// Elo maps, so callers must accept null maps; otherwise "elo" and "evolution_elo" fill
        /// them, each null when its key is missing.
        /// </summary>
        public static async Task<EndMatchResponse> EndGame(int matchId, bool canceled, bool isRanked, string playerId1,
            string playerId2, bool enableBackup)
        {
            if (!enableBackup)
                return new EndMatchResponse(null, null, null);
            var result = await Send("fin_match", new Dictionary<string, string>
            {
                { "id_match", matchId.ToString() }, { "annule", canceled ? "1" : "0" }, { "classe", isRanked ? "1" : "0" },
                { "joueur1", playerId1 }, { "joueur2", playerId2 ?? "" }
            });
            return result.first != null
                ? new EndMatchResponse(result.first, null, null)
                : new EndMatchResponse(null, ReadElo(result.second["elo"]), ReadElo(result.second["evolution_elo"]));
        }

        /// <summary>
        /// From here on the events use fixed action names; only creation, rounds, next round and
        /// round cancelling take theirs from the caller.
        /// </summary>
        public static Task<string> Forfeit(int matchId, int playerIndex, string gameLettersPullStr, bool enableBackup) =>
            SendEvent("abandon", matchId, enableBackup, new Dictionary<string, string> { { "index_joueur", playerIndex.ToString() }, { "sac", gameLettersPullStr } });

        public static Task<string> Contest(int matchId, int contestingPlayerIndex, string playerHandLettersStr, string lettersPullStr, bool enableBackup) =>
            SendEvent("contestation", matchId, enableBackup, new Dictionary<string, string>
            {
                { "index_joueur", contestingPlayerIndex.ToString() }, { "chevalet", playerHandLettersStr }, { "sac", lettersPullStr }
            });

        /// <summary>
        /// Carries nothing but the match id, like the other events without extra fields below.
        /// </summary>
        public static Task<string> ContestTimeout(int matchId, bool enableBackup) => SendEvent("fin_contestation", matchId, enableBackup);

        public static Task<string> AdditionalMinuteTriggered(int matchId, bool enableBackup) => SendEvent("minute_additionnelle", matchId, enableBackup);

        public static Task<string> MatchAdjourned(int matchId, bool enableBackup) => SendEvent("ajourner", matchId, enableBackup);

        public static Task<string> MatchContinued(int matchId, bool enableBackup) => SendEvent("continuer", matchId, enableBackup);

        /// <summary>
        /// A null round time sends an empty "temps" rather than 0, e.g. 4500 goes as "4500", null
        /// as "".
        /// </summary>
        public static Task<string> PlayerDisconnected(int matchId, int playerIndex, int? roundSpentTimeMs, bool enableBackup) =>
            SendEvent("deconnexion", matchId, enableBackup, new Dictionary<string, string>
            {
                { "index_joueur", playerIndex.ToString() }, { "temps", roundSpentTimeMs?.ToString() ?? "" }
            });

        public static Task<string> PlayerReconnected(int matchId, int playerIndex, bool enableBackup) =>
            SendEvent("reconnexion", matchId, enableBackup, new Dictionary<string, string> { { "index_joueur", playerIndex.ToString() } });

        /// <summary>
        /// Both cancellation events send only the index of the player asking or declining.
        /// </summary>
        public static Task<string> AskCancelDg(int matchId, int playerIndex, bool enableBackup) =>
            SendEvent("demander_annulation", matchId, enableBackup, new Dictionary<string, string> { { "index_joueur", playerIndex.ToString() } });

        public static Task<string> DeclineCancelDg(int matchId, int playerIndex, bool enableBackup) =>
            SendEvent("refuser_annulation", matchId, enableBackup, new Dictionary<string, string> { { "index_joueur", playerIndex.ToString() } });

        public static Task<string> DeclineDgGame(int matchId, bool enableBackup) => SendEvent("refuser_differe", matchId, enableBackup);

        /// <summary>
        /// Behaves like creation: a disabled backup is an error, and on success "elo" gives the
        /// players' Elo map. joueur1 is the inviter, joueur2 the invited player.
        /// </summary>
        public static async Task<BaseMatchResponse> AcceptDgGame(int matchId, string inviterPlayerId, string invitedPlayerId, bool enableBackup)
        {
            if (!enableBackup)
                return new BaseMatchResponse(DISABLED_MESSAGE);
            var result = await Send("accepter_differe", new Dictionary<string, string>
            {
                { "id_match", matchId.ToString() }, { "joueur1", inviterPlayerId }, { "joueur2", invitedPlayerId }
            });
            return result.first != null ? new BaseMatchResponse(result.first) : new BaseMatchResponse(null, ReadElo(result.second["elo"]));
        }

        #endregion

        #region Reading back

        /// <summary>
        /// Empty or missing dates read as null; the others are parsed with the invariant culture,
        /// so the result does not depend on the device's locale.
        /// </summary>
        private static DateTime? ReadDate(JToken token) =>
            string.IsNullOrEmpty((string)token) ? null : DateTime.Parse((string)token, CultureInfo.InvariantCulture);

        /// <summary>
        /// A stored match as the backend answers it: its settings as sent at creation, its players'
        /// state, its rounds and the context of the round in play.
        /// </summary>
        private static IRetrievedBaseClassicMatchInfo ReadMatch(JObject match, bool isDelayedGame, bool withRounds)
        {
            // Game and match settings arrive as JSON text inside the answer, hence a second
            // deserialization; rounds arrive as an object keyed by integer and are skipped
            // entirely when withRounds is false.
            var gameSettings = JsonConvert.DeserializeObject<GameSettingsInBackupJson>((string)match["reglages_jeu"]);
            var rounds = withRounds ? match["coups"].ToObject<Dictionary<int, GameRoundInBackupJson>>() : new Dictionary<int, GameRoundInBackupJson>();
            var gameWithRounds = new GameWithRoundSettingsBackupJson(gameSettings.IsJokerGame, gameSettings.MaxPlayedLettersNumber,
                gameSettings.PulledLetterNumber, gameSettings.OdsNum, gameSettings.ScrabbleBonusValues, rounds);
            var state = (MatchState)(int)match["etat"];
            // Only matches still in play get a context; ended and cancelled ones get null, and for
            // the others a missing "contexte" makes ToObject throw.
            var context = state == MatchState.ENDED || state == MatchState.CANCELED ? null : match["contexte"].ToObject<GameContextBackupJson>();
            // Players need the custom converter, then are narrowed to the base type the match info
            // classes take.
            var players = JsonConvert.DeserializeObject<List<PlayerInfoBackupJson>>(match["joueurs"].ToString(), new PlayerInfoBackupJsonConverter()).Cast<PlayerInfoInBackupJson>().ToList();
            var scores = match["cumuls"].ToObject<List<int>>();
            // A start date is required: a missing or empty one makes Value throw.
            DateTime startDate = ReadDate(match["debut"]).Value;
            // Delayed games carry their own match settings type and read no tournament field.
            if (isDelayedGame)
                return new RetrievedDgClassicMatchInfo<GameWithRoundSettingsBackupJson>(startDate, ReadDate(match["fin"]), state,
                    (int)match["id_match"], ReadDate(match["ajournement"]), context, players,
                    JsonConvert.DeserializeObject<MatchDgSettingsBackupJson>((string)match["reglages_match"]), gameWithRounds, scores);
            // A tournament id of 0 means none and maps to null, e.g. tournoi 12 stays 12, tournoi
            // 0 gives null.
            int tournamentId = (int)match["tournoi"];
            return new RetrievedClassicMatchInfo<GameWithRoundSettingsBackupJson>(startDate, ReadDate(match["fin"]), state,
                (int)match["id_match"], tournamentId == 0 ? null : tournamentId, ReadDate(match["ajournement"]), context, players,
                JsonConvert.DeserializeObject<MatchSettingsBackupJson>((string)match["reglages_match"]), gameWithRounds, scores);
        }

        public static async Task<Pair<string, IRetrievedBaseClassicMatchInfo>> GetMatch<Msb, Cs>(int matchId, bool isDelayedGame, bool withRounds)
            where Msb : MatchBaseSettingsBackupJson<Cs> where Cs : ClassicBaseSettings
        {
            // Errors from Send pass through as they are; only the parsing below is wrapped.
            var result = await Send("match", new Dictionary<string, string> { { "id_match", matchId.ToString() } });
            if (result.first != null)
                return new Pair<string, IRetrievedBaseClassicMatchInfo>(result.first, null);
            try
            {
                return new Pair<string, IRetrievedBaseClassicMatchInfo>(null, ReadMatch((JObject)result.second["match"], isDelayedGame, withRounds));
            }
            catch (Exception e)
            {
                return new Pair<string, IRetrievedBaseClassicMatchInfo>("Le match retourné par le serveur n'est pas valide.\n\nErreur : " + e, null);
            }
        }

        /// <summary>
        /// Fills the caller's list rather than returning one, and returns only the error text.
        /// States go comma-separated, e.g. {1, 3} as "1,3", and null as "". If parsing fails part
        /// way, the matches read before the failure stay in the list.
        /// </summary>
        public static async Task<string> GetMatchsList<Msb, Cs>(List<IRetrievedBaseClassicMatchInfo> matchsList, string playerId,
            int[] states, int tournamentId, bool isDelayedGame, bool withRounds)
            where Msb : MatchBaseSettingsBackupJson<Cs> where Cs : ClassicBaseSettings
        {
            var result = await Send("liste_matchs", new Dictionary<string, string>
            {
                { "joueur", playerId }, { "etats", states == null ? "" : string.Join(",", states) },
                { "tournoi", tournamentId.ToString() }, { "differe", isDelayedGame ? "1" : "0" }
            });
            if (result.first != null)
                return result.first;
            try
            {
                foreach (JObject match in result.second["matchs"])
                    matchsList.Add(ReadMatch(match, isDelayedGame, withRounds));
            }
            catch (Exception e)
            {
                return "La liste de matchs retournée par le serveur n'est pas valide.\n\nErreur : " + e;
            }
            return null;
        }

        /// <summary>
        /// Joins a match waiting for an opponent with the given settings; without settings, lists the
        /// settings of the matches waiting for one.
        /// </summary>
        public static async Task<FindMatchmakingGameResult> FindMatchmakingGame<Msb, Cs>(string playerId, MatchmakingGameType gameType,
            GameSettings gameSettings, bool isJokerGame, int odsNum, ClassicDgSettings settings, bool withRounds)
            where Msb : MatchBaseSettingsBackupJson<Cs> where Cs : ClassicBaseSettings
        {
            // type is sent as the enum member's name, as ToString gives it.
            var urlParams = new Dictionary<string, string> { { "joueur", playerId }, { "type", gameType.ToString() } };
            // An empty reglages_jeu is what asks for the listing. Otherwise the scrabble bonus
            // values are simplified to the maximum played letters number before serializing.
            urlParams["reglages_jeu"] = gameSettings == null ? "" : JsonConvert.SerializeObject(new GameSettingsInBackupJson(isJokerGame,
                gameSettings.MaxPlayedLettersNumber, gameSettings.PulledLettersNumber, odsNum,
                gameSettings.ScrabbleBonusValues.GetSimplifiedValues(gameSettings.MaxPlayedLettersNumber)));
            var result = await Send("matchmaking", urlParams);
            if (result.first != null)
                return new FindMatchmakingGameResult(result.first);
            try
            {
                // A "match" object means one was joined; ReadMatch is called as a delayed game, so
                // the cast to the delayed type holds. Otherwise "reglages_disponibles" lists the
                // settings on offer, each wrapped as global settings.
                if (result.second["match"] is JObject match)
                    return new FindMatchmakingGameResult((RetrievedDgClassicMatchInfo<GameWithRoundSettingsBackupJson>)ReadMatch(match, true, withRounds));
                return new FindMatchmakingGameResult(result.second["reglages_disponibles"]
                    .Select(s => new GlobalGameSettings(s.ToObject<GameSettingsInBackupJson>())).ToList());
            }
            catch (Exception e)
            {
                return new FindMatchmakingGameResult("La réponse du serveur n'est pas valide.\n\nErreur : " + e);
            }
        }

        public static async Task<RetrieveRankResponse> RetrievePlayersRank()
        {
            var result = await Send("classement", new Dictionary<string, string>());
            // The ranking comes from "classement"; a missing key gives a null map with no error
            // message.
            return result.first != null ? new RetrieveRankResponse(result.first) : new RetrieveRankResponse(ReadElo(result.second["classement"]));
        }

        /// <summary>
        /// Asks the backend for the delayed matches of a cleaning type (cancelled by it, or to remind).
        /// </summary>
        public static async Task<CleanedDgMatchsResponse> TryCleanDgMatchs(DgCleaningType dgCleaningType)
        {
            // The cleaning type is sent as the key DgCleaningTypeHelper gives it.
            var result = await Send("nettoyer_differes", new Dictionary<string, string> { { "type", DgCleaningTypeHelper.GetKey(dgCleaningType) } });
            if (result.first != null)
                return new CleanedDgMatchsResponse(result.first);
            // Each entry gives its id, player ids, the player to play and the opponent; this
            // parsing has no catch, so a missing "matchs" key makes Select throw to the caller.
            return new CleanedDgMatchsResponse(result.second["matchs"].Select(m => new CleanedMatch((int)m["id_match"],
                m["joueurs"].ToObject<List<string>>(), (string)m["joueur_a_jouer"], (string)m["adversaire"])).ToList());
        }

        #endregion
    }
}
