/*
 * Gives the two states of a player's round info. The private constructor forces callers through
 * the factories: BuildRoundEnded gives a player not yet ready, and BuildIsReadyForNextRound gives
 * a ready one.
 */
using TalreLia.connection.clientserver;

namespace Classic.connection
{
	public class ClassicRoundPlayerInfo : BaseRoundPlayerInfo
	{
		private ClassicRoundPlayerInfo(bool isReadyForNextRound = false) 
			: base(isReadyForNextRound) { }

		public static ClassicRoundPlayerInfo BuildRoundEnded()
		{
			return new ClassicRoundPlayerInfo();
		}

		public static ClassicRoundPlayerInfo BuildIsReadyForNextRound()
		{
			return new ClassicRoundPlayerInfo(true);
		}
	}
}
