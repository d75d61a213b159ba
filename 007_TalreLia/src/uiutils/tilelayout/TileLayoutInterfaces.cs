using TalreLia.board;
using Microsoft.Maui.Graphics;

namespace TalreLia.uiutils.tilelayout;

/// <summary>
/// A null tile side leaves the choice of size to the implementation.
/// </summary>
public interface IBaseTileLayout
{

    public void UpdateTileLayout(double? tileSide = null);

}

/// <summary>
/// A letter tile: filled with a letter (optionally coloured), empty, or showing the marker where a
/// word insertion starts.
/// </summary>
public interface ITileLayout
{

    public void SetIsFilled(char letter);

    public void SetIsFilled(char letter, Color textColor);

    public void SetIsEmpty();

    public void DisplayInsertionIndicator(bool display);

}

public interface IHandTileLayout : ITileLayout, IBaseTileLayout
{
}

public interface IKeyboardTileLayout : IBaseTileLayout
{
}

public interface IJokerTileLayout : IKeyboardTileLayout
{
}

/// <summary>
/// A keyboard letter showing how many of it are still in the bag.
/// </summary>
public interface IReliquateLetterTileLayout : IKeyboardTileLayout
{

    public int StillLettersNumber { set; }

    public event EventHandler Clicked;

}

/// <summary>
/// The keyboard tile showing how many letters are left in the bag.
/// </summary>
public interface IReliquateDialogOverallStillNumberTileLayout
{

    public int StillLettersNumberInBag { set; }

}

public interface IHandDialogHandTileLayout : IHandTileLayout
{

    public void SetIsLocked(char letter);

    public event EventHandler Clicked;

}

public interface IBoardTileLayout : ITileLayout, IBaseTileLayout
{

    public int LineIndex { get; }

    public int ColIndex { get; }

    /// <summary>
    /// Optional colors default to null; isTemporary marks a tile not yet validated.
    /// </summary>
    public void SetIsPlayedJoker(char letter, bool isTemporary, Color jokerColor = null, Color backgroundColor = null);

    public void SetIsJustPlayed(char letter, bool isTemporary, Color tileTextColor = null);

    public void SetSelected(DirectionHelper.Direction direction);

    public void SetUnselected();

    public void SetIsEmpty();

}
