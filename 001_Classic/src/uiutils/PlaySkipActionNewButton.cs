/*
 * Creates an action button titled "Jouer" on the board's double-word tile colour. UpdateButton
 * later relabels it and swaps its text, background and pressed colours in place instead of
 * replacing the button.
 */
using Microsoft.Maui.Controls;
using TalreLia.uiutils;
using TalreLia.tools;
using TalreLia.pages;
using TalreLia.board;
using TalreLia.utils;
using Classic.utils;
using Colors = TalreLia.utils.Colors;

namespace Classic.uiutils
{
    public class PlaySkipActionNewButton : ActionNewButton
    {
        public PlaySkipActionNewButton() : base("Jouer", Colors.defaultTextColor,
            Colors.boardDoubleWordTileColor, ClassicColors.playActionButtonClickedColor,true,84)
        {

        }

        public void UpdateButton(string title, Color textColor, Color backgroundColor,
            Color clickedColor)
        {
            TitleLabel.Text = title;
            TitleLabel.TextColor = textColor;
            UpdateBackgroundColor(backgroundColor, clickedColor);
        }
    }
}
