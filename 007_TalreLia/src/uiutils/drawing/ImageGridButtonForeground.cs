/*
 * Canvas view that wraps the button's foreground drawing and redraws whenever any property of the
 * button model changes.
 */
namespace TalreLia.uiutils.drawing
{
    public class ImageGridButtonForeground : SKBaseCanvasView<ImageGridButtonForegroundDrawing>
    {
        public ImageGridButtonForeground(CustomImageGridButton model, double radius) : base(new ImageGridButtonForegroundDrawing(model, radius))
        {
            model.PropertyChanged += (sender, args) =>
            {
                Invalidate();
            };
        }
    }
}
