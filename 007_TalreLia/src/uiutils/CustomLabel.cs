/*
 * Base label that takes its font family from TextTool and turns off system font scaling on mobile
 * platforms. It also exposes selected properties through the ILabel and IFontView interfaces. Some
 * of these are write-only.
 */
using TalreLia.tools;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace TalreLia.uiutils;

public abstract class CustomLabel : Label, ILabel, IFontView
{
    protected CustomLabel()
    {
        if (PlatformTool.IsMobile)
        {
            FontAutoScalingEnabled = false;
        }
    }

    /// <summary>
    /// Hides the base property so that setting attributes also swaps the font file, e.g. Bold |
    /// Italic calls GetFont(true, true).
    /// </summary>
    public new FontAttributes FontAttributes
    {
        get => base.FontAttributes;
        set
        {
            base.FontAttributes = value;
            FontFamily = TextTool.GetFont((value & FontAttributes.Bold) != 0, (value & FontAttributes.Italic) != 0);
        }
    }

    protected void UpdateFontFamily(bool isBold, bool isItalic = false)
    {
        FontFamily = TextTool.GetFont(isBold, isItalic);
    }

    /// <summary>
    /// Uses the subclass's FontType, unlike the protected overload, which passes only bold and
    /// italic.
    /// </summary>
    public void UpdateFontFamily(TextTool.CustomFontWeight fontWeight, bool isItalic)
    {
        FontFamily = TextTool.GetFont(FontType, fontWeight, isItalic);
    }

    protected virtual TextTool.FontType FontType => TextTool.DefaultPlainTextFontType;

    double ILabel.FontSize { set => FontSize = value; }
    string ILabel.Text { get => Text; set => Text = value; }
    Microsoft.Maui.Thickness ILabel.Padding { set => Padding = value; }
    TextAlignment ILabel.HorizontalTextAlignment { get => HorizontalTextAlignment; set => HorizontalTextAlignment = value; }
    TextAlignment ILabel.VerticalTextAlignment { get => VerticalTextAlignment; set => VerticalTextAlignment = value; }
    Color IFontView.TextColor { set => TextColor = value; }
}
