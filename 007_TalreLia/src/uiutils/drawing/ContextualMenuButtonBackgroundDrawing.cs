
/*
 * Fills an enabled contextual menu button with the platform's secondary colour while pressed, or
 * its transparent variant on hover; pressed wins over hover.
 */
namespace TalreLia.uiutils.drawing;

using SkiaSharp.Views.Maui;
using pages;

/**
 * Draws the background of a button in the contextual menu
 */
public class ContextualMenuButtonBackgroundDrawing(ContextualMenuButton model) : ViewDrawing
{
    private ContextualMenuButton Model { get; } = model;

    public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
    {
        base.Draw(canvas, baseWidth, baseHeight);

        // Disabled or zero-size buttons get only the base drawing.
        if (baseWidth <= 0 || baseHeight <= 0 || !Model.IsButtonEnabled)
        {
            return;
        }

        if (Model.IsClicked)
        {
            canvas.DrawRect(0, 0, baseWidth, baseHeight, BasePage.PlatformDependant.SecondaryColor.ToSKColor());
        }
        else if (Model.IsMouseOver)
        {
            canvas.DrawRect(0, 0, baseWidth, baseHeight, BasePage.PlatformDependant.SecondaryColorTransparent.ToSKColor());
        }
    }
}
