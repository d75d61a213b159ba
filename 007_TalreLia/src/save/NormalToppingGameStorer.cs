/*
 * Supplies the storage keys for a normal topping game to the ToppingGameStorer base class, each
 * prefixed "store_topping_" so that they do not clash with the battle keys. The board letters key
 * uses "plate" and the topping score key uses "average" in their strings, unlike the property
 * names.
 */
namespace TalreLia.save
{
    public class NormalToppingGameStorer : ToppingGameStorer
    {
        /// <summary>
        /// Renaming any of these strings leaves values saved earlier under the old string out of
        /// reach through this key.
        /// </summary>
        protected override string StoreBoardLettersKey => "store_topping_plate_letters_key";
        protected override string StoreLastHistoryMoveHandLettersKey => "store_topping_last_history_move_hand_letters_key";
        protected override string StoreLastHistoryMoveWordsListKey => "store_topping_last_history_move_words_list_key";
        protected override string StoreLastHistoryMoveChosenWordIndexKey => "store_topping_last_history_move_chosen_word_index_key";
        protected override string StoreHandLettersKey => "store_topping_hand_letters_key";
        protected override string StoreMaxScoreKey => "store_topping_max_score_key";
        protected override string StoreMovesNumberKey => "store_topping_moves_number_key";
        protected override string StoreOdsNumKey => "store_topping_ods_num_key";
        protected override string StoreUserScoreKey => "store_topping_user_score_key";
        protected override string StoreUserToppingScoreKey => "store_topping_user_average_score_key";
        protected override string StoreUserWordIndexKey => "store_topping_user_word_index_key";
        protected override string StoreMovesHistoryKey => "store_topping_moves_history_key";
        protected override string StoreGameReplayFilePathKey => "store_topping_game_replay_filepath_key";
        protected override string StoreGameReplayIsPathRelativeKey => "store_topping_game_replay_is_path_relative_key";
    }
}
