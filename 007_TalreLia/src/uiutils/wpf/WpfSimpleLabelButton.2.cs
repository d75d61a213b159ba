/*
 * A label that acts as a button: the constructor stores styling options, and SendClicked and
 * SendAlternativeClicked raise the click events, so the calling code decides when a click happens.
 * The other members map the button interface onto the base control's size, enabled state and
 * padding.
 */
using System;
using Xamarin.Forms;

namespace TalreLia.uiutils.wpf
{
    public class WpfSimpleLabelButton : WpfCenteredLabel, ISimpleLabelButton
    {
        public WpfSimpleLabelButton(bool hasWhiteBackground, bool isBold, Color? backgroundColor = null, Color? clickedColor = null,
            bool drawBorder = true, int cornerRadius = 0,
            Color? defaultTextColor = null) : base(isBold)
        {
            HasWhiteBackground = hasWhiteBackground;
            CustomBackgroundColor = backgroundColor;
            CustomClickedColor = clickedColor;
            DrawBorder = drawBorder;
            CornerRadius = cornerRadius;
            DefaultTextColor = defaultTextColor;
        }

        public double GetWidth => Width;
        public double GetHeight => Height;

        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }

        public void SendAlternativeClicked()
        {
            AlternativeClicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// This is true once any handler is attached to AlternativeClicked. With no subscriber the
        /// event is null, so SendAlternativeClicked does nothing.
        /// </summary>
        public bool IsAlternativeClickEnabled => AlternativeClicked != null;

        public event EventHandler Clicked;
        public event EventHandler AlternativeClicked;

        public bool IsButtonEnabled
        {
            get => IsEnabled;
            set { IsEnabled = value; }
        }

        /// <summary>
        /// This explicit implementation only sets the padding, passing the value to the base
        /// Padding.
        /// </summary>
        Thickness ILabel.Padding { set => Padding = value; }
    }
}
