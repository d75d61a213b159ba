/*
 * Clickable icon tile in the set-hand dialog, drawn from an image name. The constructor points the
 * drawing's Model at this view. The view also provides its size, an enabled flag mapped to
 * IsEnabled, and an alternative click event raised by SendAlternativeClicked.
 */
using TalreLia.dialogs;
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.tilelayout;
using System;

namespace TalreLia.uiutils.wpf.tilelayout
{
    public class WpfSetHandDialogIconTileLayout : WpfHighlightableDialogTileLayout<SetHandDialogIconTileDrawing>, IClickableIconTileLayout
    {
        public double GetWidth => Width;

        public double GetHeight => Height;

        public WpfSetHandDialogIconTileLayout(SetHandDialog dialog, string imageName)
            : base(new SetHandDialogIconTileDrawing(dialog, imageName))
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
