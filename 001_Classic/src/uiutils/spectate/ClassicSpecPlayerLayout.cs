/*
 * Spectator row for a classic player. It adds a bold label for the player's hand letters after the
 * base player layout's content and can be highlighted. Highlight stores the flag and asks the base
 * to recolor, which reads GetBackgroundColor to pick pale yellow or the base color.
 */
using Classic.connection;
using Classic.utils;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.uiutils;
using TalreLia.uiutils.spectate;
using Microsoft.Maui.Controls;

namespace Classic.uiutils.spectate
{
	public class ClassicSpecPlayerLayout : BaseSpecPlayerLayout<ClassicSpecPlayerInfo>
	{
		private bool IsHighlighted { get; set; }

		private CustomBoldLabel HandLettersLabel { get; }
		
		public ClassicSpecPlayerLayout(OnlinePlayer player) : base(player)
		{
			// The player's rack follows the name, jokers shown as '?'.
			HandLettersLabel = new CustomBoldLabel
			{
				VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = TalreLia.utils.Colors.defaultTextColor,
				FontSize = ItemFontSize
			};
			PlayerLayout.Children.Add(HandLettersLabel);
		}

		public void UpdateHandLetters(HandLetters handLetters)
		{
			// Shows the hand's question-mark form as is; the letters are not stored in this
			// layout.
			HandLettersLabel.Text = handLetters.HandLettersStringQuestionMark;
		}
		
		protected override Color GetBackgroundColor => IsHighlighted ? ClassicColors.highlightPaleYellowColor : base.GetBackgroundColor;

		public void Highlight(bool highlight)
		{
			IsHighlighted = highlight;
			UpdateLayoutBackgroundColor();
		}
	}
}
