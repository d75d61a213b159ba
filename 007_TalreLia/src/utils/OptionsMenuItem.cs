namespace TalreLia.utils
{
    /// <summary>
    /// Entries of the options menu, in display order (labels and keys in OptionsMenuItemHelper).
    /// </summary>
    public enum OptionsMenuItem
    {
        KEEP_SCREEN_ON,
        ENABLE_ALERTS_SOUND,
        ENABLE_ALERTS_VIBRATION,
        DISPLAY_ALPHANUMERIC,
        SORT_LETTERS_ALPHABETICALLY,
        DISPLAY_BONUS_CASES_TEXT,
        ENABLE_AUTOMATIC_PAUSE,
        SIMPLIFIED_ENTRY,
        SIMPLIFIED_VALIDATION,
        RIGHT_CLICK_FOR_VERTICAL_ENTRY,
        SELECTED_WORD_HIGHLIGHT,
        LETTERS_ABOVE_BOARD,
        ALWAYS_DISPLAY_RELIQUATE,
        INCREASE_HAND_LETTERS_SIZE,
        SMOOTH_COLORS,
        REDUCE_BOARD_SIZE,
        FULL_SCREEN,
        INCREASE_TILES_SPACE,
        SORT_BATTLE_PLAYERS_BY_SCORE
    }
}
