/*
 * Extends the MAUI progress bar with gesture, mouse and scroll-wheel events, plus matching command
 * and command-parameter properties, but handles no input itself. Each event accessor passes the
 * subscription to a single GestureHandler. The control creates that handler lazily, passing itself
 * in, and then raises PropertyChanged under the event's name. Command and parameter values are
 * kept in the control's own bindable value store. They are keyed by static BindableProperty
 * objects that belong to GestureHandler and are re-exposed here under the same names. The
 * constructor also attaches two static LoadedHelper handlers to the Loaded and Unloaded events of
 * every instance.
 */
namespace CALVINEX.Gestures
{
/// <summary>
/// Usable anywhere a standard ProgressBar is expected; no base member is overridden, and the added
/// members only route to the gesture handler or to shared bindable properties.
/// </summary>
public class ProgressBar : 
#pragma warning disable CS0108
    Microsoft.Maui.Controls.ProgressBar, IGestureAwareControl
#pragma warning restore CS0108
{
    /// <summary>
    /// Wires lifecycle events only; the gesture handler is not created here but on the first read
    /// of the GestureHandler property.
    /// </summary>
    public ProgressBar()
	{
        // Static method groups are attached, so the same two handlers serve every instance and can
        // tell instances apart only through the event's sender.
        Loaded += LoadedHelper.Element_Loaded;
        // Both handlers stay attached for the control's lifetime, because nothing in this class
        // detaches them, and MAUI may raise Loaded and Unloaded more than once for the same
        // instance.
        Unloaded += LoadedHelper.Element_Unloaded;
    }



    /// <summary>
    /// Backing field for the lazily created handler; it stays null until the GestureHandler getter
    /// first runs and is never reset afterwards in this class.
    /// </summary>
    private GestureHandler gestureHandler;
    public GestureHandler GestureHandler
    {
        get 
        {
            // The first call builds the handler with this control as its owner and stores it, and
            // every later call returns that same instance, so all eighteen events below share one
            // handler and one set of delegate lists.
            return gestureHandler ?? (gestureHandler = new GestureHandler(this));
            
        }
    }



    #region Изменения DownUp
    /// <summary>
    /// Событие нажатие (аппаратное)
    /// </summary>
#pragma warning disable CS0109
    public new event EventHandler<DownUpEventArgs> Down
#pragma warning restore CS0109
    {
        // Subscribing goes through the GestureHandler property, so the first add on any gesture
        // event is what creates the handler; the delegate ends up on the handler, not on this
        // control.
        add
        {
            GestureHandler.Down += value;
            // PropertyChanged fires with the event name after every add, whether or not the
            // handler's list actually changed, so a listener that filters PropertyChanged by name
            // sees "Down" on each subscription.
            OnPropertyChanged(nameof(Down));
        }
        // Removal also reads the property, so unsubscribing before any add still creates the
        // handler just to remove from it, and the notification below fires as well.
        remove
        {
            GestureHandler.Down -= value;
            OnPropertyChanged(nameof(Down));
        }
    }

    /// <summary>
    /// The value lives on this control, not on the handler; the getter casts whatever the shared
    /// key holds, so a null value comes back as null and any non-ICommand value would make the cast
    /// throw.
    /// </summary>
    public System.Windows.Input.ICommand DownCommand { get => (System.Windows.Input.ICommand)GetValue(GestureHandler.DownCommandProperty); set => SetValue(GestureHandler.DownCommandProperty, value); }
    /// <summary>
    /// This is the same BindableProperty object as GestureHandler.DownCommandProperty, not a copy,
    /// so either key used with SetValue on this control writes the same slot. Reading the static
    /// field here runs GestureHandler's static initialization first, so the alias sees the value
    /// GestureHandler's initializer assigned.
    /// </summary>
    public static new readonly BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;
    /// <summary>
    /// Untyped, so any object, including null, is stored as is; within this class nothing reads it
    /// except this getter.
    /// </summary>
    public object DownCommandParameter { get => GetValue(GestureHandler.DownCommandParameterProperty); set => SetValue(GestureHandler.DownCommandParameterProperty, value); }
    public static new readonly BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;

    #region DownUp
    /// <summary>
    /// Событие отпускания (аппаратное)
    /// </summary>
#pragma warning disable CS0109
    public new event EventHandler<DownUpEventArgs> Up
#pragma warning restore CS0109
    {
        add
        {
            // Up follows the same handler and notify-after-change steps as Down, but it has its
            // own handler event and its own command keys.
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
    /// Independent of DownCommand: setting one never sets the other, so handling both press and
    /// release by command needs both properties set.
    /// </summary>
    public System.Windows.Input.ICommand UpCommand { get => (System.Windows.Input.ICommand)GetValue(GestureHandler.UpCommandProperty); set => SetValue(GestureHandler.UpCommandProperty, value); }
    public static new readonly BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;
    public object UpCommandParameter { get => GetValue(GestureHandler.UpCommandParameterProperty); set => SetValue(GestureHandler.UpCommandParameterProperty, value); }
    public static new readonly BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;
    #endregion
    #endregion


    #region Изменения Tap // DoubeTap // LongPress
    #region Tap
    /// <summary>
    /// Событие касания
    /// </summary>
#pragma warning disable CS0109
    public new event EventHandler<TapEventArgs> Tapping
#pragma warning restore CS0109
    {
        add
        {
            // Tapping and Tapped share TapEventArgs but forward to different handler events, so
            // subscribing to one does not subscribe to the other.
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
    /// Here GestureHandler names the type, not the property. C# resolves a lookup of a static
    /// member, made through a name that is both a property and its own type, to the type. So
    /// reading or writing this command never creates the handler.
    /// </summary>
    public System.Windows.Input.ICommand TappingCommand
    {
        get => (System.Windows.Input.ICommand)GetValue(GestureHandler.TappingCommandProperty);
        set => SetValue(GestureHandler.TappingCommandProperty, value);
    }
    /// <summary>
    /// Exposing the key on this control type lets markup and code refer to it as
    /// ProgressBar.TappingCommandProperty while still addressing the property GestureHandler
    /// registered.
    /// </summary>
    public static new readonly BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;
    public object TappingCommandParameter
    {
        get => GetValue(GestureHandler.TappingCommandParameterProperty);
        set => SetValue(GestureHandler.TappingCommandParameterProperty, value);
    }
    public static new readonly BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;

    /// <summary>
    /// Событие нажатия
    /// </summary>
#pragma warning disable CS0109
    public new event EventHandler<TapEventArgs> Tapped
#pragma warning restore CS0109
    {
        add 
        { 
            // Forward first, notify second: listeners reacting to the notification run only after
            // the handler already holds the new delegate.
            GestureHandler.Tapped += value;
            OnPropertyChanged(nameof(Tapped));
        }
        remove 
        { 
            GestureHandler.Tapped -= value;
            OnPropertyChanged(nameof(Tapped));
        }
    }
    /// <summary>
    /// A command set here stays in the control's value store even if no Tapped handler is ever
    /// attached, since it does not depend on the handler's delegate list.
    /// </summary>
    public System.Windows.Input.ICommand TappedCommand 
    {
        get => (System.Windows.Input.ICommand)GetValue(GestureHandler.TappedCommandProperty);
        set => SetValue(GestureHandler.TappedCommandProperty, value);
    }
    public static new readonly BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;
    public object TappedCommandParameter 
    { 
        get => GetValue(GestureHandler.TappedCommandParameterProperty);
        set => SetValue(GestureHandler.TappedCommandParameterProperty, value);
    }
    public static new readonly BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;
    #endregion

    #region DoubleTap
    /// <summary>
    /// Событие двойного нажатия
    /// </summary>
#pragma warning disable CS0109
    public new event EventHandler<TapEventArgs> DoubleTapped
#pragma warning restore CS0109
    {
        add
        {
            // DoubleTapped has no in-progress partner, so this gesture has one event, one command
            // and one parameter key.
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
    /// Like the other command properties, this only stores and returns the value; nothing in this
    /// class checks CanExecute or invokes the command.
    /// </summary>
    public System.Windows.Input.ICommand DoubleTappedCommand
    {
        get => (System.Windows.Input.ICommand)GetValue(GestureHandler.DoubleTappedCommandProperty);
        set => SetValue(GestureHandler.DoubleTappedCommandProperty, value);
    }
    public static new readonly BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;
    public object DoubleTappedCommandParameter
    {
        get => GetValue(GestureHandler.DoubleTappedCommandParameterProperty);
        set => SetValue(GestureHandler.DoubleTappedCommandParameterProperty, value);
    }
    public static new readonly BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;
    #endregion

    #region LongPress
    /// <summary>
    /// Событие долгого нажатия
    /// </summary>
#pragma warning disable CS0109
    public new event EventHandler<LongPressEventArgs> LongPressing
#pragma warning restore CS0109
    {
        add
        {
            // LongPressing and LongPressed both carry LongPressEventArgs, and the handler is
            // created on demand exactly as for taps.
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
    /// Reading this property before any long-press subscription returns the stored value without
    /// touching the handler, because it goes through the static key.
    /// </summary>
    public System.Windows.Input.ICommand LongPressingCommand
    {
        get => (System.Windows.Input.ICommand)GetValue(GestureHandler.LongPressingCommandProperty);
        set => SetValue(GestureHandler.LongPressingCommandProperty, value);
    }
    public static new readonly BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;
    public object LongPressingCommandParameter
    {
        get => GetValue(GestureHandler.LongPressingCommandParameterProperty);
        set => SetValue(GestureHandler.LongPressingCommandParameterProperty, value);
    }
    public static new readonly BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;

    /// <summary>
    /// Событие завершения долгого нажатия
    /// </summary>
#pragma warning disable CS0109
    public new event EventHandler<LongPressEventArgs> LongPressed
#pragma warning restore CS0109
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
    public System.Windows.Input.ICommand LongPressedCommand
    {
        get => (System.Windows.Input.ICommand)GetValue(GestureHandler.LongPressedCommandProperty);
        set => SetValue(GestureHandler.LongPressedCommandProperty, value);
    }
    public static new readonly BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;
    public object LongPressedCommandParameter
    {
        get => GetValue(GestureHandler.LongPressedCommandParameterProperty);
        set => SetValue(GestureHandler.LongPressedCommandParameterProperty, value);
    }
    public static new readonly BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;
    #endregion
    #endregion


    #region Изменения Pinch
    /// <summary>
    /// Событие сдвигания
    /// </summary>
#pragma warning disable CS0109
    public new event EventHandler<PinchEventArgs> Pinching
#pragma warning restore CS0109
    {
        add
        {
            // Pinching and Pinched both use PinchEventArgs and forward to the handler events with
            // the same names.
            GestureHandler.Pinching += value;
            OnPropertyChanged(nameof(Pinching));
        }
        remove
        {
            GestureHandler.Pinching -= value;
            OnPropertyChanged(nameof(Pinching));
        }
    }
    public System.Windows.Input.ICommand PinchingCommand
    {
        get => (System.Windows.Input.ICommand)GetValue(GestureHandler.PinchingCommandProperty);
        set => SetValue(GestureHandler.PinchingCommandProperty, value);
    }
    public static new readonly BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;
    public object PinchingCommandParameter
    {
        get => GetValue(GestureHandler.PinchingCommandParameterProperty);
        set => SetValue(GestureHandler.PinchingCommandParameterProperty, value);
    }
    public static new readonly BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;

    /// <summary>
    /// Событие завершения сдвигания
    /// </summary>
#pragma warning disable CS0109
    public new event EventHandler<PinchEventArgs> Pinched
#pragma warning restore CS0109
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
    public System.Windows.Input.ICommand PinchedCommand 
    {
        get => (System.Windows.Input.ICommand)GetValue(GestureHandler.PinchedCommandProperty);
        set => SetValue(GestureHandler.PinchedCommandProperty, value);
    }
    /// <summary>
    /// Every event in this class has exactly one command key and one parameter key, and all of them
    /// are taken from GestureHandler rather than registered here.
    /// </summary>
    public static new readonly BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;
    public object PinchedCommandParameter 
    {
        get => GetValue(GestureHandler.PinchedCommandParameterProperty);
        set => SetValue(GestureHandler.PinchedCommandParameterProperty, value);
    }
    public static new readonly BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;
    #endregion


    #region Изменения Pan // Swipe
    #region Pan
    /// <summary>
    /// Событие перетаскивания
    /// </summary>
#pragma warning disable CS0109
    public new event EventHandler<PanEventArgs> Panning
#pragma warning restore CS0109
    {
        add
        {
            // Pan events use PanEventArgs; as with every accessor here, add and remove pass the
            // value on and notify even when it is null, since no check is made in this class.
            GestureHandler.Panning += value;
            OnPropertyChanged(nameof(Panning));
        }
        remove
        {
            GestureHandler.Panning -= value;
            OnPropertyChanged(nameof(Panning));
        }
    }
    public System.Windows.Input.ICommand PanningCommand
    {
        get => (System.Windows.Input.ICommand)GetValue(GestureHandler.PanningCommandProperty);
        set => SetValue(GestureHandler.PanningCommandProperty, value);
    }
    public static new readonly BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;
    public object PanningCommandParameter
    {
        get => GetValue(GestureHandler.PanningCommandParameterProperty);
        set => SetValue(GestureHandler.PanningCommandParameterProperty, value);
    }
    public static new readonly BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;

    /// <summary>
    /// Событие завершения перетаскивания
    /// </summary>
#pragma warning disable CS0109
    public new event EventHandler<PanEventArgs> Panned
#pragma warning restore CS0109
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
    public System.Windows.Input.ICommand PannedCommand 
    {
        get => (System.Windows.Input.ICommand)GetValue(GestureHandler.PannedCommandProperty);
        set => SetValue(GestureHandler.PannedCommandProperty, value);
    }
    public static new readonly BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;
    public object PannedCommandParameter 
    {
        get => GetValue(GestureHandler.PannedCommandParameterProperty);
        set => SetValue(GestureHandler.PannedCommandParameterProperty, value);
    }
    public static new readonly BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;
    #endregion

    #region Swipe
#pragma warning disable CS0109
    public new event EventHandler<SwipeEventArgs> Swiped
#pragma warning restore CS0109
    {
        add
        {
            // Uses SwipeEventArgs and the same forward-then-notify accessors; there is no matching
            // in-progress swipe event.
            GestureHandler.Swiped += value;
            OnPropertyChanged(nameof(Swiped));
        }
        remove
        {
            GestureHandler.Swiped -= value;
            OnPropertyChanged(nameof(Swiped));
        }
    }
    public System.Windows.Input.ICommand SwipedCommand
    {
        get => (System.Windows.Input.ICommand)GetValue(GestureHandler.SwipedCommandProperty);
        set => SetValue(GestureHandler.SwipedCommandProperty, value);
    }
    public static new readonly BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;
    public object SwipedCommandParameter
    {
        get => GetValue(GestureHandler.SwipedCommandParameterProperty);
        set => SetValue(GestureHandler.SwipedCommandParameterProperty, value);
    }
    public static new readonly BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;
    #endregion
    #endregion


    #region Изменения Rotate
    /// <summary>
    /// Событие вращения
    /// </summary>
#pragma warning disable CS0109
    public new event EventHandler<RotateEventArgs> Rotating
#pragma warning restore CS0109
    {
        add
        {
            // Rotating and Rotated take RotateEventArgs and forward to the handler events with the
            // same names.
            GestureHandler.Rotating += value;
            OnPropertyChanged(nameof(Rotating));
        }
        remove
        {
            GestureHandler.Rotating -= value;
            OnPropertyChanged(nameof(Rotating));
        }
    }
    public System.Windows.Input.ICommand RotatingCommand
    {
        get => (System.Windows.Input.ICommand)GetValue(GestureHandler.RotatingCommandProperty);
        set => SetValue(GestureHandler.RotatingCommandProperty, value);
    }
    public static new readonly BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;
    public object RotatingCommandParameter
    {
        get => GetValue(GestureHandler.RotatingCommandParameterProperty);
        set => SetValue(GestureHandler.RotatingCommandParameterProperty, value);
    }
    public static new readonly BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;

    /// <summary>
    /// Событие завершения вращения
    /// </summary>
#pragma warning disable CS0109
    public new event EventHandler<RotateEventArgs> Rotated
#pragma warning restore CS0109
    {
        // Written on one line, but the steps are in the same order as in the expanded accessors:
        // forward to the handler, then notify.
        add { GestureHandler.Rotated += value; OnPropertyChanged(nameof(Rotated)); }
        remove { GestureHandler.Rotated -= value; OnPropertyChanged(nameof(Rotated)); }
    }
    /// <summary>
    /// Compact form of the same pattern: the command is read from and written to this control's
    /// store under GestureHandler's key.
    /// </summary>
    public System.Windows.Input.ICommand RotatedCommand { get => (System.Windows.Input.ICommand)GetValue(GestureHandler.RotatedCommandProperty); set => SetValue(GestureHandler.RotatedCommandProperty, value); }
    public static new readonly BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;
    public object RotatedCommandParameter { get => GetValue(GestureHandler.RotatedCommandParameterProperty); set => SetValue(GestureHandler.RotatedCommandParameterProperty, value); }
    public static new readonly BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;
    #endregion


    #region Изменения Mouse
    /// <summary>
    /// Событие при входе мыши в область элемента
    /// </summary>
#pragma warning disable CS0109
    public new event EventHandler<MouseEventArgs> MouseEntered
#pragma warning restore CS0109
    {
        add
        {
            // Mouse events use MouseEventArgs and go through the same handler as the touch
            // gestures; the three of them differ only in which handler event they reach.
            GestureHandler.MouseEntered += value;
            OnPropertyChanged(nameof(MouseEntered));
        }
        remove
        {
            GestureHandler.MouseEntered -= value;
            OnPropertyChanged(nameof(MouseEntered));
        }
    }
    public System.Windows.Input.ICommand MouseEnteredCommand
    {
        get => (System.Windows.Input.ICommand)GetValue(GestureHandler.MouseEnteredCommandProperty);
        set => SetValue(GestureHandler.MouseEnteredCommandProperty, value);
    }
    public static new readonly BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;
    public object MouseEnteredCommandParameter
    {
        get => GetValue(GestureHandler.MouseEnteredCommandParameterProperty);
        set => SetValue(GestureHandler.MouseEnteredCommandParameterProperty, value);
    }
    public static new readonly BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;

    /// <summary>
    /// Событие при перемещении мыши по элементу
    /// </summary>
#pragma warning disable CS0109
    public new event EventHandler<MouseEventArgs> MouseMoved
#pragma warning restore CS0109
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
    /// <summary>
    /// The value set here is stored on the control under GestureHandler's key, the same as for
    /// every other command property.
    /// </summary>
    public System.Windows.Input.ICommand MouseMovedCommand
    {
        get => (System.Windows.Input.ICommand)GetValue(GestureHandler.MouseMovedCommandProperty);
        set => SetValue(GestureHandler.MouseMovedCommandProperty, value);
    }
    public static new readonly BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;
    public object MouseMovedCommandParameter
    {
        get => GetValue(GestureHandler.MouseMovedCommandParameterProperty);
        set => SetValue(GestureHandler.MouseMovedCommandParameterProperty, value);
    }
    public static new readonly BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;

    /// <summary>
    /// Событие при выходе мыши за пределы элемента
    /// </summary>
#pragma warning disable CS0109
    public new event EventHandler<MouseEventArgs> MouseExited
#pragma warning restore CS0109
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
    public System.Windows.Input.ICommand MouseExitedCommand
    {
        get => (System.Windows.Input.ICommand)GetValue(GestureHandler.MouseExitedCommandProperty);
        set => SetValue(GestureHandler.MouseExitedCommandProperty, value);
    }
    public static new readonly BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;
    public object MouseExitedCommandParameter
    {
        get => GetValue(GestureHandler.MouseExitedCommandParameterProperty);
        set => SetValue(GestureHandler.MouseExitedCommandParameterProperty, value);
    }
    public static new readonly BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;
    #endregion


    #region Изменения ScrollWheel
    /// <summary>
    /// Событие колесика мыши.
    /// </summary>
#pragma warning disable CS0109
    public new event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
#pragma warning restore CS0109
    {
        add
        {
            // The last gesture event follows the same forward-then-notify pattern, with
            // ScrollWheelEventArgs.
            GestureHandler.ScrollWheelChanged += value;
            OnPropertyChanged(nameof(ScrollWheelChanged));
        }
        remove
        {
            GestureHandler.ScrollWheelChanged -= value;
            OnPropertyChanged(nameof(ScrollWheelChanged));
        }
    }
    public System.Windows.Input.ICommand ScrollWheelChangedCommand
    {
        get => (System.Windows.Input.ICommand)GetValue(GestureHandler.ScrollWheelChangedCommandProperty);
        set => SetValue(GestureHandler.ScrollWheelChangedCommandProperty, value);
    }
    /// <summary>
    /// Like every re-exposed key, this is assigned when this class's static fields initialize,
    /// before the first instance is constructed.
    /// </summary>
    public static new readonly BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;
    public object ScrollWheelChangedCommandParameter
    {
        get => GetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty);
        set => SetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty, value);
    }
    public static new readonly BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;
    #endregion
}
}
