/*
 * Wraps a HandTileLayout that fills the cell, starts it empty and laid out, then adds the
 * highlight box after it. The cast works because the property holds that concrete HandTileLayout.
 */
namespace TalreLia.uiutils.tilelayout;

public class HighlightableHandTileLayout : HighlightableTileLayout<IHandTileLayout>
{
    public HighlightableHandTileLayout()
    {
        HandTileLayout = new HandTileLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        HandTileLayout.SetIsEmpty();
        HandTileLayout.UpdateTileLayout();

        Children.Add((HandTileLayout)HandTileLayout);

        AddHighlightBoxView();
    }

    public IHandTileLayout HandTileLayout { get; }

    protected override IHandTileLayout Tile => HandTileLayout;

    public void UpdateTileLayout(double? tileSide = null)
    {
        HandTileLayout.UpdateTileLayout(tileSide);
    }
}
