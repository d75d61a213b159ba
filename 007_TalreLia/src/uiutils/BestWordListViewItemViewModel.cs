/*
 * Holds the bindable state of one row in the best-words list: its colours, font weight, italic
 * flag, icon and padding, plus the word itself. Each settable property ignores an equal value and
 * otherwise raises a change notice. Word, Position and Score are computed on each read from
 * NewWord and the styling fields, and they are refreshed only when NewWordUpdated raises their
 * names. Row taps and the visibility of the info button go through the current page, and only when
 * that page is a BoardPage.
 */
using TalreLia.board;
using TalreLia.pages;
using TalreLia.tools;
using Color = Microsoft.Maui.Graphics.Color;
using ObservableProperty = TalreLia.uiutils.ObservableProperty;
using Thickness = Microsoft.Maui.Thickness;

namespace TalreLia.uiutils;

public class BestWordListViewItemViewModel : ObservableProperty
{
    private Color backgroundColor;
    private Thickness iconPadding;
    private string imageName;
    private Microsoft.Maui.Controls.FontAttributes fontAttrib;
    private bool italicForLastOdsWord;
    private NewWord newWord;
    private Color positionAndScoreColor;
    private Color wordColor;

    /// <summary>
    /// This is null whenever the current page is not a BoardPage. In that case CommandAction does
    /// nothing and IsInfoButtonVisible is false.
    /// </summary>
    private static BoardPage BoardPage => PlatformDependant.CurrentPage as BoardPage;

    public FormattedString Word => TextTool.GetJokerColoredWord(NewWord, ItalicForLastOdsWord, BestWordsListViewCell.GetFontSize, IsBold, WordColor);

    public FormattedString Position => TextTool.MakeFormatted(NewWord.PositionString, BestWordsListViewCell.GetFontSize, IsBold, false, WordColor);

    /// <summary>
    /// The points suffix is dropped on phones in landscape, so 42 points shows as "42" there and as
    /// "42 pts" everywhere else.
    /// </summary>
    public FormattedString Score => TextTool.MakeFormatted
        (
            NewWord.Points + (PlatformTool.IsPhone && BasePage.ScreenTool.IsLandscape() ? "" : " pts"),
            BestWordsListViewCell.GetFontSize,
            IsBold,
            false,
            WordColor
        );
    public int Index { get; set; }

    /// <summary>
    /// A new Command is created on every read. Its parameter is the row position passed on to the
    /// page.
    /// </summary>
    public Command<int> Command => new Command<int>(CommandAction);

    private static void CommandAction(int position) => BoardPage?.ClickOnItemRightButton(position);

    /// <summary>
    /// Setting a different word raises change notices for Word, Position and Score, not for NewWord
    /// itself.
    /// </summary>
    public NewWord NewWord
    {
        get => newWord;
        set
        {
            if (value.Equals(newWord))
                return;

            newWord = value;
            NewWordUpdated();
        }
    }

    public Color WordColor
    {
        get => wordColor;
        set
        {
            if (value.Equals(wordColor))
                return;
            wordColor = value;
            OnPropertyChanged();
        }
    }

    public Color PositionAndScoreColor
    {
        get => positionAndScoreColor;
        set
        {
            if (value.Equals(positionAndScoreColor))
                return;
            positionAndScoreColor = value;
            OnPropertyChanged();
        }
    }

    public bool ItalicForLastOdsWord
    {
        get => italicForLastOdsWord;
        set
        {
            if (italicForLastOdsWord == value)
                return;
            italicForLastOdsWord = value;
            OnPropertyChanged();
        }
    }

    public bool IsInfoButtonVisible => BoardPage != null && BoardPage.ShouldShowWordRightIconInList;

    public Thickness IconPadding
    {
        get => iconPadding;
        set
        {
            if (value.Equals(iconPadding))
                return;

            iconPadding = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// True whenever the Bold flag is set, even when it is combined with Italic. It feeds the bold
    /// argument of all three formatted texts.
    /// </summary>
    private bool IsBold => (FontAttrib & Microsoft.Maui.Controls.FontAttributes.Bold) != 0;

    public Microsoft.Maui.Controls.FontAttributes FontAttrib
    {
        get => fontAttrib;
        set
        {
            if (value.Equals(fontAttrib))
                return;

            fontAttrib = value;
            OnPropertyChanged();
        }
    }

    public Color BackgroundColor
    {
        get => backgroundColor;
        set
        {
            if (value.Equals(backgroundColor))
                return;

            backgroundColor = value;
            OnPropertyChanged();
        }
    }

    public String ImageName
    {
        get => imageName;
        set
        {
            if (value.Equals(imageName))
                return;

            imageName = value;
            OnPropertyChanged();
        }
    }

    public void NewWordUpdated()
    {
        OnPropertyChanged(nameof(Word));
        OnPropertyChanged(nameof(Position));
        OnPropertyChanged(nameof(Score));
    }

    /// <summary>
    /// IsInfoButtonVisible is computed and has no setter, so the list source calls this to make
    /// bindings read it again.
    /// </summary>
    public void BoardPageUpdated() => OnPropertyChanged(nameof(IsInfoButtonVisible));
}
