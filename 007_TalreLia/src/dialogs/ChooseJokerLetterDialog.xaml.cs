/*
 * Lets the player pick the letter a joker stands for, either for a hand tile being placed or for a
 * joker already on a board square. Each private constructor stores one of those two targets, and
 * the NewInstance factories call Init and then AdjustSize on the new instance before returning it.
 * Tapping a keyboard tile or pressing a key goes through ClickOnTile, which sends the letter to
 * whichever target was stored. When a word is supplied, a label above the keyboard shows it, and
 * its height is reserved in the fixed layout height.
 */
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.uiutils.tilelayout;
using TalreLia.pages;
using TalreLia.utils;
using System.Diagnostics.CodeAnalysis;
using TalreLia.board;

namespace TalreLia.dialogs;

/// <summary>
/// <see cref="BaseDialog"/> asking player to choose a letter for the Joker
/// </summary>
public partial class ChooseJokerLetterDialog : KeyboardDialog
{
	/// <summary>
	/// Together with the margin's vertical thickness (0 + 10), this reserves 40 units of height
	/// when the word label is shown.
	/// </summary>
	public const double JOKER_WORD_HEIGHT = 30;
	public static readonly Thickness JokerWordMargin = new Thickness(0, 0, 0, 10);

	/// <summary>
	/// Constructor
	/// </summary>
	private ChooseJokerLetterDialog(TouchableHandTileView touchableHandTileView, string wordBeingInserted) : base("choose_joker_letter_dialog")
	{
		InitializeComponent();

		TouchableHandTileView = touchableHandTileView;
		WordBeingInserted = wordBeingInserted;
	}

	/// <summary>
	/// Constructor
	/// </summary>
	private ChooseJokerLetterDialog(Square boardJokerSquare, string wordBeingInserted) : base("choose_joker_letter_dialog")
	{
		InitializeComponent();

		BoardJokerSquare = boardJokerSquare;
		WordBeingInserted = wordBeingInserted;
	}

	/// <summary>
	/// <see cref="BasePage"/> on which this dialog is displayed
	/// </summary>
	private static BoardPage BoardPage => (BoardPage)BasePage!;

	/// <summary>
	/// Only one of these two targets is set, depending on the constructor used, and ClickOnTile
	/// picks its branch by which one is non-null.
	/// </summary>
	private TouchableHandTileView? TouchableHandTileView { get; }
	private Square? BoardJokerSquare { get; }

	private string? WordBeingInserted { get; set; }

	private bool ShouldDisplayWord => WordBeingInserted != null;

	/// <summary>
	/// With a word this gives 30 + 10 = 40, and without one it gives 0, so no space is kept for the
	/// hidden label.
	/// </summary>
	protected override double AdditionalItemsFixedHeight => ShouldDisplayWord ? JOKER_WORD_HEIGHT + JokerWordMargin.VerticalThickness : 0;

	/// <inheritdoc />
	protected override bool IsJokerTileIncluded => false;

	/// <inheritdoc />
	protected override Pair<int, int>? StillOverallNumberTilePosition => null;

	/// <summary>
	/// Returns a new instance of <see cref="ChooseJokerLetterDialog"/>
	/// </summary>
	public static ChooseJokerLetterDialog NewInstance(BasePage basePage, TouchableHandTileView touchableHandTileView, string wordBeingInserted)
	{
		ChooseJokerLetterDialog chooseJokerLetterDialog = new ChooseJokerLetterDialog(touchableHandTileView, wordBeingInserted);
		chooseJokerLetterDialog.Init();
		chooseJokerLetterDialog.AdjustSize();
		return chooseJokerLetterDialog;
	}

	/// <summary>
	/// Returns a new instance of <see cref="ChooseJokerLetterDialog"/>
	/// </summary>
	public static ChooseJokerLetterDialog NewInstance(BasePage basePage, Square boardJokerSquare, string wordBeingInserted)
	{
		ChooseJokerLetterDialog chooseJokerLetterDialog = new ChooseJokerLetterDialog(boardJokerSquare, wordBeingInserted);
		chooseJokerLetterDialog.Init();
		chooseJokerLetterDialog.AdjustSize();
		return chooseJokerLetterDialog;
	}

	/// <summary>
	/// Passing null hides the word label on the next layout pass, which runs with isFirstTime set
	/// to false.
	/// </summary>
	public void Update(string? wordBeingInserted)
	{
		WordBeingInserted = wordBeingInserted;
		UpdateLayout(false);
	}
	
	/// <summary>
	/// Updates the layout of the joker word
	/// </summary>
	private void UpdateJokerWordLayout()
	{
		JokerWordLabelVar.IsVisible = ShouldDisplayWord;

		if (ShouldDisplayWord)
		{
			// The same size goes to the label and to the formatted string, so both render at one
			// size.
			int fontSize = PlatformTool.IsPhone ? 22 : 24;
			JokerWordLabelVar.FontSize = fontSize;
			// WordBeingInserted is non-null here because ShouldDisplayWord was checked.
			JokerWordLabelVar.FormattedText = TextTool.GetJokerColoredQuestionMarkString(WordBeingInserted!, true, fontSize, true, false, (Color?)null);
		}
	}

	/// <inheritdoc />
	protected override void UpdateLayout(bool isFirstTime)
	{
		// The base layout runs first, and the word label is updated after it.
		base.UpdateLayout(isFirstTime);

		UpdateJokerWordLayout();
	}

	/// <inheritdoc />
	protected override IKeyboardTileLayout InstantiateKeyboardTile(char tileLetter)
	{
		JokerDialogTileLayout tileLayout = new JokerDialogTileLayout(this, tileLetter);
		// The lambda captures tileLetter, so each tile reports its own letter.
		tileLayout.Clicked += (_, _) =>
		{
			ClickOnTile(tileLetter);
		};
		return tileLayout;
	}
	
	/// <summary>
	/// Method called when a tile is clicked
	/// </summary>
	private void ClickOnTile(char tileLetter)
	{
		// The hand path leaves the dialog open. The board path updates the square and then
		// dismisses the dialog.
		if (TouchableHandTileView != null)
		{
			TouchableHandTileView.FinishInsertLetters(tileLetter);
		}
		else if (BoardJokerSquare != null)
		{
			BoardPage.UpdateBoardJokerLetter(BoardJokerSquare, tileLetter);
			Dismiss();
		}
		else
		{
			AssertTool.ShouldNotBeCalled();
		}
	}

	/// <inheritdoc />
	public override void Dismiss(BasePage? page = null)
    {
        base.Dismiss(page);
	    // The hand tile view is notified after the base dismissal, and the board path has no such
	    // callback.
	    TouchableHandTileView?.ChooseJokerDialogDismissed();
    }

    /// <inheritdoc />
    public override void KeyPressed(char letter)
    {
	    // A physical key press takes the same route as tapping a tile.
	    ClickOnTile(letter);
    }

    /// <inheritdoc />
    protected override Grid MainDialogLayout => ChooseJokerLetterDialogMainLayoutVar;

    /// <inheritdoc />
    protected override Grid LettersKeyboardGrid => ChooseJokerLetterDialogLettersKeyboardGridVar;
}
