/*
 * Captures the letters of a 15 by 15 board as a sparse map from square index to character, which
 * can be serialized to JSON and printed for debugging. The Board constructor scans every square
 * and keeps only letters that are not blank and not user-added, storing jokers in lower case.
 * Squares are numbered row by row as 15 times the line plus the column.
 */
using TalreLia.board;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TalreLia.battle
{

    [Serializable]
    public class BattleBoard
    {

        /// <summary>
        /// Leaves Letters null until it is assigned, and GetLetter and ToDebugString need it set.
        /// </summary>
        public BattleBoard() { }

        public BattleBoard(Board board)
        {
            Letters = new Dictionary<int, char>();
            for(int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    BoardLetter boardLetter = board.BoardLetters.GetLetter(i, j);
                    if (boardLetter.Letter != ' ' && !boardLetter.IsUserAdded)
                    {
                        // Lower case marks a joker, so a joker played as 'E' is stored as 'e'.
                        // Each (i, j) gives a distinct index, so Add never meets a duplicate key
                        // here.
                        Letters.Add(GetSquareIndex(i, j), boardLetter.IsJoker ? char.ToLower(boardLetter.Letter) : boardLetter.Letter);
                    }
                }
            }
        }


        [JsonProperty("letters")]
        public Dictionary<int, char> Letters { get; set; }

        private char GetLetter(int lineIndex, int colIndex)
        {
            int index = GetSquareIndex(lineIndex, colIndex);
            // A square absent from the map reads as a space, the same value the constructor
            // skipped.
            if (!Letters.ContainsKey(index)) return ' ';
            return Letters[index];
        }

        private int GetSquareIndex(int lineIndex, int colIndex)
        {
            return 15 * lineIndex + colIndex;
        }

        /// <summary>
        /// Returns 15 lines of 15 characters, each ended by '\n', with a space for each empty
        /// square.
        /// </summary>
        public virtual string ToDebugString()
        {
            string debug = "";
            for(int i = 0; i < 15; i++)
            {
                string line = "";
                for (int j = 0; j < 15; j++) {

                    line += GetLetter(i, j).ToString();
                }
                debug += line + "\n";
            }
            return debug;
        }
    }
}
