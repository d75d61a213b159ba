namespace TalreLia.utils
{
    /// <summary>
    /// Entries of the in-game "More" menu (icons in MoreMenuItemsHelper); DIVIDER is a separator line.
    /// </summary>
    public enum MoreMenuItem
    {
        SETTINGS,
        START_NEW_GAME,
        SWITCH_TO_SPECTATOR,
        QUIT_GAME,
        LEAVE_ROOM,
        EXPORT_GAME_TO_PDF,
        RELIQUATE,
        ROAD_MAP,
        PAUSE_RESUME_GAME,
        CHRONO_OPTIONS,
        CANCEL_CURRENT_OR_BACK_TO_PREVIOUS_ROUND,
        TOURNAMENT_GAME_RESULTS,
        CHOOSE_NARRATOR_VOICE,
        TIME_BETWEEN_ROUNDS,
        ABANDON_GAME,
        CANCEL_GAME,
        ADJOURN_GAME,
        MAKE_OPPONENT_ABANDON_GAME,
        CANCEL_PREVIOUS_ROUND,
        DELAYED_GAMES,
        DIVIDER
    }
}
