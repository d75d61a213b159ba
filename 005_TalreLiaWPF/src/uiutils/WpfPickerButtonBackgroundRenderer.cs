/*
 * Pairs the picker button background view with its drawing via the generic draw-view renderer.
 */
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.wpf;

namespace TalreLia.WPF.uiutils
{
    public class WpfPickerButtonBackgroundRenderer : WpfDrawViewRenderer<WpfPickerButtonBackground, PickerButtonBackgroundDrawing>
    {
    }
}
