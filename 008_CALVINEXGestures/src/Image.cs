/*
 * Extends the MAUI image so that touch, pointer and wheel input can be consumed either as .NET
 * events or as bindable commands with parameters. Every event accessor hands the delegate to a
 * single GestureHandler, which is built on first use with this image as its argument, and then
 * raises PropertyChanged under the event's name. Command and parameter values are stored on this
 * image itself, keyed by static BindableProperty objects that GestureHandler owns and this class
 * re-publishes under its own names. The constructor routes the image's load and unload
 * notifications to static LoadedHelper methods.
 */
using System;
using System.Windows.Input;

namespace CALVINEX.Gestures
{
    /// <summary>
    /// Implements IGestureAwareControl. Beyond the base image's state, the only field it keeps is
    /// the lazily created handler; every member below delegates either to that handler or to the
    /// bindable-property store.
    /// </summary>
    public class Image : Microsoft.Maui.Controls.Image, IGestureAwareControl
    {
        #region Attributes & Properties

        /// <summary>
        /// Stays null until the GestureHandler property is first read. It is nullable so the
        /// property can tell whether the handler has been built yet.
        /// </summary>
        GestureHandler? gestureHandler;

        #endregion

        #region Constructors

        /// <summary>
        /// The constructor only hooks load and unload; it does not create the handler. An image
        /// that never gets an event subscription never allocates one through this class.
        /// </summary>
        public Image()
        {
            // Both targets are static method groups, so the delegates carry no target object and
            // hold no reference back to this image; the element reaches the helper only as the
            // sender argument.
            this.Loaded += LoadedHelper.Element_Loaded;
            this.Unloaded += LoadedHelper.Element_Unloaded;
        }

        #endregion

        #region Events

        #region Handler

        /// <summary>
        /// The first read runs the null-coalescing assignment, which stores new
        /// GestureHandler(this) in the field; every later read returns that same object. Every
        /// event accessor reads through this property, so the first += or -= on any gesture event
        /// is what creates the handler. Reading or setting a command property does not create it,
        /// because those go through static keys.
        /// </summary>
        public GestureHandler GestureHandler => this.gestureHandler ?? (gestureHandler = new GestureHandler(this));

        #endregion

        #region Down Event

        /// <summary>
        /// Subscriptions are not kept on this control. The add and remove accessors pass the
        /// delegate straight to the handler's Down event, so a listener attached here lives only in
        /// the handler's list.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Down
        {
            add
            {
                this.GestureHandler.Down += value;
                // Notifies after the handler has been updated, so a PropertyChanged listener that
                // inspects the subscription sees the new state. The notification carries the event
                // name "Down", not the name of a bindable property.
                this.OnPropertyChanged(nameof(this.Down));
            }
            remove
            {
                this.GestureHandler.Down -= value;
                // Raised unconditionally, whether or not the handler's remove accessor found a
                // matching delegate to take out.
                this.OnPropertyChanged(nameof(this.Down));
            }
        }

        /// <summary>
        /// Re-publishes the handler's key under this type's name, so bindings and XAML, which look
        /// for a static field named after the property plus "Property", find it on Image. It is the
        /// same object, so Image.DownCommandProperty and GestureHandler.DownCommandProperty address
        /// one slot.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;
        public ICommand DownCommand
        {
            // The value lives in this image's bindable store, not in the handler. For example,
            // after img.DownCommand = cmd, img.GetValue(GestureHandler.DownCommandProperty)
            // returns cmd even if the handler has never been created. The hard cast throws
            // InvalidCastException if a non-ICommand was stored under the key; a stored null
            // passes through as null.
            get => (ICommand)this.GetValue(GestureHandler.DownCommandProperty);
            set => this.SetValue(GestureHandler.DownCommandProperty, value);
        }

        public static readonly Microsoft.Maui.Controls.BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;
        public Object? DownCommandParameter
        {
            // Returned uncast as Object?, so any value, including null, round-trips unchanged.
            // Every parameter property in this class follows the same pattern.
            get => this.GetValue(GestureHandler.DownCommandParameterProperty);
            set => this.SetValue(GestureHandler.DownCommandParameterProperty, value);
        }

        #endregion

        #region Up Event

        /// <summary>
        /// Uses the same DownUpEventArgs type as Down, so one method with that signature can be
        /// attached to both events. Each subscription still goes only to the handler event of the
        /// same name.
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
        /// Uses the same aliasing as the Down keys. Writing through Image.UpCommandProperty in a
        /// setter or binding fills the slot that GestureHandler.UpCommandProperty names.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;
        public ICommand UpCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.UpCommandProperty);
            set => this.SetValue(GestureHandler.UpCommandProperty, value);
        }

        public static readonly Microsoft.Maui.Controls.BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;
        public Object? UpCommandParameter
        {
            get => this.GetValue(GestureHandler.UpCommandParameterProperty);
            set => this.SetValue(GestureHandler.UpCommandParameterProperty, value);
        }

        #endregion

        #region Tapping Event

        /// <summary>
        /// Tapping, Tapped and DoubleTapped all use TapEventArgs, so a single
        /// EventHandler&lt;TapEventArgs&gt; method can serve any of the three. Subscribing to one
        /// of them adds nothing to the other two.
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
        /// Static field initialisers run once for the type. This copies the reference when Image is
        /// initialised, and reading GestureHandler's static field first triggers GestureHandler's
        /// own type initialisation, so the copy is not taken from an unset field.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;
        public ICommand TappingCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.TappingCommandProperty);
            set => this.SetValue(GestureHandler.TappingCommandProperty, value);
        }

        public static readonly Microsoft.Maui.Controls.BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;
        public Object? TappingCommandParameter
        {
            get => this.GetValue(GestureHandler.TappingCommandParameterProperty);
            set => this.SetValue(GestureHandler.TappingCommandParameterProperty, value);
        }

        #endregion

        #region Tapped Event

        /// <summary>
        /// A subscription made on one image affects only that image, because each Image instance
        /// builds its own GestureHandler through the lazy property.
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
        /// Setting TappedCommand does not instantiate the handler. SetValue only records the value
        /// on this image under the shared key.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;
        public ICommand TappedCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.TappedCommandProperty);
            set => this.SetValue(GestureHandler.TappedCommandProperty, value);
        }

        public static readonly Microsoft.Maui.Controls.BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;
        public Object? TappedCommandParameter
        {
            get => this.GetValue(GestureHandler.TappedCommandParameterProperty);
            set => this.SetValue(GestureHandler.TappedCommandParameterProperty, value);
        }

        #endregion

        #region DoubleTapped Event

        /// <summary>
        /// Subscribing the same delegate twice calls the handler's add accessor twice and raises
        /// two PropertyChanged notifications for "DoubleTapped". Each -= likewise raises one
        /// notification.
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

        public static readonly Microsoft.Maui.Controls.BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;
        public ICommand DoubleTappedCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.DoubleTappedCommandProperty);
            set => this.SetValue(GestureHandler.DoubleTappedCommandProperty, value);
        }

        public static readonly Microsoft.Maui.Controls.BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;
        /// <summary>
        /// Can be set from a binding like any bindable property. It is stored independently of
        /// DoubleTappedCommand, so replacing the command leaves the parameter as it was.
        /// </summary>
        public Object? DoubleTappedCommandParameter
        {
            get => this.GetValue(GestureHandler.DoubleTappedCommandParameterProperty);
            set => this.SetValue(GestureHandler.DoubleTappedCommandParameterProperty, value);
        }

        #endregion

        #region LongPressing Event

        /// <summary>
        /// LongPressing and LongPressed share LongPressEventArgs, but each forwards to its own
        /// event on the handler.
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

        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;
        public ICommand LongPressingCommand
        {
            // When nothing has been set, GetValue returns the default declared on the key in
            // GestureHandler. The cast changes only the static type of that value.
            get => (ICommand)this.GetValue(GestureHandler.LongPressingCommandProperty);
            set => this.SetValue(GestureHandler.LongPressingCommandProperty, value);
        }

        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;
        public Object? LongPressingCommandParameter
        {
            get => this.GetValue(GestureHandler.LongPressingCommandParameterProperty);
            set => this.SetValue(GestureHandler.LongPressingCommandParameterProperty, value);
        }

        #endregion

        #region LongPressed Event

        public event EventHandler<LongPressEventArgs> LongPressed
        {
            add
            {
                // On a fresh image, a first subscription that lands here builds the handler,
                // passing this image to its constructor, before the delegate is added.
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
        /// The static field and the wrapper property must name the same key. If one of them pointed
        /// at another GestureHandler field, values set in XAML and values read in code would land
        /// in different slots.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;
        public ICommand LongPressedCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.LongPressedCommandProperty);
            set => this.SetValue(GestureHandler.LongPressedCommandProperty, value);
        }

        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;
        public Object? LongPressedCommandParameter
        {
            get => this.GetValue(GestureHandler.LongPressedCommandParameterProperty);
            set => this.SetValue(GestureHandler.LongPressedCommandParameterProperty, value);
        }

        #endregion

        #region Pinching Event

        /// <summary>
        /// Pinching and Pinched take PinchEventArgs, so one method can listen to both.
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
        /// Declared as ICommand, but a stored null comes back as null through the cast. Test the
        /// value before calling Execute or CanExecute on it.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;
        public ICommand PinchingCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.PinchingCommandProperty);
            set => this.SetValue(GestureHandler.PinchingCommandProperty, value);
        }

        public static readonly Microsoft.Maui.Controls.BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;
        public Object? PinchingCommandParameter
        {
            get => this.GetValue(GestureHandler.PinchingCommandParameterProperty);
            set => this.SetValue(GestureHandler.PinchingCommandParameterProperty, value);
        }

        #endregion

        #region Pinched Event

        /// <summary>
        /// Follows the same forward-then-notify order as every other event accessor in this class.
        /// The handler list is changed first, and PropertyChanged with "Pinched" follows.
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
        /// Because the key object is shared, a style or binding that targets
        /// Image.PinchedCommandProperty and one that targets GestureHandler.PinchedCommandProperty
        /// write the same value on this image.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;
        public ICommand PinchedCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.PinchedCommandProperty);
            set => this.SetValue(GestureHandler.PinchedCommandProperty, value);
        }

        public static readonly Microsoft.Maui.Controls.BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;
        public Object? PinchedCommandParameter
        {
            get => this.GetValue(GestureHandler.PinchedCommandParameterProperty);
            set => this.SetValue(GestureHandler.PinchedCommandParameterProperty, value);
        }

        #endregion

        #region Panning Event

        /// <summary>
        /// Panning and Panned share PanEventArgs. Listeners on one are not called for the other
        /// unless the handler raises both.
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
        /// Like every command key here, this is a reference copy taken once during type
        /// initialisation. It is not a new property registered for Image.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;
        public ICommand PanningCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.PanningCommandProperty);
            set => this.SetValue(GestureHandler.PanningCommandProperty, value);
        }

        public static readonly Microsoft.Maui.Controls.BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;
        public Object? PanningCommandParameter
        {
            get => this.GetValue(GestureHandler.PanningCommandParameterProperty);
            set => this.SetValue(GestureHandler.PanningCommandParameterProperty, value);
        }

        #endregion

        #region Panned Event

        /// <summary>
        /// Removing a delegate that was added through a different image's Panned event has no
        /// effect here, because each image forwards to its own handler instance.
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
        /// The only link between this command and the Panned event is the key they share with
        /// GestureHandler. This class does not invoke the command itself.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;
        public ICommand PannedCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.PannedCommandProperty);
            set => this.SetValue(GestureHandler.PannedCommandProperty, value);
        }

        public static readonly Microsoft.Maui.Controls.BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;
        public Object? PannedCommandParameter
        {
            get => this.GetValue(GestureHandler.PannedCommandParameterProperty);
            set => this.SetValue(GestureHandler.PannedCommandParameterProperty, value);
        }

        #endregion

        #region Swiped Event

        /// <summary>
        /// Swiped is the only event here that takes SwipeEventArgs, and it has no matching Swiping
        /// event, unlike the Pinching/Pinched, Panning/Panned and Rotating/Rotated pairs.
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
        /// Assigning null clears the command slot but leaves SwipedCommandParameter untouched.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;
        public ICommand SwipedCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.SwipedCommandProperty);
            set => this.SetValue(GestureHandler.SwipedCommandProperty, value);
        }

        public static readonly Microsoft.Maui.Controls.BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;
        public Object? SwipedCommandParameter
        {
            get => this.GetValue(GestureHandler.SwipedCommandParameterProperty);
            set => this.SetValue(GestureHandler.SwipedCommandParameterProperty, value);
        }

        #endregion

        #region Rotating Event

        /// <summary>
        /// Rotating and Rotated share RotateEventArgs.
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
        /// Reads and writes use GestureHandler's key directly rather than the alias field above.
        /// Both are the same object, so either route reaches the same stored value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;
        public ICommand RotatingCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.RotatingCommandProperty);
            set => this.SetValue(GestureHandler.RotatingCommandProperty, value);
        }

        public static readonly Microsoft.Maui.Controls.BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;
        public Object? RotatingCommandParameter
        {
            get => this.GetValue(GestureHandler.RotatingCommandParameterProperty);
            set => this.SetValue(GestureHandler.RotatingCommandParameterProperty, value);
        }

        #endregion

        #region Rotated Event

        /// <summary>
        /// Subscribing here before the image is loaded is allowed. The accessor has no dependency
        /// on load state and simply creates the handler if needed.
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

        public static readonly Microsoft.Maui.Controls.BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;
        public ICommand RotatedCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.RotatedCommandProperty);
            set => this.SetValue(GestureHandler.RotatedCommandProperty, value);
        }

        public static readonly Microsoft.Maui.Controls.BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;
        public Object? RotatedCommandParameter
        {
            get => this.GetValue(GestureHandler.RotatedCommandParameterProperty);
            set => this.SetValue(GestureHandler.RotatedCommandParameterProperty, value);
        }

        #endregion

        #region MouseEntered Event

        /// <summary>
        /// MouseEntered, MouseMoved and MouseExited all take MouseEventArgs, so one method can
        /// observe the whole enter, move and exit sequence.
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
        /// Re-published under the same name as GestureHandler's field, so a binding written against
        /// either type resolves to this slot.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;
        public ICommand MouseEnteredCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.MouseEnteredCommandProperty);
            set => this.SetValue(GestureHandler.MouseEnteredCommandProperty, value);
        }

        public static readonly Microsoft.Maui.Controls.BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;
        public Object? MouseEnteredCommandParameter
        {
            get => this.GetValue(GestureHandler.MouseEnteredCommandParameterProperty);
            set => this.SetValue(GestureHandler.MouseEnteredCommandParameterProperty, value);
        }

        #endregion

        #region MouseMoved Event

        public event EventHandler<MouseEventArgs> MouseMoved
        {
            add
            {
                // Each add or remove on this event changes only the handler's MouseMoved list; the
                // other two mouse events keep their own subscribers.
                this.GestureHandler.MouseMoved += value;
                this.OnPropertyChanged(nameof(this.MouseMoved));
            }
            remove
            {
                this.GestureHandler.MouseMoved -= value;
                this.OnPropertyChanged(nameof(this.MouseMoved));
            }
        }

        public static readonly Microsoft.Maui.Controls.BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;
        public ICommand MouseMovedCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.MouseMovedCommandProperty);
            set => this.SetValue(GestureHandler.MouseMovedCommandProperty, value);
        }

        public static readonly Microsoft.Maui.Controls.BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;
        public Object? MouseMovedCommandParameter
        {
            get => this.GetValue(GestureHandler.MouseMovedCommandParameterProperty);
            set => this.SetValue(GestureHandler.MouseMovedCommandParameterProperty, value);
        }

        #endregion

        #region MouseExited Event

        /// <summary>
        /// Detaching from MouseExited raises a "MouseExited" notification even when no delegate was
        /// attached, because the notification does not depend on the removal's outcome.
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

        public static readonly Microsoft.Maui.Controls.BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;
        public ICommand MouseExitedCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.MouseExitedCommandProperty);
            set => this.SetValue(GestureHandler.MouseExitedCommandProperty, value);
        }

        public static readonly Microsoft.Maui.Controls.BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;
        public Object? MouseExitedCommandParameter
        {
            get => this.GetValue(GestureHandler.MouseExitedCommandParameterProperty);
            set => this.SetValue(GestureHandler.MouseExitedCommandParameterProperty, value);
        }

        #endregion

        #region ScrollWheelChanged Event

        /// <summary>
        /// ScrollWheelChanged is the last of the eighteen forwarded events. A new gesture added to
        /// the handler needs the same set here: an event accessor pair, two re-published key fields
        /// and two wrapper properties.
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

        public static readonly Microsoft.Maui.Controls.BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;
        public ICommand ScrollWheelChangedCommand
        {
            get => (ICommand)this.GetValue(GestureHandler.ScrollWheelChangedCommandProperty);
            set => this.SetValue(GestureHandler.ScrollWheelChangedCommandProperty, value);
        }

        /// <summary>
        /// Stored independently of ScrollWheelChangedCommand, so clearing the command leaves this
        /// value in place until it is set again.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;
        public Object? ScrollWheelChangedCommandParameter
        {
            get => this.GetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty);
            set => this.SetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty, value);
        }

        #endregion

        #endregion
    }
}
