/*
 * Tile grid with a yellow highlight box that SetTouched shows and SetUntouched hides.
 */
using TalreLia.pages;
using TalreLia.uiutils.tilelayout;
using Microsoft.Maui.Graphics;

namespace TalreLia.uiutils;

public abstract class HighlightableTileLayout<T> : Grid where T : ITileLayout
{
    /// <summary>
    /// Stays null until AddHighlightBoxView runs, so subclasses call it before SetTouched or
    /// SetUntouched.
    /// </summary>
    protected BoxView HighLightBoxView = null!; // always init
    
    protected void AddHighlightBoxView() {
        HighLightBoxView = new BoxView() {
            BackgroundColor = Colors.Yellow,
        };
        HighLightBoxView.IsVisible = false;

        // The box spans rows 0 to 1 and columns 0 to 1 of the grid.
        SetRow(HighLightBoxView, 0);
        SetRowSpan(HighLightBoxView, 2);
        SetColumn(HighLightBoxView, 0);
        SetColumnSpan(HighLightBoxView, 2);
        Add(HighLightBoxView);
    }
    
    public void SetTouched() {
        HighLightBoxView.IsVisible = true;
    }
    
    public void SetUntouched() {
        HighLightBoxView.IsVisible = false;
    }
}
