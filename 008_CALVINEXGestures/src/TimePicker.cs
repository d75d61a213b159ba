namespace CALVINEX.Gestures
{
    #region Using Directives
    using System;
    #endregion

    /// <summary>
    /// Represents a TimePicker which can handle gestures.
    /// </summary>
    public class TimePicker : Microsoft.Maui.Controls.TimePicker, IGestureAwareControl
    {
        #region Private Fields

        /// <summary>
        /// Stays null until something reads GestureHandler, so a picker that only uses bindable
        /// commands and never subscribes to an event does not create a handler through this class.
        /// </summary>
        private GestureHandler gestureHandler;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TimePicker"/> class.
        /// </summary>
        public TimePicker()
        {
            // Attach the Loaded and Unloaded events with a helper method.
            // If we don't do this, when the control is removed from the live
            // tree but still exists in memory we will not release all our references.
            // This makes sure we remove our references as soon as we are "Unloaded".
            this.Loaded += LoadedHelper.Element_Loaded;
            // Both Loaded and Unloaded must stay subscribed as a pair. Dropping the Unloaded line
            // keeps the references the constructor comment describes alive after the control
            // leaves the live tree.
            this.Unloaded += LoadedHelper.Element_Unloaded;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the gesture handler.
        /// </summary>
        public GestureHandler GestureHandler
        {
            get
            {
                // The handler is created on first access and cached, so every event accessor below
                // and any later caller share one instance bound to this control. Code that relies
                // on the handler existing must go through this property, not the field.
                return this.gestureHandler ?? (this.gestureHandler = new GestureHandler(this));
            }
        }

        #endregion

        #region Public Events, Normal
        /// <summary>
        ///     Occurs when the manipulation begins.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Down
        {
            add
            {
                // Subscribing here forces the handler to be created, because the add accessor
                // reads the lazy property.
                this.GestureHandler.Down += value;
                // The notification comes after the delegate is added. Anything that reacts to the
                // "Down" property name then sees the new subscriber already attached.
                this.OnPropertyChanged("Down");
            }
            remove
            {
                // Removing a delegate that was never added is a no-op for a C# event, so an
                // unmatched remove is harmless to the handler. The notification below still fires.
                this.GestureHandler.Down -= value;
                // Removal raises the same name as addition, so observers can re-check the
                // subscriber set whether it grew or shrank.
                this.OnPropertyChanged("Down");
            }
        }
        #endregion

        #region Public Events, Bindable Commands
        /// <summary>
        /// The down command property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;

        /// <summary>
        ///     Gets or sets a command to call when the down occurs.
        /// </summary>
        public System.Windows.Input.ICommand DownCommand
        {
            get
            {
                // The value is read from this control, not from the handler instance. Setting
                // DownCommand therefore never creates the handler.
                return (System.Windows.Input.ICommand)this.GetValue(GestureHandler.DownCommandProperty);
            }
            set
            {
                // SetValue goes through the shared property, so bindings declared against either
                // DownCommandProperty field target the same slot.
                SetValue(GestureHandler.DownCommandProperty, value);
            }
        }

        /// <summary>
        /// The down command parameter property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;

        /// <summary>
        /// Gets or sets the command parameter of the down command.
        /// </summary>
        public object DownCommandParameter
        {
            get
            {
                // The parameter is returned as an object with no cast. Any value, including null,
                // passes through to the command unchanged.
                return this.GetValue(GestureHandler.DownCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.DownCommandParameterProperty, value);
            }
        }
        #endregion

        #region Public Events, Normal
        /// <summary>
        ///     Occurs when the up has started.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Up
        {
            add
            {
                // Like every event below, Up forwards to the handler. Adding it creates the
                // handler on first use.
                this.GestureHandler.Up += value;
                // The notification name must match the event name exactly. Observers keyed on "Up"
                // would miss a misspelled string, and the compiler does not check it.
                this.OnPropertyChanged("Up");
            }
            remove
            {
                this.GestureHandler.Up -= value;
                this.OnPropertyChanged("Up");
            }
        }
        #endregion

        #region Public Events, Bindable Commands
        /// <summary>
        /// The up command property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;

        /// <summary>
        ///     Gets or sets a command to call when the up changes.
        /// </summary>
        public System.Windows.Input.ICommand UpCommand
        {
            get
            {
                // This getter casts directly rather than with "as". If the stored value is not an
                // ICommand, the read throws instead of returning null.
                return (System.Windows.Input.ICommand)this.GetValue(GestureHandler.UpCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.UpCommandProperty, value);
            }
        }

        /// <summary>
        /// The up command parameter property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;

        /// <summary>
        /// Gets or sets the command parameter of the up command.
        /// </summary>
        public object UpCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.UpCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.UpCommandParameterProperty, value);
            }
        }
        #endregion

        #region Public Events, Normal
        /// <summary>
        ///     Occurs when the tap has started.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapping
        {
            add
            {
                // Tapping and Tapped are separate delegate lists on the handler. Subscribing to
                // one does not deliver the other.
                this.GestureHandler.Tapping += value;
                // The name is raised both here and in remove, keeping the add/remove pair
                // symmetric like every other event in this class.
                this.OnPropertyChanged("Tapping");
            }
            remove
            {
                this.GestureHandler.Tapping -= value;
                this.OnPropertyChanged("Tapping");
            }
        }
        #endregion

        #region Public Events, Bindable Commands
        /// <summary>
        /// The tapping command property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;

        /// <summary>
        ///     Gets or sets a command to call when the tapping changes.
        /// </summary>
        public System.Windows.Input.ICommand TappingCommand
        {
            get
            {
                return (System.Windows.Input.ICommand)this.GetValue(GestureHandler.TappingCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.TappingCommandProperty, value);
            }
        }

        /// <summary>
        /// The tapping command parameter property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;

        /// <summary>
        /// Gets or sets the command parameter of the tapping command.
        /// </summary>
        public object TappingCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.TappingCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.TappingCommandParameterProperty, value);
            }
        }
        #endregion

        #region Public Events, Normal
        /// <summary>
        ///     Occurs when the tap is completed.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapped
        {
            add
            {
                // Tapped shares the TapEventArgs type with Tapping and DoubleTapped. One handler
                // method can serve all three if it does not need to know which fired.
                this.GestureHandler.Tapped += value;
                this.OnPropertyChanged("Tapped");
            }
            remove
            {
                this.GestureHandler.Tapped -= value;
                this.OnPropertyChanged("Tapped");
            }
        }
        #endregion

        #region Public Events, Bindable Commands
        /// <summary>
        /// The tapped command property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;

        /// <summary>
        ///     Gets or sets a command to call when the tapped changes.
        /// </summary>
        public System.Windows.Input.ICommand TappedCommand
        {
            get
            {
                return (System.Windows.Input.ICommand)this.GetValue(GestureHandler.TappedCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.TappedCommandProperty, value);
            }
        }

        /// <summary>
        /// The tapped command parameter property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;

        /// <summary>
        /// Gets or sets the command parameter of the tapped command.
        /// </summary>
        public object TappedCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.TappedCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.TappedCommandParameterProperty, value);
            }
        }
        #endregion

        #region Public Events, Normal
        /// <summary>
        ///     Occurs when the double tap is completed.
        /// </summary>
        public event EventHandler<TapEventArgs> DoubleTapped
        {
            add
            {
                // Forwarded like the other tap events. The handler decides when a tap counts as
                // double; this class adds no timing of its own.
                this.GestureHandler.DoubleTapped += value;
                this.OnPropertyChanged("DoubleTapped");
            }
            remove
            {
                this.GestureHandler.DoubleTapped -= value;
                this.OnPropertyChanged("DoubleTapped");
            }
        }
        #endregion

        #region Public Events, Bindable Commands
        /// <summary>
        /// The double-tapped command property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;

        /// <summary>
        ///     Gets or sets a command to call when the doubleTapped changes.
        /// </summary>
        public System.Windows.Input.ICommand DoubleTappedCommand
        {
            get
            {
                return (System.Windows.Input.ICommand)this.GetValue(GestureHandler.DoubleTappedCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.DoubleTappedCommandProperty, value);
            }
        }

        /// <summary>
        /// The double-tapped command parameter property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;

        /// <summary>
        /// Gets or sets the command parameter of the doubleTapped command.
        /// </summary>
        public object DoubleTappedCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.DoubleTappedCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.DoubleTappedCommandParameterProperty, value);
            }
        }
        #endregion

        #region Public Events, Normal
        /// <summary>
        ///     Occurs periodically while the long press gesture is ongoing.
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressing
        {
            add
            {
                // LongPressing and LongPressed share LongPressEventArgs, so an ongoing-press
                // subscriber and an end-of-press subscriber receive the same argument type.
                this.GestureHandler.LongPressing += value;
                this.OnPropertyChanged("LongPressing");
            }
            remove
            {
                this.GestureHandler.LongPressing -= value;
                this.OnPropertyChanged("LongPressing");
            }
        }
        #endregion

        #region Public Events, Bindable Commands
        /// <summary>
        /// The longPressing command property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;

        /// <summary>
        ///     Gets or sets a command to call periodically while the long press gesture is ongoing.
        /// </summary>
        public System.Windows.Input.ICommand LongPressingCommand
        {
            get
            {
                return (System.Windows.Input.ICommand)this.GetValue(GestureHandler.LongPressingCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.LongPressingCommandProperty, value);
            }
        }

        /// <summary>
        /// The longPressing command parameter property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;

        /// <summary>
        /// Gets or sets the command parameter of the longPressing command.
        /// </summary>
        public object LongPressingCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.LongPressingCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.LongPressingCommandParameterProperty, value);
            }
        }
        #endregion

        #region Public Events, Normal
        /// <summary>
        ///     Occurs when the long press gesture has terminated.
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressed
        {
            add
            {
                // Only the subscription is forwarded. The end-of-press condition lives in the
                // handler.
                this.GestureHandler.LongPressed += value;
                this.OnPropertyChanged("LongPressed");
            }
            remove
            {
                this.GestureHandler.LongPressed -= value;
                this.OnPropertyChanged("LongPressed");
            }
        }
        #endregion

        #region Public Events, Bindable Commands
        /// <summary>
        /// The longPressed command property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;

        /// <summary>
        ///     Gets or sets a command to call when the long press gesture has terminated.
        /// </summary>
        public System.Windows.Input.ICommand LongPressedCommand
        {
            get
            {
                return (System.Windows.Input.ICommand)this.GetValue(GestureHandler.LongPressedCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.LongPressedCommandProperty, value);
            }
        }

        /// <summary>
        /// The longPressed command parameter property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;

        /// <summary>
        /// Gets or sets the command parameter of the longPressed command.
        /// </summary>
        public object LongPressedCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.LongPressedCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.LongPressedCommandParameterProperty, value);
            }
        }
        #endregion

        #region Public Events, Normal
        /// <summary>
        ///     Occurs periodically while the pinch gesture is ongoing.
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinching
        {
            add
            {
                // Pinching and Pinched are forwarded separately. A subscriber to only the end
                // event still causes the handler to be created here.
                this.GestureHandler.Pinching += value;
                this.OnPropertyChanged("Pinching");
            }
            remove
            {
                this.GestureHandler.Pinching -= value;
                this.OnPropertyChanged("Pinching");
            }
        }
        #endregion

        #region Public Events, Bindable Commands
        /// <summary>
        /// The pinching command property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;

        /// <summary>
        ///     Gets or sets a command to call periodically while the pinch gesture is ongoing.
        /// </summary>
        public System.Windows.Input.ICommand PinchingCommand
        {
            get
            {
                return (System.Windows.Input.ICommand)this.GetValue(GestureHandler.PinchingCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.PinchingCommandProperty, value);
            }
        }

        /// <summary>
        /// The pinching command parameter property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;

        /// <summary>
        /// Gets or sets the command parameter of the pinching command.
        /// </summary>
        public object PinchingCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.PinchingCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.PinchingCommandParameterProperty, value);
            }
        }
        #endregion

        #region Public Events, Normal
        /// <summary>
        ///     Occurs when the pinch gesture has terminated.
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinched
        {
            add
            {
                // The remove accessor below must unsubscribe the identical delegate instance. A
                // fresh lambda does not match the one added, and the original stays attached.
                this.GestureHandler.Pinched += value;
                this.OnPropertyChanged("Pinched");
            }
            remove
            {
                this.GestureHandler.Pinched -= value;
                this.OnPropertyChanged("Pinched");
            }
        }
        #endregion

        #region Public Events, Bindable Commands
        /// <summary>
        /// The pinched command property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;

        /// <summary>
        ///     Gets or sets a command to call when the pinch gesture has terminated.
        /// </summary>
        public System.Windows.Input.ICommand PinchedCommand
        {
            get
            {
                return (System.Windows.Input.ICommand)this.GetValue(GestureHandler.PinchedCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.PinchedCommandProperty, value);
            }
        }

        /// <summary>
        /// The pinched command parameter property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;

        /// <summary>
        /// Gets or sets the command parameter of the pinched command.
        /// </summary>
        public object PinchedCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.PinchedCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.PinchedCommandParameterProperty, value);
            }
        }
        #endregion

        #region Public Events, Normal
        /// <summary>
        ///     Occurs periodically while the pan gesture is ongoing.
        /// </summary>
        public event EventHandler<PanEventArgs> Panning
        {
            add
            {
                // Panning uses the same forwarding pattern. Any new gesture event added to this
                // class should keep both the forward and the name notification in add and remove.
                this.GestureHandler.Panning += value;
                this.OnPropertyChanged("Panning");
            }
            remove
            {
                this.GestureHandler.Panning -= value;
                this.OnPropertyChanged("Panning");
            }
        }
        #endregion

        #region Public Events, Bindable Commands
        /// <summary>
        /// The panning command property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;

        /// <summary>
        ///     Gets or sets a command to call periodically while the pan gesture is ongoing.
        /// </summary>
        public System.Windows.Input.ICommand PanningCommand
        {
            get
            {
                return (System.Windows.Input.ICommand)this.GetValue(GestureHandler.PanningCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.PanningCommandProperty, value);
            }
        }

        /// <summary>
        /// The panning command parameter property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;

        /// <summary>
        /// Gets or sets the command parameter of the panning command.
        /// </summary>
        public object PanningCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.PanningCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.PanningCommandParameterProperty, value);
            }
        }
        #endregion

        #region Public Events, Normal
        /// <summary>
        ///     Occurs when the pan gesture has terminated.
        /// </summary>
        public event EventHandler<PanEventArgs> Panned
        {
            add
            {
                // Panned forwards to the handler's Panned list, kept apart from Panning.
                this.GestureHandler.Panned += value;
                this.OnPropertyChanged("Panned");
            }
            remove
            {
                this.GestureHandler.Panned -= value;
                this.OnPropertyChanged("Panned");
            }
        }
        #endregion

        #region Public Events, Bindable Commands
        /// <summary>
        /// The panned command property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;

        /// <summary>
        ///     Gets or sets a command to call when the pan gesture has terminated.
        /// </summary>
        public System.Windows.Input.ICommand PannedCommand
        {
            get
            {
                return (System.Windows.Input.ICommand)this.GetValue(GestureHandler.PannedCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.PannedCommandProperty, value);
            }
        }

        /// <summary>
        /// The panned command parameter property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;

        /// <summary>
        /// Gets or sets the command parameter of the panned command.
        /// </summary>
        public object PannedCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.PannedCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.PannedCommandParameterProperty, value);
            }
        }
        #endregion

        #region Public Events, Normal
        /// <summary>
        ///     Occurs when the swipe gesture has terminated.
        /// </summary>
        public event EventHandler<SwipeEventArgs> Swiped
        {
            add
            {
                // Only a terminal Swiped event is exposed; there is no ongoing counterpart in this
                // class.
                this.GestureHandler.Swiped += value;
                this.OnPropertyChanged("Swiped");
            }
            remove
            {
                this.GestureHandler.Swiped -= value;
                this.OnPropertyChanged("Swiped");
            }
        }
        #endregion

        #region Public Events, Bindable Commands
        /// <summary>
        /// The swiped command property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;

        /// <summary>
        ///     Gets or sets a command to call when the swipe gesture has terminated.
        /// </summary>
        public System.Windows.Input.ICommand SwipedCommand
        {
            get
            {
                return (System.Windows.Input.ICommand)this.GetValue(GestureHandler.SwipedCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.SwipedCommandProperty, value);
            }
        }

        /// <summary>
        /// The swiped command parameter property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;

        /// <summary>
        /// Gets or sets the command parameter of the swiped command.
        /// </summary>
        public object SwipedCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.SwipedCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.SwipedCommandParameterProperty, value);
            }
        }
        #endregion

        #region Public Events, Normal
        /// <summary>
        ///     Occurs while the rotate gesture is ongoing.
        /// </summary>
        public event EventHandler<RotateEventArgs> Rotating
        {
            add
            {
                // Rotating and Rotated share RotateEventArgs, like the other ongoing/terminal
                // pairs.
                this.GestureHandler.Rotating += value;
                this.OnPropertyChanged("Rotating");
            }
            remove
            {
                this.GestureHandler.Rotating -= value;
                this.OnPropertyChanged("Rotating");
            }
        }
        #endregion

        #region Public Events, Bindable Commands
        /// <summary>
        /// The rotating command property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;

        /// <summary>
        ///     Gets or sets a command to call while the rotate gesture is ongoing.
        /// </summary>
        public System.Windows.Input.ICommand RotatingCommand
        {
            get
            {
                return (System.Windows.Input.ICommand)this.GetValue(GestureHandler.RotatingCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.RotatingCommandProperty, value);
            }
        }

        /// <summary>
        /// The rotating command parameter property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;

        /// <summary>
        /// Gets or sets the command parameter of the rotating command.
        /// </summary>
        public object RotatingCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.RotatingCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.RotatingCommandParameterProperty, value);
            }
        }
        #endregion

        #region Public Events, Normal
        /// <summary>
        ///     Occurs when the rotate gesture has terminated.
        /// </summary>
        public event EventHandler<RotateEventArgs> Rotated
        {
            add
            {
                // Forwarded like every other terminal gesture event.
                this.GestureHandler.Rotated += value;
                this.OnPropertyChanged("Rotated");
            }
            remove
            {
                this.GestureHandler.Rotated -= value;
                this.OnPropertyChanged("Rotated");
            }
        }
        #endregion

        #region Public Events, Bindable Commands
        /// <summary>
        /// The rotated command property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;

        /// <summary>
        ///     Gets or sets a command to call when the rotate gesture has terminated.
        /// </summary>
        public System.Windows.Input.ICommand RotatedCommand
        {
            get
            {
                return (System.Windows.Input.ICommand)this.GetValue(GestureHandler.RotatedCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.RotatedCommandProperty, value);
            }
        }

        /// <summary>
        /// The rotated command parameter property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;

        /// <summary>
        /// Gets or sets the command parameter of the rotated command.
        /// </summary>
        public object RotatedCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.RotatedCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.RotatedCommandParameterProperty, value);
            }
        }
        #endregion
        #region Public Events, Normal
        /// <summary>
        ///     Occurs when the mouse enters.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseEntered
        {
            add
            {
                // The mouse events use MouseEventArgs instead of the touch argument types. They
                // are still routed through the same handler instance as the touch gestures.
                this.GestureHandler.MouseEntered += value;
                this.OnPropertyChanged("MouseEntered");
            }
            remove
            {
                this.GestureHandler.MouseEntered -= value;
                this.OnPropertyChanged("MouseEntered");
            }
        }
        #endregion

        #region Public Events, Bindable Commands
        /// <summary>
        /// The mouse entered command property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;

        /// <summary>
        ///     Gets or sets a command to call when the mouse enters.
        /// </summary>
        public System.Windows.Input.ICommand MouseEnteredCommand
        {
            get
            {
                return (System.Windows.Input.ICommand)this.GetValue(GestureHandler.MouseEnteredCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.MouseEnteredCommandProperty, value);
            }
        }

        /// <summary>
        /// The mouse entered command parameter property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;

        /// <summary>
        /// Gets or sets the command parameter of the mouse entered command.
        /// </summary>
        public object MouseEnteredCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.MouseEnteredCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.MouseEnteredCommandParameterProperty, value);
            }
        }
        #endregion
        #region Public Events, Normal
        /// <summary>
        ///     Occurs when the mouse moves while hovering.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseMoved
        {
            add
            {
                // MouseMoved is forwarded independently of MouseEntered and MouseExited.
                // Subscribing to it alone does not subscribe the others.
                this.GestureHandler.MouseMoved += value;
                this.OnPropertyChanged("MouseMoved");
            }
            remove
            {
                this.GestureHandler.MouseMoved -= value;
                this.OnPropertyChanged("MouseMoved");
            }
        }
        #endregion

        #region Public Events, Bindable Commands
        /// <summary>
        /// The mouse moved command property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;

        /// <summary>
        ///     Gets or sets a command to call when the mouse moves while hovering.
        /// </summary>
        public System.Windows.Input.ICommand MouseMovedCommand
        {
            get
            {
                return (System.Windows.Input.ICommand)this.GetValue(GestureHandler.MouseMovedCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.MouseMovedCommandProperty, value);
            }
        }

        /// <summary>
        /// The mouse moved command parameter property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;

        /// <summary>
        /// Gets or sets the command parameter of the mouse moved command.
        /// </summary>
        public object MouseMovedCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.MouseMovedCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.MouseMovedCommandParameterProperty, value);
            }
        }
        #endregion
        #region Public Events, Normal
        /// <summary>
        ///     Occurs when the mouse exits.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseExited
        {
            add
            {
                // Forwarded the same way as MouseEntered.
                this.GestureHandler.MouseExited += value;
                this.OnPropertyChanged("MouseExited");
            }
            remove
            {
                this.GestureHandler.MouseExited -= value;
                this.OnPropertyChanged("MouseExited");
            }
        }
        #endregion

        #region Public Events, Bindable Commands
        /// <summary>
        /// The mouse exited command property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;

        /// <summary>
        ///     Gets or sets a command to call when the mouse exits.
        /// </summary>
        public System.Windows.Input.ICommand MouseExitedCommand
        {
            get
            {
                return (System.Windows.Input.ICommand)this.GetValue(GestureHandler.MouseExitedCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.MouseExitedCommandProperty, value);
            }
        }

        /// <summary>
        /// The mouse exited command parameter property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;

        /// <summary>
        /// Gets or sets the command parameter of the mouse exited command.
        /// </summary>
        public object MouseExitedCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.MouseExitedCommandParameterProperty);
            }
            set
            {
                SetValue(GestureHandler.MouseExitedCommandParameterProperty, value);
            }
        }
        #endregion


        #region Public Events, Normal
        /// <summary>
        ///     Occurs when the mouse wheel changes.
        /// </summary>
        public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
        {
            add
            {
                // ScrollWheelChanged has its own argument type and its own property name string.
                // Renaming the event requires updating both strings in add and remove.
                this.GestureHandler.ScrollWheelChanged += value;
                this.OnPropertyChanged("ScrollWheelChanged");
            }
            remove
            {
                this.GestureHandler.ScrollWheelChanged -= value;
                this.OnPropertyChanged("ScrollWheelChanged");
            }
        }
        #endregion

        #region Public Events, Bindable Commands
        /// <summary>
        /// The scroll wheel changed command property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;

        /// <summary>
        ///     Gets or sets a command to call when the mouse wheel changes.
        /// </summary>
        public System.Windows.Input.ICommand ScrollWheelChangedCommand
        {
            get
            {
                // Like the other command getters, this reads the shared property from this control
                // and does not touch the lazy handler.
                return (System.Windows.Input.ICommand)this.GetValue(GestureHandler.ScrollWheelChangedCommandProperty);
            }
            set
            {
                SetValue(GestureHandler.ScrollWheelChangedCommandProperty, value);
            }
        }

        /// <summary>
        /// The scroll wheel changed command parameter property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;

        /// <summary>
        /// Gets or sets the command parameter of the mouse wheel changed command.
        /// </summary>
        public object ScrollWheelChangedCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty);
            }
            set
            {
                // The parameter setter stores any object, and null is allowed.
                SetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty, value);
            }
        }
        #endregion
    }
}
