/*
 * Adds gesture and mouse notifications to the MAUI Switch, each exposed as an event plus a
 * bindable command and command parameter. The events keep no subscriber lists of their own. Every
 * add and remove is forwarded to one GestureHandler, which the control builds from itself on first
 * use, and then PropertyChanged is raised under the event's name. The command properties store
 * their values on this control through BindableProperty objects taken from GestureHandler's static
 * fields, so both types use the same property identities. The constructor wires Loaded and
 * Unloaded to LoadedHelper handlers.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace CALVINEX.Gestures;

/// <summary>
/// The base type is written with its full namespace because inside CALVINEX.Gestures the bare name
/// Switch would resolve to this class itself.
/// </summary>
public class Switch : Microsoft.Maui.Controls.Switch, IGestureAwareControl
{
    #region Constructors and Destructors

    /// <summary>
    /// Backing field for the lazily created handler. It stays null until the GestureHandler
    /// property or any event accessor is first used, so a Switch that never touches gestures never
    /// builds one.
    /// </summary>
    private GestureHandler? gestureHandler;

    /// <summary>
    /// Every instance subscribes the same static LoadedHelper methods. Those methods receive this
    /// control as the event sender, which is how one pair of handlers can serve many controls.
    /// </summary>
    public Switch()
    {
        Loaded += LoadedHelper.Element_Loaded;
        Unloaded += LoadedHelper.Element_Unloaded;
    }

    #endregion

    /// <summary>
    /// On first read, ?? finds the field null, and the assignment expression creates the handler,
    /// stores it and returns it. Every later read returns that same instance. The handler is given
    /// this control, and the field is never reassigned, so each Switch has exactly one handler.
    /// </summary>
    public GestureHandler GestureHandler => this.gestureHandler ?? (this.gestureHandler = new GestureHandler(this));

    #region Events

    /// <summary>
    /// The add and remove accessors keep no delegate field here; the subscription lives on
    /// GestureHandler.Down. After each change, OnPropertyChanged is raised with the event's name,
    /// so PropertyChanged listeners learn that the subscriber set changed. It is raised on remove
    /// even when the delegate was never subscribed.
    /// </summary>
    public event EventHandler<DownUpEventArgs>? Down
    {
        add
        {
            GestureHandler.Down += value;
            OnPropertyChanged(nameof(Down));
        }
        remove
        {
            GestureHandler.Down -= value;
            OnPropertyChanged(nameof(Down));
        }
    }

    /// <summary>
    /// The value is stored on this control, not on the handler, under DownCommandProperty, which is
    /// the same BindableProperty object as GestureHandler.DownCommandProperty. (ICommand?) is an
    /// explicit cast, so a stored value of another type would throw InvalidCastException here
    /// rather than yield null.
    /// </summary>
    public ICommand? DownCommand
    {
        get => (ICommand?) GetValue(DownCommandProperty);
        set => SetValue(DownCommandProperty, value);
    }

    /// <summary>
    /// The value is returned exactly as stored, with no cast, so any object or null passes through
    /// unchanged.
    /// </summary>
    public object? DownCommandParameter
    {
        get => GetValue(DownCommandParameterProperty);
        set => SetValue(DownCommandParameterProperty, value);
    }

    #region Up

    /// <summary>
    /// Up follows the same forwarding pattern as Down and uses the same DownUpEventArgs type, but
    /// its subscribers live on GestureHandler.Up. Subscribing here is enough to force the handler
    /// to be created.
    /// </summary>
    public event EventHandler<DownUpEventArgs>? Up
    {
        add
        {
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
    /// Backed by UpCommandProperty. Writes go through SetValue, which raises PropertyChanged only
    /// when the stored value actually changes, unlike the event accessors, which raise it on every
    /// add and remove.
    /// </summary>
    public ICommand? UpCommand
    {
        get => (ICommand?) GetValue(UpCommandProperty);
        set => SetValue(UpCommandProperty, value);
    }

    public object? UpCommandParameter
    {
        get => GetValue(UpCommandParameterProperty);
        set => SetValue(UpCommandParameterProperty, value);
    }

    #endregion

    #region Tapping

    /// <summary>
    /// Tapping, Tapped and DoubleTapped all carry TapEventArgs and forward to the same-named events
    /// on GestureHandler. Each raises PropertyChanged with its own event name, so a listener can
    /// tell which event gained or lost a subscriber.
    /// </summary>
    public event EventHandler<TapEventArgs>? Tapping
    {
        add
        {
            GestureHandler.Tapping += value;
            OnPropertyChanged(nameof(Tapping));
        }
        remove
        {
            GestureHandler.Tapping -= value;
            OnPropertyChanged(nameof(Tapping));
        }
    }

    /// <summary>
    /// Backed by TappingCommandProperty. This command is separate from TappedCommand; setting one
    /// leaves the other untouched.
    /// </summary>
    public ICommand? TappingCommand
    {
        get => (ICommand?) GetValue(TappingCommandProperty);
        set => SetValue(TappingCommandProperty, value);
    }

    public object? TappingCommandParameter
    {
        get => GetValue(TappingCommandParameterProperty);
        set => SetValue(TappingCommandParameterProperty, value);
    }

    #endregion

    #region Tapped

    /// <summary>
    /// Forwarded to GestureHandler.Tapped. It is distinct from Tapping, so subscribing to one never
    /// subscribes to the other.
    /// </summary>
    public event EventHandler<TapEventArgs>? Tapped
    {
        add
        {
            GestureHandler.Tapped += value;
            OnPropertyChanged(nameof(Tapped));
        }
        remove
        {
            GestureHandler.Tapped -= value;
            OnPropertyChanged(nameof(Tapped));
        }
    }

    public ICommand? TappedCommand
    {
        get => (ICommand?) GetValue(TappedCommandProperty);
        set => SetValue(TappedCommandProperty, value);
    }

    public object? TappedCommandParameter
    {
        get => GetValue(TappedCommandParameterProperty);
        set => SetValue(TappedCommandParameterProperty, value);
    }

    #endregion

    #region DoubleTapped

    /// <summary>
    /// Forwarded to GestureHandler.DoubleTapped. It has its own subscriber list, separate from
    /// Tapped, on the handler.
    /// </summary>
    public event EventHandler<TapEventArgs>? DoubleTapped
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

    /// <summary>
    /// Backed by DoubleTappedCommandProperty. The getter and setter act on this control's property
    /// store.
    /// </summary>
    public ICommand? DoubleTappedCommand
    {
        get => (ICommand?) GetValue(DoubleTappedCommandProperty);
        set => SetValue(DoubleTappedCommandProperty, value);
    }

    public object? DoubleTappedCommandParameter
    {
        get => GetValue(DoubleTappedCommandParameterProperty);
        set => SetValue(DoubleTappedCommandParameterProperty, value);
    }

    #endregion

    #region LongPressing

    /// <summary>
    /// LongPressing and LongPressed share LongPressEventArgs. As with the other pairs, each keeps
    /// its own subscribers on the handler and its own command property here.
    /// </summary>
    public event EventHandler<LongPressEventArgs>? LongPressing
    {
        add
        {
            GestureHandler.LongPressing += value;
            OnPropertyChanged(nameof(LongPressing));
        }
        remove
        {
            GestureHandler.LongPressing -= value;
            OnPropertyChanged(nameof(LongPressing));
        }
    }

    /// <summary>
    /// Backed by LongPressingCommandProperty. A null value clears the command like any other
    /// bindable value.
    /// </summary>
    public ICommand? LongPressingCommand
    {
        get => (ICommand?) GetValue(LongPressingCommandProperty);
        set => SetValue(LongPressingCommandProperty, value);
    }

    public object? LongPressingCommandParameter
    {
        get => GetValue(LongPressingCommandParameterProperty);
        set => SetValue(LongPressingCommandParameterProperty, value);
    }

    #endregion

    #region LongPressed

    /// <summary>
    /// Forwarded to GestureHandler.LongPressed. Adding or removing a handler raises PropertyChanged
    /// with the name LongPressed.
    /// </summary>
    public event EventHandler<LongPressEventArgs>? LongPressed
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

    public ICommand? LongPressedCommand
    {
        get => (ICommand?) GetValue(LongPressedCommandProperty);
        set => SetValue(LongPressedCommandProperty, value);
    }

    public object? LongPressedCommandParameter
    {
        get => GetValue(LongPressedCommandParameterProperty);
        set => SetValue(LongPressedCommandParameterProperty, value);
    }

    #endregion

    #region Pinching

    /// <summary>
    /// Pinching and Pinched carry PinchEventArgs and forward to the matching events on
    /// GestureHandler.
    /// </summary>
    public event EventHandler<PinchEventArgs>? Pinching
    {
        add
        {
            GestureHandler.Pinching += value;
            OnPropertyChanged(nameof(Pinching));
        }
        remove
        {
            GestureHandler.Pinching -= value;
            OnPropertyChanged(nameof(Pinching));
        }
    }

    /// <summary>
    /// Backed by PinchingCommandProperty. The parameter below is a separate bindable value, so the
    /// two can be bound independently.
    /// </summary>
    public ICommand? PinchingCommand
    {
        get => (ICommand?) GetValue(PinchingCommandProperty);
        set => SetValue(PinchingCommandProperty, value);
    }

    public object? PinchingCommandParameter
    {
        get => GetValue(PinchingCommandParameterProperty);
        set => SetValue(PinchingCommandParameterProperty, value);
    }

    #endregion

    #region Pinched

    /// <summary>
    /// Forwarded to GestureHandler.Pinched. It is distinct from Pinching, with its own command and
    /// parameter.
    /// </summary>
    public event EventHandler<PinchEventArgs>? Pinched
    {
        add
        {
            GestureHandler.Pinched += value;
            OnPropertyChanged(nameof(Pinched));
        }
        remove
        {
            GestureHandler.Pinched -= value;
            OnPropertyChanged(nameof(Pinched));
        }
    }

    public ICommand? PinchedCommand
    {
        get => (ICommand?) GetValue(PinchedCommandProperty);
        set => SetValue(PinchedCommandProperty, value);
    }

    public object? PinchedCommandParameter
    {
        get => GetValue(PinchedCommandParameterProperty);
        set => SetValue(PinchedCommandParameterProperty, value);
    }

    #endregion

    #region Panning

    /// <summary>
    /// Panning and Panned carry PanEventArgs and follow the same add, remove and notify pattern.
    /// </summary>
    public event EventHandler<PanEventArgs>? Panning
    {
        add
        {
            GestureHandler.Panning += value;
            OnPropertyChanged(nameof(Panning));
        }
        remove
        {
            GestureHandler.Panning -= value;
            OnPropertyChanged(nameof(Panning));
        }
    }

    /// <summary>
    /// Backed by PanningCommandProperty, the same property object that GestureHandler exposes.
    /// </summary>
    public ICommand? PanningCommand
    {
        get => (ICommand?) GetValue(PanningCommandProperty);
        set => SetValue(PanningCommandProperty, value);
    }

    public object? PanningCommandParameter
    {
        get => GetValue(PanningCommandParameterProperty);
        set => SetValue(PanningCommandParameterProperty, value);
    }

    #endregion

    #region Panned

    /// <summary>
    /// Forwarded to GestureHandler.Panned, whose subscribers are kept apart from those of Panning.
    /// </summary>
    public event EventHandler<PanEventArgs>? Panned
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

    public ICommand? PannedCommand
    {
        get => (ICommand?) GetValue(PannedCommandProperty);
        set => SetValue(PannedCommandProperty, value);
    }

    public object? PannedCommandParameter
    {
        get => GetValue(PannedCommandParameterProperty);
        set => SetValue(PannedCommandParameterProperty, value);
    }

    #endregion

    #region Swiped

    /// <summary>
    /// Swiped is the only event here with SwipeEventArgs, and it has no in-progress partner event.
    /// </summary>
    public event EventHandler<SwipeEventArgs>? Swiped
    {
        add
        {
            GestureHandler.Swiped += value;
            OnPropertyChanged(nameof(Swiped));
        }
        remove
        {
            GestureHandler.Swiped -= value;
            OnPropertyChanged(nameof(Swiped));
        }
    }

    /// <summary>
    /// Backed by SwipedCommandProperty. The explicit cast behaves as in DownCommand.
    /// </summary>
    public ICommand? SwipedCommand
    {
        get => (ICommand?) GetValue(SwipedCommandProperty);
        set => SetValue(SwipedCommandProperty, value);
    }

    public object? SwipedCommandParameter
    {
        get => GetValue(SwipedCommandParameterProperty);
        set => SetValue(SwipedCommandParameterProperty, value);
    }

    #endregion

    #region Rotating

    /// <summary>
    /// Rotating and Rotated carry RotateEventArgs and forward to the matching events on
    /// GestureHandler.
    /// </summary>
    public event EventHandler<RotateEventArgs>? Rotating
    {
        add
        {
            GestureHandler.Rotating += value;
            OnPropertyChanged(nameof(Rotating));
        }
        remove
        {
            GestureHandler.Rotating -= value;
            OnPropertyChanged(nameof(Rotating));
        }
    }

    /// <summary>
    /// Backed by RotatingCommandProperty. SetValue stores the value on this control.
    /// </summary>
    public ICommand? RotatingCommand
    {
        get => (ICommand?) GetValue(RotatingCommandProperty);
        set => SetValue(RotatingCommandProperty, value);
    }

    public object? RotatingCommandParameter
    {
        get => GetValue(RotatingCommandParameterProperty);
        set => SetValue(RotatingCommandParameterProperty, value);
    }

    #endregion

    #region Rotated

    /// <summary>
    /// Forwarded to GestureHandler.Rotated. It is separate from Rotating.
    /// </summary>
    public event EventHandler<RotateEventArgs>? Rotated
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

    public ICommand? RotatedCommand
    {
        get => (ICommand?) GetValue(RotatedCommandProperty);
        set => SetValue(RotatedCommandProperty, value);
    }

    public object? RotatedCommandParameter
    {
        get => GetValue(RotatedCommandParameterProperty);
        set => SetValue(RotatedCommandParameterProperty, value);
    }

    #endregion

    #region MouseEntered

    /// <summary>
    /// MouseEntered, MouseMoved and MouseExited share MouseEventArgs. Each forwards to its own
    /// event on GestureHandler and raises PropertyChanged with its own name.
    /// </summary>
    public event EventHandler<MouseEventArgs>? MouseEntered
    {
        add
        {
            GestureHandler.MouseEntered += value;
            OnPropertyChanged(nameof(MouseEntered));
        }
        remove
        {
            GestureHandler.MouseEntered -= value;
            OnPropertyChanged(nameof(MouseEntered));
        }
    }

    /// <summary>
    /// Backed by MouseEnteredCommandProperty. Writes notify only when the value changes.
    /// </summary>
    public ICommand? MouseEnteredCommand
    {
        get => (ICommand?) GetValue(MouseEnteredCommandProperty);
        set => SetValue(MouseEnteredCommandProperty, value);
    }

    public object? MouseEnteredCommandParameter
    {
        get => GetValue(MouseEnteredCommandParameterProperty);
        set => SetValue(MouseEnteredCommandParameterProperty, value);
    }

    #endregion

    #region MouseMoved

    /// <summary>
    /// Forwarded to GestureHandler.MouseMoved. Like every event here, the accessor runs only on
    /// subscribe or unsubscribe, not each time the event fires.
    /// </summary>
    public event EventHandler<MouseEventArgs>? MouseMoved
    {
        add
        {
            GestureHandler.MouseMoved += value;
            OnPropertyChanged(nameof(MouseMoved));
        }
        remove
        {
            GestureHandler.MouseMoved -= value;
            OnPropertyChanged(nameof(MouseMoved));
        }
    }

    public ICommand? MouseMovedCommand
    {
        get => (ICommand?) GetValue(MouseMovedCommandProperty);
        set => SetValue(MouseMovedCommandProperty, value);
    }

    public object? MouseMovedCommandParameter
    {
        get => GetValue(MouseMovedCommandParameterProperty);
        set => SetValue(MouseMovedCommandParameterProperty, value);
    }

    #endregion

    #region MouseExited

    /// <summary>
    /// Forwarded to GestureHandler.MouseExited. It completes the three mouse events that share
    /// MouseEventArgs.
    /// </summary>
    public event EventHandler<MouseEventArgs>? MouseExited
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

    public ICommand? MouseExitedCommand
    {
        get => (ICommand?) GetValue(MouseExitedCommandProperty);
        set => SetValue(MouseExitedCommandProperty, value);
    }

    public object? MouseExitedCommandParameter
    {
        get => GetValue(MouseExitedCommandParameterProperty);
        set => SetValue(MouseExitedCommandParameterProperty, value);
    }

    #endregion

    #region ScrollWheelChanged


    /// <summary>
    /// ScrollWheelChanged is the only event here with ScrollWheelEventArgs. It follows the same
    /// forwarding and PropertyChanged pattern as the others.
    /// </summary>
    public event EventHandler<ScrollWheelEventArgs>? ScrollWheelChanged
    {
        add
        {
            GestureHandler.ScrollWheelChanged += value;
            OnPropertyChanged(nameof(ScrollWheelChanged));
        }
        remove
        {
            GestureHandler.ScrollWheelChanged -= value;
            OnPropertyChanged(nameof(ScrollWheelChanged));
        }
    }

    /// <summary>
    /// Backed by ScrollWheelChangedCommandProperty. The getter casts to ICommand? like the other
    /// command properties.
    /// </summary>
    public ICommand? ScrollWheelChangedCommand
    {
        get => (ICommand?) GetValue(ScrollWheelChangedCommandProperty);
        set => SetValue(ScrollWheelChangedCommandProperty, value);
    }

    public object? ScrollWheelChangedCommandParameter
    {
        get => GetValue(ScrollWheelChangedCommandParameterProperty);
        set => SetValue(ScrollWheelChangedCommandParameterProperty, value);
    }

    #endregion

    #endregion

    #region Bindable Properties

    /// <summary>
    /// In these static initializers, the name GestureHandler resolves to the type, not to the
    /// instance property, under the C# rule for a member whose name matches its own type. Each
    /// field holds a reference to the same BindableProperty object as the GestureHandler field, so
    /// initializing Switch first brings in GestureHandler's static fields.
    /// </summary>
    public static readonly BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;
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

    /// <summary>
    /// All of these fields are public static readonly. Code can pass either the Switch field or the
    /// GestureHandler field to GetValue, SetValue or SetBinding on this control and reach the same
    /// stored value.
    /// </summary>
    public static readonly BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;
    public static readonly BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;

    #endregion

}
