namespace TalreLia.utils.bubble
{
    /// <summary>
    /// Steps of the tutorial bubbles; every step has its types and its preferences key in BubbleStepHelper.
    /// </summary>
    public enum BubbleStep
    {
        CHECK_WORD,
        MENU,
        ALERTS,
        INSERT_WORD,
        BACKSPACE,
        TAKE_BACK_ALL_LETTERS,
        VALIDATE_WORD,
        BEST_WORDS_LIST,
        BEST_WORDS_LIST_EXPANDED,
        GO_TO_NEXT_ROUND,
        SAVE_WORD,
        SAVED_WORD,
        INVALID_WORD_VALIDATED,
        VALID_WORD_VALIDATED,
        TOPPING_ROUND_ENDED,
        GAME_ENDED,
        REPLAY_HIDE_LIST,
        TOPPING_TALRELIA_EXPLANATION,
        DISPLAY_CLUES_LIST,
        CLUES
    }
}
