/*
 * Gives a display priority to a delayed-game match for one player. States where the player must
 * act score higher: for example, IN_PROGRESS gives 90 on the player's turn and 80 otherwise, while
 * CANCELED gives 0. An unknown state throws.
 */
using System;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.connection.clientserver.serverbackup;

namespace Classic.connection.serverbackup
{
    public static class MatchStateHelper
    {
        public static int GetPriority(ClassicDgSimpleInfo dgInfo, string myId)
        {
            switch (dgInfo.State)
            {
                // Each guarded case must come before its unguarded twin. When the when-clause
                // fails, matching falls through to the plain case below, so reordering a pair
                // would change the results.
                case MatchState.CAN_FORCE_OPP_ABANDON when !dgInfo.IsMyTurn(myId) : return 88;
                case MatchState.CAN_FORCE_OPP_ABANDON : return 100;
                case MatchState.REMIND_TO_PLAY when !dgInfo.IsMyTurn(myId): return 80;
                case MatchState.REMIND_TO_PLAY : return 95;
                case MatchState.IN_PROGRESS when !dgInfo.IsMyTurn(myId) : return 80;
                case MatchState.IN_PROGRESS : return 90;
                case MatchState.WAIT_FOR_CANCEL when !dgInfo.DidAskedForCancel(myId, false) : return 80;
                case MatchState.WAIT_FOR_CANCEL : return 85;
                case MatchState.WAIT_FOR_OPPONENT_ACCEPT when !dgInfo.IsWaitingForMyAcceptation(myId) : return 50;
                case MatchState.WAIT_FOR_OPPONENT_ACCEPT : return 90;
                case MatchState.WAIT_FOR_OPPONENT : return 50;
                case MatchState.ADJOURNED : return 60;
                case MatchState.ENDED : return 40;
                case MatchState.CANCELED : return 0;
                default:
                    throw new ArgumentOutOfRangeException(nameof(dgInfo.State), dgInfo.State, null);
            }
        }
    }
}
