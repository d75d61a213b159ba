/*
 * String keys for saved settings and stored game state, grouped by feature. The stored strings,
 * not the constant names, are what get compared, and several of them differ from their names: the
 * STORE_CLASSIC_* values use a "store_training_" prefix, and the moves history key has no mode
 * prefix. Changing a value produces a different key, which does not match entries saved under the
 * old string.
 */
namespace Classic.utils
{
	public static class ClassicKeys
	{

		// Bubbles explanations
		public const string BUBBLES_EXPLANATION_CLASSIC_OK_KEY = "BUBBLES_EXPLANATION_CLASSIC_OK_KEY";

		// Game Settings
		public const string CLASSIC_PULLED_LETTERS_NUMBERS_KEY = "classic_pulled_letters_numbers_key";
		public const string CLASSIC_MAX_PLAYED_LETTERS_NUMBERS_KEY = "classic_max_played_letters_numbers_key";
		public const string CLASSIC_SCRABBLE_BONUS_VALUES_KEY = "classic_scrabble_bonus_values_key";
		public const string CLASSIC_IS_JOKER_GAME_KEY = "classic_is_joker_game_key";
		public const string CLASSIC_CUSTOM_GAME_PULLED_LETTERS_NUMBERS_KEY = "classic_custom_game_pulled_letters_numbers_key";
		public const string CLASSIC_CUSTOM_GAME_MAX_PLAYED_LETTERS_NUMBERS_KEY = "classic_custom_game_max_played_letters_numbers_key";
		public const string CLASSIC_CUSTOM_GAME_SCRABBLE_BONUS_VALUES_KEY = "classic_custom_game_scrabble_bonus_values_key";
		public const string CLASSIC_VOC_LEVEL_KEY = "classic_voc_level_key";
		/// <summary>
		/// The integer placeholder prevents this from being a const, so it is a static readonly
		/// string built once as "classic_ods_num_9_key".
		/// </summary>
		public static readonly string ClassicOdsNumKey = $"classic_ods_num_{9}_key";

		// Moves History
		public const string STORE_CLASSIC_BOARD_LETTERS_KEY = "store_training_plate_letters_key";
		public const string STORE_CLASSIC_LAST_HISTORY_MOVE_HAND_LETTERS_KEY = "store_training_last_history_move_hand_letters_key";
		public const string STORE_CLASSIC_HAND_LETTERS_KEY = "store_training_hand_letters_key";
		public const string STORE_CLASSIC_MOVES_NUMBER_KEY = "store_training_moves_number_key";
		public const string STORE_CLASSIC_ODS_NUM_KEY = "store_training_ods_num_key";
		public const string STORE_CLASSIC_USER_SCORE_KEY = "store_training_user_score_key";
		/// <summary>
		/// Has no classic or training prefix, unlike the other keys in this group.
		/// </summary>
		public const string STORE_CLASSIC_MOVES_HISTORY_KEY = "store_moves_history_key";

		// Training Time Settings
		public const string CLASSIC_ROUND_TIME_KEY = "classic_round_time_key";
		public const string CLASSIC_IS_CHRONO_ENABLED_KEY = "classic_is_chrono_enabled_key";
		public const string CLASSIC_CUSTOM_TIME_PLAYER_TIME_KEY = "classic_custom_time_player_time_key";
		public const string CLASSIC_CUSTOM_TIME_IS_CHRONO_ENABLED_KEY = "classic_custom_time_is_chrono_enabled_key";

		// Training Chrono Options
		public const string CLASSIC_ALARM_TIME_KEY = "classic_alarm_time_key";
		public const string CLASSIC_IS_FIRST_ALARM_ENABLED_KEY = "classic_is_first_alarm_enabled_key";
		public const string CLASSIC_IS_SECOND_ALARM_ENABLED_KEY = "classic_is_second_alarm_enabled_key";
		public const string CLASSIC_CUSTOM_ALARM_TIME_KEY = "classic_custom_alarm_time_key";
		public const string CLASSIC_CUSTOM_IS_FIRST_ALARM_ENABLED_KEY = "classic_custom_is_first_alarm_enabled_key";
		public const string CLASSIC_CUSTOM_IS_SECOND_ALARM_ENABLED_KEY = "classic_custom_is_second_alarm_enabled_key";

		//Online game settings
		public const string STORED_CLASSIC_SETTINGS_ADDITIONAL_MINUTE_ENABLED_KEY = "stored_classic_settings_additional_minute_enabled_key";
		public const string STORED_CLASSIC_SETTINGS_ADDITIONAL_MINUTE_PENALTY_POINTS_KEY = "stored_classic_settings_additional_minute_penalty_points_key";
		public const string STORED_CLASSIC_SETTINGS_IS_CONTEST_MANUAL_KEY = "stored_classic_settings_is_contest_manual_key";
		public const string STORED_CLASSIC_SETTINGS_CONTEST_PENALTY_POINTS_KEY = "stored_classic_settings_contest_penalty_points_key";
		public const string STORED_CLASSIC_SETTINGS_CAN_CONSULT_DICTIONARY_KEY = "stored_classic_settings_can_consult_dictionary_key";
		public const string STORED_CLASSIC_SETTINGS_IS_RANKED_KEY = "stored_classic_settings_is_ranked_key";
		public const string STORED_CLASSIC_SETTINGS_INSTANT_PLAY_KEY = "stored_classic_settings_instant_play_key";
		/// <summary>
		/// The DG variants are separate keys from the general ones above, so the two sets of
		/// settings are saved independently.
		/// </summary>
		public const string STORED_CLASSIC_DG_SETTINGS_CAN_CONSULT_DICTIONARY_KEY = "stored_classic_dg_settings_can_consult_dictionary_key";
		public const string STORED_CLASSIC_DG_SETTINGS_IS_RANKED_KEY = "stored_classic_dg_settings_is_ranked_key";

		// View
		public const string IS_HAND_RELIQUATE_EXPANDED_KEY = "is_hand_reliquate_expanded_key";

		/// <summary>
		/// The online and stored version keys are distinct strings, so each value is kept under its
		/// own entry.
		/// </summary>
		public const string CLASSIJEU_ONLINE_VERSION_KEY = "classijeu_online_version_key";
		public const string CLASSIJEU_STORED_VERSION_KEY = "classijeu_stored_version_key";
	}
}
