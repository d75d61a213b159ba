/*
 * Abstract holder of the values a game starts with: game settings, a nullable joker flag, time
 * settings of a type chosen by the subclass, and OdsNum. All are set once in the constructor and
 * are read-only, and subclasses supply PreciseTrainingMode.
 */
using TalreLia.game;

namespace TalreLia.utils
{
    public abstract class GameContainer<Ts> : IGameContainer
        where Ts : TimeSettings
    {
        public abstract PreciseTrainingMode PreciseTrainingMode { get; }

        protected GameContainer(GameSettings gameSettings, bool? isJokerGame, Ts timeSettings, int odsNum)
        {
            GameSettings = gameSettings;
            IsJokerGame = isJokerGame;
            TimeSettings = timeSettings;
            OdsNum = odsNum;
        }

        public GameSettings GameSettings { get; }
        public bool? IsJokerGame { get; }
        public Ts TimeSettings { get; }
        public int OdsNum { get; }
    }
}
