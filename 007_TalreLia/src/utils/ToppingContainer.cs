/*
 * A game container for topping sessions. It keeps the training settings from TrainingContainer and
 * adds a topping mode and a penalty length, and the mode decides which precise training mode the
 * container reports.
 */
using TalreLia.game;

namespace TalreLia.utils
{
    public class ToppingContainer : TrainingContainer
    {
        public ToppingContainer(GameSettings gameSettings, bool? isJokerGame, DuplicateTimeSettings toppingDuplicateTimeSettings, int odsNum, VocLevel vocLevel, ToppingMode toppingMode, int penaltySec) : base(gameSettings, isJokerGame, toppingDuplicateTimeSettings, odsNum, vocLevel)
        {
            this.ToppingMode = toppingMode;
            this.PenaltySec = penaltySec;
        }

        public ToppingMode ToppingMode { get; }

        public int PenaltySec { get; }


        /// <summary>
        /// CLASSIC maps to CLASSIC_TOPPING, and every other topping mode maps to TALRELIA_TOPPING.
        /// </summary>
        public override PreciseTrainingMode PreciseTrainingMode => this.ToppingMode == ToppingMode.CLASSIC ? PreciseTrainingMode.CLASSIC_TOPPING : PreciseTrainingMode.TALRELIA_TOPPING;
    }
}
