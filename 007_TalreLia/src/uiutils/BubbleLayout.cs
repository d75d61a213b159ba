/*
 * Clickable speech bubble on the board page. A canvas background draws the bubble from the
 * layout's ArrowX and BubblePosition, and a bold white label sits inside, moved away from the
 * arrow side. A click passes the bubble text back to the board page, and the background redraws
 * whenever any property of the bubble changes.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils.drawing;
using TalreLia.utils.bubble;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace TalreLia.uiutils;

public class BubbleLayout : GridButton
{
    private static BoardPage BoardPage => (BoardPage)PlatformDependant.CurrentPage;

    public BubbleLayout(string text, double arrowX, BubblePosition bubblePosition)
    {
        ArrowX = arrowX;
        BubblePosition = bubblePosition;

        View background = new BubbleLayoutBackground(this)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        
        var color = Colors.White;
        // The side the arrow is on gets 12 extra units: BELOW gives a top margin of 17 and a
        // bottom margin of 5, ABOVE the reverse.
        var label = new CustomSpannableLabel
        {
            FormattedText = TextTool.MakeBold(text, GetFontSize, color),
            TextColor = color,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            Margin = new Thickness(5, (BubblePosition == BubblePosition.BELOW ? 12 : 0) + 5, 5, (BubblePosition == BubblePosition.ABOVE ? 12 : 0) + 5)
        };

        Children.Add(background);
        Children.Add(label);

        Clicked += (sender, args) =>
        {
            BoardPage.Bubble_OnClicked(text);
        };
    }

    public double ArrowX { get; }
    public BubblePosition BubblePosition { get; }

    private static double GetFontSize => PlatformTool.IsPhone ? 16 : 18;
}

public class BubbleLayoutBackground : SKBaseCanvasView<BubbleLayoutBackgroundDrawing>
{
    public BubbleLayoutBackground(BubbleLayout model) : base(new BubbleLayoutBackgroundDrawing(model))
    {
        // Any property change on the bubble, not only arrow or position, triggers a redraw.
        model.PropertyChanged += (sender, args) =>
        {
            Invalidate();
        };
    }
}
