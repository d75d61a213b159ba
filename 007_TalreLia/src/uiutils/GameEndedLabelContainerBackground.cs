using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils;

/// <summary>
/// The background for  BottomMessageLabelContainer when the game is finished.
/// </summary>
public class GameEndedLabelContainerBackground : SKBaseCanvasView<GameEndedLabelContainerBackgroundDrawing>
{
    public GameEndedLabelContainerBackground(GridButton model) : base(new GameEndedLabelContainerBackgroundDrawing(model))
    {
        // Any property change on the button model redraws the background, including IsClicked,
        // IsMouseOver and IsButtonEnabled.
        model.PropertyChanged += (_, _) =>
        {
            Invalidate();
        };
    }

}
