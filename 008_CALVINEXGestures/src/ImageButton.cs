using Microsoft.Maui.Controls;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace CALVINEX.Gestures;

/// <summary>
/// Gesture-aware version of Microsoft.Maui.Controls.ImageButton.
/// </summary>
public class ImageButton : Microsoft.Maui.Controls.ImageButton, IGestureAwareControl
{
    /// <summary>
    /// This stays null until the GestureHandler getter first runs. Read the property rather than
    /// this field so the handler is never used before it has been created.
    /// </summary>
    private GestureHandler gestureHandler;

    /// <summary>
    /// Class constructor which hooks up the Loaded and Unloaded handlers.
    /// The GestureHandler is created on first access.
    /// </summary>
    public ImageButton()
    {
        // The handlers are static methods on LoadedHelper, so the subscription does not capture
        // any per-instance state. This subscription is never removed, so it lasts as long as the
        // control does.
        Loaded += LoadedHelper.Element_Loaded;
        // This is paired with the Loaded subscription above. Keep both so every Loaded this
        // control receives has a matching Unloaded.
        Unloaded += LoadedHelper.Element_Unloaded;
    }

    /// <summary>
    /// This is the single point of access to the gesture handler. Every event accessor below goes
    /// through it instead of the field, which guarantees the handler exists before a delegate is
    /// added or removed.
    /// </summary>
    public GestureHandler GestureHandler
    {
        get {
            // The handler is built on first use, and it is created at most once per control
            // because later reads return the stored instance. Any event subscription reaches this
            // getter, so subscribing is enough to create the handler. Reading a command property
            // does not create it, because those values are stored on the control itself.
            return gestureHandler ?? (gestureHandler = new GestureHandler(this));
        }
    }

    #region Down

    /// <summary>
    /// Exposes the specialized Down event to the end user.
    /// </summary>
    public event EventHandler<DownUpEventArgs> Down
    {
        // The delegate is stored on the handler, not on this control, so the handler is what
        // raises Down. PropertyChanged is then raised with the event's name, which lets observers
        // react to a change in subscriptions. This runs on every add, including when the same
        // delegate is added again.
        add { GestureHandler.Down += value; OnPropertyChanged(nameof(Down)); }
        // PropertyChanged is raised even when the delegate was never subscribed. In that case
        // removing it leaves the handler's list as it was, but observers are still told about it.
        remove { GestureHandler.Down -= value; OnPropertyChanged(nameof(Down)); }
    }

    /// <summary>
    /// Bindable propert container for the DownCommand data.
    /// </summary>
    public static readonly BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;

    /// <summary>
    /// Exposes the custom ICommand associated with this control for access via
    /// a ViewModel.
    /// </summary>
    public ICommand DownCommand {
        // An unset property gives null, and the cast passes null through. A bound value that is
        // not an ICommand makes this cast throw InvalidCastException.
        get { return (ICommand)GetValue(DownCommandProperty); }
        set { SetValue(DownCommandProperty, value); }
    }

    /// <summary>
    /// Bindable propert container for the DownCommandParameter data.
    /// </summary>
    public static readonly BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;

    /// <summary>
    /// Exposes the custom ICommand's own required C# property for access via
    /// a ViewModel.
    /// </summary>
    public object DownCommandParameter {
        // The value is returned uncast, so any object, including null, can reach the command as
        // its parameter.
        get { return GetValue(DownCommandParameterProperty); }
        set { SetValue(DownCommandParameterProperty, value); }
    }

    #endregion

    #region Up

    /// <summary>
    /// Exposes the specialized Up event to the end user.
    /// </summary>
    public event EventHandler<DownUpEventArgs> Up
    {
        // The Up pattern is the same as Down. Subscribing creates the handler if needed and then
        // raises PropertyChanged with the name "Up".
        add { GestureHandler.Up += value; OnPropertyChanged(nameof(Up)); }
        remove { GestureHandler.Up -= value; OnPropertyChanged(nameof(Up)); }
    }

    /// <summary>
    /// Bindable propert container for the UpCommand data.
    /// </summary>
    public static readonly BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;

    /// <summary>
    /// Exposes the custom ICommand associated with this control for access via
    /// a ViewModel.
    /// </summary>
    public ICommand UpCommand {
        // The cast throws if something other than an ICommand is stored. An unset value reads as
        // null.
        get { return (ICommand)GetValue(UpCommandProperty); }
        set { SetValue(UpCommandProperty, value); }
    }

    /// <summary>
    /// Bindable propert container for the UpCommandParameter data.
    /// </summary>
    public static readonly BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;

    /// <summary>
    /// Exposes the custom ICommand's own required C# property for access via
    /// a ViewModel.
    /// </summary>
    public object UpCommandParameter {
        get { return GetValue(UpCommandParameterProperty); }
        set { SetValue(UpCommandParameterProperty, value); }
    }

    #endregion

    #region Tapping

    /// <summary>
    /// Exposes the specialized Tapping event to the end user.
    /// </summary>
    public event EventHandler<TapEventArgs> Tapping
    {
        // Tapping and Tapped are separate events with separate handler lists. Subscribing to one
        // does not subscribe to the other.
        add { GestureHandler.Tapping += value; OnPropertyChanged(nameof(Tapping)); }
        remove { GestureHandler.Tapping -= value; OnPropertyChanged(nameof(Tapping)); }
    }

    /// <summary>
    /// Bindable propert container for the TappingCommand data.
    /// </summary>
    public static readonly BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;

    /// <summary>
    /// Exposes the custom ICommand associated with this control for access via
    /// a ViewModel.
    /// </summary>
    public ICommand TappingCommand {
        get { return (ICommand)GetValue(TappingCommandProperty); }
        set { SetValue(TappingCommandProperty, value); }
    }

    /// <summary>
    /// Bindable propert container for the TappingCommandParameter data.
    /// </summary>
    public static readonly BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;

    /// <summary>
    /// Exposes the custom ICommand's own required C# property for access via
    /// a ViewModel.
    /// </summary>
    public object TappingCommandParameter {
        get { return GetValue(TappingCommandParameterProperty); }
        set { SetValue(TappingCommandParameterProperty, value); }
    }

    #endregion

    #region Tapped

    /// <summary>
    /// Exposes the specialized Tapped event to the end user.
    /// </summary>
    public event EventHandler<TapEventArgs> Tapped
    {
        // Subscribing here creates the handler if needed and raises PropertyChanged with the name
        // "Tapped".
        add { GestureHandler.Tapped += value; OnPropertyChanged(nameof(Tapped)); }
        remove { GestureHandler.Tapped -= value; OnPropertyChanged(nameof(Tapped)); }
    }

    /// <summary>
    /// Bindable propert container for the TappedCommand data.
    /// </summary>
    public static readonly BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;

    /// <summary>
    /// Exposes the custom ICommand associated with this control for access via
    /// a ViewModel.
    /// </summary>
    public ICommand TappedCommand {
        get { return (ICommand)GetValue(TappedCommandProperty); }
        set { SetValue(TappedCommandProperty, value); }
    }

    /// <summary>
    /// Bindable propert container for the TappedCommandParameter data.
    /// </summary>
    public static readonly BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;

    /// <summary>
    /// Exposes the custom ICommand's own required C# property for access via
    /// a ViewModel.
    /// </summary>
    public object TappedCommandParameter {
        get { return GetValue(TappedCommandParameterProperty); }
        set { SetValue(TappedCommandParameterProperty, value); }
    }

    #endregion

    #region DoubleTapped

    /// <summary>
    /// Exposes the specialized DoubleTapped event to the end user.
    /// </summary>
    public event EventHandler<TapEventArgs> DoubleTapped
    {
        // Subscribing to DoubleTapped goes to the handler's own list and does not affect Tapped
        // subscribers.
        add { GestureHandler.DoubleTapped += value; OnPropertyChanged(nameof(DoubleTapped)); }
        remove { GestureHandler.DoubleTapped -= value; OnPropertyChanged(nameof(DoubleTapped)); }
    }

    /// <summary>
    /// Bindable propert container for the DoubleTappedCommand data.
    /// </summary>
    public static readonly BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;

    /// <summary>
    /// Exposes the custom ICommand associated with this control for access via
    /// a ViewModel.
    /// </summary>
    public ICommand DoubleTappedCommand {
        get { return (ICommand)GetValue(DoubleTappedCommandProperty); }
        set { SetValue(DoubleTappedCommandProperty, value); }
    }

    /// <summary>
    /// Bindable propert container for the DoubleTappedCommandParameter data.
    /// </summary>
    public static readonly BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;

    /// <summary>
    /// Exposes the custom ICommand's own required C# property for access via
    /// a ViewModel.
    /// </summary>
    public object DoubleTappedCommandParameter {
        get { return GetValue(DoubleTappedCommandParameterProperty); }
        set { SetValue(DoubleTappedCommandParameterProperty, value); }
    }

    #endregion

    #region LongPressing

    /// <summary>
    /// Exposes the specialized LongPressing event to the end user.
    /// </summary>
    public event EventHandler<LongPressEventArgs> LongPressing
    {
        // LongPressing and LongPressed have separate subscriber lists. Both use
        // LongPressEventArgs.
        add { GestureHandler.LongPressing += value; OnPropertyChanged(nameof(LongPressing)); }
        remove { GestureHandler.LongPressing -= value; OnPropertyChanged(nameof(LongPressing)); }
    }

    /// <summary>
    /// Bindable propert container for the LongPressingCommand data.
    /// </summary>
    public static readonly BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;

    /// <summary>
    /// Exposes the custom ICommand associated with this control for access via
    /// a ViewModel.
    /// </summary>
    public ICommand LongPressingCommand {
        get { return (ICommand)GetValue(LongPressingCommandProperty); }
        set { SetValue(LongPressingCommandProperty, value); }
    }

    /// <summary>
    /// Bindable propert container for the LongPressingCommandParameter data.
    /// </summary>
    public static readonly BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;

    /// <summary>
    /// Exposes the custom ICommand's own required C# property for access via
    /// a ViewModel.
    /// </summary>
    public object LongPressingCommandParameter {
        get { return GetValue(LongPressingCommandParameterProperty); }
        set { SetValue(LongPressingCommandParameterProperty, value); }
    }

    #endregion

    #region LongPressed

    /// <summary>
    /// Exposes the specialized LongPressed event to the end user.
    /// </summary>
    public event EventHandler<LongPressEventArgs> LongPressed
    {
        // Subscribing here creates the handler if needed and raises PropertyChanged with the name
        // "LongPressed".
        add { GestureHandler.LongPressed += value; OnPropertyChanged(nameof(LongPressed)); }
        remove { GestureHandler.LongPressed -= value; OnPropertyChanged(nameof(LongPressed)); }
    }

    /// <summary>
    /// Bindable propert container for the LongPressedCommand data.
    /// </summary>
    public static readonly BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;

    /// <summary>
    /// Exposes the custom ICommand associated with this control for access via
    /// a ViewModel.
    /// </summary>
    public ICommand LongPressedCommand {
        get { return (ICommand)GetValue(LongPressedCommandProperty); }
        set { SetValue(LongPressedCommandProperty, value); }
    }

    /// <summary>
    /// Bindable propert container for the LongPressedCommandParameter data.
    /// </summary>
    public static readonly BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;

    /// <summary>
    /// Exposes the custom ICommand's own required C# property for access via
    /// a ViewModel.
    /// </summary>
    public object LongPressedCommandParameter {
        get { return GetValue(LongPressedCommandParameterProperty); }
        set { SetValue(LongPressedCommandParameterProperty, value); }
    }

    #endregion

    #region Pinching

    /// <summary>
    /// Exposes the specialized Pinching event to the end user.
    /// </summary>
    public event EventHandler<PinchEventArgs> Pinching
    {
        // Pinching and Pinched share PinchEventArgs, but each keeps its own subscriber list on the
        // handler.
        add { GestureHandler.Pinching += value; OnPropertyChanged(nameof(Pinching)); }
        remove { GestureHandler.Pinching -= value; OnPropertyChanged(nameof(Pinching)); }
    }

    /// <summary>
    /// Bindable propert container for the PinchingCommand data.
    /// </summary>
    public static readonly BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;

    /// <summary>
    /// Exposes the custom ICommand associated with this control for access via
    /// a ViewModel.
    /// </summary>
    public ICommand PinchingCommand {
        get { return (ICommand)GetValue(PinchingCommandProperty); }
        set { SetValue(PinchingCommandProperty, value); }
    }

    /// <summary>
    /// Bindable propert container for the PinchingCommandParameter data.
    /// </summary>
    public static readonly BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;

    /// <summary>
    /// Exposes the custom ICommand's own required C# property for access via
    /// a ViewModel.
    /// </summary>
    public object PinchingCommandParameter {
        get { return GetValue(PinchingCommandParameterProperty); }
        set { SetValue(PinchingCommandParameterProperty, value); }
    }

    #endregion

    #region Pinched

    /// <summary>
    /// Exposes the specialized Pinched event to the end user.
    /// </summary>
    public event EventHandler<PinchEventArgs> Pinched
    {
        add { GestureHandler.Pinched += value; OnPropertyChanged(nameof(Pinched)); }
        remove { GestureHandler.Pinched -= value; OnPropertyChanged(nameof(Pinched)); }
    }

    /// <summary>
    /// Bindable propert container for the PinchedCommand data.
    /// </summary>
    public static readonly BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;

    /// <summary>
    /// Exposes the custom ICommand associated with this control for access via
    /// a ViewModel.
    /// </summary>
    public ICommand PinchedCommand {
        get { return (ICommand)GetValue(PinchedCommandProperty); }
        set { SetValue(PinchedCommandProperty, value); }
    }

    /// <summary>
    /// Bindable propert container for the PinchedCommandParameter data.
    /// </summary>
    public static readonly BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;

    /// <summary>
    /// Exposes the custom ICommand's own required C# property for access via
    /// a ViewModel.
    /// </summary>
    public object PinchedCommandParameter {
        get { return GetValue(PinchedCommandParameterProperty); }
        set { SetValue(PinchedCommandParameterProperty, value); }
    }

    #endregion

    #region Panning

    /// <summary>
    /// Exposes the specialized Panning event to the end user.
    /// </summary>
    public event EventHandler<PanEventArgs> Panning
    {
        // Panning and Panned share PanEventArgs, but each keeps its own subscriber list on the
        // handler.
        add { GestureHandler.Panning += value; OnPropertyChanged(nameof(Panning)); }
        remove { GestureHandler.Panning -= value; OnPropertyChanged(nameof(Panning)); }
    }

    /// <summary>
    /// Bindable propert container for the PanningCommand data.
    /// </summary>
    public static readonly BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;

    /// <summary>
    /// Exposes the custom ICommand associated with this control for access via
    /// a ViewModel.
    /// </summary>
    public ICommand PanningCommand {
        get { return (ICommand)GetValue(PanningCommandProperty); }
        set { SetValue(PanningCommandProperty, value); }
    }

    /// <summary>
    /// Bindable propert container for the PanningCommandParameter data.
    /// </summary>
    public static readonly BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;

    /// <summary>
    /// Exposes the custom ICommand's own required C# property for access via
    /// a ViewModel.
    /// </summary>
    public object PanningCommandParameter {
        get { return GetValue(PanningCommandParameterProperty); }
        set { SetValue(PanningCommandParameterProperty, value); }
    }

    #endregion

    #region Panned

    /// <summary>
    /// Exposes the specialized Panned event to the end user.
    /// </summary>
    public event EventHandler<PanEventArgs> Panned
    {
        add { GestureHandler.Panned += value; OnPropertyChanged(nameof(Panned)); }
        remove { GestureHandler.Panned -= value; OnPropertyChanged(nameof(Panned)); }
    }

    /// <summary>
    /// Bindable propert container for the PannedCommand data.
    /// </summary>
    public static readonly BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;

    /// <summary>
    /// Exposes the custom ICommand associated with this control for access via
    /// a ViewModel.
    /// </summary>
    public ICommand PannedCommand {
        get { return (ICommand)GetValue(PannedCommandProperty); }
        set { SetValue(PannedCommandProperty, value); }
    }

    /// <summary>
    /// Bindable propert container for the PannedCommandParameter data.
    /// </summary>
    public static readonly BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;

    /// <summary>
    /// Exposes the custom ICommand's own required C# property for access via
    /// a ViewModel.
    /// </summary>
    public object PannedCommandParameter {
        get { return GetValue(PannedCommandParameterProperty); }
        set { SetValue(PannedCommandParameterProperty, value); }
    }

    #endregion

    #region Swiped

    /// <summary>
    /// Exposes the specialized Swiped event to the end user.
    /// </summary>
    public event EventHandler<SwipeEventArgs> Swiped
    {
        // Swiped has a single event, unlike the ongoing/finished pairs above. It is still
        // forwarded to the handler the same way.
        add { GestureHandler.Swiped += value; OnPropertyChanged(nameof(Swiped)); }
        remove { GestureHandler.Swiped -= value; OnPropertyChanged(nameof(Swiped)); }
    }

    /// <summary>
    /// Bindable propert container for the SwipedCommand data.
    /// </summary>
    public static readonly BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;

    /// <summary>
    /// Exposes the custom ICommand associated with this control for access via
    /// a ViewModel.
    /// </summary>
    public ICommand SwipedCommand {
        get { return (ICommand)GetValue(SwipedCommandProperty); }
        set { SetValue(SwipedCommandProperty, value); }
    }

    /// <summary>
    /// Bindable propert container for the SwipedCommandParameter data.
    /// </summary>
    public static readonly BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;

    /// <summary>
    /// Exposes the custom ICommand's own required C# property for access via
    /// a ViewModel.
    /// </summary>
    public object SwipedCommandParameter {
        get { return GetValue(SwipedCommandParameterProperty); }
        set { SetValue(SwipedCommandParameterProperty, value); }
    }

    #endregion

    #region Rotating

    /// <summary>
    /// Exposes the specialized Rotating event to the end user.
    /// </summary>
    public event EventHandler<RotateEventArgs> Rotating
    {
        // Rotating and Rotated share RotateEventArgs, but each keeps its own subscriber list on
        // the handler.
        add { GestureHandler.Rotating += value; OnPropertyChanged(nameof(Rotating)); }
        remove { GestureHandler.Rotating -= value; OnPropertyChanged(nameof(Rotating)); }
    }

    /// <summary>
    /// Bindable propert container for the RotatingCommand data.
    /// </summary>
    public static readonly BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;

    /// <summary>
    /// Exposes the custom ICommand associated with this control for access via
    /// a ViewModel.
    /// </summary>
    public ICommand RotatingCommand {
        get { return (ICommand)GetValue(RotatingCommandProperty); }
        set { SetValue(RotatingCommandProperty, value); }
    }

    /// <summary>
    /// Bindable propert container for the RotatingCommandParameter data.
    /// </summary>
    public static readonly BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;

    /// <summary>
    /// Exposes the custom ICommand's own required C# property for access via
    /// a ViewModel.
    /// </summary>
    public object RotatingCommandParameter {
        get { return GetValue(RotatingCommandParameterProperty); }
        set { SetValue(RotatingCommandParameterProperty, value); }
    }

    #endregion

    #region Rotated

    /// <summary>
    /// Exposes the specialized Rotated event to the end user.
    /// </summary>
    public event EventHandler<RotateEventArgs> Rotated
    {
        add { GestureHandler.Rotated += value; OnPropertyChanged(nameof(Rotated)); }
        remove { GestureHandler.Rotated -= value; OnPropertyChanged(nameof(Rotated)); }
    }

    /// <summary>
    /// Bindable propert container for the RotatedCommand data.
    /// </summary>
    public static readonly BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;

    /// <summary>
    /// Exposes the custom ICommand associated with this control for access via
    /// a ViewModel.
    /// </summary>
    public ICommand RotatedCommand {
        get { return (ICommand)GetValue(RotatedCommandProperty); }
        set { SetValue(RotatedCommandProperty, value); }
    }

    /// <summary>
    /// Bindable propert container for the RotatedCommandParameter data.
    /// </summary>
    public static readonly BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;

    /// <summary>
    /// Exposes the custom ICommand's own required C# property for access via
    /// a ViewModel.
    /// </summary>
    public object RotatedCommandParameter {
        get { return GetValue(RotatedCommandParameterProperty); }
        set { SetValue(RotatedCommandParameterProperty, value); }
    }

    #endregion

    #region MouseEntered

    /// <summary>
    /// Exposes the specialized MouseEntered event to the end user.
    /// </summary>
    public event EventHandler<MouseEventArgs> MouseEntered
    {
        // The mouse events follow the same forwarding pattern. Each one creates the handler on
        // first subscription and raises PropertyChanged with the event's name.
        add { GestureHandler.MouseEntered += value; OnPropertyChanged(nameof(MouseEntered)); }
        remove { GestureHandler.MouseEntered -= value; OnPropertyChanged(nameof(MouseEntered)); }
    }

    /// <summary>
    /// Bindable propert container for the MouseEnteredCommand data.
    /// </summary>
    public static readonly BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;

    /// <summary>
    /// Exposes the custom ICommand associated with this control for access via
    /// a ViewModel.
    /// </summary>
    public ICommand MouseEnteredCommand {
        get { return (ICommand)GetValue(MouseEnteredCommandProperty); }
        set { SetValue(MouseEnteredCommandProperty, value); }
    }

    /// <summary>
    /// Bindable propert container for the MouseEnteredCommandParameter data.
    /// </summary>
    public static readonly BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;

    /// <summary>
    /// Exposes the custom ICommand's own required C# property for access via
    /// a ViewModel.
    /// </summary>
    public object MouseEnteredCommandParameter {
        get { return GetValue(MouseEnteredCommandParameterProperty); }
        set { SetValue(MouseEnteredCommandParameterProperty, value); }
    }

    #endregion

    #region MouseMoved

    /// <summary>
    /// Exposes the specialized MouseMoved event to the end user.
    /// </summary>
    public event EventHandler<MouseEventArgs> MouseMoved
    {
        add { GestureHandler.MouseMoved += value; OnPropertyChanged(nameof(MouseMoved)); }
        remove { GestureHandler.MouseMoved -= value; OnPropertyChanged(nameof(MouseMoved)); }
    }

    /// <summary>
    /// Bindable propert container for the MouseMovedCommand data.
    /// </summary>
    public static readonly BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;

    /// <summary>
    /// Exposes the custom ICommand associated with this control for access via
    /// a ViewModel.
    /// </summary>
    public ICommand MouseMovedCommand {
        get { return (ICommand)GetValue(MouseMovedCommandProperty); }
        set { SetValue(MouseMovedCommandProperty, value); }
    }

    /// <summary>
    /// Bindable propert container for the MouseMovedCommandParameter data.
    /// </summary>
    public static readonly BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;

    /// <summary>
    /// Exposes the custom ICommand's own required C# property for access via
    /// a ViewModel.
    /// </summary>
    public object MouseMovedCommandParameter {
        get { return GetValue(MouseMovedCommandParameterProperty); }
        set { SetValue(MouseMovedCommandParameterProperty, value); }
    }

    #endregion

    #region MouseExited

    /// <summary>
    /// Exposes the specialized MouseExited event to the end user.
    /// </summary>
    public event EventHandler<MouseEventArgs> MouseExited
    {
        add { GestureHandler.MouseExited += value; OnPropertyChanged(nameof(MouseExited)); }
        remove { GestureHandler.MouseExited -= value; OnPropertyChanged(nameof(MouseExited)); }
    }

    /// <summary>
    /// Bindable propert container for the MouseExitedCommand data.
    /// </summary>
    public static readonly BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;

    /// <summary>
    /// Exposes the custom ICommand associated with this control for access via
    /// a ViewModel.
    /// </summary>
    public ICommand MouseExitedCommand {
        get { return (ICommand)GetValue(MouseExitedCommandProperty); }
        set { SetValue(MouseExitedCommandProperty, value); }
    }

    /// <summary>
    /// Bindable propert container for the MouseExitedCommandParameter data.
    /// </summary>
    public static readonly BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;

    /// <summary>
    /// Exposes the custom ICommand's own required C# property for access via
    /// a ViewModel.
    /// </summary>
    public object MouseExitedCommandParameter {
        get { return GetValue(MouseExitedCommandParameterProperty); }
        set { SetValue(MouseExitedCommandParameterProperty, value); }
    }

    #endregion

    #region ScrollWheelChanged

    /// <summary>
    /// Exposes the specialized ScrollWheelChanged event to the end user.
    /// </summary>
    public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
    {
        // ScrollWheelChanged uses ScrollWheelEventArgs. Like every event here, it is stored only
        // on the handler.
        add { GestureHandler.ScrollWheelChanged += value; OnPropertyChanged(nameof(ScrollWheelChanged)); }
        remove { GestureHandler.ScrollWheelChanged -= value; OnPropertyChanged(nameof(ScrollWheelChanged)); }
    }

    /// <summary>
    /// Bindable propert container for the ScrollWheelChangedCommand data.
    /// </summary>
    public static readonly BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;

    /// <summary>
    /// Exposes the custom ICommand associated with this control for access via
    /// a ViewModel.
    /// </summary>
    public ICommand ScrollWheelChangedCommand {
        // The cast throws InvalidCastException for a non-ICommand value. An unset value gives
        // null.
        get { return (ICommand)GetValue(ScrollWheelChangedCommandProperty); }
        set { SetValue(ScrollWheelChangedCommandProperty, value); }
    }

    /// <summary>
    /// Bindable propert container for the ScrollWheelChangedCommandParameter data.
    /// </summary>
    public static readonly BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;

    /// <summary>
    /// Exposes the custom ICommand's own required C# property for access via
    /// a ViewModel.
    /// </summary>
    public object ScrollWheelChangedCommandParameter {
        // The parameter is returned as stored. Null is allowed and is passed through unchanged.
        get { return GetValue(ScrollWheelChangedCommandParameterProperty); }
        set { SetValue(ScrollWheelChangedCommandParameterProperty, value); }
    }

    #endregion
}
