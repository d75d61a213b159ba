/*
 * Draws a letter tile in the keyboard dialog together with its remaining count. The count drives
 * the look: zero gives a transparent letter colour and a count text in the triple-word colour,
 * while a positive count gives the normal letter colour. Letter and count positions are fractions
 * of the tile width chosen per platform. No score is shown.
 */
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using Color = Microsoft.Maui.Graphics.Color;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils.drawing;

public class ReliquateDialogTileDrawing : ReliquateDialogOverallTileDrawing
{
    public ReliquateDialogTileDrawing(KeyboardDialog dialog, char letter, bool enableHighlight)
        : base(dialog, enableHighlight)
    {
        SetIsFilled(letter);
    }

    /// <summary>
    /// For example, a count of 3 gives the normal letter colour and a count of 0 gives the
    /// transparent variant.
    /// </summary>
    protected override Color GetBackgroundColor() => StillLettersNumber > 0 ?
        Colors.GetLetterTileColor :
        Colors.transparentLetterTileColor;

    protected override string StillLettersNumberText => StillLettersNumber.ToString();

    protected override SKColor StillLettersNumberTextColor => (StillLettersNumber == 0 ?
        Colors.boardTripleWordTileColor :
        BasePage.PlatformDependant.ReliquateDialogStillNumberTextColor).ToSKColor();

    /// <summary>
    /// Both branches give 0.3 of the tile width, so a 50-unit tile gets a 15-unit count font.
    /// </summary>
    protected override double StillLettersNumberFontSize =>
        TileWidth() * (PlatformTool.IsPhone ?
            0.3f :
            0.3f);

    protected override bool ComputeDisplayScore(double tileWidth) => false;

    protected override Color GetEmptyTileColor() => Microsoft.Maui.Graphics.Colors.White;

    /// <summary>
    /// The x position is measured back from the right edge and then shifted by the offset for this
    /// text. On a 50-unit non-phone tile, left is 20 and top is 17.5, giving x = 30 + offset. The
    /// NaN start values are replaced only in the Windows, Android and Apple branches. The base Draw
    /// passes TileWidth() as tileWidth, so the two widths used here agree.
    /// </summary>
    protected override SKPoint GetStillLettersNumberTextPosition(string stillLettersNumber,
        double fontSize, double tileWidth)
    {
        bool isPhone = PlatformTool.IsPhone;
        double offSet = GetNumberOffset(stillLettersNumber, fontSize);
        double baseLetterTopPosition = double.NaN, baseLetterLeftPosition = double.NaN;
        if (PlatformTool.IsWindows)
        {
            baseLetterTopPosition = tileWidth * 0.35;
            baseLetterLeftPosition = tileWidth * (isPhone ? 0.43 : 0.4);
        }
        else if (PlatformTool.IsAndroid)
        {
            baseLetterTopPosition = tileWidth * 0.35;
            baseLetterLeftPosition = tileWidth * (isPhone ? 0.43 : 0.4);
        }
        else if (PlatformTool.IsApple)
        {
            baseLetterTopPosition = tileWidth * 0.35;
            baseLetterLeftPosition = tileWidth * (isPhone ? 0.43 : 0.4);
        }

        return new SKPoint((float)(TileWidth() - baseLetterLeftPosition + offSet), (float)baseLetterTopPosition);
    }

    /// <summary>
    /// Only macOS moves the letter further right, at 0.12 of the width against 0.05 on Windows,
    /// Android and iOS; any other platform gets 0. A 50-unit tile puts the letter at 2.5, or 6 on
    /// macOS.
    /// </summary>
    protected override double GetBaseLetterLeftPosition(double tileWidth)
    {
        double relativePosition = 0;
        if (PlatformTool.IsWindows)
            relativePosition = 0.05;
        else if (PlatformTool.IsAndroid)
            relativePosition = 0.05;
        else if (PlatformTool.IsIos)
            relativePosition = 0.05;
        else if (PlatformTool.IsMacOs)
            relativePosition = 0.12;

        return tileWidth * relativePosition;
    }

    /// <summary>
    /// The value is 0.85 of the width on all three platform groups, e.g. 42.5 on a 50-unit tile;
    /// other platforms get 0.
    /// </summary>
    protected override double GetBaseLetterTopPosition(double tileWidth)
    {
        double relativePosition = 0;
        if (PlatformTool.IsWindows)
            relativePosition = 0.85;
        else if (PlatformTool.IsAndroid)
            relativePosition = 0.85;
        else if (PlatformTool.IsApple)
            relativePosition = 0.85;

        return tileWidth * relativePosition;
    }
}
