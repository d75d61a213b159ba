/*
 * Extends the MAUI Label with gesture events and command properties, all backed by one
 * GestureHandler that is created the first time it is needed and bound to this instance. Each
 * gesture's event has add and remove accessors that forward to the handler's matching event and
 * then raise a property change named after that event. Each gesture also has a command and a
 * command parameter. Their BindableProperty fields reuse the handler's static property objects, so
 * their values are stored on this Label itself. The constructor wires Loaded and Unloaded to
 * LoadedHelper before anything else can touch the instance.
 */
using Microsoft.Maui.Controls;
using System.Windows.Input;

namespace CALVINEX.Gestures
{
    /// <summary>
    /// Extension of the MAUI Label to support CALVINEX.Gestures
    /// </summary>
    public class Label : Microsoft.Maui.Controls.Label, IGestureAwareControl
    {
        /// <summary>
        /// Label constructor
        /// </summary>
        public Label()
        {
            // Hooks the static LoadedHelper handlers at construction time, before a caller can
            // subscribe to a gesture event or set a command, so every instance has them attached
            // whatever XAML or code sets next.
            this.Loaded += LoadedHelper.Element_Loaded;
            this.Unloaded += LoadedHelper.Element_Unloaded;
        }

        #region Properties

        // gets the values of the shared attached properties off of this instance
        private GestureHandler gestureHandler;
        /// <summary>
        /// The handler is created on first read and then cached in gestureHandler, so every event
        /// accessor below reaches the same handler object. In this class only the event accessors
        /// read this property. Setting a command or a parameter goes through SetValue on the label
        /// and does not create the handler by itself.
        /// </summary>
        public GestureHandler GestureHandler => gestureHandler ??= new GestureHandler(this);

        #region Down

        /// <summary>
        /// The add and remove accessors keep no delegates here; they forward to
        /// GestureHandler.Down, and the first such access creates the handler. OnPropertyChanged
        /// then raises PropertyChanged with the name Down, so anything watching the label's
        /// property changes learns that the subscriber list changed. It fires after every add and
        /// remove, including removing a delegate that was never added, which leaves the list as it
        /// was.
        /// </summary>
        public event System.EventHandler<DownUpEventArgs> Down
        {
            add
            {
                this.GestureHandler.Down += value;
                OnPropertyChanged(nameof(Down));
            }
            remove
            {
                this.GestureHandler.Down -= value;
                OnPropertyChanged(nameof(Down));
            }
        }

        /// <summary>
        /// This is the same BindableProperty instance as GestureHandler.DownCommandProperty, not a
        /// new registration. A value set through DownCommand is therefore what
        /// GetValue(GestureHandler.DownCommandProperty) returns on this label, and XAML can refer
        /// to it as Label.DownCommandProperty.
        /// </summary>
        public static readonly BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;

        public ICommand DownCommand
        {
            // Reads the value stored on this label; when nothing was set, GetValue returns the
            // property's default, and the cast relies on that value being an ICommand or null.
            get { return (ICommand)GetValue(DownCommandProperty); }
            set { SetValue(DownCommandProperty, value); }
        }

        public static readonly BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;

        /// <summary>
        /// Stored untyped as object, so any value, null included, can be kept next to DownCommand
        /// on this label.
        /// </summary>
        public object DownCommandParameter
        {
            get { return GetValue(DownCommandParameterProperty); }
            set { SetValue(DownCommandParameterProperty, value); }
        }

        #endregion Down

        #region Up

        /// <summary>
        /// Up takes DownUpEventArgs just as Down does, so one handler method can be subscribed to
        /// both. As with Down, subscribing reaches GestureHandler first and then raises a change
        /// named Up.
        /// </summary>
        public event System.EventHandler<DownUpEventArgs> Up
        {
            add
            {
                this.GestureHandler.Up += value;
                OnPropertyChanged(nameof(Up));
            }
            remove
            {
                this.GestureHandler.Up -= value;
                OnPropertyChanged(nameof(Up));
            }
        }

        /// <summary>
        /// Aliases GestureHandler.UpCommandProperty; because the object is shared, a binding made
        /// against either field targets the same stored value on this label.
        /// </summary>
        public static readonly BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;

        public ICommand UpCommand
        {
            get { return (ICommand)GetValue(UpCommandProperty); }
            set { SetValue(UpCommandProperty, value); }
        }

        public static readonly BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;

        /// <summary>
        /// Uses the shared UpCommandParameterProperty, so the parameter sits on this label beside
        /// UpCommand rather than on the handler.
        /// </summary>
        public object UpCommandParameter
        {
            get { return GetValue(UpCommandParameterProperty); }
            set { SetValue(UpCommandParameterProperty, value); }
        }

        #endregion Up

        #region Tapping

        /// <summary>
        /// Tapping, Tapped and DoubleTapped all carry TapEventArgs, so a single method with that
        /// signature can be attached to any of the three. The change notification names Tapping
        /// specifically.
        /// </summary>
        public event System.EventHandler<TapEventArgs> Tapping
        {
            add
            {
                this.GestureHandler.Tapping += value;
                OnPropertyChanged(nameof(Tapping));
            }
            remove
            {
                this.GestureHandler.Tapping -= value;
                OnPropertyChanged(nameof(Tapping));
            }
        }

        /// <summary>
        /// Shared with GestureHandler.TappingCommandProperty; setting it on a label that has no
        /// event subscribers still leaves gestureHandler unset.
        /// </summary>
        public static readonly BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;

        public ICommand TappingCommand
        {
            get { return (ICommand)GetValue(TappingCommandProperty); }
            set { SetValue(TappingCommandProperty, value); }
        }

        public static readonly BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;

        public object TappingCommandParameter
        {
            get { return GetValue(TappingCommandParameterProperty); }
            set { SetValue(TappingCommandParameterProperty, value); }
        }

        #endregion Tapping

        #region Tapped

        /// <summary>
        /// Each subscription forwards to GestureHandler.Tapped and then notifies a change named
        /// Tapped. Adding the same delegate twice adds it twice, so it must also be removed twice.
        /// </summary>
        public event System.EventHandler<TapEventArgs> Tapped
        {
            add
            {
                this.GestureHandler.Tapped += value;
                OnPropertyChanged(nameof(Tapped));
            }
            remove
            {
                this.GestureHandler.Tapped -= value;
                OnPropertyChanged(nameof(Tapped));
            }
        }

        /// <summary>
        /// Refers to GestureHandler's static TappedCommandProperty, so Label exposes it under its
        /// own type name without registering a second property.
        /// </summary>
        public static readonly BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;

        public ICommand TappedCommand
        {
            get { return (ICommand)GetValue(TappedCommandProperty); }
            set { SetValue(TappedCommandProperty, value); }
        }

        public static readonly BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;

        public object TappedCommandParameter
        {
            get { return GetValue(TappedCommandParameterProperty); }
            set { SetValue(TappedCommandParameterProperty, value); }
        }

        #endregion Tapped

        #region DoubleTapped

        /// <summary>
        /// DoubleTapped forwards to the handler's DoubleTapped event and reuses TapEventArgs. Its
        /// change notification is named DoubleTapped, not Tapped, so observers can tell the two
        /// subscriber lists apart.
        /// </summary>
        public event System.EventHandler<TapEventArgs> DoubleTapped
        {
            add
            {
                this.GestureHandler.DoubleTapped += value;
                OnPropertyChanged(nameof(DoubleTapped));
            }
            remove
            {
                this.GestureHandler.DoubleTapped -= value;
                OnPropertyChanged(nameof(DoubleTapped));
            }
        }

        public static readonly BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;

        public ICommand DoubleTappedCommand
        {
            get { return (ICommand)GetValue(DoubleTappedCommandProperty); }
            set { SetValue(DoubleTappedCommandProperty, value); }
        }

        /// <summary>
        /// The parameter value lives on this label through the shared property object, independent
        /// of whether DoubleTappedCommand is set.
        /// </summary>
        public static readonly BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;

        public object DoubleTappedCommandParameter
        {
            get { return GetValue(DoubleTappedCommandParameterProperty); }
            set { SetValue(DoubleTappedCommandParameterProperty, value); }
        }

        #endregion DoubleTapped

        #region LongPressing

        /// <summary>
        /// LongPressing and LongPressed share LongPressEventArgs. The accessors follow the same
        /// order as the other events: the handler's list first, then the notification.
        /// </summary>
        public event System.EventHandler<LongPressEventArgs> LongPressing
        {
            add
            {
                this.GestureHandler.LongPressing += value;
                OnPropertyChanged(nameof(LongPressing));
            }
            remove
            {
                this.GestureHandler.LongPressing -= value;
                OnPropertyChanged(nameof(LongPressing));
            }
        }

        /// <summary>
        /// Reuses the handler's static LongPressingCommandProperty; reading LongPressingCommand
        /// returns whatever was last set on this label, or the property default.
        /// </summary>
        public static readonly BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;

        public ICommand LongPressingCommand
        {
            get { return (ICommand)GetValue(LongPressingCommandProperty); }
            set { SetValue(LongPressingCommandProperty, value); }
        }

        public static readonly BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;

        public object LongPressingCommandParameter
        {
            get { return GetValue(LongPressingCommandParameterProperty); }
            set { SetValue(LongPressingCommandParameterProperty, value); }
        }

        #endregion LongPressing

        #region LongPressed

        /// <summary>
        /// Subscribing here also creates the handler if no earlier accessor has, because the
        /// GestureHandler getter runs before the += on its event.
        /// </summary>
        public event System.EventHandler<LongPressEventArgs> LongPressed
        {
            add
            {
                this.GestureHandler.LongPressed += value;
                OnPropertyChanged(nameof(LongPressed));
            }
            remove
            {
                this.GestureHandler.LongPressed -= value;
                OnPropertyChanged(nameof(LongPressed));
            }
        }

        /// <summary>
        /// A shared property object, so a style or binding set for
        /// GestureHandler.LongPressedCommandProperty applies to this label's LongPressedCommand as
        /// well.
        /// </summary>
        public static readonly BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;

        public ICommand LongPressedCommand
        {
            get { return (ICommand)GetValue(LongPressedCommandProperty); }
            set { SetValue(LongPressedCommandProperty, value); }
        }

        public static readonly BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;

        public object LongPressedCommandParameter
        {
            get { return GetValue(LongPressedCommandParameterProperty); }
            set { SetValue(LongPressedCommandParameterProperty, value); }
        }

        #endregion LongPressed

        #region Pinching

        /// <summary>
        /// Pinching and Pinched both take PinchEventArgs; handlers attached here end up on
        /// GestureHandler.Pinching, not on the label.
        /// </summary>
        public event System.EventHandler<PinchEventArgs> Pinching
        {
            add
            {
                this.GestureHandler.Pinching += value;
                OnPropertyChanged(nameof(Pinching));
            }
            remove
            {
                this.GestureHandler.Pinching -= value;
                OnPropertyChanged(nameof(Pinching));
            }
        }

        public static readonly BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;

        /// <summary>
        /// The cast to ICommand expects the stored value to be a command or null, as for every
        /// command getter in this class.
        /// </summary>
        public ICommand PinchingCommand
        {
            get { return (ICommand)GetValue(PinchingCommandProperty); }
            set { SetValue(PinchingCommandProperty, value); }
        }

        public static readonly BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;

        public object PinchingCommandParameter
        {
            get { return GetValue(PinchingCommandParameterProperty); }
            set { SetValue(PinchingCommandParameterProperty, value); }
        }

        #endregion Pinching

        #region Pinched

        /// <summary>
        /// Forwards to GestureHandler.Pinched and then raises a change named Pinched, in the same
        /// add and remove order as Pinching.
        /// </summary>
        public event System.EventHandler<PinchEventArgs> Pinched
        {
            add
            {
                this.GestureHandler.Pinched += value;
                OnPropertyChanged(nameof(Pinched));
            }
            remove
            {
                this.GestureHandler.Pinched -= value;
                OnPropertyChanged(nameof(Pinched));
            }
        }

        public static readonly BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;

        public ICommand PinchedCommand
        {
            get { return (ICommand)GetValue(PinchedCommandProperty); }
            set { SetValue(PinchedCommandProperty, value); }
        }

        public static readonly BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;

        public object PinchedCommandParameter
        {
            get { return GetValue(PinchedCommandParameterProperty); }
            set { SetValue(PinchedCommandParameterProperty, value); }
        }

        #endregion Pinched

        #region Panning

        /// <summary>
        /// Panning and Panned share PanEventArgs. The accessor runs the GestureHandler getter
        /// before touching its Panning list, so the handler always exists when the delegate is
        /// added.
        /// </summary>
        public event System.EventHandler<PanEventArgs> Panning
        {
            add
            {
                this.GestureHandler.Panning += value;
                OnPropertyChanged(nameof(Panning));
            }
            remove
            {
                this.GestureHandler.Panning -= value;
                OnPropertyChanged(nameof(Panning));
            }
        }

        /// <summary>
        /// Aliases GestureHandler.PanningCommandProperty, so no extra property registration is made
        /// for Label.
        /// </summary>
        public static readonly BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;

        public ICommand PanningCommand
        {
            get { return (ICommand)GetValue(PanningCommandProperty); }
            set { SetValue(PanningCommandProperty, value); }
        }

        public static readonly BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;

        public object PanningCommandParameter
        {
            get { return GetValue(PanningCommandParameterProperty); }
            set { SetValue(PanningCommandParameterProperty, value); }
        }

        #endregion Panning

        #region Panned

        /// <summary>
        /// Forwards to the handler's Panned event; the notification fires even when removing a
        /// delegate that was not subscribed.
        /// </summary>
        public event System.EventHandler<PanEventArgs> Panned
        {
            add
            {
                this.GestureHandler.Panned += value;
                OnPropertyChanged(nameof(Panned));
            }
            remove
            {
                this.GestureHandler.Panned -= value;
                OnPropertyChanged(nameof(Panned));
            }
        }

        public static readonly BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;

        public ICommand PannedCommand
        {
            get { return (ICommand)GetValue(PannedCommandProperty); }
            set { SetValue(PannedCommandProperty, value); }
        }

        public static readonly BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;

        /// <summary>
        /// Kept as object on this label through the shared PannedCommandParameterProperty.
        /// </summary>
        public object PannedCommandParameter
        {
            get { return GetValue(PannedCommandParameterProperty); }
            set { SetValue(PannedCommandParameterProperty, value); }
        }

        #endregion Panned

        #region Swiped

        /// <summary>
        /// In this class only Swiped uses SwipeEventArgs. Otherwise its accessors forward to
        /// GestureHandler.Swiped and then notify, like the other events.
        /// </summary>
        public event System.EventHandler<SwipeEventArgs> Swiped
        {
            add
            {
                this.GestureHandler.Swiped += value;
                OnPropertyChanged(nameof(Swiped));
            }
            remove
            {
                this.GestureHandler.Swiped -= value;
                OnPropertyChanged(nameof(Swiped));
            }
        }

        /// <summary>
        /// Shares GestureHandler.SwipedCommandProperty, so the value read back through
        /// SwipedCommand comes from this label's own property store.
        /// </summary>
        public static readonly BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;

        public ICommand SwipedCommand
        {
            get { return (ICommand)GetValue(SwipedCommandProperty); }
            set { SetValue(SwipedCommandProperty, value); }
        }

        public static readonly BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;

        public object SwipedCommandParameter
        {
            get { return GetValue(SwipedCommandParameterProperty); }
            set { SetValue(SwipedCommandParameterProperty, value); }
        }

        #endregion Swiped

        #region Rotating

        /// <summary>
        /// Rotating and Rotated share RotateEventArgs; each add or remove raises a change named
        /// Rotating after updating the handler's list.
        /// </summary>
        public event System.EventHandler<RotateEventArgs> Rotating
        {
            add
            {
                this.GestureHandler.Rotating += value;
                OnPropertyChanged(nameof(Rotating));
            }
            remove
            {
                this.GestureHandler.Rotating -= value;
                OnPropertyChanged(nameof(Rotating));
            }
        }

        public static readonly BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;

        public ICommand RotatingCommand
        {
            get { return (ICommand)GetValue(RotatingCommandProperty); }
            set { SetValue(RotatingCommandProperty, value); }
        }

        /// <summary>
        /// Parameter paired with RotatingCommand, stored on this label through the handler's static
        /// property object.
        /// </summary>
        public static readonly BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;

        public object RotatingCommandParameter
        {
            get { return GetValue(RotatingCommandParameterProperty); }
            set { SetValue(RotatingCommandParameterProperty, value); }
        }

        #endregion Rotating

        #region Rotated

        /// <summary>
        /// Forwards to GestureHandler.Rotated, which is created on demand by this accessor if
        /// nothing earlier created it.
        /// </summary>
        public event System.EventHandler<RotateEventArgs> Rotated
        {
            add
            {
                this.GestureHandler.Rotated += value;
                OnPropertyChanged(nameof(Rotated));
            }
            remove
            {
                this.GestureHandler.Rotated -= value;
                OnPropertyChanged(nameof(Rotated));
            }
        }

        /// <summary>
        /// Reuses RotatedCommandProperty from GestureHandler rather than registering a
        /// Label-specific one.
        /// </summary>
        public static readonly BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;

        public ICommand RotatedCommand
        {
            get { return (ICommand)GetValue(RotatedCommandProperty); }
            set { SetValue(RotatedCommandProperty, value); }
        }

        public static readonly BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;

        public object RotatedCommandParameter
        {
            get { return GetValue(RotatedCommandParameterProperty); }
            set { SetValue(RotatedCommandParameterProperty, value); }
        }

        #endregion Rotated

        #region MouseEntered

        /// <summary>
        /// MouseEntered, MouseMoved and MouseExited all carry MouseEventArgs, so one method can
        /// serve all three. The change raised here is named MouseEntered.
        /// </summary>
        public event System.EventHandler<MouseEventArgs> MouseEntered
        {
            add
            {
                this.GestureHandler.MouseEntered += value;
                OnPropertyChanged(nameof(MouseEntered));
            }
            remove
            {
                this.GestureHandler.MouseEntered -= value;
                OnPropertyChanged(nameof(MouseEntered));
            }
        }

        /// <summary>
        /// Shared with GestureHandler.MouseEnteredCommandProperty; a value set on this label does
        /// not by itself create the handler.
        /// </summary>
        public static readonly BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;

        public ICommand MouseEnteredCommand
        {
            get { return (ICommand)GetValue(MouseEnteredCommandProperty); }
            set { SetValue(MouseEnteredCommandProperty, value); }
        }

        public static readonly BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;

        public object MouseEnteredCommandParameter
        {
            get { return GetValue(MouseEnteredCommandParameterProperty); }
            set { SetValue(MouseEnteredCommandParameterProperty, value); }
        }

        #endregion

        #region MouseMoved

        /// <summary>
        /// Forwards to GestureHandler.MouseMoved and then notifies a change named MouseMoved,
        /// following the add-then-notify order used throughout.
        /// </summary>
        public event System.EventHandler<MouseEventArgs> MouseMoved
        {
            add
            {
                this.GestureHandler.MouseMoved += value;
                OnPropertyChanged(nameof(MouseMoved));
            }
            remove
            {
                this.GestureHandler.MouseMoved -= value;
                OnPropertyChanged(nameof(MouseMoved));
            }
        }

        public static readonly BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;

        /// <summary>
        /// Returns the command stored on this label under the shared MouseMovedCommandProperty, or
        /// the property default when none was set.
        /// </summary>
        public ICommand MouseMovedCommand
        {
            get { return (ICommand)GetValue(MouseMovedCommandProperty); }
            set { SetValue(MouseMovedCommandProperty, value); }
        }

        public static readonly BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;

        public object MouseMovedCommandParameter
        {
            get { return GetValue(MouseMovedCommandParameterProperty); }
            set { SetValue(MouseMovedCommandParameterProperty, value); }
        }

        #endregion MouseMoved

        #region MouseExited

        /// <summary>
        /// Forwards to GestureHandler.MouseExited using the same MouseEventArgs as MouseEntered and
        /// MouseMoved.
        /// </summary>
        public event System.EventHandler<MouseEventArgs> MouseExited
        {
            add
            {
                this.GestureHandler.MouseExited += value;
                OnPropertyChanged(nameof(MouseExited));
            }
            remove
            {
                this.GestureHandler.MouseExited -= value;
                OnPropertyChanged(nameof(MouseExited));
            }
        }

        public static readonly BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;

        public ICommand MouseExitedCommand
        {
            get { return (ICommand)GetValue(MouseExitedCommandProperty); }
            set { SetValue(MouseExitedCommandProperty, value); }
        }

        /// <summary>
        /// Uses the handler's static MouseExitedCommandParameterProperty, so its value sits on this
        /// label beside MouseExitedCommand.
        /// </summary>
        public static readonly BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;

        public object MouseExitedCommandParameter
        {
            get { return GetValue(MouseExitedCommandParameterProperty); }
            set { SetValue(MouseExitedCommandParameterProperty, value); }
        }

        #endregion MouseExited

        #region ScrollWheelChanged

        /// <summary>
        /// In this class only ScrollWheelChanged uses ScrollWheelEventArgs. Subscribing goes
        /// through GestureHandler and then raises a change named ScrollWheelChanged.
        /// </summary>
        public event System.EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
        {
            add
            {
                this.GestureHandler.ScrollWheelChanged += value;
                OnPropertyChanged(nameof(ScrollWheelChanged));
            }
            remove
            {
                this.GestureHandler.ScrollWheelChanged -= value;
                OnPropertyChanged(nameof(ScrollWheelChanged));
            }
        }

        /// <summary>
        /// The last of the shared command properties; like the others, it is the GestureHandler
        /// object itself, so a value set here is visible through either field.
        /// </summary>
        public static readonly BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;

        public ICommand ScrollWheelChangedCommand
        {
            get { return (ICommand)GetValue(ScrollWheelChangedCommandProperty); }
            set { SetValue(ScrollWheelChangedCommandProperty, value); }
        }

        public static readonly BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;

        public object ScrollWheelChangedCommandParameter
        {
            // Returns the stored object unchanged, with no cast, so null or any value type comes
            // back as it was set.
            get { return GetValue(ScrollWheelChangedCommandParameterProperty); }
            set { SetValue(ScrollWheelChangedCommandParameterProperty, value); }
        }

        #endregion ScrollWheelChanged

        #endregion Properties
    }
}
