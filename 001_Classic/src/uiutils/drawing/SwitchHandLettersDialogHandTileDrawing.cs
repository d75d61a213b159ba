/*
 * Draws one hand tile inside the switch-letters dialog, using a white fill when empty and the
 * letter-tile colour when filled. Callers mark a tile with SetIsSelected or SetIsUnselected, which
 * record whether it will be discarded and pass the letter to SetTile. Draw then paints the base
 * tile and, for tiles marked for discard, strikes a diagonal line across it.
 */
using Microsoft.Maui.Controls;

using TalreLia.uiutils;
using TalreLia.uiutils.drawing;
using TalreLia.utils;
using TalreLia.tools;
using SkiaSharp.Views.Maui;
using Colors = TalreLia.utils.Colors;

namespace Classic.uiutils.drawing
{
    public class SwitchHandLettersDialogHandTileDrawing
        : DialogHighlightableTileDrawing<dialogs.SwitchHandLettersDialog>
    {
        /// <summary>
        /// Set only by SetIsSelected and SetIsUnselected, and read by Draw to decide whether the
        /// strike line appears.
        /// </summary>
        bool WillBeDiscarded { get; set; }

        public SwitchHandLettersDialogHandTileDrawing(dialogs.SwitchHandLettersDialog dialog)
            : base(dialog, true)
        { }

        protected override double TileWidth() => Dialog.RowTileSide;

        protected override Color GetEmptyTileColor() =>
            Microsoft.Maui.Graphics.Colors.White;

        protected override Color GetFilledTileColor(bool isSelected) =>
            Colors.GetLetterTileColor;

        protected override bool ShouldDrawBackground() => true;

        public void SetIsSelected(char letter)
        {
            // The flag is set before SetTile, so the tile already holds the new discard state when
            // SetTile runs.
            WillBeDiscarded = true;
            SetTileTextColor(Colors.normalTileTextColor);
            SetTile(letter, true);
        }

        public void SetIsUnselected(char letter)
        {
            WillBeDiscarded = false;
            SetTileTextColor(Colors.normalTileTextColor);
            SetTile(letter, false);
        }

        protected override double GetBaseLetterLeftPosition(double tileWidth)
        {
            // On non-mobile platforms a blank tile takes its letter position from
            // HandTileDrawing's question-mark offset instead of the default.
            if (Letter == ' ' && !PlatformTool.IsMobile)
            {
                return HandTileDrawing.GetInterrogationPointLeftPosition(tileWidth);
            }
            else
            {
                return base.GetBaseLetterLeftPosition(tileWidth);
            }
        }

        public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
        {
            // The base tile is drawn first so the strike line is painted over it.
            base.Draw(canvas, baseWidth, baseHeight);

            if (WillBeDiscarded)
            {
                var marginRelativePercent = 1.0 / 8;
                var relativeXMargin = baseWidth * marginRelativePercent;
                // The Y margin is taken from the width as well, so for baseWidth 96 both margins
                // are 12 and the line width is 8.
                var relativeYMargin = baseWidth * marginRelativePercent;
                var lineWidth = baseWidth / 12d;
                canvas.DrawLine(
                    relativeXMargin, relativeYMargin,
                    baseWidth - relativeXMargin, baseHeight - relativeYMargin,
                    lineWidth,
                    Colors.wordIsNotValidTextColor.ToSKColor());
            }
        }
    }
}
