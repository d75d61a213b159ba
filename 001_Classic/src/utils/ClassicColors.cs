/*
 * Shared colour palette, built mostly from hex strings. The expression-bodied properties create a
 * new Color on every read, while the static fields are computed once when the type initializes.
 * Static field initializers run in the order they are written, so a derived colour must stay below
 * the field it is built from: moving, for example, a MultiplyAlpha line above its base would make
 * it read null and throw. The alias on Colors points to the project's own class, which is why
 * MAUI's White is written with its full namespace.
 */
using TalreLia.tools;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;

namespace Classic.utils
{
	public static class ClassicColors
	{
		/// <summary>
		/// Creates a new Color on every read, like the other properties here.
		/// </summary>
		public static Color StandardLayoutBorderColor => Color.FromArgb(("2F528F"));
		public static Color JokerTileBackgroundColor => Microsoft.Maui.Graphics.Colors.White;
		public static Color ReliquateDialogStillNumberTextColor => Colors.BoardNormalTileColor;
		public static Color PlayersLayoutBackgroundColor => Color.FromArgb("E6F4F9");

		public static Color newActionButtonsBackgroundColor = Color.FromArgb("F2F2F2");
		public static Color newActionButtonsClickedColor = Color.FromArgb("D4D4D4");
		public static Color playActionButtonClickedColor = Color.FromArgb("D38C8A");
		public static Color skipActionButtonClickedColor = Color.FromArgb("0072A8");
		public static Color newRoundButtonsBackgroundColor = Color.FromArgb("FFFFFF");
		public static Color newRoundButtonsClickedColor = Color.FromArgb("D0D0D0");
		public static Color wordAndDictLayoutBackgroundColor = Color.FromArgb("99D4AD");
		public static Color wordAndDictLayoutClickedColor = Color.FromArgb("7BB68F");
		public static Color mobileTchatBackgroundColor = Color.FromArgb("99D4AD");
		public static Color mobileEntryBackgroundColor = Color.FromArgb("F5F5F5");
		public static Color mobileDialogBackgroundColor = Microsoft.Maui.Graphics.Colors.White;
		public static Color pickerButtonIdleCheckedColor = Color.FromArgb("457D5B");
		/// <summary>
		/// MultiplyAlpha scales the existing alpha, so this opaque green ends up with an alpha of
		/// 0.4; the lines below work the same way with their own factors.
		/// </summary>
		public static Color pickerButtonDisabledCheckedColor = pickerButtonIdleCheckedColor.MultiplyAlpha(0.4f);
		public static Color pickerButtonClickedCheckedColor = pickerButtonIdleCheckedColor.MultiplyAlpha(0.73f);
		public static Color pickerButtonMouseOverCheckedColor = pickerButtonIdleCheckedColor.MultiplyAlpha(0.87f);
		public static Color primaryColor = Color.FromArgb("4EE31C");
		public static Color secondaryColor = Color.FromArgb("83DB83");
		public static Color secondaryColorBitTransparent = secondaryColor.MultiplyAlpha(0.93f);
		public static Color secondaryColorTransparent = secondaryColor.MultiplyAlpha(0.6f);
		public static Color secondaryColorVeryTransparent = secondaryColor.MultiplyAlpha(0.33f);
		/// <summary>
		/// The platform is checked only once, at type initialization; mobile reuses the mobile
		/// entry colour declared above.
		/// </summary>
		public static Color entryBackgroundColor = PlatformTool.IsMobile ? mobileEntryBackgroundColor : Color.FromArgb("E2F0D9");
		public static Color tchatBackgroundColor = Color.FromArgb("99FF99");
		/// <summary>
		/// Eight-digit strings put alpha first: here 0x30 is the alpha over the colour 3D8733,
		/// which makes it mostly transparent.
		/// </summary>
		public static Color onlineModeScoresBackgroundColor = Color.FromArgb("303D8733");
		public static Color roomItemListBackgroundColor = Color.FromArgb("E2F9D9");
		public static Color bitTransparentGreen = primaryColor.MultiplyAlpha(0.5f);
		public static Color handReliquateBackgroundColor = Color.FromArgb("BAFCBC");
		public static Color desktopRoadMapBackgroundColor = Color.FromArgb("92D050");
		public static Color highlightYellowColor = Color.FromArgb("FFFF00");
		public static Color highlightPaleYellowColor = Color.FromArgb("F2FE52");
		/// <summary>
		/// Alpha DD over 50A769, which is nearly opaque.
		/// </summary>
		public static Color gameEndedLayoutHoverColor = Color.FromArgb("DD50A769");
		public static Color gameEndedLayoutClickedColor = Color.FromArgb("DD7BB288");
		public static Color overallBoardBackgroundColor = Color.FromArgb("C6DBBA");
		public static Color spectateSelectedTabColor = Color.FromArgb("74C164");
		public static Color connectedDgPlayerColor = Color.FromArgb("0059FF");
		
		/// <summary>
		/// Must stay below both fields it picks between, since static initializers run in order.
		/// </summary>
		public static Color dialogBackgroundColor = PlatformTool.IsMobile ? mobileDialogBackgroundColor : secondaryColorBitTransparent;
		
	}
}
