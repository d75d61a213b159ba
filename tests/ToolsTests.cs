/*
 * Writes a two-round game through GetGameTxtContent, followed by a result line, to a temp file,
 * reads it back with FileTool.LoadDrivenGame and checks its settings and top words; a second test
 * reads a path that does not exist.
 */
using System;
using System.IO;
using TalreLia.game;
using TalreLia.tools;
using TalreLia.utils;
using Xunit;

namespace TalreLia.Tests
{
    /// <summary>
    /// Game files (trial games free_P*.txt, replayed games): the text the program writes at the
    /// end of a game is read back by FileTool as a game to play again.
    /// </summary>
    public class ToolsTests
    {
        [Fact]
        public void GameFileWrittenAtGameEndIsReadBackAsTheSameGame()
        {
            // A parenthesised letter is a joker: E in MOLIN(E) sits at zero-based index 5, hence
            // JokerIndices { 5 }.
            string rounds = " 1.\tAEINRST\n" +
                            " 2.\tEEILMNO\tRETSINA \tH 4   70\n" +
                            "\t\t\tMOLIN(E) \t5E   26\n";
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllText(path, GameFileExport.GetGameTxtContent(rounds, GameSettings.DefaultValue, true, 9, VocLevel.CHILD, 96)
                                    + "12/03/2024 18:05 Entraînement Normal 80\n");
            try
            {
                var game = FileTool.LoadDrivenGame(path, false);

                Assert.True(game.IsValid);
                Assert.Equal(2, game.RoundsNum);
                Assert.Equal(9, game.OdsNum);
                Assert.True(game.IsJokerGame);
                Assert.Equal(VocLevel.CHILD, game.VocLevel);
                Assert.True(game.GameSettings.IsNormalGame);
                // RETSINA sits on the line numbered 2, after its draw, yet is round 0's top word,
                // so each round's top is read from the line after its own draw.
                Assert.Equal("RETSINA", game.GetRound(0).TopWord.GetWord());
                Assert.Equal("H4", game.GetRound(0).TopWord.StartingSquare.ToString());
                Assert.Equal(new[] { 5 }, game.GetRound(1).TopWord.JokerIndices);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void MissingGameFileGivesAnInvalidGame()
        {
            var game = FileTool.LoadDrivenGame(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt"), false);

            Assert.False(game.IsValid);
            // A missing file comes back as an invalid game with an error text, not as an
            // exception.
            Assert.NotNull(game.ErrorText);
        }
    }
}
