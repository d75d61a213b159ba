/*
 * Exposes click, hover and highlight flags plus border color and thickness, and raises
 * PropertyChanged so bound views can follow changes.
 */
using System.ComponentModel;
using Microsoft.Maui.Controls;

namespace Classic.uiutils
{
    public interface IClassicClickableLayout
    {
        bool IsClicked { get; }
        bool IsMouseOver { get; }
        bool IsHighlighted { get; }
        Color BorderColor { get; }
        double BorderThickness { get; }

        event PropertyChangedEventHandler PropertyChanged;
    }
}
