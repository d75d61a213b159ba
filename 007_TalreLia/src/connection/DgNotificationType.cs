/*
 * Notification kinds, from invitations and opponent moves to game ends and play reminders.
 */
namespace TalreLia.connection
{
    public enum DgNotificationType
    {
        INVITATION, OPPONENT_PLAYED, OPPONENT_ASKED_CANCEL, GAME_ENDED, REMIND_TO_PLAY, CAN_MAKE_OPP_ABANDON
    }
}
