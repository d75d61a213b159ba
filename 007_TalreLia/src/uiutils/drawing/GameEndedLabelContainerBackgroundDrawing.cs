using TalreLia.pages;
using TalreLia.utils;

using SkiaSharp.Views.Maui;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils.drawing
{
    /// <summary>
    /// Fills the whole view with the clicked colour, the hover colour or the base colour. Clicked
    /// takes precedence over hover.
    /// </summary>
    public class GameEndedLabelContainerBackgroundDrawing(GridButton model) : ViewDrawing
    {
        private GridButton Model { get; } = model;

        public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
        {
            base.Draw(canvas, baseWidth, baseHeight);

            if (baseWidth <= 0 || baseHeight <= 0)
            {
                return;
            }

            // select the button's color mode : hover mode if the button is hovered since the main color if the button is not clicked
            Microsoft.Maui.Graphics.Color color;
            if (Model.IsClicked)
            {
                color = BasePage.PlatformDependant.GameEndedLayoutClickedColor;
            }
            else if (Model.IsMouseOver)
            {
                color = BasePage.PlatformDependant.GameEndedLayoutHoverColor;
            }
            else
            {
                color = Colors.gameEndedLayoutColor;
            }

            canvas.DrawRect(0, 0, baseWidth, baseHeight, color.ToSKColor());
        }
    }
}
