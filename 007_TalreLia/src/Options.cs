using System.Numerics;
using TalreLia.tools;

namespace TalreLia
{
	/// <summary>
	/// Code regrouping settings made to be changed by the developers
	/// </summary>
	public static class Options
	{
		// Can be modified
		public const bool DEBUG                                      = false;
		public const bool DISPLAY_DEFINITIONS                        = true;
		public const bool CHECK_ALL_DEF								 = false;
		public const bool CHECK_PROTECTION                           = true;
		private const bool FORCE_EMBEDDED_PROTECTION                 = true;
		public const bool ONLY_TOURNAMENT_VERSION                    = false;
		public const bool IS_TOURNAMENT_ON_EXTERNAL_DEVICES          = false;
		public const bool IS_BATTLE_TEST                             = false;
		/// <summary>
		/// Selects the battle role; the enum offers SERVER, CLIENT, DEBUG and DISABLED.
		/// </summary>
		public const BattleType BATTLE_TYPE                          = BattleType.CLIENT;
		/// <summary>
		/// Applies on the server side only.
		/// </summary>
		public const bool USE_DIFFERENTIATED_LICENSE_NUMBER          = false; // server side
		public const Port PORT                                       = Port.PRODUCTION_1;
		public const int FAKE_CLIENTS_NUMBER                         = 0;
		public const bool PREVENT_SENDING_RESULTS_ONLINE             = false;
		public const bool PREVENT_SENDING_ROUND_RESULT_ONLINE        = false;
		public const bool LOG_CONTENT_PROVIDER                       = false;
		public const bool ASK_UNINSTALL_OLD_VERSION                  = true;
		public const bool SPEED_UP_LETTERS_DRAWING                   = false;
		public const bool BYPASS_SPEECH                              = false;
		public const bool STORE_TTS_SENTENCES						 = false;
		public const ForceMobileViewType FORCE_VIEW_TYPE             = ForceMobileViewType.DEFAULT;
		public const bool FORCE_MOBILE_VIEW                          = false;
		public const bool FORCE_LOCAL_FFSC_SERVER				     = false;
		public const bool DEBUG_AUTOMATICALLY_FILL_FICHE_PASSWORD    = false;
		public const bool CONVERT_WORDS_LIST_TO_DAWG_FILE            = false;
		public const bool CHECK_ISO_TOPS_ALGO = false;
		
		/// <summary>
		/// App name - Cannot be modified
		/// </summary>
		public static string AppName { get; } = "TalreLia";
		
		/// <summary>
		/// App name contracted in 2 letters to generate the fiches and for connexion - Cannot be modified
		/// </summary>
		public static string ContractedAppName { get; } = "dj";
		
		/// <summary>
		/// Allowed licenses numbers on tournament files generation and on server side if protection enabled
		/// </summary>
		public static readonly IEnumerable<string> TournamentFileGenerationAllowedLicenses = new HashSet<string>
		{
			"1012894", "2557577", "2081711"
		};
		
		/// <summary>
		/// App version for battle - Cannot be modified in this file
		/// </summary>
		public static string BattleVersion { get; } = "1.6";
		
		/// <summary>
		/// Evaluated once at type load; with FORCE_EMBEDDED_PROTECTION true this is always true,
		/// whatever the platform.
		/// </summary>
		public static readonly bool IS_PROTECTION_EMBEDDED            = FORCE_EMBEDDED_PROTECTION || PlatformTool.IsMobile;
		/// <summary>
		/// Not const or readonly, so it can be switched at run time, unlike the constants above.
		/// </summary>
		public static          bool TOURNAMENT_BETA_TEST              = false;
		/// <summary>
		/// Licence numbers are compared as exact strings; a HashSet drops duplicates.
		/// </summary>
		public static readonly IEnumerable<string> CanJoinPrivateRoomAllowedLicenses = new HashSet<string>
		{
			"1012894",
			"2081711"
		};
		/// <summary>
		/// Shared mutable list of spoken sentences, intended for use with STORE_TTS_SENTENCES.
		/// </summary>
		public static readonly List<string> StoredTtsSentences = new List<string>();
		/// <summary>
		/// Set by an admin to give a player the tester status by hand (MenuPage); null otherwise.
		/// </summary>
		public const string Admin_ManuallySetTesterStatusGeneratedUrl = null;
		public const string Admin_ManuallySetTesterStatusIdentifier = null;

		public enum BattleType
		{
			SERVER,
			CLIENT,
			DEBUG,
			DISABLED
		}

		public enum Port
		{
			PRODUCTION_1,
			PRODUCTION_2,
			TEST_1
		}

		public enum ForceMobileViewType
		{
			DEFAULT,
			PHONE,
			TABLET
		}
	}
}
