/*
 * Exposes eighteen gesture events on a MAUI check box, each with a command and a command
 * parameter, by relaying them to a GestureHandler created for this control. The events are
 * forwarded to the handler's events of the same name. The commands and parameters are stored in
 * the control's own bindable-property store, under keys that belong to GestureHandler. The handler
 * is built lazily on first use and then reused. Subscribing to or removing from any event creates
 * it, while reading or setting a command or parameter through these accessors does not. The
 * constructor wires Loaded and Unloaded to LoadedHelper.
 */
using System;
using Microsoft.Maui.Controls;
using System.Windows.Input;

namespace CALVINEX.Gestures
{
    /// <summary>
    /// Subclasses the framework check box rather than wrapping it, so all ordinary CheckBox
    /// behavior stays in place and the IGestureAwareControl contract is layered on top.
    /// </summary>
    public class CheckBox : Microsoft.Maui.Controls.CheckBox, IGestureAwareControl
    {
        /// <summary>
        /// Backing field for the lazily built handler: it stays null until the GestureHandler
        /// property is first read, and only that getter assigns it, so code in this class should go
        /// through the property rather than this field.
        /// </summary>
        private GestureHandler gestureHandler;

        /// <summary>
        /// Subscribes LoadedHelper's static methods to Loaded and Unloaded; since they are static
        /// methods, no per-instance delegate target is captured, the same two methods serve every
        /// instance, and any instance data they need has to come from the event sender.
        /// </summary>
        public CheckBox() : base()
        {
            // Nothing in this class removes these two subscriptions, so they stay attached for the
            // whole life of the control, across repeated load and unload cycles.
            this.Loaded += LoadedHelper.Element_Loaded;
            this.Unloaded += LoadedHelper.Element_Unloaded;
        }

        /// <summary>
        /// On first read the null-coalescing assignment constructs a GestureHandler given this
        /// control and stores it; every later read returns that same instance, so all subscriptions
        /// stay on one object per control. Every event accessor below reads this property, so the
        /// first add or remove on any gesture event is what creates the handler.
        /// </summary>
        public GestureHandler GestureHandler => gestureHandler ?? (gestureHandler = new GestureHandler(this));



        /// <summary>
        /// The custom accessors keep no delegate list on the control: the delegate goes straight
        /// into the handler's Down event, so raising it happens on the handler side and the control
        /// only reports that its subscriptions changed.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Down
        {
            add
            {
                GestureHandler.Down += value;
                // Raised after the handler's list is updated, so a PropertyChanged listener
                // reacting to it already sees the new state; nameof yields the event name, so
                // subscribing produces PropertyChanged with PropertyName "Down" even though no
                // bindable property has that name.
                OnPropertyChanged(nameof(Down));
            }
            remove
            {
                // Because this reads the GestureHandler property, removing a delegate before
                // anything was ever added still constructs a handler for this control.
                GestureHandler.Down -= value;
                // Fired on every remove call, with no check of whether the handler's subscription
                // list actually changed.
                OnPropertyChanged(nameof(Down));
            }
        }

        /// <summary>
        /// Re-exposes the handler's BindableProperty object instead of registering a new one, so
        /// the key is the very same instance; MAUI XAML finds a bindable property by the property
        /// name plus "Property" on the element type, which lets DownCommand="{Binding ...}" on this
        /// CheckBox target that key.
        /// </summary>
        public static readonly BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;
        /// <summary>
        /// The parameter key is aliased the same way, so a value set through
        /// CheckBox.DownCommandParameterProperty or GestureHandler.DownCommandParameterProperty
        /// lands in the same slot of this control.
        /// </summary>
        public static readonly BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;

        /// <summary>
        /// Kept in the control's own value store, not on the handler object, so setting it does not
        /// create the handler; the getter's cast passes null through as null, but a stored value
        /// that is not an ICommand throws InvalidCastException when read.
        /// </summary>
        public ICommand DownCommand
        {
            get
            {
                // The type name is fully qualified because inside this class the bare name
                // GestureHandler also names the instance property; spelling it out makes plain
                // that the static key on the type is meant.
                return (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.DownCommandProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.DownCommandProperty, value);
            }
        }

        /// <summary>
        /// Typed object with no cast, so any value, null included, comes back exactly as stored
        /// under the shared key.
        /// </summary>
        public object DownCommandParameter
        {
            get
            {
                return GetValue(CALVINEX.Gestures.GestureHandler.DownCommandParameterProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.DownCommandParameterProperty, value);
            }
        }



        /// <summary>
        /// Shares DownUpEventArgs with Down, so one method can be attached to both events and
        /// receive the same argument type.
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
        /// These static fields are initialized in textual order when CheckBox's type initializer
        /// runs; each reads a GestureHandler static field, which the runtime initializes before
        /// that access, so each alias holds the value GestureHandler assigned.
        /// </summary>
        public static readonly BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;
        public static readonly BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;

        /// <summary>
        /// The accessor only stores and returns the command; it has no invoke logic of its own.
        /// </summary>
        public ICommand UpCommand
        {
            get
            {
                return (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.UpCommandProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.UpCommandProperty, value);
            }
        }

        /// <summary>
        /// Writing goes through SetValue, so the usual bindable-property notification applies: when
        /// the new value differs from the old one, PropertyChanged is raised with the name of the
        /// key's property.
        /// </summary>
        public object UpCommandParameter
        {
            get
            {
                return GetValue(CALVINEX.Gestures.GestureHandler.UpCommandParameterProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.UpCommandParameterProperty, value);
            }
        }



        /// <summary>
        /// Tapping, Tapped and DoubleTapped all carry TapEventArgs, so a single method matching
        /// EventHandler&lt;TapEventArgs&gt; can be subscribed to any of the three.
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
        /// Because these fields reference the handler's keys,
        /// GetValue(CheckBox.TappingCommandProperty) and
        /// GetValue(GestureHandler.TappingCommandProperty) on the same control return the same
        /// value.
        /// </summary>
        public static readonly BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;
        public static readonly BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;

        public ICommand TappingCommand
        {
            get
            {
                return (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.TappingCommandProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.TappingCommandProperty, value);
            }
        }

        public object TappingCommandParameter
        {
            get
            {
                return GetValue(CALVINEX.Gestures.GestureHandler.TappingCommandParameterProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.TappingCommandParameterProperty, value);
            }
        }

        

        /// <summary>
        /// Subscribing here and setting TappedCommand are independent: the delegate goes to the
        /// handler while the command sits in the control's value store, so a control may have
        /// either, both or neither.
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

        public static readonly BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;
        public static readonly BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;

        public ICommand TappedCommand
        {
            get
            {
                return (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.TappedCommandProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.TappedCommandProperty, value);
            }
        }

        public object TappedCommandParameter
        {
            get
            {
                return GetValue(CALVINEX.Gestures.GestureHandler.TappedCommandParameterProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.TappedCommandParameterProperty, value);
            }
        }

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



        public static readonly BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;
        public static readonly BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;

        public ICommand DoubleTappedCommand
        {
            get
            {
                return (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.DoubleTappedCommandProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.DoubleTappedCommandProperty, value);
            }
        }

        public object DoubleTappedCommandParameter
        {
            get
            {
                return GetValue(CALVINEX.Gestures.GestureHandler.DoubleTappedCommandParameterProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.DoubleTappedCommandParameterProperty, value);
            }
        }



        /// <summary>
        /// LongPressing and LongPressed both use LongPressEventArgs, but each accessor forwards
        /// only to the handler event of its own name, so subscribing to one of the pair never
        /// subscribes to the other.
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

        public static readonly BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;
        public static readonly BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;

        public ICommand LongPressingCommand
        {
            get
            {
                return (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.LongPressingCommandProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.LongPressingCommandProperty, value);
            }
        }

        public object LongPressingCommandParameter
        {
            get
            {
                return GetValue(CALVINEX.Gestures.GestureHandler.LongPressingCommandParameterProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.LongPressingCommandParameterProperty, value);
            }
        }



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

        public static readonly BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;
        public static readonly BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;

        public ICommand LongPressedCommand
        {
            get
            {
                return (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.LongPressedCommandProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.LongPressedCommandProperty, value);
            }
        }

        public object LongPressedCommandParameter
        {
            get
            {
                return GetValue(CALVINEX.Gestures.GestureHandler.LongPressedCommandParameterProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.LongPressedCommandParameterProperty, value);
            }
        }



        /// <summary>
        /// Pinching and Pinched share PinchEventArgs, so one method can follow both events.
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

        public static readonly BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;
        public static readonly BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;

        public ICommand PinchingCommand
        {
            get
            {
                return (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.PinchingCommandProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.PinchingCommandProperty, value);
            }
        }

        public object PinchingCommandParameter
        {
            get
            {
                return GetValue(CALVINEX.Gestures.GestureHandler.PinchingCommandParameterProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.PinchingCommandParameterProperty, value);
            }
        }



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

        public static readonly BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;
        public static readonly BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;

        public ICommand PinchedCommand
        {
            get
            {
                return (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.PinchedCommandProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.PinchedCommandProperty, value);
            }
        }

        public object PinchedCommandParameter
        {
            get
            {
                return GetValue(CALVINEX.Gestures.GestureHandler.PinchedCommandParameterProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.PinchedCommandParameterProperty, value);
            }
        }



        /// <summary>
        /// Panning and Panned share PanEventArgs; the delegate given to remove is handed unchanged
        /// to the handler's Panning event, so detaching depends on passing the same delegate that
        /// was added.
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

        public static readonly BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;
        public static readonly BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;

        public ICommand PanningCommand
        {
            get
            {
                return (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.PanningCommandProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.PanningCommandProperty, value);
            }
        }

        public object PanningCommandParameter
        {
            get
            {
                return GetValue(CALVINEX.Gestures.GestureHandler.PanningCommandParameterProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.PanningCommandParameterProperty, value);
            }
        }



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

        public static readonly BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;
        public static readonly BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;

        public ICommand PannedCommand
        {
            get
            {
                return (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.PannedCommandProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.PannedCommandProperty, value);
            }
        }

        public object PannedCommandParameter
        {
            get
            {
                return GetValue(CALVINEX.Gestures.GestureHandler.PannedCommandParameterProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.PannedCommandParameterProperty, value);
            }
        }



        /// <summary>
        /// Swiped is the only event here using SwipeEventArgs and has no paired event, so swipes
        /// get one event, one command and one parameter.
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

        public static readonly BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;
        public static readonly BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;

        public ICommand SwipedCommand
        {
            get
            {
                return (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.SwipedCommandProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.SwipedCommandProperty, value);
            }
        }

        public object SwipedCommandParameter
        {
            get
            {
                return GetValue(CALVINEX.Gestures.GestureHandler.SwipedCommandParameterProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.SwipedCommandParameterProperty, value);
            }
        }



        /// <summary>
        /// Rotating and Rotated share RotateEventArgs, following the same paired pattern as pinch
        /// and pan.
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

        public static readonly BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;
        public static readonly BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;

        public ICommand RotatingCommand
        {
            get
            {
                return (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.RotatingCommandProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.RotatingCommandProperty, value);
            }
        }

        public object RotatingCommandParameter
        {
            get
            {
                return GetValue(CALVINEX.Gestures.GestureHandler.RotatingCommandParameterProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.RotatingCommandParameterProperty, value);
            }
        }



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

        public static readonly BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;
        public static readonly BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;

        public ICommand RotatedCommand
        {
            get
            {
                return (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.RotatedCommandProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.RotatedCommandProperty, value);
            }
        }

        public object RotatedCommandParameter
        {
            get
            {
                return GetValue(CALVINEX.Gestures.GestureHandler.RotatedCommandParameterProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.RotatedCommandParameterProperty, value);
            }
        }



        /// <summary>
        /// MouseEntered, MouseMoved and MouseExited all use MouseEventArgs, so a single method can
        /// be subscribed to any of the three.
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

        public static readonly BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;
        public static readonly BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;

        public ICommand MouseEnteredCommand
        {
            get
            {
                return (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.MouseEnteredCommandProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.MouseEnteredCommandProperty, value);
            }
        }

        public object MouseEnteredCommandParameter
        {
            get
            {
                return GetValue(CALVINEX.Gestures.GestureHandler.MouseEnteredCommandParameterProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.MouseEnteredCommandParameterProperty, value);
            }
        }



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

        public static readonly BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;
        public static readonly BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;

        public ICommand MouseMovedCommand
        {
            get
            {
                return (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.MouseMovedCommandProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.MouseMovedCommandProperty, value);
            }
        }

        public object MouseMovedCommandParameter
        {
            get
            {
                return GetValue(CALVINEX.Gestures.GestureHandler.MouseMovedCommandParameterProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.MouseMovedCommandParameterProperty, value);
            }
        }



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

        public static readonly BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;
        public static readonly BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;

        public ICommand MouseExitedCommand
        {
            get
            {
                return (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.MouseExitedCommandProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.MouseExitedCommandProperty, value);
            }
        }

        public object MouseExitedCommandParameter
        {
            get
            {
                return GetValue(CALVINEX.Gestures.GestureHandler.MouseExitedCommandParameterProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.MouseExitedCommandParameterProperty, value);
            }
        }



        /// <summary>
        /// ScrollWheelChanged stands alone with ScrollWheelEventArgs and forwards to the handler
        /// like every other event here.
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

        public static readonly BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;
        public static readonly BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;

        public ICommand ScrollWheelChangedCommand
        {
            get
            {
                return (ICommand)GetValue(CALVINEX.Gestures.GestureHandler.ScrollWheelChangedCommandProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.ScrollWheelChangedCommandProperty, value);
            }
        }

        /// <summary>
        /// Same shape as every other parameter wrapper: an untyped read and write under
        /// GestureHandler's key, with nothing in this class checking the value.
        /// </summary>
        public object ScrollWheelChangedCommandParameter
        {
            get
            {
                return GetValue(CALVINEX.Gestures.GestureHandler.ScrollWheelChangedCommandParameterProperty);
            }
            set
            {
                SetValue(CALVINEX.Gestures.GestureHandler.ScrollWheelChangedCommandParameterProperty, value);
            }
        }
    }
}
