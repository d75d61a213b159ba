using TalreLia.uiutils.tilelayout;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace TalreLia.uiutils;

/// <summary>
/// Highlight layout is a layout upon which the tile itself is added
/// </summary>
public abstract class HighlightableTileLayout<T> : Grid where T : ITileLayout
{
    private BoxView highlightBoxView;

    protected abstract T Tile { get; }

    /// <summary>
    /// Must be called before SetTouched or SetUntouched, because both use highlightBoxView.
    /// </summary>
    protected void AddHighlightBoxView()
    {
        highlightBoxView = new BoxView { BackgroundColor = Colors.Transparent };
        // Added after the existing children, so the box is drawn over earlier children, including
        // the tile if it was added first.
        Add(highlightBoxView);
    }

    /// <summary>
    /// Sets the fact that this tile must be highlighted
    /// </summary>
    public void SetTouched()
    {
        // The insertion indicator is hidden while the tile is highlighted.
        Tile.DisplayInsertionIndicator(false);
        // Uses a semi-transparent white, with alpha 0x99, so the tile stays visible under the
        // highlight.
        highlightBoxView.BackgroundColor = Color.FromArgb("99ffffff");
    }

    /// <summary>
    /// Defines the fact that the highlight is finished
    /// </summary>
    public void SetUntouched()
    {
        // Undoes SetTouched: the insertion indicator is shown again and the overlay becomes
        // transparent.
        Tile.DisplayInsertionIndicator(true);
        highlightBoxView.BackgroundColor = Colors.Transparent;
    }
}
