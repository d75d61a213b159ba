/*
 * Draws distinct random words for passwords from a shared static word set, using the cryptographic
 * random number generator; AuthorizedWordsList must be set before GetRandomWords is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace TalreLia.ToppingTournament.GameGeneration
{
    public static class OdsPasswordTool
    {
        #region properties

        public static HashSet<string> AuthorizedWordsList { get; set; }

        #endregion

        #region generation

        /// <summary>
        /// Redraws until it has wordsNumber distinct words, so wordsNumber must not exceed the
        /// set's size or the loop never ends.
        /// </summary>
        public static List<string> GetRandomWords(int wordsNumber)
        {
            List<string> words = [];

            int wordsCounter = 0;
            while (wordsCounter < wordsNumber)
            {
                string candidate = AuthorizedWordsList.ElementAt(RandomNumberGenerator.GetInt32(AuthorizedWordsList.Count));
                if (IsWordValidForPassword(candidate) && !words.Contains(candidate))
                {
                    words.Add(candidate);
                    wordsCounter++;
                }
            }

            return words;
        }

        public static bool IsWordValidForPassword(string word)
        {
            // A null set accepts every word.
            return AuthorizedWordsList == null || AuthorizedWordsList.Contains(word);
        }

        #endregion
    }
}
