/*
 * Dialog tile view that also acts as a button. It keeps clicked and mouse-over flags that raise
 * property-change notifications only on an actual change. It also exposes click and
 * alternative-click events, and turns a primary-button tap into a Clicked event followed by a
 * repaint.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.tilelayout;

public abstract class HighlightableDialogTileLayout<T> : TileLayout<T>, IButton where T : TileDrawing
{
    private bool isClicked;
    private bool isMouseOver;

    protected HighlightableDialogTileLayout(T viewDrawing) : base(viewDrawing)
    {
        InitClickDetection();
    }

    private void InitClickDetection()
    {
        var gestureRecognizer = new TapGestureRecognizer
        {
            Buttons = ButtonsMask.Primary
        };

        gestureRecognizer.Tapped += OnTapped;

        // Clearing first leaves this tap recognizer as the only one on the view.
        GestureRecognizers.Clear();
        GestureRecognizers.Add(gestureRecognizer);
    }

    public double GetWidth => Width;
    public double GetHeight => Height;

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
    /// Alternative click counts as enabled only while something is subscribed to
    /// AlternativeClicked.
    /// </summary>
    public bool IsAlternativeClickEnabled => AlternativeClicked != null;

    public event EventHandler? Clicked;
    public event EventHandler? AlternativeClicked;

    public void SendClicked()
    {
        Clicked?.Invoke(this, EventArgs.Empty);
    }

    public void SendAlternativeClicked()
    {
        AlternativeClicked?.Invoke(this, EventArgs.Empty);
    }

    public bool IsButtonEnabled
    {
        get => IsEnabled;
        set => IsEnabled = value;
    }

    private void OnTapped(object s, TappedEventArgs e)
    {
        SendClicked();
        // Repaints after the click handlers have run, so any tile state they changed is drawn.
        Invalidate();
    }
}
