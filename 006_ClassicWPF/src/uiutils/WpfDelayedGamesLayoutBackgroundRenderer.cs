/*
 * Connects the delayed games layout background view to its drawing through the generic draw-view
 * renderer, adding no code.
 */
using Classic.uiutils.drawing;
using Classic.uiutils.wpf;
using TalreLia.WPF.uiutils;

namespace Classic.WPF.uiutils
{
    public class
        WpfDelayedGamesLayoutBackgroundRenderer : WpfDrawViewRenderer<WpfDelayedGamesLayoutBackground,
            DelayedGamesLayoutBackgroundDrawing>
    {
    }
}
