/*
 * Letter-swap action button that shows a letter count on a label supplied from outside. InitLabel
 * must run before SetLettersNumber, which writes to that label. IsVisible is forwarded to the view
 * for IActionButton.
 */
using TalreLia.uiutils;
using Classic.uiutils;

namespace Classic.uiutils
{
    public class SwitchLettersActionButton : ActionButton, ISwitchLettersActionButton
    {
		private CustomLabel Label { get; set; }
		
		public SwitchLettersActionButton(): this(true, true) {}
		
		/// <summary>
		/// Only the parameterless constructor is public, so every instance is built with both
		/// background flags true.
		/// </summary>
		private SwitchLettersActionButton(bool hasWhiteBackground, bool alwaysWhite): base(hasWhiteBackground, alwaysWhite) {}

		public void InitLabel(CustomLabel label)
		{
			Label = label;
		}
		
		public void SetLettersNumber(int lettersNumber)
		{
			Label.Text = lettersNumber.ToString();
		}

		bool IActionButton.IsVisible
		{
			get => base.IsVisible;
			set => base.IsVisible = value;
		}
	}
}
