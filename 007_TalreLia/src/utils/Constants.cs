/*
 * Gathers the game's fixed numbers and strings: ODS version choice, rack and board sizes, the
 * letter bag, timings, scoring bonuses, layout sizes and network limits. Most are compile-time
 * consts. A few static readonly values are computed when the class initializes, some of them from
 * DuplicateTimeSettings, and DefaultUsedOdsVersion is recomputed from the system clock on each
 * read. The computed defaults read fields declared above them, so their order matters.
 */
using System;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using Microsoft.Maui.Graphics;

namespace TalreLia.utils;

public static class Constants
{
    private const int CURRENT_MAX_ODS_NUM = 9;
    private const int CURRENT_MAX_ODS_NUM_YEAR = 2024;   
    /// <summary>
    /// Compares the local date's year with CURRENT_MAX_ODS_NUM_YEAR on each read. An earlier year
    /// gives PREVIOUS_ODS_VERSION (8), and that year or later gives LAST_ODS_VERSION (9), so the
    /// default changes by itself when the year turns.
    /// </summary>
    public static int DefaultUsedOdsVersion => DateTime.Now.Date.Year < CURRENT_MAX_ODS_NUM_YEAR ? PREVIOUS_ODS_VERSION : LAST_ODS_VERSION;
    public const int PREVIOUS_ODS_VERSION = 8;
    public const int LAST_ODS_VERSION = CURRENT_MAX_ODS_NUM;
    /// <summary>
    /// Builds "ODS 9" from LAST_ODS_VERSION.
    /// </summary>
    public static string LastOdsVersionText => "ODS " + LAST_ODS_VERSION;
    /// <summary>
    /// The day the last ODS came into use: the first day of CURRENT_MAX_ODS_NUM_YEAR.
    /// </summary>
    public static readonly DateTime LastOdsVersionAdditionDate = new(CURRENT_MAX_ODS_NUM_YEAR, 1, 1);
    public const int FREE_GAMES_NUMBER = 10;
    public const int DEFAULT_PULLED_LETTERS_NUMBER = 7;
    public const int DEFAULT_MAX_PLAYED_LETTERS_NUMBER = 7;
    public const int MIN_SCRABBLE_LETTERS_NUMBER = 7;
    public const int DEFAULT_7_LETTERS_BONUS = 50;
    /// <summary>
    /// Private settings objects that feed the four public defaults below; static readonly fields
    /// initialize in textual order, so these must stay above the lines that read them.
    /// </summary>
    private static readonly DuplicateTimeSettings DefaultChronoOptionsDuplicateTimeMode = DuplicateTimeSettings.DefaultValue;
    private static readonly DuplicateTimeSettings DefaultCustomChronoOptionsDuplicateTimeMode = DuplicateTimeSettings.BuildDefault(BaseTimeMode.Fast);
    public static readonly int DefaultTimeSettingsRoundTime = DefaultChronoOptionsDuplicateTimeMode.RoundTime;
    public static readonly int DefaultCustomTimeSettingsRoundTime = DefaultCustomChronoOptionsDuplicateTimeMode.RoundTime;
    /// <summary>
    /// Each alarm value is RoundTime minus AlertTime: a RoundTime of 120 with an AlertTime of 30
    /// would give 90. The custom variant does the same with the settings built for
    /// BaseTimeMode.Fast.
    /// </summary>
    public static readonly int DefaultChronoOptionsAlarmTime = DefaultTimeSettingsRoundTime - DefaultChronoOptionsDuplicateTimeMode.AlertTime; 
    public static readonly int DefaultCustomChronoOptionsAlarmTime = DefaultCustomTimeSettingsRoundTime - DefaultCustomChronoOptionsDuplicateTimeMode.AlertTime; 
    public const int BOARD_SIDE_TILES_NUMBER = 15;
    /// <summary>
    /// ASCII codes of 'A' (65), 'Z' (90) and the space (32), so 'A' through 'Z' spans 26 codes.
    /// </summary>
    public const int A_ASCII_CHAR_LETTER = 65;
    public const int Z_ASCII_CHAR_LETTER = 90;
    public const int SPACE_ASCII_CHAR_LETTER = 32;
    /// <summary>
    /// Letter bag counts: the 26 letters add up to 100 tiles, and with the 2 jokers the bag holds
    /// 102.
    /// </summary>
    public const int LETTERS_PULL_A_NUMBER = 9;
    public const int LETTERS_PULL_B_NUMBER = 2;
    public const int LETTERS_PULL_C_NUMBER = 2;
    public const int LETTERS_PULL_D_NUMBER = 3;
    public const int LETTERS_PULL_E_NUMBER = 15;
    public const int LETTERS_PULL_F_NUMBER = 2;
    public const int LETTERS_PULL_G_NUMBER = 2;
    public const int LETTERS_PULL_H_NUMBER = 2;
    public const int LETTERS_PULL_I_NUMBER = 8;
    public const int LETTERS_PULL_J_NUMBER = 1;
    public const int LETTERS_PULL_K_NUMBER = 1;
    public const int LETTERS_PULL_L_NUMBER = 5;
    public const int LETTERS_PULL_M_NUMBER = 3;
    public const int LETTERS_PULL_N_NUMBER = 6;
    public const int LETTERS_PULL_O_NUMBER = 6;
    public const int LETTERS_PULL_P_NUMBER = 2;
    public const int LETTERS_PULL_Q_NUMBER = 1;
    public const int LETTERS_PULL_R_NUMBER = 6;
    public const int LETTERS_PULL_S_NUMBER = 6;
    public const int LETTERS_PULL_T_NUMBER = 6;
    public const int LETTERS_PULL_U_NUMBER = 6;
    public const int LETTERS_PULL_V_NUMBER = 2;
    public const int LETTERS_PULL_W_NUMBER = 1;
    public const int LETTERS_PULL_X_NUMBER = 1;
    public const int LETTERS_PULL_Y_NUMBER = 1;
    public const int LETTERS_PULL_Z_NUMBER = 1;
    public const int LETTERS_PULL_JOKER_NUMBER = 2;

    public const string FREE_TRAINING_PUBLIC_NAME = "Partie d'entraînement";
    public const int MAX_STORED_WORDS_NUMBER = 1000;
    public const int MIN_DISPLAYED_WORDS_NUMBER = 400; // Must be held by some random tirages (no J, K, W, X, Y, Z playable letters)
    public const int MAX_DISPLAYED_NOT_ISO_TOPS_NUMBER = 100;
    public const int LAUNCHES_UNTIL_RATE_APP_PROMPT = 10;
    public const int DAYS_UNTIL_RATE_APP_PROMPT = 20;
    public const int DAYS_WHILE_NO_RATE_APP_PROMPT = 20;
    public const int LONG_CLICK_TIME_TRIGGER_MS = 500;
    public const int MIN_WORDS_LIST_SIZE_STORED_MOVE_RESULT = 50;
    /// <summary>
    /// Evaluates to 7 − 3 = 4.
    /// </summary>
    public const int CONTIGUOUS_LETTERS_TARGET = Constants.MIN_SCRABBLE_LETTERS_NUMBER - 3;
    public const int MAX_DAYS_WITHOUT_UPDATE_CHECK = 30; 
    /// <summary>
    /// TOP_FOUND_POINTS_BONUS is 200, and the joker-use bonuses fall from 20 with none used to 10
    /// for one and 5 for two.
    /// </summary>
    public const int TOP_FOUND_POINTS_BONUS = 200;
    public const int TOPPING_NO_JOKER_USED_BONUS = 20;
    public const int TOPPING_1_JOKER_USED_BONUS = 10;
    public const int TOPPING_2_JOKER_USED_BONUS = 5;
    public const int TOPPING_3_MIN_TIME_MODE_SECONDS = 180;
    /// <summary>
    /// Evaluates to 7.5, half of CORNER_TILE_SIDE_SCALE's 15, though it repeats the literal 15
    /// instead of referencing that constant.
    /// </summary>
    public static readonly double CornerPositionClueTileSideScale = 15d * 0.5;
    public const int CLUE_DEFICIT_VALUE = 40;
    public const int TOP_NOT_FOUND_PENALTY_VALUE_SECONDS = 20;
    /// <summary>
    /// Thickness takes left, top, right, bottom, so this is 3 on three sides and 20 at the top; the
    /// next line's 3 converts to 3 on every side. Both are mutable statics shared by every layout
    /// that reads them.
    /// </summary>
    public static Thickness toppingUserWordShrinkedLayoutMargin = new (3, 20, 3, 3);
    public static Thickness toppingBestWordExpandedLayoutMargin = 3;
    public const double battlePenaltiesSeparationBoxWidth = 2;

    // old constants
    public const string RENNETO_EMAIL_ADDRESS = "support@federation.example";
    public const string RENNETO_WEBSITE = "www.federation.example/logiciels.php";
    public const string REPORT_BUG_URL = "www.federation.example/mafiche.php?page=ixronix.bugs";
    public const string DEFAULT_TOURNAMENT_FILE_PASSWORD = "TOURNAMENT_FILE_PASSWORD";
    public const string ABANDON_PENALTY_LABEL = "abandon";
    public const string OVERTIME_PENALTY_LABEL = "depassement";
    public const string HELP_PENALTY_LABEL = "aide";
    public const string ZERO_PENALTY_LABEL = "zero";
    public const int TOAST_DISPLAY_TIME_MS = 2500;
    public const int TOAST_DISPLAY_LONG_TIME_MS = 5000;
    /// <summary>
    /// Pulled and played letter counts range from 7 to 10, and the custom-game defaults of 9 pulled
    /// and 7 played sit inside that range.
    /// </summary>
    public const int MIN_PULLED_LETTERS_NUMBER = 7;
    public const int MIN_PLAYED_LETTERS_NUMBER = 7;
    public const int MAX_PULLED_LETTERS_NUMBER = 10;
    public const int MAX_PLAYED_LETTERS_NUMBER = 10;
    public const int DEFAULT_CUSTOM_GAME_SETTINGS_PULLED_LETTERS_NUMBER = 9;
    public const int DEFAULT_CUSTOM_GAME_SETTINGS_MAX_PLAYED_LETTERS_NUMBER = 7;
    public const bool DEFAULT_CHRONO_OPTIONS_IS_FIRST_ALARM_ENABLED = true;
    public const bool DEFAULT_CHRONO_OPTIONS_IS_SECOND_ALARM_ENABLED = true;
    public const bool DEFAULT_CUSTOM_CHRONO_OPTIONS_IS_FIRST_ALARM_ENABLED = true;
    public const bool DEFAULT_CUSTOM_CHRONO_OPTIONS_IS_SECOND_ALARM_ENABLED = true;
    public const bool DEFAULT_CUSTOM_TIME_SETTINGS_IS_CHRONO_ENABLED = true;
    public const int TRUNCATED_GAME_ROUNDS_NUM = 12;
    public const string LOCAL_SERVER_URL = "https://203.0.113.70:38443/";
    public const string MA_FICHE_URL = "https://www.federation.example/mafiche.php?auth_action=ma_fiche";
    public const int DUPLICATE_TOURNAMENT_MODE_DEFAULT_SECONDS_BETWEEN_ROUNDS = 30;
    /// <summary>
    /// Delays in milliseconds; the blitz letter draw waits 2500 instead of 3500.
    /// </summary>
    public const int TIME_MS_BETWEEN_EACH_LETTERS_DRAW = 3500;
    public const int BLITZ_TIME_MS_BETWEEN_EACH_LETTERS_DRAW = 2500; 
    public const int TIME_MS_BETWEEN_YOU_PLAY_WITH_AND_SUMUP = 1500;
    public const int TIME_MS_BETWEEN_EACH_LETTERS_SUMUP = 1500;
    public const int TIME_MS_AFTER_LETTERS_REJECTED = 2500;
    public const int BOARD_GRID_VIEW_COLUMN_SPACING = 1;
    public const double CORNER_TILE_SIDE_SCALE = 15d;
    public const double TOPPING_USER_WORD_LAYOUT_HEIGHT = 90d;
    public const int LARGE_SCREEN_CONTROL_BUTTONS_HEIGHT_DP = 65;
    public const int TINY_SCREEN_CONTROL_BUTTONS_HEIGHT_DP = 55;
    public const int SYNCHRONIZED_GAME_SECONDS_BETWEEN_ROUNDS = 20;
    public const bool IS_BATTLE_DEBUG = false;
    public const string DEFAULT_SERVER_IP_ADDR = "203.0.113.31";
    public const int DEFAULT_SERVER_PORT = 1235;
    /// <summary>
    /// Rooms hold up to 8 players and 8 spectators, and a battle needs at least 2 players.
    /// </summary>
    public const int BATTLE_MIN_PLAYERS_NUMBER = 2;
    public const int GAME_ROOM_MAX_PLAYERS_NUMBER = 8;
    public const int GAME_ROOM_MAX_SPECS_NUMBER = 8;
    public const bool SEND_KEEP_ALIVE_MESSAGES = true;
    /// <summary>
    /// 3 × 1000 = 3000 ms between keep-alive messages.
    /// </summary>
    public const int KEEP_ALIVE_MESSAGES_FREQUENCY_MS = 3 * 1000;
    public const string DISCORD_INVITATION_LINK = "https://discord.gg/INVITE_CODE"; 
    public const int MAX_TEAMS_NUMBER = 2;
    public const int TOP_FOUND_POINTS = 1;
}
