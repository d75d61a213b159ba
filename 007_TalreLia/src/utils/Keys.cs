/*
 * Defines the string keys under which the app stores and reads back its persisted values: user
 * parameters, per-mode game options and chrono settings, saved in-progress training, topping and
 * battle games, online battle choices, version checks, one-time explanation bubbles, window
 * geometry and stored login data. Only the string value reaches storage. Two constants must
 * therefore never share a value, and changing a value leaves anything saved under the old string
 * unread. Almost every entry is const, so its value is compiled into each place that uses it. The
 * two static readonly keys near the end are built at type initialization instead.
 */
namespace TalreLia.utils
{
    /// 
    /// Set of keys that are used to store & retrieve data
    /// For compatibility reasons, changes on constant values should be done only with caution
    /// 
    public static class Keys
    {
        // Activation keys
        public const string TALRELIA_STORED_ACTIVATION_KEY = "talrelia_stored_activation_key";
        /// <summary>
        /// The value says activation while the constant name says JWT. Callers use the name but
        /// stored data sits under the value, so renaming the constant is harmless and changing the
        /// string is not.
        /// </summary>
        public const string STORED_MOBILE_JWT_KEY = "stored_mobile_activation_key";

        // Parameters keys
        public const string KEEP_SCREEN_ON_KEY = "keep_screen_on_key";
        /// <summary>
        /// Most parameter values are the constant name in lower case, but several differ
        /// (simplified entry, full screen, tile space below). When tracing a stored setting, search
        /// for the value string rather than the constant name.
        /// </summary>
        public const string ENABLE_ALERT_SOUND_KEY = "enable_alert_sound_key";
        /// <summary>
        /// Sound and vibration alerts are separate entries, so either can be on without the other.
        /// </summary>
        public const string ENABLE_ALERT_VIBRATE_KEY = "enable_alert_vibrate_key";
        public const string SHOULD_DISPLAY_ALPHANUMERIC_KEY = "should_display_alphanumeric_key";
        public const string ENABLE_LETTERS_ALPHABETIC_SORTING_KEY = "enable_letters_alphabetic_sorting_key";
        public const string DISPLAY_CASES_BONUSES_KEY = "display_cases_bonuses_key";
        public const string AUTOMATIC_PAUSE_KEY = "automatic_pause_key";
        /// <summary>
        /// The value has no wpf part, even though the constant name does.
        /// </summary>
        public const string ENABLE_WPF_SIMPLIFIED_ENTRY_KEY = "enable_simplified_entry_key";
        public const string ENABLE_SIMPLIFIED_VALIDATION_KEY = "enable_simplified_validation_key";
        public const string RIGHT_CLICK_FOR_VERTICAL_ENTRY_KEY = "right_click_for_vertical_entry_key";
        public const string SELECTED_WORD_HIGHLIGHT_KEY = "selected_word_highlight_key";
        public const string LETTERS_ABOVE_BOARD_KEY = "letters_above_board_key";
        public const string ALWAYS_DISPLAY_RELIQUATE_KEY = "always_display_reliquate_key";
        public const string INCREASE_HAND_LETTERS_SIZE_KEY = "increase_hand_letters_size_key";
        public const string SMOOTH_COLORS_KEY = "smooth_colors_key";
        public const string REDUCE_BOARD_SIZE_KEY = "reduce_board_size_key";
        /// <summary>
        /// Stored as display_in_full_screen_key, which is longer than the constant name suggests.
        /// </summary>
        public const string FULL_SCREEN_KEY = "display_in_full_screen_key";
        /// <summary>
        /// The value uses tile in the singular where the name says TILES.
        /// </summary>
        public const string INCREASE_TILES_SPACE_KEY = "increase_tile_space_key";
        public const string SORT_BATTLE_PLAYERS_BY_SCORE_KEY = "sort_battle_players_by_score_key";

        // Game options keys
        public const string LAUNCHES_NUMBER_KEY = "launches_number";

        // Current session keys
        public const string CURRENT_TOURNAMENT_SESSION_INTERNAL_ID_KEY = "current_tournament_session_internal_id_key"; // previously "current_session_internal_id"
        

        // Options keys
        public const string FREE_TRAINING_PULLED_LETTERS_NUMBERS_KEY = "free_training_pulled_letters_numbers_key";
        /// <summary>
        /// Options are kept per mode, free training and topping, under separate strings, so setting
        /// one mode's value leaves the other's untouched. A new mode needs its own unique strings
        /// rather than reusing these.
        /// </summary>
        public const string TOPPING_PULLED_LETTERS_NUMBERS_KEY = "topping_pulled_letters_numbers_key";
        public const string FREE_TRAINING_MAX_PLAYED_LETTERS_NUMBERS_KEY = "free_training_max_played_letters_numbers_key";
        public const string TOPPING_MAX_PLAYED_LETTERS_NUMBERS_KEY = "topping_max_played_letters_numbers_key";
        public const string FREE_TRAINING_SCRABBLE_BONUS_VALUES_KEY = "free_training_scrabble_bonus_values_key";
        public const string TOPPING_SCRABBLE_BONUS_VALUES_KEY = "topping_scrabble_bonus_values_key";
        public const string FREE_TRAINING_IS_JOKER_GAME_KEY = "free_training_is_joker_game_key";
        public const string TOPPING_IS_JOKER_GAME_KEY = "topping_is_joker_game_key";

        /// <summary>
        /// Custom-game keys repeat the option set for three modes, adding battle. Their strings are
        /// distinct from the plain keys above, so a custom game's choices are stored apart from the
        /// default ones.
        /// </summary>
        public const string FREE_TRAINING_CUSTOM_GAME_PULLED_LETTERS_NUMBERS_KEY = "free_training_custom_game_pulled_letters_numbers_key";
        public const string TOPPING_CUSTOM_GAME_PULLED_LETTERS_NUMBERS_KEY = "topping_custom_game_pulled_letters_numbers_key";
        public const string BATTLE_CUSTOM_GAME_PULLED_LETTERS_NUMBERS_KEY = "battle_custom_game_pulled_letters_numbers_key";
        public const string FREE_TRAINING_CUSTOM_GAME_MAX_PLAYED_LETTERS_NUMBERS_KEY = "free_training_custom_game_max_played_letters_numbers_key";
        public const string TOPPING_CUSTOM_GAME_MAX_PLAYED_LETTERS_NUMBERS_KEY = "topping_custom_game_max_played_letters_numbers_key";
        public const string BATTLE_CUSTOM_GAME_MAX_PLAYED_LETTERS_NUMBERS_KEY = "battle_custom_game_max_played_letters_numbers_key";
        public const string FREE_TRAINING_CUSTOM_GAME_SCRABBLE_BONUS_VALUES_KEY = "free_training_custom_game_scrabble_bonus_values_key";
        public const string TOPPING_CUSTOM_GAME_SCRABBLE_BONUS_VALUES_KEY = "topping_custom_game_scrabble_bonus_values_key";
        public const string BATTLE_CUSTOM_GAME_SCRABBLE_BONUS_VALUES_KEY = "battle_custom_game_scrabble_bonus_values_key";


        // Chrono settings keys
        [System.Obsolete("FREE_TRAINING_TIME_MODE_KEY is deprecated, use TimeSettings instead.")]
        public const string FREE_TRAINING_TIME_MODE_KEY = "free_training_time_mode_key";
        /// <summary>
        /// Obsolete with only a message, so each remaining reference compiles with a warning, not
        /// an error. The constant and its string still exist, and removing them would break such
        /// references.
        /// </summary>
        [System.Obsolete("TOPPING_TIME_MODE_KEY is deprecated, use TimeSettings instead.")]
        public const string TOPPING_TIME_MODE_KEY = "topping_time_mode_key";
        /// <summary>
        /// Plain round time and chrono keys exist for free training and topping only; battle gets
        /// these settings only through the custom-game keys below.
        /// </summary>
        public const string FREE_TRAINING_ROUND_TIME_KEY = "free_training_round_time_key";
        public const string TOPPING_ROUND_TIME_KEY = "topping_round_time_key";
        public const string FREE_TRAINING_IS_CHRONO_ENABLED_KEY = "free_training_is_chrono_enabled_key";
        public const string TOPPING_IS_CHRONO_ENABLED_KEY = "topping_is_chrono_enabled_key";

        /// <summary>
        /// Every custom round time and chrono value carries custom_game_ after the mode prefix.
        /// </summary>
        public const string FREE_TRAINING_CUSTOM_GAME_ROUND_TIME_KEY = "free_training_custom_game_round_time_key";
        public const string TOPPING_CUSTOM_GAME_ROUND_TIME_KEY = "topping_custom_game_round_time_key";
        public const string BATTLE_CUSTOM_GAME_ROUND_TIME_KEY = "battle_custom_game_round_time_key";
        public const string FREE_TRAINING_CUSTOM_GAME_IS_CHRONO_ENABLED_KEY = "free_training_custom_game_is_chrono_enabled_key";
        public const string TOPPING_CUSTOM_GAME_IS_CHRONO_ENABLED_KEY = "topping_custom_game_is_chrono_enabled_key";
        public const string BATTLE_CUSTOM_GAME_IS_CHRONO_ENABLED_KEY = "battle_custom_game_is_chrono_enabled_key";

        /// <summary>
        /// Unlike round time, the plain alarm set includes battle. Each mode has one alarm time
        /// plus independent flags for a first and a second alarm.
        /// </summary>
        public const string FREE_TRAINING_ALARM_TIME_KEY = "free_training_alarm_time_key";
        public const string TOPPING_ALARM_TIME_KEY = "topping_alarm_time_key";
        public const string BATTLE_ALARM_TIME_KEY = "battle_alarm_time_key";
        /// <summary>
        /// The alarm flags are stored apart from the alarm time, so turning both alarms off can
        /// still leave a time value saved.
        /// </summary>
        public const string FREE_TRAINING_IS_FIRST_ALARM_ENABLED_KEY = "free_training_is_first_alarm_enabled_key";
        public const string TOPPING_IS_FIRST_ALARM_ENABLED_KEY = "topping_is_first_alarm_enabled_key";
        public const string BATTLE_IS_FIRST_ALARM_ENABLED_KEY = "battle_is_first_alarm_enabled_key";
        public const string FREE_TRAINING_IS_SECOND_ALARM_ENABLED_KEY = "free_training_is_second_alarm_enabled_key";
        public const string TOPPING_IS_SECOND_ALARM_ENABLED_KEY = "topping_is_second_alarm_enabled_key";
        public const string BATTLE_IS_SECOND_ALARM_ENABLED_KEY = "battle_is_second_alarm_enabled_key";

        /// <summary>
        /// These custom alarm strings use custom_ without the game_ part found in the custom round
        /// time and chrono strings, so a key assembled from one family's pattern would not match
        /// the other family.
        /// </summary>
        public const string FREE_TRAINING_CUSTOM_ALARM_TIME_KEY = "free_training_custom_alarm_time_key";
        public const string TOPPING_CUSTOM_ALARM_TIME_KEY = "topping_custom_alarm_time_key";
        public const string BATTLE_CUSTOM_ALARM_TIME_KEY = "battle_custom_alarm_time_key";
        public const string FREE_TRAINING_CUSTOM_IS_FIRST_ALARM_ENABLED_KEY = "free_training_custom_is_first_alarm_enabled_key";
        public const string TOPPING_CUSTOM_IS_FIRST_ALARM_ENABLED_KEY = "topping_custom_is_first_alarm_enabled_key";
        public const string BATTLE_CUSTOM_IS_FIRST_ALARM_ENABLED_KEY = "battle_custom_is_first_alarm_enabled_key";
        public const string FREE_TRAINING_CUSTOM_IS_SECOND_ALARM_ENABLED_KEY = "free_training_custom_is_second_alarm_enabled_key";
        public const string TOPPING_CUSTOM_IS_SECOND_ALARM_ENABLED_KEY = "topping_custom_is_second_alarm_enabled_key";
        public const string BATTLE_CUSTOM_IS_SECOND_ALARM_ENABLED_KEY = "battle_custom_is_second_alarm_enabled_key";


        // Training level keys
        public const string TOPPING_VOC_LEVEL_KEY = "topping_voc_level_key";
        /// <summary>
        /// Topping has more level-related entries than free training: a mode selector and a penalty
        /// value, both with topping-only strings.
        /// </summary>
        public const string FREE_TRAINING_VOC_LEVEL_KEY = "free_training_voc_level_key";
        public const string TOPPING_MODE_KEY = "topping_mode_key";
        public const string TOPPING_TOP_NOT_FOUND_PENALTY_SEC_KEY = "topping_top_not_found_penalty_sec_key";
        
        // Version checks keys
        public const string FIRST_DATE_LAUNCH_KEY = "first_date_launch";
        
        /// <summary>
        /// The online and stored versions are separate entries, so both can be read and compared;
        /// the licencies file version is kept apart from the app's own version.
        /// </summary>
        public const string TALRELIA_ONLINE_VERSION_KEY = "talrelia_online_version_key";
        public const string TALRELIA_STORED_VERSION_KEY = "talrelia_stored_version_key";
        public const string LICENCIES_FILE_LOCAL_VERSION_KEY = "licencies_file_local_version_key";

        // The keys for storing the current training game before closing it, in order to retrieve it later
        public const string STORE_TRAINING_BOARD_LETTERS_KEY = "store_training_plate_letters_key";
        /// <summary>
        /// The training, topping and battle save groups store one field per key and mirror each
        /// other field for field, except that only topping and battle have a user topping score
        /// key. In the training group the board letters value on the line above says plate rather
        /// than board.
        /// </summary>
        public const string STORE_TRAINING_LAST_HISTORY_MOVE_HAND_LETTERS_KEY = "store_training_last_history_move_hand_letters_key";
        public const string STORE_TRAINING_LAST_HISTORY_MOVE_WORDS_LIST_KEY = "store_training_last_history_move_words_list_key";
        public const string STORE_TRAINING_LAST_HISTORY_MOVE_CHOSEN_WORD_INDEX_KEY = "store_training_last_history_move_chosen_word_index_key";
        public const string STORE_TRAINING_HAND_LETTERS_KEY = "store_training_hand_letters_key";
        public const string STORE_TRAINING_MAX_SCORE_KEY = "store_training_max_score_key";
        public const string STORE_TRAINING_MOVES_NUMBER_KEY = "store_training_moves_number_key";
        public const string STORE_TRAINING_ODS_NUM_KEY = "store_training_ods_num_key";
        public const string STORE_TRAINING_USER_SCORE_KEY = "store_training_user_score_key";
        public const string STORE_TRAINING_USER_WORD_INDEX_KEY = "store_training_user_word_index_key";
        /// <summary>
        /// This value has no training_ part, unlike the rest of its group, and it differs from the
        /// topping and battle history strings.
        /// </summary>
        public const string STORE_TRAINING_MOVES_HISTORY_KEY = "store_moves_history_key";
        public const string STORE_TRAINING_GAME_REPLAY_FILEPATH_KEY = "store_training_game_replay_filepath_key";
        /// <summary>
        /// Pairs with the replay file path key above; topping and battle each have the same pair.
        /// </summary>
        public const string STORE_TRAINING_GAME_REPLAY_IS_PATH_RELATIVE_KEY = "store_training_game_replay_is_path_relative_key";

        // The keys for storing the current topping game before closing it, in order to retrieve it later
        public const string STORE_TOPPING_BOARD_LETTERS_KEY = "store_topping_plate_letters_key";
        /// <summary>
        /// As in the training group, the board letters value on the line above says plate.
        /// </summary>
        public const string STORE_TOPPING_LAST_HISTORY_MOVE_HAND_LETTERS_KEY = "store_topping_last_history_move_hand_letters_key";
        public const string STORE_TOPPING_LAST_HISTORY_MOVE_WORDS_LIST_KEY = "store_topping_last_history_move_words_list_key";
        public const string STORE_TOPPING_LAST_HISTORY_MOVE_CHOSEN_WORD_INDEX_KEY = "store_topping_last_history_move_chosen_word_index_key";
        public const string STORE_TOPPING_HAND_LETTERS_KEY = "store_topping_hand_letters_key";
        public const string STORE_TOPPING_MAX_SCORE_KEY = "store_topping_max_score_key";
        public const string STORE_TOPPING_MOVES_NUMBER_KEY = "store_topping_moves_number_key";
        public const string STORE_TOPPING_ODS_NUM_KEY = "store_topping_ods_num_key";
        public const string STORE_TOPPING_USER_SCORE_KEY = "store_topping_user_score_key";
        /// <summary>
        /// The value says average score while the constant says topping score. The battle
        /// counterpart's value says topping score, so the two are not built from one pattern.
        /// </summary>
        public const string STORE_TOPPING_USER_TOPPING_SCORE_KEY = "store_topping_user_average_score_key";
        public const string STORE_TOPPING_USER_WORD_INDEX_KEY = "store_topping_user_word_index_key";
        public const string STORE_TOPPING_MOVES_HISTORY_KEY = "store_topping_moves_history_key";
        public const string STORE_TOPPING_GAME_REPLAY_FILEPATH_KEY = "store_topping_game_replay_filepath_key";
        public const string STORE_TOPPING_GAME_REPLAY_IS_PATH_RELATIVE_KEY = "store_topping_game_replay_is_path_relative_key";

        // The keys for storing the current battle game before closing it, in order to retrieve it later
        public const string STORE_BATTLE_BOARD_LETTERS_KEY = "store_battle_board_letters_key_key";
        /// <summary>
        /// The battle board letters value on the line above says board, not plate, and repeats its
        /// key suffix; stored battle boards depend on that exact string.
        /// </summary>
        public const string STORE_BATTLE_LAST_HISTORY_MOVE_HAND_LETTERS_KEY = "store_battle_last_history_move_hand_letters_key";
        public const string STORE_BATTLE_LAST_HISTORY_MOVE_WORDS_LIST_KEY = "store_battle_last_history_move_words_list_key";
        public const string STORE_BATTLE_LAST_HISTORY_MOVE_CHOSEN_WORD_INDEX_KEY = "store_battle_last_history_move_chosen_word_index_key";
        public const string STORE_BATTLE_HAND_LETTERS_KEY = "store_battle_hand_letters_key";
        public const string STORE_BATTLE_MAX_SCORE_KEY = "store_battle_max_score_key";
        public const string STORE_BATTLE_MOVES_NUMBER_KEY = "store_battle_moves_number_key";
        public const string STORE_BATTLE_ODS_NUM_KEY = "store_battle_ods_num_key";
        public const string STORE_BATTLE_USER_SCORE_KEY = "store_battle_user_score_key";
        public const string STORE_BATTLE_USER_TOPPING_SCORE_KEY = "store_battle_user_topping_score_key";
        public const string STORE_BATTLE_USER_WORD_INDEX_KEY = "store_battle_user_word_index_key";
        public const string STORE_BATTLE_MOVES_HISTORY_KEY = "store_battle_moves_history_key";
        public const string STORE_BATTLE_GAME_REPLAY_FILEPATH_KEY = "store_battle_game_replay_filepath_key";
        public const string STORE_BATTLE_GAME_REPLAY_IS_PATH_RELATIVE_KEY = "store_battle_game_replay_is_path_relative_key";


        // Online battle keys
        public const string STORED_IS_ROOM_PUBLIC_KEY = "stored_is_room_public_key";
        public const string STORED_PLAY_IN_TEAM_KEY = "stored_play_in_team_key";

        /// <summary>
        /// Battle rule settings each get their own stored_battle_settings_ string, independent of
        /// the per-mode chrono and option keys above.
        /// </summary>
        public const string STORED_BATTLE_SETTINGS_AUTHORIZED_INVALID_WORDS_NUMBER_KEY = "stored_battle_settings_authorized_invalid_words_number_key";
        public const string STORED_BATTLE_SETTINGS_INVALID_WORD_SEC_PENALTY_AMOUNT_KEY = "stored_battle_settings_invalid_word_sec_penalty_amount_key";
        public const string STORED_BATTLE_SETTINGS_POINTS_AMOUNT_RULE_KEY = "stored_battle_settings_points_amount_rule_key";
        public const string STORED_BATTLE_SETTINGS_POINT_ATTRIBUTION_RULE_KEY = "stored_battle_settings_point_attribution_rule_key";

        // Replay mode keys
        public const string IS_REPLAY_WORDS_LIST_VISIBLE = "is_topping_replay_words_list_visible";

        // Beta test keys
        public const string PLAYER_LICENSE_NUMBER_KEY = "player_license_number_key";

        // E-Scrabble Parameters keys
        public const string SELECT_LETTERS_AT_EACH_ROUND_KEY = "select_letters_at_each_round_key";
        /// <summary>
        /// The value drops the is_ prefix of the constant name.
        /// </summary>
        public const string IS_DUPLICATE_TOURNAMENT_MODE_KEY = "duplicate_tournament_mode_key";
        // E-Scrabble Debug keys
        public const string GAME_WITH_CONSEQUENT_SCORE_NUMBER_KEY = "GAME_WITH_CONSEQUENT_SCORE_NUMBER_KEY";

        // TalreLia Software related keys
        public const string LEVEL_UP_VOLUME_DISPLAY_NUMBER_KEY = "LEVEL_UP_VOLUME_DISPLAY_NUMBER_KEY"; // number of times the message about the level 
                                                                                                       // is displayed (max 3)
        public const string CAN_CONDENSE_REPLAY_GAME_TEXT_KEY = "CAN_CONDENSE_REPLAY_GAME_TEXT_KEY"; // boolean

        // Auto-check update keys
        public const string LAST_UPDATE_TIME_CHECKED_KEY = "LAST_UPDATE_TIME_CHECKED_KEY";
        /// <summary>
        /// From the debug key above onwards, many values are the constant name itself in upper
        /// case. Renaming such a constant by text replacement would also change its stored string
        /// and orphan saved values.
        /// </summary>
        public const string NEW_AVAILABLE_VERSION_KEY = "NEW_AVAILABLE_VERSION_KEY";

        //ScrollablePanel
        public const string RIGHT_PANEL_USER_WIDTH_KEY = "right_panel_user_width_key";

        // Templates key
        public const string ALERTS_BUBBLE_OK_KEY = "ALERTS_BUBBLE_OK_KEY";
        /// <summary>
        /// Each *_OK_KEY entry has its own string, so each explanation bubble or tip is tracked
        /// separately from the others.
        /// </summary>
        public const string INSERT_WORD_OK_KEY = "INSERT_WORD_OK_KEY";
        public const string BACKSPACE_BUBBLE_OK_KEY = "BACKSPACE_BUBBLE_OK_KEY";
        public const string TAKE_BACK_WORD_BUBBLE_OK_KEY = "TAKE_BACK_WORD_BUBBLE_OK_KEY";
        public const string VALIDATE_WORD_BUBBLE_OK_KEY = "VALIDATE_WORD_BUBBLE_OK_KEY";
        public const string CHECK_WORD_OK_KEY = "CHECK_WORD_OK_KEY";
        public const string MENU_OK_KEY = "MENU_OK_KEY";

        /// <summary>
        /// Free training bubbles come next, then topping explanations, then validation and
        /// end-of-round ones. This grouping is only by blank lines and has no effect on storage.
        /// </summary>
        public const string BUBBLES_EXPLANATION_FREE_TRAINING_OK_KEY = "BUBBLES_EXPLANATION_FREE_TRAINING_OK_KEY";
        public const string BEST_WORDS_LIST_OK_KEY = "BEST_WORDS_LIST_OK_KEY";
        public const string BEST_WORDS_LIST_EXPANDED_OK_KEY = "BEST_WORDS_LIST_EXPANDED_OK_KEY";
        public const string GO_TO_NEXT_ROUND_OK_KEY = "GO_TO_NEXT_ROUND_OK_KEY";
        public const string SAVE_WORD_OK_KEY = "SAVE_WORD_OK_KEY";
        public const string SAVED_WORD_OK_KEY = "SAVED_WORD_OK_KEY";

        public const string BUBBLES_EXPLANATION_CLASSIC_TOPPING_OK_KEY = "BUBBLES_EXPLANATION_CLASSIC_TOPPING_OK_KEY";
        public const string BUBBLES_EXPLANATION_TALRELIA_TOPPING_OK_KEY = "BUBBLES_EXPLANATION_TALRELIA_TOPPING_OK_KEY";

        public const string INVALID_WORD_VALIDATED_BUBBLE_OK_KEY = "INVALID_WORD_VALIDATED_BUBBLE_OK_KEY";
        public const string VALID_WORD_VALIDATED_BUBBLE_OK_KEY = "VALID_WORD_VALIDATED_BUBBLE_OK_KEY";
        public const string TOPPING_ROUND_ENDED_BUBBLE_OK_KEY = "TOPPING_ROUND_ENDED_BUBBLE_OK_KEY";
        public const string GAME_ENDED_BUBBLE_OK_KEY = "GAME_ENDED_BUBBLE_OK_KEY";

        public const string REPLAY_HIDE_LIST_BUBBLE_OK_KEY = "REPLAY_HIDE_LIST_BUBBLE_OK_KEY";

        public const string DISPLAY_CLUES_LIST_BUBBLE_OK_KEY = "DISPLAY_CLUES_LIST_BUBBLE_OK_KEY";

        public const string CLUES_BUBBLE_OK_KEY = "CLUES_BUBBLE_OK_KEY";

        public const string TOPPING_TALRELIA_EXPLANATION_BUBBLE_OK_KEY = "TOPPING_TALRELIA_EXPLANATION_BUBBLE_OK_KEY";

        public const string IS_UNSUBSCRIBED_PLAYER_KEY = "is_unsubscribed_player_key";

        /// <summary>
        /// Built at type initialization as topping_ods_num_9_key. Because it mixes a string with an
        /// int it cannot be const, so it can't appear where a constant is required, such as a case
        /// label. It is distinct from STORE_TOPPING_ODS_NUM_KEY.
        /// </summary>
        public static readonly string ToppingOdsNumKey = "topping_ods_num_" + 9 + "_key";
        /// <summary>
        /// Built the same way, giving free_training_ods_num_9_key, distinct from
        /// STORE_TRAINING_ODS_NUM_KEY.
        /// </summary>
        public static readonly string FreeTrainingOdsNumKey = "free_training_ods_num_" + 9 + "_key";

        // E-scrabble
        public const string FREE_GAME_TO_PLAY_NUM_KEY = "free_game_to_play_num_key";
        /// <summary>
        /// The value adds dialog to the wording of the constant name.
        /// </summary>
        public const string FREE_GAMES_EXPLANATION_KEY = "free_games_explanation_dialog_key";
        public const string E_SCRABBLE_CHAMPIONSHIP_NEWS_KEY = "e_scrabble_championship_1_news_key";

        // TalreLia window save
        public const string CUSTOM_WINDOW_WIDTH_KEY = "custom_window_width";
        /// <summary>
        /// The four window values have no _key suffix and together describe one saved window's size
        /// and position.
        /// </summary>
        public const string CUSTOM_WINDOW_HEIGHT_KEY = "custom_window_height";
        public const string CUSTOM_WINDOW_LEFT_KEY = "custom_window_left";
        public const string CUSTOM_WINDOW_TOP_KEY = "custom_window_top";

        // Password storing
        public const string PASSWORD_STORING_ENABLED_KEY = "password_storing_enabled_key";
        /// <summary>
        /// Player data and password each have their own string, separate from the enabling flag
        /// above.
        /// </summary>
        public const string STORED_PLAYER_JSON_KEY = "stored_player_json_key";
        public const string STORED_PLAYER_PASSWORD_KEY = "stored_player_password_key";

        // Tournament chat
        public const string IS_CHAT_EXPANDED_KEY = "is_chat_expanded_key";

        // Server Log
        public const string IS_SERVER_LOG_ENABLED_KEY = "is_server_log_enabled_key";

        // Tournament whitelist
        public const string IS_WHITELIST_ENABLED_KEY = "is_whitelist_enabled_key";

        // Classijeu
        public const string CLASSIJEU_NEWS_KEY = "classijeu_news_key";

        // Licensed players file check
        public const string LAST_LICENCIES_DB_CHECK_DATE_KEY = "last_licencies_db_check_date_key";

        // Duplicate Tournament Mode
        public const string DUPLICATE_TOURNAMENT_MODE_TIME_BETWEEN_ROUNDS_KEY = "duplicate_tournament_mode_time_between_rounds_key";
    }
}
