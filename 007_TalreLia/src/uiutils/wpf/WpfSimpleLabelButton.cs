/*
 * A centered label that works as a button. It keeps the colors, border, corner radius and default
 * text color given at construction, has plain clicked and mouse-over flags, and offers two events
 * that callers raise through SendClicked and SendAlternativeClicked.
 */
using TalreLia.tools;
using System;

namespace TalreLia.uiutils.wpf
{
    public class WpfSimpleLabelButton : WpfCenteredLabel, ISimpleLabelButton
    {
        /// <summary>
        /// On mobile the fancy font replaces the default. Because the base constructor reads this
        /// property, the choice fixes FontFamily for the button's whole lifetime.
        /// </summary>
        protected override TextTool.FontType FontType => PlatformTool.IsMobile ? TextTool.DefaultFancyFontType : base.FontType;

        public WpfSimpleLabelButton(bool hasWhiteBackground, bool isBold, 
            Color? backgroundColor = null, Color? clickedColor = null, bool drawBorder = true, 
            int cornerRadius = 0, Color? defaultTextColor = null)
            : base(isBold)
        {
            HasWhiteBackground = hasWhiteBackground;
            CustomBackgroundColor = backgroundColor;
            CustomClickedColor = clickedColor;
            DrawBorder = drawBorder;
            CornerRadius = cornerRadius;
            DefaultTextColor = defaultTextColor;
        }

        public bool HasWhiteBackground { get; }

        public Color? CustomBackgroundColor { get; }

        public Color? CustomClickedColor { get; }

        public bool DrawBorder { get; }

        public int CornerRadius { get; }

        public Color? DefaultTextColor { get; }

        /// <summary>
        /// Unlike the text and size setters of the base class, these flags raise no change
        /// notification.
        /// </summary>
        public bool IsClicked { get; set; }

        public bool IsMouseOver { get; set; }

        public double GetWidth => Width;

        public double GetHeight => Height;

        public event EventHandler Clicked;
        public event EventHandler AlternativeClicked;

        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }

        public void SendAlternativeClicked()
        {
            AlternativeClicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// True as soon as any handler is attached to AlternativeClicked, and false again once all
        /// handlers are removed.
        /// </summary>
        public bool IsAlternativeClickEnabled => AlternativeClicked != null;

        public bool IsButtonEnabled { get => IsEnabled; set => IsEnabled = value; }

        Thickness ILabel.Padding { set => Padding = value; }
    }
}
