/*
 * An abstract base for topping score containers. It adds no members and only forwards the game
 * settings, time settings and optional end time to GameScoreContainer.
 */
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.uiutils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace TalreLia.utils
{
    public abstract class ToppingGameScoreContainer : GameScoreContainer
    {
        protected ToppingGameScoreContainer(GameSettings gameSettings, DuplicateTimeSettings timeSettings, long? endGameTime) : base(gameSettings, timeSettings, endGameTime)
        {
        }
    }
}
