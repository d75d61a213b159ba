/*
 * Newer-style letter-swap action button titled "Changer". It is built with the default text color,
 * the classic action-button background and clicked colors, and fixed constructor arguments.
 * IActionButton.IsVisible is forwarded to the view's own visibility.
 */
using TalreLia.uiutils;
using TalreLia.utils;
using Classic.uiutils;
using Classic.utils;
using Colors = TalreLia.utils.Colors;

namespace Classic.uiutils
{
	public class SwitchLettersActionNewButton : ActionNewButton, ISwitchLettersActionButton
	{
		private CustomLabel LettersNumberLabel { get; set; }
		
		public SwitchLettersActionNewButton(): base("Changer", Colors.defaultTextColor, ClassicColors.newActionButtonsBackgroundColor, ClassicColors.newActionButtonsClickedColor, false, 84)
		{
		}
		
		public void SetLettersNumber(int lettersNumber)
		{
		}

		bool IActionButton.IsVisible
		{
			get => base.IsVisible;
			set => base.IsVisible = value;
		}
	}
}
