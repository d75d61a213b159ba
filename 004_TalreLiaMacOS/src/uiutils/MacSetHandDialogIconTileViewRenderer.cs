/*
 * Binds the clickable renderer to SetHandDialogIconTileDrawing, with behaviour from the base
 * class.
 */
using TalreLia.uiutils;
using TalreLia.uiutils.drawing;

namespace TalreLia.MacOS.uiutils
{
	public class MacSetHandDialogIconTileViewRenderer : MacClickableDrawViewRenderer<SetHandDialogIconTileDrawing>
	{
	}
}
