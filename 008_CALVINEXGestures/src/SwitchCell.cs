/*
 * Lets this MAUI switch cell take part in gestures. Each gesture is offered three ways: an event,
 * a command and a command parameter. All of them are backed by one GestureHandler that belongs to
 * this cell and is built lazily. Events are only passed through: adding or removing a subscriber
 * goes straight to the handler, and then PropertyChanged is raised with the event's name. Commands
 * and their parameters live in this cell's own bindable value store, keyed by BindableProperty
 * objects that GestureHandler defines and that this class republishes as its own static fields.
 * Reading or writing those properties does not create the handler, but subscribing to an event
 * does.
 */
using System;
using Microsoft.Maui.Controls;

namespace CALVINEX.Gestures
{
    /// <summary>
    /// The base type is written in full because, inside this namespace, a bare SwitchCell would
    /// resolve to this class itself. The class adds no switch behaviour of its own: every member
    /// below either passes work to GestureHandler or stores a value on the cell.
    /// </summary>
    public class SwitchCell : Microsoft.Maui.Controls.SwitchCell, IGestureAwareControl
    {
        /// <summary>
        /// Does no work beyond the base constructor. The gesture handler is not built here, so
        /// constructing a cell does not by itself allocate one.
        /// </summary>
        public SwitchCell()
        {
        }

        /// <summary>
        /// Backing field for the lazily built handler. It stays null until GestureHandler is first
        /// read, and after that the same instance is kept, since nothing in this class assigns it
        /// again.
        /// </summary>
        private GestureHandler gestureHandler;
        /// <summary>
        /// The ?? assignment creates the handler on the first read, passing this cell to its
        /// constructor, and returns the stored instance on every later read. The property and its
        /// type share a name, so C# resolves GestureHandler.SomethingProperty below to the type's
        /// static member, and those accesses never run this getter.
        /// </summary>
        public GestureHandler GestureHandler => gestureHandler ?? (gestureHandler = new GestureHandler(this));

        #region Gestures

        /// <summary>
        /// Republishes the handler type's key instead of registering a new one.
        /// SwitchCell.DownCommandProperty and GestureHandler.DownCommandProperty are therefore the
        /// same object, and a binding or SetValue through either name reaches the same value slot
        /// on this cell. Reading the field here runs GestureHandler's static initialisation first
        /// if it has not run yet.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;
        /// <summary>
        /// Works the same way for the value that goes with DownCommand. It is a separate key, so a
        /// command and its parameter can be bound or set independently.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;

        /// <summary>
        /// The event accessors keep no delegate list of their own. Both add and remove go to the
        /// handler, and then PropertyChanged is raised with the name Down. That notification
        /// follows every add or remove call that returns normally, whether or not the handler's
        /// list actually changed, for example when removing a delegate that was never added.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Down { add { GestureHandler.Down += value; OnPropertyChanged(nameof(Down)); } remove { GestureHandler.Down -= value; OnPropertyChanged(nameof(Down)); } }
        /// <summary>
        /// Stored in the cell's bindable store under the handler's key, not in the handler. A value
        /// set before any event subscription therefore stays on the cell after the handler is
        /// created. The getter casts the stored object to ICommand.
        /// </summary>
        public System.Windows.Input.ICommand DownCommand { get => (System.Windows.Input.ICommand)GetValue(GestureHandler.DownCommandProperty); set => SetValue(GestureHandler.DownCommandProperty, value); }
        /// <summary>
        /// Returned as the raw stored object with no cast, so whatever was set or bound comes back
        /// exactly as given.
        /// </summary>
        public object DownCommandParameter { get => GetValue(GestureHandler.DownCommandParameterProperty); set => SetValue(GestureHandler.DownCommandParameterProperty, value); }

        /// <summary>
        /// Up mirrors Down member for member and uses the same DownUpEventArgs type for its event.
        /// Only the keys and the PropertyChanged name differ.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;

        /// <summary>
        /// As with Down, this notification fires on removal as well as on addition, so an observer
        /// cannot tell from it alone which of the two happened.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Up { add { GestureHandler.Up += value; OnPropertyChanged(nameof(Up)); } remove { GestureHandler.Up -= value; OnPropertyChanged(nameof(Up)); } }
        public System.Windows.Input.ICommand UpCommand { get => (System.Windows.Input.ICommand)GetValue(GestureHandler.UpCommandProperty); set => SetValue(GestureHandler.UpCommandProperty, value); }
        public object UpCommandParameter { get => GetValue(GestureHandler.UpCommandParameterProperty); set => SetValue(GestureHandler.UpCommandParameterProperty, value); }

        /// <summary>
        /// Tapping, Tapped and DoubleTapped all carry TapEventArgs, so one handler method with that
        /// signature can be attached to any of the three.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;

        /// <summary>
        /// In every event of this region the name passed to OnPropertyChanged comes from nameof, so
        /// renaming the event also renames the notification.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapping { add { GestureHandler.Tapping += value; OnPropertyChanged(nameof(Tapping)); } remove { GestureHandler.Tapping -= value; OnPropertyChanged(nameof(Tapping)); } }
        public System.Windows.Input.ICommand TappingCommand { get => (System.Windows.Input.ICommand)GetValue(GestureHandler.TappingCommandProperty); set => SetValue(GestureHandler.TappingCommandProperty, value); }
        public object TappingCommandParameter { get => GetValue(GestureHandler.TappingCommandParameterProperty); set => SetValue(GestureHandler.TappingCommandParameterProperty, value); }

        /// <summary>
        /// Each gesture group keeps the same five-member shape: two republished keys, one
        /// pass-through event, a command and its parameter. Adding a gesture means copying a group
        /// and pointing every member at the matching GestureHandler members, including the name
        /// inside nameof.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;

        public event EventHandler<TapEventArgs> Tapped { add { GestureHandler.Tapped += value; OnPropertyChanged(nameof(Tapped)); } remove { GestureHandler.Tapped -= value; OnPropertyChanged(nameof(Tapped)); } }
        /// <summary>
        /// Setting the command touches only the bindable store and adds no event subscriber. The
        /// event and the command are independent members, and either can be used without the other.
        /// </summary>
        public System.Windows.Input.ICommand TappedCommand { get => (System.Windows.Input.ICommand)GetValue(GestureHandler.TappedCommandProperty); set => SetValue(GestureHandler.TappedCommandProperty, value); }
        public object TappedCommandParameter { get => GetValue(GestureHandler.TappedCommandParameterProperty); set => SetValue(GestureHandler.TappedCommandParameterProperty, value); }

        /// <summary>
        /// DoubleTapped has no ongoing -ing companion in this class, unlike Tapping and Tapped just
        /// above.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;

        public event EventHandler<TapEventArgs> DoubleTapped { add { GestureHandler.DoubleTapped += value; OnPropertyChanged(nameof(DoubleTapped)); } remove { GestureHandler.DoubleTapped -= value; OnPropertyChanged(nameof(DoubleTapped)); } }
        public System.Windows.Input.ICommand DoubleTappedCommand { get => (System.Windows.Input.ICommand)GetValue(GestureHandler.DoubleTappedCommandProperty); set => SetValue(GestureHandler.DoubleTappedCommandProperty, value); }
        public object DoubleTappedCommandParameter { get => GetValue(GestureHandler.DoubleTappedCommandParameterProperty); set => SetValue(GestureHandler.DoubleTappedCommandParameterProperty, value); }

        /// <summary>
        /// LongPressing and LongPressed share LongPressEventArgs, following the same pairing as the
        /// tap group.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;

        /// <summary>
        /// Subscribing here builds the handler on first use, just as any other event in the region
        /// would.
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressing { add { GestureHandler.LongPressing += value; OnPropertyChanged(nameof(LongPressing)); } remove { GestureHandler.LongPressing -= value; OnPropertyChanged(nameof(LongPressing)); } }
        public System.Windows.Input.ICommand LongPressingCommand { get => (System.Windows.Input.ICommand)GetValue(GestureHandler.LongPressingCommandProperty); set => SetValue(GestureHandler.LongPressingCommandProperty, value); }
        public object LongPressingCommandParameter { get => GetValue(GestureHandler.LongPressingCommandParameterProperty); set => SetValue(GestureHandler.LongPressingCommandParameterProperty, value); }

        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;

        public event EventHandler<LongPressEventArgs> LongPressed { add { GestureHandler.LongPressed += value; OnPropertyChanged(nameof(LongPressed)); } remove { GestureHandler.LongPressed -= value; OnPropertyChanged(nameof(LongPressed)); } }
        public System.Windows.Input.ICommand LongPressedCommand { get => (System.Windows.Input.ICommand)GetValue(GestureHandler.LongPressedCommandProperty); set => SetValue(GestureHandler.LongPressedCommandProperty, value); }
        public object LongPressedCommandParameter { get => GetValue(GestureHandler.LongPressedCommandParameterProperty); set => SetValue(GestureHandler.LongPressedCommandParameterProperty, value); }

        /// <summary>
        /// Pinching and Pinched share PinchEventArgs. Their keys come from GestureHandler like
        /// every other pair, so both groups read from the same cell-side store.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;

        public event EventHandler<PinchEventArgs> Pinching { add { GestureHandler.Pinching += value; OnPropertyChanged(nameof(Pinching)); } remove { GestureHandler.Pinching -= value; OnPropertyChanged(nameof(Pinching)); } }
        public System.Windows.Input.ICommand PinchingCommand { get => (System.Windows.Input.ICommand)GetValue(GestureHandler.PinchingCommandProperty); set => SetValue(GestureHandler.PinchingCommandProperty, value); }
        public object PinchingCommandParameter { get => GetValue(GestureHandler.PinchingCommandParameterProperty); set => SetValue(GestureHandler.PinchingCommandParameterProperty, value); }

        public static readonly Microsoft.Maui.Controls.BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;

        public event EventHandler<PinchEventArgs> Pinched { add { GestureHandler.Pinched += value; OnPropertyChanged(nameof(Pinched)); } remove { GestureHandler.Pinched -= value; OnPropertyChanged(nameof(Pinched)); } }
        public System.Windows.Input.ICommand PinchedCommand { get => (System.Windows.Input.ICommand)GetValue(GestureHandler.PinchedCommandProperty); set => SetValue(GestureHandler.PinchedCommandProperty, value); }
        public object PinchedCommandParameter { get => GetValue(GestureHandler.PinchedCommandParameterProperty); set => SetValue(GestureHandler.PinchedCommandParameterProperty, value); }

        /// <summary>
        /// Panning and Panned share PanEventArgs and follow the same five-member pattern.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;

        public event EventHandler<PanEventArgs> Panning { add { GestureHandler.Panning += value; OnPropertyChanged(nameof(Panning)); } remove { GestureHandler.Panning -= value; OnPropertyChanged(nameof(Panning)); } }
        /// <summary>
        /// Like every command getter here, this returns whatever ICommand is stored on the cell,
        /// not anything held by the handler.
        /// </summary>
        public System.Windows.Input.ICommand PanningCommand { get => (System.Windows.Input.ICommand)GetValue(GestureHandler.PanningCommandProperty); set => SetValue(GestureHandler.PanningCommandProperty, value); }
        public object PanningCommandParameter { get => GetValue(GestureHandler.PanningCommandParameterProperty); set => SetValue(GestureHandler.PanningCommandParameterProperty, value); }

        public static readonly Microsoft.Maui.Controls.BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;

        public event EventHandler<PanEventArgs> Panned { add { GestureHandler.Panned += value; OnPropertyChanged(nameof(Panned)); } remove { GestureHandler.Panned -= value; OnPropertyChanged(nameof(Panned)); } }
        public System.Windows.Input.ICommand PannedCommand { get => (System.Windows.Input.ICommand)GetValue(GestureHandler.PannedCommandProperty); set => SetValue(GestureHandler.PannedCommandProperty, value); }
        public object PannedCommandParameter { get => GetValue(GestureHandler.PannedCommandParameterProperty); set => SetValue(GestureHandler.PannedCommandParameterProperty, value); }

        /// <summary>
        /// Swiped, like DoubleTapped, has no -ing companion here, and its event carries
        /// SwipeEventArgs.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;

        public event EventHandler<SwipeEventArgs> Swiped { add { GestureHandler.Swiped += value; OnPropertyChanged(nameof(Swiped)); } remove { GestureHandler.Swiped -= value; OnPropertyChanged(nameof(Swiped)); } }
        public System.Windows.Input.ICommand SwipedCommand { get => (System.Windows.Input.ICommand)GetValue(GestureHandler.SwipedCommandProperty); set => SetValue(GestureHandler.SwipedCommandProperty, value); }
        public object SwipedCommandParameter { get => GetValue(GestureHandler.SwipedCommandParameterProperty); set => SetValue(GestureHandler.SwipedCommandParameterProperty, value); }

        /// <summary>
        /// Rotating and Rotated share RotateEventArgs.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;

        public event EventHandler<RotateEventArgs> Rotating { add { GestureHandler.Rotating += value; OnPropertyChanged(nameof(Rotating)); } remove { GestureHandler.Rotating -= value; OnPropertyChanged(nameof(Rotating)); } }
        public System.Windows.Input.ICommand RotatingCommand { get => (System.Windows.Input.ICommand)GetValue(GestureHandler.RotatingCommandProperty); set => SetValue(GestureHandler.RotatingCommandProperty, value); }
        public object RotatingCommandParameter { get => GetValue(GestureHandler.RotatingCommandParameterProperty); set => SetValue(GestureHandler.RotatingCommandParameterProperty, value); }

        public static readonly Microsoft.Maui.Controls.BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;

        public event EventHandler<RotateEventArgs> Rotated { add { GestureHandler.Rotated += value; OnPropertyChanged(nameof(Rotated)); } remove { GestureHandler.Rotated -= value; OnPropertyChanged(nameof(Rotated)); } }
        public System.Windows.Input.ICommand RotatedCommand { get => (System.Windows.Input.ICommand)GetValue(GestureHandler.RotatedCommandProperty); set => SetValue(GestureHandler.RotatedCommandProperty, value); }
        public object RotatedCommandParameter { get => GetValue(GestureHandler.RotatedCommandParameterProperty); set => SetValue(GestureHandler.RotatedCommandParameterProperty, value); }

        /// <summary>
        /// MouseEntered, MouseMoved and MouseExited all carry MouseEventArgs, so a single method
        /// can observe all three.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;

        /// <summary>
        /// The add and remove accessors both read the GestureHandler property. Removing a
        /// subscriber from a cell that never had one therefore still builds a handler before
        /// detaching.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseEntered { add { GestureHandler.MouseEntered += value; OnPropertyChanged(nameof(MouseEntered)); } remove { GestureHandler.MouseEntered -= value; OnPropertyChanged(nameof(MouseEntered)); } }
        public System.Windows.Input.ICommand MouseEnteredCommand { get => (System.Windows.Input.ICommand)GetValue(GestureHandler.MouseEnteredCommandProperty); set => SetValue(GestureHandler.MouseEnteredCommandProperty, value); }
        public object MouseEnteredCommandParameter { get => GetValue(GestureHandler.MouseEnteredCommandParameterProperty); set => SetValue(GestureHandler.MouseEnteredCommandParameterProperty, value); }

        public static readonly Microsoft.Maui.Controls.BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;

        /// <summary>
        /// Same arrangement as MouseEntered: the event passes through to the handler, and the
        /// command and parameter live on the cell.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseMoved { add { GestureHandler.MouseMoved += value; OnPropertyChanged(nameof(MouseMoved)); } remove { GestureHandler.MouseMoved -= value; OnPropertyChanged(nameof(MouseMoved)); } }
        public System.Windows.Input.ICommand MouseMovedCommand { get => (System.Windows.Input.ICommand)GetValue(GestureHandler.MouseMovedCommandProperty); set => SetValue(GestureHandler.MouseMovedCommandProperty, value); }
        public object MouseMovedCommandParameter { get => GetValue(GestureHandler.MouseMovedCommandParameterProperty); set => SetValue(GestureHandler.MouseMovedCommandParameterProperty, value); }

        public static readonly Microsoft.Maui.Controls.BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;

        public event EventHandler<MouseEventArgs> MouseExited { add { GestureHandler.MouseExited += value; OnPropertyChanged(nameof(MouseExited)); } remove { GestureHandler.MouseExited -= value; OnPropertyChanged(nameof(MouseExited)); } }
        public System.Windows.Input.ICommand MouseExitedCommand { get => (System.Windows.Input.ICommand)GetValue(GestureHandler.MouseExitedCommandProperty); set => SetValue(GestureHandler.MouseExitedCommandProperty, value); }
        public object MouseExitedCommandParameter { get => GetValue(GestureHandler.MouseExitedCommandParameterProperty); set => SetValue(GestureHandler.MouseExitedCommandParameterProperty, value); }

        /// <summary>
        /// The last gesture group. ScrollWheelChanged uses its own ScrollWheelEventArgs type and
        /// otherwise matches every group above.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;

        /// <summary>
        /// Subscribing here is enough to create the handler, even if no command in this region was
        /// ever set.
        /// </summary>
        public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged { add { GestureHandler.ScrollWheelChanged += value; OnPropertyChanged(nameof(ScrollWheelChanged)); } remove { GestureHandler.ScrollWheelChanged -= value; OnPropertyChanged(nameof(ScrollWheelChanged)); } }
        public System.Windows.Input.ICommand ScrollWheelChangedCommand { get => (System.Windows.Input.ICommand)GetValue(GestureHandler.ScrollWheelChangedCommandProperty); set => SetValue(GestureHandler.ScrollWheelChangedCommandProperty, value); }
        /// <summary>
        /// Like every parameter property here, this is stored and returned without any check
        /// against the command it accompanies.
        /// </summary>
        public object ScrollWheelChangedCommandParameter { get => GetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty); set => SetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty, value); }

        #endregion
    }
}
