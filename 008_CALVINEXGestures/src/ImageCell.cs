/*
 * Adds gesture events and command bindings to a list-view image cell by handing the work to one
 * GestureHandler instance. Each gesture is exposed three ways: an event, an ICommand property and
 * a parameter property. The event's add and remove accessors forward subscribers to the matching
 * event on the handler. The command and parameter properties read and write this cell's own
 * bindable values, keyed by the handler's static BindableProperty objects. The handler is created
 * lazily, with this cell passed to its constructor, and every later subscription reuses that same
 * instance.
 */
namespace CALVINEX.Gestures
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Keeps the framework ImageCell's behaviour and adds 18 gesture groups, each built the same
    /// way. The groups run from Down and Up through ScrollWheelChanged, and each has two static
    /// property keys, one event and two instance properties.
    /// </summary>
    public class ImageCell : Microsoft.Maui.Controls.ImageCell, IGestureAwareControl
    {
        /// <summary>
        /// Each static field holds the handler's existing BindableProperty object rather than
        /// registering a new one. So ImageCell.DownCommandProperty and
        /// GestureHandler.DownCommandProperty are the same key, and a binding or SetValue call
        /// through either one lands in the same slot on this cell.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;

        /// <summary>
        /// Parameter keys pair with their command keys by name, for example
        /// DownCommandParameterProperty with DownCommandProperty. Setting only the command leaves
        /// the parameter at whatever default the shared property defines.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;
        
        public static readonly Microsoft.Maui.Controls.BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;
        
        /// <summary>
        /// The tap keys come as three separate command/parameter pairs: Tapping, Tapped and
        /// DoubleTapped. Each pair is stored independently, so binding one does not fill in the
        /// others.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;
        
        public static readonly Microsoft.Maui.Controls.BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;
        
        public static readonly Microsoft.Maui.Controls.BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;

        /// <summary>
        /// The long-press, pinch, pan and rotate keys below each come in an -ing and an -ed pair.
        /// As with every other key, each of these fields is a reference copied from the handler's
        /// static field at type initialisation.
        /// </summary>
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

        /// <summary>
        /// Swiped has only a single command/parameter pair, unlike the pinch, pan and rotate
        /// gestures around it.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;
        
        public static readonly Microsoft.Maui.Controls.BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;
        
        /// <summary>
        /// The mouse and scroll-wheel keys are aliased in exactly the same way as the touch gesture
        /// keys above.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;
        
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;

        public static readonly Microsoft.Maui.Controls.BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;

        #region Fields
        /// <summary>
        /// Stays null until the GestureHandler property is first read. After that it always refers
        /// to the one handler that owns every event subscription made through this cell.
        /// </summary>
        private GestureHandler gestureHandler;
        #endregion


        #region Properties
        /// <summary>
        /// Every event accessor below goes through this property. Adding or removing any handler
        /// therefore creates the GestureHandler if it does not exist yet.
        /// </summary>
        public GestureHandler GestureHandler
        {
            get
            {
                // On the first call the field is null, so the right side of ?? runs: it builds a
                // handler bound to this cell, stores it and returns the stored value. Every later
                // call finds the field set and returns it without constructing anything.
                return this.gestureHandler ?? (this.gestureHandler = new GestureHandler(this));
            }
        }
        #endregion

        /// <summary>
        /// Subscribers are kept on the handler's Down event, not on this cell. Removing a delegate
        /// therefore only works through this accessor or on the same handler instance.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Down
        {
            add
            {
                this.GestureHandler.Down += value;
                // Raises PropertyChanged with the name "Down" after the subscription changes.
                // Observers of this cell can then react when the set of Down listeners grows or
                // shrinks.
                this.OnPropertyChanged(nameof(this.Down));
            }

            remove
            {
                this.GestureHandler.Down -= value;
                // Notification also fires on removal, so listeners hear about unsubscribing as
                // well as subscribing. It fires even when the delegate being removed was never
                // added.
                this.OnPropertyChanged(nameof(this.Down));
            }
        }

        /// <summary>
        /// Reads and writes the value stored on this cell under the handler's key. The static field
        /// access resolves to the type's member even though this class also has an instance
        /// property named GestureHandler.
        /// </summary>
        public ICommand DownCommand
        {
            // A stored null casts to a null command. A value of some other type stored under this
            // key would throw InvalidCastException here.
            get => (ICommand)this.GetValue(GestureHandler.DownCommandProperty);
            set => this.SetValue(GestureHandler.DownCommandProperty, value);
        }

        /// <summary>
        /// Returned as a plain object with no cast, so any value, including null, passes through
        /// unchanged.
        /// </summary>
        public object DownCommandParameter
        {
            get => this.GetValue(GestureHandler.DownCommandParameterProperty);
            set => this.SetValue(GestureHandler.DownCommandParameterProperty, value);
        }

        /// <summary>
        /// Same forwarding pattern as Down: the delegate goes onto the handler's Up event, and
        /// PropertyChanged is then raised with "Up".
        /// </summary>
        public event EventHandler<DownUpEventArgs> Up
        {
            add
            {
                this.GestureHandler.Up += value;
                this.OnPropertyChanged(nameof(this.Up));
            }

            remove
            {
                this.GestureHandler.Up -= value;
                this.OnPropertyChanged(nameof(this.Up));
            }
        }

        /// <summary>
        /// Stored under UpCommandProperty on this cell. Because the key is shared with the handler,
        /// setting it here and setting it through the static field are the same operation.
        /// </summary>
        public ICommand UpCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.UpCommandProperty);
            set => this.SetValue(GestureHandler.UpCommandProperty, value);
        }

        /// <summary>
        /// Parameter value paired with UpCommand, kept in this cell's bindable storage.
        /// </summary>
        public object UpCommandParameter
        {
            get => this.GetValue(GestureHandler.UpCommandParameterProperty);
            set => this.SetValue(GestureHandler.UpCommandParameterProperty, value);
        }

        /// <summary>
        /// Tapping uses TapEventArgs, the same argument type as Tapped and DoubleTapped. One
        /// delegate of that signature can therefore be attached to all three events.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapping
        {
            add
            {
                this.GestureHandler.Tapping += value;
                this.OnPropertyChanged(nameof(this.Tapping));
            }

            remove
            {
                this.GestureHandler.Tapping -= value;
                this.OnPropertyChanged(nameof(this.Tapping));
            }
        }

        /// <summary>
        /// Backed by TappingCommandProperty. The getter casts the stored value to ICommand, so a
        /// null value gives a null command.
        /// </summary>
        public ICommand TappingCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.TappingCommandProperty);
            set => this.SetValue(GestureHandler.TappingCommandProperty, value);
        }

        /// <summary>
        /// Kept separate from TappedCommandParameter, so each tap stage can carry its own value.
        /// </summary>
        public object TappingCommandParameter
        {
            get => this.GetValue(GestureHandler.TappingCommandParameterProperty);
            set => this.SetValue(GestureHandler.TappingCommandParameterProperty, value);
        }

        /// <summary>
        /// Forwards to the handler's Tapped event, then notifies with "Tapped". The notification is
        /// sent after the handler's list has already changed.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapped
        {
            add
            {
                this.GestureHandler.Tapped += value;
                this.OnPropertyChanged(nameof(this.Tapped));
            }

            remove
            {
                this.GestureHandler.Tapped -= value;
                this.OnPropertyChanged(nameof(this.Tapped));
            }
        }

        /// <summary>
        /// Reads the command bound under TappedCommandProperty from this cell's own values, not
        /// from any field on the handler object.
        /// </summary>
        public ICommand TappedCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.TappedCommandProperty);
            set => this.SetValue(GestureHandler.TappedCommandProperty, value);
        }

        /// <summary>
        /// Returns whatever is stored, without conversion, under TappedCommandParameterProperty.
        /// </summary>
        public object TappedCommandParameter
        {
            get => this.GetValue(GestureHandler.TappedCommandParameterProperty);
            set => this.SetValue(GestureHandler.TappedCommandParameterProperty, value);
        }

        /// <summary>
        /// Subscriptions reach the handler's DoubleTapped event through the lazily created handler,
        /// so the first subscription may be what constructs it.
        /// </summary>
        public event EventHandler<TapEventArgs> DoubleTapped
        {
            add
            {
                this.GestureHandler.DoubleTapped += value;
                this.OnPropertyChanged(nameof(this.DoubleTapped));
            }

            remove
            {
                this.GestureHandler.DoubleTapped -= value;
                this.OnPropertyChanged(nameof(this.DoubleTapped));
            }
        }

        /// <summary>
        /// Backed by DoubleTappedCommandProperty, the same key instance as the static
        /// DoubleTappedCommandProperty field on this class.
        /// </summary>
        public ICommand DoubleTappedCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.DoubleTappedCommandProperty);
            set => this.SetValue(GestureHandler.DoubleTappedCommandProperty, value);
        }

        /// <summary>
        /// Parameter for DoubleTappedCommand. Getting or setting it never touches the handler
        /// instance.
        /// </summary>
        public object DoubleTappedCommandParameter
        {
            get => this.GetValue(GestureHandler.DoubleTappedCommandParameterProperty);
            set => this.SetValue(GestureHandler.DoubleTappedCommandParameterProperty, value);
        }

        /// <summary>
        /// LongPressing and LongPressed share LongPressEventArgs, so a handler written for one
        /// signature fits the other as well.
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressing
        {
            add
            {
                this.GestureHandler.LongPressing += value;
                this.OnPropertyChanged(nameof(this.LongPressing));
            }

            remove
            {
                this.GestureHandler.LongPressing -= value;
                this.OnPropertyChanged(nameof(this.LongPressing));
            }
        }

        /// <summary>
        /// The cast runs on every read. A binding that supplies a non-command object fails at read
        /// time, not at set time.
        /// </summary>
        public ICommand LongPressingCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.LongPressingCommandProperty);
            set => this.SetValue(GestureHandler.LongPressingCommandProperty, value);
        }

        /// <summary>
        /// Plain object value stored under LongPressingCommandParameterProperty.
        /// </summary>
        public object LongPressingCommandParameter
        {
            get => this.GetValue(GestureHandler.LongPressingCommandParameterProperty);
            set => this.SetValue(GestureHandler.LongPressingCommandParameterProperty, value);
        }

        /// <summary>
        /// Adds to or removes from the handler's LongPressed event, then raises PropertyChanged
        /// with "LongPressed".
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressed
        {
            add
            {
                this.GestureHandler.LongPressed += value;
                this.OnPropertyChanged(nameof(this.LongPressed));
            }

            remove
            {
                this.GestureHandler.LongPressed -= value;
                this.OnPropertyChanged(nameof(this.LongPressed));
            }
        }

        /// <summary>
        /// Backed by LongPressedCommandProperty on this cell's bindable storage.
        /// </summary>
        public ICommand LongPressedCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.LongPressedCommandProperty);
            set => this.SetValue(GestureHandler.LongPressedCommandProperty, value);
        }

        /// <summary>
        /// Parameter value for LongPressedCommand, kept apart from the LongPressing parameter.
        /// </summary>
        public object LongPressedCommandParameter
        {
            get => this.GetValue(GestureHandler.LongPressedCommandParameterProperty);
            set => this.SetValue(GestureHandler.LongPressedCommandParameterProperty, value);
        }

        /// <summary>
        /// Pinching and Pinched share PinchEventArgs. Both accessors forward to the handler and
        /// then notify with the event's name.
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinching
        {
            add
            {
                this.GestureHandler.Pinching += value;
                this.OnPropertyChanged(nameof(this.Pinching));
            }

            remove
            {
                this.GestureHandler.Pinching -= value;
                this.OnPropertyChanged(nameof(this.Pinching));
            }
        }

        /// <summary>
        /// Bound through PinchingCommandProperty. Setting null stores null, and the getter then
        /// returns a null command.
        /// </summary>
        public ICommand PinchingCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.PinchingCommandProperty);
            set => this.SetValue(GestureHandler.PinchingCommandProperty, value);
        }

        /// <summary>
        /// Parameter for PinchingCommand, returned as stored.
        /// </summary>
        public object PinchingCommandParameter
        {
            get => this.GetValue(GestureHandler.PinchingCommandParameterProperty);
            set => this.SetValue(GestureHandler.PinchingCommandParameterProperty, value);
        }

        /// <summary>
        /// Forwards to the handler's Pinched event. The notification name comes from nameof, so
        /// renaming the event renames the notification with it.
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinched
        {
            add
            {
                this.GestureHandler.Pinched += value;
                this.OnPropertyChanged(nameof(this.Pinched));
            }

            remove
            {
                this.GestureHandler.Pinched -= value;
                this.OnPropertyChanged(nameof(this.Pinched));
            }
        }

        /// <summary>
        /// Reads and writes PinchedCommandProperty on this cell.
        /// </summary>
        public ICommand PinchedCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.PinchedCommandProperty);
            set => this.SetValue(GestureHandler.PinchedCommandProperty, value);
        }

        /// <summary>
        /// Parameter value for PinchedCommand.
        /// </summary>
        public object PinchedCommandParameter
        {
            get => this.GetValue(GestureHandler.PinchedCommandParameterProperty);
            set => this.SetValue(GestureHandler.PinchedCommandParameterProperty, value);
        }

        /// <summary>
        /// Panning and Panned use PanEventArgs. Their subscriptions live on the handler, like every
        /// other gesture event.
        /// </summary>
        public event EventHandler<PanEventArgs> Panning
        {
            add
            {
                this.GestureHandler.Panning += value;
                this.OnPropertyChanged(nameof(this.Panning));
            }

            remove
            {
                this.GestureHandler.Panning -= value;
                this.OnPropertyChanged(nameof(this.Panning));
            }
        }

        /// <summary>
        /// Backed by PanningCommandProperty. The cast to ICommand happens in the getter, not when
        /// the value is set.
        /// </summary>
        public ICommand PanningCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.PanningCommandProperty);
            set => this.SetValue(GestureHandler.PanningCommandProperty, value);
        }

        /// <summary>
        /// Parameter value for PanningCommand.
        /// </summary>
        public object PanningCommandParameter
        {
            get => this.GetValue(GestureHandler.PanningCommandParameterProperty);
            set => this.SetValue(GestureHandler.PanningCommandParameterProperty, value);
        }

        /// <summary>
        /// Forwards to the handler's Panned event, then raises PropertyChanged with "Panned".
        /// </summary>
        public event EventHandler<PanEventArgs> Panned
        {
            add
            {
                this.GestureHandler.Panned += value;
                this.OnPropertyChanged(nameof(this.Panned));
            }

            remove
            {
                this.GestureHandler.Panned -= value;
                this.OnPropertyChanged(nameof(this.Panned));
            }
        }

        /// <summary>
        /// Stored under PannedCommandProperty on this cell.
        /// </summary>
        public ICommand PannedCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.PannedCommandProperty);
            set => this.SetValue(GestureHandler.PannedCommandProperty, value);
        }

        /// <summary>
        /// Parameter for PannedCommand, passed through as an object.
        /// </summary>
        public object PannedCommandParameter
        {
            get => this.GetValue(GestureHandler.PannedCommandParameterProperty);
            set => this.SetValue(GestureHandler.PannedCommandParameterProperty, value);
        }

        /// <summary>
        /// Swiped has no -ing counterpart here, so it is the only swipe event this cell exposes.
        /// Its arguments are SwipeEventArgs.
        /// </summary>
        public event EventHandler<SwipeEventArgs> Swiped
        {
            add
            {
                this.GestureHandler.Swiped += value;
                this.OnPropertyChanged(nameof(this.Swiped));
            }

            remove
            {
                this.GestureHandler.Swiped -= value;
                this.OnPropertyChanged(nameof(this.Swiped));
            }
        }

        /// <summary>
        /// Backed by SwipedCommandProperty. A null stored value gives a null command.
        /// </summary>
        public ICommand SwipedCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.SwipedCommandProperty);
            set => this.SetValue(GestureHandler.SwipedCommandProperty, value);
        }

        /// <summary>
        /// Parameter value for SwipedCommand.
        /// </summary>
        public object SwipedCommandParameter
        {
            get => this.GetValue(GestureHandler.SwipedCommandParameterProperty);
            set => this.SetValue(GestureHandler.SwipedCommandParameterProperty, value);
        }

        /// <summary>
        /// Rotating and Rotated use RotateEventArgs and follow the same forward-then-notify order
        /// as the other events.
        /// </summary>
        public event EventHandler<RotateEventArgs> Rotating
        {
            add
            {
                this.GestureHandler.Rotating += value;
                this.OnPropertyChanged(nameof(this.Rotating));
            }

            remove
            {
                this.GestureHandler.Rotating -= value;
                this.OnPropertyChanged(nameof(this.Rotating));
            }
        }

        /// <summary>
        /// Reads and writes RotatingCommandProperty on this cell.
        /// </summary>
        public ICommand RotatingCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.RotatingCommandProperty);
            set => this.SetValue(GestureHandler.RotatingCommandProperty, value);
        }

        /// <summary>
        /// Parameter value for RotatingCommand.
        /// </summary>
        public object RotatingCommandParameter
        {
            get => this.GetValue(GestureHandler.RotatingCommandParameterProperty);
            set => this.SetValue(GestureHandler.RotatingCommandParameterProperty, value);
        }

        /// <summary>
        /// Forwards to the handler's Rotated event, then notifies with "Rotated" on both add and
        /// remove.
        /// </summary>
        public event EventHandler<RotateEventArgs> Rotated
        {
            add
            {
                this.GestureHandler.Rotated += value;
                this.OnPropertyChanged(nameof(this.Rotated));
            }

            remove
            {
                this.GestureHandler.Rotated -= value;
                this.OnPropertyChanged(nameof(this.Rotated));
            }
        }

        /// <summary>
        /// Backed by RotatedCommandProperty, shared with the handler's static key.
        /// </summary>
        public ICommand RotatedCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.RotatedCommandProperty);
            set => this.SetValue(GestureHandler.RotatedCommandProperty, value);
        }

        /// <summary>
        /// Parameter value for RotatedCommand.
        /// </summary>
        public object RotatedCommandParameter
        {
            get => this.GetValue(GestureHandler.RotatedCommandParameterProperty);
            set => this.SetValue(GestureHandler.RotatedCommandParameterProperty, value);
        }

        /// <summary>
        /// The three mouse events share MouseEventArgs. As with the touch events, every
        /// subscription passes through the single lazily created handler.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseEntered
        {
            add
            {
                this.GestureHandler.MouseEntered += value;
                this.OnPropertyChanged(nameof(this.MouseEntered));
            }

            remove
            {
                this.GestureHandler.MouseEntered -= value;
                this.OnPropertyChanged(nameof(this.MouseEntered));
            }
        }

        /// <summary>
        /// Stored under MouseEnteredCommandProperty. The getter casts the value to ICommand.
        /// </summary>
        public ICommand MouseEnteredCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.MouseEnteredCommandProperty);
            set => this.SetValue(GestureHandler.MouseEnteredCommandProperty, value);
        }

        /// <summary>
        /// Parameter value for MouseEnteredCommand.
        /// </summary>
        public object MouseEnteredCommandParameter
        {
            get => this.GetValue(GestureHandler.MouseEnteredCommandParameterProperty);
            set => this.SetValue(GestureHandler.MouseEnteredCommandParameterProperty, value);
        }

        /// <summary>
        /// Forwards to the handler's MouseMoved event, then raises PropertyChanged with
        /// "MouseMoved".
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseMoved
        {
            add
            {
                this.GestureHandler.MouseMoved += value;
                this.OnPropertyChanged(nameof(this.MouseMoved));
            }

            remove
            {
                this.GestureHandler.MouseMoved -= value;
                this.OnPropertyChanged(nameof(this.MouseMoved));
            }
        }

        /// <summary>
        /// Backed by MouseMovedCommandProperty on this cell.
        /// </summary>
        public ICommand MouseMovedCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.MouseMovedCommandProperty);
            set => this.SetValue(GestureHandler.MouseMovedCommandProperty, value);
        }

        /// <summary>
        /// Parameter value for MouseMovedCommand.
        /// </summary>
        public object MouseMovedCommandParameter
        {
            get => this.GetValue(GestureHandler.MouseMovedCommandParameterProperty);
            set => this.SetValue(GestureHandler.MouseMovedCommandParameterProperty, value);
        }

        /// <summary>
        /// Forwards to the handler's MouseExited event. Both accessors notify, so observers see
        /// removals as well as additions.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseExited
        {
            add
            {
                this.GestureHandler.MouseExited += value;
                this.OnPropertyChanged(nameof(this.MouseExited));
            }

            remove
            {
                this.GestureHandler.MouseExited -= value;
                this.OnPropertyChanged(nameof(this.MouseExited));
            }
        }

        /// <summary>
        /// Reads and writes MouseExitedCommandProperty.
        /// </summary>
        public ICommand MouseExitedCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.MouseExitedCommandProperty);
            set => this.SetValue(GestureHandler.MouseExitedCommandProperty, value);
        }

        /// <summary>
        /// Parameter value for MouseExitedCommand.
        /// </summary>
        public object MouseExitedCommandParameter
        {
            get => this.GetValue(GestureHandler.MouseExitedCommandParameterProperty);
            set => this.SetValue(GestureHandler.MouseExitedCommandParameterProperty, value);
        }

        /// <summary>
        /// Uses ScrollWheelEventArgs, the only event here with that argument type. It follows the
        /// same forward-then-notify pattern as the others.
        /// </summary>
        public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
        {
            add
            {
                this.GestureHandler.ScrollWheelChanged += value;
                this.OnPropertyChanged(nameof(this.ScrollWheelChanged));
            }

            remove
            {
                this.GestureHandler.ScrollWheelChanged -= value;
                this.OnPropertyChanged(nameof(this.ScrollWheelChanged));
            }
        }

        /// <summary>
        /// Backed by ScrollWheelChangedCommandProperty. A stored null gives a null command.
        /// </summary>
        public ICommand ScrollWheelChangedCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.ScrollWheelChangedCommandProperty);
            set => this.SetValue(GestureHandler.ScrollWheelChangedCommandProperty, value);
        }

        /// <summary>
        /// The last parameter property. Like the others, it stores an untyped object under the key
        /// shared with the handler.
        /// </summary>
        public object ScrollWheelChangedCommandParameter
        {
            get => this.GetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty);
            set => this.SetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty, value);
        }
    }
}
