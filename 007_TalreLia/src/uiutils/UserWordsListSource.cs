/*
 * Word list source for the training page, showing the user's words with an optional unsaved
 * temporary word pinned at position 0. It reuses the best-words list but changes the icons,
 * colours, padding and best-score test so that row 0 is treated differently when a temporary word
 * exists. Right-button clicks either go to the page's handler for that temporary row or ask the
 * page to remove a stored word. Instances come from NewInstance, which runs Init after
 * construction.
 */
using TalreLia.board;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils;

public class UserWordsListSource : BestWordsListSource
{
    private readonly bool hasTemporaryWord;

    protected UserWordsListSource(SolutionsList solutionsList, bool hasTemporaryUserWord) : base(solutionsList)
    {
        HasTemporaryWord = hasTemporaryUserWord;
    }

    public static UserWordsListSource NewInstance(SolutionsList solutionsList, bool hasTemporaryUserWord)
    {
        var instance = new UserWordsListSource(solutionsList, hasTemporaryUserWord);
        instance.Init();

        return instance;
    }

    protected static TrainingPage TrainingPage => PlatformDependant.CurrentPage as TrainingPage;

    public override void ClickOnItemRightButton(int position)
    {
        if (IsUserTemporaryWord(position))
        {
            TrainingPage.ClickOnUserWordsListRightButton();
        }
        else
        {
            // In this branch the second argument equals HasTemporaryWord, telling the page whether
            // a temporary row sits before the stored ones.
            TrainingPage.RemoveStoredWordAt(position, HasTemporaryWord && position != 0);
        }
    }

    public bool HasTemporaryWord
    {
        get { return hasTemporaryWord; }
        // Only a real change does anything. Row 0 is redrawn only when the list already has items,
        // because row 0's icon and colours depend on this flag.
        private init
        {
            if (hasTemporaryWord != value)
            {
                hasTemporaryWord = value;
                if (!IsSolutionsListEmpty && Count > 0)
                {
                    UpdateIconImage(0);
                    UpdateWordDesign(0);
                }
            }
        }
    }

    protected override bool ShouldPutItalicForLastOdsWord => false;

    protected override bool IsBestScore(int position)
    {
        if (IsUserTemporaryWord(position)) return false;

        // With a temporary word at 0, the best stored word is at 1. For example, the points [temp,
        // 40, 40, 32] mark rows 1 and 2 as best.
        var bestPosition = HasTemporaryWord ? 1 : 0;
        return GetNewWordAt(bestPosition).Points == GetNewWordAt(position).Points;
    }

    protected override Thickness GetIconPadding(int index)
    {
        var isPhone = PlatformTool.IsPhone;

        // The temporary row gets a smaller uniform padding (8 on phone, 11 otherwise) than stored
        // rows (11 / 14).
        return IsUserTemporaryWord(index) ? (isPhone ? 8 : 11) : (isPhone ? 11 : 14);
    }

    // Il peut y avoir la liste avec seulement un mot temporaire.
    protected bool IsUserTemporaryWord(int position) => HasTemporaryWord && position == 0;

    protected override string GetIconImageName(int index)
    {
        if (!IsUserTemporaryWord(index))
        {
            return "close_button_background";
        }
        else
        {
            return "save_user_word_button_background";
        }
    }

    public void UpdateTemporaryUserWord(NewWord userWord)
    {
        // Only valid while row 0 is a temporary word. The existing NewWord is reinitialised in
        // place and its view model notified, instead of replacing the item.
        AssertTool.AssertIsTrue(HasTemporaryWord);
        var newWord = GetNewWordAt(0);
        AssertTool.AssertNotNull(newWord);
        newWord.Init(userWord);
        GetViewModel(0).NewWordUpdated();
    }

    protected override Color GetWordColor(int position)
    {
        if (!IsUserTemporaryWord(position)) return base.GetWordColor(position);

        return GetTemporaryUserWordColor();
    }

    protected override Color GetPositionAndScoreColor(int position)
    {
        if (!IsUserTemporaryWord(position)) return base.GetWordColor(position);

        return GetTemporaryUserWordColor();
    }

    private static Color GetTemporaryUserWordColor() => Colors.justAddedTileTextColor;

    public NewWord? GetBestWordNotTemporary()
    {
        var bestIndex = GetBestWordNotTemporaryIndex();
        if (bestIndex == -1) return null;

        return GetNewWordAt(bestIndex);
    }

    /// <summary>
    /// Gives -1 when no stored word exists: either an empty list, or a single entry that is the
    /// temporary word. With 3 entries and a temporary word, it gives 1.
    /// </summary>
    public int GetBestWordNotTemporaryIndex()
    {
        return SolutionsNumber switch
        {
            0 => -1,
            1 => HasTemporaryWord ? -1 : 0,
            _ => HasTemporaryWord ? 1 : 0
        };
    }
}
