/*
 * Action button on a white grid button; enabling it tints the background pale yellow, and
 * disabling clears the tint.
 */
using Classic.utils;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Controls;

namespace Classic.uiutils
{
    public class ActionButton : SimpleDisablingWhiteGridButton, IActionButton
    {
        public ActionButton() : this(true, true)
        {
        }

        public ActionButton(bool hasWhiteBackground, bool alwaysWhite = true) : base(hasWhiteBackground, alwaysWhite)
        {
        }

        public void SetEnabled(bool enable)
        {
            IsButtonEnabled = enable;
            UpdateBackgroundColor(enable ? ClassicColors.highlightPaleYellowColor : (Color?)null);
        }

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
