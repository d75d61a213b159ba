/*
 * A highlight-enabled dialog tile that always counts as filled and uses the hand dialog icon
 * colour as its background.
 */
using TalreLia.dialogs;
using TalreLia.utils;
using Color = Microsoft.Maui.Graphics.Color;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils.drawing;

public class SetHandDialogIconTileDrawing(SetHandDialog dialog) : DialogHighlightableTileDrawing<SetHandDialog>(dialog, true)
{
    protected override bool IsFilled => true;

    protected override Color GetBackgroundColor() => Colors.handDialogIconTileColor;
}
