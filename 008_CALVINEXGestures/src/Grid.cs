/*
 * Gives a MAUI Grid layout gesture support by exposing 18 gestures, each with an event, an
 * ICommand property and a command-parameter property. The 36 static BindableProperty fields define
 * no new properties: they reuse the ones declared on GestureHandler. The instance command
 * properties store their values on this Grid through GetValue and SetValue. Event subscriptions go
 * instead to a single GestureHandler created lazily for this Grid, and each add or remove then
 * raises PropertyChanged with the event's name. The constructor attaches the LoadedHelper handlers
 * to Loaded and Unloaded before any XAML or initializer values are applied.
 */
using System;
using System.Windows.Input;

namespace CALVINEX.Gestures
{
    /// <summary>
    /// A layout that can be used in place of the stock MAUI Grid. Gesture state lives in two
    /// places: command values are held in this element's bindable-property store, and event
    /// delegates are held by the GestureHandler instance.
    /// </summary>
    public class Grid : Microsoft.Maui.Controls.Grid, IGestureAwareControl
    {
        /// <summary>
        /// Each field holds the same BindableProperty object as its GestureHandler counterpart. A
        /// value set through Grid.DownCommandProperty can therefore be read through
        /// GestureHandler.DownCommandProperty on the same element, and the reverse also holds. XAML
        /// bindings can find the property on this type by its usual "Name" plus "Property" naming.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;

        /// <summary>
        /// Stays null until the GestureHandler property is first read. After that read it holds the
        /// one handler this Grid uses for its whole lifetime.
        /// </summary>
        GestureHandler gestureHandler;

        /// <summary>
        /// Runs before any XAML attributes or object-initializer assignments, so the Loaded and
        /// Unloaded hooks are in place before any gesture command or event is set.
        /// </summary>
        public Grid()
        {
            // Uses static methods of LoadedHelper rather than instance methods, so the same two
            // delegates serve every Grid. Each constructor call adds them once to that instance's
            // events.
            this.Loaded += LoadedHelper.Element_Loaded;
            this.Unloaded += LoadedHelper.Element_Unloaded;
        }

        #region Methods

        /// <summary>
        /// Provides the handler that stores event subscribers. Every event accessor in this class
        /// goes through this getter, so the first add or remove on any gesture event creates the
        /// handler as a side effect.
        /// </summary>
        public GestureHandler GestureHandler
        {
            get
            {
                // Combines a null check with an assignment to create the handler on first use. The
                // first read finds null, builds new GestureHandler(this), stores it and returns
                // it. Every later read returns that same stored object. No lock guards this step.
                return gestureHandler ?? (gestureHandler = new GestureHandler(this));
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Forwards the delegate to the handler's event of the same name, so the Grid keeps no
        /// invocation list of its own. After the delegate is added or removed, PropertyChanged is
        /// raised with the name "Down". Code that observes PropertyChanged can therefore react to
        /// changes in subscription.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Down
        {
            add {
                GestureHandler.Down += value;
                OnPropertyChanged(nameof(Down));
            }
            remove {
                GestureHandler.Down -= value;
                OnPropertyChanged(nameof(Down));
            }
        }        

        /// <summary>
        /// In the getter and setter, the name GestureHandler in front of the static field refers to
        /// the type, not this class's property. Reading or writing the command therefore does not
        /// create the handler. The (ICommand) cast returns null when nothing has been set.
        /// </summary>
        public ICommand DownCommand
        {
            get
            {
                return (ICommand)GetValue(GestureHandler.DownCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.DownCommandProperty, value);
            }
        }

        /// <summary>
        /// Holds an untyped object with no cast, so any value, including null, round-trips
        /// unchanged through this element's property store.
        /// </summary>
        public object DownCommandParameter
        {
            get
            {
                return GetValue(GestureHandler.DownCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.DownCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Uses the same DownUpEventArgs as Down, so one method can handle both. Removing a
        /// delegate that was never added changes nothing on the handler, but PropertyChanged for
        /// "Up" is still raised.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Up
        {
            add {
                GestureHandler.Up += value;
                OnPropertyChanged(nameof(Up));
            }
            remove {
                GestureHandler.Up -= value;
                OnPropertyChanged(nameof(Up));
            }
        }

        /// <summary>
        /// Assigning null stores null, and the getter then returns null. If some other path stored
        /// a non-ICommand value under this property, the cast in the getter would throw
        /// InvalidCastException.
        /// </summary>
        public ICommand UpCommand
        {
            get
            {
                return (ICommand)GetValue(GestureHandler.UpCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.UpCommandProperty, value);
            }
        }

        /// <summary>
        /// Set and read independently of UpCommand; assigning one never changes the other.
        /// </summary>
        public object UpCommandParameter
        {
            get
            {
                return GetValue(GestureHandler.UpCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.UpCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Tapping, Tapped and DoubleTapped all use TapEventArgs, so one handler method can be
        /// attached to any of the three.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapping
        {
            add {
                GestureHandler.Tapping += value;
                OnPropertyChanged(nameof(Tapping));
            }
            remove {
                GestureHandler.Tapping -= value;
                OnPropertyChanged(nameof(Tapping));
            }
        }

        /// <summary>
        /// Like every command setter here, this writes only to the Grid's own property store and
        /// does not touch the lazily created handler.
        /// </summary>
        public ICommand TappingCommand
        {
            get
            {
                return (ICommand)GetValue(GestureHandler.TappingCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.TappingCommandProperty, value);
            }
        }

        /// <summary>
        /// Stored under the property object GestureHandler declares, so a binding set on either the
        /// Grid field or the GestureHandler field updates this same value.
        /// </summary>
        public object TappingCommandParameter
        {
            get
            {
                return GetValue(GestureHandler.TappingCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.TappingCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Even a removal on a Grid that has never had a handler creates one, because the accessor
        /// reads the GestureHandler property before it subtracts the delegate.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapped
        {
            add {
                GestureHandler.Tapped += value;
                OnPropertyChanged(nameof(Tapped));
            }
            remove {
                GestureHandler.Tapped -= value;
                OnPropertyChanged(nameof(Tapped));
            }
        }

        /// <summary>
        /// A command value assigned in XAML or code lives on the element, so it stays in place if
        /// the handler is created later by an event subscription.
        /// </summary>
        public ICommand TappedCommand
        {
            get
            {
                return (ICommand)GetValue(GestureHandler.TappedCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.TappedCommandProperty, value);
            }
        }

        /// <summary>
        /// Any object, including null, is accepted and returned as stored.
        /// </summary>
        public object TappedCommandParameter
        {
            get
            {
                return GetValue(GestureHandler.TappedCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.TappedCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Shares TapEventArgs with Tapping and Tapped. PropertyChanged is raised with
        /// "DoubleTapped", so observers can tell this subscription apart from the other tap events.
        /// </summary>
        public event EventHandler<TapEventArgs> DoubleTapped
        {
            add {
                GestureHandler.DoubleTapped += value;
                OnPropertyChanged(nameof(DoubleTapped));
            }
            remove {
                GestureHandler.DoubleTapped -= value;
                OnPropertyChanged(nameof(DoubleTapped));
            }
        }

        /// <summary>
        /// Follows the same pattern as the other command properties: a cast read from, and an
        /// uncast write to, the static property reused from GestureHandler.
        /// </summary>
        public ICommand DoubleTappedCommand
        {
            get
            {
                return (ICommand)GetValue(GestureHandler.DoubleTappedCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.DoubleTappedCommandProperty, value);
            }
        }

        public object DoubleTappedCommandParameter
        {
            get
            {
                return GetValue(GestureHandler.DoubleTappedCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.DoubleTappedCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// LongPressing and LongPressed both use LongPressEventArgs. Each add or remove raises
        /// PropertyChanged with that event's own name.
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressing
        {
            add {
                GestureHandler.LongPressing += value;
                OnPropertyChanged(nameof(LongPressing));
            }
            remove {
                GestureHandler.LongPressing -= value;
                OnPropertyChanged(nameof(LongPressing));
            }
        }

        /// <summary>
        /// Reading this property never creates the handler, because it goes to the Grid's own
        /// store.
        /// </summary>
        public ICommand LongPressingCommand
        {
            get
            {
                return (ICommand)GetValue(GestureHandler.LongPressingCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.LongPressingCommandProperty, value);
            }
        }

        public object LongPressingCommandParameter
        {
            get
            {
                return GetValue(GestureHandler.LongPressingCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.LongPressingCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Adding the same delegate twice puts it twice in the handler's invocation list and raises
        /// PropertyChanged twice. A single removal then takes out only one of the two copies.
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressed
        {
            add {
                GestureHandler.LongPressed += value;
                OnPropertyChanged(nameof(LongPressed));
            }
            remove {
                GestureHandler.LongPressed -= value;
                OnPropertyChanged(nameof(LongPressed));
            }
        }

        /// <summary>
        /// Reuses GestureHandler.LongPressedCommandProperty, so setting it here and setting it
        /// through the static field on either type affect the same value.
        /// </summary>
        public ICommand LongPressedCommand
        {
            get
            {
                return (ICommand)GetValue(GestureHandler.LongPressedCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.LongPressedCommandProperty, value);
            }
        }

        public object LongPressedCommandParameter
        {
            get
            {
                return GetValue(GestureHandler.LongPressedCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.LongPressedCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Pinching and Pinched both use PinchEventArgs. The forwarding comes first and the
        /// notification second, so PropertyChanged observers run after the handler's invocation
        /// list has changed.
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinching
        {
            add {
                GestureHandler.Pinching += value;
                OnPropertyChanged(nameof(Pinching));
            }
            remove {
                GestureHandler.Pinching -= value;
                OnPropertyChanged(nameof(Pinching));
            }
        }

        /// <summary>
        /// Returns null until a command is assigned.
        /// </summary>
        public ICommand PinchingCommand
        {
            get
            {
                return (ICommand)GetValue(GestureHandler.PinchingCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.PinchingCommandProperty, value);
            }
        }

        public object PinchingCommandParameter
        {
            get
            {
                return GetValue(GestureHandler.PinchingCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.PinchingCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// If the handler's own add accessor throws, OnPropertyChanged on the next statement is not
        /// reached and no notification is raised.
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinched
        {
            add {
                GestureHandler.Pinched += value;
                OnPropertyChanged(nameof(Pinched));
            }
            remove {
                GestureHandler.Pinched -= value;
                OnPropertyChanged(nameof(Pinched));
            }
        }

        /// <summary>
        /// Writes through SetValue, so a value applied by a binding passes through the same store
        /// as a direct assignment.
        /// </summary>
        public ICommand PinchedCommand
        {
            get
            {
                return (ICommand)GetValue(GestureHandler.PinchedCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.PinchedCommandProperty, value);
            }
        }

        public object PinchedCommandParameter
        {
            get
            {
                return GetValue(GestureHandler.PinchedCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.PinchedCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Panning and Panned both use PanEventArgs.
        /// </summary>
        public event EventHandler<PanEventArgs> Panning
        {
            add {
                GestureHandler.Panning += value;
                OnPropertyChanged(nameof(Panning));
            }
            remove {
                GestureHandler.Panning -= value;
                OnPropertyChanged(nameof(Panning));
            }
        }

        /// <summary>
        /// Stored on the Grid rather than on the handler object, so the value is kept regardless of
        /// when the handler is created.
        /// </summary>
        public ICommand PanningCommand
        {
            get
            {
                return (ICommand)GetValue(GestureHandler.PanningCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.PanningCommandProperty, value);
            }
        }

        public object PanningCommandParameter
        {
            get
            {
                return GetValue(GestureHandler.PanningCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.PanningCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// PropertyChanged is raised here with the string "Panned", which nameof produces at
        /// compile time.
        /// </summary>
        public event EventHandler<PanEventArgs> Panned
        {
            add {
                GestureHandler.Panned += value;
                OnPropertyChanged(nameof(Panned));
            }
            remove {
                GestureHandler.Panned -= value;
                OnPropertyChanged(nameof(Panned));
            }
        }

        /// <summary>
        /// The same cast-on-read rule applies: a null store gives null, and an ICommand is returned
        /// as is.
        /// </summary>
        public ICommand PannedCommand
        {
            get
            {
                return (ICommand)GetValue(GestureHandler.PannedCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.PannedCommandProperty, value);
            }
        }

        public object PannedCommandParameter
        {
            get
            {
                return GetValue(GestureHandler.PannedCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.PannedCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// The only event here typed with SwipeEventArgs; no other event shares its argument type.
        /// </summary>
        public event EventHandler<SwipeEventArgs> Swiped
        {
            add {
                GestureHandler.Swiped += value;
                OnPropertyChanged(nameof(Swiped));
            }
            remove {
                GestureHandler.Swiped -= value;
                OnPropertyChanged(nameof(Swiped));
            }
        }

        /// <summary>
        /// Holds the command that goes with Swiped; the matching parameter property is declared
        /// next.
        /// </summary>
        public ICommand SwipedCommand
        {
            get
            {
                return (ICommand)GetValue(GestureHandler.SwipedCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.SwipedCommandProperty, value);
            }
        }

        public object SwipedCommandParameter
        {
            get
            {
                return GetValue(GestureHandler.SwipedCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.SwipedCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Rotating and Rotated both use RotateEventArgs, so one method can follow both events.
        /// </summary>
        public event EventHandler<RotateEventArgs> Rotating
        {
            add {
                GestureHandler.Rotating += value;
                OnPropertyChanged(nameof(Rotating));
            }
            remove {
                GestureHandler.Rotating -= value;
                OnPropertyChanged(nameof(Rotating));
            }
        }

        /// <summary>
        /// Reusing GestureHandler's property object means there is only one RotatingCommand slot
        /// per element, whichever field a binding names.
        /// </summary>
        public ICommand RotatingCommand
        {
            get
            {
                return (ICommand)GetValue(GestureHandler.RotatingCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.RotatingCommandProperty, value);
            }
        }

        public object RotatingCommandParameter
        {
            get
            {
                return GetValue(GestureHandler.RotatingCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.RotatingCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Like every event accessor here, it reads the GestureHandler property, so subscribing is
        /// one of the ways the handler comes into being.
        /// </summary>
        public event EventHandler<RotateEventArgs> Rotated
        {
            add {
                GestureHandler.Rotated += value;
                OnPropertyChanged(nameof(Rotated));
            }
            remove {
                GestureHandler.Rotated -= value;
                OnPropertyChanged(nameof(Rotated));
            }
        }

        /// <summary>
        /// Assigning null clears the stored command.
        /// </summary>
        public ICommand RotatedCommand
        {
            get
            {
                return (ICommand)GetValue(GestureHandler.RotatedCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.RotatedCommandProperty, value);
            }
        }

        public object RotatedCommandParameter
        {
            get
            {
                return GetValue(GestureHandler.RotatedCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.RotatedCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// MouseEntered, MouseMoved and MouseExited all use MouseEventArgs.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseEntered
        {
            add {
                GestureHandler.MouseEntered += value;
                OnPropertyChanged(nameof(MouseEntered));
            }
            remove {
                GestureHandler.MouseEntered -= value;
                OnPropertyChanged(nameof(MouseEntered));
            }
        }

        /// <summary>
        /// Kept in the element's store alongside the other command properties and unaffected by
        /// subscriptions to the MouseEntered event.
        /// </summary>
        public ICommand MouseEnteredCommand
        {
            get
            {
                return (ICommand)GetValue(GestureHandler.MouseEnteredCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.MouseEnteredCommandProperty, value);
            }
        }

        public object MouseEnteredCommandParameter
        {
            get
            {
                return GetValue(GestureHandler.MouseEnteredCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.MouseEnteredCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Forwards to the handler's MouseMoved event, then raises PropertyChanged with
        /// "MouseMoved".
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseMoved
        {
            add {
                GestureHandler.MouseMoved += value;
                OnPropertyChanged(nameof(MouseMoved));
            }
            remove {
                GestureHandler.MouseMoved -= value;
                OnPropertyChanged(nameof(MouseMoved));
            }
        }

        /// <summary>
        /// Because the name GestureHandler here resolves to the type, this getter does not create
        /// the handler.
        /// </summary>
        public ICommand MouseMovedCommand
        {
            get
            {
                return (ICommand)GetValue(GestureHandler.MouseMovedCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.MouseMovedCommandProperty, value);
            }
        }

        public object MouseMovedCommandParameter
        {
            get
            {
                return GetValue(GestureHandler.MouseMovedCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.MouseMovedCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Shares MouseEventArgs with MouseEntered and MouseMoved.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseExited
        {
            add {
                GestureHandler.MouseExited += value;
                OnPropertyChanged(nameof(MouseExited));
            }
            remove {
                GestureHandler.MouseExited -= value;
                OnPropertyChanged(nameof(MouseExited));
            }
        }

        /// <summary>
        /// Reads and writes the static property reused from GestureHandler, following the same
        /// pattern as the other commands.
        /// </summary>
        public ICommand MouseExitedCommand
        {
            get
            {
                return (ICommand)GetValue(GestureHandler.MouseExitedCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.MouseExitedCommandProperty, value);
            }
        }

        public object MouseExitedCommandParameter
        {
            get
            {
                return GetValue(GestureHandler.MouseExitedCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.MouseExitedCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// The only event here that uses ScrollWheelEventArgs. As with every other event in this
        /// class, each add or remove is followed by a PropertyChanged notification named after the
        /// event.
        /// </summary>
        public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
        {
            add {
                GestureHandler.ScrollWheelChanged += value;
                OnPropertyChanged(nameof(ScrollWheelChanged));
            }
            remove {
                GestureHandler.ScrollWheelChanged -= value;
                OnPropertyChanged(nameof(ScrollWheelChanged));
            }
        }

        /// <summary>
        /// The last of the 18 command properties. It is stored on the Grid in the same way as the
        /// others, and its parameter follows below.
        /// </summary>
        public ICommand ScrollWheelChangedCommand
        {
            get
            {
                return (ICommand)GetValue(GestureHandler.ScrollWheelChangedCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.ScrollWheelChangedCommandProperty, value);
            }
        }

        /// <summary>
        /// Like every parameter property here, it is untyped and uncast, so whatever value is
        /// stored is returned unchanged.
        /// </summary>
        public object ScrollWheelChangedCommandParameter
        {
            get
            {
                return GetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty, value);
            }
        }

        #endregion
    }
}
