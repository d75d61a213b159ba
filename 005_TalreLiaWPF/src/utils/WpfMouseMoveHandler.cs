/*
 * Forwards the main window's mouse move, press and release to RightPanelResizeHandler as a
 * horizontal coordinate. InitResizeRightPanelFeature attaches these handlers.
 */
using System.Windows.Input;
using TalreLia.uiutils;

namespace TalreLia.WPF.utils
{
    public static class WpfMouseMoveHandler
    {
        public static void OnMouseMove(object sender, MouseEventArgs e)
        {            
            // GetPosition(null) measures relative to the root element, so X is taken in window
            // coordinates.
            RightPanelResizeHandler.OnMouseMove(e.GetPosition(null).X);
        }

        public static void OnMouseClickDown(object sender, MouseButtonEventArgs e)
        {
            RightPanelResizeHandler.OnMouseClickDown(e.GetPosition(null).X);
        }

        public static void OnMouseClickUp(object sender, MouseButtonEventArgs e)
        {
            RightPanelResizeHandler.OnMouseClickUp(e.GetPosition(null).X);
        }
    }
}
