/*
 * A list view of best words whose ItemsSource is typed as BestWordsListSource. On iOS only,
 * scrolling turns off both row clicks and right-button clicks on the current page, then turns them
 * back on 250 ms later. Each scroll cancels the token that was given to the previous delayed
 * re-enable.
 */
using Microsoft.Maui.Controls;
using TalreLia.tools;
using CancellationTokenSource = System.Threading.CancellationTokenSource;

namespace TalreLia.uiutils;

public class BestWordsListView : CustomListView
{
    private CancellationTokenSource CancelTokenSource { get; set; }

    public BestWordsListSource ItemsSource
    {
        // Returns null when the base source is not a BestWordsListSource.
        get => base.ItemsSource as BestWordsListSource;
        set => base.ItemsSource = value;
    }

    public BestWordsListView()
    {
        if (PlatformTool.IsIos)
        {
            Scrolled += OnScrolled;
        }
    }

    void OnScrolled(object sender, ItemsViewScrolledEventArgs e)
    {
        BestWordsListViewCell.DisableListViewItemClick();
        BestWordsListViewCell.DisableListViewRightItemClick();
        
        CancelTokenSource?.Cancel();
        CancelTokenSource = new CancellationTokenSource();
        System.Threading.CancellationToken cancellationToken = CancelTokenSource.Token;

        DelayTool.DelayUiThreadAction(250, () =>
            {
                BestWordsListViewCell.EnableListViewItemClick();
                BestWordsListViewCell.EnableListViewRightItemClick();
            },
            cancellationToken);
    }
}
