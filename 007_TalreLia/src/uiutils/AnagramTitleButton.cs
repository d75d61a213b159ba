/*
 * Adds a custom-drawn background view, stretched over the whole button, as the first child so that
 * it sits beneath the button's other children.
 */
namespace TalreLia.uiutils;

public class AnagramTitleButton : GridButton
{
    public AnagramTitleButton()
    {
        VisualElement backgroundDrawingView = new AnagramTitleButtonBackground(this)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        Children.Insert(0, backgroundDrawingView);
    }
}
