/*
 * Draws the hand dialog's hand tile through the generic draw-view renderer. On each element change
 * it also attaches a mouse handler linking the native control to the new layout.
 */
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.wpf.tilelayout;
using TalreLia.WPF.utils;
using Xamarin.Forms.Platform.WPF;

namespace TalreLia.WPF.uiutils
{
    public class WpfHandDialogHandTileViewRenderer : WpfDrawViewRenderer<WpfHandDialogHandTileLayout, HandDialogHandTileDrawing>
    {
        private WpfHandDialogHandTileLayout Model { get; set; }

        protected override void OnElementChanged(ElementChangedEventArgs<WpfHandDialogHandTileLayout> e)
        {
            base.OnElementChanged(e);

            Model = e.NewElement;

            new WpfMouseHandler(Control, Model);
        }
    }
}
