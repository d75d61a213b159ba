using System.Windows.Input;
using Point = Microsoft.Maui.Graphics.Point;

namespace CALVINEX.Gestures;

/// <inheritdoc cref="Microsoft.Maui.Controls.ActivityIndicator" />
public class ActivityIndicator : Microsoft.Maui.Controls.ActivityIndicator, IGestureAwareControl
{
    /// <summary>
    /// Stays null until GestureHandler is first read, so a control that never touches a gesture
    /// member never builds a handler. Once built, the same instance is reused for the life of the
    /// control.
    /// </summary>
    private GestureHandler? gestureHandler;

    /// <summary>
    /// Constructor
    /// </summary>
    public ActivityIndicator()
    {
        // Load and unload handling goes through LoadedHelper rather than this class, so the same
        // attach and detach logic is shared by every gesture-aware control. The two handlers are
        // static, so subscribing here in the constructor keeps no extra reference from the control
        // to anything else.
        Loaded += LoadedHelper.Element_Loaded;
        // Unloaded is hooked alongside Loaded so that whatever work LoadedHelper does when the
        // control appears can be undone when it leaves the visual tree. Keeping the two
        // subscriptions together means each load is always matched by an unload.
        Unloaded += LoadedHelper.Element_Unloaded;
    }

    /// <inheritdoc />
    public GestureHandler GestureHandler => gestureHandler ??= new(this);

    #region DownCommand
    /// <summary>
    /// Property Backing the Down Command
    /// </summary>
    public static readonly BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;


    /// <inheritdoc cref="Down"/>
    public event EventHandler<DownUpEventArgs> Down
    {
        // Each add and remove forwards to the handler, which owns the real delegate list. Reading
        // GestureHandler here creates the handler if it does not exist yet, so subscribing to any
        // gesture event is enough to bring gesture support into being. OnPropertyChanged is called
        // with no argument, so the caller member name becomes the property name, here "Down". This
        // tells listeners that the set of subscribers has changed.
        add { GestureHandler.Down += value; OnPropertyChanged(); }
        // Removing a handler also raises a change notification, so listeners that track
        // subscribers can notice when the last one leaves, not only when the first one arrives.
        remove { GestureHandler.Down -= value; OnPropertyChanged(); }
    }


    /// <summary>
    /// Gets or sets the command for the Down gesture.
    /// This is a bindable property.
    /// </summary>
    public ICommand? DownCommand
    {
        // The getter and setter read and write the BindableProperty owned by GestureHandler, not a
        // field declared in this class. The static DownCommandProperty above is the same object,
        // which lets XAML bindings and styles that target this control reach the property the
        // handler uses. The cast assumes the stored value is null or an ICommand, and any other
        // value throws here.
        get => (ICommand?)GetValue(GestureHandler.DownCommandProperty);
        // Going through SetValue, instead of assigning to the handler directly, keeps binding,
        // styling and property-changed notification working for this control.
        set => SetValue(GestureHandler.DownCommandProperty, value);
    }


    /// <inheritdoc cref="DownCommandParameter"/>
    public static readonly BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the <see cref="DownCommand"/> property. This is a bindable property.
    /// </summary>
    public object? DownCommandParameter
    {
        // The parameter is kept as object with no cast, so any value, including null, is accepted
        // as the command argument.
        get => GetValue(GestureHandler.DownCommandParameterProperty);
        set => SetValue(GestureHandler.DownCommandParameterProperty, value);
    }
    #endregion

    #region UpCommand
    /// <summary>
    /// Property Backing the Up Command
    /// </summary>
    public static readonly BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;


    /// <inheritdoc cref="Up"/>
    public event EventHandler<DownUpEventArgs> Up
    {
        add { GestureHandler.Up += value; OnPropertyChanged(); }
        remove { GestureHandler.Up -= value; OnPropertyChanged(); }
    }


    /// <summary>
    /// Gets or sets the command for the Up gesture.
    /// This is a bindable property.
    /// </summary>
    public ICommand? UpCommand
    {
        get => (ICommand?)GetValue(GestureHandler.UpCommandProperty);
        set => SetValue(GestureHandler.UpCommandProperty, value);
    }


    /// <inheritdoc cref="UpCommandParameter"/>
    public static readonly BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the <see cref="UpCommand"/> property. This is a bindable property.
    /// </summary>
    public object? UpCommandParameter
    {
        get => GetValue(GestureHandler.UpCommandParameterProperty);
        set => SetValue(GestureHandler.UpCommandParameterProperty, value);
    }
    #endregion

    #region TappingCommand
    /// <summary>
    /// Property Backing the Tapping Command
    /// </summary>
    public static readonly BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;


    /// <inheritdoc cref="Tapping"/>
    public event EventHandler<TapEventArgs>? Tapping
    {
        // Tapping and Tapped are two separate events backed by separate commands, so the press
        // stage and the completed tap can each be handled on their own. As with every event here,
        // subscribing creates the shared handler if needed.
        add { GestureHandler.Tapping += value; OnPropertyChanged(); }
        remove { GestureHandler.Tapping -= value; OnPropertyChanged(); }
    }


    /// <summary>
    /// Gets or sets the command for the Tapping gesture.
    /// This is a bindable property.
    /// </summary>
    public ICommand? TappingCommand
    {
        // The same pattern repeats for every gesture below. Each property pair forwards to the
        // matching static property on GestureHandler, so this control adds no storage and no logic
        // of its own beyond the forwarding.
        get => (ICommand?)GetValue(GestureHandler.TappingCommandProperty);
        set => SetValue(GestureHandler.TappingCommandProperty, value);
    }


    /// <inheritdoc cref="TappingCommandParameter"/>
    public static readonly BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the <see cref="TappingCommand"/> property. This is a bindable property.
    /// </summary>
    public object? TappingCommandParameter
    {
        get => GetValue(GestureHandler.TappingCommandParameterProperty);
        set => SetValue(GestureHandler.TappingCommandParameterProperty, value);
    }
    #endregion

    #region TappedCommand
    /// <summary>
    /// Property Backing the Tapped Command
    /// </summary>
    public static readonly BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;


    /// <inheritdoc cref="Tapped"/>
    public event EventHandler<TapEventArgs>? Tapped
    {
        add { GestureHandler.Tapped += value; OnPropertyChanged(); }
        remove { GestureHandler.Tapped -= value; OnPropertyChanged(); }
    }


    /// <summary>
    /// Gets or sets the command for the Tapped gesture.
    /// This is a bindable property.
    /// </summary>
    public ICommand? TappedCommand
    {
        get => (ICommand?)GetValue(GestureHandler.TappedCommandProperty);
        set => SetValue(GestureHandler.TappedCommandProperty, value);
    }


    /// <inheritdoc cref="TappedCommandParameter"/>
    public static readonly BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the <see cref="TappedCommand"/> property. This is a bindable property.
    /// </summary>
    public object? TappedCommandParameter
    {
        get => GetValue(GestureHandler.TappedCommandParameterProperty);
        set => SetValue(GestureHandler.TappedCommandParameterProperty, value);
    }
    #endregion

    #region DoubleTappedCommand
    /// <summary>
    /// Property Backing the DoubleTapped Command
    /// </summary>
    public static readonly BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;


    /// <inheritdoc cref="DoubleTapped"/>
    public event EventHandler<TapEventArgs>? DoubleTapped
    {
        // The DoubleTapped event is routed through the same handler instance as the single-tap
        // events. Any rule about which of the tap events fires for a second tap belongs to
        // GestureHandler and is not decided here.
        add { GestureHandler.DoubleTapped += value; OnPropertyChanged(); }
        remove { GestureHandler.DoubleTapped -= value; OnPropertyChanged(); }
    }


    /// <summary>
    /// Gets or sets the command for the DoubleTapped gesture.
    /// This is a bindable property.
    /// </summary>
    public ICommand? DoubleTappedCommand
    {
        get => (ICommand?)GetValue(GestureHandler.DoubleTappedCommandProperty);
        set => SetValue(GestureHandler.DoubleTappedCommandProperty, value);
    }


    /// <inheritdoc cref="DoubleTappedCommandParameter"/>
    public static readonly BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the <see cref="DoubleTappedCommand"/> property. This is a bindable property.
    /// </summary>
    public object? DoubleTappedCommandParameter
    {
        get => GetValue(GestureHandler.DoubleTappedCommandParameterProperty);
        set => SetValue(GestureHandler.DoubleTappedCommandParameterProperty, value);
    }
    #endregion

    #region LongPressingCommand
    /// <summary>
    /// Property Backing the LongPressing Command
    /// </summary>
    public static readonly BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;


    /// <inheritdoc cref="LongPressing"/>
    public event EventHandler<LongPressEventArgs>? LongPressing
    {
        // The LongPressing and LongPressed events carry LongPressEventArgs. The in-progress and
        // completed stages follow the same "-ing" and "-ed" naming that is used for pinch, pan and
        // rotate.
        add { GestureHandler.LongPressing += value; OnPropertyChanged(); }
        remove { GestureHandler.LongPressing -= value; OnPropertyChanged(); }
    }


    /// <summary>
    /// Gets or sets the command for the LongPressing gesture.
    /// This is a bindable property.
    /// </summary>
    public ICommand? LongPressingCommand
    {
        get => (ICommand?)GetValue(GestureHandler.LongPressingCommandProperty);
        set => SetValue(GestureHandler.LongPressingCommandProperty, value);
    }


    /// <inheritdoc cref="LongPressingCommandParameter"/>
    public static readonly BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the <see cref="LongPressingCommand"/> property. This is a bindable property.
    /// </summary>
    public object? LongPressingCommandParameter
    {
        get => GetValue(GestureHandler.LongPressingCommandParameterProperty);
        set => SetValue(GestureHandler.LongPressingCommandParameterProperty, value);
    }
    #endregion

    #region LongPressedCommand
    /// <summary>
    /// Property Backing the LongPressed Command
    /// </summary>
    public static readonly BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;


    /// <inheritdoc cref="LongPressed"/>
    public event EventHandler<LongPressEventArgs>? LongPressed
    {
        add { GestureHandler.LongPressed += value; OnPropertyChanged(); }
        remove { GestureHandler.LongPressed -= value; OnPropertyChanged(); }
    }


    /// <summary>
    /// Gets or sets the command for the LongPressed gesture.
    /// This is a bindable property.
    /// </summary>
    public ICommand? LongPressedCommand
    {
        get => (ICommand?)GetValue(GestureHandler.LongPressedCommandProperty);
        set => SetValue(GestureHandler.LongPressedCommandProperty, value);
    }


    /// <inheritdoc cref="LongPressedCommandParameter"/>
    public static readonly BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the <see cref="LongPressedCommand"/> property. This is a bindable property.
    /// </summary>
    public object? LongPressedCommandParameter
    {
        get => GetValue(GestureHandler.LongPressedCommandParameterProperty);
        set => SetValue(GestureHandler.LongPressedCommandParameterProperty, value);
    }
    #endregion

    #region PinchingCommand
    /// <summary>
    /// Property Backing the Pinching Command
    /// </summary>
    public static readonly BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;


    /// <inheritdoc cref="Pinching"/>
    public event EventHandler<PinchEventArgs>? Pinching
    {
        // Pinching uses the continuing form of the name, and Pinched below uses the finished form.
        // Both share PinchEventArgs, so a subscriber can use one handler method for both if it
        // tells them apart by the sender or by its own state.
        add { GestureHandler.Pinching += value; OnPropertyChanged(); }
        remove { GestureHandler.Pinching -= value; OnPropertyChanged(); }
    }


    /// <summary>
    /// Gets or sets the command for the Pinching gesture.
    /// This is a bindable property.
    /// </summary>
    public ICommand? PinchingCommand
    {
        get => (ICommand?)GetValue(GestureHandler.PinchingCommandProperty);
        set => SetValue(GestureHandler.PinchingCommandProperty, value);
    }


    /// <inheritdoc cref="PinchingCommandParameter"/>
    public static readonly BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the <see cref="PinchingCommand"/> property. This is a bindable property.
    /// </summary>
    public object? PinchingCommandParameter
    {
        get => GetValue(GestureHandler.PinchingCommandParameterProperty);
        set => SetValue(GestureHandler.PinchingCommandParameterProperty, value);
    }
    #endregion

    #region PinchedCommand
    /// <summary>
    /// Property Backing the Pinched Command
    /// </summary>
    public static readonly BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;


    /// <inheritdoc cref="Pinched"/>
    public event EventHandler<PinchEventArgs>? Pinched
    {
        add { GestureHandler.Pinched += value; OnPropertyChanged(); }
        remove { GestureHandler.Pinched -= value; OnPropertyChanged(); }
    }


    /// <summary>
    /// Gets or sets the command for the Pinched gesture.
    /// This is a bindable property.
    /// </summary>
    public ICommand? PinchedCommand
    {
        get => (ICommand?)GetValue(GestureHandler.PinchedCommandProperty);
        set => SetValue(GestureHandler.PinchedCommandProperty, value);
    }


    /// <inheritdoc cref="PinchedCommandParameter"/>
    public static readonly BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the <see cref="PinchedCommand"/> property. This is a bindable property.
    /// </summary>
    public object? PinchedCommandParameter
    {
        get => GetValue(GestureHandler.PinchedCommandParameterProperty);
        set => SetValue(GestureHandler.PinchedCommandParameterProperty, value);
    }
    #endregion

    #region PanningCommand
    /// <summary>
    /// Property Backing the Panning Command
    /// </summary>
    public static readonly BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;


    /// <inheritdoc cref="Panning"/>
    public event EventHandler<PanEventArgs>? Panning
    {
        // Panning and Panned follow the same split between a gesture that is still under way and
        // one that has ended, and both are forwarded to the shared handler.
        add { GestureHandler.Panning += value; OnPropertyChanged(); }
        remove { GestureHandler.Panning -= value; OnPropertyChanged(); }
    }


    /// <summary>
    /// Gets or sets the command for the Panning gesture.
    /// This is a bindable property.
    /// </summary>
    public ICommand? PanningCommand
    {
        get => (ICommand?)GetValue(GestureHandler.PanningCommandProperty);
        set => SetValue(GestureHandler.PanningCommandProperty, value);
    }


    /// <inheritdoc cref="PanningCommandParameter"/>
    public static readonly BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the <see cref="PanningCommand"/> property. This is a bindable property.
    /// </summary>
    public object? PanningCommandParameter
    {
        get => GetValue(GestureHandler.PanningCommandParameterProperty);
        set => SetValue(GestureHandler.PanningCommandParameterProperty, value);
    }
    #endregion

    #region PannedCommand
    /// <summary>
    /// Property Backing the Panned Command
    /// </summary>
    public static readonly BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;


    /// <inheritdoc cref="Panned"/>
    public event EventHandler<PanEventArgs>? Panned
    {
        add { GestureHandler.Panned += value; OnPropertyChanged(); }
        remove { GestureHandler.Panned -= value; OnPropertyChanged(); }
    }


    /// <summary>
    /// Gets or sets the command for the Panned gesture.
    /// This is a bindable property.
    /// </summary>
    public ICommand? PannedCommand
    {
        get => (ICommand?)GetValue(GestureHandler.PannedCommandProperty);
        set => SetValue(GestureHandler.PannedCommandProperty, value);
    }


    /// <inheritdoc cref="PannedCommandParameter"/>
    public static readonly BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the <see cref="PannedCommand"/> property. This is a bindable property.
    /// </summary>
    public object? PannedCommandParameter
    {
        get => GetValue(GestureHandler.PannedCommandParameterProperty);
        set => SetValue(GestureHandler.PannedCommandParameterProperty, value);
    }
    #endregion

    #region SwipedCommand
    /// <summary>
    /// Property Backing the Swiped Command
    /// </summary>
    public static readonly BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;


    /// <inheritdoc cref="Swiped"/>
    public event EventHandler<SwipeEventArgs>? Swiped
    {
        // Swiped has no matching in-progress event, so only the finished swipe can be subscribed
        // to or bound to a command.
        add { GestureHandler.Swiped += value; OnPropertyChanged(); }
        remove { GestureHandler.Swiped -= value; OnPropertyChanged(); }
    }


    /// <summary>
    /// Gets or sets the command for the Swiped gesture.
    /// This is a bindable property.
    /// </summary>
    public ICommand? SwipedCommand
    {
        get => (ICommand?)GetValue(GestureHandler.SwipedCommandProperty);
        set => SetValue(GestureHandler.SwipedCommandProperty, value);
    }


    /// <inheritdoc cref="SwipedCommandParameter"/>
    public static readonly BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the <see cref="SwipedCommand"/> property. This is a bindable property.
    /// </summary>
    public object? SwipedCommandParameter
    {
        get => GetValue(GestureHandler.SwipedCommandParameterProperty);
        set => SetValue(GestureHandler.SwipedCommandParameterProperty, value);
    }
    #endregion
    #region RotatingCommand
    /// <summary>
    /// Property Backing the Rotating Command
    /// </summary>
    public static readonly BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;


    /// <inheritdoc cref="Rotating"/>
    public event EventHandler<RotateEventArgs>? Rotating
    {
        // Rotating and Rotated share RotateEventArgs and are forwarded in the same way as the
        // pinch and pan events.
        add { GestureHandler.Rotating += value; OnPropertyChanged(); }
        remove { GestureHandler.Rotating -= value; OnPropertyChanged(); }
    }


    /// <summary>
    /// Gets or sets the command for the Rotating gesture.
    /// This is a bindable property.
    /// </summary>
    public ICommand? RotatingCommand
    {
        get => (ICommand?)GetValue(GestureHandler.RotatingCommandProperty);
        set => SetValue(GestureHandler.RotatingCommandProperty, value);
    }


    /// <inheritdoc cref="RotatingCommandParameter"/>
    public static readonly BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the <see cref="RotatingCommand"/> property. This is a bindable property.
    /// </summary>
    public object? RotatingCommandParameter
    {
        get => GetValue(GestureHandler.RotatingCommandParameterProperty);
        set => SetValue(GestureHandler.RotatingCommandParameterProperty, value);
    }
    #endregion

    #region RotatedCommand
    /// <summary>
    /// Property Backing the Rotated Command
    /// </summary>
    public static readonly BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;


    /// <inheritdoc cref="Rotated"/>
    public event EventHandler<RotateEventArgs>? Rotated
    {
        add { GestureHandler.Rotated += value; OnPropertyChanged(); }
        remove { GestureHandler.Rotated -= value; OnPropertyChanged(); }
    }


    /// <summary>
    /// Gets or sets the command for the Rotated gesture.
    /// This is a bindable property.
    /// </summary>
    public ICommand? RotatedCommand
    {
        get => (ICommand?)GetValue(GestureHandler.RotatedCommandProperty);
        set => SetValue(GestureHandler.RotatedCommandProperty, value);
    }


    /// <inheritdoc cref="RotatedCommandParameter"/>
    public static readonly BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the <see cref="RotatedCommand"/> property. This is a bindable property.
    /// </summary>
    public object? RotatedCommandParameter
    {
        get => GetValue(GestureHandler.RotatedCommandParameterProperty);
        set => SetValue(GestureHandler.RotatedCommandParameterProperty, value);
    }

    #endregion

    #region MouseEnteredCommand
    /// <summary>
    /// Property Backing the MouseEntered Command
    /// </summary>
    public static readonly BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;


    /// <inheritdoc cref="MouseEntered"/>
    public event EventHandler<MouseEventArgs>? MouseEntered
    {
        // The mouse events use MouseEventArgs and are attached to the same handler as the touch
        // gestures. Subscribing to a mouse event therefore also creates the handler for every
        // other gesture.
        add { GestureHandler.MouseEntered += value; OnPropertyChanged(); }
        remove { GestureHandler.MouseEntered -= value; OnPropertyChanged(); }
    }


    /// <summary>
    /// Gets or sets the command for the MouseEntered gesture.
    /// This is a bindable property.
    /// </summary>
    public ICommand? MouseEnteredCommand
    {
        get => (ICommand?)GetValue(GestureHandler.MouseEnteredCommandProperty);
        set => SetValue(GestureHandler.MouseEnteredCommandProperty, value);
    }


    /// <inheritdoc cref="MouseEnteredCommandParameter"/>
    public static readonly BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the <see cref="MouseEnteredCommand"/> property. This is a bindable property.
    /// </summary>
    public object? MouseEnteredCommandParameter
    {
        get => GetValue(GestureHandler.MouseEnteredCommandParameterProperty);
        set => SetValue(GestureHandler.MouseEnteredCommandParameterProperty, value);
    }
    #endregion

    #region MouseMovedCommand
    /// <summary>
    /// Property Backing the MouseMoved Command
    /// </summary>
    public static readonly BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;


    /// <inheritdoc cref="MouseMoved"/>
    public event EventHandler<MouseEventArgs>? MouseMoved
    {
        // A subscription to MouseMoved raises the same kind of property-changed notification as
        // the others. The name passed through is "MouseMoved".
        add { GestureHandler.MouseMoved += value; OnPropertyChanged(); }
        remove { GestureHandler.MouseMoved -= value; OnPropertyChanged(); }
    }


    /// <summary>
    /// Gets or sets the command for the MouseMoved gesture.
    /// This is a bindable property.
    /// </summary>
    public ICommand? MouseMovedCommand
    {
        get => (ICommand?)GetValue(GestureHandler.MouseMovedCommandProperty);
        set => SetValue(GestureHandler.MouseMovedCommandProperty, value);
    }


    /// <inheritdoc cref="MouseMovedCommandParameter"/>
    public static readonly BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the <see cref="MouseMovedCommand"/> property. This is a bindable property.
    /// </summary>
    public object? MouseMovedCommandParameter
    {
        get => GetValue(GestureHandler.MouseMovedCommandParameterProperty);
        set => SetValue(GestureHandler.MouseMovedCommandParameterProperty, value);
    }
    #endregion

    #region MouseExitedCommand
    /// <summary>
    /// Property Backing the MouseExited Command
    /// </summary>
    public static readonly BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;


    /// <inheritdoc cref="MouseExited"/>
    public event EventHandler<MouseEventArgs>? MouseExited
    {
        // MouseExited pairs with MouseEntered, but nothing in this class requires a subscriber to
        // handle both of them.
        add { GestureHandler.MouseExited += value; OnPropertyChanged(); }
        remove { GestureHandler.MouseExited -= value; OnPropertyChanged(); }
    }


    /// <summary>
    /// Gets or sets the command for the MouseExited gesture.
    /// This is a bindable property.
    /// </summary>
    public ICommand? MouseExitedCommand
    {
        get => (ICommand?)GetValue(GestureHandler.MouseExitedCommandProperty);
        set => SetValue(GestureHandler.MouseExitedCommandProperty, value);
    }


    /// <inheritdoc cref="MouseExitedCommandParameter"/>
    public static readonly BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the <see cref="MouseExitedCommand"/> property. This is a bindable property.
    /// </summary>
    public object? MouseExitedCommandParameter
    {
        get => GetValue(GestureHandler.MouseExitedCommandParameterProperty);
        set => SetValue(GestureHandler.MouseExitedCommandParameterProperty, value);
    }
    #endregion

    #region ScrollWheelChangedCommand
    /// <summary>
    /// Property Backing the ScrollWheelChanged Command
    /// </summary>
    public static readonly BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;


    /// <inheritdoc cref="ScrollWheelChanged"/>
    public event EventHandler<ScrollWheelEventArgs>? ScrollWheelChanged
    {
        // ScrollWheelChanged carries ScrollWheelEventArgs, and its command is kept in the
        // handler's bindable property exactly like those of the gestures above.
        add { GestureHandler.ScrollWheelChanged += value; OnPropertyChanged(); }
        remove { GestureHandler.ScrollWheelChanged -= value; OnPropertyChanged(); }
    }


    /// <summary>
    /// Gets or sets the command for the ScrollWheelChanged gesture.
    /// This is a bindable property.
    /// </summary>
    public ICommand? ScrollWheelChangedCommand
    {
        // Because the bindable property is shared with GestureHandler, a value set through the
        // handler is also seen through this getter, and the reverse holds as well.
        get => (ICommand?)GetValue(GestureHandler.ScrollWheelChangedCommandProperty);
        set => SetValue(GestureHandler.ScrollWheelChangedCommandProperty, value);
    }


    /// <inheritdoc cref="ScrollWheelChangedCommandParameter"/>
    public static readonly BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the <see cref="ScrollWheelChangedCommand"/> property. This is a bindable property.
    /// </summary>
    public object? ScrollWheelChangedCommandParameter
    {
        get => GetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty);
        set => SetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty, value);
    }
    #endregion
}
