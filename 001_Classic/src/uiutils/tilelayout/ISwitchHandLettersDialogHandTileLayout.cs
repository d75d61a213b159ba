/*
 * A hand tile layout that marks letters selected or unselected by character, and raises Clicked
 * for the letter-switch dialog.
 */
using TalreLia.uiutils.tilelayout;
using System;

namespace Classic.uiutils.tilelayout
{
    public interface ISwitchHandLettersDialogHandTileLayout : IHandTileLayout
    {
        void SetIsSelected(char letter);
        void SetIsUnselected(char letter);
        event EventHandler Clicked;
    }
}
