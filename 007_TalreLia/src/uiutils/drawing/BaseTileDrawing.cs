/*
 * Base for tile drawings: a subclass paints the background, then this class draws the letter and,
 * optionally, a score near the lower right corner. The subclass supplies the tile width and the
 * letter, score, colours and font sizes. Positions are fractions of the tile width chosen per
 * platform and phone form factor, and each glyph is shifted horizontally to centre it against a
 * reference width.
 */
namespace TalreLia.uiutils.drawing;

using tools;
using SkiaSharp;
using SkiaSharp.Views.Maui;

public abstract class BaseTileDrawing : ViewDrawing
{
    protected abstract double TileWidth();

    protected internal abstract void UpdateTileLayout(double? tileSide = null);

    protected abstract void DrawBackground(BaseCanvas canvas, double baseWidth, double baseHeight);

    /// <summary>
    /// Must be non-null whenever a letter is drawn with a positive LetterFontSize, since it is
    /// dereferenced without a check.
    /// </summary>
    protected Microsoft.Maui.Graphics.Color? LetterColor { private get; set; }

    protected Microsoft.Maui.Graphics.Color? ScoreColor { private get; set; }
    
    protected char? Letter { get; set; }

    /// <summary>
    /// Must be non-null when ScoreFontSize is positive and DisplayScore is true.
    /// </summary>
    protected string? Score { private get; set; }
    
    protected bool DisplayScore { private get; set; }

    protected virtual bool IsFilled => this.Letter != null;

    protected double LetterFontSize { get; set; }

    protected double ScoreFontSize { get; set; }

    public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
    {
        base.Draw(canvas, baseWidth, baseHeight);
        if (baseWidth <= 0 || baseHeight <= 0)
        {
            return;
        }

        DrawBackground(canvas, baseWidth, baseHeight);

        // After the background, drawing stops when the foreground is hidden, the tile is empty, or
        // there is no letter.
        if (!this.ShouldDisplayForeground || !this.IsFilled || this.Letter == null)
        {
            return;
        }

        // A blank letter is shown as '?' except on mobile, where it stays blank and nothing more
        // is drawn, not even the score.
        var letter = this.Letter == ' ' && !PlatformTool.IsMobile ? '?' : this.Letter.Value; 
        if (letter == ' ')
        {
            return;
        }

        var tileWidth = TileWidth();

        // A zero font size skips the letter, but the score can still be drawn.
        if (this.LetterFontSize > 0)
        {
            var pos = GetLetterPosition(letter, this.LetterFontSize, tileWidth);
            var point = new SKPoint(pos.X, pos.Y);
            canvas.DrawText(letter.ToString(), point, this.LetterFontSize, this.LetterColor!.ToSKColor(), TextTool.GetFont(true, false));
        }

        // A score of a single space counts as no score.
        if (this.ScoreFontSize <= 0 || !this.DisplayScore || this.Score!.Equals(" "))
        {
            return;
        }

        var scoreFontSize = this.ScoreFontSize;
        var pos2 = GetScorePosition(this.Score!, scoreFontSize, tileWidth);
        var point2 = new SKPoint(pos2.X, pos2.Y);
        canvas.DrawText(this.Score!, point2, scoreFontSize, this.ScoreColor!.ToSKColor(), TextTool.GetFont(false, false));
    }

    protected virtual bool ShouldDisplayForeground => true;
    
    private SKPoint GetLetterPosition(char letter, double fontSize, double tileWidth)
    {
        return GetStaticLetterPosition(letter, fontSize, this.GetBaseLetterLeftPosition(tileWidth), this.GetBaseLetterTopPosition(tileWidth));
    }

    public static SKPoint GetStaticLetterPosition(char letter, double fontSize, double letterLeftPosition, double letterTopPosition)
    {
        var letterOffset = GetLetterOffset(letter, fontSize);
        var x = letterLeftPosition + letterOffset;
        
        var y = letterTopPosition;
        
        return new SKPoint((float)x, (float)y);
    }

    public static SKPoint GetScorePosition(string number, double fontSize, double tileWidth)
    {
        var numberOffset = GetNumberOffset(number, fontSize);
        var x = GetBaseScoreLeftPosition(tileWidth) + numberOffset;
        var y = GetBaseScoreTopPosition(tileWidth);
        
        return new SKPoint((float)x, (float)y);
    }

    /// <summary>
    /// Centres the glyph against the width of 'W': if 'W' measures 30 and 'I' measures 10, 'I'
    /// shifts right by 10.
    /// </summary>
    private static double GetLetterOffset(char letter, double letterFontSize)
    {
        return (TextTool.GetCharExtent('W', letterFontSize, isBold: true) - TextTool.GetCharExtent(letter, letterFontSize, isBold: true)) * 0.5;
    }
    
    protected static double GetNumberOffset(string score, double scoreFontSize)
    {
        // Aligns the score against the width of "10": if "10" is 12 wide and "5" is 6, the offset
        // is 3.
        return (TextTool.GetNumberExtent("10", scoreFontSize) - TextTool.GetNumberExtent(score, scoreFontSize)) * 0.5;
    }

    protected virtual double GetBaseLetterLeftPosition(double tileWidth) => GetStaticBaseLetterLeftPosition(tileWidth);

    protected virtual double GetBaseLetterTopPosition(double tileWidth) => GetStaticBaseLetterTopPosition(tileWidth);

    /// <summary>
    /// All three platform branches use 0.15, so a 40-wide tile puts the letter 6 in; an
    /// unrecognised platform gets 0.
    /// </summary>
    public static double GetStaticBaseLetterLeftPosition(double tileWidth)
    {
        var position = 0.0;
        if (PlatformTool.IsWindows)
        {
            position = 0.15;
        }
        else if (PlatformTool.IsAndroid)
        {
            position = 0.15;
        }
        else if (PlatformTool.IsApple)
        {
            position = 0.15;
        }
        
        return tileWidth * position;
    }

    public static double GetStaticBaseLetterTopPosition(double tileWidth)
    {
        // A phone uses 0.68 and other devices 0.62, so a 40-wide phone tile gives 27.2; an
        // unrecognised platform gets 0.
        var phone = PlatformTool.IsPhone;
        var position = 0.0;
        if (PlatformTool.IsWindows)
        {
            position = phone ? 0.68 : 0.62;
        }
        else if (PlatformTool.IsAndroid)
        {
            position = phone ? 0.68 : 0.62;
        }
        else if (PlatformTool.IsApple)
        {
            position = phone ? 0.68 : 0.62;
        }
        
        return tileWidth * position;
    }

    private static double GetBaseScoreLeftPosition(double tileWidth)
    {
        // On a phone the score starts further right, at 0.65 of the width instead of 0.6.
        var convenientPosition = PlatformTool.IsPhone ? 0.65 : 0.6;
        return tileWidth * convenientPosition;
    }

    private static double GetBaseScoreTopPosition(double tileWidth)
    {
        var phone = PlatformTool.IsPhone;
        var position = 0.0;
        if (PlatformTool.IsWindows)
        {
            position = phone ? 0.93 : 0.85;
        }
        else if (PlatformTool.IsAndroid)
        {
            position = phone ? 0.93 : 0.85;
        }
        else if (PlatformTool.IsApple)
        {
            // Apple phones sit slightly higher, at 0.90 instead of 0.93.
            position = phone ? 0.90 : 0.85;
        }

        return tileWidth * position;
    }
}
