/*
 * Gestures that some detector has already recognised reach a control's listeners by two routes: C#
 * events for code subscribers and ICommand values for bound view models. Every On... call goes
 * through Raise, which looks up the command and its parameter on the element only when the gesture
 * arrives. A binding changed between two gestures therefore applies from the next one. An instance
 * keeps no state but its element, while the property keys are static and shared by every handler.
 * The handler must be constructed with its element before any On... call.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace CALVINEX.Gestures;

/// <summary>
/// Holds the gesture events of one gesture-aware control. A gesture is handed to the On... method
/// of its kind, which raises the matching event with the control as sender, then executes the
/// command bound on the control for that gesture. No platform recogniser is built here: whatever
/// detects the gesture calls these methods.
/// </summary>
public class GestureHandler
{
    /// <summary>
    /// Attached properties: each control stores its commands and parameters in its own property
    /// store under these keys, and its static ...Property fields point at these same instances.
    /// </summary>
    public static readonly BindableProperty DownCommandProperty = BindableProperty.CreateAttached("DownCommand", typeof(ICommand), typeof(GestureHandler), null);
    /// <summary>
    /// Every parameter property defaults to null, and a null parameter makes Raise pass the
    /// gesture's own event args instead. Here that is the DownUpEventArgs, with its parallel
    /// Touches and Sources arrays.
    /// </summary>
    public static readonly BindableProperty DownCommandParameterProperty = BindableProperty.CreateAttached("DownCommandParameter", typeof(object), typeof(GestureHandler), null);
    public static readonly BindableProperty UpCommandProperty = BindableProperty.CreateAttached("UpCommand", typeof(ICommand), typeof(GestureHandler), null);
    public static readonly BindableProperty UpCommandParameterProperty = BindableProperty.CreateAttached("UpCommandParameter", typeof(object), typeof(GestureHandler), null);
    /// <summary>
    /// The in-progress form (Tapping) and the ended form (Tapped) of a gesture each have their own
    /// command and parameter pair. Which one fires, and when, is decided by whatever calls
    /// OnTapping or OnTapped.
    /// </summary>
    public static readonly BindableProperty TappingCommandProperty = BindableProperty.CreateAttached("TappingCommand", typeof(ICommand), typeof(GestureHandler), null);
    public static readonly BindableProperty TappingCommandParameterProperty = BindableProperty.CreateAttached("TappingCommandParameter", typeof(object), typeof(GestureHandler), null);
    public static readonly BindableProperty TappedCommandProperty = BindableProperty.CreateAttached("TappedCommand", typeof(ICommand), typeof(GestureHandler), null);
    public static readonly BindableProperty TappedCommandParameterProperty = BindableProperty.CreateAttached("TappedCommandParameter", typeof(object), typeof(GestureHandler), null);
    /// <summary>
    /// DoubleTapped has its own pair, so binding only TappedCommand does not also react to double
    /// taps.
    /// </summary>
    public static readonly BindableProperty DoubleTappedCommandProperty = BindableProperty.CreateAttached("DoubleTappedCommand", typeof(ICommand), typeof(GestureHandler), null);
    public static readonly BindableProperty DoubleTappedCommandParameterProperty = BindableProperty.CreateAttached("DoubleTappedCommandParameter", typeof(object), typeof(GestureHandler), null);
    public static readonly BindableProperty LongPressingCommandProperty = BindableProperty.CreateAttached("LongPressingCommand", typeof(ICommand), typeof(GestureHandler), null);
    public static readonly BindableProperty LongPressingCommandParameterProperty = BindableProperty.CreateAttached("LongPressingCommandParameter", typeof(object), typeof(GestureHandler), null);
    public static readonly BindableProperty LongPressedCommandProperty = BindableProperty.CreateAttached("LongPressedCommand", typeof(ICommand), typeof(GestureHandler), null);
    public static readonly BindableProperty LongPressedCommandParameterProperty = BindableProperty.CreateAttached("LongPressedCommandParameter", typeof(object), typeof(GestureHandler), null);
    /// <summary>
    /// With no parameter set, PanningCommand and PannedCommand receive the PanEventArgs, so a
    /// command can read the current Touches directly.
    /// </summary>
    public static readonly BindableProperty PanningCommandProperty = BindableProperty.CreateAttached("PanningCommand", typeof(ICommand), typeof(GestureHandler), null);
    public static readonly BindableProperty PanningCommandParameterProperty = BindableProperty.CreateAttached("PanningCommandParameter", typeof(object), typeof(GestureHandler), null);
    public static readonly BindableProperty PannedCommandProperty = BindableProperty.CreateAttached("PannedCommand", typeof(ICommand), typeof(GestureHandler), null);
    public static readonly BindableProperty PannedCommandParameterProperty = BindableProperty.CreateAttached("PannedCommandParameter", typeof(object), typeof(GestureHandler), null);
    public static readonly BindableProperty SwipedCommandProperty = BindableProperty.CreateAttached("SwipedCommand", typeof(ICommand), typeof(GestureHandler), null);
    public static readonly BindableProperty SwipedCommandParameterProperty = BindableProperty.CreateAttached("SwipedCommandParameter", typeof(object), typeof(GestureHandler), null);
    public static readonly BindableProperty PinchingCommandProperty = BindableProperty.CreateAttached("PinchingCommand", typeof(ICommand), typeof(GestureHandler), null);
    public static readonly BindableProperty PinchingCommandParameterProperty = BindableProperty.CreateAttached("PinchingCommandParameter", typeof(object), typeof(GestureHandler), null);
    public static readonly BindableProperty PinchedCommandProperty = BindableProperty.CreateAttached("PinchedCommand", typeof(ICommand), typeof(GestureHandler), null);
    public static readonly BindableProperty PinchedCommandParameterProperty = BindableProperty.CreateAttached("PinchedCommandParameter", typeof(object), typeof(GestureHandler), null);
    public static readonly BindableProperty RotatingCommandProperty = BindableProperty.CreateAttached("RotatingCommand", typeof(ICommand), typeof(GestureHandler), null);
    public static readonly BindableProperty RotatingCommandParameterProperty = BindableProperty.CreateAttached("RotatingCommandParameter", typeof(object), typeof(GestureHandler), null);
    public static readonly BindableProperty RotatedCommandProperty = BindableProperty.CreateAttached("RotatedCommand", typeof(ICommand), typeof(GestureHandler), null);
    public static readonly BindableProperty RotatedCommandParameterProperty = BindableProperty.CreateAttached("RotatedCommandParameter", typeof(object), typeof(GestureHandler), null);
    /// <summary>
    /// The three mouse commands are separate keys but share the MouseEventArgs type, which carries
    /// no data. The same is true of taps, long presses, swipes, pinches, rotations and the scroll
    /// wheel, so a command or subscriber only learns that the gesture happened and, through the
    /// sender, on which control.
    /// </summary>
    public static readonly BindableProperty MouseEnteredCommandProperty = BindableProperty.CreateAttached("MouseEnteredCommand", typeof(ICommand), typeof(GestureHandler), null);
    public static readonly BindableProperty MouseEnteredCommandParameterProperty = BindableProperty.CreateAttached("MouseEnteredCommandParameter", typeof(object), typeof(GestureHandler), null);
    public static readonly BindableProperty MouseExitedCommandProperty = BindableProperty.CreateAttached("MouseExitedCommand", typeof(ICommand), typeof(GestureHandler), null);
    public static readonly BindableProperty MouseExitedCommandParameterProperty = BindableProperty.CreateAttached("MouseExitedCommandParameter", typeof(object), typeof(GestureHandler), null);
    public static readonly BindableProperty MouseMovedCommandProperty = BindableProperty.CreateAttached("MouseMovedCommand", typeof(ICommand), typeof(GestureHandler), null);
    public static readonly BindableProperty MouseMovedCommandParameterProperty = BindableProperty.CreateAttached("MouseMovedCommandParameter", typeof(object), typeof(GestureHandler), null);
    /// <summary>
    /// Every command property defaults to null, and Raise then skips the command while still
    /// raising the event.
    /// </summary>
    public static readonly BindableProperty ScrollWheelChangedCommandProperty = BindableProperty.CreateAttached("ScrollWheelChangedCommand", typeof(ICommand), typeof(GestureHandler), null);
    public static readonly BindableProperty ScrollWheelChangedCommandParameterProperty = BindableProperty.CreateAttached("ScrollWheelChangedCommandParameter", typeof(object), typeof(GestureHandler), null);

    /// <summary>
    /// The control that owns this handler: the sender of every event and the holder of the
    /// command values.
    /// </summary>
    private readonly BindableObject element;

    /// <summary>
    /// The element must not be null. Each On... call reaches element.GetValue, which would throw
    /// NullReferenceException, even when nobody is listening.
    /// </summary>
    public GestureHandler(BindableObject element)
    {
        this.element = element;
    }

    /// <summary>
    /// These are plain multicast events with no custom add or remove. Raise calls their subscribers
    /// synchronously, in subscription order, before it looks at any bound command.
    /// </summary>
    public event EventHandler<DownUpEventArgs> Down;
    public event EventHandler<DownUpEventArgs> Up;
    public event EventHandler<TapEventArgs> Tapping;
    public event EventHandler<TapEventArgs> Tapped;
    public event EventHandler<TapEventArgs> DoubleTapped;
    public event EventHandler<LongPressEventArgs> LongPressing;
    public event EventHandler<LongPressEventArgs> LongPressed;
    public event EventHandler<PanEventArgs> Panning;
    public event EventHandler<PanEventArgs> Panned;
    public event EventHandler<SwipeEventArgs> Swiped;
    public event EventHandler<PinchEventArgs> Pinching;
    public event EventHandler<PinchEventArgs> Pinched;
    public event EventHandler<RotateEventArgs> Rotating;
    public event EventHandler<RotateEventArgs> Rotated;
    public event EventHandler<MouseEventArgs> MouseEntered;
    public event EventHandler<MouseEventArgs> MouseExited;
    public event EventHandler<MouseEventArgs> MouseMoved;
    public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged;

    /// <summary>
    /// Each On... method must pass its own event together with its own command and parameter keys.
    /// Pairing them wrongly would run one gesture's command for another.
    /// </summary>
    public void OnDown(DownUpEventArgs e) => Raise(Down, DownCommandProperty, DownCommandParameterProperty, e);
    public void OnUp(DownUpEventArgs e) => Raise(Up, UpCommandProperty, UpCommandParameterProperty, e);
    public void OnTapping(TapEventArgs e) => Raise(Tapping, TappingCommandProperty, TappingCommandParameterProperty, e);
    public void OnTapped(TapEventArgs e) => Raise(Tapped, TappedCommandProperty, TappedCommandParameterProperty, e);
    public void OnDoubleTapped(TapEventArgs e) => Raise(DoubleTapped, DoubleTappedCommandProperty, DoubleTappedCommandParameterProperty, e);
    public void OnLongPressing(LongPressEventArgs e) => Raise(LongPressing, LongPressingCommandProperty, LongPressingCommandParameterProperty, e);
    public void OnLongPressed(LongPressEventArgs e) => Raise(LongPressed, LongPressedCommandProperty, LongPressedCommandParameterProperty, e);
    /// <summary>
    /// Panning and Panned are raised once per call. Calling OnPanning repeatedly during a drag
    /// makes the subscribers and the command run on each call.
    /// </summary>
    public void OnPanning(PanEventArgs e) => Raise(Panning, PanningCommandProperty, PanningCommandParameterProperty, e);
    public void OnPanned(PanEventArgs e) => Raise(Panned, PannedCommandProperty, PannedCommandParameterProperty, e);
    public void OnSwiped(SwipeEventArgs e) => Raise(Swiped, SwipedCommandProperty, SwipedCommandParameterProperty, e);
    public void OnPinching(PinchEventArgs e) => Raise(Pinching, PinchingCommandProperty, PinchingCommandParameterProperty, e);
    public void OnPinched(PinchEventArgs e) => Raise(Pinched, PinchedCommandProperty, PinchedCommandParameterProperty, e);
    public void OnRotating(RotateEventArgs e) => Raise(Rotating, RotatingCommandProperty, RotatingCommandParameterProperty, e);
    public void OnRotated(RotateEventArgs e) => Raise(Rotated, RotatedCommandProperty, RotatedCommandParameterProperty, e);
    public void OnMouseEntered(MouseEventArgs e) => Raise(MouseEntered, MouseEnteredCommandProperty, MouseEnteredCommandParameterProperty, e);
    public void OnMouseExited(MouseEventArgs e) => Raise(MouseExited, MouseExitedCommandProperty, MouseExitedCommandParameterProperty, e);
    public void OnMouseMoved(MouseEventArgs e) => Raise(MouseMoved, MouseMovedCommandProperty, MouseMovedCommandParameterProperty, e);
    public void OnScrollWheelChanged(ScrollWheelEventArgs e) => Raise(ScrollWheelChanged, ScrollWheelChangedCommandProperty, ScrollWheelChangedCommandParameterProperty, e);

    /// <summary>
    /// Raises the event, then runs the command with its CommandParameter, or with the event args
    /// when no parameter is set, if the command can execute.
    /// </summary>
    private void Raise<T>(EventHandler<T> handler, BindableProperty commandProperty, BindableProperty parameterProperty, T e) where T : EventArgs
    {
        // The sender is the control, not this handler, so subscribers shared across several
        // controls can tell which one moved. If a subscriber throws, the exception leaves Raise
        // and the command is not run.
        handler?.Invoke(element, e);
        // GetValue returns whatever is currently bound on the element, null when no command was
        // set.
        var command = (ICommand)element.GetValue(commandProperty);
        // For example, with TappedCommandParameter unset, the command receives the TapEventArgs;
        // with it set to "A1", it receives "A1". A parameter explicitly set to null also falls
        // back to the event args.
        var parameter = element.GetValue(parameterProperty) ?? e;
        // CanExecute and Execute receive the same parameter. When CanExecute returns false, the
        // command is skipped silently, and the event has already been raised.
        if (command != null && command.CanExecute(parameter))
            command.Execute(parameter);
    }
}
