/*
 * One letter tile in the keyboard dialog, built with its letter and a highlight switch. The
 * constructor sets the drawing's Model to this view. Setting the remaining count redraws every
 * time. The view supplies size getters, maps its enabled flag to IsEnabled, and has an alternative
 * click event that counts as enabled once a handler is attached.
 */
using TalreLia.dialogs;
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.tilelayout;
using System;

namespace TalreLia.uiutils.wpf.tilelayout
{
    public class WpfReliquateDialogTileLayout : WpfHighlightableDialogTileLayout<ReliquateDialogTileDrawing>, IReliquateLetterTileLayout
    {
        public double GetWidth => Width;

        public double GetHeight => Height;
        
        public WpfReliquateDialogTileLayout(KeyboardDialog dialog, char letter, bool enableHighlight)
            : base(new ReliquateDialogTileDrawing(dialog, letter, enableHighlight))
        {
            ViewDrawing.Model = this;
        }

        public int StillLettersNumber
        {
            set
            {
                ViewDrawing.StillLettersNumber = value;
                Invalidate();
            }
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
