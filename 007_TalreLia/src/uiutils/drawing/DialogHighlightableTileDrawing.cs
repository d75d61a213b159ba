/*
 * Adds press and hover feedback to filled dialog tiles by laying a whitish rounded rectangle over
 * the normal tile drawing, stronger when pressed than when hovered. Its corner radius follows the
 * same tile corner rule, based on the width.
 */
using TalreLia.dialogs;

namespace TalreLia.uiutils.drawing;

using utils;
using SkiaSharp;
using SkiaSharp.Views.Maui;

/**
 * When pressed, the tile appears whiter
 */
public abstract class DialogHighlightableTileDrawing<D>(D dialog, bool enableHighlight = true) : KeyboardDialogTileDrawing<D>(dialog)
    where D : IRowOrKeyboardDialog
{
    /// <summary>
    /// Must be set before a filled, highlight-enabled tile is drawn, since Draw dereferences it
    /// without a check.
    /// </summary>
    public IButton? Model { private get; set; }

    private bool EnableHighlight { get; } = enableHighlight;

    public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
    {
        base.Draw(canvas, baseWidth, baseHeight);

        // Empty tiles, tiles with highlighting turned off, and zero-size views keep only the base
        // drawing.
        if (!this.IsFilled || !this.EnableHighlight || baseWidth <= 0 || baseHeight <= 0)
        {
            return;
        }

        if (this.Model!.IsClicked)
        {
            canvas.DrawRoundRect(0, 0, baseWidth, baseHeight, TileDrawing.GetCornersRadius(baseWidth), 0, SKColors.Transparent,
                Colors.bitTransparentWhite.ToSKColor());
        }
        else if (this.Model.IsMouseOver)
        {
            canvas.DrawRoundRect(0, 0, baseWidth, baseHeight, TileDrawing.GetCornersRadius(baseWidth), 0, SKColors.Transparent,
                Colors.transparentWhite.ToSKColor());
        }
    }
}
