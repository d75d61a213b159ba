using TalreLia.tools;
using TalreLia.utils;
using Xamarin.Forms;

namespace Classic.utils
{
	/// <summary>
	/// Lowercase members are fields set once at type initialization; PascalCase ones are properties
	/// building a new Color on each read.
	/// </summary>
	public static class ClassicColors
	{
		public static Color StandardLayoutBorderColor => Color.FromHex(("2F528F"));
		public static Color JokerTileBackgroundColor => Color.White;
		public static Color ReliquateDialogStillNumberTextColor => Colors.BoardNormalTileColor;
		public static Color PlayersLayoutBackgroundColor => Color.FromHex("E6F4F9");

		public static Color newActionButtonsBackgroundColor = Color.FromHex("F2F2F2");
		public static Color newActionButtonsClickedColor = Color.FromHex("D4D4D4");
		public static Color playActionButtonClickedColor = Color.FromHex("D38C8A");
		public static Color skipActionButtonClickedColor = Color.FromHex("0072A8");
		public static Color newRoundButtonsBackgroundColor = Color.FromHex("FFFFFF");
		public static Color newRoundButtonsClickedColor = Color.FromHex("D0D0D0");
		public static Color wordAndDictLayoutBackgroundColor = Color.FromHex("99D4AD");
		public static Color wordAndDictLayoutClickedColor = Color.FromHex("7BB68F");
		public static Color mobileTchatBackgroundColor = Color.FromHex("99D4AD");
		public static Color mobileEntryBackgroundColor = Color.FromHex("F5F5F5");
		public static Color mobileDialogBackgroundColor = Color.White;
		public static Color pickerButtonIdleCheckedColor = Color.FromHex("457D5B");
		/// <summary>
		/// Static field initializers run top to bottom, so a base color must be declared above the
		/// colors derived from it. MultiplyAlpha scales alpha only; 0.4 on an opaque color gives
		/// alpha 0.4.
		/// </summary>
		public static Color pickerButtonDisabledCheckedColor = pickerButtonIdleCheckedColor.MultiplyAlpha(0.4);
		public static Color pickerButtonClickedCheckedColor = pickerButtonIdleCheckedColor.MultiplyAlpha(0.73);
		public static Color pickerButtonMouseOverCheckedColor = pickerButtonIdleCheckedColor.MultiplyAlpha(0.87);
		public static Color primaryColor = Color.FromHex("4EE31C");
		public static Color secondaryColor = Color.FromHex("83DB83");
		public static Color secondaryColorBitTransparent = secondaryColor.MultiplyAlpha(0.93);
		public static Color secondaryColorTransparent = secondaryColor.MultiplyAlpha(0.6);
		public static Color secondaryColorVeryTransparent = secondaryColor.MultiplyAlpha(0.33);
		/// <summary>
		/// The platform is checked once at type initialization, so the chosen color holds for the
		/// whole run.
		/// </summary>
		public static Color entryBackgroundColor = PlatformTool.IsMobile ? mobileEntryBackgroundColor : Color.FromHex("E2F0D9");
		public static Color tchatBackgroundColor = Color.FromHex("99FF99");
		/// <summary>
		/// Eight hex digits are read as alpha first, then red, green and blue.
		/// </summary>
		public static Color onlineModeScoresBackgroundColor = Color.FromHex("303D8733");
		public static Color roomItemListBackgroundColor = Color.FromHex("E2F9D9");
		public static Color bitTransparentGreen = primaryColor.MultiplyAlpha(0.5);
		public static Color handReliquateBackgroundColor = Color.FromHex("BAFCBC");
		public static Color desktopRoadMapBackgroundColor = Color.FromHex("92D050");
		public static Color highlightYellowColor = Color.FromHex("FFFF00");
		public static Color highlightPaleYellowColor = Color.FromHex("F2FE52");
		public static Color gameEndedLayoutHoverColor = Color.FromHex("DD50A769");
		public static Color gameEndedLayoutClickedColor = Color.FromHex("DD7BB288");
		public static Color overallBoardBackgroundColor = Color.FromHex("C6DBBA");
		public static Color spectateSelectedTabColor = Color.FromHex("74C164");
		public static Color connectedDgPlayerColor = Color.FromHex("0059FF");
		
		/// <summary>
		/// Relies on both source colors being declared above this line.
		/// </summary>
		public static Color dialogBackgroundColor = PlatformTool.IsMobile ? mobileDialogBackgroundColor : secondaryColorBitTransparent;
		
	}
}
