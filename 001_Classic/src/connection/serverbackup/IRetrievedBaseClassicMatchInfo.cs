/*
 * Describes a classic match as read back from backup: its id, state, game context, player entries,
 * start and optional adjournment dates, scores, ranked flag, global settings, and the ids of a
 * forfeiting player and of one asking to cancel. MatchState lists the states such a record can
 * hold. DgCleaningType lists categories whose names overlap several of those states.
 */
using TalreLia.connection.clientserver;
using TalreLia.connection.clientserver.serverbackup;
using System;
using System.Collections.Generic;

namespace Classic.connection.serverbackup
{
    public interface IRetrievedBaseClassicMatchInfo
    {
        int MatchId { get; }
        MatchState State { get; }
        GameContextBackupJson GameContext { get; }
        List<PlayerInfoInBackupJson> Players { get; }
        DateTime? AdjournmentDate { get; }
        DateTime StartDate { get; }
        List<int> Scores { get; }
        bool IsRanked { get; }
        GlobalGameSettings GlobalGameSettings { get; }
        string ForfeitPlayerId { get; }
        string PlayerIdAskingForCancel { get; }
    }

    public enum MatchState
    {
        IN_PROGRESS,
        ADJOURNED,
        ENDED,
        CANCELED,
        WAIT_FOR_OPPONENT,
        WAIT_FOR_CANCEL,
        WAIT_FOR_OPPONENT_ACCEPT,
        REMIND_TO_PLAY,
        CAN_FORCE_OPP_ABANDON
    }

    public enum DgCleaningType
    {
        MM_WITHOUT_OPPONENT,
        INACTIVE_MATCH,
        NO_OPPONENT_ANSWER,
        REMIND_TO_PLAY,
        CAN_FORCE_ABANDON
    }
}
