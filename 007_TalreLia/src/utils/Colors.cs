/*
 * Holds the app's shared palette as static Color values parsed from hex strings, plus an extension
 * that turns a Color back into a hex string. Plain fields are evaluated once when the class
 * initializes, while the expression-bodied properties build a new Color on each read. The
 * Get*Color properties read BoardPage.AreColorsSmooth on every access, so they follow the
 * smooth-colours toggle without any refresh call. Several fields copy earlier ones, and static
 * fields initialize in textual order, so each copy has to stay below the field it reads.
 */
using TalreLia.pages;
using Color = Microsoft.Maui.Graphics.Color;

namespace TalreLia.utils;

public static class Colors
{
    public static Color primaryColor = Color.FromArgb("1293CA");
    public static Color secondaryColor = Color.FromArgb("9FCEEC");
    /// <summary>
    /// FromArgb reads six hex digits as RGB at full opacity and eight digits with the alpha byte
    /// first, so these three variants share secondaryColor's RGB and differ only in their leading
    /// alpha byte (EE, 99, 55, from nearly opaque to faint).
    /// </summary>
    public static Color secondaryColorBitTransparent = Color.FromArgb("EE9FCEEC");
    public static Color secondaryColorTransparent = Color.FromArgb("999FCEEC");
    public static Color secondaryColorVeryTransparent = Color.FromArgb("559FCEEC");
    public static Color appBackgroundColor = Color.FromArgb("A9D9FF");
    public static Color toppingTournamentMenuBackgroundColor = Color.FromArgb("62ACC9");
    public static Color wordIsValidTextColor = Color.FromArgb("2B6932");
    public static Color wordIsNotValidTextColor = Color.FromArgb("CC2B28");
    public static Color wordAddedInOdsTextColor = Color.FromArgb("1E5AFF");
    public static Color wordSuppressedFromOdsTextColor = Color.FromArgb("E100FF");
    public static Color justAddedTileTextColor = Color.FromArgb("124ACA");
    public static Color userWordTileTextColor = Color.FromArgb("00870D");
    
    public static Color normalTileTextColor = Microsoft.Maui.Graphics.Colors.Black;
    /// <summary>
    /// Takes the reference held by wordIsNotValidTextColor at type initialization, so reassigning
    /// that public field later does not change the joker colour.
    /// </summary>
    public static Color jokerTileTextColor = wordIsNotValidTextColor;

    public static readonly Color BoardNormalTileColor = Color.FromArgb("50A264");
    public static readonly Color BoardNormalTileSmoothColor = Color.FromArgb("E1F0E1");
    /// <summary>
    /// Returns the saturated green normally and the pale variant when BoardPage.AreColorsSmooth is
    /// true.
    /// </summary>
    public static Color GetBoardNormalTileColor => !BoardPage.AreColorsSmooth ? BoardNormalTileColor : BoardNormalTileSmoothColor;
    /// <summary>
    /// Unlike the tile colours, the smooth-mode grey here is parsed again on every read.
    /// </summary>
    public static Color GetBoardBackgroundColor => !BoardPage.AreColorsSmooth ? Microsoft.Maui.Graphics.Colors.White : Color.FromArgb("9E9E9E");
    
    /// <summary>
    /// Copies of the brand colours; they rely on primaryColor and secondaryColor being declared
    /// above, otherwise they would read null.
    /// </summary>
    public static Color boardDoubleLetterTileColor = secondaryColor;
    public static Color boardTripleLetterTileColor = primaryColor;
    public static Color boardDoubleWordTileColor = Color.FromArgb("F1AAA8");
    public static Color boardTripleWordTileColor = Color.FromArgb("E33C33");

    /// <summary>
    /// These properties parse their hex string again on every access instead of caching a Color.
    /// </summary>
    public static Color TopHighlightBorderColor => Color.FromArgb("FF6100");
    
    public static Color BattlePenaltyNotTriggeredColor => Color.FromArgb("DCAAAA");
    public static Color BattleSpecPenaltyNotTriggeredTextColor => Color.FromArgb("CC6D6C");
    
    public static Color BattleSpecPenaltyNotTriggeredColor => Color.FromArgb("CC9999");

    public static Color WordInsertionIndicatorColor => Color.FromArgb("000000");

    public static Color MobileScrabbleColor => Color.FromArgb("1265CA");
    
    /// <summary>
    /// Private, so outside code reaches these two only through GetLetterTileColor, which picks the
    /// smooth variant when BoardPage.AreColorsSmooth is set.
    /// </summary>
    private static readonly Color LetterTileColor = Color.FromArgb("E3DAA1");
    private static readonly Color LetterTileSmoothColor = Color.FromArgb("E8BE8B");
    public static Color GetLetterTileColor => !BoardPage.AreColorsSmooth ? LetterTileColor : LetterTileSmoothColor;
    /// <summary>
    /// Same RGB as LetterTileColor with alpha bytes AA and 66, and these stay fixed whatever the
    /// smooth setting.
    /// </summary>
    public static Color bitTransparentLetterTileColor = Color.FromArgb("#AAE3DAA1");
    public static Color transparentLetterTileColor = Color.FromArgb("66E3DAA1");
    
    /// <summary>
    /// Reuses the triple-word red, which is declared above and so is already set when this
    /// initializer runs.
    /// </summary>
    private static readonly Color EnteringWordBackgroundColor = boardTripleWordTileColor;
    private static readonly Color EnteringWordBackgroundSmoothColor = Color.FromArgb("EF7775");
    public static Color GetEnteringWordBackgroundColor => !BoardPage.AreColorsSmooth ? EnteringWordBackgroundColor : EnteringWordBackgroundSmoothColor;

    public static Color startTimerColor = Color.FromArgb("50BE64");
    
    /// <summary>
    /// MultiplyAlpha scales primaryColor's full alpha by 0.7, and GetHexString would write that
    /// alpha as B2, since 0.7 × 255 = 178.5 truncates to 178.
    /// </summary>
    public static Color gameEndedLayoutColor = primaryColor.MultiplyAlpha(0.7f);
    public static Color gameEndedLayoutHoverColor = Color.FromArgb("DD50A7C9");
    public static Color gameEndedLayoutClickedColor = Color.FromArgb("DD7BB2C6");

    public static Color opacityFilterColor = Color.FromArgb("#66000000");
    /// <summary>
    /// A darker backdrop than opacityFilterColor.
    /// </summary>
    public static Color opacityVeryDarkFilterColor = Color.FromArgb("#AA000000");
    public static Color transparentWhite = Color.FromArgb("#44ffffff");
    public static Color bitTransparentWhite = Color.FromArgb("#88ffffff");
    public static Color veryBitTransparentWhite = Color.FromArgb("#BBffffff");
    
    public static Color entryBackgroundColor = Color.FromArgb("B7D3E5");
    public static Color middleGrayColor = Color.FromArgb("686868");
    public static Color brownColor = Color.FromArgb("8F5642");

    public static Color newVersionButtonBackgroundColor = Color.FromArgb("FF8888");
    /// <summary>
    /// Classic's menu buttons (and its highlighted delayed games) wear the letter tiles' cream.
    /// </summary>
    public static Color mainMenuNewButtonBackgroundColor = LetterTileColor;
    /// <summary>
    /// The round buttons beside the rack are white and go grey when clicked, as Classic's other
    /// round buttons (ClassicColors.newRoundButtons*).
    /// </summary>
    public static Color newRoundLettersButtonsBackgroundColor = Color.FromArgb("FFFFFF");
    public static Color newRoundLettersButtonsClickedColor = Color.FromArgb("D0D0D0");
    
    public static Color defaultTextColor = Microsoft.Maui.Graphics.Colors.Black; 
    public static Color disabledTextColor = Microsoft.Maui.Graphics.Colors.Gray;
    public static Color darkerDisabledTextColor = Microsoft.Maui.Graphics.Colors.DimGray;

    public static Color dialogBackgroundColor = Color.FromArgb("#CC303030");

    public static Color roadMapScrabbleColor = Color.FromArgb("#B60000");

    public static Color lightGreenColor = Color.FromArgb("6EBD56");

    public static Color darkGreenColor = Color.FromArgb("10552B");
    
    public static Color darkTransparentGreenColor = Color.FromArgb("#BB10552B");

    public static Color darkBitTransparentGreenColor = Color.FromArgb("#DD10552B");

    public static Color disabledPickerButtonColor = Color.FromArgb("#888");
    public static Color pressedPickerButtonColor = Color.FromArgb("#66FFFFFF");

    public static Color menuBackgroundColor = Color.FromArgb("#ddffffff");
    public static Color highlightWordColor = Color.FromArgb("#88000000");
    
    public static Color desktopRoadMapBackgroundColor = Color.FromArgb("#87BFDB");
    public static Color desktopRoadMapSeparatorColor = Color.FromArgb("#919191");
    public static Color defaultTimerTextColor = Microsoft.Maui.Graphics.Colors.Black;
    public static Color disabledTimerTextColor = Microsoft.Maui.Graphics.Colors.Gray;
    public static Color endTimeTimerTextColor = Color.FromArgb("CD0000");

    public static Color tutorialBubbleBackgroundColor = Color.FromArgb("#9747D3");
    public static Color tutorialBubbleClickedBackgroundColor = Microsoft.Maui.Graphics.Colors.Red;

    public static Color handReliquateBackgroundColor = Color.FromArgb("C0DAEA");
    public static Color toppingBestWordLayoutBackground = Color.FromArgb("F1AAA8");

    public static Color overallBoardBackgroundColor = Color.FromArgb("BAC5DD");

    public static Color roomItemListBackgroundColor = Color.FromArgb("D9EEFA");
    
    public static Color inProgressRoomColor = Color.FromArgb("D74431");
    public static Color spectateIdleRoomColor = Color.FromArgb("60AE6E");
    public static Color playerIdleRoomColor = Color.FromArgb("477F50");
    public static Color tchatBackgroundColor = Color.FromArgb("8CC0F0");
    public static Color onlineModeScoresBackgroundColor = Color.FromArgb("303D87FF");
    /// <summary>
    /// Copies the chat colour reference once at initialization; reassigning tchatBackgroundColor
    /// later does not affect it.
    /// </summary>
    public static Color onlineModeSpecLayoutBackgroundColor = tchatBackgroundColor;

    public static Color spectateSelectedTabColor = Color.FromArgb("7BB8ED");
    public static Color handDialogIconTileColor = Color.FromArgb("EFECD7");

    /// <summary>
    /// Extension method: scales each float channel (0 to 1) by 255, truncates it, then writes
    /// #AARRGGBB with alpha first, the order FromArgb reads. Truncation can drop a channel by one:
    /// for example, 0.5 gives 127.5, written 7F.
    /// </summary>
    public static string GetHexString(this Color color)
    {
        var r = (int)(color.Red * 255);
        var g = (int)(color.Green * 255);
        var b = (int)(color.Blue * 255);
        var alpha = (int)(color.Alpha * 255);

        return $"#{alpha:X2}{r:X2}{g:X2}{b:X2}";
    }
}
