/*
 * Abstract tile layout that also acts as an IButton. It holds clicked, mouse-over and enabled
 * flags and raises Clicked or AlternativeClicked when SendClicked or SendAlternativeClicked is
 * called.
 */
using TalreLia.uiutils.drawing;
using Microsoft.Maui.Controls;

namespace TalreLia.uiutils.tilelayout;

public abstract class HighlightableDialogTileLayout<T> : TileLayout<T>, IButton where T : TileDrawing
{
    private void InitClickDetection()
    {
    }

    private void TileLayout_OnTapped(object s, TappedEventArgs e)
    {
    }

    public bool IsClicked { set; get; }

    public bool IsMouseOver { set; get; }

    public event EventHandler Clicked;

    public event EventHandler AlternativeClicked;

    /// <summary>
    /// The null-conditional invoke does nothing when no handler is subscribed; the sender is this
    /// layout and the args are a fresh empty EventArgs.
    /// </summary>
    public void SendClicked() => Clicked?.Invoke(this, new EventArgs());

    public void SendAlternativeClicked() => AlternativeClicked?.Invoke(this, new EventArgs());

    public bool IsButtonEnabled { get; set; }
}
