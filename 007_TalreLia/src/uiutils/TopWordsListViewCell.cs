using TalreLia.tools;
using TalreLia.utils;
using Xamarin.Forms;

namespace TalreLia.uiutils
{
    public class TopWordsListViewCell : BestWordsListViewCell
    {
        /// <summary>
        /// The same cell as the base, with the row height from GetWordsListViewItemHeight(true).
        /// </summary>
        protected override double ItemHeight => LayoutTool.GetWordsListViewItemHeight(true);

        public TopWordsListViewCell() : base()
        {
        }
    }
}
