using Classic.connection;
using Classic.utils;
using TalreLia.connection.clientserver;
using TalreLia.uiutils.spectate;
using Microsoft.Maui.Controls;

namespace Classic.uiutils.spectate
{
	public class ClassicSpecPlayerLayout : BaseSpecPlayerLayout<ClassicSpecPlayerInfo>
	{
		private bool IsHighlighted { get; set; }
		
		public ClassicSpecPlayerLayout(OnlinePlayer player) : base(player)
		{
		}
		
		/// <summary>
		/// The highlight overrides whatever colour the base layout would use.
		/// </summary>
		protected override Color GetBackgroundColor => IsHighlighted ? ClassicColors.highlightPaleYellowColor : base.GetBackgroundColor;

		public void Highlight(bool highlight)
		{
			IsHighlighted = highlight;
			// The flag must be set before this call, because the update reads GetBackgroundColor.
			UpdateLayoutBackgroundColor();
		}
	}
}
