/*
 * Renders SwitchHandLettersDialogHandTileDrawing through the generic Mac clickable draw-view
 * renderer, adding nothing.
 */
using Classic.uiutils.drawing;
using TalreLia.MacOS.uiutils;

#nullable enable

namespace Classic.MacOS.uiutils
{
    public class MacSwitchHandLettersDialogHandTileViewRenderer : MacClickableDrawViewRenderer<SwitchHandLettersDialogHandTileDrawing>
    {
    }
}
