/*
 * Action button that shows a contest countdown in an outside label given to it through InitLabel,
 * and falls back to a default caption when the timer is reset.
 */
#region

using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.tools;
using Microsoft.Maui.Controls;

#endregion

namespace Classic.uiutils
{
    public class ContestActionButton : ActionButton, IContestActionButton
    {
        private CustomLabel Label { get; set; }

        public ContestActionButton()
            : this(true, true)
        {
        }

        private ContestActionButton(bool hasWhiteBackground, bool alwaysWhite) : base(hasWhiteBackground,
            alwaysWhite)
        {
        }

        public void InitLabel(CustomLabel label)
        {
            Label = label;
        }

        /// <summary>
        /// InitLabel must have run first and the label needs non-null text, because its Text is
        /// compared before writing; the text is only reassigned when it changes, but the color is
        /// always set.
        /// </summary>
        public void SetTime(string timeText, Color textColor)
        {
            if (!Label.Text.Equals(timeText))
            {
                Label.Text = timeText;
            }

            Label.TextColor = textColor;
        }

        public void ResetTimer()
        {
            SetTime(ContestButtonDefaultText, Microsoft.Maui.Graphics.Colors.Black);
        }

        /// <summary>
        /// Short caption on mobile, full word elsewhere.
        /// </summary>
        public static string ContestButtonDefaultText => PlatformTool.IsMobile ? "Contest." : "Contester";

        /// <summary>
        /// Explicit interface member that forwards to the view's own IsVisible.
        /// </summary>
        bool IActionButton.IsVisible
        {
            get => IsVisible;
            set => IsVisible = value;
        }
    }
}
