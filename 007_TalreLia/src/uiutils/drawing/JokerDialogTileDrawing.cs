/*
 * Draws the fixed joker tile shown in the joker-letter dialog. On construction it sets the joker
 * text color, marks the letter as a joker and applies the unlocked filled color, while reporting
 * the letter tile color as its background.
 */
using TalreLia.board;
using TalreLia.dialogs;
using TalreLia.tools;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils.drawing
{
    public class JokerDialogTileDrawing : DialogHighlightableTileDrawing<ChooseJokerLetterDialog>
    {
        public JokerDialogTileDrawing(ChooseJokerLetterDialog dialog, char letter) : base(dialog, true)
        {
            SetIsJoker(letter);
        }

        protected override Microsoft.Maui.Graphics.Color GetBackgroundColor()
        {
            return Colors.GetLetterTileColor;
        }

        private void SetIsJoker(char letter)
        {
            SetTileTextColor(Colors.jokerTileTextColor);
            SetJoker(letter);
            SetBackgroundColor(GetFilledTileColor(false));
        }
    }
}
