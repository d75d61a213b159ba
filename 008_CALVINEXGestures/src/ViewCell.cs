using System.Windows.Input;

namespace CALVINEX.Gestures;

/// <summary>
/// This is a gesture-aware ViewCell.
/// </summary>
public partial class ViewCell : Microsoft.Maui.Controls.ViewCell, IGestureAwareControl
{
    #region Constructor

    /// <summary>
    /// Nothing is set up here. The gesture handler is built lazily by the GestureHandler property,
    /// so a cell that never touches a gesture member never allocates one.
    /// </summary>
    public ViewCell ()
    {

    }

    #endregion

    #region Fields

    /// <summary>
    /// Stays null until GestureHandler is first read. Code inside this class should go through the
    /// property rather than this field, or it may meet a null handler.
    /// </summary>
    private GestureHandler? gestureHandler;

    #endregion

    #region Properties

    /// <summary>
    /// Returns the GestureHandler, which implements the IGestureAwareControl interface for this cell.
    /// </summary>
    public GestureHandler GestureHandler
    {
        get
        {
            // The handler is created on first access and then reused, so every event and command
            // member below shares one instance. The cell is passed in so the handler can act on
            // this cell. Reading this property from a subscription, a binding or a command getter
            // is enough to create it, even if no gesture member was set first.
            return gestureHandler ??= new GestureHandler(this);
        }
    }

    #endregion

    #region Down/Up Events

    /// <summary>
    /// This event is fired when any point touches the screen.
    /// </summary>
    public new event EventHandler<DownUpEventArgs> Down
    {
        add
        {
            // Subscriptions are stored on the handler, not on the cell. The cell keeps no delegate
            // list of its own, and removing a handler that was never added has whatever effect the
            // handler's own event gives it.
            this.GestureHandler.Down += value;
            // A change notice is raised under the event's name after every add, so code that
            // watches this cell's PropertyChanged can tell that the set of subscribers changed.
            // The notice must come after the handler is updated, so a listener that checks the
            // handler sees the new subscriber.
            this.OnPropertyChanged(nameof(Down));
        }
        remove
        {
            this.GestureHandler.Down -= value;
            // Raised after removal as well, so watchers learn when a gesture loses a listener, not
            // only when it gains one. The notice is raised even if the delegate was not
            // subscribed.
            this.OnPropertyChanged(nameof(Down));
        }
    }

    /// <summary>
    /// This event is fired when any point touches the screen.
    /// </summary>
    public static new readonly BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;

    /// <summary>
    /// This event is fired when any point touches the screen.
    /// </summary>
    public new ICommand? DownCommand
    {
        get
        {
            // The value is read from this cell's own property store, keyed by the handler's
            // BindableProperty. Bindings set on the cell in XAML are resolved through the cell's
            // binding context. The getter returns null when no command has been set.
            return (ICommand?)this.GetValue(GestureHandler.DownCommandProperty);
        }

        set
        {
            // SetValue goes through the normal bindable-property pipeline, so any validation or
            // change callback declared on the handler's property runs here too. Setting the value
            // to null clears the command.
            this.SetValue(GestureHandler.DownCommandProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when any point touches the screen.
    /// </summary>
    public static new readonly BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;

    /// <summary>
    /// This event is fired when any point touches the screen.
    /// </summary>
    public new object? DownCommandParameter
    {
        get
        {
            // The result is returned uncast as object, so a null parameter is passed through as
            // null.
            return this.GetValue(GestureHandler.DownCommandParameterProperty);
        }

        set
        {
            // The parameter can be set before or after its command. Both are read from the cell's
            // store, so the order of assignment does not matter.
            this.SetValue(GestureHandler.DownCommandParameterProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when any point stops touching the screen.
    /// </summary>
    public new event EventHandler<DownUpEventArgs> Up
    {
        add
        {
            this.GestureHandler.Up += value;
            // Same notification pattern as Down. Up is the event that closes a Down, and
            // subscribers are kept on the shared handler.
            this.OnPropertyChanged(nameof(Up));
        }
        remove
        {
            this.GestureHandler.Up -= value;
            this.OnPropertyChanged(nameof(Up));
        }
    }

    /// <summary>
    /// This event is fired when any point stops touching the screen.
    /// </summary>
    public static new readonly BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;

    /// <summary>
    /// This event is fired when any point stops touching the screen.
    /// </summary>
    public new ICommand? UpCommand
    {
        get
        {
            return (ICommand?)this.GetValue(GestureHandler.UpCommandProperty);
        }

        set
        {
            this.SetValue(GestureHandler.UpCommandProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when any point stops touching the screen.
    /// </summary>
    public static new readonly BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;

    /// <summary>
    /// This event is fired when any point stops touching the screen.
    /// </summary>
    public new object? UpCommandParameter
    {
        get
        {
            return this.GetValue(GestureHandler.UpCommandParameterProperty);
        }

        set
        {
            this.SetValue(GestureHandler.UpCommandParameterProperty, value);
        }
    }
    #endregion

    #region Tap Events

    /// <summary>
    /// This event is fired when a point stops touching the screen, before the Tapped event.
    /// </summary>
    public event EventHandler<TapEventArgs> Tapping
    {
        add
        {
            // Tapping and Tapped are separate events on the handler. Per their summaries, Tapping
            // comes first for the same release, so code that needs an early notice should use
            // Tapping.
            this.GestureHandler.Tapping += value;
            this.OnPropertyChanged(nameof(Tapping));
        }

        remove
        {
            this.GestureHandler.Tapping -= value;
            this.OnPropertyChanged(nameof(Tapping));
        }
    }

    /// <summary>
    /// This event is fired when a point stops touching the screen, before the Tapped event.
    /// </summary>
    public static readonly BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;

    /// <summary>
    /// This event is fired when a point stops touching the screen, before the Tapped event.
    /// </summary>
    public ICommand? TappingCommand
    {
        get
        {
            return (ICommand?)this.GetValue(GestureHandler.TappingCommandProperty);
        }

        set
        {
            this.SetValue(GestureHandler.TappingCommandProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when a point stops touching the screen, before the Tapped event.
    /// </summary>
    public static readonly BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;

    /// <summary>
    /// This event is fired when a point stops touching the screen, before the Tapped event.
    /// </summary>
    public object? TappingCommandParameter
    {
        get
        {
            return this.GetValue(GestureHandler.TappingCommandParameterProperty);
        }

        set
        {
            this.SetValue(GestureHandler.TappingCommandParameterProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when a point stops touching the screen, after the Tapping event and before the Up event.
    /// </summary>
    public event EventHandler<TapEventArgs> Tapped
    {
        add
        {
            this.GestureHandler.Tapped += value;
            // Per the summaries, Tapped comes after Tapping and before Up on the same release.
            this.OnPropertyChanged(nameof(Tapped));
        }

        remove
        {
            this.GestureHandler.Tapped -= value;
            this.OnPropertyChanged(nameof(Tapped));
        }
    }

    /// <summary>
    /// This event is fired when a point stops touching the screen, after the Tapping event and before the Up event.
    /// </summary>
    public static readonly BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;

    /// <summary>
    /// This event is fired when a point stops touching the screen, after the Tapping event and before the Up event.
    /// </summary>
    public ICommand? TappedCommand
    {
        get
        {
            return (ICommand?)this.GetValue(GestureHandler.TappedCommandProperty);
        }

        set
        {
            this.SetValue(GestureHandler.TappedCommandProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when a point stops touching the screen, after the Tapping event and before the Up event.
    /// </summary>
    public static readonly BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;

    /// <summary>
    /// This event is fired when a point stops touching the screen, after the Tapping event and before the Up event.
    /// </summary>
    public object? TappedCommandParameter
    {
        get
        {
            return this.GetValue(GestureHandler.TappedCommandParameterProperty);
        }

        set
        {
            this.SetValue(GestureHandler.TappedCommandParameterProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when a point stops touching the screen twice, after the Tapped event and before the Up event.
    /// </summary>
    public event EventHandler<TapEventArgs> DoubleTapped
    {
        add
        {
            this.GestureHandler.DoubleTapped += value;
            // DoubleTapped, per its summary, follows a Tapped, so a subscriber to both receives
            // the Tapped for the second tap as well.
            this.OnPropertyChanged(nameof(DoubleTapped));
        }

        remove
        {
            this.GestureHandler.DoubleTapped -= value;
            this.OnPropertyChanged(nameof(DoubleTapped));
        }
    }

    /// <summary>
    /// This event is fired when a point stops touching the screen twice, after the Tapped event and before the Up event.
    /// </summary>
    public static readonly BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;

    /// <summary>
    /// This event is fired when a point stops touching the screen twice, after the Tapped event and before the Up event.
    /// </summary>
    public ICommand? DoubleTappedCommand
    {
        get
        {
            return (ICommand?)this.GetValue(GestureHandler.DoubleTappedCommandProperty);
        }

        set
        {
            this.SetValue(GestureHandler.DoubleTappedCommandProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when a point stops touching the screen twice, after the Tapped event and before the Up event.
    /// </summary>
    public static readonly BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;

    /// <summary>
    /// This event is fired when a point stops touching the screen twice, after the Tapped event and before the Up event.
    /// </summary>
    public object? DoubleTappedCommandParameter
    {
        get
        {
            return this.GetValue(GestureHandler.DoubleTappedCommandParameterProperty);
        }

        set
        {
            this.SetValue(GestureHandler.DoubleTappedCommandParameterProperty, value);
        }
    }

    #endregion

    #region LongPress Events

    /// <summary>
    /// This event is fired when a point has touched the screen for a while.
    /// </summary>
    public event EventHandler<LongPressEventArgs> LongPressing
    {
        add
        {
            this.GestureHandler.LongPressing += value;
            // LongPressing fires while the point is still down, so its handler runs before the
            // release is known.
            this.OnPropertyChanged(nameof(LongPressing));
        }

        remove
        {
            this.GestureHandler.LongPressing -= value;
            this.OnPropertyChanged(nameof(LongPressing));
        }
    }

    /// <summary>
    /// This event is fired when a point has touched the screen for a while.
    /// </summary>
    public static readonly BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;

    /// <summary>
    /// This event is fired when a point has touched the screen for a while.
    /// </summary>
    public ICommand? LongPressingCommand
    {
        get
        {
            return (ICommand?)this.GetValue(GestureHandler.LongPressingCommandProperty);
        }

        set
        {
            this.SetValue(GestureHandler.LongPressingCommandProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when a point has touched the screen for a while.
    /// </summary>
    public static readonly BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;

    /// <summary>
    /// This event is fired when a point has touched the screen for a while.
    /// </summary>
    public object? LongPressingCommandParameter
    {
        get
        {
            return this.GetValue(GestureHandler.LongPressingCommandParameterProperty);
        }

        set
        {
            this.SetValue(GestureHandler.LongPressingCommandParameterProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when a point stops touching the screen, after the LongPressing event, instead of Tapped and Up.
    /// </summary>
    public event EventHandler<LongPressEventArgs> LongPressed
    {
        add
        {
            this.GestureHandler.LongPressed += value;
            // Per the summary, a LongPressed release replaces Tapped and Up. Code that cleans up
            // only on Up will not run after a long press.
            this.OnPropertyChanged(nameof(LongPressed));
        }

        remove
        {
            this.GestureHandler.LongPressed -= value;
            this.OnPropertyChanged(nameof(LongPressed));
        }
    }

    /// <summary>
    /// This event is fired when a point stops touching the screen, after the LongPressing event, instead of Tapped and Up.
    /// </summary>
    public static readonly BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;

    /// <summary>
    /// This event is fired when a point stops touching the screen, after the LongPressing event, instead of Tapped and Up.
    /// </summary>
    public ICommand? LongPressedCommand
    {
        get
        {
            return (ICommand?)this.GetValue(GestureHandler.LongPressedCommandProperty);
        }

        set
        {
            this.SetValue(GestureHandler.LongPressedCommandProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when a point stops touching the screen, after the LongPressing event, instead of Tapped and Up.
    /// </summary>
    public static readonly BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;

    /// <summary>
    /// This event is fired when a point stops touching the screen, after the LongPressing event, instead of Tapped and Up.
    /// </summary>
    public object? LongPressedCommandParameter
    {
        get
        {
            return this.GetValue(GestureHandler.LongPressedCommandParameterProperty);
        }

        set
        {
            this.SetValue(GestureHandler.LongPressedCommandParameterProperty, value);
        }
    }
    #endregion

    #region Pinch Events

    /// <summary>
    /// This event is fired when two or more points touch the screen, after down events.
    /// </summary>
    public event EventHandler<PinchEventArgs> Pinching
    {
        add
        {
            this.GestureHandler.Pinching += value;
            // Pinching needs two or more points and comes after their Down events, so Down
            // handlers have already run for each point.
            this.OnPropertyChanged(nameof(Pinching));
        }

        remove
        {
            this.GestureHandler.Pinching -= value;
            this.OnPropertyChanged(nameof(Pinching));
        }
    }

    /// <summary>
    /// This event is fired when two or more points touch the screen, after down events.
    /// </summary>
    public static readonly BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;

    /// <summary>
    /// This event is fired when two or more points touch the screen, after down events.
    /// </summary>
    public ICommand? PinchingCommand
    {
        get
        {
            return (ICommand?)this.GetValue(GestureHandler.PinchingCommandProperty);
        }

        set
        {
            this.SetValue(GestureHandler.PinchingCommandProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when two or more points touch the screen, after down events.
    /// </summary>
    public static readonly BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;

    /// <summary>
    /// This event is fired when two or more points touch the screen, after down events.
    /// </summary>
    public object? PinchingCommandParameter
    {
        get
        {
            return this.GetValue(GestureHandler.PinchingCommandParameterProperty);
        }

        set
        {
            this.SetValue(GestureHandler.PinchingCommandParameterProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when two or more points stop touching the screen, after Pinching events.
    /// </summary>
    public event EventHandler<PinchEventArgs> Pinched
    {
        add
        {
            this.GestureHandler.Pinched += value;
            // Pinched closes a run of Pinching events when the points lift.
            this.OnPropertyChanged(nameof(Pinched));
        }

        remove
        {
            this.GestureHandler.Pinched -= value;
            this.OnPropertyChanged(nameof(Pinched));
        }
    }

    /// <summary>
    /// This event is fired when two or more points stop touching the screen, after Pinching events.
    /// </summary>
    public static readonly BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;

    /// <summary>
    /// This event is fired when two or more points stop touching the screen, after Pinching events.
    /// </summary>
    public ICommand? PinchedCommand
    {
        get
        {
            return (ICommand?)this.GetValue(GestureHandler.PinchedCommandProperty);
        }

        set
        {
            this.SetValue(GestureHandler.PinchedCommandProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when two or more points stop touching the screen, after Pinching events.
    /// </summary>
    public static readonly BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;

    /// <summary>
    /// This event is fired when two or more points stop touching the screen, after Pinching events.
    /// </summary>
    public object? PinchedCommandParameter
    {
        get
        {
            return this.GetValue(GestureHandler.PinchedCommandParameterProperty);
        }

        set
        {
            this.SetValue(GestureHandler.PinchedCommandParameterProperty, value);
        }
    }
    #endregion

    #region Pan Events

    /// <summary>
    /// This event is fired when one point touches the screen, after a down event, and continues to fire after the last up event.
    /// </summary>
    public event EventHandler<PanEventArgs> Panning
    {
        add
        {
            this.GestureHandler.Panning += value;
            // Per the summary, Panning can keep firing after the last Up. Handlers should not
            // assume that Up marks the end of panning.
            this.OnPropertyChanged(nameof(Panning));
        }

        remove
        {
            this.GestureHandler.Panning -= value;
            this.OnPropertyChanged(nameof(Panning));
        }
    }

    /// <summary>
    /// This event is fired when one point touches the screen, after a down event, and continues to fire after the last up event.
    /// </summary>
    public static readonly BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;

    /// <summary>
    /// This event is fired when one point touches the screen, after a down event, and continues to fire after the last up event.
    /// </summary>
    public ICommand? PanningCommand
    {
        get
        {
            return (ICommand?)this.GetValue(GestureHandler.PanningCommandProperty);
        }

        set
        {
            this.SetValue(GestureHandler.PanningCommandProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when one point touches the screen, after a down event, and continues to fire after the last up event.
    /// </summary>
    public static readonly BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;

    /// <summary>
    /// This event is fired when one point touches the screen, after a down event, and continues to fire after the last up event.
    /// </summary>
    public object? PanningCommandParameter
    {
        get
        {
            return this.GetValue(GestureHandler.PanningCommandParameterProperty);
        }

        set
        {
            this.SetValue(GestureHandler.PanningCommandParameterProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when one point stops touching the screen, after the Panning events.
    /// </summary>
    public event EventHandler<PanEventArgs> Panned
    {
        add
        {
            this.GestureHandler.Panned += value;
            // Panned marks the end of a single-point pan. Swiped may follow it.
            this.OnPropertyChanged(nameof(Panned));
        }

        remove
        {
            this.GestureHandler.Panned -= value;
            this.OnPropertyChanged(nameof(Panned));
        }
    }

    /// <summary>
    /// This event is fired when one point stops touching the screen, after the Panning events.
    /// </summary>
    public static readonly BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;

    /// <summary>
    /// This event is fired when one point stops touching the screen, after the Panning events.
    /// </summary>
    public ICommand? PannedCommand
    {
        get
        {
            return (ICommand?)this.GetValue(GestureHandler.PannedCommandProperty);
        }

        set
        {
            this.SetValue(GestureHandler.PannedCommandProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when one point stops touching the screen, after the Panning events.
    /// </summary>
    public static readonly BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;

    /// <summary>
    /// This event is fired when one point stops touching the screen, after the Panning events.
    /// </summary>
    public object? PannedCommandParameter
    {
        get
        {
            return this.GetValue(GestureHandler.PannedCommandParameterProperty);
        }

        set
        {
            this.SetValue(GestureHandler.PannedCommandParameterProperty, value);
        }
    }
    #endregion

    #region Swipe Events

    /// <summary>
    /// This event is fired after Panned and is fired only when the distance of a pan is further than the defined distance.
    /// </summary>
    public event EventHandler<SwipeEventArgs> Swiped
    {
        add
        {
            this.GestureHandler.Swiped += value;
            // Swiped fires only after Panned, and only when the pan covers more than the defined
            // distance. A short pan raises Panned without Swiped.
            this.OnPropertyChanged(nameof(Swiped));
        }

        remove
        {
            this.GestureHandler.Swiped -= value;
            this.OnPropertyChanged(nameof(Swiped));
        }
    }

    /// <summary>
    /// This event is fired after Panned and is fired only when the distance of a pan is further than the defined distance.
    /// </summary>
    public static readonly BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;

    /// <summary>
    /// This event is fired after Panned and is fired only when the distance of a pan is further than the defined distance.
    /// </summary>
    public ICommand? SwipedCommand
    {
        get
        {
            return (ICommand?)this.GetValue(GestureHandler.SwipedCommandProperty);
        }

        set
        {
            this.SetValue(GestureHandler.SwipedCommandProperty, value);
        }
    }

    /// <summary>
    /// This event is fired after Panned and is fired only when the distance of a pan is further than the defined distance.
    /// </summary>
    public static readonly BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;

    /// <summary>
    /// This event is fired after Panned and is fired only when the distance of a pan is further than the defined distance.
    /// </summary>
    public object? SwipedCommandParameter
    {
        get
        {
            return this.GetValue(GestureHandler.SwipedCommandParameterProperty);
        }

        set
        {
            this.SetValue(GestureHandler.SwipedCommandParameterProperty, value);
        }
    }
    #endregion

    #region Rotate Events

    /// <summary>
    /// This event is fired while fingers are circling the screen.
    /// </summary>
    public event EventHandler<RotateEventArgs> Rotating
    {
        add
        {
            this.GestureHandler.Rotating += value;
            // Rotating fires repeatedly while the fingers circle the screen. Rotated follows when
            // they stop.
            this.OnPropertyChanged(nameof(Rotating));
        }

        remove
        {
            this.GestureHandler.Rotating -= value;
            this.OnPropertyChanged(nameof(Rotating));
        }
    }

    /// <summary>
    /// This event is fired while fingers are circling the screen.
    /// </summary>
    public static readonly BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;

    /// <summary>
    /// This event is fired while fingers are circling the screen.
    /// </summary>
    public ICommand? RotatingCommand
    {
        get
        {
            return (ICommand?)this.GetValue(GestureHandler.RotatingCommandProperty);
        }

        set
        {
            this.SetValue(GestureHandler.RotatingCommandProperty, value);
        }
    }

    /// <summary>
    /// This event is fired while fingers are circling the screen.
    /// </summary>
    public static readonly BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;

    /// <summary>
    /// This event is fired while fingers are circling the screen.
    /// </summary>
    public object? RotatingCommandParameter
    {
        get
        {
            return this.GetValue(GestureHandler.RotatingCommandParameterProperty);
        }

        set
        {
            this.SetValue(GestureHandler.RotatingCommandParameterProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when fingers stop circling the screen, after the Rotating event.
    /// </summary>
    public event EventHandler<RotateEventArgs> Rotated
    {
        add
        {
            this.GestureHandler.Rotated += value;
            // Rotated closes a run of Rotating events.
            this.OnPropertyChanged(nameof(Rotated));
        }
        remove
        {
            this.GestureHandler.Rotated -= value;
            this.OnPropertyChanged(nameof(Rotated));
        }
    }

    /// <summary>
    /// This event is fired when fingers stop circling the screen, after the Rotating event.
    /// </summary>
    public static readonly BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;

    /// <summary>
    /// This event is fired when fingers stop circling the screen, after the Rotating event.
    /// </summary>
    public ICommand? RotatedCommand
    {
        get
        {
            return (ICommand?)this.GetValue(GestureHandler.RotatedCommandProperty);
        }

        set
        {
            this.SetValue(GestureHandler.RotatedCommandProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when fingers stop circling the screen, after the Rotating event.
    /// </summary>
    public static readonly BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;

    /// <summary>
    /// This event is fired when fingers stop circling the screen, after the Rotating event.
    /// </summary>
    public object? RotatedCommandParameter
    {
        get
        {
            return this.GetValue(GestureHandler.RotatedCommandParameterProperty);
        }

        set
        {
            this.SetValue(GestureHandler.RotatedCommandParameterProperty, value);
        }
    }
    #endregion

    #region Mouse Events

    /// <summary>
    /// This event is fired when a mouse pointer is located over the control and was previously away from it.
    /// </summary>
    public event EventHandler<MouseEventArgs> MouseEntered
    {
        add
        {
            this.GestureHandler.MouseEntered += value;
            // The mouse events apply to pointer input. Per the summaries, MouseEntered fires only
            // when the pointer arrives from outside the control.
            this.OnPropertyChanged(nameof(MouseEntered));
        }

        remove
        {
            this.GestureHandler.MouseEntered -= value;
            this.OnPropertyChanged(nameof(MouseEntered));
        }
    }

    /// <summary>
    /// This event is fired when a mouse pointer is located over the control and was previously away from it.
    /// </summary>
    public static readonly BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;

    /// <summary>
    /// This event is fired when a mouse pointer is located over the control and was previously away from it.
    /// </summary>
    public ICommand? MouseEnteredCommand
    {
        get
        {
            return (ICommand?)this.GetValue(GestureHandler.MouseEnteredCommandProperty);
        }

        set
        {
            this.SetValue(GestureHandler.MouseEnteredCommandProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when a mouse pointer is located over the control and was previously away from it.
    /// </summary>
    public static readonly BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;

    /// <summary>
    /// This event is fired when a mouse pointer is located over the control and was previously away from it.
    /// </summary>
    public object? MouseEnteredCommandParameter
    {
        get
        {
            return this.GetValue(GestureHandler.MouseEnteredCommandParameterProperty);
        }

        set
        {
            this.SetValue(GestureHandler.MouseEnteredCommandParameterProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when a mouse pointer is moved over the control.
    /// </summary>
    public event EventHandler<MouseEventArgs> MouseMoved
    {
        add
        {
            this.GestureHandler.MouseMoved += value;
            // MouseMoved fires for each move over the control, so its handler may run many times
            // in a row.
            this.OnPropertyChanged(nameof(MouseMoved));
        }

        remove
        {
            this.GestureHandler.MouseMoved -= value;
            this.OnPropertyChanged(nameof(MouseMoved));
        }
    }

    /// <summary>
    /// This event is fired when a mouse pointer is moved over the control.
    /// </summary>
    public static readonly BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;

    /// <summary>
    /// This event is fired when a mouse pointer is moved over the control.
    /// </summary>
    public ICommand? MouseMovedCommand
    {
        get
        {
            return (ICommand?)this.GetValue(GestureHandler.MouseMovedCommandProperty);
        }

        set
        {
            this.SetValue(GestureHandler.MouseMovedCommandProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when a mouse pointer is moved over the control.
    /// </summary>
    public static readonly BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;

    /// <summary>
    /// This event is fired when a mouse pointer is moved over the control.
    /// </summary>
    public object? MouseMovedCommandParameter
    {
        get
        {
            return this.GetValue(GestureHandler.MouseMovedCommandParameterProperty);
        }

        set
        {
            this.SetValue(GestureHandler.MouseMovedCommandParameterProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when a mouse pointer is not over the control but was previously located over it.
    /// </summary>
    public event EventHandler<MouseEventArgs> MouseExited
    {
        add
        {
            this.GestureHandler.MouseExited += value;
            // MouseExited fires only when the pointer leaves after having been over the control.
            this.OnPropertyChanged(nameof(MouseExited));
        }

        remove
        {
            this.GestureHandler.MouseExited -= value;
            this.OnPropertyChanged(nameof(MouseExited));
        }
    }

    /// <summary>
    /// This event is fired when a mouse pointer is not over the control but was previously located over it.
    /// </summary>
    public static readonly BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;

    /// <summary>
    /// This event is fired when a mouse pointer is not over the control but was previously located over it.
    /// </summary>
    public ICommand? MouseExitedCommand
    {
        get
        {
            return (ICommand?)this.GetValue(GestureHandler.MouseExitedCommandProperty);
        }

        set
        {
            this.SetValue(GestureHandler.MouseExitedCommandProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when a mouse pointer is not over the control but was previously located over it.
    /// </summary>
    public static readonly BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;

    /// <summary>
    /// This event is fired when a mouse pointer is not over the control but was previously located over it.
    /// </summary>
    public object? MouseExitedCommandParameter
    {
        get
        {
            return this.GetValue(GestureHandler.MouseExitedCommandParameterProperty);
        }

        set
        {
            this.SetValue(GestureHandler.MouseExitedCommandParameterProperty, value);
        }
    }
    #endregion

    #region ScrollWheel Events

    /// <summary>
    /// This event is fired when a mouse wheel is rolled while the control has focus.
    /// </summary>
    public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
    {
        add
        {
            this.GestureHandler.ScrollWheelChanged += value;
            // Per the summary, ScrollWheelChanged fires only while the control has focus.
            this.OnPropertyChanged(nameof(ScrollWheelChanged));
        }

        remove
        {
            this.GestureHandler.ScrollWheelChanged -= value;
            this.OnPropertyChanged(nameof(ScrollWheelChanged));
        }
    }

    /// <summary>
    /// This event is fired when a mouse wheel is rolled while the control has focus.
    /// </summary>
    public static readonly BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;

    /// <summary>
    /// This event is fired when a mouse wheel is rolled while the control has focus.
    /// </summary>
    public ICommand? ScrollWheelChangedCommand
    {
        get
        {
            // Like every command getter here, this reads the cell's own store through the
            // handler's shared key and returns null when no command is set.
            return (ICommand?)this.GetValue(GestureHandler.ScrollWheelChangedCommandProperty);
        }

        set
        {
            this.SetValue(GestureHandler.ScrollWheelChangedCommandProperty, value);
        }
    }

    /// <summary>
    /// This event is fired when a mouse wheel is rolled while the control has focus.
    /// </summary>
    public static readonly BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;

    /// <summary>
    /// This event is fired when a mouse wheel is rolled while the control has focus.
    /// </summary>
    public object? ScrollWheelChangedCommandParameter
    {
        get
        {
            return this.GetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty);
        }

        set
        {
            this.SetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty, value);
        }
    }
    #endregion
}
