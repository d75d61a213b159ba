/*
 * Draws a keyboard of letter tiles, one per letter, starting from the first alphabet character.
 * For each letter it works out how many copies are still available. Letters above half of
 * stillLettersNumber get a light background and a text colour picked by that count. Errors go to
 * App.HandleException.
 */
using System.Diagnostics.CodeAnalysis;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils.tilelayout;

namespace TalreLia.dialogs;

public partial class ReliquateDialog : KeyboardDialog
{
    protected override void InitKeyboardTile(IKeyboardTileLayout tileLayout, int stillLettersNumber)
    {
        try
        {
            tileLayout.Init(IGame.tilesize, 10, 2);

            // Integer division: 7 still letters give a threshold of 3.
            int onTop = stillLettersNumber / 2;
            // Counts the ReplaceStart actions in the history.
            int stillCopyNumber = MovesHistory().Count(ag => ag.ActionId == ActionId.ReplaceStart);

            // Instead of a DrawWord we draw each letter separately so that we can add a background for still letters

            for (int i = 0; i < MyConstants.MaxNumberOfDifferentLetters; i++)
            {
                char c = (char)(MyConstants.Alphabet[0] + i);
                // Still count minus the letter's related actions, net of the ReplaceStart count;
                // with 6 still letters, 3 letter actions and 1 ReplaceStart this is 6 - (3 - 1) =
                // 4, which is above 3 and so highlighted.
                int num = stillLettersNumber - (MovesHistory().ReliquatHandlingGroup().CountLetterRelatedActions(c) - stillCopyNumber);

                var textDrawable = new TextDrawable(c.ToString())
                                   {
                                       HeightRequested = IGame.tilesize,
                                       WidthRequested = IGame.tilesize
                                   };

                if (num > onTop)
                {
                    textDrawable.BackgroundColor = MyColor.WhiteSmoke;
                    // num indexes BorderColors, so it must stay within that array's range.
                    textDrawable.TextColor = IGame.BorderColors[num];
                }

                ADrawingViewTileLayout.Add(textDrawable.D);

                // The tile is positioned by the letter index i.
                tileLayout.SetPosition(textDrawable.D, i);
            }
        }
        catch (Exception e)
        {
            App.HandleException(e);
        }
    }
}
