/*
 * Abstract base for a game's score display. It stores the game and time settings plus an optional
 * end time, and each subclass supplies the score text, percentage and specific score.
 */
using TalreLia.game;

namespace TalreLia.utils
{
    public abstract class GameScoreContainer
    {
        public abstract string DrivenGameScore { get; }
        public abstract float Percent { get; }
        public abstract float SpecificScore { get; }

        protected GameScoreContainer(GameSettings gameSettings,
            DuplicateTimeSettings timeSettings, long? endGameTime)
        {
            DuplicateTimeSettings = timeSettings;
            GameSettings = gameSettings;
            EndGameTime = endGameTime;
        }

        public GameSettings GameSettings { get; }
        public DuplicateTimeSettings DuplicateTimeSettings { get; }
        public long? EndGameTime { get; }
    }
}
