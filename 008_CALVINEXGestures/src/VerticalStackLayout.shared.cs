using System.Windows.Input;
using Microsoft.Maui.Graphics;

namespace CALVINEX.Gestures;

/// <summary>
/// A vertical stack layout that supports gesture handling.
/// This layout extends <see cref="Microsoft.Maui.Controls.VerticalStackLayout"/> and implements <see cref="IGestureAwareControl"/> to provide gesture handling capabilities.
/// </summary>
public class VerticalStackLayout : Microsoft.Maui.Controls.VerticalStackLayout, IGestureAwareControl
{
    #region Private fields

    /// <summary>
    /// Stays null until the GestureHandler property is first read, so a layout that never has a
    /// gesture event subscribed does not allocate a handler.
    /// </summary>
    private GestureHandler? gestureHandler;

    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="VerticalStackLayout"/> class.
    /// </summary>
    public VerticalStackLayout()
    {
        // Register loaded and unloaded event handlers
        Loaded += LoadedHelper.Element_Loaded;
        // Both handlers are static methods on LoadedHelper, so subscribing captures no instance
        // state beyond the sender passed in with each event. They are attached once per instance
        // in the constructor and never detached here.
        Unloaded += LoadedHelper.Element_Unloaded;
    }

    #endregion

    #region Gesture handling methods

    /// <summary>
    /// Gets the gesture handler used to manage various gestures for this vertical stack layout.
    /// </summary>
    public GestureHandler GestureHandler
    {
        // Creates the handler on first access and reuses it afterwards, so every event accessor
        // below works on the same instance. Because this getter is not synchronized, first access
        // from two threads at once could create two handlers, and one of them would be discarded
        // along with its subscriptions. The command and parameter properties below name static
        // members through the same identifier. In C# that resolves to the GestureHandler type
        // rather than this property, so reading or setting a command never creates the handler.
        // Only adding or removing an event handler does.
        get => gestureHandler ??= new GestureHandler(this);
    }

    #region Down - Up

    /// <summary>
    /// Occurs when a pointer is pressed down on this vertical stack layout.
    /// </summary>
    public event EventHandler<DownUpEventArgs> Down
    {
        // The handler is subscribed before OnPropertyChanged runs, so anything reacting to the
        // notification already sees the new subscription. With no argument, OnPropertyChanged
        // takes the caller member name, which inside an event accessor is the event name, here
        // "Down". The same notification is raised on add and on remove, so listeners are told when
        // a handler is attached and also when it is detached. Removing a delegate that was never
        // added changes nothing on the handler but still raises the notification.
        add { GestureHandler.Down += value; OnPropertyChanged(); }
        // Removing a handler still calls the GestureHandler getter, so a remove on a layout that
        // never had a subscription creates the handler first.
        remove { GestureHandler.Down -= value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Identifies the <see cref="DownCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;
    /// <summary> 
    /// Gets or sets the command to execute when a pointer is pressed down on this vertical stack layout.
    /// </summary>
    public ICommand DownCommand
    {
        // The value is read through the handler's static BindableProperty, which is the same
        // object exposed as DownCommandProperty above. Bindings set through either name therefore
        // hit one stored value. The cast throws if something other than an ICommand, or null, was
        // stored under this property.
        get => (ICommand)GetValue(GestureHandler.DownCommandProperty);
        // Setting a value raises the usual bindable property change notification. No gesture
        // handler is created by this call.
        set => SetValue(GestureHandler.DownCommandProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="DownCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the command when a pointer is pressed down on this vertical stack layout.
    /// </summary>
    public object DownCommandParameter
    {
        // The parameter is returned as stored and may be any object, including null. It is kept
        // separately from the command, so it can be set before or after DownCommand without either
        // value affecting the other.
        get => GetValue(GestureHandler.DownCommandParameterProperty);
        set => SetValue(GestureHandler.DownCommandParameterProperty, value);
    }

    /// <summary>
    /// Occurs when a pointer is pressed up on this vertical stack layout.
    /// </summary>
    public event EventHandler<DownUpEventArgs> Up
    {
        // Follows the same pattern as Down: the handler is subscribed first and then a change is
        // announced under the name "Up". The first add creates the gesture handler.
        add { GestureHandler.Up += value; OnPropertyChanged(); }
        remove { GestureHandler.Up -= value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Identifies the <see cref="UpCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;
    /// <summary> 
    /// Gets or sets the command to execute when a pointer is pressed up on this vertical stack layout.
    /// </summary>
    public ICommand UpCommand
    {
        // This shares its storage with UpCommandProperty, since both refer to the handler's static
        // property.
        get => (ICommand)GetValue(GestureHandler.UpCommandProperty);
        set => SetValue(GestureHandler.UpCommandProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="UpCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the command when a pointer is pressed up on this vertical stack layout.
    /// </summary>
    public object UpCommandParameter
    {
        // Any object may be stored here. It is read through the same property object as
        // UpCommandParameterProperty.
        get => GetValue(GestureHandler.UpCommandParameterProperty);
        set => SetValue(GestureHandler.UpCommandParameterProperty, value);
    }

    #endregion

    #region Tapping - Tapped - DoubleTapped

    /// <summary>
    /// Occurs when a tap is in progress on this vertical stack layout.
    /// </summary>
    public event EventHandler<TapEventArgs> Tapping
    {
        // "Tapping" is raised as the property name after the subscription changes. The first
        // subscription allocates the gesture handler.
        add { GestureHandler.Tapping += value; OnPropertyChanged(); }
        remove { GestureHandler.Tapping -= value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Identifies the <see cref="TappingCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;
    /// <summary> 
    /// Gets or sets the command to execute when a tap is in progress on this vertical stack layout.
    /// </summary>
    public ICommand TappingCommand
    {
        // The cast throws if the stored value is not an ICommand. It shares storage with
        // TappingCommandProperty.
        get => (ICommand)GetValue(GestureHandler.TappingCommandProperty);
        set => SetValue(GestureHandler.TappingCommandProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="TappingCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the command when a tap is in progress on this vertical stack layout.
    /// </summary>
    public object TappingCommandParameter
    {
        get => GetValue(GestureHandler.TappingCommandParameterProperty);
        set => SetValue(GestureHandler.TappingCommandParameterProperty, value);
    }

    /// <summary>
    /// Occurs when a tap has completed on this vertical stack layout.
    /// </summary>
    public event EventHandler<TapEventArgs> Tapped
    {
        // Subscribing goes to the shared gesture handler, and then a change is announced as
        // "Tapped".
        add { GestureHandler.Tapped += value; OnPropertyChanged(); }
        remove { GestureHandler.Tapped -= value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Identifies the <see cref="TappedCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;
    /// <summary> 
    /// Gets or sets the command to execute when a tap has completed on this vertical stack layout.
    /// </summary>
    public ICommand TappedCommand
    {
        // This refers to the same BindableProperty object as TappedCommandProperty, so a binding
        // through either name sets this value.
        get => (ICommand)GetValue(GestureHandler.TappedCommandProperty);
        set => SetValue(GestureHandler.TappedCommandProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="TappedCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the command when a tap has completed on this vertical stack layout.
    /// </summary>
    public object TappedCommandParameter
    {
        get => GetValue(GestureHandler.TappedCommandParameterProperty);
        set => SetValue(GestureHandler.TappedCommandParameterProperty, value);
    }

    /// <summary>
    /// Occurs when a double Tap has completed on this vertical stack layout.
    /// </summary>
    public event EventHandler<TapEventArgs> DoubleTapped
    {
        // The gesture handler is subscribed before the change is announced as "DoubleTapped".
        // Removing a handler also raises the notification.
        add { GestureHandler.DoubleTapped += value; OnPropertyChanged(); }
        remove { GestureHandler.DoubleTapped -= value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Identifies the <see cref="DoubleTappedCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;
    /// <summary> 
    /// Gets or sets the command to execute when a double Tap has completed on this vertical stack layout.
    /// </summary>
    public ICommand DoubleTappedCommand
    {
        // This shares storage with DoubleTappedCommandProperty. Reading or writing it does not
        // create the gesture handler.
        get => (ICommand)GetValue(GestureHandler.DoubleTappedCommandProperty);
        set => SetValue(GestureHandler.DoubleTappedCommandProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="DoubleTappedCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the command when a double Tap has completed on this vertical stack layout.
    /// </summary>
    public object DoubleTappedCommandParameter
    {
        get => GetValue(GestureHandler.DoubleTappedCommandParameterProperty);
        set => SetValue(GestureHandler.DoubleTappedCommandParameterProperty, value);
    }

    #endregion

    #region LongPressing - LongPressed

    /// <summary>
    /// Occurs when a long press is in progress on this vertical stack layout.
    /// </summary>
    public event EventHandler<LongPressEventArgs> LongPressing
    {
        // The gesture handler is subscribed before "LongPressing" is announced. This accessor
        // creates the handler if none exists yet.
        add { GestureHandler.LongPressing += value; OnPropertyChanged(); }
        remove { GestureHandler.LongPressing -= value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Identifies the <see cref="LongPressingCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;
    /// <summary> 
    /// Gets or sets the command to execute when a long press is in progress on this vertical stack layout.
    /// </summary>
    public ICommand LongPressingCommand
    {
        // The cast throws if the stored value is not an ICommand. The value is shared with
        // LongPressingCommandProperty.
        get => (ICommand)GetValue(GestureHandler.LongPressingCommandProperty);
        set => SetValue(GestureHandler.LongPressingCommandProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="LongPressingCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the command when a long press is in progress on this vertical stack layout.
    /// </summary>
    public object LongPressingCommandParameter
    {
        get => GetValue(GestureHandler.LongPressingCommandParameterProperty);
        set => SetValue(GestureHandler.LongPressingCommandParameterProperty, value);
    }

    /// <summary>
    /// Occurs when a long press has completed on this vertical stack layout.
    /// </summary>
    public event EventHandler<LongPressEventArgs> LongPressed
    {
        // Follows the same add-then-notify order, and the change is announced as "LongPressed".
        add { GestureHandler.LongPressed += value; OnPropertyChanged(); }
        remove { GestureHandler.LongPressed -= value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Identifies the <see cref="LongPressedCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;
    /// <summary> 
    /// Gets or sets the command to execute when a long press has completed on this vertical stack layout.
    /// </summary>
    public ICommand LongPressedCommand
    {
        // This is stored under the handler's static LongPressedCommandProperty, which is the same
        // object exposed by this class.
        get => (ICommand)GetValue(GestureHandler.LongPressedCommandProperty);
        set => SetValue(GestureHandler.LongPressedCommandProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="LongPressedCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the command when a long press has completed on this vertical stack layout.
    /// </summary>
    public object LongPressedCommandParameter
    {
        get => GetValue(GestureHandler.LongPressedCommandParameterProperty);
        set => SetValue(GestureHandler.LongPressedCommandParameterProperty, value);
    }

    #endregion

    #region Pinching - Pinched

    /// <summary>
    /// Occurs when a pinch is in progress on this vertical stack layout.
    /// </summary>
    public event EventHandler<PinchEventArgs> Pinching
    {
        // "Pinching" is announced after the subscription changes, on both add and remove.
        add { GestureHandler.Pinching += value; OnPropertyChanged(); }
        remove { GestureHandler.Pinching -= value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Identifies the <see cref="PinchingCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;
    /// <summary> 
    /// Gets or sets the command to execute when a pinch is in progress on this vertical stack layout.
    /// </summary>
    public ICommand PinchingCommand
    {
        // The value is shared with PinchingCommandProperty. Setting it does not allocate the
        // gesture handler.
        get => (ICommand)GetValue(GestureHandler.PinchingCommandProperty);
        set => SetValue(GestureHandler.PinchingCommandProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="PinchingCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the command when a pinch is in progress on this vertical stack layout.
    /// </summary>
    public object PinchingCommandParameter
    {
        get => GetValue(GestureHandler.PinchingCommandParameterProperty);
        set => SetValue(GestureHandler.PinchingCommandParameterProperty, value);
    }

    /// <summary>
    /// Occurs when a pinch has completed on this vertical stack layout.
    /// </summary>
    public event EventHandler<PinchEventArgs> Pinched
    {
        // The subscription goes to the lazily created gesture handler and is then announced as
        // "Pinched".
        add { GestureHandler.Pinched += value; OnPropertyChanged(); }
        remove { GestureHandler.Pinched -= value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Identifies the <see cref="PinchedCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;
    /// <summary> 
    /// Gets or sets the command to execute when a pinch has completed on this vertical stack layout.
    /// </summary>
    public ICommand PinchedCommand
    {
        // The cast throws if the stored value is not an ICommand. This shares storage with
        // PinchedCommandProperty.
        get => (ICommand)GetValue(GestureHandler.PinchedCommandProperty);
        set => SetValue(GestureHandler.PinchedCommandProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="PinchedCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the command when a pinch has completed on this vertical stack layout.
    /// </summary>
    public object PinchedCommandParameter
    {
        get => GetValue(GestureHandler.PinchedCommandParameterProperty);
        set => SetValue(GestureHandler.PinchedCommandParameterProperty, value);
    }

    #endregion

    #region Panning - Panned

    /// <summary>
    /// Occurs when a pan is in progress on this vertical stack layout.
    /// </summary>
    public event EventHandler<PanEventArgs> Panning
    {
        // "Panning" is announced after the gesture handler's subscription changes.
        add { GestureHandler.Panning += value; OnPropertyChanged(); }
        remove { GestureHandler.Panning -= value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Identifies the <see cref="PanningCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;
    /// <summary> 
    /// Gets or sets the command to execute when a pan is in progress on this vertical stack layout.
    /// </summary>
    public ICommand PanningCommand
    {
        // This refers to the same property object as PanningCommandProperty, so both names bind to
        // one value.
        get => (ICommand)GetValue(GestureHandler.PanningCommandProperty);
        set => SetValue(GestureHandler.PanningCommandProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="PanningCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the command when a pan is in progress on this vertical stack layout.
    /// </summary>
    public object PanningCommandParameter
    {
        get => GetValue(GestureHandler.PanningCommandParameterProperty);
        set => SetValue(GestureHandler.PanningCommandParameterProperty, value);
    }

    /// <summary>
    /// Occurs when a pan has completed on this vertical stack layout.
    /// </summary>
    public event EventHandler<PanEventArgs> Panned
    {
        // Follows the add-then-notify order, with the change announced as "Panned".
        add { GestureHandler.Panned += value; OnPropertyChanged(); }
        remove { GestureHandler.Panned -= value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Identifies the <see cref="PannedCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;
    /// <summary> 
    /// Gets or sets the command to execute when a pan has completed on this vertical stack layout.
    /// </summary>
    public ICommand PannedCommand
    {
        // The value is shared with PannedCommandProperty. Reading it does not create the gesture
        // handler.
        get => (ICommand)GetValue(GestureHandler.PannedCommandProperty);
        set => SetValue(GestureHandler.PannedCommandProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="PannedCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the command when a pan has completed on this vertical stack layout.
    /// </summary>
    public object PannedCommandParameter
    {
        get => GetValue(GestureHandler.PannedCommandParameterProperty);
        set => SetValue(GestureHandler.PannedCommandParameterProperty, value);
    }

    #endregion

    #region Swiped

    /// <summary>
    /// Occurs when a swipe has completed on this vertical stack layout.
    /// </summary>
    public event EventHandler<SwipeEventArgs> Swiped
    {
        // Swipe has only a completed event and no in-progress counterpart. The change is announced
        // as "Swiped" after subscribing.
        add { GestureHandler.Swiped += value; OnPropertyChanged(); }
        remove { GestureHandler.Swiped -= value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Identifies the <see cref="SwipedCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;
    /// <summary> 
    /// Gets or sets the command to execute when a swipe has completed on this vertical stack layout.
    /// </summary>
    public ICommand SwipedCommand
    {
        // The cast throws if the stored value is not an ICommand. This shares storage with
        // SwipedCommandProperty.
        get => (ICommand)GetValue(GestureHandler.SwipedCommandProperty);
        set => SetValue(GestureHandler.SwipedCommandProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="SwipedCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the command when a swipe has completed on this vertical stack layout.
    /// </summary>
    public object SwipedCommandParameter
    {
        get => GetValue(GestureHandler.SwipedCommandParameterProperty);
        set => SetValue(GestureHandler.SwipedCommandParameterProperty, value);
    }

    #endregion

    #region Rotating - Rotated

    /// <summary>
    /// Occurs when a rotation is in progress on this vertical stack layout.
    /// </summary>
    public event EventHandler<RotateEventArgs> Rotating
    {
        // "Rotating" is announced after the gesture handler's subscription changes. The first add
        // creates the handler.
        add { GestureHandler.Rotating += value; OnPropertyChanged(); }
        remove { GestureHandler.Rotating -= value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Identifies the <see cref="RotatingCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;
    /// <summary> 
    /// Gets or sets the command to execute when a rotation is in progress on this vertical stack layout.
    /// </summary>
    public ICommand RotatingCommand
    {
        // This is backed by the handler's static RotatingCommandProperty, which is the same object
        // as this class's field.
        get => (ICommand)GetValue(GestureHandler.RotatingCommandProperty);
        set => SetValue(GestureHandler.RotatingCommandProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="RotatingCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the command when a rotation is in progress on this vertical stack layout.
    /// </summary>
    public object RotatingCommandParameter
    {
        get => GetValue(GestureHandler.RotatingCommandParameterProperty);
        set => SetValue(GestureHandler.RotatingCommandParameterProperty, value);
    }

    /// <summary>
    /// Occurs when a rotation has completed on this vertical stack layout.
    /// </summary>
    public event EventHandler<RotateEventArgs> Rotated
    {
        // Follows the add-then-notify order, with the change announced as "Rotated".
        add { GestureHandler.Rotated += value; OnPropertyChanged(); }
        remove { GestureHandler.Rotated -= value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Identifies the <see cref="RotatedCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;
    /// <summary> 
    /// Gets or sets the command to execute when a rotation has completed on this vertical stack layout.
    /// </summary>
    public ICommand RotatedCommand
    {
        // The value is shared with RotatedCommandProperty. Setting it does not allocate the
        // gesture handler.
        get => (ICommand)GetValue(GestureHandler.RotatedCommandProperty);
        set => SetValue(GestureHandler.RotatedCommandProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="RotatedCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the command when a rotation has completed on this vertical stack layout.
    /// </summary>
    public object RotatedCommandParameter
    {
        get => GetValue(GestureHandler.RotatedCommandParameterProperty);
        set => SetValue(GestureHandler.RotatedCommandParameterProperty, value);
    }

    #endregion

    #region MouseEntered - MouseMoved - MouseExited

    /// <summary>
    /// Occurs when a mouse cursor enters the bounds of this vertical stack layout.
    /// </summary>
    public event EventHandler<MouseEventArgs> MouseEntered
    {
        // "MouseEntered" is announced after subscribing. Removing a handler also notifies.
        add { GestureHandler.MouseEntered += value; OnPropertyChanged(); }
        remove { GestureHandler.MouseEntered -= value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Identifies the <see cref="MouseEnteredCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;
    /// <summary> 
    /// Gets or sets the command to execute when a mouse cursor enters the bounds of this vertical stack layout.
    /// </summary>
    public ICommand MouseEnteredCommand
    {
        // The cast throws if the stored value is not an ICommand. This shares storage with
        // MouseEnteredCommandProperty.
        get => (ICommand)GetValue(GestureHandler.MouseEnteredCommandProperty);
        set => SetValue(GestureHandler.MouseEnteredCommandProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="MouseEnteredCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the command when a mouse cursor enters the bounds of this vertical stack layout.
    /// </summary>
    public object MouseEnteredCommandParameter
    {
        get => GetValue(GestureHandler.MouseEnteredCommandParameterProperty);
        set => SetValue(GestureHandler.MouseEnteredCommandParameterProperty, value);
    }

    /// <summary>
    /// Occurs when a mouse cursor moves inside the bounds of this vertical stack layout.
    /// </summary>
    public event EventHandler<MouseEventArgs> MouseMoved
    {
        // Each add and each remove raises a "MouseMoved" change notification in addition to
        // changing the handler's subscription.
        add { GestureHandler.MouseMoved += value; OnPropertyChanged(); }
        remove { GestureHandler.MouseMoved -= value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Identifies the <see cref="MouseMovedCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;
    /// <summary> 
    /// Gets or sets the command to execute when a mouse cursor moves inside the bounds of this vertical stack layout.
    /// </summary>
    public ICommand MouseMovedCommand
    {
        // This refers to the same property object as MouseMovedCommandProperty.
        get => (ICommand)GetValue(GestureHandler.MouseMovedCommandProperty);
        set => SetValue(GestureHandler.MouseMovedCommandProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="MouseMovedCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the command when a mouse cursor moves inside the bounds of this vertical stack layout.
    /// </summary>
    public object MouseMovedCommandParameter
    {
        get => GetValue(GestureHandler.MouseMovedCommandParameterProperty);
        set => SetValue(GestureHandler.MouseMovedCommandParameterProperty, value);
    }

    /// <summary>
    /// Occurs when a mouse cursor exits the bounds of this vertical stack layout.
    /// </summary>
    public event EventHandler<MouseEventArgs> MouseExited
    {
        // The subscription goes to the shared gesture handler and is then announced as
        // "MouseExited".
        add { GestureHandler.MouseExited += value; OnPropertyChanged(); }
        remove { GestureHandler.MouseExited -= value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Identifies the <see cref="MouseExitedCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;
    /// <summary> 
    /// Gets or sets the command to execute when a mouse cursor exits the bounds of this vertical stack layout.
    /// </summary>
    public ICommand MouseExitedCommand
    {
        // The value is shared with MouseExitedCommandProperty. Reading it does not create the
        // gesture handler.
        get => (ICommand)GetValue(GestureHandler.MouseExitedCommandProperty);
        set => SetValue(GestureHandler.MouseExitedCommandProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="MouseExitedCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the command when a mouse cursor exits the bounds of this vertical stack layout.
    /// </summary>
    public object MouseExitedCommandParameter
    {
        get => GetValue(GestureHandler.MouseExitedCommandParameterProperty);
        set => SetValue(GestureHandler.MouseExitedCommandParameterProperty, value);
    }

    #endregion

    #region ScrollWheelChanged

    /// <summary>
    /// Occurs when a mouse wheel changed on this vertical stack layout.
    /// </summary>
    public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
    {
        // "ScrollWheelChanged" is announced after the subscription changes. The first add creates
        // the gesture handler.
        add { GestureHandler.ScrollWheelChanged += value; OnPropertyChanged(); }
        remove { GestureHandler.ScrollWheelChanged -= value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Identifies the <see cref="ScrollWheelChangedCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;
    /// <summary> 
    /// Gets or sets the command to execute when a mouse wheel changed on this vertical stack layout.
    /// </summary>
    public ICommand ScrollWheelChangedCommand
    {
        // The cast throws if the stored value is not an ICommand. This shares storage with
        // ScrollWheelChangedCommandProperty.
        get => (ICommand)GetValue(GestureHandler.ScrollWheelChangedCommandProperty);
        set => SetValue(GestureHandler.ScrollWheelChangedCommandProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="ScrollWheelChangedCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;

    /// <summary>
    /// Gets or sets the parameter to pass to the command when a mouse wheel changed on this vertical stack layout.
    /// </summary>
    public object ScrollWheelChangedCommandParameter
    {
        // Any object, including null, may be stored here. It is read through the same property
        // object as ScrollWheelChangedCommandParameterProperty.
        get => GetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty);
        set => SetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty, value);
    }

    #endregion

    #endregion

}
