/*
 * Builds and refreshes a page's hand area, which is a row of hand tiles plus four titled counters
 * held in one shared container grid. Init creates the four counter layouts first, then the hand
 * layout and a drag-hover layout, and places them all in TopLeftAndHandAndTopRightContainerLayout.
 * HandLetters holds the tile data. UpdateHandUi rebuilds the tile layout whenever its count
 * differs from HandLetters.HandSize, then copies tiles into their views. On a configuration
 * change, the container size is turned into pixels to resize the counter fonts and move the drag
 * layer.
 */
using TalreLia.board;
using TalreLia.uiutils;
using TalreLia.uiutils.dragndroplayout;
using TalreLia.uiutils.leftandrighttoplayout;
using TalreLia.uiutils.tilelayout;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System.Collections.Generic;
using System.Linq;

namespace TalreLia.pages;

public abstract partial class HandLettersPage : BasePage
{
	#region Variables
	/// <summary>
	/// Tile data that the views mirror; it is created on first use by ClearHandLetters or swapped
	/// in by SetHandLettersAndUpdateUi.
	/// </summary>
	public HandLetters HandLetters { get; protected set; }
	/// <summary>
	/// Recreated together with HandLayout and given the same letter count, so its slots line up
	/// with the tiles.
	/// </summary>
	public IDragHoverLayout DragHoverLayout { get; protected set; }
	protected TopLeftAndHandAndTopRightContainerLayout TopLeftAndHandAndTopRightContainerLayout { set; get; }
	/// <summary>
	/// Labels are cached from each LabelTextLayout so UpdateTopLeftAndRightValues can set their
	/// text directly.
	/// </summary>
	private ILabel RoundNumberTitleLabel { set; get; }
	private ILabel RoundNumberValueLabel { set; get; }
	private ILabel CumulTitleLabel { set; get; }
	private ILabel CumulValueLabel { set; get; }
	private ILabel ScoreTitleLabel { set; get; }
	private ILabel ScoreValueLabel { set; get; }
	private ILabel NegTitleLabel { set; get; }
	private ILabel NegValueLabel { set; get; }
	#endregion Variables

	#region Constructors
	protected HandLettersPage() : base()
	{
		InitializeComponent();
	}
	#endregion Constructors

	#region Methods
	/// <summary>
	/// With updateUi false only the data changes, so the views show stale tiles until UpdateHandUi
	/// is called.
	/// </summary>
	public void SetHandLettersAndUpdateUi(HandLetters handLetters, bool updateUi)
	{
		HandLetters = handLetters;
		if (updateUi)
			UpdateHandUi();
	}
	//-------------------------------------------------------------
	public override void Init(bool isFirstInit)
	{
		// The counter layouts must exist first, because CreateHandLettersLayout reparents them
		// into the container.
		InitLeftAndRightTopLayouts();
		CreateHandLettersLayout();
	}
	//-------------------------------------------------------------
	protected void ClearHandLetters(int handSize)
	{
		// An existing HandLetters object is kept and reset with Init. Only the views already in
		// HandLayout are cleared, and the layout is not resized to handSize here.
		HandLetters ??= new HandLetters(Root);
		HandLetters.Init(handSize);
		foreach (var tile in HandLayout.Tiles.Cast<IHandTileLayout>())
			SetEmptyHandTile(tile);
	}
	//-------------------------------------------------------------
	protected virtual void CreateHandLettersLayout(int? lettersNumber = null)
	{
		// A null argument falls back to Root.PrivateLettersNumber. UpdateHandUi passes HandSize
		// when the tile count no longer matches.
		var nbLetters = lettersNumber ?? Root.PrivateLettersNumber;
		HandLayout = new HandLayout(Root, nbLetters);
		DragHoverLayout = new DragHoverLayout(this, nbLetters);
		UpdateHandLettersLayout();
	}
	//-------------------------------------------------------------
	private void UpdateHandLettersLayout()
	{
		// The counters are reparented into the container before the hand is added to the drag
		// layer and the container.
		UpdateLeftAndRightTopLayoutsParent(TopLeftAndHandAndTopRightContainerLayout);
		DragHoverLayout.AddHandLayout(HandLayout);
		TopLeftAndHandAndTopRightContainerLayout.AddHandLayout(HandLayout);
	}
	//-------------------------------------------------------------
	private void UpdateLeftAndRightTopLayoutsParent(Grid parentLayout)
	{
		RoundNumberLayout.UpdateParent(parentLayout);
		CumulLayout.UpdateParent(parentLayout);
		ScoreLayout.UpdateParent(parentLayout);
		NegLayout.UpdateParent(parentLayout);
	}
	//-------------------------------------------------------------
	protected void InitLeftAndRightTopLayouts()
	{
		InitRoundNumberLayout();
		InitCumulLayout();
		InitScoreLayout();
		InitNegLayout();
	}
	//-------------------------------------------------------------
	private void InitRoundNumberLayout()
	{
		// Each counter follows the same pattern: its title is made bold through both IsBold and
		// the format helper's font type, and its value label is kept for later updates.
		RoundNumberLayout = new LabelTextLayout(Lang.RoundNumber);
		RoundNumberTitleLabel = RoundNumberLayout.TitleLabel;
		RoundNumberTitleLabel.IsBold = true;
		RoundNumberTitleLabel.LabelFormatHelper.FontType = FontType.Bold;
		RoundNumberValueLabel = RoundNumberLayout.ValueLabel;
	}
	//-------------------------------------------------------------
	private void InitCumulLayout()
	{
		CumulLayout = new LabelTextLayout(Lang.Cumul);
		CumulTitleLabel = CumulLayout.TitleLabel;
		CumulTitleLabel.IsBold = true;
		CumulTitleLabel.LabelFormatHelper.FontType = FontType.Bold;
		CumulValueLabel = CumulLayout.ValueLabel;
	}
	//-------------------------------------------------------------
	private void InitScoreLayout()
	{
		ScoreLayout = new LabelTextLayout(Lang.Score);
		ScoreTitleLabel = ScoreLayout.TitleLabel;
		ScoreTitleLabel.IsBold = true;
		ScoreTitleLabel.LabelFormatHelper.FontType = FontType.Bold;
		ScoreValueLabel = ScoreLayout.ValueLabel;
		// Only the score value gets an explicit text colour.
		ScoreValueLabel.TextColor = Colors.Black;
	}
	//-------------------------------------------------------------
	private void InitNegLayout()
	{
		NegLayout = new LabelTextLayout(Lang.Penality);
		NegTitleLabel = NegLayout.TitleLabel;
		NegTitleLabel.IsBold = true;
		NegTitleLabel.LabelFormatHelper.FontType = FontType.Bold;
		NegValueLabel = NegLayout.ValueLabel;
	}
	//-------------------------------------------------------------
	protected override void OnConfigurationChanged()
	{
		// GetSize is scaled by display density into pixels, so 200 by 50 at density 2 gives 400 by
		// 100 px.
		var deviceDisplayDensity = Root.GetDeviceDisplayDensity();
		var (width, height) = TopLeftAndHandAndTopRightContainerLayout.GetSize();
		var widthInPx = width * deviceDisplayDensity;
		var heightInPx = height * deviceDisplayDensity;
		UpdateTopLeftAndRightLayouts(widthInPx, heightInPx);
		// Runs after the font update so the drag layer follows the resized layout.
		DragHoverLayout.UpdatePosition();
	}
	//-------------------------------------------------------------
	private void UpdateTopLeftAndRightLayouts(double layoutWidth, double layoutHeight)
	{
		// The container height serves as the side button size. It and the hand height are
		// converted from px back to dp before they set the font sizes.
		var sideButtonSizeInPx = layoutHeight;
		var sideButtonSize = PageUtils.PxSize2DpSize(sideButtonSizeInPx);
		var handHeightInPx = HandLayout.GetHeight();
		var handHeight = PageUtils.PxSize2DpSize(handHeightInPx);
		TopLeftAndHandAndTopRightContainerLayout.UpdateTopLeftAndTopRightLayoutsFontSize(sideButtonSize, handHeight);
	}
	//-------------------------------------------------------------
	public virtual void UpdateHandUi()
	{
		// For example, a layout with 7 tiles and a hand of 8 leads to new layouts of 8, and then
		// every tile is refreshed.
		if (HandLayout.TilesCount != HandLetters.HandSize)
			CreateHandLettersLayout(HandLetters.HandSize);

		UpdateAllHandUi();
	}
	//-------------------------------------------------------------
	private void UpdateAllHandUi()
	{
		var handLettersCount = HandLetters.HandSize;
		for (var i = 0; i < handLettersCount; i++)
			UpdateHandTile(i);
	}
	//-------------------------------------------------------------
	public void UpdateHandUi(IEnumerable<int> tilesToUpdateIndices)
	{
		// The indices are not checked, so each one must be below HandSize.
		if (HandLayout.TilesCount != HandLetters.HandSize)
			CreateHandLettersLayout(HandLetters.HandSize);

		foreach (var tileIndex in tilesToUpdateIndices)
			UpdateHandTile(tileIndex);
	}
	//-------------------------------------------------------------
	private void UpdateHandTile(int tileIndex)
	{
		// The tile type is checked first for a blank, then for an empty slot, which is cleared,
		// and any other tile is shown by its letter.
		var tileLayout = (IHandTileLayout)HandLayout.Tiles[tileIndex];
		var tile = HandLetters.Tile(tileIndex);
		if (tile is BlankTile blankTile)
			tileLayout.UpdateFromBlank(blankTile);
		else if (tile is EmptyHandTile emptyTile)
			SetEmptyHandTile(tileLayout);
		else
			tileLayout.UpdateFromLetter(tile.Letter);
	}
	//-------------------------------------------------------------
	private static void SetEmptyHandTile(IHandTileLayout tileLayout)
	{
		// The view is cleared through whichever interface it implements, and a view that
		// implements neither is left as it is.
		if (tileLayout is IHandLetterTileLayout letterTile)
			letterTile.Clear();
		else if (tileLayout is IHandBlankTileLayout blankTile)
			blankTile.Clear();
	}
	//-------------------------------------------------------------
	protected void DisplayWordInfo(string tirage, string word) { }
	//-------------------------------------------------------------
	public override void PageIsLoaded() { }
	//-------------------------------------------------------------
	public virtual void UpdateLayout() { }
	//-------------------------------------------------------------
	protected void UpdateTopLeftAndRightValues(int roundNumber, int cumul, int score, int negative)
	{
		// Each argument is written as integer text into its own counter's value label, in the same
		// order as the parameters.
		RoundNumberValueLabel.Text = roundNumber.ToString();
		CumulValueLabel.Text = cumul.ToString();
		ScoreValueLabel.Text = score.ToString();
		NegValueLabel.Text = negative.ToString();
	}
	#endregion Methods
	//=============================================================
}
