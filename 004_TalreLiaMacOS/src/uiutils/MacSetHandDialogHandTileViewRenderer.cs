/*
 * Binds the clickable renderer to HandDialogHandTileDrawing, with behaviour from the base class.
 */
using TalreLia.uiutils;
using TalreLia.uiutils.drawing;

namespace TalreLia.MacOS.uiutils
{
	public class MacSetHandDialogHandTileViewRenderer : MacClickableDrawViewRenderer<HandDialogHandTileDrawing>
	{
	}
}
