/*
 * An immutable description of one help bubble, all set at construction. It holds the step the
 * bubble belongs to, the view it is attached to, its position and alignment relative to that view,
 * its text and its height class.
 */
using TalreLia.uiutils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace TalreLia.utils.bubble
{
    public class BubbleStepInfoContainer 
    {
        public BubbleStepInfoContainer(BubbleStep bubbleStep, View anchor, BubblePosition position, BubbleAlignPosition alignPosition, string text, BubbleHeightType bubbleHeightType)
        {
            BubbleStep = bubbleStep;
            Anchor = anchor;
            Position = position;
            AlignPosition = alignPosition;
            Text = text;
            BubbleHeightType = bubbleHeightType;
        }

        public BubbleStep BubbleStep { get; }

        public View Anchor { get; }

        public BubblePosition Position { get; }

        public BubbleAlignPosition AlignPosition { get; }

        public string Text { get; }

        /// <summary>
        /// BubbleHeightTypeHelper.GetHeight maps this value to a height between 50 and 125.
        /// </summary>
        public BubbleHeightType BubbleHeightType { get; }
    }
}
