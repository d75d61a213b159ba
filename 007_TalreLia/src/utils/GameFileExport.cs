/*
 * Renders a generated game as a plain-text sheet. GetTextRounds lays out one line per rack and
 * pairs each rack with the word played in the round before it. GetGameTxtContent places those
 * lines between a header and the total score. GenerateGameTextFile writes the result to disk and
 * returns null or an error string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalreLia.board;
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.tools;

namespace TalreLia.utils
{
    public class GameFileExport
    {
        /// <summary>
        /// Line n holds rack n followed by the best word of round n-1, so the loop runs one extra
        /// time to print the last round's word on a line with no rack. For two rounds the lines are
        /// " 1.\tR1", " 2.\tR2\tW1 …" and "\t\t\tW2 …". An empty list yields just "\t\t\n".
        /// </summary>
        public static string GetTextRounds(List<GameGenerator.GameRound> gameRounds)
        {
            var rounds = "";

            for (var roundNum = 1; roundNum <= gameRounds.Count + 1; roundNum++)
            {
                var round = roundNum - 1;

                if (roundNum <= gameRounds.Count)
                {
                    // Numbers below 10 get one leading space so the dots line up for up to 99
                    // rounds.
                    rounds += roundNum < 10 ? " " : "";

                    rounds += roundNum;
                    rounds += ".\t";
                    rounds += gameRounds[round].HandLettersText;
                }
                else
                {
                    rounds += "\t\t";
                }

                if (roundNum > 1)
                {
                    rounds += "\t";

                    var previousRound = round - 1;

                    var previousRoundWord = gameRounds[previousRound].BestWord;

                    rounds += previousRoundWord.JokerParenthesisWord;

                    rounds += " \t";
                    rounds += previousRoundWord.StartingSquare.ToStringSpaced();
                    // Points get one extra leading space when they are at most 99, so scores of up
                    // to three digits end in the same column: 45 becomes three spaces then 45, and
                    // 120 becomes two spaces then 120.
                    rounds += $"  {(previousRoundWord.Points > 99 ? "" : " ")}";
                    rounds += previousRoundWord.Points;
                }

                rounds += "\n";
            }

            return rounds;
        }

        /// <summary>
        /// The ODS number is written into the header as "N.0". The total is indented four tabs and
        /// padded by one space below 1000, so it aligns under the round scores.
        /// </summary>
        public static string GetGameTxtContent(string rounds, GameSettings gameSettings, bool isJokerGame,
            int odsNum, VocLevel vocLevel, int maxScore)
        {
            var header = $"{new GameFileHeader($"{odsNum}.0", gameSettings, isJokerGame, vocLevel)}\n\n";

            var points = $"\t\t\t\t{(maxScore > 999 ? "" : " ")}{maxScore}";

            points += "\n\n";

            var gameTextContent = header + rounds + points;
            return gameTextContent;
        }

        /// <summary>
        /// Returns null on success. Otherwise it returns a fixed message when the parent folder
        /// check fails, or the exception text, which is also logged.
        /// </summary>
        public static string GenerateGameTextFile(string gameFilePath, GameGenerator.Game game)
        {
            string writeError = null;

            if (!FileTool.DoesFolderExist(Directory.GetParent(gameFilePath).FullName))
                writeError = "le dossier n'a pas pu être créé";
            else
            {
                try
                {
                    FileTool.WriteIntoFile(gameFilePath, GetGameTxtContent(game), false);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex.ToString());
                    writeError = ex.ToString();
                }
            }

            return writeError;
        }

        public static string GetGameTxtContent(GameGenerator.Game game)
        {
            return GetGameTxtContent(GetTextRounds(game.Rounds), game.GameSettings, game.IsJokerGame, game.OdsNum,
                game.VocLevel, game.MaxScore);
        }
    }
}
