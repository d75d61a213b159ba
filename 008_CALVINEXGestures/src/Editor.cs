/*
 * Gives a text editor control a set of gesture and pointer events, each paired with a command and
 * a command parameter that can be bound. Event subscriptions are passed on to a single
 * GestureHandler that the control creates the first time it is needed and keeps for its lifetime.
 * Every add or remove also raises a property-change notification under the event's name. The
 * command and parameter values are stored on the control itself through GetValue and SetValue.
 * They use property identifiers reused from GestureHandler, so control and handler share one set
 * of bindable keys.
 */
using System.Windows.Input;

namespace CALVINEX.Gestures;

/// <summary>
/// Derives from the platform Editor, so it keeps all text editing behaviour and only adds the
/// gesture surface. The same pattern repeats for each gesture: an event, a command, and a command
/// parameter.
/// </summary>
public class Editor : Microsoft.Maui.Controls.Editor, IGestureAwareControl
{
    /// <summary>
    /// Backing field for the lazily created handler; it stays null until the GestureHandler
    /// property is first read.
    /// </summary>
    private GestureHandler gestureHandler;
    public Editor()
    {
        // The Loaded and Unloaded handlers are shared static methods, so this constructor does not
        // create the gesture handler; that happens only when something reads GestureHandler.
        Loaded += LoadedHelper.Element_Loaded;
        Unloaded += LoadedHelper.Element_Unloaded;
    }
    /// <summary>
    /// Creates the handler on first read and passes this control as its owner, then returns the
    /// same instance on every later read. Subscribing or unsubscribing any event below reads this
    /// property, so even a remove call on a fresh control creates the handler.
    /// </summary>
    public GestureHandler GestureHandler => gestureHandler ?? (gestureHandler = new GestureHandler(this));

    #region DownUp 

    /// <summary>
    /// Pure forwarding event with no storage of its own: subscribers are attached to the handler's
    /// Down event, so the handler decides when and with what arguments they run.
    /// </summary>
    public event EventHandler<DownUpEventArgs> Down
    {
        add
        {
            // Forwarding comes before the notification, so anything reacting to the change already
            // sees the new subscriber attached.
            this.GestureHandler.Down += value;
            // OnPropertyChanged raises PropertyChanged with the event's name. Observers of this
            // control therefore learn that its subscriber list changed. It fires on every add,
            // whether or not the handler already held this delegate.
            this.OnPropertyChanged(nameof(Down));
        }
        remove
        {
            // Removal also goes through the handler property before notifying, so the same
            // create-then-notify order holds on the way out.
            this.GestureHandler.Down -= value;
            // The notification is raised on every remove as well, including when the delegate was
            // never subscribed, because nothing here checks the handler's state first.
            this.OnPropertyChanged(nameof(Down));
        }
    }
    /// <summary>
    /// Identifies the <see cref="DownCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;
    /// <summary>
    /// Wraps the shared DownCommandProperty key; a binding written against this control and one
    /// written against GestureHandler use the same property object.
    /// </summary>
    public ICommand DownCommand
    {
        // The stored value is cast to ICommand. An unset or cleared value that is null casts to
        // null, while a non-command object stored under this key would throw on the cast.
        get { return (ICommand)GetValue(DownCommandProperty); }
        set { SetValue(DownCommandProperty, value); }
    }
    /// <summary>
    /// Identifies the <see cref="DownCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;
    /// <summary>
    /// The parameter has no cast and is declared nullable, so any object, including null, passes
    /// through unchanged.
    /// </summary>
    public object? DownCommandParameter
    {
        get { return GetValue(DownCommandParameterProperty); }
        set { SetValue(DownCommandParameterProperty, value); }
    }
    /// <summary>
    /// Same forwarding pattern as Down, with its own subscriber list on the handler and its own
    /// notification name.
    /// </summary>
    public event EventHandler<DownUpEventArgs> Up
    {
        add
        {
            this.GestureHandler.Up += value;
            this.OnPropertyChanged(nameof(Up));
        }
        remove
        {
            this.GestureHandler.Up -= value;
            this.OnPropertyChanged(nameof(Up));
        }
    }
    /// <summary>
    /// Identifies the <see cref="UpCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;
    /// <summary>
    /// Backed by GestureHandler.UpCommandProperty. Setting it here stores the value on this
    /// control, not on the handler object.
    /// </summary>
    public ICommand UpCommand
    {
        get { return (ICommand)GetValue(UpCommandProperty); }
        set { SetValue(UpCommandProperty, value); }
    }
    /// <summary>
    /// Identifies the <see cref="UpCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;
    /// <summary>
    /// Typed as object, so it can hold whatever a binding supplies; the command property is the one
    /// constrained to ICommand.
    /// </summary>
    public object? UpCommandParameter
    {
        get { return GetValue(UpCommandParameterProperty); }
        set { SetValue(UpCommandParameterProperty, value); }
    }
    #endregion
    #region Tap
    /// <summary>
    /// One of three tap events in this region. All three share TapEventArgs, so a single method
    /// with that signature can be attached to any of them.
    /// </summary>
    public event EventHandler<TapEventArgs> Tapping
    {
        add
        {
            // Subscribers go straight to the handler's Tapping list; this control keeps no copy of
            // its own.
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
    /// Identifies the <see cref="TappingCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;
    /// <summary>
    /// Getter and setter go through this control's bindable storage with the shared key, like every
    /// other command property here.
    /// </summary>
    public ICommand TappingCommand
    {
        get { return (ICommand)GetValue(TappingCommandProperty); }
        set { SetValue(TappingCommandProperty, value); }
    }
    /// <summary>
    /// Identifies the <see cref="TappingCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;
    public object? TappingCommandParameter
    {
        get { return GetValue(TappingCommandParameterProperty); }
        set { SetValue(TappingCommandParameterProperty, value); }
    }
    /// <summary>
    /// Forwarded the same way as Tapping, but kept as a separate list on the handler, so a
    /// subscriber to one does not receive the other.
    /// </summary>
    public event EventHandler<TapEventArgs> Tapped
    {
        add
        {
            this.GestureHandler.Tapped += value;
            this.OnPropertyChanged(nameof(Tapped));
        }
        remove
        {
            this.GestureHandler.Tapped -= value;
            this.OnPropertyChanged(nameof(Tapped));
        }
    }
    /// <summary>
    /// Identifies the <see cref="TappedCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;
    /// <summary>
    /// As with the other command properties, a null stored value is returned as null.
    /// </summary>
    public ICommand TappedCommand
    {
        get { return (ICommand)GetValue(TappedCommandProperty); }
        set { SetValue(TappedCommandProperty, value); }
    }
    /// <summary>
    /// Identifies the <see cref="TappedCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;
    public object? TappedCommandParameter
    {
        get { return GetValue(TappedCommandParameterProperty); }
        set { SetValue(TappedCommandParameterProperty, value); }
    }
    /// <summary>
    /// Third tap event. Its add and remove notify under the name DoubleTapped, so observers can
    /// tell it apart from the other two tap events.
    /// </summary>
    public event EventHandler<TapEventArgs> DoubleTapped
    {
        add
        {
            this.GestureHandler.DoubleTapped += value;
            this.OnPropertyChanged(nameof(DoubleTapped));
        }
        remove
        {
            this.GestureHandler.DoubleTapped -= value;
            this.OnPropertyChanged(nameof(DoubleTapped));
        }
    }
    /// <summary>
    /// Identifies the <see cref="DoubleTappedCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;
    /// <summary>
    /// Backed by the handler's DoubleTappedCommandProperty identifier, reused rather than
    /// registered again on this type.
    /// </summary>
    public ICommand DoubleTappedCommand
    {
        get { return (ICommand)GetValue(DoubleTappedCommandProperty); }
        set { SetValue(DoubleTappedCommandProperty, value); }
    }
    /// <summary>
    /// Identifies the <see cref="DoubleTappedCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;
    public object? DoubleTappedCommandParameter
    {
        get { return GetValue(DoubleTappedCommandParameterProperty); }
        set { SetValue(DoubleTappedCommandParameterProperty, value); }
    }
    #endregion
    #region LongPress
    /// <summary>
    /// First of two long-press events sharing LongPressEventArgs; both forward to same-named events
    /// on the handler.
    /// </summary>
    public event EventHandler<LongPressEventArgs> LongPressing
    {
        add
        {
            this.GestureHandler.LongPressing += value;
            this.OnPropertyChanged(nameof(LongPressing));
        }
        remove
        {
            this.GestureHandler.LongPressing -= value;
            this.OnPropertyChanged(nameof(LongPressing));
        }
    }
    /// <summary>
    /// Identifies the <see cref="LongPressingCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;
    /// <summary>
    /// Same shared-key storage; GetValue returns the value set on this control or the property's
    /// registered default.
    /// </summary>
    public ICommand LongPressingCommand
    {
        get { return (ICommand)GetValue(LongPressingCommandProperty); }
        set { SetValue(LongPressingCommandProperty, value); }
    }
    /// <summary>
    /// Identifies the <see cref="LongPressingCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;
    public object? LongPressingCommandParameter
    {
        get { return GetValue(LongPressingCommandParameterProperty); }
        set { SetValue(LongPressingCommandParameterProperty, value); }
    }
    /// <summary>
    /// Mirrors LongPressing, with a separate subscriber list and notification name.
    /// </summary>
    public event EventHandler<LongPressEventArgs> LongPressed
    {
        add
        {
            this.GestureHandler.LongPressed += value;
            this.OnPropertyChanged(nameof(LongPressed));
        }
        remove
        {
            this.GestureHandler.LongPressed -= value;
            this.OnPropertyChanged(nameof(LongPressed));
        }
    }
    /// <summary>
    /// Identifies the <see cref="LongPressedCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;
    /// <summary>
    /// Assigning null stores null, and the getter then returns null through the ICommand cast.
    /// </summary>
    public ICommand LongPressedCommand
    {
        get { return (ICommand)GetValue(LongPressedCommandProperty); }
        set { SetValue(LongPressedCommandProperty, value); }
    }
    /// <summary>
    /// Identifies the <see cref="LongPressedCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;
    public object? LongPressedCommandParameter
    {
        get { return GetValue(LongPressedCommandParameterProperty); }
        set { SetValue(LongPressedCommandParameterProperty, value); }
    }
    #endregion
    #region Pinch
    /// <summary>
    /// Pinch events carry PinchEventArgs. The two events differ only in which handler event they
    /// forward to and the name used in the notification.
    /// </summary>
    public event EventHandler<PinchEventArgs> Pinching
    {
        add
        {
            this.GestureHandler.Pinching += value;
            this.OnPropertyChanged(nameof(Pinching));
        }
        remove
        {
            this.GestureHandler.Pinching -= value;
            this.OnPropertyChanged(nameof(Pinching));
        }
    }
    /// <summary>
    /// Identifies the <see cref="PinchingCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;
    /// <summary>
    /// Backed by GestureHandler.PinchingCommandProperty. The static field above is read once, when
    /// this type is initialised.
    /// </summary>
    public ICommand PinchingCommand
    {
        get { return (ICommand)GetValue(PinchingCommandProperty); }
        set { SetValue(PinchingCommandProperty, value); }
    }
    /// <summary>
    /// Identifies the <see cref="PinchingCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;
    public object? PinchingCommandParameter
    {
        get { return GetValue(PinchingCommandParameterProperty); }
        set { SetValue(PinchingCommandParameterProperty, value); }
    }
    /// <summary>
    /// Forwarded like Pinching; each add or remove raises one notification named Pinched.
    /// </summary>
    public event EventHandler<PinchEventArgs> Pinched
    {
        add
        {
            this.GestureHandler.Pinched += value;
            this.OnPropertyChanged(nameof(Pinched));
        }
        remove
        {
            this.GestureHandler.Pinched -= value;
            this.OnPropertyChanged(nameof(Pinched));
        }
    }
    /// <summary>
    /// Identifies the <see cref="PinchedCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;
    /// <summary>
    /// Shared key, so a value bound here is visible to anything reading the same property
    /// identifier on this control.
    /// </summary>
    public ICommand PinchedCommand
    {
        get { return (ICommand)GetValue(PinchedCommandProperty); }
        set { SetValue(PinchedCommandProperty, value); }
    }
    /// <summary>
    /// Identifies the <see cref="PinchedCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;
    public object? PinchedCommandParameter
    {
        get { return GetValue(PinchedCommandParameterProperty); }
        set { SetValue(PinchedCommandParameterProperty, value); }
    }
    #endregion
    #region Pan
    /// <summary>
    /// Pan events use PanEventArgs and follow the same forward-then-notify order as every other
    /// event in the class.
    /// </summary>
    public event EventHandler<PanEventArgs> Panning
    {
        add
        {
            this.GestureHandler.Panning += value;
            this.OnPropertyChanged(nameof(Panning));
        }
        remove
        {
            this.GestureHandler.Panning -= value;
            this.OnPropertyChanged(nameof(Panning));
        }
    }
    /// <summary>
    /// Identifies the <see cref="PanningCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;
    /// <summary>
    /// Stored on this control under the handler's key, following the same pattern as the pinch and
    /// long-press commands.
    /// </summary>
    public ICommand PanningCommand
    {
        get { return (ICommand)GetValue(PanningCommandProperty); }
        set { SetValue(PanningCommandProperty, value); }
    }
    /// <summary>
    /// Identifies the <see cref="PanningCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;
    public object? PanningCommandParameter
    {
        get { return GetValue(PanningCommandParameterProperty); }
        set { SetValue(PanningCommandParameterProperty, value); }
    }
    /// <summary>
    /// Separate from Panning on the handler; subscribing to one does not attach to the other.
    /// </summary>
    public event EventHandler<PanEventArgs> Panned
    {
        add
        {
            this.GestureHandler.Panned += value;
            this.OnPropertyChanged(nameof(Panned));
        }
        remove
        {
            this.GestureHandler.Panned -= value;
            this.OnPropertyChanged(nameof(Panned));
        }
    }
    /// <summary>
    /// Identifies the <see cref="PannedCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;
    /// <summary>
    /// Getter casts to ICommand, so a null stored value comes back as null.
    /// </summary>
    public ICommand PannedCommand
    {
        get { return (ICommand)GetValue(PannedCommandProperty); }
        set { SetValue(PannedCommandProperty, value); }
    }
    /// <summary>
    /// Identifies the <see cref="PannedCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;
    public object? PannedCommandParameter
    {
        get { return GetValue(PannedCommandParameterProperty); }
        set { SetValue(PannedCommandParameterProperty, value); }
    }
    #endregion
    #region Swipe
    /// <summary>
    /// Swipe and ScrollWheel are the two regions here with only one event each. Swiped carries
    /// SwipeEventArgs and forwards like the rest.
    /// </summary>
    public event EventHandler<SwipeEventArgs> Swiped
    {
        add
        {
            this.GestureHandler.Swiped += value;
            this.OnPropertyChanged(nameof(Swiped));
        }
        remove
        {
            this.GestureHandler.Swiped -= value;
            this.OnPropertyChanged(nameof(Swiped));
        }
    }
    /// <summary>
    /// Identifies the <see cref="SwipedCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;
    /// <summary>
    /// Uses GestureHandler.SwipedCommandProperty as its identifier, so this control does not
    /// register a second copy.
    /// </summary>
    public ICommand SwipedCommand
    {
        get { return (ICommand)GetValue(SwipedCommandProperty); }
        set { SetValue(SwipedCommandProperty, value); }
    }
    /// <summary>
    /// Identifies the <see cref="SwipedCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;
    /// <summary>
    /// Untyped companion to SwipedCommand; stored and returned unchanged.
    /// </summary>
    public object? SwipedCommandParameter
    {
        get { return GetValue(SwipedCommandParameterProperty); }
        set { SetValue(SwipedCommandParameterProperty, value); }
    }
    #endregion
    #region Rotate

    /// <summary>
    /// Rotation events carry RotateEventArgs. As with pinch and pan, the region pairs an
    /// ongoing-sounding event with a finished-sounding one, each forwarded separately.
    /// </summary>
    public event EventHandler<RotateEventArgs> Rotating
    {
        add
        {
            this.GestureHandler.Rotating += value;
            this.OnPropertyChanged(nameof(Rotating));
        }
        remove
        {
            this.GestureHandler.Rotating -= value;
            this.OnPropertyChanged(nameof(Rotating));
        }
    }
    /// <summary>
    /// Identifies the <see cref="RotatingCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;
    /// <summary>
    /// Backed by the shared RotatingCommandProperty key and stored on this control.
    /// </summary>
    public ICommand RotatingCommand
    {
        get { return (ICommand)GetValue(RotatingCommandProperty); }
        set { SetValue(RotatingCommandProperty, value); }
    }
    /// <summary>
    /// Identifies the <see cref="RotatingCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;
    public object? RotatingCommandParameter
    {
        get { return GetValue(RotatingCommandParameterProperty); }
        set { SetValue(RotatingCommandParameterProperty, value); }
    }
    /// <summary>
    /// Same add and remove shape as Rotating, with the notification name Rotated.
    /// </summary>
    public event EventHandler<RotateEventArgs> Rotated
    {
        add
        {
            this.GestureHandler.Rotated += value;
            this.OnPropertyChanged(nameof(Rotated));
        }
        remove
        {
            this.GestureHandler.Rotated -= value;
            this.OnPropertyChanged(nameof(Rotated));
        }
    }
    /// <summary>
    /// Identifies the <see cref="RotatedCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;
    /// <summary>
    /// A null stored value is returned as null through the ICommand cast.
    /// </summary>
    public ICommand RotatedCommand
    {
        get { return (ICommand)GetValue(RotatedCommandProperty); }
        set { SetValue(RotatedCommandProperty, value); }
    }
    /// <summary>
    /// Identifies the <see cref="RotatedCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;
    public object? RotatedCommandParameter
    {
        get { return GetValue(RotatedCommandParameterProperty); }
        set { SetValue(RotatedCommandParameterProperty, value); }
    }
    #endregion

    #region Mouse

    /// <summary>
    /// Three mouse events share MouseEventArgs. Each forwards to the same-named event on the
    /// handler and notifies under its own name.
    /// </summary>
    public event EventHandler<MouseEventArgs> MouseEntered
    {
        add
        {
            this.GestureHandler.MouseEntered += value;
            this.OnPropertyChanged(nameof(MouseEntered));
        }
        remove
        {
            this.GestureHandler.MouseEntered -= value;
            this.OnPropertyChanged(nameof(MouseEntered));
        }
    }
    /// <summary>
    /// Identifies the <see cref="MouseEnteredCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;
    /// <summary>
    /// Stored through this control's bindable storage under the handler's
    /// MouseEnteredCommandProperty key.
    /// </summary>
    public ICommand MouseEnteredCommand
    {
        get { return (ICommand)GetValue(MouseEnteredCommandProperty); }
        set { SetValue(MouseEnteredCommandProperty, value); }
    }
    /// <summary>
    /// Identifies the <see cref="MouseEnteredCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;
    public object? MouseEnteredCommandParameter
    {
        get { return GetValue(MouseEnteredCommandParameterProperty); }
        set { SetValue(MouseEnteredCommandParameterProperty, value); }
    }
    /// <summary>
    /// Forwarded like MouseEntered. Reading GestureHandler here creates the handler if no earlier
    /// subscription has done so.
    /// </summary>
    public event EventHandler<MouseEventArgs> MouseMoved
    {
        add
        {
            this.GestureHandler.MouseMoved += value;
            this.OnPropertyChanged(nameof(MouseMoved));
        }
        remove
        {
            this.GestureHandler.MouseMoved -= value;
            this.OnPropertyChanged(nameof(MouseMoved));
        }
    }
    /// <summary>
    /// Identifies the <see cref="MouseMovedCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;
    /// <summary>
    /// Same cast behaviour as the other command properties: null in, null out.
    /// </summary>
    public ICommand MouseMovedCommand
    {
        get { return (ICommand)GetValue(MouseMovedCommandProperty); }
        set { SetValue(MouseMovedCommandProperty, value); }
    }
    /// <summary>
    /// Identifies the <see cref="MouseMovedCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;
    public object? MouseMovedCommandParameter
    {
        get { return GetValue(MouseMovedCommandParameterProperty); }
        set { SetValue(MouseMovedCommandParameterProperty, value); }
    }
    /// <summary>
    /// Last mouse event. Removal forwards to the handler before notifying, matching every other
    /// remove accessor.
    /// </summary>
    public event EventHandler<MouseEventArgs> MouseExited
    {
        add
        {
            this.GestureHandler.MouseExited += value;
            this.OnPropertyChanged(nameof(MouseExited));
        }
        remove
        {
            this.GestureHandler.MouseExited -= value;
            this.OnPropertyChanged(nameof(MouseExited));
        }
    }
    /// <summary>
    /// Identifies the <see cref="MouseExitedCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;
    /// <summary>
    /// Backed by the shared MouseExitedCommandProperty identifier.
    /// </summary>
    public ICommand MouseExitedCommand
    {
        get { return (ICommand)GetValue(MouseExitedCommandProperty); }
        set { SetValue(MouseExitedCommandProperty, value); }
    }
    /// <summary>
    /// Identifies the <see cref="MouseExitedCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;
    public object? MouseExitedCommandParameter
    {
        get { return GetValue(MouseExitedCommandParameterProperty); }
        set { SetValue(MouseExitedCommandParameterProperty, value); }
    }
    #endregion

    #region ScrollWheel

    /// <summary>
    /// Only member of the scroll-wheel group. It uses ScrollWheelEventArgs and the same
    /// forward-then-notify add and remove pair as every event above.
    /// </summary>
    public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
    {
        add
        {
            this.GestureHandler.ScrollWheelChanged += value;
            this.OnPropertyChanged(nameof(ScrollWheelChanged));
        }
        remove
        {
            this.GestureHandler.ScrollWheelChanged -= value;
            this.OnPropertyChanged(nameof(ScrollWheelChanged));
        }
    }
    /// <summary>
    /// Identifies the <see cref="ScrollWheelChangedCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;
    /// <summary>
    /// Shared-key command property like the rest; the value lives on this control and is read back
    /// through GetValue.
    /// </summary>
    public ICommand ScrollWheelChangedCommand
    {
        get { return (ICommand)GetValue(ScrollWheelChangedCommandProperty); }
        set { SetValue(ScrollWheelChangedCommandProperty, value); }
    }
    /// <summary>
    /// Identifies the <see cref="ScrollWheelChangedCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;
    /// <summary>
    /// Nullable object parameter, passed through without conversion like every other parameter
    /// property in the class.
    /// </summary>
    public object? ScrollWheelChangedCommandParameter
    {
        get { return GetValue(ScrollWheelChangedCommandParameterProperty); }
        set { SetValue(ScrollWheelChangedCommandParameterProperty, value); }
    }
    #endregion
}
