/*
 * A MAUI stack layout that can report touch, pointer and scroll-wheel gestures, but does no
 * gesture detection of its own. The add and remove accessors of every gesture event pass the
 * subscriber on to one GestureHandler, which the layout creates on first use and hands itself to.
 * After each add or remove, the layout raises PropertyChanged with that event's name. Each gesture
 * also gets a command and a command parameter, stored as bindable values on this layout under the
 * same BindableProperty objects that the GestureHandler type defines statically, so the layout and
 * that type use one key per value.
 */
using System;
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace CALVINEX.Gestures
{
    /// <summary>
    /// Layout behaviour comes unchanged from the MAUI base class. The members below add the
    /// GestureHandler property and one event, command and command-parameter trio for each of
    /// eighteen gestures, all following the same forwarding pattern.
    /// </summary>
    public class StackLayout : Microsoft.Maui.Controls.StackLayout, IGestureAwareControl
    {
        /// <summary>
        /// Stays null until the GestureHandler property is first read. Nothing else in this class
        /// assigns it.
        /// </summary>
        private GestureHandler gestureHandler;

        /// <summary>
        /// The constructor attaches the static LoadedHelper methods to Loaded and Unloaded. Because
        /// they are static, every instance subscribes the same two delegates and none of them
        /// captures per-instance state in the subscription.
        /// </summary>
        public StackLayout() : base()
        {
            Loaded += LoadedHelper.Element_Loaded;
            Unloaded += LoadedHelper.Element_Unloaded;
        }

        /// <summary>
        /// Creates the handler on the first read and stores it, so every later read, and every
        /// event accessor below, reaches that same instance. For example, adding a Tapped handler
        /// and then a Swiped handler creates one GestureHandler at the first add and reuses it at
        /// the second. Passing this gives the handler a reference back to this layout.
        /// </summary>
        public GestureHandler GestureHandler =>
            gestureHandler ?? (gestureHandler = new GestureHandler(this));

        #region Gesture Events
        /// <summary>
        /// Subscribing or unsubscribing forces the handler into existence, because the accessor
        /// goes through the GestureHandler property rather than the field. The delegate is stored
        /// on the handler, not on this layout.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Down
        {
            add
            {
                GestureHandler.Down += value;
                // Raises PropertyChanged with the name "Down", so anything watching this element's
                // PropertyChanged learns that the subscriber list changed. Removing a handler that
                // was never added still raises it.
                OnPropertyChanged(nameof(Down));
            }
            remove
            {
                GestureHandler.Down -= value;
                OnPropertyChanged(nameof(Down));
            }
        }

        /// <summary>
        /// Not a new registration: the field holds the object already created by the GestureHandler
        /// type. In a static initializer, GestureHandler resolves to the type and not to the
        /// instance property of the same name.
        /// </summary>
        public static readonly BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;
        /// <summary>
        /// The getter casts whatever is stored under the handler's key. A value that is not an
        /// ICommand would make the cast throw, while a null value passes through as null.
        /// </summary>
        public ICommand DownCommand
        {
            get => (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.DownCommandProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.DownCommandProperty, value);
        }

        /// <summary>
        /// The parameter is stored as plain object with no cast. Any value, including null,
        /// round-trips unchanged.
        /// </summary>
        public static readonly BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;
        public object DownCommandParameter
        {
            get => GetValue(CALVINEX.Gestures.GestureHandler.DownCommandParameterProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.DownCommandParameterProperty, value);
        }

        /// <summary>
        /// Same forwarding as Down, and it uses the same DownUpEventArgs type. Subscribers to Up
        /// and to Down are held separately on the one handler.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Up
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
        /// Down and Up each have their own command key. Setting UpCommand leaves DownCommand
        /// untouched.
        /// </summary>
        public static readonly BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;
        public ICommand UpCommand
        {
            get => (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.UpCommandProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.UpCommandProperty, value);
        }

        public static readonly BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;
        public object UpCommandParameter
        {
            get => GetValue(CALVINEX.Gestures.GestureHandler.UpCommandParameterProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.UpCommandParameterProperty, value);
        }

        /// <summary>
        /// Tapping and Tapped below both carry TapEventArgs but are separate events on the handler.
        /// Subscribing to one does not subscribe to the other.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapping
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
        /// Bound through the handler's static key, so a XAML binding on this property writes the
        /// same BindableProperty slot that code using GestureHandler.TappingCommandProperty on this
        /// element would read.
        /// </summary>
        public static readonly BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;
        public ICommand TappingCommand
        {
            get => (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.TappingCommandProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.TappingCommandProperty, value);
        }

        public static readonly BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;
        public object TappingCommandParameter
        {
            get => GetValue(CALVINEX.Gestures.GestureHandler.TappingCommandParameterProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.TappingCommandParameterProperty, value);
        }

        /// <summary>
        /// Forwarded to the handler's Tapped event. The PropertyChanged raised afterwards carries
        /// "Tapped", not "Tapping", so watchers can tell the two apart.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapped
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

        /// <summary>
        /// The command and its parameter use two independent keys. Setting only TappedCommand
        /// leaves TappedCommandParameter at whatever value the key already holds.
        /// </summary>
        public static readonly BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;
        public ICommand TappedCommand
        {
            get => (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.TappedCommandProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.TappedCommandProperty, value);
        }

        public static readonly BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;
        public object TappedCommandParameter
        {
            get => GetValue(CALVINEX.Gestures.GestureHandler.TappedCommandParameterProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.TappedCommandParameterProperty, value);
        }

        /// <summary>
        /// DoubleTapped also uses TapEventArgs. Its subscriptions live in their own event on the
        /// handler, apart from Tapping and Tapped.
        /// </summary>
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

        /// <summary>
        /// Re-exposes the handler's key under the name XAML expects on this class, so a binding to
        /// DoubleTappedCommand finds the field by the usual Property-suffix naming.
        /// </summary>
        public static readonly BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;
        public ICommand DoubleTappedCommand
        {
            get => (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.DoubleTappedCommandProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.DoubleTappedCommandProperty, value);
        }

        public static readonly BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;
        public object DoubleTappedCommandParameter
        {
            get => GetValue(CALVINEX.Gestures.GestureHandler.DoubleTappedCommandParameterProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.DoubleTappedCommandParameterProperty, value);
        }

        /// <summary>
        /// LongPressing and LongPressed share LongPressEventArgs. As with every accessor here, the
        /// handler is created first if needed, then the delegate is added.
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressing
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
        /// Reading this field before any instance exists is fine, because it depends only on the
        /// GestureHandler type's static data, not on a handler object.
        /// </summary>
        public static readonly BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;
        public ICommand LongPressingCommand
        {
            get => (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.LongPressingCommandProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.LongPressingCommandProperty, value);
        }

        public static readonly BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;
        public object LongPressingCommandParameter
        {
            get => GetValue(CALVINEX.Gestures.GestureHandler.LongPressingCommandParameterProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.LongPressingCommandParameterProperty, value);
        }

        /// <summary>
        /// Forwarded like the others. Removing a delegate that was never added leaves the handler's
        /// list as it was, since that is how C# event removal behaves.
        /// </summary>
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

        /// <summary>
        /// The getter and setter name the fully qualified type so that they reach the static key
        /// and not the instance property called GestureHandler.
        /// </summary>
        public static readonly BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;
        public ICommand LongPressedCommand
        {
            get => (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.LongPressedCommandProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.LongPressedCommandProperty, value);
        }

        public static readonly BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;
        public object LongPressedCommandParameter
        {
            get => GetValue(CALVINEX.Gestures.GestureHandler.LongPressedCommandParameterProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.LongPressedCommandParameterProperty, value);
        }

        /// <summary>
        /// Pinching and Pinched carry PinchEventArgs. Both route to the same handler instance as
        /// every other gesture on this layout.
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinching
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
        /// Stored on this layout rather than on the handler object, so the value exists even while
        /// the handler field is still null.
        /// </summary>
        public static readonly BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;
        public ICommand PinchingCommand
        {
            get => (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.PinchingCommandProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.PinchingCommandProperty, value);
        }

        public static readonly BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;
        public object PinchingCommandParameter
        {
            get => GetValue(CALVINEX.Gestures.GestureHandler.PinchingCommandParameterProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.PinchingCommandParameterProperty, value);
        }

        /// <summary>
        /// The add accessor forwards first and raises PropertyChanged second. A throw from the
        /// handler's event would therefore skip the notification.
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinched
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

        /// <summary>
        /// Same pattern as PinchingCommand, with a separate key, so the two pinch commands can
        /// point at different ICommand objects.
        /// </summary>
        public static readonly BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;
        public ICommand PinchedCommand
        {
            get => (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.PinchedCommandProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.PinchedCommandProperty, value);
        }

        public static readonly BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;
        public object PinchedCommandParameter
        {
            get => GetValue(CALVINEX.Gestures.GestureHandler.PinchedCommandParameterProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.PinchedCommandParameterProperty, value);
        }

        /// <summary>
        /// Panning and Panned carry PanEventArgs. Their subscriptions are kept apart on the
        /// handler.
        /// </summary>
        public event EventHandler<PanEventArgs> Panning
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
        /// A null command here is stored as null and read back as null by the getter without a cast
        /// failure.
        /// </summary>
        public static readonly BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;
        public ICommand PanningCommand
        {
            get => (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.PanningCommandProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.PanningCommandProperty, value);
        }

        public static readonly BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;
        public object PanningCommandParameter
        {
            get => GetValue(CALVINEX.Gestures.GestureHandler.PanningCommandParameterProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.PanningCommandParameterProperty, value);
        }

        /// <summary>
        /// Each add or remove raises exactly one PropertyChanged named "Panned", whether or not the
        /// delegate list actually changed.
        /// </summary>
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

        /// <summary>
        /// Shares the handler's static key, so this class and GestureHandler never register a
        /// second property for the same purpose.
        /// </summary>
        public static readonly BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;
        public ICommand PannedCommand
        {
            get => (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.PannedCommandProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.PannedCommandProperty, value);
        }

        public static readonly BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;
        public object PannedCommandParameter
        {
            get => GetValue(CALVINEX.Gestures.GestureHandler.PannedCommandParameterProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.PannedCommandParameterProperty, value);
        }

        /// <summary>
        /// Swiped has only a completed form here, with no in-progress event alongside it, and
        /// carries SwipeEventArgs.
        /// </summary>
        public event EventHandler<SwipeEventArgs> Swiped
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
        /// The command is read through a cast to ICommand, as with every gesture command on this
        /// class.
        /// </summary>
        public static readonly BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;
        public ICommand SwipedCommand
        {
            get => (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.SwipedCommandProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.SwipedCommandProperty, value);
        }

        public static readonly BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;
        public object SwipedCommandParameter
        {
            get => GetValue(CALVINEX.Gestures.GestureHandler.SwipedCommandParameterProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.SwipedCommandParameterProperty, value);
        }

        /// <summary>
        /// Rotating and Rotated share RotateEventArgs and forward to the same lazily created
        /// handler.
        /// </summary>
        public event EventHandler<RotateEventArgs> Rotating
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
        /// Setting this property before any event subscription does not create the handler. Only
        /// reading the GestureHandler property does that.
        /// </summary>
        public static readonly BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;
        public ICommand RotatingCommand
        {
            get => (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.RotatingCommandProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.RotatingCommandProperty, value);
        }

        public static readonly BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;
        public object RotatingCommandParameter
        {
            get => GetValue(CALVINEX.Gestures.GestureHandler.RotatingCommandParameterProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.RotatingCommandParameterProperty, value);
        }

        /// <summary>
        /// The remove accessor still goes through the GestureHandler property, so unsubscribing on
        /// a fresh layout creates a handler just to remove from it.
        /// </summary>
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

        /// <summary>
        /// Uses the handler's own key, so two layouts of this class store separate values under one
        /// shared BindableProperty.
        /// </summary>
        public static readonly BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;
        public ICommand RotatedCommand
        {
            get => (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.RotatedCommandProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.RotatedCommandProperty, value);
        }

        public static readonly BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;
        public object RotatedCommandParameter
        {
            get => GetValue(CALVINEX.Gestures.GestureHandler.RotatedCommandParameterProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.RotatedCommandParameterProperty, value);
        }

        /// <summary>
        /// The pointer events MouseEntered, MouseMoved and MouseExited carry MouseEventArgs rather
        /// than a touch-gesture argument type.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseEntered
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
        /// Follows the same key-sharing rule as the touch gestures, with a command and parameter
        /// for the enter event.
        /// </summary>
        public static readonly BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;
        public ICommand MouseEnteredCommand
        {
            get => (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.MouseEnteredCommandProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.MouseEnteredCommandProperty, value);
        }

        public static readonly BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;
        public object MouseEnteredCommandParameter
        {
            get => GetValue(CALVINEX.Gestures.GestureHandler.MouseEnteredCommandParameterProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.MouseEnteredCommandParameterProperty, value);
        }

        /// <summary>
        /// The PropertyChanged name is "MouseMoved", which lets a watcher single out subscription
        /// changes for pointer movement.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseMoved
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
        /// The command is stored independently of MouseEnteredCommand and MouseExitedCommand.
        /// </summary>
        public static readonly BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;
        public ICommand MouseMovedCommand
        {
            get => (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.MouseMovedCommandProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.MouseMovedCommandProperty, value);
        }

        public static readonly BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;
        public object MouseMovedCommandParameter
        {
            get => GetValue(CALVINEX.Gestures.GestureHandler.MouseMovedCommandParameterProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.MouseMovedCommandParameterProperty, value);
        }

        /// <summary>
        /// Forwarded like MouseEntered. Its subscriber list on the handler is separate.
        /// </summary>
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

        /// <summary>
        /// Re-exported key for the exit command, bindable from XAML through the usual
        /// Property-suffix field name.
        /// </summary>
        public static readonly BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;
        public ICommand MouseExitedCommand
        {
            get => (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.MouseExitedCommandProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.MouseExitedCommandProperty, value);
        }

        public static readonly BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;
        public object MouseExitedCommandParameter
        {
            get => GetValue(CALVINEX.Gestures.GestureHandler.MouseExitedCommandParameterProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.MouseExitedCommandParameterProperty, value);
        }

        /// <summary>
        /// The last gesture: ScrollWheelChanged carries ScrollWheelEventArgs and follows the same
        /// add, forward and notify order.
        /// </summary>
        public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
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
        /// Same static-key sharing as the other commands.
        /// </summary>
        public static readonly BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;
        public ICommand ScrollWheelChangedCommand
        {
            get => (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.ScrollWheelChangedCommandProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.ScrollWheelChangedCommandProperty, value);
        }

        /// <summary>
        /// The parameter is returned as object with no cast, so any bound value comes back
        /// unchanged.
        /// </summary>
        public static readonly BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;
        public object ScrollWheelChangedCommandParameter
        {
            get => GetValue(CALVINEX.Gestures.GestureHandler.ScrollWheelChangedCommandParameterProperty);
            set => SetValue(CALVINEX.Gestures.GestureHandler.ScrollWheelChangedCommandParameterProperty, value);
        }
        #endregion
    }
}
