/*
 * Tile for one letter in the joker-letter dialog. The constructor gives the drawing a reference
 * back to this view through Model. The view adds size getters, an enabled flag mapped to
 * IsEnabled, and an alternative click event that counts as enabled once any handler is attached.
 */
using TalreLia.dialogs;
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.tilelayout;
using System;

namespace TalreLia.uiutils.wpf.tilelayout
{
    public class WpfJokerDialogTileLayout : WpfHighlightableDialogTileLayout<JokerDialogTileDrawing>, IJokerTileLayout
    {
        public double GetWidth => Width;

        public double GetHeight => Height;

        public WpfJokerDialogTileLayout(ChooseJokerLetterDialog dialog, char letter)
            : base(new JokerDialogTileDrawing(dialog, letter))
        {
            ViewDrawing.Model = this;
        }

        public void SendAlternativeClicked()
        {
            AlternativeClicked?.Invoke(this, EventArgs.Empty);
        }

        public bool IsAlternativeClickEnabled => AlternativeClicked != null;

        public bool IsButtonEnabled { get => IsEnabled; set => IsEnabled = value; }

        public event EventHandler AlternativeClicked;
    }
}
