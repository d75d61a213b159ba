/*
 * Binds the clickable renderer to ReliquateDialogTileDrawing, and all behaviour comes from the
 * base class.
 */
using TalreLia.uiutils;
using TalreLia.uiutils.drawing;
using Xamarin.Forms.Platform.MacOS;

namespace TalreLia.MacOS.uiutils
{
	public class MacReliquateDialogTileViewRenderer : MacClickableDrawViewRenderer<ReliquateDialogTileDrawing>
	{
	}
}
