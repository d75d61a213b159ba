/*
 * Gives ClassicPage a chat margin that depends on the platform, and a lookup of where a letter
 * sits in the hand.
 */
using TalreLia.pages;
using TalreLia.tools;
using Microsoft.Maui.Controls;

namespace Classic.pages
{
    public partial class ClassicPage : BoardPage, IToppingAndClassicLayout
    {
        /// <summary>
        /// Mobile gets no margin, and other platforms get 5 on every side.
        /// </summary>
        public static Thickness TchatAroundMarginStatic = PlatformTool.IsMobile ? new Thickness(0) : new Thickness(5);

        private int GetLetterIndex(char usedLetter)
        {
            // Takes the first entry of the indices returned for this letter.
            return HandLetters.IndicesOf(usedLetter) [0];
        }
    }
}
