/*
 * Compile-time switches for the build: which server port slot to use, the entity type, the version
 * string, the app names, and the test and feature flags. Because these are const, their values are
 * copied into every place that uses them at compile time, so changing one means rebuilding
 * everything that reads it.
 */
using Classic.utils;

namespace Classic
{
	public static class ClassicOptions
	{
		public enum Port
		{
			PRODUCTION_1,
			PRODUCTION_2,
			TEST_1,
			TEST_2
		}

		public const ClassicEntityType CLASSIC_TYPE = ClassicEntityType.CLIENT;

		//----------------------<<< Switch that to different ports for tests or different games>>>--------------------
		public const Port PORT = Port.PRODUCTION_1;
		/// <summary>
		/// ClassicConstants derives its test port from Port.TEST_1 directly, not from this
		/// constant.
		/// </summary>
		public const Port TEST_PORT = Port.TEST_1;
		//-----------------------------

		//--------------------<<< Update that on new versions>>>----------------------
		public static string ClassicVersion => "2.8";
		//--------------
		
		public static string ContractedAppName => "cj";
		public static string AppName => "ClassiJeu";

		//----| Tests |----
		public const bool IS_CLASSIC_TEST = false;
		public const bool IS_NON_LICENCIE_TEST = false;
		public const bool ENABLE_SERVER_BACKUP = true;
		public const bool ENABLE_SERVER_GAME_RETRIEVING = true;
		public const bool CHECK_PROTECTION = true;
		public const bool DEBUG_PULL_LETTERS_LESS_LETTERS = false;
		//-------------
		
		public const bool SERVER_AVAILABILITY_CHECKER = false;
	}
}
