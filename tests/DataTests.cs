using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using TalreLia.dawg;
using TalreLia.definitions;
using TalreLia.pages;
using TalreLia.tools;
using Xunit;

namespace TalreLia.Tests
{
    /// <summary>
    /// The data shipped beside the program (007_TalreLia/Resources), read by the program's own
    /// start-up loading. WordsList is global, hence the shared collection.
    /// </summary>
    [Collection("WordsList")]
    public class DataTests
    {
        [Fact]
        public async Task StartUpLoadingReadsTheShippedWordsDefinitionsAndTrialGames()
        {
            UIKit.MacHost.StartInBackground();

            await (Task)typeof(MenuPage).GetMethod("LoadDawg", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null)!;
            Assert.True(WordsList.DoesWordExist("MAISON", 8));
            Assert.False(WordsList.DoesWordExist("MAISONX", 9));
            // QUASAR is in the ODS 9 list only.
            Assert.True(WordsList.IsNewInLastOds("QUASAR"));

            Assert.True(await WordsDefinitions.LoadAssetsData());
            var definitions = await WordsDefinitions.GetSimplifiedDefinitions("MAISONS", true, false);
            Assert.Equal("Bâtiment servant d'habitation.", definitions!.Single().GetPureDefinitions().Single()!.getDefinition());

            var trialGame = FileTool.LoadDrivenGame(Path.Combine(FileTool.FreeGamesFolder, "free_P1.txt"), false);
            Assert.True(trialGame.IsValid);
            Assert.Equal(32, trialGame.RoundsNum);
        }
    }
}
