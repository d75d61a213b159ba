using System.Windows.Input;

namespace CALVINEX.Gestures
{
    /// <summary>
    /// A list view with gesture support.
    /// </summary>
    public class ListView : Microsoft.Maui.Controls.ListView, IGestureAwareControl
    {
        /// <summary>
        /// Stays null until the GestureHandler property is first read. Always read it through that
        /// property so the lazy creation is not skipped.
        /// </summary>
        private GestureHandler gestureHandler;

        /// <summary>
        /// Gets a set of Cell objects to be disposed.
        /// </summary>
        public HashSet<Cell> CellsToDispose { get; } = [];

        /// <summary>
        /// Initializes a new instance of the <see cref="ListView"/> class.
        /// </summary>
        public ListView()
        {
            // Both constructors must attach the same static Loaded and Unloaded handlers. A new
            // constructor that skips them would leave the control without the shared load and
            // unload handling. The handlers are static methods, so they capture no instance
            // besides the control raising the event.
            this.Loaded += LoadedHelper.Element_Loaded;
            this.Unloaded += LoadedHelper.Element_Unloaded;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ListView"/> class with the given caching strategy.
        /// </summary>
        public ListView(ListViewCachingStrategy cachingStrategy)
            : base(cachingStrategy)
        {
            // The caching strategy only reaches the base ListView; gesture handling is wired up
            // exactly as in the parameterless constructor.
            this.Loaded += LoadedHelper.Element_Loaded;
            this.Unloaded += LoadedHelper.Element_Unloaded;
        }

        /// <summary>
        /// Gets the <see cref="GestureHandler"/> that handles the gestures of this control.
        /// </summary>
        public GestureHandler GestureHandler
        {
            get
            {
                // The handler is created on first access and then reused, so every event accessor
                // below shares one instance bound to this control. Subscribing to any gesture
                // event is enough to create it. Reading the bindable command properties does not
                // create it, because they go through GetValue on this control.
                return this.gestureHandler ??= new GestureHandler(this);
            }
        }

        /// <summary>
        /// Identifies the <see cref="DownCommand"/> bindable property.
        /// </summary>
        public static readonly BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;

        /// <summary>
        /// Identifies the <see cref="DownCommandParameter"/> bindable property.
        /// </summary>
        public static readonly BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;

        /// <summary>
        /// Occurs when a finger touches the control.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Down
        {
            add
            {
                // Adding a handler forces the lazy GestureHandler to exist, so the first
                // subscription on a control also creates its handler.
                this.GestureHandler.Down += value;
                // PropertyChanged is raised with the event's name after the handler list has
                // changed, so listeners observe the updated subscription. It is raised on every
                // add and remove, including removal of a delegate that was never attached, and
                // including a null value.
                this.OnPropertyChanged(nameof(this.Down));
            }

            remove
            {
                // Removal also goes through the lazy property. Unsubscribing from a control that
                // never had a handler still creates one before removing nothing.
                this.GestureHandler.Down -= value;
                // Raised even when the removal changed nothing, so listeners may see a
                // notification with no change in subscribers.
                this.OnPropertyChanged(nameof(this.Down));
            }
        }

        /// <summary>
        /// Gets or sets the command executed when a finger touches the view.
        /// </summary>
        public ICommand DownCommand
        {
            get
            {
                // The property key is the one defined on GestureHandler; the static
                // DownCommandProperty field refers to that same instance. A binding made through
                // either name therefore reads and writes the same slot on this control. The cast
                // yields null when the stored value is null.
                return (ICommand)this.GetValue(GestureHandler.DownCommandProperty);
            }

            set
            {
                // The value is stored on this ListView, not on the handler object. A command can
                // therefore be set before any event is subscribed.
                this.SetValue(GestureHandler.DownCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the parameter passed to the <see cref="DownCommand"/> property.
        /// </summary>
        public object DownCommandParameter
        {
            get
            {
                // The parameter is returned as stored, with no cast, and may be any object or
                // null.
                return this.GetValue(GestureHandler.DownCommandParameterProperty);
            }

            set
            {
                // Command and parameter are stored separately. Changing one leaves the other as it
                // was.
                this.SetValue(GestureHandler.DownCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="UpCommand"/> bindable property.
        /// </summary>
        public static readonly BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;

        /// <summary>
        /// Identifies the <see cref="UpCommandParameter"/> bindable property.
        /// </summary>
        public static readonly BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;

        /// <summary>
        /// Occurs when a finger is lifted from the control.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Up
        {
            add
            {
                // Up follows the same pattern as Down and shares the same handler instance. Down
                // and Up both use DownUpEventArgs, so one method can serve both events.
                this.GestureHandler.Up += value;
                // Notifies with the event name after the change, as for Down.
                this.OnPropertyChanged(nameof(this.Up));
            }

            remove
            {
                this.GestureHandler.Up -= value;
                this.OnPropertyChanged(nameof(this.Up));
            }
        }

        /// <summary>
        /// Gets or sets the command executed when a finger is lifted from the view.
        /// </summary>
        public ICommand UpCommand
        {
            get
            {
                // Reads the key owned by GestureHandler; UpCommandProperty is the same instance.
                return (ICommand)this.GetValue(GestureHandler.UpCommandProperty);
            }

            set
            {
                this.SetValue(GestureHandler.UpCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the parameter passed to the <see cref="UpCommand"/> property.
        /// </summary>
        public object UpCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.UpCommandParameterProperty);
            }

            set
            {
                this.SetValue(GestureHandler.UpCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="TappingCommand"/> bindable property.
        /// </summary>
        public static readonly BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;

        /// <summary>
        /// Identifies the <see cref="TappingCommandParameter"/> bindable property.
        /// </summary>
        public static readonly BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;

        /// <summary>
        /// Occurs when the control is being tapped.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapping
        {
            add
            {
                // Tapping and Tapped share TapEventArgs, so one handler method can subscribe to
                // either event.
                this.GestureHandler.Tapping += value;
                // Raised after the subscription change, on both add and remove.
                this.OnPropertyChanged(nameof(this.Tapping));
            }

            remove
            {
                this.GestureHandler.Tapping -= value;
                this.OnPropertyChanged(nameof(this.Tapping));
            }
        }

        /// <summary>
        /// Gets or sets the command executed when the view is being tapped.
        /// </summary>
        public ICommand TappingCommand
        {
            get
            {
                // Bound through GestureHandler's key; TappingCommandProperty aliases it.
                return (ICommand)this.GetValue(GestureHandler.TappingCommandProperty);
            }

            set
            {
                this.SetValue(GestureHandler.TappingCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the parameter passed to the <see cref="TappingCommand"/> property.
        /// </summary>
        public object TappingCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.TappingCommandParameterProperty);
            }

            set
            {
                this.SetValue(GestureHandler.TappingCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="TappedCommand"/> bindable property.
        /// </summary>
        public static readonly BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;

        /// <summary>
        /// Identifies the <see cref="TappedCommandParameter"/> bindable property.
        /// </summary>
        public static readonly BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;

        /// <summary>
        /// Occurs when the control is tapped.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapped
        {
            add
            {
                // Forwarded to the shared handler. Tapped is a separate event from Tapping, each
                // with its own command slot.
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
        /// Gets or sets the command executed when the view is tapped.
        /// </summary>
        public ICommand TappedCommand
        {
            get
            {
                // Same key as TappedCommandProperty; the cast yields null when nothing is set.
                return (ICommand)this.GetValue(GestureHandler.TappedCommandProperty);
            }

            set
            {
                this.SetValue(GestureHandler.TappedCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the parameter passed to the <see cref="TappedCommand"/> property.
        /// </summary>
        public object TappedCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.TappedCommandParameterProperty);
            }

            set
            {
                this.SetValue(GestureHandler.TappedCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="DoubleTappedCommand"/> bindable property.
        /// </summary>
        public static readonly BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;

        /// <summary>
        /// Identifies the <see cref="DoubleTappedCommandParameter"/> bindable property.
        /// </summary>
        public static readonly BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;

        /// <summary>
        /// Occurs when the control is double tapped.
        /// </summary>
        public event EventHandler<TapEventArgs> DoubleTapped
        {
            add
            {
                // DoubleTapped also uses TapEventArgs, like Tapping and Tapped.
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
        /// Gets or sets the command executed when the view is double tapped.
        /// </summary>
        public ICommand DoubleTappedCommand
        {
            get
            {
                // Reads the GestureHandler key; DoubleTappedCommandProperty aliases it.
                return (ICommand)this.GetValue(GestureHandler.DoubleTappedCommandProperty);
            }

            set
            {
                this.SetValue(GestureHandler.DoubleTappedCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the parameter passed to the <see cref="DoubleTappedCommand"/> property.
        /// </summary>
        public object DoubleTappedCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.DoubleTappedCommandParameterProperty);
            }

            set
            {
                this.SetValue(GestureHandler.DoubleTappedCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="LongPressingCommand"/> bindable property.
        /// </summary>
        public static readonly BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;

        /// <summary>
        /// Identifies the <see cref="LongPressingCommandParameter"/> bindable property.
        /// </summary>
        public static readonly BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;

        /// <summary>
        /// Occurs when the control is long pressing.
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressing
        {
            add
            {
                // LongPressing and LongPressed share LongPressEventArgs.
                this.GestureHandler.LongPressing += value;
                // Raised after every add and remove, as for the other events.
                this.OnPropertyChanged(nameof(this.LongPressing));
            }

            remove
            {
                this.GestureHandler.LongPressing -= value;
                this.OnPropertyChanged(nameof(this.LongPressing));
            }
        }

        /// <summary>
        /// Gets or sets the command executed when the view is long pressing.
        /// </summary>
        public ICommand LongPressingCommand
        {
            get
            {
                // Reads the key owned by GestureHandler.
                return (ICommand)this.GetValue(GestureHandler.LongPressingCommandProperty);
            }

            set
            {
                this.SetValue(GestureHandler.LongPressingCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the parameter passed to the <see cref="LongPressingCommand"/> property.
        /// </summary>
        public object LongPressingCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.LongPressingCommandParameterProperty);
            }

            set
            {
                this.SetValue(GestureHandler.LongPressingCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="LongPressedCommand"/> bindable property.
        /// </summary>
        public static readonly BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;

        /// <summary>
        /// Identifies the <see cref="LongPressedCommandParameter"/> bindable property.
        /// </summary>
        public static readonly BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;

        /// <summary>
        /// Occurs when the control is long pressed.
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressed
        {
            add
            {
                // Forwarded to the shared handler; subscribing creates it if needed.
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
        /// Gets or sets the command executed when the view is long pressed.
        /// </summary>
        public ICommand LongPressedCommand
        {
            get
            {
                // Same key as LongPressedCommandProperty.
                return (ICommand)this.GetValue(GestureHandler.LongPressedCommandProperty);
            }

            set
            {
                this.SetValue(GestureHandler.LongPressedCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the parameter passed to the <see cref="LongPressedCommand"/> property.
        /// </summary>
        public object LongPressedCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.LongPressedCommandParameterProperty);
            }

            set
            {
                this.SetValue(GestureHandler.LongPressedCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="PinchingCommand"/> bindable property.
        /// </summary>
        public static readonly BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;

        /// <summary>
        /// Identifies the <see cref="PinchingCommandParameter"/> bindable property.
        /// </summary>
        public static readonly BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;

        /// <summary>
        /// Occurs when the control is pinching.
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinching
        {
            add
            {
                // Pinching and Pinched share PinchEventArgs.
                this.GestureHandler.Pinching += value;
                // Notification follows the subscription change.
                this.OnPropertyChanged(nameof(this.Pinching));
            }

            remove
            {
                this.GestureHandler.Pinching -= value;
                this.OnPropertyChanged(nameof(this.Pinching));
            }
        }

        /// <summary>
        /// Gets or sets the command executed when the view is pinching.
        /// </summary>
        public ICommand PinchingCommand
        {
            get
            {
                // Bound through GestureHandler's key; PinchingCommandProperty aliases it.
                return (ICommand)this.GetValue(GestureHandler.PinchingCommandProperty);
            }

            set
            {
                this.SetValue(GestureHandler.PinchingCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the parameter passed to the <see cref="PinchingCommand"/> property.
        /// </summary>
        public object PinchingCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.PinchingCommandParameterProperty);
            }

            set
            {
                this.SetValue(GestureHandler.PinchingCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="PinchedCommand"/> bindable property.
        /// </summary>
        public static readonly BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;

        /// <summary>
        /// Identifies the <see cref="PinchedCommandParameter"/> bindable property.
        /// </summary>
        public static readonly BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;

        /// <summary>
        /// Occurs when the control is pinched.
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinched
        {
            add
            {
                // Forwarded to the shared handler instance.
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
        /// Gets or sets the command executed when the view is pinched.
        /// </summary>
        public ICommand PinchedCommand
        {
            get
            {
                // Same key as PinchedCommandProperty; the cast yields null when the value is null.
                return (ICommand)this.GetValue(GestureHandler.PinchedCommandProperty);
            }

            set
            {
                this.SetValue(GestureHandler.PinchedCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the parameter passed to the <see cref="PinchedCommand"/> property.
        /// </summary>
        public object PinchedCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.PinchedCommandParameterProperty);
            }

            set
            {
                this.SetValue(GestureHandler.PinchedCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="PanningCommand"/> bindable property.
        /// </summary>
        public static readonly BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;

        /// <summary>
        /// Identifies the <see cref="PanningCommandParameter"/> bindable property.
        /// </summary>
        public static readonly BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;

        /// <summary>
        /// Occurs when the control is panning.
        /// </summary>
        public event EventHandler<PanEventArgs> Panning
        {
            add
            {
                // Panning and Panned share PanEventArgs.
                this.GestureHandler.Panning += value;
                // Raised on add and on remove alike.
                this.OnPropertyChanged(nameof(this.Panning));
            }

            remove
            {
                this.GestureHandler.Panning -= value;
                this.OnPropertyChanged(nameof(this.Panning));
            }
        }

        /// <summary>
        /// Gets or sets the command executed when the view is panning.
        /// </summary>
        public ICommand PanningCommand
        {
            get
            {
                // Reads the key owned by GestureHandler.
                return (ICommand)this.GetValue(GestureHandler.PanningCommandProperty);
            }

            set
            {
                this.SetValue(GestureHandler.PanningCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the parameter passed to the <see cref="PanningCommand"/> property.
        /// </summary>
        public object PanningCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.PanningCommandParameterProperty);
            }

            set
            {
                this.SetValue(GestureHandler.PanningCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="PannedCommand"/> bindable property.
        /// </summary>
        public static readonly BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;

        /// <summary>
        /// Identifies the <see cref="PannedCommandParameter"/> bindable property.
        /// </summary>
        public static readonly BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;

        /// <summary>
        /// Occurs when the control is panned.
        /// </summary>
        public event EventHandler<PanEventArgs> Panned
        {
            add
            {
                // Forwarded to the shared handler; subscribing creates it if needed.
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
        /// Gets or sets the command executed when the view is panned.
        /// </summary>
        public ICommand PannedCommand
        {
            get
            {
                // Same key as PannedCommandProperty.
                return (ICommand)this.GetValue(GestureHandler.PannedCommandProperty);
            }

            set
            {
                this.SetValue(GestureHandler.PannedCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the parameter passed to the <see cref="PannedCommand"/> property.
        /// </summary>
        public object PannedCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.PannedCommandParameterProperty);
            }

            set
            {
                this.SetValue(GestureHandler.PannedCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="SwipedCommand"/> bindable property.
        /// </summary>
        public static readonly BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;

        /// <summary>
        /// Identifies the <see cref="SwipedCommandParameter"/> bindable property.
        /// </summary>
        public static readonly BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;

        /// <summary>
        /// Occurs when the control is swiped.
        /// </summary>
        public event EventHandler<SwipeEventArgs> Swiped
        {
            add
            {
                // Swiped has a single event, with no matching in-progress event in this class, and
                // uses SwipeEventArgs.
                this.GestureHandler.Swiped += value;
                // Notification follows the subscription change.
                this.OnPropertyChanged(nameof(this.Swiped));
            }

            remove
            {
                this.GestureHandler.Swiped -= value;
                this.OnPropertyChanged(nameof(this.Swiped));
            }
        }

        /// <summary>
        /// Gets or sets the command executed when the view is swiped.
        /// </summary>
        public ICommand SwipedCommand
        {
            get
            {
                // Reads the GestureHandler key; SwipedCommandProperty aliases it.
                return (ICommand)this.GetValue(GestureHandler.SwipedCommandProperty);
            }

            set
            {
                this.SetValue(GestureHandler.SwipedCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the parameter passed to the <see cref="SwipedCommand"/> property.
        /// </summary>
        public object SwipedCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.SwipedCommandParameterProperty);
            }

            set
            {
                this.SetValue(GestureHandler.SwipedCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="RotatingCommand"/> bindable property.
        /// </summary>
        public static readonly BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;

        /// <summary>
        /// Identifies the <see cref="RotatingCommandParameter"/> bindable property.
        /// </summary>
        public static readonly BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;

        /// <summary>
        /// Occurs when the control is rotating.
        /// </summary>
        public event EventHandler<RotateEventArgs> Rotating
        {
            add
            {
                // Rotating and Rotated share RotateEventArgs.
                this.GestureHandler.Rotating += value;
                // Raised after every add and remove.
                this.OnPropertyChanged(nameof(this.Rotating));
            }

            remove
            {
                this.GestureHandler.Rotating -= value;
                this.OnPropertyChanged(nameof(this.Rotating));
            }
        }

        /// <summary>
        /// Gets or sets the command executed when the view is rotating.
        /// </summary>
        public ICommand RotatingCommand
        {
            get
            {
                // Bound through GestureHandler's key.
                return (ICommand)this.GetValue(GestureHandler.RotatingCommandProperty);
            }

            set
            {
                this.SetValue(GestureHandler.RotatingCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the parameter passed to the <see cref="RotatingCommand"/> property.
        /// </summary>
        public object RotatingCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.RotatingCommandParameterProperty);
            }

            set
            {
                this.SetValue(GestureHandler.RotatingCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="RotatedCommand"/> bindable property.
        /// </summary>
        public static readonly BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;

        /// <summary>
        /// Identifies the <see cref="RotatedCommandParameter"/> bindable property.
        /// </summary>
        public static readonly BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;

        /// <summary>
        /// Occurs when the control is rotated.
        /// </summary>
        public event EventHandler<RotateEventArgs> Rotated
        {
            add
            {
                // Forwarded to the shared handler instance.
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
        /// Gets or sets the command executed when the view is rotated.
        /// </summary>
        public ICommand RotatedCommand
        {
            get
            {
                // Same key as RotatedCommandProperty.
                return (ICommand)this.GetValue(GestureHandler.RotatedCommandProperty);
            }

            set
            {
                this.SetValue(GestureHandler.RotatedCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the parameter passed to the <see cref="RotatedCommand"/> property.
        /// </summary>
        public object RotatedCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.RotatedCommandParameterProperty);
            }

            set
            {
                this.SetValue(GestureHandler.RotatedCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="MouseEnteredCommand"/> bindable property.
        /// </summary>
        public static readonly BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;

        /// <summary>
        /// Identifies the <see cref="MouseEnteredCommandParameter"/> bindable property.
        /// </summary>
        public static readonly BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;

        /// <summary>
        /// Occurs when the mouse enters the control.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseEntered
        {
            add
            {
                // The three mouse events, MouseEntered, MouseMoved and MouseExited, share
                // MouseEventArgs, so one method can serve all three.
                this.GestureHandler.MouseEntered += value;
                // Raised on add and remove alike.
                this.OnPropertyChanged(nameof(this.MouseEntered));
            }

            remove
            {
                this.GestureHandler.MouseEntered -= value;
                this.OnPropertyChanged(nameof(this.MouseEntered));
            }
        }

        /// <summary>
        /// Gets or sets the command executed when the mouse enters the control.
        /// </summary>
        public ICommand MouseEnteredCommand
        {
            get
            {
                // Reads the key owned by GestureHandler.
                return (ICommand)this.GetValue(GestureHandler.MouseEnteredCommandProperty);
            }

            set
            {
                this.SetValue(GestureHandler.MouseEnteredCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the parameter passed to the <see cref="MouseEnteredCommand"/> property.
        /// </summary>
        public object MouseEnteredCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.MouseEnteredCommandParameterProperty);
            }

            set
            {
                this.SetValue(GestureHandler.MouseEnteredCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="MouseMovedCommand"/> bindable property.
        /// </summary>
        public static readonly BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;

        /// <summary>
        /// Identifies the <see cref="MouseMovedCommandParameter"/> bindable property.
        /// </summary>
        public static readonly BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;

        /// <summary>
        /// Occurs when the mouse moved over the control.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseMoved
        {
            add
            {
                // Forwarded to the shared handler; subscribing creates it if needed.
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
        /// Gets or sets the command executed when the mouse moves over the control.
        /// </summary>
        public ICommand MouseMovedCommand
        {
            get
            {
                // Same key as MouseMovedCommandProperty.
                return (ICommand)this.GetValue(GestureHandler.MouseMovedCommandProperty);
            }

            set
            {
                this.SetValue(GestureHandler.MouseMovedCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the parameter passed to the <see cref="MouseMovedCommand"/> property.
        /// </summary>
        public object MouseMovedCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.MouseMovedCommandParameterProperty);
            }

            set
            {
                this.SetValue(GestureHandler.MouseMovedCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="MouseExitedCommand"/> bindable property.
        /// </summary>
        public static readonly BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;

        /// <summary>
        /// Identifies the <see cref="MouseExitedCommandParameter"/> bindable property.
        /// </summary>
        public static readonly BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;

        /// <summary>
        /// Occurs when the mouse is not over the control anymore.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseExited
        {
            add
            {
                // Forwarded to the shared handler instance.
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
        /// Gets or sets the command executed when the mouse leaves the control.
        /// </summary>
        public ICommand MouseExitedCommand
        {
            get
            {
                // Same key as MouseExitedCommandProperty; the cast yields null when the value is
                // null.
                return (ICommand)this.GetValue(GestureHandler.MouseExitedCommandProperty);
            }

            set
            {
                this.SetValue(GestureHandler.MouseExitedCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the parameter passed to the <see cref="MouseExitedCommand"/> property.
        /// </summary>
        public object MouseExitedCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.MouseExitedCommandParameterProperty);
            }

            set
            {
                this.SetValue(GestureHandler.MouseExitedCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="ScrollWheelChangedCommand"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;

        /// <summary>
        /// Identifies the <see cref="ScrollWheelChangedCommandParameter"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;

        /// <summary>
        /// Occurs when the mouse wheel is scrolled on the control.
        /// </summary>
        public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
        {
            add
            {
                // ScrollWheelChanged uses ScrollWheelEventArgs, not MouseEventArgs.
                this.GestureHandler.ScrollWheelChanged += value;
                // Notification follows the subscription change.
                this.OnPropertyChanged(nameof(this.ScrollWheelChanged));
            }

            remove
            {
                this.GestureHandler.ScrollWheelChanged -= value;
                this.OnPropertyChanged(nameof(this.ScrollWheelChanged));
            }
        }

        /// <summary>
        /// Gets or sets the command executed when the mouse wheel is scrolled on the control.
        /// </summary>
        public ICommand ScrollWheelChangedCommand
        {
            get
            {
                // Reads the GestureHandler key; ScrollWheelChangedCommandProperty aliases it.
                return (ICommand)this.GetValue(GestureHandler.ScrollWheelChangedCommandProperty);
            }

            set
            {
                // Stored on this control, like every other command, with no need for the handler
                // to exist.
                this.SetValue(GestureHandler.ScrollWheelChangedCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the parameter passed to the <see cref="ScrollWheelChangedCommand"/> property.
        /// </summary>
        public object ScrollWheelChangedCommandParameter
        {
            get
            {
                return this.GetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty);
            }

            set
            {
                // Stored independently of the command it accompanies.
                this.SetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty, value);
            }
        }
    }
}
