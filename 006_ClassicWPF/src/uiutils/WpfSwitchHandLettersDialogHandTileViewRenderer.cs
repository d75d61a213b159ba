/*
 * Renders a hand tile in the switch-hand-letters dialog through the generic draw-view renderer. It
 * also attaches a WPF mouse handler that ties the native element to the Forms element.
 */
using System.Windows;
using Classic.uiutils.drawing;
using Classic.uiutils.wpf.tilelayout;
using TalreLia.WPF.uiutils;
using TalreLia.WPF.utils;
using Xamarin.Forms.Platform.WPF;

namespace Classic.WPF.uiutils
{
    public class WpfSwitchHandLettersDialogHandTileViewRenderer : WpfDrawViewRenderer<WpfSwitchHandLettersDialogHandTileLayout, SwitchHandLettersDialogHandTileDrawing>
    {
        #region properties

        private WpfSwitchHandLettersDialogHandTileLayout Model { get; set; }

        #endregion
        
        protected override void OnElementChanged(ElementChangedEventArgs<WpfSwitchHandLettersDialogHandTileLayout> e)
        {
            base.OnElementChanged(e);
            // Runs on every element change, so each new element gets its own mouse handler.
            Model = e.NewElement;

            //mouse
            new WpfMouseHandler((IInputElement)GetNativeElement(), Model);
        }
    }
}
