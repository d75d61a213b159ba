using System;
using System.IO;
using System.Linq;
using TalreLia.board;
using TalreLia.dawg;
using TalreLia.dawg.builder;
using TalreLia.game;
using TalreLia.tools;
using TalreLia.utils;
using Xunit;

namespace TalreLia.Tests
{
    /// <summary>
    /// The game core: the word lists the converter builds, the search for the best moves, and the
    /// game files read back into rounds. WordsList is global, hence the shared collection.
    /// </summary>
    [Collection("WordsList")]
    public class CoreTests
    {
        private static readonly string[] Words = { "CHAT", "CHATS", "ES", "SE", "ET", "TE" };

        /// <summary>
        /// Builds the word lists the way WordsList.ConvertWordsListToDawgFile does and loads them
        /// as the program does at start-up.
        /// </summary>
        private static (Dawg front, Dawg reverse) BuildWordsList()
        {
            var builder = new DawgBuilder();
            foreach (var word in Words)
                builder.Add(word);
            var dir = Directory.CreateTempSubdirectory().FullName;
            string front = Path.Combine(dir, "words_dawg_ods_9.txt"), reverse = Path.Combine(dir, "words_dawg_reverse_ods_9.txt");
            builder.Build(false).Store(front);
            builder.Build(true).Store(reverse);
            WordsList.Build(File.OpenRead(front), File.OpenRead(front), File.OpenRead(reverse), File.OpenRead(reverse));
            return (new Dawg(StreamTool.GetInts(File.OpenRead(front))), new Dawg(StreamTool.GetInts(File.OpenRead(reverse))));
        }

        [Fact]
        public void BuiltWordsListAcceptsItsWordsOnlyFrontAndReverse()
        {
            var (front, reverse) = BuildWordsList();

            Assert.All(Words, word => Assert.True(WordsList.DoesWordExist(word, 9)));
            Assert.False(WordsList.DoesWordExist("CHA", 9));
            Assert.False(WordsList.DoesWordExist("HATS", 9));
            Assert.True(reverse.Contains("STAHC"));
            Assert.False(reverse.Contains("CHATS"));
            Assert.False(front.Contains("STAHC"));
            // A letter before a longer known end is searched in the reverse list.
            Assert.Equal(new[] { "CHATS" }, WordsList.GetPossibleWordsFrontExtended("HATS", 1, 9, VocLevel.ADULT).ToArray());
        }

        [Fact]
        public void SolutionsListFindsTheTopPlacementsOfAHand()
        {
            BuildWordsList();
            var lines = Enumerable.Repeat(new string(' ', 15), 15).ToArray();
            lines[7] = "    CHAT       ";
            var board = new Board(string.Join("\n", lines), 1, 9);

            var solutions = FindWordsHelper.FindWords(board, new HandLetters("SE ", 7), GameSettings.DefaultValue, false, 9);

            // SE down from 9H or ES down from 9G: the E on a double letter (2), the S (1), and
            // CHATS made across (3 + 4 + 1 + 1 + 1).
            Assert.Equal(2, solutions.IsoTopsNumber);
            var tops = Enumerable.Range(0, 2).Select(solutions.Get).ToList();
            Assert.All(tops, top => Assert.Equal(13, top.Points));
            Assert.Equal(new[] { "ES 9G", "SE 9H" }, tops.Select(top => top.Word + " " + top.PositionString).OrderBy(s => s).ToArray());
            // The joker as the S scores nothing, in SE or in CHATS.
            Assert.Contains(solutions, s => s.NewWord.Word == "SE" && s.NewWord.PositionString == "9H" && s.NewWord.JokerIndices.SequenceEqual(new[] { 0 }) && s.NewWord.Points == 11);
            Assert.Contains(solutions, s => s.NewWord.Word == "CHATS" && s.NewWord.PositionString == "H5" && !s.NewWord.ContainsJoker && s.NewWord.Points == 10);
            // Every placement, cross words included, stands in the list.
            Assert.DoesNotContain(solutions, s => !Words.Contains(s.NewWord.Word));
        }

        [Fact]
        public void DrivenGameFileReadsRejectedRacksAndJokerGroups()
        {
            var rounds = " 1.\tEAIRSTU\n" +
                         " 2.\t-BCDEFG?\tSA(UR)IEZ \tH 4   66\n" +
                         "\t\t\tBEC \t5E   14\n";
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllText(path, GameFileExport.GetGameTxtContent(rounds, GameSettings.DefaultValue, false, 9, VocLevel.ADULT, 80));
            try
            {
                var game = FileTool.LoadDrivenGame(path, false);

                Assert.True(game.IsValid);
                Assert.False(game.GetRound(0).LettersRejected);
                Assert.True(game.GetRound(1).LettersRejected);
                Assert.Equal(1, game.GetRound(1).HandLetters.JokersNumber);
                Assert.Equal("SAURIEZ", game.GetRound(0).TopWord.GetWord());
                Assert.Equal(new[] { 2, 3 }, game.GetRound(0).TopWord.JokerIndices);
                Assert.Null(game.GetRound(2));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
