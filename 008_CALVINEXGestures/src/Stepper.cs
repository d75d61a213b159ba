using Microsoft.Maui;
using System;
using Microsoft.Maui.Controls;
using System.Windows.Input;


namespace CALVINEX.Gestures
{
	/// <summary>
	/// Gesture-aware subclass of the MAUI Stepper. It keeps the base control's value behaviour and
	/// forwards every gesture event and command to one GestureHandler built for this instance. Each
	/// gesture has three public members: an event, a command, and a command parameter. All of them
	/// route through GestureHandler or its shared bindable properties, so none of them holds
	/// gesture state itself.
	/// </summary>
	public class Stepper : Microsoft.Maui.Controls.Stepper, IGestureAwareControl
	{
        #region Constructors

        /// <summary>
        /// The constructor only wires the Loaded and Unloaded hooks. It does not create the
        /// GestureHandler, which waits until the first event subscription or the first read of
        /// GestureHandler.
        /// </summary>
        public Stepper() : base()
        {
			{
                // These are static handlers shared by every gesture-aware control. The control
                // must go through Loaded before any platform-side gesture work tied to it can
                // happen. Removing this subscription cuts that link even when events are attached.
                Loaded += LoadedHelper.Element_Loaded;
                // This is the counterpart to the Loaded hook. It lets LoadedHelper release
                // per-element work when the control leaves the visual tree. It is subscribed in
                // the same place so the two always stay paired.
                Unloaded += LoadedHelper.Element_Unloaded;
				
            }
        }	
        #endregion
        
        /// <summary>
        /// This stays null until first use. After that, the same instance is kept for the life of
        /// the control, so every add and remove below reaches one handler.
        /// </summary>
        private GestureHandler gestureHandler;
		/// <summary>
		/// This is a lazy create-on-read with no locking. It is meant to be touched from the UI
		/// thread. If two threads read it while it is still null, each could build its own
		/// GestureHandler, and handlers attached through one would not be seen by the other.
		/// </summary>
		public GestureHandler GestureHandler =>
            gestureHandler ?? (gestureHandler = new GestureHandler(this));


        #region Properties
		 			
        /// <summary>
        /// Occurs when a finger or mouse (left button only) is pressed down on the handler's subscriber.
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.None"/> isn't assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Down
        {
            // The subscriber is added to the handler, not to a field on this class. So the
            // delegate's lifetime follows the GestureHandler, and removing it has to go through
            // the same instance.
            add
            {
                GestureHandler.Down += value;
                // This raises PropertyChanged named after the event after the handler list
                // changes. Listeners can use it to notice that a gesture gained or lost
                // subscribers. The same notification follows every add and remove in this class,
                // so it runs on unsubscribe as well as on subscribe.
                OnPropertyChanged("Down");
            }
            remove
            {
                // If the delegate was never added, removal leaves the handler list as it was,
                // following normal delegate removal. The notification on the next line still runs.
                GestureHandler.Down -= value;
                OnPropertyChanged("Down");
            }
        }
   				
        /// <summary>
        /// This is the same BindableProperty object the GestureHandler declares, not a new
        /// registration. Bindings and values set through this control's GetValue and SetValue
        /// therefore use the identity the handler defines, including its default value and property
        /// name.
        /// </summary>
        public static readonly BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;
        /// <summary>
        /// Gets or sets the command to run when a finger or mouse (left button only) is pressed down on the handler's subscriber.
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.None"/> isn't assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public ICommand DownCommand
        {
            // The cast goes straight to ICommand. A null value comes back as null, so callers must
            // allow for no command being set.
            get { return (ICommand)GetValue(DownCommandProperty); }
            set { SetValue(DownCommandProperty, value); }
        }
        
        public static readonly BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;
        /// <summary>
        /// Gets or sets the value to pass to <see cref="DownCommand" />.
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.None"/> isn't assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public object DownCommandParameter
        {
            // The parameter is typed as object and returned as stored. When nothing is set, it
            // yields the default given by the shared property.
            get { return GetValue(DownCommandParameterProperty); }
            set { SetValue(DownCommandParameterProperty, value); }
        }
   				
        /// <summary>
        /// Occurs when a finger or mouse (left button only) is removed from the handler's subscriber.
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.None"/> isn't assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Up
        {
            add
            {
                // Up is attached to the same lazily built handler as Down. Subscribing to either
                // one is enough to create it.
                GestureHandler.Up += value;
                OnPropertyChanged("Up");
            }
            remove
            {
                GestureHandler.Up -= value;
                OnPropertyChanged("Up");
            }
        }
   				
        /// <summary>
        /// Every Command and CommandParameter property below reuses the matching static property
        /// from GestureHandler. Renaming or removing one on the handler breaks this field when the
        /// class is built.
        /// </summary>
        public static readonly BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;
        /// <summary>
        /// Gets or sets the command to run when a finger or mouse (left button only) is removed from the handler's subscriber.
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.None"/> isn't assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public ICommand UpCommand
        {
            get { return (ICommand)GetValue(UpCommandProperty); }
            set { SetValue(UpCommandProperty, value); }
        }
        
        public static readonly BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;
        /// <summary>
        /// Gets or sets the value to pass to <see cref="UpCommand" />.
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.None"/> isn't assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public object UpCommandParameter
        {
            get { return GetValue(UpCommandParameterProperty); }
            set { SetValue(UpCommandParameterProperty, value); }
        }
   				
        /// <summary>
        /// Occurs when a finger or mouse (left button only) is pressed down on the handler's subscriber. (Fires before <see cref="Tapped" />)
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.None"/> isn't assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapping
        {
            add
            {
                // Tapping and Tapped are separate lists on the handler. The documented order,
                // Tapping first and then Tapped, depends on the handler, not on anything in this
                // class.
                GestureHandler.Tapping += value;
                OnPropertyChanged("Tapping");
            }
            remove
            {
                GestureHandler.Tapping -= value;
                OnPropertyChanged("Tapping");
            }
        }
   				
        public static readonly BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;
        /// <summary>
        /// Gets or sets the command to run when a finger or mouse (left button only) is pressed down on the handler's subscriber. (Fires before <see cref="Tapped" />)
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.None"/> isn't assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public ICommand TappingCommand
        {
            get { return (ICommand)GetValue(TappingCommandProperty); }
            set { SetValue(TappingCommandProperty, value); }
        }
        
        public static readonly BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;
        /// <summary>
        /// Gets or sets the value to pass to <see cref="TappingCommand" />.
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.None"/> isn't assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public object TappingCommandParameter
        {
            get { return GetValue(TappingCommandParameterProperty); }
            set { SetValue(TappingCommandParameterProperty, value); }
        }
   				
        /// <summary>
        /// Occurs when a finger or mouse (left button only) is removed from the handler's subscriber. (Fires after <see cref="Tapping" />)
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.None"/> isn't assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapped
        {
            add
            {
                // Tapped fires after Tapping for the same gesture. Code that needs the end of a
                // tap should subscribe here, not to Tapping.
                GestureHandler.Tapped += value;
                OnPropertyChanged("Tapped");
            }
            remove
            {
                GestureHandler.Tapped -= value;
                OnPropertyChanged("Tapped");
            }
        }
   				
        public static readonly BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;
        /// <summary>
        /// Gets or sets the command to run when a finger or mouse (left button only) is removed from the handler's subscriber. (Fires after <see cref="Tapping" />)
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.None"/> isn't assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public ICommand TappedCommand
        {
            get { return (ICommand)GetValue(TappedCommandProperty); }
            set { SetValue(TappedCommandProperty, value); }
        }
        
        public static readonly BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;
        /// <summary>
        /// Gets or sets the value to pass to <see cref="TappedCommand" />.
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.None"/> isn't assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public object TappedCommandParameter
        {
            get { return GetValue(TappedCommandParameterProperty); }
            set { SetValue(TappedCommandParameterProperty, value); }
        }
   				
        /// <summary>
        /// Occurs when a finger or mouse (left button only) is removed from the handler's subscriber within a small interval (aka. double tap).
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.None"/> isn't assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public event EventHandler<TapEventArgs> DoubleTapped
        {
            add
            {
                // Double taps have their own list. A subscriber here does not see the single-tap
                // events unless it subscribes to them too.
                GestureHandler.DoubleTapped += value;
                OnPropertyChanged("DoubleTapped");
            }
            remove
            {
                GestureHandler.DoubleTapped -= value;
                OnPropertyChanged("DoubleTapped");
            }
        }
   				
        public static readonly BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;
        /// <summary>
        /// Gets or sets the command to run when a finger or mouse (left button only) is pressed down on and removed from the handler's subscriber within a small interval (aka. double tap).
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.None"/> isn't assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public ICommand DoubleTappedCommand
        {
            get { return (ICommand)GetValue(DoubleTappedCommandProperty); }
            set { SetValue(DoubleTappedCommandProperty, value); }
        }
        
        public static readonly BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;
        /// <summary>
        /// Gets or sets the value to pass to <see cref="DoubleTappedCommand" />.
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.None"/> isn't assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public object DoubleTappedCommandParameter
        {
            get { return GetValue(DoubleTappedCommandParameterProperty); }
            set { SetValue(DoubleTappedCommandParameterProperty, value); }
        }
   				
        /// <summary>
        /// Occurs when a finger or mouse (left button only) is pressed down on the handler's subscriber for a long time (aka. long press). (Fires before <see cref="LongPressed" />.
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.None"/> isn't assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressing
        {
            add
            {
                // LongPressing comes before LongPressed in one long-press gesture, according to
                // the summary. Both forward to the handler in the same way.
                GestureHandler.LongPressing += value;
                OnPropertyChanged("LongPressing");
            }
            remove
            {
                GestureHandler.LongPressing -= value;
                OnPropertyChanged("LongPressing");
            }
        }
   				
        public static readonly BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;
        /// <summary>
        /// Gets or sets the command to run when a finger or mouse (left button only) is pressed down on the handler's subscriber for a long time (aka. long press). (Fires before <see cref="LongPressedCommand" />.
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.None"/> isn't assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public ICommand LongPressingCommand
        {
            get { return (ICommand)GetValue(LongPressingCommandProperty); }
            set { SetValue(LongPressingCommandProperty, value); }
        }
        
        public static readonly BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;
        /// <summary>
        /// Gets or sets the value to pass to <see cref="LongPressingCommand" />.
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.None"/> isn't assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public object LongPressingCommandParameter
        {
            get { return GetValue(LongPressingCommandParameterProperty); }
            set { SetValue(LongPressingCommandParameterProperty, value); }
        }
   				
        /// <summary>
        /// Occurs when a finger or mouse (left button only) is pressed down on the handler's subscriber for a long time (aka. long press). (Fires after <see cref="LongPressing" />.
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.None"/> isn't assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressed
        {
            add
            {
                // This is the completion side of the long-press pair.
                GestureHandler.LongPressed += value;
                OnPropertyChanged("LongPressed");
            }
            remove
            {
                GestureHandler.LongPressed -= value;
                OnPropertyChanged("LongPressed");
            }
        }
   				
        public static readonly BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;
        /// <summary>
        /// Gets or sets the command to run when a finger or mouse (left button only) is pressed down on the handler's subscriber for a long time (aka. long press). (Fires after <see cref="LongPressingCommand" />.
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.None"/> isn't assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public ICommand LongPressedCommand
        {
            get { return (ICommand)GetValue(LongPressedCommandProperty); }
            set { SetValue(LongPressedCommandProperty, value); }
        }
        
        public static readonly BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;
        /// <summary>
        /// Gets or sets the value to pass to <see cref="LongPressedCommand" />.
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.None"/> isn't assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public object LongPressedCommandParameter
        {
            get { return GetValue(LongPressedCommandParameterProperty); }
            set { SetValue(LongPressedCommandParameterProperty, value); }
        }
   				
        /// <summary>
        /// Occurs when an intermediate time in a pinch gesture invoked by two fingers is recorded.
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinching
        {
            add
            {
                // Pinching can be raised many times during one two-finger gesture, at each
                // recorded intermediate point. The TouchMode limit noted on the tap members is not
                // stated for it.
                GestureHandler.Pinching += value;
                OnPropertyChanged("Pinching");
            }
            remove
            {
                GestureHandler.Pinching -= value;
                OnPropertyChanged("Pinching");
            }
        }
   				
        public static readonly BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;
        /// <summary>
        /// Gets or sets the command to run when an intermediate time in a pinch gesture invoked by two fingers is recorded.
        /// </summary>
        public ICommand PinchingCommand
        {
            get { return (ICommand)GetValue(PinchingCommandProperty); }
            set { SetValue(PinchingCommandProperty, value); }
        }
        
        public static readonly BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;
        /// <summary>
        /// Gets or sets the value to pass to <see cref="PinchingCommand" />.
        /// </summary>
        public object PinchingCommandParameter
        {
            get { return GetValue(PinchingCommandParameterProperty); }
            set { SetValue(PinchingCommandParameterProperty, value); }
        }
   				
        /// <summary>
        /// Occurs when a pinch gesture invoked by two fingers is completed.
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinched
        {
            add
            {
                // Pinched marks the end of the pinch that the Pinching events were reporting.
                GestureHandler.Pinched += value;
                OnPropertyChanged("Pinched");
            }
            remove
            {
                GestureHandler.Pinched -= value;
                OnPropertyChanged("Pinched");
            }
        }
   				
        public static readonly BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;
        /// <summary>
        /// Gets or sets the command to run when a pinch gesture invoked by two fingers is completed.
        /// </summary>
        public ICommand PinchedCommand
        {
            get { return (ICommand)GetValue(PinchedCommandProperty); }
            set { SetValue(PinchedCommandProperty, value); }
        }
        
        public static readonly BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;
        /// <summary>
        /// Gets or sets the value to pass to <see cref="PinchedCommand" />.
        /// </summary>
        public object PinchedCommandParameter
        {
            get { return GetValue(PinchedCommandParameterProperty); }
            set { SetValue(PinchedCommandParameterProperty, value); }
        }
   				
        /// <summary>
        /// Occurs when an intermediate time in a pan gesture invoked by a single finger or mouse is recorded.
        /// </summary>
        public event EventHandler<PanEventArgs> Panning
        {
            add
            {
                // Panning fires repeatedly while a single finger or the mouse drags, and Panned
                // fires once at the end.
                GestureHandler.Panning += value;
                OnPropertyChanged("Panning");
            }
            remove
            {
                GestureHandler.Panning -= value;
                OnPropertyChanged("Panning");
            }
        }
   				
        public static readonly BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;
        /// <summary>
        /// Gets or sets the command to run when an intermediate time in a pan gesture invoked by a single finger or mouse is recorded.
        /// </summary>
        public ICommand PanningCommand
        {
            get { return (ICommand)GetValue(PanningCommandProperty); }
            set { SetValue(PanningCommandProperty, value); }
        }
        
        public static readonly BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;
        /// <summary>
        /// Gets or sets the value to pass to <see cref="PanningCommand" />.
        /// </summary>
        public object PanningCommandParameter
        {
            get { return GetValue(PanningCommandParameterProperty); }
            set { SetValue(PanningCommandParameterProperty, value); }
        }
   				
        /// <summary>
        /// Occurs when a pan gesture invoked by a single finger or mouse is completed.
        /// </summary>
        public event EventHandler<PanEventArgs> Panned
        {
            add
            {
                // This is the completion side of the pan pair.
                GestureHandler.Panned += value;
                OnPropertyChanged("Panned");
            }
            remove
            {
                GestureHandler.Panned -= value;
                OnPropertyChanged("Panned");
            }
        }
   				
        public static readonly BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;
        /// <summary>
        /// Gets or sets the command to run when a pan gesture invoked by a single finger or mouse is completed.
        /// </summary>
        public ICommand PannedCommand
        {
            get { return (ICommand)GetValue(PannedCommandProperty); }
            set { SetValue(PannedCommandProperty, value); }
        }
        
        public static readonly BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;
        /// <summary>
        /// Gets or sets the value to pass to <see cref="PannedCommand" />.
        /// </summary>
        public object PannedCommandParameter
        {
            get { return GetValue(PannedCommandParameterProperty); }
            set { SetValue(PannedCommandParameterProperty, value); }
        }
   				
        /// <summary>
        /// Occurs when a finger or mouse (left button only) is swiped on the handler's subscriber.
        /// </summary>
        public event EventHandler<SwipeEventArgs> Swiped
        {
            add
            {
                // Swipe has a single completion event and no intermediate "swiping" event.
                GestureHandler.Swiped += value;
                OnPropertyChanged("Swiped");
            }
            remove
            {
                GestureHandler.Swiped -= value;
                OnPropertyChanged("Swiped");
            }
        }
   				
        public static readonly BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;
        /// <summary>
        /// Gets or sets the command to run when a finger or mouse (left button only) is swiped on the handler's subscriber.
        /// </summary>
        public ICommand SwipedCommand
        {
            get { return (ICommand)GetValue(SwipedCommandProperty); }
            set { SetValue(SwipedCommandProperty, value); }
        }
        
        public static readonly BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;
        /// <summary>
        /// Gets or sets the value to pass to <see cref="SwipedCommand" />.
        /// </summary>
        public object SwipedCommandParameter
        {
            get { return GetValue(SwipedCommandParameterProperty); }
            set { SetValue(SwipedCommandParameterProperty, value); }
        }
   				
        /// <summary>
        /// Occurs when an intermediate time in a rotate gesture invoked by two fingers or mouse is recorded.
        /// </summary>
        public event EventHandler<RotateEventArgs> Rotating
        {
            add
            {
                // Rotating reports intermediate states of a rotate gesture, which can come from
                // two fingers or the mouse.
                GestureHandler.Rotating += value;
                OnPropertyChanged("Rotating");
            }
            remove
            {
                GestureHandler.Rotating -= value;
                OnPropertyChanged("Rotating");
            }
        }
   				
        public static readonly BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;
        /// <summary>
        /// Gets or sets the command to run when an intermediate time in a rotate gesture invoked by two fingers or mouse is recorded.
        /// </summary>
        public ICommand RotatingCommand
        {
            get { return (ICommand)GetValue(RotatingCommandProperty); }
            set { SetValue(RotatingCommandProperty, value); }
        }
        
        public static readonly BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;
        /// <summary>
        /// Gets or sets the value to pass to <see cref="RotatingCommand" />.
        /// </summary>
        public object RotatingCommandParameter
        {
            get { return GetValue(RotatingCommandParameterProperty); }
            set { SetValue(RotatingCommandParameterProperty, value); }
        }
   				
        /// <summary>
        /// Occurs when a rotate gesture invoked by two fingers or mouse is completed.
        /// </summary>
        public event EventHandler<RotateEventArgs> Rotated
        {
            add
            {
                // Rotated is raised when the rotate gesture finishes.
                GestureHandler.Rotated += value;
                OnPropertyChanged("Rotated");
            }
            remove
            {
                GestureHandler.Rotated -= value;
                OnPropertyChanged("Rotated");
            }
        }
   				
        public static readonly BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;
        /// <summary>
        /// Gets or sets the command to run when a rotate gesture invoked by two fingers or mouse is completed.
        /// </summary>
        public ICommand RotatedCommand
        {
            get { return (ICommand)GetValue(RotatedCommandProperty); }
            set { SetValue(RotatedCommandProperty, value); }
        }
        
        public static readonly BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;
        /// <summary>
        /// Gets or sets the value to pass to <see cref="RotatedCommand" />.
        /// </summary>
        public object RotatedCommandParameter
        {
            get { return GetValue(RotatedCommandParameterProperty); }
            set { SetValue(RotatedCommandParameterProperty, value); }
        }
   				
        /// <summary>
        /// Occurs when a cursor position enters the handler's subscriber.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseEntered
        {
            add
            {
                // The pointer events below depend on cursor position and do not need a press. Per
                // the summaries, they carry no TouchMode restriction.
                GestureHandler.MouseEntered += value;
                OnPropertyChanged("MouseEntered");
            }
            remove
            {
                GestureHandler.MouseEntered -= value;
                OnPropertyChanged("MouseEntered");
            }
        }
   				
        public static readonly BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;
        /// <summary>
        /// Gets or sets the command to run when a cursor position enters the handler's subscriber.
        /// </summary>
        public ICommand MouseEnteredCommand
        {
            get { return (ICommand)GetValue(MouseEnteredCommandProperty); }
            set { SetValue(MouseEnteredCommandProperty, value); }
        }
        
        public static readonly BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;
        /// <summary>
        /// Gets or sets the value to pass to <see cref="MouseEnteredCommand" />.
        /// </summary>
        public object MouseEnteredCommandParameter
        {
            get { return GetValue(MouseEnteredCommandParameterProperty); }
            set { SetValue(MouseEnteredCommandParameterProperty, value); }
        }
   				
        /// <summary>
        /// Occurs when a cursor position moves within the handler's subscriber.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseMoved
        {
            add
            {
                // MouseMoved fires for each move of the cursor inside the control. Handlers here
                // run often and should stay light.
                GestureHandler.MouseMoved += value;
                OnPropertyChanged("MouseMoved");
            }
            remove
            {
                GestureHandler.MouseMoved -= value;
                OnPropertyChanged("MouseMoved");
            }
        }
   				
        public static readonly BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;
        /// <summary>
        /// Gets or sets the command to run when a cursor position moves within the handler's subscriber.
        /// </summary>
        public ICommand MouseMovedCommand
        {
            get { return (ICommand)GetValue(MouseMovedCommandProperty); }
            set { SetValue(MouseMovedCommandProperty, value); }
        }
        
        public static readonly BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;
        /// <summary>
        /// Gets or sets the value to pass to <see cref="MouseMovedCommand" />.
        /// </summary>
        public object MouseMovedCommandParameter
        {
            get { return GetValue(MouseMovedCommandParameterProperty); }
            set { SetValue(MouseMovedCommandParameterProperty, value); }
        }
   				
        /// <summary>
        /// Occurs when a cursor position exits the handler's subscriber.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseExited
        {
            add
            {
                // MouseExited is the counterpart to MouseEntered.
                GestureHandler.MouseExited += value;
                OnPropertyChanged("MouseExited");
            }
            remove
            {
                GestureHandler.MouseExited -= value;
                OnPropertyChanged("MouseExited");
            }
        }
   				
        public static readonly BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;
        /// <summary>
        /// Gets or sets the command to run when a cursor position exits the handler's subscriber.
        /// </summary>
        public ICommand MouseExitedCommand
        {
            get { return (ICommand)GetValue(MouseExitedCommandProperty); }
            set { SetValue(MouseExitedCommandProperty, value); }
        }
        
        public static readonly BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;
        /// <summary>
        /// Gets or sets the value to pass to <see cref="MouseExitedCommand" />.
        /// </summary>
        public object MouseExitedCommandParameter
        {
            get { return GetValue(MouseExitedCommandParameterProperty); }
            set { SetValue(MouseExitedCommandParameterProperty, value); }
        }
   				
        /// <summary>
        /// Occurs when a mouse wheel scrolls on the handler's subscriber.
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.OnlyMouse"/> or <see cref="GestureHandler.TouchEventModes.Free"/> is assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
        {
            add
            {
                // Scroll-wheel delivery is documented only for the OnlyMouse and Free values of
                // GestureHandler.TouchMode. Under other modes, subscribers here are not expected
                // to be called.
                GestureHandler.ScrollWheelChanged += value;
                OnPropertyChanged("ScrollWheelChanged");
            }
            remove
            {
                GestureHandler.ScrollWheelChanged -= value;
                OnPropertyChanged("ScrollWheelChanged");
            }
        }
   				
        /// <summary>
        /// This command carries the same TouchMode condition as the ScrollWheelChanged event.
        /// </summary>
        public static readonly BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;
        /// <summary>
        /// Gets or sets the command to run when a mouse wheel scrolls on the handler's subscriber.
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.OnlyMouse"/> or <see cref="GestureHandler.TouchEventModes.Free"/> is assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public ICommand ScrollWheelChangedCommand
        {
            get { return (ICommand)GetValue(ScrollWheelChangedCommandProperty); }
            set { SetValue(ScrollWheelChangedCommandProperty, value); }
        }
        
        public static readonly BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;
        /// <summary>
        /// Gets or sets the value to pass to <see cref="ScrollWheelChangedCommand" />.
        /// 
        /// Only applicable when <see cref="GestureHandler.TouchEventModes.OnlyMouse"/> or <see cref="GestureHandler.TouchEventModes.Free"/> is assigned to <see cref="GestureHandler.TouchMode"/>.
        /// </summary>
        public object ScrollWheelChangedCommandParameter
        {
            get { return GetValue(ScrollWheelChangedCommandParameterProperty); }
            set { SetValue(ScrollWheelChangedCommandParameterProperty, value); }
        }
		
		#endregion
	}
}
