/*
 * Saves topping games in a separate "battle" file inside the save folder.
 */
using TalreLia.battle;
using TalreLia.utils;

namespace TalreLia.save
{
    public class BattleGameStorer : ToppingGameStorer
    {
        protected override string StoringFilePath => Path.Combine(TalreLia.tools.FileTool.SaveFolder, "battle");
    }

}
