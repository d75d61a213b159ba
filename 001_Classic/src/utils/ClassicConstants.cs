/*
 * App-wide constants for timers, limits, pricing text, server ports and default chrono times. The
 * static readonly values are computed once, in the order they are written, when the type
 * initializes; the time defaults are taken from ClassicTimeSettings and the ports from GetPort.
 * Several values are derived from others, so any reordering has to keep each source above the
 * values that use it.
 */
using System;
using Classic.game;
using TalreLia.tools;

namespace Classic.utils
{
	public static class ClassicConstants
	{
		public const bool DEFAULT_CHRONO_OPTIONS_IS_FIRST_ALARM_ENABLED = true;
		public const bool DEFAULT_CHRONO_OPTIONS_IS_SECOND_ALARM_ENABLED = true;
		public const bool DEFAULT_CUSTOM_CHRONO_OPTIONS_IS_FIRST_ALARM_ENABLED = true;
		public const bool DEFAULT_CUSTOM_CHRONO_OPTIONS_IS_SECOND_ALARM_ENABLED = true;
		public const bool DEFAULT_CUSTOM_TIME_SETTINGS_IS_CHRONO_ENABLED = true;
		/// <summary>
		/// 60 × 1000 = 60000 ms, one minute.
		/// </summary>
		public const int ADDITIONAL_MINUTE_TIME_MS = 60 * 1000;
		public const int MAX_CONNECTION_DAYS_NUMBER_DG = 45;
		public const float ANNUAL_SUB_PRICE = 4.99f;
		/// <summary>
		/// The float is formatted with the current culture, so the decimal separator can be a
		/// comma, e.g. "4,99".
		/// </summary>
		public static readonly string SubPriceStr = $"{ANNUAL_SUB_PRICE} € / an";

		// Debug
		public const bool IS_CLASSIC_DEBUG = false;

		// Connection
		public const string DEFAULT_SERVER_IP_ADDR = "203.0.113.10";
		/// <summary>
		/// Reads Port.PRODUCTION_1 directly instead of ClassicOptions.PORT, so changing PORT does
		/// not change this value.
		/// </summary>
		public static readonly int DefaultServerPort = GetPort(ClassicOptions.Port.PRODUCTION_1);
		public static readonly int TestServerPort = GetPort(ClassicOptions.Port.TEST_1);
		private const bool FORCE_LOCAL_GAME_SERVER = false;
		public const int CLASSIC_MIN_PLAYERS_NUMBER = 2;
		public const int GAME_ROOM_MAX_PLAYERS_NUMBER = 2;
		public const int GAME_ROOM_MAX_SPECS_NUMBER = 8;
		public const bool SEND_KEEP_ALIVE_MESSAGES = true;
		public const int MAX_TEAMS_NUMBER = 2;
		public const bool REPLAY_DISPLAY_WORD_ON_BOARD = false;
		public const int ADJOURN_TIME_HOURS = 72;
		public const int SCORE_DIFFERENCE_LIMIT = 40;
		public const int TOP_RANKING_PLAYERS_NUMBER_DISPLAYED = 20;
		public const int ALL_ELO_UPDATE_HOUR = 3; // from 0 to 23
		public const int NEW_BOT_GAME_REQUEST_DELAY_MS = 10 * 1000;
		public const string LAST_CONNECTION_TIMESTAMP_DB_FILE_NAME = "last_connection_timestamp.db";
		public const int MONTHS_LIMIT_TCHAT_CLEAR = 3;
		public const string NOTIFICATION_TOKENS_DB_FILE_NAME = "notification_tokens.db";
		public const int MAX_DG_IN_PROGRESS_NUMBER = 10;
		public const string PRIVATE_API_SERVER_KEY = "";
		//---------------
		
		// Time
		private static readonly ClassicTimeSettings DefaultChronoOptionsClassicTimeSettings = ClassicTimeSettings.DefaultValue;
		/// <summary>
		/// These two must stay above the derived fields below; otherwise they would still be null
		/// when .PlayerTime is read.
		/// </summary>
		private static readonly ClassicTimeSettings DefaultCustomChronoOptionsClassicTimeSettings = ClassicTimeSettings.BuildCustomDefault();

		public static readonly int DefaultTimeSettingsPlayerTime = DefaultChronoOptionsClassicTimeSettings.PlayerTime;
		public static readonly int DefaultCustomTimeSettingsPlayerTime = DefaultCustomChronoOptionsClassicTimeSettings.PlayerTime;

		/// <summary>
		/// The alarm time is the player time minus the alert offset from the end; for example,
		/// 120000 with an offset of 30000 gives 90000.
		/// </summary>
		public static readonly int DefaultChronoOptionsAlarmTime = DefaultTimeSettingsPlayerTime - DefaultChronoOptionsClassicTimeSettings.AlertTimeFromEnd;
		public static readonly int DefaultCustomChronoOptionsAlarmTime = DefaultCustomTimeSettingsPlayerTime - DefaultCustomChronoOptionsClassicTimeSettings.AlertTimeFromEnd;
		//-----------------
		
		// Server check
		public static readonly int ServerCheckIntervalTimeMs = (int)TimeTool.MinToMs(1);
		/// <summary>
		/// 12 hours is 43,200,000 ms, which fits in an int; the cast only narrows TimeTool's
		/// result.
		/// </summary>
		public static readonly int ServerCheckTimeBetweenTwoAlertsEmailMs = (int)TimeTool.HourToMs(12);
		public static readonly int ServerCheckTimeoutTimeMs = (int)TimeTool.SecToMs(30);
		//--------------------
		
		private static int GetPort(ClassicOptions.Port port)
		{
			// Maps the four enum members to consecutive ports, 1245 to 1248. Any other value, such
			// as an unnamed integer cast to Port, throws.
			switch (port)
			{
				case ClassicOptions.Port.PRODUCTION_1:
					return 1245;
				case ClassicOptions.Port.PRODUCTION_2:
					return 1246;
				case ClassicOptions.Port.TEST_1:
					return 1247;
				case ClassicOptions.Port.TEST_2:
					return 1248;
				default:
					throw new ArgumentOutOfRangeException(nameof(port), port, null);
			}
		}
	}
}
