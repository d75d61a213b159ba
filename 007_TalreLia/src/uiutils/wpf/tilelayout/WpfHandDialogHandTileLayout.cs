/*
 * Hand tile inside a row-and-keyboard dialog. The constructor sets the drawing's Model to this
 * view, giving the drawing a reference back to it. Locking a letter updates the drawing and
 * redraws, and the view supplies size getters, an enabled flag mapped to IsEnabled, and an
 * alternative click event.
 */
using TalreLia.dialogs;
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.tilelayout;
using System;

namespace TalreLia.uiutils.wpf.tilelayout
{
    public class WpfHandDialogHandTileLayout : WpfHighlightableDialogTileLayout<HandDialogHandTileDrawing>, IHandDialogHandTileLayout
    {
        public double GetWidth => Width;

        public double GetHeight => Height;

        public WpfHandDialogHandTileLayout(RowAndKeyboardDialog dialog)
            : base(new HandDialogHandTileDrawing(dialog))
        {
            ViewDrawing.Model = this;
        }

        public void SetIsLocked(char letter)
        {
            ViewDrawing.SetIsLocked(letter);
            Invalidate();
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
