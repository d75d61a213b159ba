/*
 * A game container for free training that adds a vocabulary level to the base settings. It reports
 * FREE_TRAINING as its precise mode, and subclasses such as ToppingContainer override that.
 */
using TalreLia.game;

namespace TalreLia.utils
{
    public class TrainingContainer : GameContainer<DuplicateTimeSettings>
    {
        public TrainingContainer(GameSettings gameSettings, bool? isJokerGame, DuplicateTimeSettings timeSettings, int odsNum, VocLevel vocLevel) : base(gameSettings, isJokerGame, timeSettings, odsNum)
        {
            VocLevel = vocLevel;
        }

        public VocLevel VocLevel { get; }

        public override PreciseTrainingMode PreciseTrainingMode => PreciseTrainingMode.FREE_TRAINING;
    }
}
