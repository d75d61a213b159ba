/*
 * Grid button holding a single label, whose text, font size, alignment and color are exposed as
 * properties. The label is bold or regular by constructor choice and is placed by the overridable
 * LabelHorizontalOptions and Underline. On every enabled or clicked change it is recolored: the
 * default text color only when the button is enabled and not pressed, and the disabled color
 * otherwise.
 */
using TalreLia.utils;
using Color = Microsoft.Maui.Graphics.Color;
using View = Microsoft.Maui.Controls.View;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils;

public class SimpleLabelButton : GridButton, ISimpleLabelButton
{
    /// <summary>
    /// These are read inside the base constructor, so subclass overrides take effect before the
    /// subclass constructor body runs.
    /// </summary>
    protected virtual LayoutOptions LabelHorizontalOptions => LayoutOptions.Center;
    protected virtual bool Underline => false;

    private static Label CreateLabel(bool isBold)
    {
        return isBold ? new CustomBoldLabel() : new CustomRegularLabel();
    }
    private Label Label { get; }
    private Color DefaultTextColor { get; }

    public string Text
    {
        get => Label.Text;
        set => Label.Text = value;
    }

    public double FontSize
    {
        set => Label.FontSize = value;
    }
    public TextAlignment HorizontalTextAlignment
    {
        get => Label.HorizontalTextAlignment;
        set => Label.HorizontalTextAlignment = value;
    }

    public TextAlignment VerticalTextAlignment
    {
        get => Label.VerticalTextAlignment;
        set => Label.VerticalTextAlignment = value;
    }

    public Color TextColor { set => Label.TextColor = value; }


    public SimpleLabelButton(bool hasWhiteBackground, bool isBold, bool alwaysWhite = true, Color backgroundColor = null,
        Color clickedColor = null, bool drawBorder = true, int cornerRadius = 0, Color defaultTextColor = null) :
        base(hasWhiteBackground, alwaysWhite, backgroundColor, clickedColor, drawBorder, cornerRadius)
    {
        DefaultTextColor = defaultTextColor;
        Label = CreateLabel(isBold);
        Label.HorizontalOptions = LabelHorizontalOptions;
        Label.VerticalOptions = LayoutOptions.Center;
        if (Underline)
        {
            Label.TextDecorations = TextDecorations.Underline;
        }

        // The custom default text color applies only at construction. The first enabled or clicked
        // change replaces it with the shared default or disabled color.
        if (defaultTextColor != null)
        {
            Label.TextColor = defaultTextColor;
        }
        Children.Add(Label);
    }

    protected override void IsClickedValueUpdated()
    {
        UpdateTextColor();
    }

    protected override void IsEnabledValueUpdated()
    {
        UpdateTextColor();
    }

    private void UpdateTextColor()
    {
        Label.TextColor = IsButtonEnabled && !IsClicked
            ? Colors.defaultTextColor
            : Colors.disabledTextColor;
    }

    /// <summary>
    /// Padding set through ILabel pads the button itself, not the label inside it.
    /// </summary>
    Thickness ILabel.Padding
    {
        set => Padding = value;
    }
}
