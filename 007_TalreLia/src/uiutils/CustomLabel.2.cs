/*
 * Label base that keeps its font family in step with weight, style and size, and exposes setters
 * through ILabel and IFontView that forward to the standard Label properties.
 */
using TalreLia.pages;
using Microsoft.Maui.Graphics;

namespace TalreLia.uiutils;

public abstract partial class CustomLabel : Label, ILabel, IFontView
{
    /// <summary>
    /// Reads base.FontAttributes because this class's own FontAttributes has no getter; the first
    /// family is chosen at FontSizeThreshold, not the current FontSize.
    /// </summary>
    protected CustomLabel() {
        // ReSharper disable once VirtualMemberCallInConstructor
        UpdateFontFamily((float)FontSizeThreshold, base.FontAttributes == FontAttributes.Bold, base.FontAttributes == FontAttributes.Italic);
    }
    
    /// <summary>
    /// Hides Label.FontAttributes rather than overriding it, so only assignments through a
    /// CustomLabel-typed reference refresh the font family.
    /// </summary>
    public FontAttributes FontAttributes {
        set {
            base.FontAttributes = value;
            UpdateFontFamily(value == FontAttributes.Bold, value == FontAttributes.Italic);
        }
    }

    protected void UpdateFontFamily(bool isBold, bool isItalic) {
        UpdateFontFamily(FontSize, isBold, isItalic);
    }
    
    double ILabel.FontSize {
        set => FontSize = value;
    }

    void ILabel.set_Text(string value) {
        Text = value;
    }

    Thickness ILabel.Padding {
        set => Padding = value;
    }

    void ILabel.set_HorizontalTextAlignment(TextAlignment value) {
        HorizontalTextAlignment = value;
    }

    void ILabel.set_VerticalTextAlignment(TextAlignment value) {
        VerticalTextAlignment = value;
    }

    Color IFontView.TextColor {
        set => TextColor = value;
    }
}
