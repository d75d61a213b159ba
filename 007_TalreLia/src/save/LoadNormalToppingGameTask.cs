using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.save
{
    //Task launched in background for loading a Topping game
    public class LoadNormalToppingGameTask : LoadToppingGameTask<ToppingGameStorer, ToppingGameStorage>
    {
        /// <summary>
        /// This loads the normal Topping save, which is separate from the battle save.
        /// </summary>
        public LoadNormalToppingGameTask(ILoadingGamePage loadingGamePage) : base(loadingGamePage) { }

        protected override ToppingGameStorer CreateGameStorer() => new ToppingGameStorer();
    }
}
