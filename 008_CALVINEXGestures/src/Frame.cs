using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System;

namespace CALVINEX.Gestures
{
    /// <summary>
    /// Represents a custom frame element that supports various gestures.
    /// </summary>
    /// <remarks>
    /// The Frame class inherits from Microsoft.Maui.Controls.Frame and implements the IGestureAwareControl interface to provide
    /// gesture handling capabilities. It exposes a wide range of gesture-related events and bindable commands—such as Down,
    /// Up, Tapping, Tapped, DoubleTapped, LongPressing, LongPressed, Panning, Panned, Pinching, Pinched, Swiped,
    /// Rotating, and Rotated—allowing applications to respond to user interactions in a flexible and declarative manner. This makes
    /// the class suitable for scenarios where enhanced gesture recognition is required beyond the standard frame behavior.
    /// </remarks>
    public class Frame : Microsoft.Maui.Controls.Frame, IGestureAwareControl, IElement
    {
        /// <summary>
        /// Stays null until the GestureHandler property is first read, so a Frame that never has a
        /// gesture event subscribed does not create a handler.
        /// </summary>
        private GestureHandler gestureHandler;

        /// <summary>
        /// Initializes a new instance of the Frame class.
        /// </summary>
        /// <remarks>
        /// Use this constructor to create a Frame with default settings. The instance subscribes to loading and
        /// unloading events for lifecycle management.
        /// </remarks>
        public Frame()
        {
            // Static handlers are attached rather than lambdas, so the subscription captures no
            // closure. The same methods are shared by every instance that uses LoadedHelper.
            this.Loaded += LoadedHelper.Element_Loaded;
            // Unloaded is paired with Loaded so that lifecycle work started on load has a matching
            // point to be undone each time the control leaves the visual tree.
            this.Unloaded += LoadedHelper.Element_Unloaded;
        }

        /// <summary>
        /// Gets the handler responsible for processing gesture events for this instance.
        /// </summary>
        /// <remarks>
        /// The gesture handler is created the first time this property is accessed. Subsequent accesses return
        /// the same instance, allowing for consistent event registration and lifetime management.
        /// </remarks>
        public GestureHandler GestureHandler => gestureHandler ?? (gestureHandler = new GestureHandler(this));

        /// <summary>
        /// Gets or sets the command that is executed when the Down event occurs.
        /// </summary>
        public static readonly BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;
        /// <summary>
        /// The field holds the same BindableProperty object that GestureHandler declares. Setting a
        /// value through Frame.DownCommandParameterProperty or through
        /// GestureHandler.DownCommandParameterProperty writes the same slot on this element.
        /// </summary>
        public static readonly BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;

        /// <summary>
        /// Occurs when a pointer is pressed down on the control.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Down
        {
            add
            {
                // Adding a handler reads the GestureHandler property, so the first subscription to
                // any gesture event is what creates the handler. Every event below forwards to the
                // same handler instance, so all of them share one invocation list per event.
                GestureHandler.Down += value;
                // PropertyChanged is raised under the event's name after every add, including null
                // or duplicate handlers. Listeners can therefore tell that the set of subscribers
                // changed, though not how it changed. Keep this call after the forward so
                // listeners see the updated invocation list.
                OnPropertyChanged(nameof(Down));
            }
            remove
            {
                // Removing also reads the property. Unsubscribing before any subscription still
                // creates a handler, and removing a delegate that was never added is a no-op.
                GestureHandler.Down -= value;
                // PropertyChanged is raised on removal even when nothing was actually removed, so
                // listeners must not assume that each notification means a real change.
                OnPropertyChanged(nameof(Down));
            }
        }

        /// <summary>
        /// Gets or sets the command that is executed when the user triggers the Down gesture.
        /// </summary>
        public System.Windows.Input.ICommand DownCommand
        {
            // Inside this class, GestureHandler names both the instance property and the type.
            // Static member access here resolves to the type's static field, while the event
            // accessors resolve to the instance. The cast throws InvalidCastException if a
            // non-ICommand value was stored under this property.
            get { return (System.Windows.Input.ICommand)GetValue(GestureHandler.DownCommandProperty); }
            // The value is stored on this Frame's own bindable property storage, not on the
            // handler, so XAML bindings and styles that target Frame apply to it.
            set { SetValue(GestureHandler.DownCommandProperty, value); }
        }

        /// <summary>
        /// The parameter is stored as a plain object with no type check. Whatever is bound here is
        /// passed along unchanged to whatever reads it.
        /// </summary>
        public object DownCommandParameter
        {
            get { return GetValue(GestureHandler.DownCommandParameterProperty); }
            set { SetValue(GestureHandler.DownCommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command that is invoked when the user releases the pointer over the control.
        /// </summary>
        public static readonly BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;
        /// <summary>
        /// This is an alias of the handler's static field, so both names identify one bindable
        /// property.
        /// </summary>
        public static readonly BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;

        /// <summary>
        /// Occurs when the user releases the pointer over an element.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Up
        {
            add
            {
                // This forwards to the shared handler and creates it on first use, the same as
                // Down.
                GestureHandler.Up += value;
                // Raised after the forward on every add, including duplicate subscriptions.
                OnPropertyChanged(nameof(Up));
            }
            remove
            {
                GestureHandler.Up -= value;
                OnPropertyChanged(nameof(Up));
            }
        }

        public System.Windows.Input.ICommand UpCommand
        {
            // The cast throws if a value of another type was set under UpCommandProperty.
            get { return (System.Windows.Input.ICommand)GetValue(GestureHandler.UpCommandProperty); }
            set { SetValue(GestureHandler.UpCommandProperty, value); }
        }

        public object UpCommandParameter
        {
            get { return GetValue(GestureHandler.UpCommandParameterProperty); }
            set { SetValue(GestureHandler.UpCommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command that is invoked when the tapping gesture occurs.
        /// </summary>
        public static readonly BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;
        /// <summary>
        /// The Tapping and Tapped pairs are separate bindable properties, each aliased from the
        /// handler, so binding one does not set the other.
        /// </summary>
        public static readonly BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;

        /// <summary>
        /// Occurs when the element is in the process of being tapped by the user.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapping
        {
            add
            {
                // Tapping and Tapped use the same argument type but are separate invocation lists
                // on the handler.
                GestureHandler.Tapping += value;
                OnPropertyChanged(nameof(Tapping));
            }
            remove
            {
                GestureHandler.Tapping -= value;
                OnPropertyChanged(nameof(Tapping));
            }
        }

        public System.Windows.Input.ICommand TappingCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(GestureHandler.TappingCommandProperty); }
            set { SetValue(GestureHandler.TappingCommandProperty, value); }
        }

        public object TappingCommandParameter
        {
            get { return GetValue(GestureHandler.TappingCommandParameterProperty); }
            set { SetValue(GestureHandler.TappingCommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command that is invoked when a tap gesture is detected on the element.
        /// </summary>
        public static readonly BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;
        /// <summary>
        /// This is an alias of the handler's static field; both names refer to one property.
        /// </summary>
        public static readonly BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;

        /// <summary>
        /// Occurs when the element is tapped by the user.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapped
        {
            add
            {
                // This forwards to the handler's Tapped list, which is distinct from Tapping.
                GestureHandler.Tapped += value;
                OnPropertyChanged(nameof(Tapped));
            }
            remove
            {
                GestureHandler.Tapped -= value;
                OnPropertyChanged(nameof(Tapped));
            }
        }

        public System.Windows.Input.ICommand TappedCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(GestureHandler.TappedCommandProperty); }
            set { SetValue(GestureHandler.TappedCommandProperty, value); }
        }

        public object TappedCommandParameter
        {
            get { return GetValue(GestureHandler.TappedCommandParameterProperty); }
            set { SetValue(GestureHandler.TappedCommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command that is executed when the view is double-tapped.
        /// </summary>
        public static readonly BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;
        /// <summary>
        /// This is an alias of the handler's static field; both names refer to one property.
        /// </summary>
        public static readonly BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;

        /// <summary>
        /// Occurs when the element is double-tapped.
        /// </summary>
        public event EventHandler<TapEventArgs> DoubleTapped
        {
            add
            {
                // This forwards to the shared handler's DoubleTapped list.
                GestureHandler.DoubleTapped += value;
                OnPropertyChanged(nameof(DoubleTapped));
            }
            remove
            {
                GestureHandler.DoubleTapped -= value;
                OnPropertyChanged(nameof(DoubleTapped));
            }
        }

        public System.Windows.Input.ICommand DoubleTappedCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(GestureHandler.DoubleTappedCommandProperty); }
            set { SetValue(GestureHandler.DoubleTappedCommandProperty, value); }
        }

        public object DoubleTappedCommandParameter
        {
            get { return GetValue(GestureHandler.DoubleTappedCommandParameterProperty); }
            set { SetValue(GestureHandler.DoubleTappedCommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command that is executed when the long press gesture occurs.
        /// </summary>
        public static readonly BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;
        /// <summary>
        /// LongPressing and LongPressed each have their own command and parameter properties, even
        /// though they share LongPressEventArgs.
        /// </summary>
        public static readonly BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;

        /// <summary>
        /// Occurs when a long press gesture is recognized on the view.
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressing
        {
            add
            {
                // This forwards to the handler's LongPressing list, which is separate from
                // LongPressed.
                GestureHandler.LongPressing += value;
                OnPropertyChanged(nameof(LongPressing));
            }
            remove
            {
                GestureHandler.LongPressing -= value;
                OnPropertyChanged(nameof(LongPressing));
            }
        }

        public System.Windows.Input.ICommand LongPressingCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(GestureHandler.LongPressingCommandProperty); }
            set { SetValue(GestureHandler.LongPressingCommandProperty, value); }
        }

        public object LongPressingCommandParameter
        {
            get { return GetValue(GestureHandler.LongPressingCommandParameterProperty); }
            set { SetValue(GestureHandler.LongPressingCommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command that is invoked when a long press gesture is detected.
        /// </summary>
        public static readonly BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;
        /// <summary>
        /// This is an alias of the handler's static field; both names refer to one property.
        /// </summary>
        public static readonly BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;

        /// <summary>
        /// Occurs when a long-press gesture has been completed on the view.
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

        public System.Windows.Input.ICommand LongPressedCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(GestureHandler.LongPressedCommandProperty); }
            set { SetValue(GestureHandler.LongPressedCommandProperty, value); }
        }

        public object LongPressedCommandParameter
        {
            get { return GetValue(GestureHandler.LongPressedCommandParameterProperty); }
            set { SetValue(GestureHandler.LongPressedCommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command that is invoked when a pinching gesture is detected.
        /// </summary>
        public static readonly BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;
        /// <summary>
        /// Pinching and Pinched both carry PinchEventArgs but are bound and raised independently.
        /// </summary>
        public static readonly BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;

        /// <summary>
        /// Occurs when a pinch gesture is in progress on the view.
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinching
        {
            add
            {
                // This forwards to the handler's Pinching list.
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
            get { return (System.Windows.Input.ICommand)GetValue(GestureHandler.PinchingCommandProperty); }
            set { SetValue(GestureHandler.PinchingCommandProperty, value); }
        }

        public object PinchingCommandParameter
        {
            get { return GetValue(GestureHandler.PinchingCommandParameterProperty); }
            set { SetValue(GestureHandler.PinchingCommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command that is invoked when a pinch gesture is completed.
        /// </summary>
        public static readonly BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;
        /// <summary>
        /// This is an alias of the handler's static field; both names refer to one property.
        /// </summary>
        public static readonly BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;

        /// <summary>
        /// Occurs when a pinch gesture is recognized on the view.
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

        public System.Windows.Input.ICommand PinchedCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(GestureHandler.PinchedCommandProperty); }
            set { SetValue(GestureHandler.PinchedCommandProperty, value); }
        }

        public object PinchedCommandParameter
        {
            get { return GetValue(GestureHandler.PinchedCommandParameterProperty); }
            set { SetValue(GestureHandler.PinchedCommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command that is invoked when a panning gesture is detected.
        /// </summary>
        public static readonly BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;
        /// <summary>
        /// Panning and Panned both carry PanEventArgs but have separate command slots.
        /// </summary>
        public static readonly BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;

        /// <summary>
        /// Occurs when a pan gesture is in progress on the view.
        /// </summary>
        public event EventHandler<PanEventArgs> Panning
        {
            add
            {
                // This forwards to the handler's Panning list.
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
            get { return (System.Windows.Input.ICommand)GetValue(GestureHandler.PanningCommandProperty); }
            set { SetValue(GestureHandler.PanningCommandProperty, value); }
        }

        public object PanningCommandParameter
        {
            get { return GetValue(GestureHandler.PanningCommandParameterProperty); }
            set { SetValue(GestureHandler.PanningCommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command that is invoked when a pan gesture is completed by the user.
        /// </summary>
        public static readonly BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;
        /// <summary>
        /// This is an alias of the handler's static field; both names refer to one property.
        /// </summary>
        public static readonly BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;

        /// <summary>
        /// Occurs when a pan gesture has been completed on the view.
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

        public System.Windows.Input.ICommand PannedCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(GestureHandler.PannedCommandProperty); }
            set { SetValue(GestureHandler.PannedCommandProperty, value); }
        }

        public object PannedCommandParameter
        {
            get { return GetValue(GestureHandler.PannedCommandParameterProperty); }
            set { SetValue(GestureHandler.PannedCommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command that is executed when a swipe gesture occurs on the view.
        /// </summary>
        public static readonly BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;
        /// <summary>
        /// Swipe exposes only the completed form, with no in-progress counterpart in this class.
        /// </summary>
        public static readonly BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;

        /// <summary>
        /// Occurs when a swipe gesture is detected on the view.
        /// </summary>
        public event EventHandler<SwipeEventArgs> Swiped
        {
            add
            {
                // This forwards to the handler's Swiped list.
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
            get { return (System.Windows.Input.ICommand)GetValue(GestureHandler.SwipedCommandProperty); }
            set { SetValue(GestureHandler.SwipedCommandProperty, value); }
        }

        public object SwipedCommandParameter
        {
            get { return GetValue(GestureHandler.SwipedCommandParameterProperty); }
            set { SetValue(GestureHandler.SwipedCommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command that is executed when the control rotates.
        /// </summary>
        public static readonly BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;
        /// <summary>
        /// Rotating and Rotated both carry RotateEventArgs but have separate command slots.
        /// </summary>
        public static readonly BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;

        /// <summary>
        /// Occurs when a rotating gesture is in progress on the view.
        /// </summary>
        public event EventHandler<RotateEventArgs> Rotating
        {
            add
            {
                // This forwards to the handler's Rotating list.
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
            get { return (System.Windows.Input.ICommand)GetValue(GestureHandler.RotatingCommandProperty); }
            set { SetValue(GestureHandler.RotatingCommandProperty, value); }
        }

        public object RotatingCommandParameter
        {
            get { return GetValue(GestureHandler.RotatingCommandParameterProperty); }
            set { SetValue(GestureHandler.RotatingCommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command that is invoked when the rotation operation is completed.
        /// </summary>
        public static readonly BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;
        /// <summary>
        /// This is an alias of the handler's static field; both names refer to one property.
        /// </summary>
        public static readonly BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;

        /// <summary>
        /// Occurs when a rotate gesture has been completed on the view.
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

        public System.Windows.Input.ICommand RotatedCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(GestureHandler.RotatedCommandProperty); }
            set { SetValue(GestureHandler.RotatedCommandProperty, value); }
        }

        public object RotatedCommandParameter
        {
            get { return GetValue(GestureHandler.RotatedCommandParameterProperty); }
            set { SetValue(GestureHandler.RotatedCommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command that is executed when the mouse pointer enters the control.
        /// </summary>
        public static readonly BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;
        /// <summary>
        /// The mouse entered, moved and exited events share MouseEventArgs, but each has its own
        /// command and parameter property.
        /// </summary>
        public static readonly BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;

        /// <summary>
        /// Occurs when the mouse pointer enters the boundaries of the view.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseEntered
        {
            add
            {
                // This forwards to the handler's MouseEntered list.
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
            get { return (System.Windows.Input.ICommand)GetValue(GestureHandler.MouseEnteredCommandProperty); }
            set { SetValue(GestureHandler.MouseEnteredCommandProperty, value); }
        }

        public object MouseEnteredCommandParameter
        {
            get { return GetValue(GestureHandler.MouseEnteredCommandParameterProperty); }
            set { SetValue(GestureHandler.MouseEnteredCommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command that is invoked when the mouse moves over the control.
        /// </summary>
        public static readonly BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;
        /// <summary>
        /// This is an alias of the handler's static field; both names refer to one property.
        /// </summary>
        public static readonly BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;

        /// <summary>
        /// Occurs when the mouse pointer moves within the bounds of the element.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseMoved
        {
            add
            {
                // This forwards to the handler's MouseMoved list.
                GestureHandler.MouseMoved += value;
                OnPropertyChanged(nameof(MouseMoved));
            }
            remove
            {
                GestureHandler.MouseMoved -= value;
                OnPropertyChanged(nameof(MouseMoved));
            }
        }

        public System.Windows.Input.ICommand MouseMovedCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(GestureHandler.MouseMovedCommandProperty); }
            set { SetValue(GestureHandler.MouseMovedCommandProperty, value); }
        }

        public object MouseMovedCommandParameter
        {
            get { return GetValue(GestureHandler.MouseMovedCommandParameterProperty); }
            set { SetValue(GestureHandler.MouseMovedCommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command that is invoked when the mouse pointer exits the control.
        /// </summary>
        public static readonly BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;
        /// <summary>
        /// This is an alias of the handler's static field; both names refer to one property.
        /// </summary>
        public static readonly BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;

        /// <summary>
        /// Occurs when the mouse pointer leaves the boundaries of an element.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseExited
        {
            add
            {
                // This forwards to the handler's MouseExited list.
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
            get { return (System.Windows.Input.ICommand)GetValue(GestureHandler.MouseExitedCommandProperty); }
            set { SetValue(GestureHandler.MouseExitedCommandProperty, value); }
        }

        public object MouseExitedCommandParameter
        {
            get { return GetValue(GestureHandler.MouseExitedCommandParameterProperty); }
            set { SetValue(GestureHandler.MouseExitedCommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command that is invoked when the mouse scroll wheel changes on the frame.
        /// </summary>
        public static readonly BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;
        /// <summary>
        /// This is an alias of the handler's static field; both names refer to one property.
        /// </summary>
        public static readonly BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;

        /// <summary>
        /// Occurs when the scroll wheel state changes.
        /// </summary>
        public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
        {
            add
            {
                // This forwards to the handler's ScrollWheelChanged list and creates the handler
                // on first use.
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
            // The cast throws if a value of another type was stored under
            // ScrollWheelChangedCommandProperty.
            get { return (System.Windows.Input.ICommand)GetValue(GestureHandler.ScrollWheelChangedCommandProperty); }
            set { SetValue(GestureHandler.ScrollWheelChangedCommandProperty, value); }
        }

        /// <summary>
        /// The parameter is an untyped object, passed along as stored.
        /// </summary>
        public object ScrollWheelChangedCommandParameter
        {
            get { return GetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty); }
            set { SetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty, value); }
        }
    }
}
