using TalreLia.tools;
using TalreLia.utils;
using Microsoft.Maui.Controls;

namespace TalreLia.uiutils
{
    public class TopWordsListViewCell : ContentView
    {
        /// <summary>
        /// The same cell as BestWordsListViewCell's, rows GetWordsListViewItemHeight() high.
        /// </summary>
        public TopWordsListViewCell() : base()
        {
            Content = BestWordsListViewCell.GetBestWordsListViewCell();
        }
    }
}
