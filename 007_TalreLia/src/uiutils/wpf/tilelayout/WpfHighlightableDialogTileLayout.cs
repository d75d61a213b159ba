/*
 * Dialog tile that tracks clicked and mouse-over state and raises a change notification only when
 * either flag actually changes. It has its own Clicked event, which SendClicked raises.
 */
using TalreLia.uiutils.drawing;
using System;

namespace TalreLia.uiutils.wpf.tilelayout
{
    public class WpfHighlightableDialogTileLayout<T> : WpfTileLayout<T>
        where T : TileDrawing
    {
        private bool isClicked;
        private bool isMouseOver;

        protected WpfHighlightableDialogTileLayout(T viewDrawing) : base(viewDrawing)
        {
        }

        public bool IsClicked
        {
            get => isClicked;
            set
            {
                if (isClicked != value)
                {
                    isClicked = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool IsMouseOver
        {
            get => isMouseOver;
            set
            {
                if (isMouseOver != value)
                {
                    isMouseOver = value;
                    OnPropertyChanged();
                }
            }
        }
        
        /// <summary>
        /// Declared with new, so a reference typed as a base class does not reach this event.
        /// </summary>
        public new event EventHandler Clicked;

        public new void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
