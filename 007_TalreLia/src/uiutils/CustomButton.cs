/*
 * Button base whose IsButtonEnabled setter changes IsEnabled and the text colour together, so
 * disabled buttons also look disabled.
 */
using Microsoft.Maui.Controls;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils;

public abstract class CustomButton : Button
{
    public bool IsButtonEnabled
    {
        get => IsEnabled;
        set
        {
            IsEnabled = value;
            TextColor = value ? Colors.defaultTextColor : Colors.disabledTextColor;
        }
    }
}
