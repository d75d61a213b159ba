/*
 * Grid button for contextual menus whose background is a canvas drawing, redrawn on every property
 * change of the button and inserted first so it sits behind the other children.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils.drawing;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;

namespace TalreLia.uiutils;

public class ContextualMenuButton : GridButton
{
    private static BasePage BasePage => PlatformDependant.CurrentPage;

    public ContextualMenuButton()
    {
        var background = new ContextualMenuButtonBackground(this)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        this.Children.Insert(0, background);
    }

    /// <summary>
    /// Clicks need a preceding click down everywhere except on macOS when no dialog is displayed.
    /// </summary>
    public override bool TriggerOnlyIfClickedDown => !PlatformTool.IsMacOs || BasePage.IsDialogDisplayed;
}

public class ContextualMenuButtonBackground : SKBaseCanvasView<ContextualMenuButtonBackgroundDrawing>
{
    public ContextualMenuButtonBackground(ContextualMenuButton model) : base(new ContextualMenuButtonBackgroundDrawing(model))
    {
        model.PropertyChanged += (sender, args) =>
        {
            Invalidate();
        };
    }
}
