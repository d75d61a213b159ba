/*
 * Tile layout base whose filled, empty and transparent states forward to its drawer, converting
 * the char to a string and the Maui color to a Skia color.
 */
using TalreLia.pages;
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.tilelayout;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Text;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace TalreLia.uiutils;

public abstract class TileLayout<T> : BaseTileLayout<T> where T : TileDrawing
{
    /// <summary>
    /// Fills with black text when no color is given.
    /// </summary>
    public virtual void SetIsFilled(char letter) {
        SetIsFilled(letter, SKColors.Black.ToMauiColor());
    }

    public virtual void SetIsFilled(char letter, Color textColor) {
        string letterStr = letter.ToString();
        Drawer.SetIsFilled(letterStr, textColor.ToSKColor());
    }
    
    public virtual void SetIsEmpty() {
        Drawer.SetIsEmpty();
    }
    
    public virtual void SetIsTransparent(char letter) {
        Drawer.SetIsTransparent(letter.ToString());
    }

    /// <summary>
    /// Toggles the drawer's insertion start indicator.
    /// </summary>
    public void DisplayInsertionIndicator(bool display) {
        Drawer.IsInsertionStartIndicator = display;
    }
}
