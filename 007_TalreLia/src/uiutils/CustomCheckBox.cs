/*
 * Clickable row made of a checkbox image and a text label, with the image chosen from IsChecked. A
 * click flips the state first and then calls the caller's handler, so the handler reads the new
 * value. SetChecked changes the state from code without calling the handler.
 */
using System;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils;

public class CustomCheckBox : SimpleGridButton
{
    private CustomImage CheckBoxImage { get; }

    private CustomLabel TextLabel { get; }

    private bool isChecked;
    public bool IsChecked
    {
        get => isChecked;
        // The private setter keeps the image in step with the state; it needs CheckBoxImage to
        // exist, so the image is built before IsChecked is first set.
        private set
        {
            isChecked = value;
            CheckBoxImage.ImageSourceName = isChecked ? "checkbox_checked_background" : "checkbox_unchecked_background";
        }
    }

    public CustomCheckBox(EventHandler onClicked, bool isChecked, string text, double fontSize)
    {
        CheckBoxImage = new CustomImage
        {
            VerticalOptions = LayoutOptions.Center,
            Margin = 5,
            HeightRequest = 15,
            WidthRequest = 15,
            ImageSourceName = "checkbox_unchecked_background"
        };

        IsChecked = isChecked;

        this.Clicked += (sender, args) => { OnClicked(sender, args, onClicked); };
        this.BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent;

        var label = new CustomRegularLabel
        {
            VerticalOptions = LayoutOptions.Center, Text = text, TextColor = Colors.defaultTextColor, FontSize = fontSize, Margin = new Thickness(0, 0, 5, 0)
        };

        TextLabel = label;

        // The auto first column sizes itself to the 15-unit image, and the star column gives the
        // label the remaining width.
        var white = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Star } }
        };
        white.Add(CheckBoxImage);
        white.Add(label,1);

        Add(white);
    }

    /// <summary>
    /// Sets the state without calling the click callback.
    /// </summary>
    public void SetChecked(bool isChecked)
    {
        IsChecked = isChecked;
    }

    public void SetText(string text)
    {
        TextLabel.Text = text;
    }

    /// <summary>
    /// Faded to 0.3 while disabled, as the other disabled views.
    /// </summary>
    public void UpdateOpacity(bool enabled)
    {
        Opacity = enabled ? 1 : 0.3;
    }

    private void OnClicked(object sender, EventArgs args, EventHandler onClicked)
    {
        IsChecked = !IsChecked;
        onClicked.Invoke(sender, args);
    }
}
