/*
 * Turns a message's raw JSON body into the typed payload object for the classic game mode.
 * GetPayload switches on the message type and passes the whole JSON string to the constructor of
 * the matching payload class, and that constructor parses its own keys. Many message types share
 * one payload class because their bodies carry the same fields, such as a bare match id, a round
 * number or an error text. Any type not listed here goes to the base helper's mapping, so this
 * override only adds classic cases or replaces base ones. Nothing is cached between calls, so each
 * call parses the string afresh.
 */
using Classic.connection.serverbackup;
using TalreLia.connection.clientserver;
using Newtonsoft.Json;

namespace Classic.connection
{
    /// <summary>
    /// Permet de mapper un type de message avec la classe correspondant à son Payload.
    /// </summary>
    class ClassicPayloadHelper : PayloadHelper
    {
        /// <summary>
        /// Retourne la classe du payload liée à un type de message.
        /// Les types supportés sont limités à ceux géreés par le client (cf. ClientEventHandler.cs).
        /// </summary>
        /// <returns>La classe qui représentera le payload du message.</returns>
        /// <param name="messageType">Message type.</param>
        /// <param name="payloadJson">The payload's Json string.</param>
        public override Payload GetPayload(MessageType messageType, string payloadJson)
        {
            // C# allows each case label only once per switch, so every message type maps to
            // exactly one payload class here. This holds even where one class is returned from
            // several separate groups, and the order of the groups has no effect on which branch
            // runs. Nothing here catches exceptions, so if the JSON lacks a key that the chosen
            // constructor requires, that constructor's exception reaches the caller of GetPayload.
            switch (messageType)
            {
                case MessageType.CREATE_CLASSIC_ROOM:
                    return new CreateClassicRoomPayload(payloadJson);
                // Both the generic and the classic-prefixed creation type build the DG match
                // payload. It reads the classic_settings key as DG settings, not as the room
                // settings that CREATE_CLASSIC_ROOM reads under the same key.
                case MessageType.CREATE_DG_MATCH:
                case MessageType.CREATE_CLASSIC_DG_MATCH:
                    return new CreateClassicDgMatchPayload(payloadJson);
                case MessageType.SE_JOINED_CLASSIC_ROOM_SUCCESS:
                    return new JoinClassicRoomPayload(payloadJson);
                case MessageType.CLASSIC_DG_JOIN_ROOM_SUCCESSFUL:
                    return new JoinClassicDgRoomPayload(payloadJson);
                // The decline body is a match id plus a to_inviter flag, and that flag is
                // required, since its constructor casts the token straight to bool.
                case MessageType.DG_INVITATION_DECLINED:
                    return new InvitationDgDeclinedPayload(payloadJson);
                // These invitations also announce a player, so their body carries the online
                // player fields plus a dg_info object.
                case MessageType.NEW_CLASSIC_PLAYER_AND_DG_INVITATION:
                case MessageType.DG_INVITATION:
                    return new ClassicPlayerAndDgInfoPayload(payloadJson);
                // These carry only the dg_info object, with no player fields, so they use the
                // lighter DgInfoPayload, which derives straight from Payload.
                case MessageType.CLASSIC_MATCH_INVITATION:
                case MessageType.OLD_PLAYER_STILL_MISSING_DG_INVITATION:
                case MessageType.DG_CREATED_TO_CREATOR:
                case MessageType.DG_INFO:
                    return new DgInfoPayload(payloadJson);

                case MessageType.READY_TO_START_GAME:
                    return new ReadyToStartGamePayload(payloadJson);
                case MessageType.READY_FOR_NEXT_ROUND:
                    return new ClassicReadyForNextRoundPayload(payloadJson);
                case MessageType.MODIFY_PLAYER_TIME:
                case MessageType.CLASSIC_MODIFY_PLAYER_TIME:
                    return new ModifyPlayerTimePayload(payloadJson);
                case MessageType.TCHAT_BACKUP:
                case MessageType.CLASSIC_TCHAT_BACKUP:
                    return new TchatBackupPayload(payloadJson);
                case MessageType.SET_NOTIFICATION_TOKEN:
                    return new NotificationTokenPayload(payloadJson);

                // MatchIdAndPlayerId:
                case MessageType.GAME_ABANDONNED_BY_PLAYER:
                case MessageType.VOTE_FOR_GAME_ABANDON:
                case MessageType.OLD_PLAYER_IS_STILL_MISSING:
                case MessageType.PLAYERS_CANCEL_NEW_GAME_AFTER_ABANDON:
                case MessageType.ACCEPT_DG_INVITATION:
                case MessageType.DECLINE_DG_INVITATION:
                case MessageType.CLASSIC_ASK_CANCEL_GAME:
                case MessageType.CLASSIC_DECLINE_CANCEL_GAME:
                    return new MatchIdAndPlayerIdPayload(payloadJson);

                // Plain DG updates read turn index, scores, state and forfeit player. The
                // matchmaking variants below use a subclass that parses all of those and then also
                // reads opp_id and opp_name.
                case MessageType.DG_UPDATE:
                case MessageType.CLASSIC_DG_UPDATE:
                    return new ClassicDgUpdatePayload(payloadJson);
                case MessageType.MATCHMAKING_DG_UPDATE:
                case MessageType.CLASSIC_MATCHMAKING_DG_UPDATE:
                    return new ClassicMatchmakingDgUpdatePayload(payloadJson);

                // General, DG and time settings each have their own class and are not
                // interchangeable. A message type placed in the wrong group would parse the JSON
                // as the wrong settings shape.
                case MessageType.SETTINGS:
                case MessageType.MODIFY_CLASSIC_SETTINGS:
                    return new ClassicSettingsPayload(payloadJson);
                case MessageType.MODIFY_CLASSIC_DG_SETTINGS:
                    return new ClassicDgSettingsPayload(payloadJson);
                case MessageType.TIME_SETTINGS:
                case MessageType.MODIFY_CLASSIC_TIME_SETTINGS:
                    return new ClassicTimeSettingsPayload(payloadJson);
                case MessageType.CHOOSE_STARTING_PLAYER:
                case MessageType.CLASSIC_STARTING_PLAYER_CHANGED:
                    return new ClassicChooseStartingPlayerPayload(payloadJson);
                case MessageType.CLASSIC_START_GAME:
                    return new ClassicStartGamePayload(payloadJson);
                case MessageType.GAME_SETTINGS:
                    return new GameSettingsPayload(payloadJson);
                case MessageType.VALIDATE_WORD:
                case MessageType.VALIDATE_CLASSIC_WORD:
                    return new ValidateClassicWordPayload(payloadJson);
                case MessageType.SKIP_ROUND:
                case MessageType.ROUND_SKIPPED:
                    return new ClassicRoundSkippedPayload(payloadJson);
                case MessageType.SWITCH_LETTERS_ROUND:
                case MessageType.SWITCH_LETTERS:
                    return new ClassicSwitchLettersPayload(payloadJson);
                case MessageType.CLASSIC_ROUND_ENDED:
                    return new ClassicRoundEndedPayload(payloadJson);

                // MatchIdPayload:
                case MessageType.ADJOURN_GAME:
                case MessageType.PLAYER_CONNECTED_BUT_IS_STILL_MISSING:
                case MessageType.DECLINE_TIME_LIMIT_CHANGE:
                case MessageType.CANCEL_TIME_LIMIT_CHANGE_VOTE:
                case MessageType.PLAYER_RETRIEVE_MATCH:
                case MessageType.ENTER_DELAYED_GAME:
                case MessageType.CLASSIC_SENT_MATCH_ID:
                case MessageType.DG_INVITATION_ACCEPTED:
                case MessageType.CLASSIC_DG_MATCH_CLEANED:
                case MessageType.REMIND_TO_PLAY_DG:
                case MessageType.CAN_MAKE_OPPONENT_ABANDON_DG:
                    return new MatchIdPayload(payloadJson);

                // A contest, its result and the older DRAW_CONFIRMED announcement further down all
                // parse as ClassicContestResultPayload.
                case MessageType.CONTEST:
                case MessageType.CONTEST_RESULT:
                case MessageType.CLASSIC_CONTEST_RESULT:
                    return new ClassicContestResultPayload(payloadJson);
                // These actions only name a round, so their body is a round number.
                case MessageType.ACCEPT_CONTEST:
                case MessageType.REFUSE_CONTEST:
                case MessageType.ASK_NEW_CLASSIC_ROUND:
                case MessageType.ADD_ADDITIONAL_MINUTE:
                case MessageType.TIME_EXPIRED:
                case MessageType.CANCEL_PREVIOUS_ROUND:
                    return new RoundNumPayload(payloadJson);
                case MessageType.ASK_GAME_ABANDON:
                case MessageType.TRY_ABANDON_GAME:
                    return new TryAbandonGamePayload(payloadJson);
                case MessageType.GAME_STATUS:
                    // GAME_STATUS and ROOM_PLAYER_INFOS_LIST near the end return the same generic
                    // room player-info payload. It is closed over ClassicOnlinePlayer so that
                    // player entries come back as classic players.
                    return new RoomPlayerInfosPayload<ClassicOnlinePlayer>(payloadJson);
                // TCHAT
                case MessageType.PAUSE_GAME:
                case MessageType.RESUME_GAME:
                case MessageType.PLAYER_ASKS_BACK_TO_LOBBY:
                case MessageType.ASK_ADJOURN_GAME_ACCEPTED:
                case MessageType.ASK_CANCEL_GAME_ACCEPTED:
                case MessageType.START_NEW_GAME_WITH_SAME_PLAYERS_ACCEPTED:
                case MessageType.TCHAT_MESSAGE_CONFIRMATION:
                case MessageType.TCHAT_MESSAGE_SPAM:
                case MessageType.GIVE_RANKED_MATCH_INVITATION:
                case MessageType.CONTINUE_WAITING:
                    return new GameRoomIdPayload(payloadJson);
                case MessageType.RETRIEVE_RANKING:
                    return new RetrieveRankingPayload(payloadJson);
                case MessageType.CLASSIC_ROUND_DRAWN_LETTERS:
                case MessageType.DRAW_LETTERS:
                case MessageType.CLASSIC_DRAW_LETTERS:
                    return new ClassicDrawnLettersPayload(payloadJson);

                // SET_NOTIFICATION_TOKEN above and this type both produce
                // NotificationTokenPayload.
                case MessageType.NOTIFICATION_TOKEN:
                    return new NotificationTokenPayload(payloadJson);
                case MessageType.REJOIN_MATCH_BY_EMAIL:
                    return new GameRoomIdPayload(payloadJson);
                case MessageType.PLAYER_NOT_CONNECTED:
                case MessageType.TRY_CHOOSE_DELAYED_GAME_OPPONENT:
                    return new PlayerIdPayload(payloadJson);
                case MessageType.FIND_MATCHMAKING_GAME:
                    return new FindMatchmakingGamePayload(payloadJson);
                case MessageType.MATCHMAKING_GAME_FOUND:
                    return new MatchIdPayload(payloadJson);
                case MessageType.MATCHMAKING_GAME_SETTINGS_LIST_RESPONSE:
                case MessageType.MATCHMAKING_GAME_SETTINGS_LIST:
                    return new MatchmakingGameSettingsListPayload(payloadJson);
                case MessageType.MATCHMAKING_GAME_TYPE_RESPONSE:
                case MessageType.MATCHMAKING_GAME_SETTINGS_LIST_EMPTY:
                    return new MatchmakingGameTypePayload(payloadJson);
                // Declines and refusals share one payload class, and the matching requests below
                // share another. A request and its answer therefore parse to different types.
                case MessageType.DECLINE_CANCEL_GAME:
                case MessageType.DECLINE_ADJOURN_GAME:
                case MessageType.DECLINE_NEW_GAME_AFTER_ABANDON:
                case MessageType.ASK_ADJOURN_GAME_DECLINED:
                case MessageType.ASK_CANCEL_GAME_DECLINED:
                case MessageType.START_NEW_GAME_WITH_SAME_PLAYERS_DECLINED:
                case MessageType.GAME_NOT_ADJOURNED:
                    return new DeclineCancelAdjournOrNewGamePayload(payloadJson);
                case MessageType.ASK_CANCEL_GAME:
                case MessageType.ASK_ADJOURN_GAME:
                case MessageType.ASK_NEW_GAME_AFTER_ABANDON:
                case MessageType.START_NEW_GAME_WITH_SAME_PLAYERS:
                    return new AskCancelAdjournOrNewGamePayload(payloadJson);
                case MessageType.BEST_WORD:
                    return new BestWordPayload(payloadJson);
                // OLD:
                case MessageType.GO_TO_NEXT_ROUND: // @deprecated
                case MessageType.GO_TO_NEXT_ROUND_PLAYER_REFUSED_NEW_ROUND:
                case MessageType.CLASSIC_GO_TO_NEXT_ROUND:
                case MessageType.CLASSIC_GAME_ENDED_READY_TO_NEW_GAME:
                    return new GoToNextClassicRoundPayload(payloadJson);
                // DG:
                case MessageType.GO_TO_NEXT_CLASSIC_ROUND:
                case MessageType.GO_TO_NEXT_CLASSIC_ROUND_PLAYER_REFUSED_NEW_ROUND:
                case MessageType.CLASSIC_GAME_ENDED:
                    return new GoToNextDgClassicRoundPayload(payloadJson);

                // ANNCEMENT OLD -> DEPRECATED:
                case MessageType.DRAW_CONFIRMED:
                    return new ClassicContestResultPayload(payloadJson);
                case MessageType.ONE_MORE_MINUTE:
                case MessageType.ADDITIONAL_MINUTE_STARTED:
                    return new AdditionalMinuteInfoPayload(payloadJson);

                // Resumed-match and spectator notices both carry the connected players and
                // spectators as ClassicSpecPlayersInfoPayload.
                case MessageType.MATCH_RESUMED_CONNECTED_PLAYERS_AND_SPECTATORS:
                case MessageType.CLASSIC_SPEC_INFO:
                    return new ClassicSpecPlayersInfoPayload(payloadJson);

                // MatchIdPayload:
                case MessageType.GET_SIMPLE_GAME_STATUS:
                case MessageType.REJOIN_OLD_MATCH:
                    return new MatchIdPayload(payloadJson);

                case MessageType.PLAYERS_RANKING:
                case MessageType.SEND_RANKING:
                    return new PlayersRankingPayload(payloadJson);

                // Every failure or refusal listed here, plus PLAYERS_LIST_KO further down, parses
                // as a plain error message payload.
                case MessageType.CREATE_ROOM_KO:
                case MessageType.INVALID_WORD:
                case MessageType.VALIDATE_WORD_KO:
                case MessageType.TOOK_TOO_LONG:
                case MessageType.ERROR_MESSAGE:
                case MessageType.ERROR_ANSWER:
                case MessageType.BACKUP_PROBLEM:
                case MessageType.SERVER_BACKUP_PROBLEM:
                case MessageType.DELAYED_GAME_NOT_ALLOWED:
                case MessageType.DG_GAME_ACCEPT_PROBLEM:
                case MessageType.MATCHMAKING_GAME_SETTINGS_LIST_RETRIEVING_FAILED:
                case MessageType.RETRIEVING_MATCH_FAILED:
                case MessageType.SEND_RANKING_ERROR:
                case MessageType.PLAYER_STOPPED_PLAYING:
                    return new ErrorMessagePayload(payloadJson);

                // Player info and rank changes all parse as an Elo update payload.
                case MessageType.YOUR_PLAYER_INFO:
                case MessageType.PLAYER_INFO:
                case MessageType.NEW_RANK:
                case MessageType.NEW_RANK_EVOL:
                    return new EloUpdatePayload(payloadJson);   // Remplaçable par WelcomeBackPayload

                // PlayerPayload Connection :
                case MessageType.CONNECTION:
                case MessageType.WELCOME:
                case MessageType.PLAYER_CONNECTED:
                case MessageType.PLAYER_DISCONNECTED:
                case MessageType.CLASSIC_ROUND_RESULT:
                case MessageType.ALLOWED_TO_PLAY_DELAYED_GAME:
                    return new OnlinePlayerPayload<ClassicOnlinePlayer>(payloadJson);
                case MessageType.PLAYER_CONNECTION_OK:
                    // The classic connection-ok body: it adds the DG list and any live match id to
                    // the base connection fields.
                    return new ClassicPlayerConnectionOkPayload(payloadJson);

                // Both connectivity failures parse to the same player-and-error payload, typed for
                // classic players.
                case MessageType.NO_INTERNET:
                case MessageType.NO_SERVER_CONNECTION:
                    return new PlayerErrorMessagePayload<ClassicOnlinePlayer>(payloadJson);
                case MessageType.GAMES_INFO:
                case MessageType.UPDATE_PERSISTENT_PLAYERS_INFOS:
                    return new PersistentGamePlayersInfosPayload<ClassicOnlinePlayer>(payloadJson);
                    
                // Lost-info and forced DG abandon bodies add a player_index to the match id and
                // player id. That key is required, because its constructor casts it to int.
                case MessageType.LOST_INFO:
                case MessageType.FORCE_ABANDON_DG_GAME:
                    return new MatchIdPlayerIdAndIndexPayload(payloadJson);
                case MessageType.GET_PLAYERS_LIST:
                case MessageType.PLAYERS_LIST_REQUEST:
                    return new PlayersListRequestPayload(payloadJson);
                case MessageType.PLAYERS_LIST_ANSWER:
                case MessageType.PLAYERS_LIST_REQUEST_RESPONSE:
                    return new PlayersListRequestResponsePayload(payloadJson);
                case MessageType.PLAYERS_LIST_KO:
                    return new ErrorMessagePayload(payloadJson);
                // Both the try and the forced connection as a player use the same payload class.
                case MessageType.TRY_CONNECT_AS_PLAYER:
                case MessageType.FORCE_CONNECT_AS_PLAYER:
                    return new ConnectAsNotLicenciePayload(payloadJson);
                case MessageType.ROOM_PLAYER_INFOS_LIST:
                    return new RoomPlayerInfosPayload<ClassicOnlinePlayer>(payloadJson);
                // A type not matched above is resolved by the base helper. Any classic case
                // written in this switch therefore takes precedence over the base mapping for the
                // same type.
                default:
                    return base.GetPayload(messageType, payloadJson);
            }
        }    
    }
}
