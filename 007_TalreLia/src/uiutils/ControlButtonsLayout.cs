/*
 * Immutable set of button width, height and margin, plus a flag for hiding the list button on the
 * right, all fixed at construction.
 */
namespace TalreLia.uiutils;

public struct ControlButtonsLayout
{
    public int ButtonsWidth { get; }
    public int ButtonsHeight { get; }
    public int ButtonsMargin { get; }
    public bool HideListButtonToTheRight { get; }

    public ControlButtonsLayout(int buttonsWidth, int buttonsHeight, int buttonsMargin, bool hideListButtonToTheRight)
    {
        ButtonsWidth = buttonsWidth;
        ButtonsHeight = buttonsHeight;
        ButtonsMargin = buttonsMargin;
        HideListButtonToTheRight = hideListButtonToTheRight;
    }
}
