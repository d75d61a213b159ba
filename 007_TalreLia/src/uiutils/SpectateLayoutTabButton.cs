/*
 * Borderless, always-white grid button with a transparent background color.
 */
using Colors = Microsoft.Maui.Graphics.Colors;

namespace TalreLia.uiutils;

public class SpectateLayoutTabButton : SimpleGridButton
{
    public SpectateLayoutTabButton() : base(true, true, Colors.Transparent, false)
    {
    }
}
