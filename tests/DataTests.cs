using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using TalreLia.dawg;
using TalreLia.definitions;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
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

        /// <summary>
        /// The converter start-up runs when Options.CONVERT_WORDS_LIST_TO_DAWG_FILE is set: from the
        /// working folder's DawgBuild/input to its output folder, which it makes, read back as
        /// start-up reads the lists (front and reverse).
        /// </summary>
        [Fact]
        public void ConvertedWordsListIsReadByTheWordsList()
        {
            var input = Directory.CreateDirectory(Path.Combine("007_TalreLia", "Resources", "DawgBuild", "input")).FullName;
            File.WriteAllLines(Path.Combine(input, "words_ods_9.txt"), new[] { "KAYAK", "KAYAKS", "WIFI" });
            var output = Path.Combine(input, "..", "output");
            if (Directory.Exists(output)) Directory.Delete(output, true);

            WordsList.ConvertWordsListToDawgFile(9);

            Stream Open(string name) => File.OpenRead(Path.Combine(output, name));
            WordsList.Build(Open("words_dawg_ods_9.txt"), Open("words_dawg_ods_9.txt"), Open("words_dawg_reverse_ods_9.txt"), Open("words_dawg_reverse_ods_9.txt"));
            Assert.True(WordsList.DoesWordExist("WIFI", 9));
            Assert.False(WordsList.DoesWordExist("KAYA", 9));
            Assert.Equal(new[] { "KAYAKS" }, WordsList.GetPossibleWordsFrontExtended("AYAKS", 1, 9, VocLevel.ADULT));
        }
    }
}
