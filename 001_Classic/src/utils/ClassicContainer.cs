/*
 * Classic-mode game container: the constructor passes everything to the base unchanged and reports
 * CLASSIC as its training mode.
 */
using Classic.game;
using TalreLia.game;
using TalreLia.utils;

namespace Classic.utils
{
	public class ClassicContainer : GameContainer<ClassicTimeSettings>
	{
		public ClassicContainer(GameSettings gameSettings, bool? isJokerGame, ClassicTimeSettings timeSettings, int odsNum) : base(gameSettings, isJokerGame, timeSettings, odsNum)
		{
		}

		public override PreciseTrainingMode PreciseTrainingMode => PreciseTrainingMode.CLASSIC;
	}
}
