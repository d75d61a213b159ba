/*
 * Extends the MAUI date picker with eighteen gesture and pointer notifications (press down and up,
 * taps, long presses, pinches, pans, swipes, rotations, mouse enter, move and exit, and scroll
 * wheel) by forwarding them all to one GestureHandler built for this control. Every gesture uses
 * the same shape: a custom event whose add and remove accessors pass the subscriber to the
 * matching GestureHandler event and then raise PropertyChanged under the event's name. Each
 * gesture also has a Command and a CommandParameter property, stored on the picker through
 * bindable keys that GestureHandler defines statically. The handler instance is created lazily,
 * the first time the GestureHandler property is read, and every event accessor reads it.
 */
using System.Windows.Input;

namespace CALVINEX.Gestures;

public class DatePicker : Microsoft.Maui.Controls.DatePicker, IGestureAwareControl
{
    public DatePicker() : base()
    {
        // Both subscriptions point at static methods, so the picker reaches them only as the
        // sender argument. They are attached once per picker in the constructor, before any caller
        // can subscribe to a gesture, and nothing in this class detaches them.
        Loaded += LoadedHelper.Element_Loaded;
        Unloaded += LoadedHelper.Element_Unloaded;
    }

    /// <summary>
    /// Backing field for the lazily created handler; it stays null until the GestureHandler
    /// property is first read.
    /// </summary>
    private GestureHandler gestureHandler;
    /// <summary>
    /// Builds the handler on the first read, passing this picker to it, and returns the stored
    /// instance on every later read. Because every add and remove accessor below goes through here,
    /// even removing a delegate from a fresh picker creates the handler.
    /// </summary>
    public GestureHandler GestureHandler => gestureHandler ?? (gestureHandler = new GestureHandler(this));

    // Down
    public event EventHandler<DownUpEventArgs> Down
    {
        // Worked path: picker.Down += h reads GestureHandler, which creates the handler on first
        // use. It then attaches h to the handler's Down event and raises PropertyChanged with the
        // name "Down". The picker keeps no delegate list of its own; the subscriptions live on the
        // handler.
        add
        {
            GestureHandler.Down += value;
            // Raised after the subscription change, so an observer reacting to it sees the updated
            // state. It fires unconditionally, whether or not the add actually changed anything.
            OnPropertyChanged(nameof(Down));
        }
        remove
        {
            // Removal targets the same handler instance, so a delegate has to be removed from the
            // picker it was added to. The notification below still fires if the delegate was never
            // attached.
            GestureHandler.Down -= value;
            OnPropertyChanged(nameof(Down));
        }
    }

    /// <summary>
    /// Republishes the handler's static property objects instead of creating new ones, so the
    /// picker and the handler use the same key. In a static initializer the name GestureHandler
    /// resolves to the type rather than the same-named instance property, so this line does not
    /// create a handler.
    /// </summary>
    public static readonly BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;
    public static readonly BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;

    /// <summary>
    /// Stored in the picker's own value store through GetValue and SetValue, so it can be bound or
    /// styled like any bindable property. The getter's cast throws if the stored value is not null
    /// and not an ICommand.
    /// </summary>
    public ICommand DownCommand
    {
        get => (ICommand)GetValue(GestureHandler.DownCommandProperty);
        set => SetValue(GestureHandler.DownCommandProperty, value);
    }

    /// <summary>
    /// Typed as object with no cast, so any value, including null, passes through unchanged. It is
    /// kept apart from the command so the two can be bound independently.
    /// </summary>
    public object DownCommandParameter
    {
        get => GetValue(GestureHandler.DownCommandParameterProperty);
        set => SetValue(GestureHandler.DownCommandParameterProperty, value);
    }

    // Up
    public event EventHandler<DownUpEventArgs> Up
    {
        add
        {
            // Up takes the same DownUpEventArgs type as Down, so one method with that signature
            // can be attached to both events.
            GestureHandler.Up += value;
            OnPropertyChanged(nameof(Up));
        }
        remove
        {
            GestureHandler.Up -= value;
            OnPropertyChanged(nameof(Up));
        }
    }

    /// <summary>
    /// The field names end in "Property" after the public property name (UpCommand and
    /// UpCommandProperty). That is the pattern XAML uses to find the bindable key behind an
    /// attribute such as UpCommand="{Binding ...}".
    /// </summary>
    public static readonly BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;
    public static readonly BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;

    public ICommand UpCommand
    {
        // As with every Command property in this class, reading or writing it touches only the
        // picker's value store. The key is reached through the type, so this accessor never
        // triggers creation of the lazy handler.
        get => (ICommand)GetValue(GestureHandler.UpCommandProperty);
        set => SetValue(GestureHandler.UpCommandProperty, value);
    }

    public object UpCommandParameter
    {
        get => GetValue(GestureHandler.UpCommandParameterProperty);
        set => SetValue(GestureHandler.UpCommandParameterProperty, value);
    }

    // Tapping
    public event EventHandler<TapEventArgs> Tapping
    {
        add
        {
            // Tapping, Tapped and DoubleTapped all use TapEventArgs, but each forwards to its own
            // handler event. Subscribing to one does not subscribe to the others.
            GestureHandler.Tapping += value;
            OnPropertyChanged(nameof(Tapping));
        }
        remove
        {
            GestureHandler.Tapping -= value;
            OnPropertyChanged(nameof(Tapping));
        }
    }

    public static readonly BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;
    public static readonly BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;

    /// <summary>
    /// Setting or binding TappingCommand leaves TappingCommandParameter untouched, so the parameter
    /// keeps whatever value it already held, null if it was never set.
    /// </summary>
    public ICommand TappingCommand
    {
        get => (ICommand)GetValue(GestureHandler.TappingCommandProperty);
        set => SetValue(GestureHandler.TappingCommandProperty, value);
    }

    public object TappingCommandParameter
    {
        get => GetValue(GestureHandler.TappingCommandParameterProperty);
        set => SetValue(GestureHandler.TappingCommandParameterProperty, value);
    }

    // Tapped
    public event EventHandler<TapEventArgs> Tapped
    {
        add
        {
            // Goes to the handler's Tapped event, not Tapping. A delegate attached here can only
            // be detached through this event's remove accessor.
            GestureHandler.Tapped += value;
            OnPropertyChanged(nameof(Tapped));
        }
        remove
        {
            GestureHandler.Tapped -= value;
            OnPropertyChanged(nameof(Tapped));
        }
    }

    public static readonly BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;
    public static readonly BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;

    public ICommand TappedCommand
    {
        get => (ICommand)GetValue(GestureHandler.TappedCommandProperty);
        set => SetValue(GestureHandler.TappedCommandProperty, value);
    }

    public object TappedCommandParameter
    {
        get => GetValue(GestureHandler.TappedCommandParameterProperty);
        set => SetValue(GestureHandler.TappedCommandParameterProperty, value);
    }

    // DoubleTapped
    public event EventHandler<TapEventArgs> DoubleTapped
    {
        add
        {
            GestureHandler.DoubleTapped += value;
            OnPropertyChanged(nameof(DoubleTapped));
        }
        remove
        {
            GestureHandler.DoubleTapped -= value;
            OnPropertyChanged(nameof(DoubleTapped));
        }
    }

    public static readonly BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;
    public static readonly BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;

    /// <summary>
    /// DoubleTappedCommand has its own key, separate from the single-tap commands, so binding it
    /// does not change TappedCommand or TappingCommand.
    /// </summary>
    public ICommand DoubleTappedCommand
    {
        get => (ICommand)GetValue(GestureHandler.DoubleTappedCommandProperty);
        set => SetValue(GestureHandler.DoubleTappedCommandProperty, value);
    }

    public object DoubleTappedCommandParameter
    {
        get => GetValue(GestureHandler.DoubleTappedCommandParameterProperty);
        set => SetValue(GestureHandler.DoubleTappedCommandParameterProperty, value);
    }

    // LongPressing
    public event EventHandler<LongPressEventArgs> LongPressing
    {
        add
        {
            // LongPressing and LongPressed share LongPressEventArgs. The same in-progress and
            // finished naming pair appears again for pinch, pan and rotate.
            GestureHandler.LongPressing += value;
            OnPropertyChanged(nameof(LongPressing));
        }
        remove
        {
            GestureHandler.LongPressing -= value;
            OnPropertyChanged(nameof(LongPressing));
        }
    }

    public static readonly BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;
    public static readonly BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;

    /// <summary>
    /// The getter returns whatever ICommand is stored, without checking or executing it here.
    /// </summary>
    public ICommand LongPressingCommand
    {
        get => (ICommand)GetValue(GestureHandler.LongPressingCommandProperty);
        set => SetValue(GestureHandler.LongPressingCommandProperty, value);
    }

    public object LongPressingCommandParameter
    {
        get => GetValue(GestureHandler.LongPressingCommandParameterProperty);
        set => SetValue(GestureHandler.LongPressingCommandParameterProperty, value);
    }

    // LongPressed
    public event EventHandler<LongPressEventArgs> LongPressed
    {
        add
        {
            GestureHandler.LongPressed += value;
            OnPropertyChanged(nameof(LongPressed));
        }
        remove
        {
            GestureHandler.LongPressed -= value;
            OnPropertyChanged(nameof(LongPressed));
        }
    }

    public static readonly BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;
    public static readonly BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;

    public ICommand LongPressedCommand
    {
        get => (ICommand)GetValue(GestureHandler.LongPressedCommandProperty);
        set => SetValue(GestureHandler.LongPressedCommandProperty, value);
    }

    public object LongPressedCommandParameter
    {
        get => GetValue(GestureHandler.LongPressedCommandParameterProperty);
        set => SetValue(GestureHandler.LongPressedCommandParameterProperty, value);
    }

    // Pinching
    public event EventHandler<PinchEventArgs> Pinching
    {
        add
        {
            // Pinching and Pinched both carry PinchEventArgs, so one method can serve both events
            // when it only needs the arguments.
            GestureHandler.Pinching += value;
            OnPropertyChanged(nameof(Pinching));
        }
        remove
        {
            GestureHandler.Pinching -= value;
            OnPropertyChanged(nameof(Pinching));
        }
    }

    public static readonly BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;
    public static readonly BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;

    public ICommand PinchingCommand
    {
        get => (ICommand)GetValue(GestureHandler.PinchingCommandProperty);
        set => SetValue(GestureHandler.PinchingCommandProperty, value);
    }

    public object PinchingCommandParameter
    {
        get => GetValue(GestureHandler.PinchingCommandParameterProperty);
        set => SetValue(GestureHandler.PinchingCommandParameterProperty, value);
    }

    // Pinched
    public event EventHandler<PinchEventArgs> Pinched
    {
        add
        {
            // Forwards to the handler's Pinched event; the notification name matches the event
            // name exactly because it comes from nameof, so renaming the event keeps the two in
            // step.
            GestureHandler.Pinched += value;
            OnPropertyChanged(nameof(Pinched));
        }
        remove
        {
            GestureHandler.Pinched -= value;
            OnPropertyChanged(nameof(Pinched));
        }
    }

    public static readonly BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;
    public static readonly BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;

    public ICommand PinchedCommand
    {
        get => (ICommand)GetValue(GestureHandler.PinchedCommandProperty);
        set => SetValue(GestureHandler.PinchedCommandProperty, value);
    }

    public object PinchedCommandParameter
    {
        get => GetValue(GestureHandler.PinchedCommandParameterProperty);
        set => SetValue(GestureHandler.PinchedCommandParameterProperty, value);
    }

    // Panning
    public event EventHandler<PanEventArgs> Panning
    {
        add
        {
            // Panning and Panned share PanEventArgs and follow the same forward-then-notify order
            // as every other accessor in this class.
            GestureHandler.Panning += value;
            OnPropertyChanged(nameof(Panning));
        }
        remove
        {
            GestureHandler.Panning -= value;
            OnPropertyChanged(nameof(Panning));
        }
    }

    public static readonly BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;
    public static readonly BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;

    /// <summary>
    /// Like the other command properties, it is a plain wrapper over the shared key; any binding
    /// mode or default value comes from how GestureHandler declares PanningCommandProperty.
    /// </summary>
    public ICommand PanningCommand
    {
        get => (ICommand)GetValue(GestureHandler.PanningCommandProperty);
        set => SetValue(GestureHandler.PanningCommandProperty, value);
    }

    public object PanningCommandParameter
    {
        get => GetValue(GestureHandler.PanningCommandParameterProperty);
        set => SetValue(GestureHandler.PanningCommandParameterProperty, value);
    }

    // Panned
    public event EventHandler<PanEventArgs> Panned
    {
        add
        {
            GestureHandler.Panned += value;
            OnPropertyChanged(nameof(Panned));
        }
        remove
        {
            GestureHandler.Panned -= value;
            OnPropertyChanged(nameof(Panned));
        }
    }

    public static readonly BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;
    public static readonly BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;

    public ICommand PannedCommand
    {
        get => (ICommand)GetValue(GestureHandler.PannedCommandProperty);
        set => SetValue(GestureHandler.PannedCommandProperty, value);
    }

    public object PannedCommandParameter
    {
        get => GetValue(GestureHandler.PannedCommandParameterProperty);
        set => SetValue(GestureHandler.PannedCommandParameterProperty, value);
    }

    // Swiped
    public event EventHandler<SwipeEventArgs> Swiped
    {
        add
        {
            // Swiped has only a finished-form event on this class, with no Swiping counterpart,
            // and it is the only event here that takes SwipeEventArgs.
            GestureHandler.Swiped += value;
            OnPropertyChanged(nameof(Swiped));
        }
        remove
        {
            GestureHandler.Swiped -= value;
            OnPropertyChanged(nameof(Swiped));
        }
    }

    public static readonly BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;
    public static readonly BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;

    public ICommand SwipedCommand
    {
        get => (ICommand)GetValue(GestureHandler.SwipedCommandProperty);
        set => SetValue(GestureHandler.SwipedCommandProperty, value);
    }

    public object SwipedCommandParameter
    {
        get => GetValue(GestureHandler.SwipedCommandParameterProperty);
        set => SetValue(GestureHandler.SwipedCommandParameterProperty, value);
    }

    // Rotating
    public event EventHandler<RotateEventArgs> Rotating
    {
        add
        {
            // Rotating and Rotated share RotateEventArgs and form the last of the in-progress and
            // finished pairs.
            GestureHandler.Rotating += value;
            OnPropertyChanged(nameof(Rotating));
        }
        remove
        {
            GestureHandler.Rotating -= value;
            OnPropertyChanged(nameof(Rotating));
        }
    }

    public static readonly BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;
    public static readonly BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;

    public ICommand RotatingCommand
    {
        get => (ICommand)GetValue(GestureHandler.RotatingCommandProperty);
        set => SetValue(GestureHandler.RotatingCommandProperty, value);
    }

    public object RotatingCommandParameter
    {
        get => GetValue(GestureHandler.RotatingCommandParameterProperty);
        set => SetValue(GestureHandler.RotatingCommandParameterProperty, value);
    }

    // Rotated
    public event EventHandler<RotateEventArgs> Rotated
    {
        add
        {
            GestureHandler.Rotated += value;
            OnPropertyChanged(nameof(Rotated));
        }
        remove
        {
            GestureHandler.Rotated -= value;
            OnPropertyChanged(nameof(Rotated));
        }
    }

    public static readonly BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;
    public static readonly BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;

    /// <summary>
    /// The cast here behaves the same way as in DownCommand: a null stored value gives null, and
    /// any other non-command value throws on read.
    /// </summary>
    public ICommand RotatedCommand
    {
        get => (ICommand)GetValue(GestureHandler.RotatedCommandProperty);
        set => SetValue(GestureHandler.RotatedCommandProperty, value);
    }

    public object RotatedCommandParameter
    {
        get => GetValue(GestureHandler.RotatedCommandParameterProperty);
        set => SetValue(GestureHandler.RotatedCommandParameterProperty, value);
    }

    // MouseEntered
    public event EventHandler<MouseEventArgs> MouseEntered
    {
        add
        {
            // MouseEntered, MouseMoved and MouseExited all take MouseEventArgs. Each forwards to
            // its own handler event, so each needs its own subscription.
            GestureHandler.MouseEntered += value;
            OnPropertyChanged(nameof(MouseEntered));
        }
        remove
        {
            GestureHandler.MouseEntered -= value;
            OnPropertyChanged(nameof(MouseEntered));
        }
    }

    public static readonly BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;
    public static readonly BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;

    public ICommand MouseEnteredCommand
    {
        get => (ICommand)GetValue(GestureHandler.MouseEnteredCommandProperty);
        set => SetValue(GestureHandler.MouseEnteredCommandProperty, value);
    }

    public object MouseEnteredCommandParameter
    {
        get => GetValue(GestureHandler.MouseEnteredCommandParameterProperty);
        set => SetValue(GestureHandler.MouseEnteredCommandParameterProperty, value);
    }

    // MouseMoved
    public event EventHandler<MouseEventArgs> MouseMoved
    {
        add
        {
            // MouseMoved uses the same accessor pattern, so every add and every remove raises
            // PropertyChanged once with the name "MouseMoved".
            GestureHandler.MouseMoved += value;
            OnPropertyChanged(nameof(MouseMoved));
        }
        remove
        {
            GestureHandler.MouseMoved -= value;
            OnPropertyChanged(nameof(MouseMoved));
        }
    }

    public static readonly BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;
    public static readonly BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;

    public ICommand MouseMovedCommand
    {
        get => (ICommand)GetValue(GestureHandler.MouseMovedCommandProperty);
        set => SetValue(GestureHandler.MouseMovedCommandProperty, value);
    }

    public object MouseMovedCommandParameter
    {
        get => GetValue(GestureHandler.MouseMovedCommandParameterProperty);
        set => SetValue(GestureHandler.MouseMovedCommandParameterProperty, value);
    }

    // MouseExited
    public event EventHandler<MouseEventArgs> MouseExited
    {
        add
        {
            GestureHandler.MouseExited += value;
            OnPropertyChanged(nameof(MouseExited));
        }
        remove
        {
            GestureHandler.MouseExited -= value;
            OnPropertyChanged(nameof(MouseExited));
        }
    }

    public static readonly BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;
    public static readonly BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;

    /// <summary>
    /// The parameter and the command are read independently. Setting MouseExitedCommandParameter
    /// alone stores the value even while MouseExitedCommand is null.
    /// </summary>
    public ICommand MouseExitedCommand
    {
        get => (ICommand)GetValue(GestureHandler.MouseExitedCommandProperty);
        set => SetValue(GestureHandler.MouseExitedCommandProperty, value);
    }

    public object MouseExitedCommandParameter
    {
        get => GetValue(GestureHandler.MouseExitedCommandParameterProperty);
        set => SetValue(GestureHandler.MouseExitedCommandParameterProperty, value);
    }

    // ScrollWheelChanged
    public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
    {
        add
        {
            // ScrollWheelChanged is the last of the eighteen forwarded events and the only one
            // that takes ScrollWheelEventArgs.
            GestureHandler.ScrollWheelChanged += value;
            OnPropertyChanged(nameof(ScrollWheelChanged));
        }
        remove
        {
            GestureHandler.ScrollWheelChanged -= value;
            OnPropertyChanged(nameof(ScrollWheelChanged));
        }
    }

    public static readonly BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;
    public static readonly BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;

    /// <summary>
    /// Completes the command and parameter pattern. ScrollWheelChangedCommand and its field
    /// ScrollWheelChangedCommandProperty differ only by the "Property" suffix, which XAML relies on
    /// to find the key.
    /// </summary>
    public ICommand ScrollWheelChangedCommand
    {
        get => (ICommand)GetValue(GestureHandler.ScrollWheelChangedCommandProperty);
        set => SetValue(GestureHandler.ScrollWheelChangedCommandProperty, value);
    }

    public object ScrollWheelChangedCommandParameter
    {
        get => GetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty);
        set => SetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty, value);
    }
}
