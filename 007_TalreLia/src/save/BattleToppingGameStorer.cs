/*
 * Supplies the storage keys used when saving and restoring a battle game to the ToppingGameStorer
 * base class. Every key starts with "store_battle_", which keeps battle data apart from the
 * "store_topping_" keys of NormalToppingGameStorer. The class has no logic of its own; the base
 * class decides how each key is used.
 */
using TalreLia.game;
using Newtonsoft.Json.Linq;

namespace TalreLia.save
{
    public class BattleToppingGameStorer : ToppingGameStorer
    {
        /// <summary>
        /// Each override only returns a constant, so renaming a string here means values saved
        /// earlier under the old string are no longer looked up under that key.
        /// </summary>
        protected override string StoreBoardLettersKey => "store_battle_board_letters_key_key";
        protected override string StoreLastHistoryMoveHandLettersKey => "store_battle_last_history_move_hand_letters_key";
        protected override string StoreLastHistoryMoveWordsListKey => "store_battle_last_history_move_words_list_key";
        protected override string StoreLastHistoryMoveChosenWordIndexKey => "store_battle_last_history_move_chosen_word_index_key";
        protected override string StoreHandLettersKey => "store_battle_hand_letters_key";
        protected override string StoreMaxScoreKey => "store_battle_max_score_key";
        protected override string StoreMovesNumberKey => "store_battle_moves_number_key";
        protected override string StoreOdsNumKey => "store_battle_ods_num_key";
        protected override string StoreUserScoreKey => "store_battle_user_score_key";
        protected override string StoreUserToppingScoreKey => "store_battle_user_topping_score_key";
        protected override string StoreUserWordIndexKey => "store_battle_user_word_index_key";
        protected override string StoreMovesHistoryKey => "store_battle_moves_history_key";
        protected override string StoreGameReplayFilePathKey => "store_battle_game_replay_filepath_key";
        protected override string StoreGameReplayIsPathRelativeKey => "store_battle_game_replay_is_path_relative_key";
    }
}
