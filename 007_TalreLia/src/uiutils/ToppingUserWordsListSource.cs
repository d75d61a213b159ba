/*
 * A user-words list source for the topping page. Each row's right button either confirms the
 * temporary user word or opens word info for that row's word, checked against the page's
 * TirageToCheck. The constructor is private, so instances come from NewInstance, which runs Init
 * before returning.
 */
using TalreLia.board;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Microsoft.Maui;

namespace TalreLia.uiutils
{
    internal class ToppingUserWordsListSource : UserWordsListSource
    {
        /// <summary>
        /// A direct cast, so it throws InvalidCastException when the current training page is not a
        /// ToppingPage.
        /// </summary>
        private static ToppingPage ToppingPage => (ToppingPage)TrainingPage;

        public static ToppingUserWordsListSource NewInstance(SolutionsList solutionsList, bool hasTemporaryUserWord)
        {
            ToppingUserWordsListSource userWordsListSource = new ToppingUserWordsListSource(solutionsList,
                hasTemporaryUserWord);
            userWordsListSource.Init();
            return userWordsListSource;
        }

        private ToppingUserWordsListSource(SolutionsList solutionsList, bool hasTemporaryUserWord) : base(
            solutionsList, hasTemporaryUserWord)
        {
        }

        public override void ClickOnItemRightButton(int position)
        {
            if (IsUserTemporaryWord(position))
            {
                ToppingPage.ClickOnUserWordsListRightButton();
            }
            else
            {
                ToppingPage.ClickOnWordInfoButton(ToppingPage.TirageToCheck, GetNewWordAt(position).Word);
            }
        }
        protected override Thickness GetIconPadding(int index)
        {
            return new Thickness(10);
        }

        protected override string GetIconImageName(int index)
        {
            // The icon uses the same split as ClickOnItemRightButton: a check icon for the
            // temporary word and an info icon for every other row.
            return IsUserTemporaryWord(index)
                ? "check_circled_button_background"
                : "information_button_background";
        }
    }
}
