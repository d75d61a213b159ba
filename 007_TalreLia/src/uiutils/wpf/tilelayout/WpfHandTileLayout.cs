/*
 * Hand tile view whose drawing is built with the isSpecHandLetters flag; all of its behavior is
 * inherited.
 */
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.tilelayout;

namespace TalreLia.uiutils.wpf.tilelayout
{
    public class WpfHandTileLayout : WpfTileLayout<HandTileDrawing>, IHandTileLayout
    {
        public WpfHandTileLayout(bool isSpecHandLetters) 
            : base(new HandTileDrawing(isSpecHandLetters))
        { }
    }
}
