/*
 * Checks that the password tool, given a three-word list, draws three distinct words from that
 * list only and refuses a word outside it.
 */
using System.Collections.Generic;
using TalreLia.ToppingTournament.GameGeneration;
using Xunit;

namespace TalreLia.Tests
{
    public class PasswordWordsTests
    {
        [Fact]
        public void TournamentPasswordDrawsDistinctWordsOfTheListOnly()
        {
            OdsPasswordTool.AuthorizedWordsList = new HashSet<string> { "ARBRE", "MAISON", "LAPIN" };

            List<string> words = OdsPasswordTool.GetRandomWords(3);

            // Copying the drawn words into a set drops repeats, so a count of 3 means no word was
            // drawn twice.
            Assert.Equal(3, new HashSet<string>(words).Count);
            Assert.All(words, w => Assert.Contains(w, OdsPasswordTool.AuthorizedWordsList));
            Assert.False(OdsPasswordTool.IsWordValidForPassword("CHAT"));
        }
    }
}
