/*
 * An observable list of row view models built from a SolutionsList, with one row per solution in
 * index order, which also decides how each row is styled. Two indices drive the colours, bold text
 * and background: the selected item and the user's word. Setting either index reruns the styling
 * for every row, and the changes reach the UI through the view models' own notifications. Init
 * calls the virtual styling getters, so it runs after construction, either from NewInstance or
 * from a subclass. Taps on a row's right button go to the current BoardPage.
 */
using System.Collections.ObjectModel;
using TalreLia.board;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils;

public class BestWordsListSource : ObservableCollection<BestWordListViewItemViewModel>
{
    private int selectedItemIndex;
    /// <summary>
    /// -1 matches no row position, so no row uses the user-word colour or bold weight until this
    /// index is set.
    /// </summary>
    private int userWordItemIndex = -1;
    public SolutionsList Solutions { get; }

    private static BoardPage BoardPage => (BoardPage) PlatformDependant.CurrentPage;

    public int SelectedItemIndex
    {
        get => selectedItemIndex;

        set
        {
            selectedItemIndex = value;
            UpdateWordDesign();
        }
    }

    public int UserWordItemIndex
    {
        get => userWordItemIndex;

        set
        {
            userWordItemIndex = value;
            UpdateWordDesign();
        }
    }

    public bool IsSolutionsListEmpty => Solutions.Empty;

    /// <summary>
    /// This hides the collection indexer and reads from Solutions instead. The row view models are
    /// therefore reached through GetViewModel, which uses base.
    /// </summary>
    public WeightedSolution this[int itemIndex] => Solutions.GetWeightedSolution(itemIndex);

    public int SolutionsNumber => Solutions.Count;
    
    protected virtual bool ShouldPutItalicForLastOdsWord => true;

    protected BestWordsListSource(SolutionsList solutionsList)
    {
        Solutions = solutionsList;
    }

    /// <summary>
    /// Init is called only once the object is fully built, because it calls virtual styling methods
    /// that subclasses override.
    /// </summary>
    public static BestWordsListSource NewInstance(SolutionsList solutionsList)
    {
        BestWordsListSource bestWordsListSource = new BestWordsListSource(solutionsList);
        bestWordsListSource.Init();
        return bestWordsListSource;
    }

    protected void Init()
    {
        // Init only appends rows, so calling it a second time would add a second set of rows.
        for (int index = 0; index < SolutionsNumber; index++)
        {
            NewWord newWord = Solutions.Get(index);

            Add(new BestWordListViewItemViewModel
            {
                Index = index,
                NewWord = newWord,
                WordColor = GetWordColor(index),
                PositionAndScoreColor = GetPositionAndScoreColor(index),
                FontAttrib = IsWordBold(index) ? Microsoft.Maui.Controls.FontAttributes.Bold : Microsoft.Maui.Controls.FontAttributes.None,
                ItalicForLastOdsWord = ShouldPutItalicForLastOdsWord,
                ImageName = GetIconImageName(index),
                BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent,
                IconPadding = GetIconPadding(index),
            });
        }
    }

    public NewWord GetNewWordAt(int index)
    {
        return this[index].NewWord;
    }

    /// <summary>
    /// The user's word takes priority over the selection. If both indices are 2, row 2 gets
    /// userWordTileTextColor here, while GetPositionAndScoreColor gives it justAddedTileTextColor.
    /// </summary>
    protected virtual Microsoft.Maui.Graphics.Color GetWordColor(int position)
    {
        Microsoft.Maui.Graphics.Color wordColor = Microsoft.Maui.Graphics.Colors.Black;
        if (UserWordItemIndex == position)
        {
            wordColor = Colors.userWordTileTextColor;
        }
        else if (SelectedItemIndex == position)
        {
            wordColor = Colors.justAddedTileTextColor;
        }
        return wordColor;
    }

    /// <summary>
    /// The priority is the reverse of GetWordColor: here the selection wins over the user's word.
    /// </summary>
    protected virtual Microsoft.Maui.Graphics.Color GetPositionAndScoreColor(int position)
    {
        Microsoft.Maui.Graphics.Color wordColor = Microsoft.Maui.Graphics.Colors.Black;
        if (selectedItemIndex == position)
        {
            wordColor = Colors.justAddedTileTextColor;
        }
        else if (userWordItemIndex == position)
        {
            wordColor = Colors.userWordTileTextColor;
        }
        return wordColor;
    }

    private bool IsWordBold(int position) => IsBestScore(position) || userWordItemIndex == position;

    /// <summary>
    /// Every row whose points equal those of row 0 is bold; for example, rows of 42 and 42 are both
    /// bold. This needs at least one solution in the list.
    /// </summary>
    protected virtual bool IsBestScore(int index) => GetNewWordAt(0).Points == GetNewWordAt(index).Points;

    protected BestWordListViewItemViewModel GetViewModel(int index) => base[index];

    public void UpdateInfoButton()
    {
        for (int index = 0; index < SolutionsNumber; index++)
        {
            GetViewModel(index).BoardPageUpdated();
        }
    }

    /// <summary>
    /// The loop runs over Solutions.Count but indexes the view models, so the collection must hold
    /// exactly one row per solution.
    /// </summary>
    private void UpdateWordDesign()
    {
        for (int index = 0; index < SolutionsNumber; index++)
        {
            UpdateWordDesign(index);
        }
    }

    protected void UpdateWordDesign(int index)
    {
        GetViewModel(index).WordColor = GetWordColor(index);
        GetViewModel(index).PositionAndScoreColor = GetPositionAndScoreColor(index);
        GetViewModel(index).FontAttrib = IsWordBold(index) ? Microsoft.Maui.Controls.FontAttributes.Bold : Microsoft.Maui.Controls.FontAttributes.None;
        GetViewModel(index).ItalicForLastOdsWord = ShouldPutItalicForLastOdsWord;
        // Only this path sets the highlight background; Init starts every row as transparent.
        GetViewModel(index).BackgroundColor = SelectedItemIndex == index ? Microsoft.Maui.Graphics.Color.FromArgb("7FC1E8") : Microsoft.Maui.Graphics.Colors.Transparent;
        GetViewModel(index).IconPadding = GetIconPadding(index);
    }

    protected virtual Microsoft.Maui.Thickness GetIconPadding(int index) => new Microsoft.Maui.Thickness(10);

    protected void UpdateIconImage(int index)
    {
        GetViewModel(index).ImageName = GetIconImageName(index);
    }

    /// <summary>
    /// The current page must be a BoardPage, because the hard cast throws otherwise.
    /// </summary>
    public virtual void ClickOnItemRightButton(int position)
    {
        BoardPage.ClickOnWordInfoButton(BoardPage.TirageToCheck, GetNewWordAt(position).Word);
    }

    protected virtual string GetIconImageName(int index) => "information_button_background";
}
