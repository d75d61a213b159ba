/*
 * Builds a one-row grid with an 18-unit square icon in the first column and a single-line,
 * tail-truncated label in the second. The bold and fancy flags choose one of four label
 * subclasses.
 */
using TalreLia.uiutils;
using Microsoft.Maui.Controls;

namespace Classic.uiutils
{
    public class Hug: Grid
    {
        private const int ICON_WIDTH = 18;

        public Hug(string text, Color textColor, int fontSize, string iconName, bool isBold = false, bool isFancy = false)
        {
            ColumnSpacing = 3;
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition()
                {
                    // The column width equals the icon's width and height request, so the icon
                    // fills its column exactly. The label gets an Auto-width column after a 3-unit
                    // gap.
                    Width = ICON_WIDTH
                },
                new ColumnDefinition()
                {
                    Width = GridLength.Auto
                }
            };
            CustomImage icon = new CustomImage()
            {
                ImageSourceName = iconName,
                HeightRequest = ICON_WIDTH,
                WidthRequest = ICON_WIDTH,
                VerticalOptions = LayoutOptions.Center
            };
            // isBold picks the outer branch and isFancy the inner one. For example, (false, false)
            // gives CustomRegularLabel and (true, true) gives CustomFancyBoldLabel.
            CustomLabel label = (!isBold
                ? (!isFancy ? new CustomRegularLabel() as CustomLabel : new CustomFancyRegularLabel() as CustomLabel)
                : (!isFancy ? new CustomBoldLabel() as CustomLabel : new CustomFancyBoldLabel() as CustomLabel));
            label.Text = text;
            label.TextColor = textColor;
            label.FontSize = fontSize;
            label.VerticalOptions = LayoutOptions.End;
            label.LineBreakMode = LineBreakMode.TailTruncation;
            label.MaxLines = 1;
            this.Add(icon, 0, 0);
            this.Add(label, 1, 0);
        }
    }
}
