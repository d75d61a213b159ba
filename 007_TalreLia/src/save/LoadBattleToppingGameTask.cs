using TalreLia.battle;
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save
{
    //Task launched in background for loading a Topping game
    public class LoadBattleToppingGameTask : LoadToppingGameTask<BattleGameStorer, ToppingGameStorage>
    {
        /// <summary>
        /// This loads the battle save, which is separate from the normal Topping save.
        /// </summary>
        public LoadBattleToppingGameTask(ILoadingGamePage loadingGamePage) : base(loadingGamePage) { }

        protected override BattleGameStorer CreateGameStorer() => new BattleGameStorer();
    }

}
