/*
 * Exposes a MAUI BoxView that reports touch and mouse gestures through events and bindable
 * commands. Each event subscription is forwarded to a GestureHandler built lazily around this
 * control. Each command and its parameter is stored on the control itself as a bindable value,
 * keyed by a property that GestureHandler declares statically. The static fields re-export those
 * same property objects, so XAML and bindings find them on this type. Adding or removing an event
 * handler also raises PropertyChanged under that event's name, and Loaded and Unloaded are wired
 * to LoadedHelper when the control is constructed.
 */
using System;
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace CALVINEX.Gestures;

/// <summary>
/// The control adds no drawing of its own. Everything beyond the base BoxView is gesture plumbing:
/// static property keys, a lazily created handler, forwarding events, and command and parameter
/// properties for each gesture.
/// </summary>
public class BoxView : Microsoft.Maui.Controls.BoxView, IGestureAwareControl
{
    /// <summary>
    /// Each field holds the very BindableProperty instance declared on GestureHandler rather than a
    /// new registration. A value set through BoxView.DownCommandProperty and one set through
    /// GestureHandler.DownCommandProperty therefore land in the same slot of this object. The
    /// XxxProperty naming lets XAML resolve DownCommand as a bindable property of this type.
    /// </summary>
    public static readonly BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;
    /// <summary>
    /// Every command key is paired with a parameter key, and both halves come from GestureHandler.
    /// A half registered locally would be a different key, and values set through it would not be
    /// found under the handler's property.
    /// </summary>
    public static readonly BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;
    public static readonly BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;
    public static readonly BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;
    public static readonly BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;
    public static readonly BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;
    public static readonly BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;
    public static readonly BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;
    public static readonly BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;
    public static readonly BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;
    public static readonly BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;
    public static readonly BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;
    public static readonly BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;
    public static readonly BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;
    public static readonly BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;
    public static readonly BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;
    public static readonly BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;
    public static readonly BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;
    public static readonly BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;
    public static readonly BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;
    public static readonly BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;
    public static readonly BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;
    public static readonly BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;
    public static readonly BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;
    public static readonly BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;
    public static readonly BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;
    public static readonly BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;
    public static readonly BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;
    public static readonly BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;
    public static readonly BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;
    public static readonly BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;
    public static readonly BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;
    public static readonly BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;
    public static readonly BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;
    public static readonly BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;
    public static readonly BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;

    /// <summary>
    /// Stays null until the GestureHandler property is first read. After that, the same instance
    /// serves every event accessor for the life of the control.
    /// </summary>
    private GestureHandler? gestureHandler;

    /// <summary>
    /// Only the two lifecycle subscriptions happen here. The gesture handler itself is not created
    /// until an event is subscribed or the GestureHandler property is read.
    /// </summary>
    public BoxView()
    {
        // The handlers are static methods, so the delegate has no instance target. Each control
        // attaches them once, here, and nothing in this class detaches them.
        Loaded += LoadedHelper.Element_Loaded;
        // Paired with Loaded above, so both lifecycle transitions of every instance reach
        // LoadedHelper.
        Unloaded += LoadedHelper.Element_Unloaded;
    }

    /// <summary>
    /// The ??= creates the handler on first access, passing this control, and stores it so later
    /// reads return that instance. Event add and remove go through this property and so create the
    /// handler. The command and parameter accessors write GestureHandler.XxxProperty, which C#
    /// resolves to the static field on the type, so reading or binding a command alone does not
    /// create it.
    /// </summary>
    public GestureHandler GestureHandler => gestureHandler ??= new GestureHandler(this);

    /// <summary>
    /// The handler's own Down event owns the delegate list, not this control. OnPropertyChanged
    /// takes its name from CallerMemberName, which inside an event accessor is the event name.
    /// Subscribers to PropertyChanged therefore see "Down" after every add and every remove,
    /// including removal of a handler that was never added.
    /// </summary>
    public event EventHandler<DownUpEventArgs>? Down { add { GestureHandler.Down += value; OnPropertyChanged(); } remove { GestureHandler.Down -= value; OnPropertyChanged(); } }

    /// <summary>
    /// The value lives in this control's bindable store under the handler's key. The cast is a
    /// reference cast, so a stored null comes back as null despite the non-nullable ICommand type.
    /// A stored object that is not an ICommand throws InvalidCastException here.
    /// </summary>
    public ICommand DownCommand { get => (ICommand)GetValue(GestureHandler.DownCommandProperty); set => SetValue(GestureHandler.DownCommandProperty, value); }

    /// <summary>
    /// Untyped, so any object, null included, can travel with the command. The getter returns
    /// whatever was stored, without conversion.
    /// </summary>
    public object? DownCommandParameter { get => GetValue(GestureHandler.DownCommandParameterProperty); set => SetValue(GestureHandler.DownCommandParameterProperty, value); }

    /// <summary>
    /// Same forwarding as Down, so the handler holds the list and PropertyChanged is raised with
    /// the name "Up". Down and Up share DownUpEventArgs, so one method can handle both.
    /// </summary>
    public event EventHandler<DownUpEventArgs>? Up { add { GestureHandler.Up += value; OnPropertyChanged(); } remove { GestureHandler.Up -= value; OnPropertyChanged(); } }

    public ICommand UpCommand { get => (ICommand)GetValue(GestureHandler.UpCommandProperty); set => SetValue(GestureHandler.UpCommandProperty, value); }

    public object? UpCommandParameter { get => GetValue(GestureHandler.UpCommandParameterProperty); set => SetValue(GestureHandler.UpCommandParameterProperty, value); }

    /// <summary>
    /// Tapping, Tapped and DoubleTapped all use TapEventArgs, so a single handler method can be
    /// attached to all three.
    /// </summary>
    public event EventHandler<TapEventArgs>? Tapping { add { GestureHandler.Tapping += value; OnPropertyChanged(); } remove { GestureHandler.Tapping -= value; OnPropertyChanged(); } }

    public ICommand TappingCommand { get => (ICommand)GetValue(GestureHandler.TappingCommandProperty); set => SetValue(GestureHandler.TappingCommandProperty, value); }

    public object? TappingCommandParameter { get => GetValue(GestureHandler.TappingCommandParameterProperty); set => SetValue(GestureHandler.TappingCommandParameterProperty, value); }

    public event EventHandler<TapEventArgs>? Tapped { add { GestureHandler.Tapped += value; OnPropertyChanged(); } remove { GestureHandler.Tapped -= value; OnPropertyChanged(); } }

    public ICommand TappedCommand { get => (ICommand)GetValue(GestureHandler.TappedCommandProperty); set => SetValue(GestureHandler.TappedCommandProperty, value); }

    public object? TappedCommandParameter { get => GetValue(GestureHandler.TappedCommandParameterProperty); set => SetValue(GestureHandler.TappedCommandParameterProperty, value); }

    /// <summary>
    /// DoubleTapped has its own command and parameter keys, separate from the Tapped pair. A
    /// binding on TappedCommand does not fill DoubleTappedCommand.
    /// </summary>
    public event EventHandler<TapEventArgs>? DoubleTapped { add { GestureHandler.DoubleTapped += value; OnPropertyChanged(); } remove { GestureHandler.DoubleTapped -= value; OnPropertyChanged(); } }

    public ICommand DoubleTappedCommand { get => (ICommand)GetValue(GestureHandler.DoubleTappedCommandProperty); set => SetValue(GestureHandler.DoubleTappedCommandProperty, value); }

    public object? DoubleTappedCommandParameter { get => GetValue(GestureHandler.DoubleTappedCommandParameterProperty); set => SetValue(GestureHandler.DoubleTappedCommandParameterProperty, value); }

    /// <summary>
    /// LongPressing and LongPressed share LongPressEventArgs. Like every event here, each add or
    /// remove creates the handler if needed and then notifies under the event's own name.
    /// </summary>
    public event EventHandler<LongPressEventArgs>? LongPressing { add { GestureHandler.LongPressing += value; OnPropertyChanged(); } remove { GestureHandler.LongPressing -= value; OnPropertyChanged(); } }

    public ICommand LongPressingCommand { get => (ICommand)GetValue(GestureHandler.LongPressingCommandProperty); set => SetValue(GestureHandler.LongPressingCommandProperty, value); }

    public object? LongPressingCommandParameter { get => GetValue(GestureHandler.LongPressingCommandParameterProperty); set => SetValue(GestureHandler.LongPressingCommandParameterProperty, value); }

    public event EventHandler<LongPressEventArgs>? LongPressed { add { GestureHandler.LongPressed += value; OnPropertyChanged(); } remove { GestureHandler.LongPressed -= value; OnPropertyChanged(); } }

    public ICommand LongPressedCommand { get => (ICommand)GetValue(GestureHandler.LongPressedCommandProperty); set => SetValue(GestureHandler.LongPressedCommandProperty, value); }

    public object? LongPressedCommandParameter { get => GetValue(GestureHandler.LongPressedCommandParameterProperty); set => SetValue(GestureHandler.LongPressedCommandParameterProperty, value); }

    /// <summary>
    /// Pinching and Pinched share PinchEventArgs. Their commands are stored under two separate
    /// keys, so each one must be bound on its own.
    /// </summary>
    public event EventHandler<PinchEventArgs>? Pinching { add { GestureHandler.Pinching += value; OnPropertyChanged(); } remove { GestureHandler.Pinching -= value; OnPropertyChanged(); } }

    public ICommand PinchingCommand { get => (ICommand)GetValue(GestureHandler.PinchingCommandProperty); set => SetValue(GestureHandler.PinchingCommandProperty, value); }

    public object? PinchingCommandParameter { get => GetValue(GestureHandler.PinchingCommandParameterProperty); set => SetValue(GestureHandler.PinchingCommandParameterProperty, value); }

    public event EventHandler<PinchEventArgs>? Pinched { add { GestureHandler.Pinched += value; OnPropertyChanged(); } remove { GestureHandler.Pinched -= value; OnPropertyChanged(); } }

    public ICommand PinchedCommand { get => (ICommand)GetValue(GestureHandler.PinchedCommandProperty); set => SetValue(GestureHandler.PinchedCommandProperty, value); }

    public object? PinchedCommandParameter { get => GetValue(GestureHandler.PinchedCommandParameterProperty); set => SetValue(GestureHandler.PinchedCommandParameterProperty, value); }

    /// <summary>
    /// Panning and Panned share PanEventArgs and follow the same add, remove and notify pattern as
    /// the other gesture events.
    /// </summary>
    public event EventHandler<PanEventArgs>? Panning { add { GestureHandler.Panning += value; OnPropertyChanged(); } remove { GestureHandler.Panning -= value; OnPropertyChanged(); } }

    public ICommand PanningCommand { get => (ICommand)GetValue(GestureHandler.PanningCommandProperty); set => SetValue(GestureHandler.PanningCommandProperty, value); }

    public object? PanningCommandParameter { get => GetValue(GestureHandler.PanningCommandParameterProperty); set => SetValue(GestureHandler.PanningCommandParameterProperty, value); }

    public event EventHandler<PanEventArgs>? Panned { add { GestureHandler.Panned += value; OnPropertyChanged(); } remove { GestureHandler.Panned -= value; OnPropertyChanged(); } }

    public ICommand PannedCommand { get => (ICommand)GetValue(GestureHandler.PannedCommandProperty); set => SetValue(GestureHandler.PannedCommandProperty, value); }

    public object? PannedCommandParameter { get => GetValue(GestureHandler.PannedCommandParameterProperty); set => SetValue(GestureHandler.PannedCommandParameterProperty, value); }

    /// <summary>
    /// Swiped is a single event with no ongoing counterpart. It carries SwipeEventArgs.
    /// </summary>
    public event EventHandler<SwipeEventArgs>? Swiped { add { GestureHandler.Swiped += value; OnPropertyChanged(); } remove { GestureHandler.Swiped -= value; OnPropertyChanged(); } }

    public ICommand SwipedCommand { get => (ICommand)GetValue(GestureHandler.SwipedCommandProperty); set => SetValue(GestureHandler.SwipedCommandProperty, value); }

    public object? SwipedCommandParameter { get => GetValue(GestureHandler.SwipedCommandParameterProperty); set => SetValue(GestureHandler.SwipedCommandParameterProperty, value); }

    /// <summary>
    /// Rotating and Rotated share RotateEventArgs, mirroring the Pinching and Pinched pair.
    /// </summary>
    public event EventHandler<RotateEventArgs>? Rotating { add { GestureHandler.Rotating += value; OnPropertyChanged(); } remove { GestureHandler.Rotating -= value; OnPropertyChanged(); } }

    public ICommand RotatingCommand { get => (ICommand)GetValue(GestureHandler.RotatingCommandProperty); set => SetValue(GestureHandler.RotatingCommandProperty, value); }

    public object? RotatingCommandParameter { get => GetValue(GestureHandler.RotatingCommandParameterProperty); set => SetValue(GestureHandler.RotatingCommandParameterProperty, value); }

    public event EventHandler<RotateEventArgs>? Rotated { add { GestureHandler.Rotated += value; OnPropertyChanged(); } remove { GestureHandler.Rotated -= value; OnPropertyChanged(); } }

    public ICommand RotatedCommand { get => (ICommand)GetValue(GestureHandler.RotatedCommandProperty); set => SetValue(GestureHandler.RotatedCommandProperty, value); }

    public object? RotatedCommandParameter { get => GetValue(GestureHandler.RotatedCommandParameterProperty); set => SetValue(GestureHandler.RotatedCommandParameterProperty, value); }

    /// <summary>
    /// MouseEntered, MouseMoved and MouseExited all carry MouseEventArgs, so one handler method can
    /// follow the pointer across all three.
    /// </summary>
    public event EventHandler<MouseEventArgs>? MouseEntered { add { GestureHandler.MouseEntered += value; OnPropertyChanged(); } remove { GestureHandler.MouseEntered -= value; OnPropertyChanged(); } }

    public ICommand MouseEnteredCommand { get => (ICommand)GetValue(GestureHandler.MouseEnteredCommandProperty); set => SetValue(GestureHandler.MouseEnteredCommandProperty, value); }

    public object? MouseEnteredCommandParameter { get => GetValue(GestureHandler.MouseEnteredCommandParameterProperty); set => SetValue(GestureHandler.MouseEnteredCommandParameterProperty, value); }

    public event EventHandler<MouseEventArgs>? MouseMoved { add { GestureHandler.MouseMoved += value; OnPropertyChanged(); } remove { GestureHandler.MouseMoved -= value; OnPropertyChanged(); } }

    public ICommand MouseMovedCommand { get => (ICommand)GetValue(GestureHandler.MouseMovedCommandProperty); set => SetValue(GestureHandler.MouseMovedCommandProperty, value); }

    public object? MouseMovedCommandParameter { get => GetValue(GestureHandler.MouseMovedCommandParameterProperty); set => SetValue(GestureHandler.MouseMovedCommandParameterProperty, value); }

    public event EventHandler<MouseEventArgs>? MouseExited { add { GestureHandler.MouseExited += value; OnPropertyChanged(); } remove { GestureHandler.MouseExited -= value; OnPropertyChanged(); } }

    public ICommand MouseExitedCommand { get => (ICommand)GetValue(GestureHandler.MouseExitedCommandProperty); set => SetValue(GestureHandler.MouseExitedCommandProperty, value); }

    public object? MouseExitedCommandParameter { get => GetValue(GestureHandler.MouseExitedCommandParameterProperty); set => SetValue(GestureHandler.MouseExitedCommandParameterProperty, value); }

    /// <summary>
    /// ScrollWheelChanged carries ScrollWheelEventArgs and, like Swiped, has no paired ongoing
    /// event.
    /// </summary>
    public event EventHandler<ScrollWheelEventArgs>? ScrollWheelChanged { add { GestureHandler.ScrollWheelChanged += value; OnPropertyChanged(); } remove { GestureHandler.ScrollWheelChanged -= value; OnPropertyChanged(); } }

    /// <summary>
    /// As with every command here, the setter goes through SetValue. Any validation or change
    /// callbacks registered with the property on GestureHandler therefore run on assignment,
    /// whether the value comes from code or from a binding.
    /// </summary>
    public ICommand ScrollWheelChangedCommand { get => (ICommand)GetValue(GestureHandler.ScrollWheelChangedCommandProperty); set => SetValue(GestureHandler.ScrollWheelChangedCommandProperty, value); }

    /// <summary>
    /// Read back exactly as stored. Nothing in this class checks the parameter against the
    /// command's CanExecute or invokes the command.
    /// </summary>
    public object? ScrollWheelChangedCommandParameter { get => GetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty); set => SetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty, value); }
}
