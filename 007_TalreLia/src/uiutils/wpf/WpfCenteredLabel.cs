/*
 * A grid that acts as a label. It holds text, font size, color, alignments and line-break mode,
 * and raises a change notification only when the text, size, color or line-break mode actually
 * changes. The font family is chosen once, in the constructor, from the FontType property and the
 * bold flag.
 */
using System;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.uiutils.wpf
{
    public class WpfCenteredLabel : Grid, ILabel, IFontView
    {
        private double fontSize;
        private string text;
        private Color textColor;
        private LineBreakMode lineBreakMode;
        
        /// <summary>
        /// The base constructor reads this, so an override must not depend on fields that the
        /// derived constructor sets; WpfSimpleLabelButton's override reads only a platform flag.
        /// </summary>
        protected virtual TextTool.FontType FontType => TextTool.DefaultPlainTextFontType;

        public WpfCenteredLabel(bool isBold)
        {
            FontFamily = TextTool.GetFont(FontType, isBold ? TextTool.CustomFontWeight.BOLD : TextTool.CustomFontWeight.REGULAR);
        }

        public string FontFamily { get; }

        public double FontSize
        {
            get => fontSize;
            set
            {
                // Changes under 0.01 are ignored: going from 12.0 to 12.005 raises nothing, while
                // 12.0 to 12.5 notifies.
                if (Math.Abs(fontSize - value) > 0.01)
                {
                    fontSize = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Text
        {
            get => text;
            set
            {
                // While the stored text is null, every assignment notifies, even an assignment of
                // null.
                if (text == null || !text.Equals(value))
                {
                    text = value;
                    OnPropertyChanged();
                }
            }
        }

        public Color TextColor
        {
            get => textColor;
            set
            {
                if (textColor != value)
                {
                    textColor = value;
                    OnPropertyChanged();
                }
            }
        }

        public TextAlignment HorizontalTextAlignment { get; set; }

        public TextAlignment VerticalTextAlignment { get; set; }

        public LineBreakMode LineBreakMode
        {
            get => lineBreakMode;
            set
            {
                if (lineBreakMode != value)
                {
                    lineBreakMode = value;
                    OnPropertyChanged();
                }
            }
        }

        Thickness ILabel.Padding { set => Padding = value; }
    }
}
