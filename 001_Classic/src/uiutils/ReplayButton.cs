/*
 * Adapts a white grid button to IActionButton. SetEnabled maps to IsButtonEnabled, and
 * SetHighlighted passes either the pale yellow highlight color or null to UpdateBackgroundColor.
 * The explicit IsVisible implementation forwards to the view's own IsVisible.
 */
using Classic.utils;
using TalreLia.uiutils;
using Microsoft.Maui.Controls;

namespace Classic.uiutils
{
	public class ReplayButton: SimpleDisablingWhiteGridButton, IActionButton
	{
		public ReplayButton(): this(true, true) {}
		
		public ReplayButton(bool hasWhiteBackground, bool alwaysWhite): base(hasWhiteBackground, alwaysWhite) {}

		public void SetEnabled(bool enable)
		{
			IsButtonEnabled = enable;
		}

		public void SetHighlighted(bool highlight)
		{
			Color? clickedColor = highlight ? ClassicColors.highlightPaleYellowColor : null;
			UpdateBackgroundColor(clickedColor);
		}

		bool IActionButton.IsVisible
		{
			get => base.IsVisible;
			set => base.IsVisible = value;
		}
	}
}
