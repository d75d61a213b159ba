/*
 * Extends the MAUI TableView so a table can raise touch, pointer and wheel gesture events and
 * commands through a GestureHandler that is created on first use. For each gesture the class
 * offers three entry points. The first is a static BindableProperty alias pointing at the
 * handler's own property object. The second is an event whose add and remove accessors forward to
 * the same-named event on the handler. The third is a Command and CommandParameter pair whose
 * values are stored on this control under those shared keys. The constructor wires Loaded and
 * Unloaded to static LoadedHelper methods. Nothing in this class interprets a gesture itself.
 */
using System;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;

namespace CALVINEX.Gestures;

/// <summary>
/// Implements IGestureAwareControl. Every gesture event below is forwarded to the GestureHandler
/// instance, and every command property reads and writes through that handler type's static
/// property keys.
/// </summary>
public class TableView : Microsoft.Maui.Controls.TableView, IGestureAwareControl
{
    /// <summary>
    /// Backing field for the lazily built handler. It stays null until the GestureHandler property
    /// is first read, and nothing in this class resets it, so one handler instance serves the
    /// control for its whole lifetime.
    /// </summary>
    private GestureHandler gestureHandler;

    /// <summary>
    /// Only lifecycle hooks are set up here. The gesture handler is not built until something reads
    /// GestureHandler, for example the first subscription to any gesture event.
    /// </summary>
    public TableView()
    {
        // Element_Loaded and Element_Unloaded are static methods, so the same two delegates serve
        // every instance. They can only tell instances apart by the sender argument MAUI passes
        // when raising Loaded or Unloaded.
        Loaded += LoadedHelper.Element_Loaded;
        Unloaded += LoadedHelper.Element_Unloaded;
    }

    /// <summary>
    /// Builds the handler on first read using the null-coalescing assignment, passing this control
    /// to its constructor. For example, the first Down += subscription creates it, and a later
    /// Tapped += reuses that same instance, so all subscriptions end up on one object.
    /// </summary>
    public GestureHandler GestureHandler
    {
        get { return gestureHandler ?? (gestureHandler = new GestureHandler(this)); }
    }

    #region Down

    /// <summary>
    /// These are aliases, not new registrations: each field holds the very BindableProperty object
    /// declared on GestureHandler. XAML that names TableView.DownCommandProperty and code that uses
    /// GestureHandler.DownCommandProperty therefore address the same value slot on this control.
    /// </summary>
    public static readonly BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;
    public static readonly BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;

    /// <summary>
    /// Each add or remove first goes through the GestureHandler getter, building the handler if
    /// needed, and then raises PropertyChanged with the name "Down". The notification fires on
    /// every add and remove, including removal of a delegate that was never added.
    /// </summary>
    public event EventHandler<DownUpEventArgs> Down
    {
        add { GestureHandler.Down += value; OnPropertyChanged(nameof(Down)); }
        remove { GestureHandler.Down -= value; OnPropertyChanged(nameof(Down)); }
    }

    /// <summary>
    /// The command is stored on this control through GetValue and SetValue, not on the handler
    /// instance, so it takes part in bindings and styles like any bindable property. The cast in
    /// the getter throws InvalidCastException if a non-ICommand value was stored under this key.
    /// </summary>
    public ICommand DownCommand
    {
        get { return (ICommand)GetValue(GestureHandler.DownCommandProperty); }
        set { SetValue(GestureHandler.DownCommandProperty, value); }
    }

    /// <summary>
    /// Returned as object without a cast, so any stored value, including null, reaches the reader
    /// unchanged.
    /// </summary>
    public object DownCommandParameter
    {
        get { return GetValue(GestureHandler.DownCommandParameterProperty); }
        set { SetValue(GestureHandler.DownCommandParameterProperty, value); }
    }

    #endregion

    #region Up

    /// <summary>
    /// Same aliasing as the Down pair. Up also carries DownUpEventArgs, so one handler method with
    /// that signature can be attached to both Down and Up.
    /// </summary>
    public static readonly BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;
    public static readonly BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;

    /// <summary>
    /// Forwards to GestureHandler.Up and then raises PropertyChanged with "Up", following the same
    /// order as the Down accessors.
    /// </summary>
    public event EventHandler<DownUpEventArgs> Up
    {
        add { GestureHandler.Up += value; OnPropertyChanged(nameof(Up)); }
        remove { GestureHandler.Up -= value; OnPropertyChanged(nameof(Up)); }
    }

    /// <summary>
    /// Independent of DownCommand: each key is a separate slot, so setting one command never
    /// changes the other.
    /// </summary>
    public ICommand UpCommand
    {
        get { return (ICommand)GetValue(GestureHandler.UpCommandProperty); }
        set { SetValue(GestureHandler.UpCommandProperty, value); }
    }

    public object UpCommandParameter
    {
        get { return GetValue(GestureHandler.UpCommandParameterProperty); }
        set { SetValue(GestureHandler.UpCommandParameterProperty, value); }
    }

    #endregion

    #region Tapping
    /// <summary>
    /// Tapping and Tapped are separate properties with separate command and parameter slots, even
    /// though both events use TapEventArgs.
    /// </summary>
    public static readonly BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;
    public static readonly BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;

    /// <summary>
    /// Subscribing here builds the handler if no other gesture member has done so yet, then
    /// notifies PropertyChanged with "Tapping".
    /// </summary>
    public event EventHandler<TapEventArgs> Tapping
    {
        add { GestureHandler.Tapping += value; OnPropertyChanged(nameof(Tapping)); }
        remove { GestureHandler.Tapping -= value; OnPropertyChanged(nameof(Tapping)); }
    }

    public ICommand TappingCommand
    {
        get { return (ICommand)GetValue(GestureHandler.TappingCommandProperty); }
        set { SetValue(GestureHandler.TappingCommandProperty, value); }
    }

    public object TappingCommandParameter
    {
        get { return GetValue(GestureHandler.TappingCommandParameterProperty); }
        set { SetValue(GestureHandler.TappingCommandParameterProperty, value); }
    }

    #endregion

    #region Tapped
    public static readonly BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;
    public static readonly BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;

    /// <summary>
    /// Notifies with "Tapped", so code that watches property changes sees a distinct name for each
    /// of the tap events.
    /// </summary>
    public event EventHandler<TapEventArgs> Tapped
    {
        add { GestureHandler.Tapped += value; OnPropertyChanged(nameof(Tapped)); }
        remove { GestureHandler.Tapped -= value; OnPropertyChanged(nameof(Tapped)); }
    }

    public ICommand TappedCommand
    {
        get { return (ICommand)GetValue(GestureHandler.TappedCommandProperty); }
        set { SetValue(GestureHandler.TappedCommandProperty, value); }
    }

    public object TappedCommandParameter
    {
        get { return GetValue(GestureHandler.TappedCommandParameterProperty); }
        set { SetValue(GestureHandler.TappedCommandParameterProperty, value); }
    }
    #endregion

    #region DoubleTapped
    /// <summary>
    /// DoubleTapped uses its own pair of keys taken from GestureHandler, so it can be bound without
    /// touching the single-tap commands.
    /// </summary>
    public static readonly BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;
    public static readonly BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;

    /// <summary>
    /// Uses TapEventArgs, the same argument type as Tapping and Tapped, so a single method can be
    /// subscribed to all three tap events.
    /// </summary>
    public event EventHandler<TapEventArgs> DoubleTapped
    {
        add { GestureHandler.DoubleTapped += value; OnPropertyChanged(nameof(DoubleTapped)); }
        remove { GestureHandler.DoubleTapped -= value; OnPropertyChanged(nameof(DoubleTapped)); }
    }

    public ICommand DoubleTappedCommand
    {
        get { return (ICommand)GetValue(GestureHandler.DoubleTappedCommandProperty); }
        set { SetValue(GestureHandler.DoubleTappedCommandProperty, value); }
    }

    public object DoubleTappedCommandParameter
    {
        get { return GetValue(GestureHandler.DoubleTappedCommandParameterProperty); }
        set { SetValue(GestureHandler.DoubleTappedCommandParameterProperty, value); }
    }
    #endregion

    #region LongPressing
    /// <summary>
    /// The long-press pair follows the same alias pattern. Both of its events carry
    /// LongPressEventArgs.
    /// </summary>
    public static readonly BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;
    public static readonly BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;

    /// <summary>
    /// Forwards to GestureHandler.LongPressing, then raises PropertyChanged with "LongPressing" on
    /// every add or remove.
    /// </summary>
    public event EventHandler<LongPressEventArgs> LongPressing
    {
        add { GestureHandler.LongPressing += value; OnPropertyChanged(nameof(LongPressing)); }
        remove { GestureHandler.LongPressing -= value; OnPropertyChanged(nameof(LongPressing)); }
    }

    public ICommand LongPressingCommand
    {
        get { return (ICommand)GetValue(GestureHandler.LongPressingCommandProperty); }
        set { SetValue(GestureHandler.LongPressingCommandProperty, value); }
    }

    public object LongPressingCommandParameter
    {
        get { return GetValue(GestureHandler.LongPressingCommandParameterProperty); }
        set { SetValue(GestureHandler.LongPressingCommandParameterProperty, value); }
    }
    #endregion

    #region LongPressed
    public static readonly BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;
    public static readonly BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;

    /// <summary>
    /// The counterpart to LongPressing, with the same event argument type but separate command and
    /// parameter slots.
    /// </summary>
    public event EventHandler<LongPressEventArgs> LongPressed
    {
        add { GestureHandler.LongPressed += value; OnPropertyChanged(nameof(LongPressed)); }
        remove { GestureHandler.LongPressed -= value; OnPropertyChanged(nameof(LongPressed)); }
    }

    public ICommand LongPressedCommand
    {
        get { return (ICommand)GetValue(GestureHandler.LongPressedCommandProperty); }
        set { SetValue(GestureHandler.LongPressedCommandProperty, value); }
    }

    public object LongPressedCommandParameter
    {
        get { return GetValue(GestureHandler.LongPressedCommandParameterProperty); }
        set { SetValue(GestureHandler.LongPressedCommandParameterProperty, value); }
    }
    #endregion

    #region Pinching
    /// <summary>
    /// Pinching and Pinched each get their own keys, so setting PinchingCommand does not affect
    /// PinchedCommand.
    /// </summary>
    public static readonly BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;
    public static readonly BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;

    /// <summary>
    /// Carries PinchEventArgs, the argument type that Pinched uses as well.
    /// </summary>
    public event EventHandler<PinchEventArgs> Pinching
    {
        add { GestureHandler.Pinching += value; OnPropertyChanged(nameof(Pinching)); }
        remove { GestureHandler.Pinching -= value; OnPropertyChanged(nameof(Pinching)); }
    }

    public ICommand PinchingCommand
    {
        get { return (ICommand)GetValue(GestureHandler.PinchingCommandProperty); }
        set { SetValue(GestureHandler.PinchingCommandProperty, value); }
    }

    public object PinchingCommandParameter
    {
        get { return GetValue(GestureHandler.PinchingCommandParameterProperty); }
        set { SetValue(GestureHandler.PinchingCommandParameterProperty, value); }
    }
    #endregion

    #region Pinched
    public static readonly BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;
    public static readonly BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;

    public event EventHandler<PinchEventArgs> Pinched
    {
        add { GestureHandler.Pinched += value; OnPropertyChanged(nameof(Pinched)); }
        remove { GestureHandler.Pinched -= value; OnPropertyChanged(nameof(Pinched)); }
    }

    public ICommand PinchedCommand
    {
        get { return (ICommand)GetValue(GestureHandler.PinchedCommandProperty); }
        set { SetValue(GestureHandler.PinchedCommandProperty, value); }
    }

    public object PinchedCommandParameter
    {
        get { return GetValue(GestureHandler.PinchedCommandParameterProperty); }
        set { SetValue(GestureHandler.PinchedCommandParameterProperty, value); }
    }
    #endregion

    #region Panning
    /// <summary>
    /// The pan pair reuses GestureHandler's keys just like every other gesture in this class, with
    /// PanEventArgs for both events.
    /// </summary>
    public static readonly BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;
    public static readonly BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;

    public event EventHandler<PanEventArgs> Panning
    {
        add { GestureHandler.Panning += value; OnPropertyChanged(nameof(Panning)); }
        remove { GestureHandler.Panning -= value; OnPropertyChanged(nameof(Panning)); }
    }

    public ICommand PanningCommand
    {
        get { return (ICommand)GetValue(GestureHandler.PanningCommandProperty); }
        set { SetValue(GestureHandler.PanningCommandProperty, value); }
    }

    public object PanningCommandParameter
    {
        get { return GetValue(GestureHandler.PanningCommandParameterProperty); }
        set { SetValue(GestureHandler.PanningCommandParameterProperty, value); }
    }
    #endregion

    #region Panned
    public static readonly BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;
    public static readonly BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;

    /// <summary>
    /// Adds or removes the delegate on the handler's Panned event, then raises PropertyChanged with
    /// "Panned".
    /// </summary>
    public event EventHandler<PanEventArgs> Panned
    {
        add { GestureHandler.Panned += value; OnPropertyChanged(nameof(Panned)); }
        remove { GestureHandler.Panned -= value; OnPropertyChanged(nameof(Panned)); }
    }

    public ICommand PannedCommand
    {
        get { return (ICommand)GetValue(GestureHandler.PannedCommandProperty); }
        set { SetValue(GestureHandler.PannedCommandProperty, value); }
    }

    public object PannedCommandParameter
    {
        get { return GetValue(GestureHandler.PannedCommandParameterProperty); }
        set { SetValue(GestureHandler.PannedCommandParameterProperty, value); }
    }
    #endregion

    #region Swiped
    /// <summary>
    /// Swiped is a single event in this class, with no in-progress counterpart declared alongside
    /// it.
    /// </summary>
    public static readonly BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;
    public static readonly BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;

    /// <summary>
    /// Carries SwipeEventArgs and, like the other accessors, notifies PropertyChanged after
    /// forwarding to the handler.
    /// </summary>
    public event EventHandler<SwipeEventArgs> Swiped
    {
        add { GestureHandler.Swiped += value; OnPropertyChanged(nameof(Swiped)); }
        remove { GestureHandler.Swiped -= value; OnPropertyChanged(nameof(Swiped)); }
    }

    public ICommand SwipedCommand
    {
        get { return (ICommand)GetValue(GestureHandler.SwipedCommandProperty); }
        set { SetValue(GestureHandler.SwipedCommandProperty, value); }
    }

    public object SwipedCommandParameter
    {
        get { return GetValue(GestureHandler.SwipedCommandParameterProperty); }
        set { SetValue(GestureHandler.SwipedCommandParameterProperty, value); }
    }
    #endregion

    #region Rotating
    /// <summary>
    /// The rotate pair follows the same pattern. Both Rotating and Rotated use RotateEventArgs.
    /// </summary>
    public static readonly BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;
    public static readonly BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;

    public event EventHandler<RotateEventArgs> Rotating
    {
        add { GestureHandler.Rotating += value; OnPropertyChanged(nameof(Rotating)); }
        remove { GestureHandler.Rotating -= value; OnPropertyChanged(nameof(Rotating)); }
    }

    public ICommand RotatingCommand
    {
        get { return (ICommand)GetValue(GestureHandler.RotatingCommandProperty); }
        set { SetValue(GestureHandler.RotatingCommandProperty, value); }
    }

    public object RotatingCommandParameter
    {
        get { return GetValue(GestureHandler.RotatingCommandParameterProperty); }
        set { SetValue(GestureHandler.RotatingCommandParameterProperty, value); }
    }
    #endregion

    #region Rotated
    public static readonly BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;
    public static readonly BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;

    /// <summary>
    /// Forwards to GestureHandler.Rotated. As with the others, the notification name is the event
    /// name, "Rotated".
    /// </summary>
    public event EventHandler<RotateEventArgs> Rotated
    {
        add { GestureHandler.Rotated += value; OnPropertyChanged(nameof(Rotated)); }
        remove { GestureHandler.Rotated -= value; OnPropertyChanged(nameof(Rotated)); }
    }

    public ICommand RotatedCommand
    {
        get { return (ICommand)GetValue(GestureHandler.RotatedCommandProperty); }
        set { SetValue(GestureHandler.RotatedCommandProperty, value); }
    }

    public object RotatedCommandParameter
    {
        get { return GetValue(GestureHandler.RotatedCommandParameterProperty); }
        set { SetValue(GestureHandler.RotatedCommandParameterProperty, value); }
    }
    #endregion

    #region MouseEntered
    /// <summary>
    /// MouseEntered, MouseMoved and MouseExited all use MouseEventArgs, so one method can be
    /// attached to any of them.
    /// </summary>
    public static readonly BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;
    public static readonly BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;

    /// <summary>
    /// Subscribing to a pointer event also builds the handler if it does not exist yet, exactly as
    /// a touch gesture subscription does.
    /// </summary>
    public event EventHandler<MouseEventArgs> MouseEntered
    {
        add { GestureHandler.MouseEntered += value; OnPropertyChanged(nameof(MouseEntered)); }
        remove { GestureHandler.MouseEntered -= value; OnPropertyChanged(nameof(MouseEntered)); }
    }

    public ICommand MouseEnteredCommand
    {
        get { return (ICommand)GetValue(GestureHandler.MouseEnteredCommandProperty); }
        set { SetValue(GestureHandler.MouseEnteredCommandProperty, value); }
    }

    public object MouseEnteredCommandParameter
    {
        get { return GetValue(GestureHandler.MouseEnteredCommandParameterProperty); }
        set { SetValue(GestureHandler.MouseEnteredCommandParameterProperty, value); }
    }
    #endregion

    #region MouseMoved
    public static readonly BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;
    public static readonly BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;

    /// <summary>
    /// Raises PropertyChanged with "MouseMoved" after each add or remove, even when the underlying
    /// subscription list is unchanged.
    /// </summary>
    public event EventHandler<MouseEventArgs> MouseMoved
    {
        add { GestureHandler.MouseMoved += value; OnPropertyChanged(nameof(MouseMoved)); }
        remove { GestureHandler.MouseMoved -= value; OnPropertyChanged(nameof(MouseMoved)); }
    }

    public ICommand MouseMovedCommand
    {
        get { return (ICommand)GetValue(GestureHandler.MouseMovedCommandProperty); }
        set { SetValue(GestureHandler.MouseMovedCommandProperty, value); }
    }

    public object MouseMovedCommandParameter
    {
        get { return GetValue(GestureHandler.MouseMovedCommandParameterProperty); }
        set { SetValue(GestureHandler.MouseMovedCommandParameterProperty, value); }
    }
    #endregion

    #region MouseExited
    public static readonly BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;
    public static readonly BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;

    /// <summary>
    /// Forwards to GestureHandler.MouseExited. The command pair below uses the handler's
    /// MouseExited keys.
    /// </summary>
    public event EventHandler<MouseEventArgs> MouseExited
    {
        add { GestureHandler.MouseExited += value; OnPropertyChanged(nameof(MouseExited)); }
        remove { GestureHandler.MouseExited -= value; OnPropertyChanged(nameof(MouseExited)); }
    }

    public ICommand MouseExitedCommand
    {
        get { return (ICommand)GetValue(GestureHandler.MouseExitedCommandProperty); }
        set { SetValue(GestureHandler.MouseExitedCommandProperty, value); }
    }

    public object MouseExitedCommandParameter
    {
        get { return GetValue(GestureHandler.MouseExitedCommandParameterProperty); }
        set { SetValue(GestureHandler.MouseExitedCommandParameterProperty, value); }
    }
    #endregion

    #region ScrollWheelChanged
    /// <summary>
    /// The scroll-wheel pair ends the list of gestures. Adding another gesture to this class
    /// requires matching static properties and an event on GestureHandler, or these references will
    /// not compile.
    /// </summary>
    public static readonly BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;
    public static readonly BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;

    /// <summary>
    /// Carries ScrollWheelEventArgs and forwards to the handler's ScrollWheelChanged event before
    /// notifying with "ScrollWheelChanged".
    /// </summary>
    public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
    {
        add { GestureHandler.ScrollWheelChanged += value; OnPropertyChanged(nameof(ScrollWheelChanged)); }
        remove { GestureHandler.ScrollWheelChanged -= value; OnPropertyChanged(nameof(ScrollWheelChanged)); }
    }

    /// <summary>
    /// The getter casts to ICommand like the other command properties, so it throws if a
    /// non-ICommand value is stored under this key.
    /// </summary>
    public ICommand ScrollWheelChangedCommand
    {
        get { return (ICommand)GetValue(GestureHandler.ScrollWheelChangedCommandProperty); }
        set { SetValue(GestureHandler.ScrollWheelChangedCommandProperty, value); }
    }

    /// <summary>
    /// Returns whatever object was set, with no cast or default substitution made in this class.
    /// </summary>
    public object ScrollWheelChangedCommandParameter
    {
        get { return GetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty); }
        set { SetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty, value); }
    }
    #endregion
}
