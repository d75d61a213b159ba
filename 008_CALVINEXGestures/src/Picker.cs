/*
 * Extends the MAUI Picker so that it can raise touch, pinch, pan, swipe, rotate, mouse and
 * scroll-wheel gestures. Every public gesture event is a custom accessor that passes the
 * subscription on to one GestureHandler owned by this instance, and then raises PropertyChanged
 * with the event's name. Each gesture also has a Command and a CommandParameter. These are
 * bindable properties stored on this Picker, keyed by the BindableProperty objects that
 * GestureHandler itself declares. The constructor hooks Loaded and Unloaded to shared static
 * helpers, so that wiring exists before the control joins a page.
 */
using Microsoft.Maui.Controls;

using System;
using System.Windows.Input;

namespace CALVINEX.Gestures
{
    /// <summary>
    /// Inherits every normal picker feature unchanged and adds only gesture members.
    /// IGestureAwareControl is the contract that lets shared helpers treat this picker like other
    /// gesture-aware controls.
    /// </summary>
    public class Picker : Microsoft.Maui.Controls.Picker, IGestureAwareControl
    {
        /// <summary>
        /// Backing field for the lazily created handler. It stays null until something first reads
        /// the GestureHandler property, so a picker that never subscribes to a gesture event never
        /// allocates a handler.
        /// </summary>
        private GestureHandler? gestureHandler;


        public Picker()
        {
            // Both subscriptions point at static methods, so each instance shares the same
            // delegate targets and no per-instance closure is captured. They are attached in the
            // constructor so they are in place before the framework raises Loaded for the first
            // time.
            Loaded += LoadedHelper.Element_Loaded;
            Unloaded += LoadedHelper.Element_Unloaded;
        }


        /// <summary>
        /// Creates the handler on first access with this picker as its owner, stores it, and
        /// returns that same instance from then on. Every event accessor below goes through this
        /// property. As a result, even a remove on a fresh picker constructs the handler, and all
        /// gesture subscriptions for one picker land on a single handler object.
        /// </summary>
        public GestureHandler GestureHandler => gestureHandler ?? (gestureHandler = new GestureHandler(this));


        /// <summary>
        /// The add and remove accessors do not store delegates here. They forward to the handler's
        /// Down event, so the subscriber list lives in the handler and this event has no backing
        /// field.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Down
        {
            add
            {
                GestureHandler.Down += value;
                // Raises PropertyChanged with the event's own name after every add or remove. Any
                // listener on this bindable object can therefore notice that the set of
                // subscribers for this gesture has changed. The same pattern repeats for every
                // gesture event in the class.
                OnPropertyChanged("Down");
            }
            remove
            {
                GestureHandler.Down -= value;
                OnPropertyChanged("Down");
            }
        }

        /// <summary>
        /// Stored through GetValue and SetValue on this picker, not on the handler, so XAML
        /// bindings and styles target the picker directly.
        /// </summary>
        public ICommand DownCommand
        {
            // The stored value is cast to ICommand. A null stored value casts to null, but a
            // non-command object placed in the property would make this getter throw an
            // InvalidCastException.
            get => (ICommand)GetValue(DownCommandProperty);
            set => SetValue(DownCommandProperty, value);
        }

        /// <summary>
        /// Returned as a plain object with no cast, so any value, including null, passes through
        /// unchanged.
        /// </summary>
        public object DownCommandParameter
        {
            get => GetValue(DownCommandParameterProperty);
            set => SetValue(DownCommandParameterProperty, value);
        }

        /// <summary>
        /// Same forwarding as Down, but to the handler's separate Up event, so Down and Up
        /// subscribers are kept in independent lists.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Up
        {
            add
            {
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
        /// Pairs with UpCommandParameter, following the same command-and-parameter shape used for
        /// every gesture.
        /// </summary>
        public ICommand UpCommand
        {
            get => (ICommand)GetValue(UpCommandProperty);
            set => SetValue(UpCommandProperty, value);
        }

        public object UpCommandParameter
        {
            get => GetValue(UpCommandParameterProperty);
            set => SetValue(UpCommandParameterProperty, value);
        }


        /// <summary>
        /// Tapping, Tapped and DoubleTapped all carry TapEventArgs but forward to three distinct
        /// handler events. Subscribing to one does not subscribe to the others.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapping
        {
            add
            {
                GestureHandler.Tapping += value;
                OnPropertyChanged("Tapping");
            }
            remove
            {
                GestureHandler.Tapping -= value;
                OnPropertyChanged("Tapping");
            }
        }

        public ICommand TappingCommand
        {
            get => (ICommand)GetValue(TappingCommandProperty);
            set => SetValue(TappingCommandProperty, value);
        }

        public object TappingCommandParameter
        {
            get => GetValue(TappingCommandParameterProperty);
            set => SetValue(TappingCommandParameterProperty, value);
        }

        /// <summary>
        /// Has the same wiring as Tapping, and its PropertyChanged notification uses the name
        /// "Tapped". Observers can tell the two events apart by the property name.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapped
        {
            add
            {
                GestureHandler.Tapped += value;
                OnPropertyChanged("Tapped");
            }
            remove
            {
                GestureHandler.Tapped -= value;
                OnPropertyChanged("Tapped");
            }
        }

        public ICommand TappedCommand
        {
            get => (ICommand)GetValue(TappedCommandProperty);
            set => SetValue(TappedCommandProperty, value);
        }

        public object TappedCommandParameter
        {
            get => GetValue(TappedCommandParameterProperty);
            set => SetValue(TappedCommandParameterProperty, value);
        }


        /// <summary>
        /// Forwards to the handler's DoubleTapped event. Like the others, it triggers creation of
        /// the handler if nothing has created it yet.
        /// </summary>
        public event EventHandler<TapEventArgs> DoubleTapped
        {
            add
            {
                GestureHandler.DoubleTapped += value;
                OnPropertyChanged("DoubleTapped");
            }
            remove
            {
                GestureHandler.DoubleTapped -= value;
                OnPropertyChanged("DoubleTapped");
            }
        }

        public ICommand DoubleTappedCommand
        {
            get => (ICommand)GetValue(DoubleTappedCommandProperty);
            set => SetValue(DoubleTappedCommandProperty, value);
        }

        public object DoubleTappedCommandParameter
        {
            get => GetValue(DoubleTappedCommandParameterProperty);
            set => SetValue(DoubleTappedCommandParameterProperty, value);
        }


        /// <summary>
        /// LongPressing and LongPressed share LongPressEventArgs and follow the same pattern of an
        /// ongoing name paired with a completed name as the tap, pinch, pan and rotate events. Each
        /// one forwards to its own handler event.
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressing
        {
            add
            {
                GestureHandler.LongPressing += value;
                OnPropertyChanged("LongPressing");
            }
            remove
            {
                GestureHandler.LongPressing -= value;
                OnPropertyChanged("LongPressing");
            }
        }

        public ICommand LongPressingCommand
        {
            get => (ICommand)GetValue(LongPressingCommandProperty);
            set => SetValue(LongPressingCommandProperty, value);
        }

        public object LongPressingCommandParameter
        {
            get => GetValue(LongPressingCommandParameterProperty);
            set => SetValue(LongPressingCommandParameterProperty, value);
        }

        /// <summary>
        /// The remove accessor also raises PropertyChanged. The notification fires even when the
        /// delegate being removed was never added.
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressed
        {
            add
            {
                GestureHandler.LongPressed += value;
                OnPropertyChanged("LongPressed");
            }
            remove
            {
                GestureHandler.LongPressed -= value;
                OnPropertyChanged("LongPressed");
            }
        }

        public ICommand LongPressedCommand
        {
            get => (ICommand)GetValue(LongPressedCommandProperty);
            set => SetValue(LongPressedCommandProperty, value);
        }

        public object LongPressedCommandParameter
        {
            get => GetValue(LongPressedCommandParameterProperty);
            set => SetValue(LongPressedCommandParameterProperty, value);
        }


        /// <summary>
        /// Pinching and Pinched carry PinchEventArgs and forward to two separate handler events,
        /// each with its own command property pair declared further down.
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinching
        {
            add
            {
                GestureHandler.Pinching += value;
                OnPropertyChanged("Pinching");
            }
            remove
            {
                GestureHandler.Pinching -= value;
                OnPropertyChanged("Pinching");
            }
        }

        public ICommand PinchingCommand
        {
            get => (ICommand)GetValue(PinchingCommandProperty);
            set => SetValue(PinchingCommandProperty, value);
        }

        public object PinchingCommandParameter
        {
            get => GetValue(PinchingCommandParameterProperty);
            set => SetValue(PinchingCommandParameterProperty, value);
        }

        /// <summary>
        /// Same forwarding and notification as Pinching, under the name "Pinched".
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinched
        {
            add
            {
                GestureHandler.Pinched += value;
                OnPropertyChanged("Pinched");
            }
            remove
            {
                GestureHandler.Pinched -= value;
                OnPropertyChanged("Pinched");
            }
        }

        public ICommand PinchedCommand
        {
            get => (ICommand)GetValue(PinchedCommandProperty);
            set => SetValue(PinchedCommandProperty, value);
        }

        public object PinchedCommandParameter
        {
            get => GetValue(PinchedCommandParameterProperty);
            set => SetValue(PinchedCommandParameterProperty, value);
        }


        /// <summary>
        /// Panning and Panned carry PanEventArgs. Subscribers to one are not told about the other,
        /// because each accessor touches only its own handler event.
        /// </summary>
        public event EventHandler<PanEventArgs> Panning
        {
            add
            {
                GestureHandler.Panning += value;
                OnPropertyChanged("Panning");
            }
            remove
            {
                GestureHandler.Panning -= value;
                OnPropertyChanged("Panning");
            }
        }

        public ICommand PanningCommand
        {
            get => (ICommand)GetValue(PanningCommandProperty);
            set => SetValue(PanningCommandProperty, value);
        }

        public object PanningCommandParameter
        {
            get => GetValue(PanningCommandParameterProperty);
            set => SetValue(PanningCommandParameterProperty, value);
        }

        /// <summary>
        /// Forwards to the handler's Panned event and notifies with the name "Panned".
        /// </summary>
        public event EventHandler<PanEventArgs> Panned
        {
            add
            {
                GestureHandler.Panned += value;
                OnPropertyChanged("Panned");
            }
            remove
            {
                GestureHandler.Panned -= value;
                OnPropertyChanged("Panned");
            }
        }

        public ICommand PannedCommand
        {
            get => (ICommand)GetValue(PannedCommandProperty);
            set => SetValue(PannedCommandProperty, value);
        }

        public object PannedCommandParameter
        {
            get => GetValue(PannedCommandParameterProperty);
            set => SetValue(PannedCommandParameterProperty, value);
        }


        /// <summary>
        /// Swiped is the only swipe member, with no ongoing counterpart. It still has its own
        /// command and parameter properties.
        /// </summary>
        public event EventHandler<SwipeEventArgs> Swiped
        {
            add
            {
                GestureHandler.Swiped += value;
                OnPropertyChanged("Swiped");
            }
            remove
            {
                GestureHandler.Swiped -= value;
                OnPropertyChanged("Swiped");
            }
        }

        public ICommand SwipedCommand
        {
            get => (ICommand)GetValue(SwipedCommandProperty);
            set => SetValue(SwipedCommandProperty, value);
        }

        public object SwipedCommandParameter
        {
            get => GetValue(SwipedCommandParameterProperty);
            set => SetValue(SwipedCommandParameterProperty, value);
        }


        /// <summary>
        /// Rotating and Rotated carry RotateEventArgs and follow the same add-forward-notify
        /// sequence as the other paired gestures.
        /// </summary>
        public event EventHandler<RotateEventArgs> Rotating
        {
            add
            {
                GestureHandler.Rotating += value;
                OnPropertyChanged("Rotating");
            }
            remove
            {
                GestureHandler.Rotating -= value;
                OnPropertyChanged("Rotating");
            }
        }

        public ICommand RotatingCommand
        {
            get => (ICommand)GetValue(RotatingCommandProperty);
            set => SetValue(RotatingCommandProperty, value);
        }

        public object RotatingCommandParameter
        {
            get => GetValue(RotatingCommandParameterProperty);
            set => SetValue(RotatingCommandParameterProperty, value);
        }

        /// <summary>
        /// Forwards to the handler's Rotated event and notifies with the name "Rotated".
        /// </summary>
        public event EventHandler<RotateEventArgs> Rotated
        {
            add
            {
                GestureHandler.Rotated += value;
                OnPropertyChanged("Rotated");
            }
            remove
            {
                GestureHandler.Rotated -= value;
                OnPropertyChanged("Rotated");
            }
        }

        public ICommand RotatedCommand
        {
            get => (ICommand)GetValue(RotatedCommandProperty);
            set => SetValue(RotatedCommandProperty, value);
        }

        public object RotatedCommandParameter
        {
            get => GetValue(RotatedCommandParameterProperty);
            set => SetValue(RotatedCommandParameterProperty, value);
        }


        /// <summary>
        /// MouseEntered, MouseMoved and MouseExited all use MouseEventArgs and forward to three
        /// separate handler events, so a listener must subscribe to each one it needs.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseEntered
        {
            add
            {
                GestureHandler.MouseEntered += value;
                OnPropertyChanged("MouseEntered");
            }
            remove
            {
                GestureHandler.MouseEntered -= value;
                OnPropertyChanged("MouseEntered");
            }
        }

        public ICommand MouseEnteredCommand
        {
            get => (ICommand)GetValue(MouseEnteredCommandProperty);
            set => SetValue(MouseEnteredCommandProperty, value);
        }

        public object MouseEnteredCommandParameter
        {
            get => GetValue(MouseEnteredCommandParameterProperty);
            set => SetValue(MouseEnteredCommandParameterProperty, value);
        }

        /// <summary>
        /// Forwards to the handler's MouseMoved event. Each add or remove raises a PropertyChanged
        /// notification named "MouseMoved".
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseMoved
        {
            add
            {
                GestureHandler.MouseMoved += value;
                OnPropertyChanged("MouseMoved");
            }
            remove
            {
                GestureHandler.MouseMoved -= value;
                OnPropertyChanged("MouseMoved");
            }
        }

        public ICommand MouseMovedCommand
        {
            get => (ICommand)GetValue(MouseMovedCommandProperty);
            set => SetValue(MouseMovedCommandProperty, value);
        }

        public object MouseMovedCommandParameter
        {
            get => GetValue(MouseMovedCommandParameterProperty);
            set => SetValue(MouseMovedCommandParameterProperty, value);
        }

        /// <summary>
        /// Forwards to the handler's MouseExited event and notifies with the name "MouseExited".
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseExited
        {
            add
            {
                GestureHandler.MouseExited += value;
                OnPropertyChanged("MouseExited");
            }
            remove
            {
                GestureHandler.MouseExited -= value;
                OnPropertyChanged("MouseExited");
            }
        }

        public ICommand MouseExitedCommand
        {
            get => (ICommand)GetValue(MouseExitedCommandProperty);
            set => SetValue(MouseExitedCommandProperty, value);
        }

        public object MouseExitedCommandParameter
        {
            get => GetValue(MouseExitedCommandParameterProperty);
            set => SetValue(MouseExitedCommandParameterProperty, value);
        }


        /// <summary>
        /// The last gesture event. It carries ScrollWheelEventArgs and forwards to the handler's
        /// ScrollWheelChanged event.
        /// </summary>
        public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
        {
            add
            {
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
        /// Like every command property here, the value is stored on this picker under the shared
        /// ScrollWheelChangedCommandProperty key.
        /// </summary>
        public ICommand ScrollWheelChangedCommand
        {
            get => (ICommand)GetValue(ScrollWheelChangedCommandProperty);
            set => SetValue(ScrollWheelChangedCommandProperty, value);
        }

        public object ScrollWheelChangedCommandParameter
        {
            get => GetValue(ScrollWheelChangedCommandParameterProperty);
            set => SetValue(ScrollWheelChangedCommandParameterProperty, value);
        }


        /// <summary>
        /// Inside a static initializer the name GestureHandler refers to the type, not the instance
        /// property, because C# resolves a member that shares its type's name by context. These
        /// fields therefore reuse the exact BindableProperty objects declared on GestureHandler,
        /// rather than registering new ones on Picker. They are initialized in textual order when
        /// the type is first used, before any instance accessor can read them.
        /// </summary>
        public static readonly BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;
        public static readonly BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;
        public static readonly BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;
        public static readonly BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;
        public static readonly BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;
        public static readonly BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;
        public static readonly BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;
        public static readonly BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;
        public static readonly BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;
        public static readonly BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;
        public static readonly BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;
        public static readonly BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;
        public static readonly BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;
        public static readonly BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;
        public static readonly BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;
        public static readonly BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;
        public static readonly BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;
        public static readonly BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;
        public static readonly BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;
        public static readonly BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;
        public static readonly BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;
        public static readonly BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;
        public static readonly BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;
        public static readonly BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;
        public static readonly BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;
        public static readonly BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;
        public static readonly BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;
        public static readonly BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;
        public static readonly BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;
        public static readonly BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;
        public static readonly BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;
        public static readonly BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;
        public static readonly BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;
        public static readonly BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;
        /// <summary>
        /// The ScrollWheelChanged pair closes the list. There is one command and one parameter key
        /// for each gesture event declared above, and each Command and CommandParameter accessor
        /// reads and writes through the matching field in this block.
        /// </summary>
        public static readonly BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;
        public static readonly BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;
    }
}
