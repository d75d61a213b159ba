/*
 * Builds a hand tile whose background takes a gradient colour for the mean letter value between
 * MinLine and MaxLine, then sizes the tile. The hiding UpdateTileLayout runs the base sizing and
 * then the IHandTileLayout version, but calls made through a base-class reference reach only the
 * base method.
 */
using TalreLia.pages;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.tilelayout;

public class HighlightableHandTileLayout : HighlightableTileLayout<IHandTileLayout>
{
    public HighlightableHandTileLayout(BoardPage page)
    {
        InitializeComponent();

        var lettersMeanValue = new PlayBoardLetters().MeanValue;
        
        var bgColor = GradientHelper.Instance.GetGradientColor(lettersMeanValue, BaseCanvasDrawing.MinLine, BaseCanvasDrawing.MaxLine);
        TileBackgroundCanvasView.TileDrawing.BackgroundColor = bgColor;

        UpdateTileLayout(page);
    }

    public new void UpdateTileLayout(BoardPage page, double? tileSide = null)
    {
        base.UpdateTileLayout(page, tileSide);

        (this as IHandTileLayout).UpdateTileLayout(page, tileSide);
    }
}
