/*
 * Makes a dialog tile behave as a button. Taps reach OnTapGestureTapped, which reads a tap count
 * from the recognizer's command parameter and raises events stored on ClickOrTapCounterEvent;
 * SendClicked and SendAlternativeClicked set that count to 1 or 2. The clicked and mouse-over
 * flags together decide whether the button foreground shows, and IsButtonEnabled dims every
 * subview to 0.3 and shows the foreground while the tile is disabled.
 */
using TalreLia.dialogs;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.tilelayout;

public abstract class HighlightableDialogTileLayout<T> : TileLayout<T>, IButton where T : TileDrawing
{
    private bool _isClicked;
    private bool _isMouseOver;

    public bool IsButtonEnabled
    {
        set => DoInMainThreadNoWait(() =>
        {
            foreach (var subView in SubViews)
            {
                subView.Opacity = value ? 1.0 : 0.3;
            }

            ButtonShowForeground = !value;
            IsEnabled = value;
        });
    }

    public event EventHandler? Clicked
    {
        add => ClickOrTapCounterEvent.Clicked += value;
        remove => ClickOrTapCounterEvent.Clicked -= value;
    }

    public event EventHandler? AlternativeClicked
    {
        add => ClickOrTapCounterEvent.AlternativeClicked += value;
        remove => ClickOrTapCounterEvent.AlternativeClicked -= value;
    }

    private void InitClickDetection()
    {
        var tapGesture = new TapGestureRecognizer
        {
            NumberOfTapsRequired = 1
        };

        tapGesture.Tapped += OnTapGestureTapped;
        tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty,
            new Binding("ClickedCount"));

        GestureRecognizers.Add(tapGesture);
    }

    public bool IsClicked
    {
        get => _isClicked;
        set
        {
            _isClicked = value;
            // The field changes at once, while the foreground stays shown as long as either flag
            // is true.
            DoInMainThreadNoWait(() => { ButtonShowForeground = value || IsMouseOver; });
        }
    }

    public bool IsMouseOver
    {
        get => _isMouseOver;
        set
        {
            _isMouseOver = value;
            DoInMainThreadNoWait(() => { ButtonShowForeground = value || IsClicked; });
        }
    }

    public void SendClicked()
    {
        DoInMainThreadNoWait(() => ClickOrTapCounterEvent.ClickedCount = 1);
    }

    public void SendAlternativeClicked()
    {
        DoInMainThreadNoWait(() => ClickOrTapCounterEvent.ClickedCount = 2);
    }

    private void OnTapGestureTapped(object? s, TappedEventArgs e)
    {
        // The parameter must be a boxed int. The count is cleared to 0 before the event is raised:
        // 2 raises AlternativeClicked, and any other value, such as 1, raises Clicked.
        var taps = (int)e.Parameter!;
        if (taps == 2)
        {
            ClickOrTapCounterEvent.ClickedCount = 0;
            ClickOrTapCounterEvent.AlternativeClicked(this, e);
        }
        else
        {
            ClickOrTapCounterEvent.ClickedCount = 0;
            ClickOrTapCounterEvent.Clicked(this, e);
        }
    }
}
