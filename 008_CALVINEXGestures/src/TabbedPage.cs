/*
 * Wraps the standard MAUI tabbed page so that it exposes a set of touch, mouse and scroll-wheel
 * gestures, each as an event, a command and a command parameter. Nothing here detects gestures:
 * every event subscription is forwarded to one GestureHandler instance that the page creates
 * lazily and passes itself to. The command and parameter properties reuse the BindableProperty
 * objects that GestureHandler defines, so their values live in this page's own bindable store. The
 * constructor also wires the page's Loaded and Unloaded events to shared static helpers.
 */
using System;
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace CALVINEX.Gestures
{
    /// <summary>
    /// Inside this namespace the bare name TabbedPage means this class, so the base class has to be
    /// written fully qualified to refer to the MAUI page instead of recursing onto itself.
    /// </summary>
    public class TabbedPage : Microsoft.Maui.Controls.TabbedPage, IGestureAwareControl, Microsoft.Maui.IElement
    {
        /// <summary>
        /// Backing field for the GestureHandler property. It stays null until the first read of
        /// that property, which then creates one handler bound to this page and keeps it for the
        /// page's lifetime. Every add and remove accessor below reads the property, so the first
        /// subscription or removal of any gesture event is what creates the handler.
        /// </summary>
        private GestureHandler gestureHandler;
        #region Gesture handler

        /// <summary>
        /// Only the load and unload hooks are set up here; the gesture handler is not created until
        /// some gesture event is touched.
        /// </summary>
        public TabbedPage() :base()
        {

            // LoadedHelper.Element_Loaded is a static method, so the delegate has no target object
            // and the page arrives only as the sender argument. The same static delegate can
            // therefore be attached to many pages.
            Loaded += LoadedHelper.Element_Loaded;
            // Subscribed alongside Loaded so that whatever the helper does when the page appears
            // has a matching call when the page leaves the visual tree.
            Unloaded += LoadedHelper.Element_Unloaded;


           
        }
        /// <summary>
        /// gets the gesture handler
        /// </summary>
        public CALVINEX.Gestures.GestureHandler GestureHandler => this.gestureHandler ?? (this.gestureHandler = new CALVINEX.Gestures.GestureHandler(this));

        #endregion
    
        #region Down
        /// <summary>
        /// No new property is registered here: the field holds the same object as
        /// GestureHandler.DownCommandProperty. Values set through DownCommand are therefore kept on
        /// this page under that shared key, and its name, default value and change callbacks are
        /// whatever GestureHandler defined.
        /// </summary>
        public static readonly BindableProperty DownCommandProperty = CALVINEX.Gestures.GestureHandler.DownCommandProperty;
        /// <summary>
        /// Shares the handler's parameter property in the same way, so XAML bindings on this page
        /// reach the same key that GestureHandler itself uses.
        /// </summary>
        public static readonly BindableProperty DownCommandParameterProperty = CALVINEX.Gestures.GestureHandler.DownCommandParameterProperty;
        /// <summary>
        /// A custom event with explicit accessors: the page keeps no delegate list of its own, and
        /// the subscribers live inside the gesture handler's Down event.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Down
        {
            add
            {

                //Adds value to down
                this.GestureHandler.Down += value;

                // Raises PropertyChanged with the event's name so that observers of the page can
                // react when the set of Down subscribers changes. It fires after both add and
                // remove, even if the remove matched no existing handler.
                OnPropertyChanged(nameof(Down));

            }
            // Reading GestureHandler here means that removing a handler before any was ever added
            // still creates the handler object.
            remove
            {

                 //removes value from down
                this.GestureHandler.Down -= value;

                OnPropertyChanged(nameof(Down));

            }
        }

        /// <summary>
        /// The getter casts the stored object to ICommand. It returns null when no value has been
        /// set unless the shared property defines a default, and the cast would throw if a
        /// non-command value were stored under this key.
        /// </summary>
        public ICommand DownCommand
        {
            get { return (ICommand)GetValue(DownCommandProperty); }
            // SetValue goes through the bindable property system, so a changed value raises change
            // notification under whatever name the shared property was created with.
            set
            {
                SetValue(DownCommandProperty, value);
            }
        }

        /// <summary>
        /// Untyped by design: any object, including null, can be stored and later passed along with
        /// the command.
        /// </summary>
        public object DownCommandParameter
        {
            get { return GetValue(DownCommandParameterProperty); }
            set
            {
                SetValue(DownCommandParameterProperty, value);
            }
        }
        #endregion
        #region Up
        /// <summary>
        /// Same pattern as Down: both fields alias GestureHandler's Up properties instead of
        /// registering new ones.
        /// </summary>
        public static readonly BindableProperty UpCommandProperty = CALVINEX.Gestures.GestureHandler.UpCommandProperty;
        public static readonly BindableProperty UpCommandParameterProperty = CALVINEX.Gestures.GestureHandler.UpCommandParameterProperty;
        /// <summary>
        /// Up uses the same DownUpEventArgs type as Down, so one handler method can be subscribed
        /// to both events.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Up
        {
            add
            {

                //Adds value to Up
                this.GestureHandler.Up += value;

                // Notifies under the name Up after the subscription has already been forwarded, so
                // a listener that reads handler state sees the new subscriber in place.
                OnPropertyChanged(nameof(Up));

            }
            // Removal forwards the same delegate instance, and C# event removal matches it by
            // target and method, so a different lambda with equal code would not be removed.
            remove
            {

                 //removes value from Up
                this.GestureHandler.Up -= value;

                OnPropertyChanged(nameof(Up));

            }
        }

        /// <summary>
        /// Bindable wrapper over the handler-defined Up command property; the value is stored on
        /// this page, not on the handler.
        /// </summary>
        public ICommand UpCommand
        {
            get { return (ICommand)GetValue(UpCommandProperty); }
            set
            {
                SetValue(UpCommandProperty, value);
            }
        }

        /// <summary>
        /// Holds the argument paired with UpCommand; changing it does not touch the command itself.
        /// </summary>
        public object UpCommandParameter
        {
            get { return GetValue(UpCommandParameterProperty); }
            set
            {
                SetValue(UpCommandParameterProperty, value);
            }
        }
        #endregion
        #region Tapping
        /// <summary>
        /// Aliases for the handler's Tapping properties; setting them in XAML on this page targets
        /// the same keys the handler defines.
        /// </summary>
        public static readonly BindableProperty TappingCommandProperty = CALVINEX.Gestures.GestureHandler.TappingCommandProperty;
        public static readonly BindableProperty TappingCommandParameterProperty = CALVINEX.Gestures.GestureHandler.TappingCommandParameterProperty;
        /// <summary>
        /// Tapping, Tapped and DoubleTapped all carry TapEventArgs, so a single method can serve
        /// all three if it checks which event raised it.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapping
        {
            add
            {

                //Adds value to tapping
                this.GestureHandler.Tapping += value;

                // PropertyChanged carries the event name Tapping here, not a bindable property
                // name, so listeners filtering on property names must expect event names too.
                OnPropertyChanged(nameof(Tapping));

            }
            remove
            {

                 //removes value from tapping
                this.GestureHandler.Tapping -= value;

                OnPropertyChanged(nameof(Tapping));

            }
        }

        /// <summary>
        /// Same getter and setter pattern as the other commands; a null value is allowed and simply
        /// clears the stored command.
        /// </summary>
        public ICommand TappingCommand
        {
            get { return (ICommand)GetValue(TappingCommandProperty); }
            set
            {
                SetValue(TappingCommandProperty, value);
            }
        }

        public object TappingCommandParameter
        {
            get { return GetValue(TappingCommandParameterProperty); }
            set
            {
                SetValue(TappingCommandParameterProperty, value);
            }
        }
        #endregion
        #region Tapped
        /// <summary>
        /// Tapped fields reuse GestureHandler's definitions; no separate default values exist on
        /// this class.
        /// </summary>
        public static readonly BindableProperty TappedCommandProperty = CALVINEX.Gestures.GestureHandler.TappedCommandProperty;
        public static readonly BindableProperty TappedCommandParameterProperty = CALVINEX.Gestures.GestureHandler.TappedCommandParameterProperty;
        /// <summary>
        /// Forwarded to GestureHandler.Tapped; this page adds nothing between the handler raising
        /// the event and its subscribers.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapped
        {
            add
            {

                //Adds value to tapped
                this.GestureHandler.Tapped += value;

                // Notification comes after the add has completed, so a subscriber that throws
                // during subscription would prevent it.
                OnPropertyChanged(nameof(Tapped));

            }
            remove
            {

                 //removes value from tapped
                this.GestureHandler.Tapped -= value;

                OnPropertyChanged(nameof(Tapped));

            }
        }

        /// <summary>
        /// Reads the value through GetValue, so a value set by a binding and one set in code are
        /// returned the same way.
        /// </summary>
        public ICommand TappedCommand
        {
            get { return (ICommand)GetValue(TappedCommandProperty); }
            set
            {
                SetValue(TappedCommandProperty, value);
            }
        }

        public object TappedCommandParameter
        {
            get { return GetValue(TappedCommandParameterProperty); }
            set
            {
                SetValue(TappedCommandParameterProperty, value);
            }
        }
        #endregion
        #region DoubleTapped
        /// <summary>
        /// DoubleTapped aliases the handler's properties, following the same pattern as the
        /// single-tap pair above.
        /// </summary>
        public static readonly BindableProperty DoubleTappedCommandProperty = CALVINEX.Gestures.GestureHandler.DoubleTappedCommandProperty;
        public static readonly BindableProperty DoubleTappedCommandParameterProperty = CALVINEX.Gestures.GestureHandler.DoubleTappedCommandParameterProperty;
        /// <summary>
        /// Shares TapEventArgs with Tapping and Tapped.
        /// </summary>
        public event EventHandler<TapEventArgs> DoubleTapped
        {
            add
            {

                //Adds value to doubletapped
                this.GestureHandler.DoubleTapped += value;

                // Fires for both add and remove; the name passed is the same in both cases, so
                // listeners cannot tell subscribing from unsubscribing by this notification alone.
                OnPropertyChanged(nameof(DoubleTapped));

            }
            remove
            {

                 //removes value from doubletapped
                this.GestureHandler.DoubleTapped -= value;

                OnPropertyChanged(nameof(DoubleTapped));

            }
        }

        public ICommand DoubleTappedCommand
        {
            get { return (ICommand)GetValue(DoubleTappedCommandProperty); }
            set
            {
                SetValue(DoubleTappedCommandProperty, value);
            }
        }

        public object DoubleTappedCommandParameter
        {
            get { return GetValue(DoubleTappedCommandParameterProperty); }
            set
            {
                SetValue(DoubleTappedCommandParameterProperty, value);
            }
        }
        #endregion
        #region LongPressing
        /// <summary>
        /// LongPressing aliases the handler's properties; the event-args type is written with its
        /// namespace to pick this library's LongPressEventArgs.
        /// </summary>
        public static readonly BindableProperty LongPressingCommandProperty = CALVINEX.Gestures.GestureHandler.LongPressingCommandProperty;
        public static readonly BindableProperty LongPressingCommandParameterProperty = CALVINEX.Gestures.GestureHandler.LongPressingCommandParameterProperty;
        /// <summary>
        /// LongPressing and LongPressed share LongPressEventArgs, so one method can handle both
        /// stages of a press.
        /// </summary>
        public event EventHandler<CALVINEX.Gestures.LongPressEventArgs> LongPressing
        {
            add
            {

                //Adds value to longpressing
                this.GestureHandler.LongPressing += value;

                // Raised on every add, so subscribing the same handler twice produces two
                // notifications as well as two entries in the handler's event.
                OnPropertyChanged(nameof(LongPressing));

            }
            remove
            {

                 //removes value from longpressing
                this.GestureHandler.LongPressing -= value;

                OnPropertyChanged(nameof(LongPressing));

            }
        }

        /// <summary>
        /// The cast in the getter is unchecked apart from the runtime type test, so only ICommand
        /// values should ever be stored under this shared key.
        /// </summary>
        public ICommand LongPressingCommand
        {
            get { return (ICommand)GetValue(LongPressingCommandProperty); }
            set
            {
                SetValue(LongPressingCommandProperty, value);
            }
        }

        public object LongPressingCommandParameter
        {
            get { return GetValue(LongPressingCommandParameterProperty); }
            set
            {
                SetValue(LongPressingCommandParameterProperty, value);
            }
        }
        #endregion
        #region LongPressed
        /// <summary>
        /// LongPressed fields reuse the handler's definitions exactly as LongPressing does.
        /// </summary>
        public static readonly BindableProperty LongPressedCommandProperty = CALVINEX.Gestures.GestureHandler.LongPressedCommandProperty;
        public static readonly BindableProperty LongPressedCommandParameterProperty = CALVINEX.Gestures.GestureHandler.LongPressedCommandParameterProperty;
        /// <summary>
        /// Forwarded to GestureHandler.LongPressed with no filtering by the page.
        /// </summary>
        public event EventHandler<CALVINEX.Gestures.LongPressEventArgs> LongPressed
        {
            add
            {

                //Adds value to longpressed
                this.GestureHandler.LongPressed += value;

                OnPropertyChanged(nameof(LongPressed));

            }
            // Removing a handler that was never added leaves the handler's event unchanged but
            // still raises the notification below.
            remove
            {

                 //removes value from longpressed
                this.GestureHandler.LongPressed -= value;

                OnPropertyChanged(nameof(LongPressed));

            }
        }

        public ICommand LongPressedCommand
        {
            get { return (ICommand)GetValue(LongPressedCommandProperty); }
            set
            {
                SetValue(LongPressedCommandProperty, value);
            }
        }

        public object LongPressedCommandParameter
        {
            get { return GetValue(LongPressedCommandParameterProperty); }
            set
            {
                SetValue(LongPressedCommandParameterProperty, value);
            }
        }
        #endregion
        #region Pinching
        /// <summary>
        /// Pinching properties are shared with the handler; setting them here stores values on this
        /// page only.
        /// </summary>
        public static readonly BindableProperty PinchingCommandProperty = CALVINEX.Gestures.GestureHandler.PinchingCommandProperty;
        public static readonly BindableProperty PinchingCommandParameterProperty = CALVINEX.Gestures.GestureHandler.PinchingCommandParameterProperty;
        /// <summary>
        /// Pinching and Pinched both use PinchEventArgs from this library, qualified explicitly.
        /// </summary>
        public event EventHandler<CALVINEX.Gestures.PinchEventArgs> Pinching
        {
            add
            {

                //Adds value to pinching
                this.GestureHandler.Pinching += value;

                // Notifies under the name Pinching once the handler's subscriber list has been
                // updated.
                OnPropertyChanged(nameof(Pinching));

            }
            remove
            {

                 //removes value from pinching
                this.GestureHandler.Pinching -= value;

                OnPropertyChanged(nameof(Pinching));

            }
        }

        /// <summary>
        /// Bindable wrapper; a binding can replace the value at any time, and the getter always
        /// reads the current stored value.
        /// </summary>
        public ICommand PinchingCommand
        {
            get { return (ICommand)GetValue(PinchingCommandProperty); }
            set
            {
                SetValue(PinchingCommandProperty, value);
            }
        }

        public object PinchingCommandParameter
        {
            get { return GetValue(PinchingCommandParameterProperty); }
            set
            {
                SetValue(PinchingCommandParameterProperty, value);
            }
        }
        #endregion
        #region Pinched
        /// <summary>
        /// Pinched aliases the handler's properties in the same way as Pinching.
        /// </summary>
        public static readonly BindableProperty PinchedCommandProperty = CALVINEX.Gestures.GestureHandler.PinchedCommandProperty;
        public static readonly BindableProperty PinchedCommandParameterProperty = CALVINEX.Gestures.GestureHandler.PinchedCommandParameterProperty;
        /// <summary>
        /// Subscribers live in GestureHandler.Pinched; the page keeps no copy of them.
        /// </summary>
        public event EventHandler<CALVINEX.Gestures.PinchEventArgs> Pinched
        {
            add
            {

                //Adds value to pinched
                this.GestureHandler.Pinched += value;

                OnPropertyChanged(nameof(Pinched));

            }
            remove
            {

                 //removes value from pinched
                this.GestureHandler.Pinched -= value;

                OnPropertyChanged(nameof(Pinched));

            }
        }

        /// <summary>
        /// Same stored-on-page command pattern as every other gesture on this class.
        /// </summary>
        public ICommand PinchedCommand
        {
            get { return (ICommand)GetValue(PinchedCommandProperty); }
            set
            {
                SetValue(PinchedCommandProperty, value);
            }
        }

        public object PinchedCommandParameter
        {
            get { return GetValue(PinchedCommandParameterProperty); }
            set
            {
                SetValue(PinchedCommandParameterProperty, value);
            }
        }
        #endregion
        #region Panning
        /// <summary>
        /// Panning fields alias the handler's properties instead of defining new ones.
        /// </summary>
        public static readonly BindableProperty PanningCommandProperty = CALVINEX.Gestures.GestureHandler.PanningCommandProperty;
        public static readonly BindableProperty PanningCommandParameterProperty = CALVINEX.Gestures.GestureHandler.PanningCommandParameterProperty;
        /// <summary>
        /// Panning and Panned share PanEventArgs, so a single method can follow a pan from its
        /// ongoing updates to its end.
        /// </summary>
        public event EventHandler<CALVINEX.Gestures.PanEventArgs> Panning
        {
            add
            {

                //Adds value to panning
                this.GestureHandler.Panning += value;

                // Raised after forwarding, matching every other gesture event on this page.
                OnPropertyChanged(nameof(Panning));

            }
            remove
            {

                 //removes value from panning
                this.GestureHandler.Panning -= value;

                OnPropertyChanged(nameof(Panning));

            }
        }

        /// <summary>
        /// Returns null when nothing is bound or set, unless the shared property provides a
        /// default.
        /// </summary>
        public ICommand PanningCommand
        {
            get { return (ICommand)GetValue(PanningCommandProperty); }
            set
            {
                SetValue(PanningCommandProperty, value);
            }
        }

        public object PanningCommandParameter
        {
            get { return GetValue(PanningCommandParameterProperty); }
            set
            {
                SetValue(PanningCommandParameterProperty, value);
            }
        }
        #endregion
        #region Panned
        /// <summary>
        /// Panned reuses GestureHandler's property objects exactly as Panning does.
        /// </summary>
        public static readonly BindableProperty PannedCommandProperty = CALVINEX.Gestures.GestureHandler.PannedCommandProperty;
        public static readonly BindableProperty PannedCommandParameterProperty = CALVINEX.Gestures.GestureHandler.PannedCommandParameterProperty;
        /// <summary>
        /// Forwarded unchanged to GestureHandler.Panned.
        /// </summary>
        public event EventHandler<CALVINEX.Gestures.PanEventArgs> Panned
        {
            add
            {

                //Adds value to panned
                this.GestureHandler.Panned += value;

                OnPropertyChanged(nameof(Panned));

            }
            remove
            {

                 //removes value from panned
                this.GestureHandler.Panned -= value;

                OnPropertyChanged(nameof(Panned));

            }
        }

        /// <summary>
        /// Stored on this page under the handler's key; GetValue and SetValue are the only access
        /// paths.
        /// </summary>
        public ICommand PannedCommand
        {
            get { return (ICommand)GetValue(PannedCommandProperty); }
            set
            {
                SetValue(PannedCommandProperty, value);
            }
        }

        public object PannedCommandParameter
        {
            get { return GetValue(PannedCommandParameterProperty); }
            set
            {
                SetValue(PannedCommandParameterProperty, value);
            }
        }
        #endregion
        #region Swiped
        /// <summary>
        /// Swiped aliases the handler's properties; unlike most gestures here it has no ongoing
        /// partner event.
        /// </summary>
        public static readonly BindableProperty SwipedCommandProperty = CALVINEX.Gestures.GestureHandler.SwipedCommandProperty;
        public static readonly BindableProperty SwipedCommandParameterProperty = CALVINEX.Gestures.GestureHandler.SwipedCommandParameterProperty;
        /// <summary>
        /// Swiped is the only event on this page that takes SwipeEventArgs.
        /// </summary>
        public event EventHandler<CALVINEX.Gestures.SwipeEventArgs> Swiped
        {
            add
            {

                //Adds value to swiped
                this.GestureHandler.Swiped += value;

                // Notifies under the name Swiped after the handler's event has been updated.
                OnPropertyChanged(nameof(Swiped));

            }
            remove
            {

                 //removes value from swiped
                this.GestureHandler.Swiped -= value;

                OnPropertyChanged(nameof(Swiped));

            }
        }

        /// <summary>
        /// Same bindable command wrapper as the others; null clears the stored command.
        /// </summary>
        public ICommand SwipedCommand
        {
            get { return (ICommand)GetValue(SwipedCommandProperty); }
            set
            {
                SetValue(SwipedCommandProperty, value);
            }
        }

        public object SwipedCommandParameter
        {
            get { return GetValue(SwipedCommandParameterProperty); }
            set
            {
                SetValue(SwipedCommandParameterProperty, value);
            }
        }
        #endregion
        #region Rotating
        /// <summary>
        /// Rotating fields are the handler's own property objects, shared by reference.
        /// </summary>
        public static readonly BindableProperty RotatingCommandProperty = CALVINEX.Gestures.GestureHandler.RotatingCommandProperty;
        public static readonly BindableProperty RotatingCommandParameterProperty = CALVINEX.Gestures.GestureHandler.RotatingCommandParameterProperty;
        /// <summary>
        /// Rotating and Rotated share RotateEventArgs from this library.
        /// </summary>
        public event EventHandler<CALVINEX.Gestures.RotateEventArgs> Rotating
        {
            add
            {

                //Adds value to rotating
                this.GestureHandler.Rotating += value;

                // Fires on every add, so duplicate subscriptions each raise their own
                // notification.
                OnPropertyChanged(nameof(Rotating));

            }
            remove
            {

                 //removes value from rotating
                this.GestureHandler.Rotating -= value;

                OnPropertyChanged(nameof(Rotating));

            }
        }

        public ICommand RotatingCommand
        {
            get { return (ICommand)GetValue(RotatingCommandProperty); }
            set
            {
                SetValue(RotatingCommandProperty, value);
            }
        }

        public object RotatingCommandParameter
        {
            get { return GetValue(RotatingCommandParameterProperty); }
            set
            {
                SetValue(RotatingCommandParameterProperty, value);
            }
        }
        #endregion
        #region Rotated
        /// <summary>
        /// Rotated aliases the handler's properties, following the Rotating pattern.
        /// </summary>
        public static readonly BindableProperty RotatedCommandProperty = CALVINEX.Gestures.GestureHandler.RotatedCommandProperty;
        public static readonly BindableProperty RotatedCommandParameterProperty = CALVINEX.Gestures.GestureHandler.RotatedCommandParameterProperty;
        /// <summary>
        /// Forwarded to GestureHandler.Rotated with nothing added by the page.
        /// </summary>
        public event EventHandler<CALVINEX.Gestures.RotateEventArgs> Rotated
        {
            add
            {

                //Adds value to Rotated
                this.GestureHandler.Rotated += value;

                OnPropertyChanged(nameof(Rotated));

            }
            remove
            {

                 //removes value from Rotated
                this.GestureHandler.Rotated -= value;

                OnPropertyChanged(nameof(Rotated));

            }
        }

        /// <summary>
        /// Bindable wrapper; the value is kept in this page's property store, not in the handler.
        /// </summary>
        public ICommand RotatedCommand
        {
            get { return (ICommand)GetValue(RotatedCommandProperty); }
            set
            {
                SetValue(RotatedCommandProperty, value);
            }
        }

        public object RotatedCommandParameter
        {
            get { return GetValue(RotatedCommandParameterProperty); }
            set
            {
                SetValue(RotatedCommandParameterProperty, value);
            }
        }
        #endregion
        #region MouseEntered
        /// <summary>
        /// MouseEntered aliases the handler's properties; the mouse events follow the same
        /// forwarding pattern as the touch gestures.
        /// </summary>
        public static readonly BindableProperty MouseEnteredCommandProperty = CALVINEX.Gestures.GestureHandler.MouseEnteredCommandProperty;
        public static readonly BindableProperty MouseEnteredCommandParameterProperty = CALVINEX.Gestures.GestureHandler.MouseEnteredCommandParameterProperty;
        /// <summary>
        /// MouseEntered, MouseMoved and MouseExited all take this library's MouseEventArgs,
        /// qualified so that no other MouseEventArgs type in scope is picked.
        /// </summary>
        public event EventHandler<CALVINEX.Gestures.MouseEventArgs> MouseEntered
        {
            add
            {

                //Adds value to Mouseentered
                this.GestureHandler.MouseEntered += value;

                // Notification under the event name, raised after the handler's event has been
                // updated.
                OnPropertyChanged(nameof(MouseEntered));

            }
            remove
            {

                 //removes value from Mouseentered
                this.GestureHandler.MouseEntered -= value;

                OnPropertyChanged(nameof(MouseEntered));

            }
        }

        public ICommand MouseEnteredCommand
        {
            get { return (ICommand)GetValue(MouseEnteredCommandProperty); }
            set
            {
                SetValue(MouseEnteredCommandProperty, value);
            }
        }

        public object MouseEnteredCommandParameter
        {
            get { return GetValue(MouseEnteredCommandParameterProperty); }
            set
            {
                SetValue(MouseEnteredCommandParameterProperty, value);
            }
        }
        #endregion
        #region MouseMoved
        /// <summary>
        /// MouseMoved shares the handler's property objects, as the other mouse events do.
        /// </summary>
        public static readonly BindableProperty MouseMovedCommandProperty = CALVINEX.Gestures.GestureHandler.MouseMovedCommandProperty;
        public static readonly BindableProperty MouseMovedCommandParameterProperty = CALVINEX.Gestures.GestureHandler.MouseMovedCommandParameterProperty;
        /// <summary>
        /// Forwarded to GestureHandler.MouseMoved; how often it fires depends entirely on the
        /// handler.
        /// </summary>
        public event EventHandler<CALVINEX.Gestures.MouseEventArgs> MouseMoved
        {
            add
            {

                //Adds value to Mousemoved
                this.GestureHandler.MouseMoved += value;

                OnPropertyChanged(nameof(MouseMoved));

            }
            remove
            {

                 //removes value from Mousemoved
                this.GestureHandler.MouseMoved -= value;

                OnPropertyChanged(nameof(MouseMoved));

            }
        }

        /// <summary>
        /// Same stored-on-page command wrapper; the cast requires an ICommand or null.
        /// </summary>
        public ICommand MouseMovedCommand
        {
            get { return (ICommand)GetValue(MouseMovedCommandProperty); }
            set
            {
                SetValue(MouseMovedCommandProperty, value);
            }
        }

        public object MouseMovedCommandParameter
        {
            get { return GetValue(MouseMovedCommandParameterProperty); }
            set
            {
                SetValue(MouseMovedCommandParameterProperty, value);
            }
        }
        #endregion
        #region MouseExited
        /// <summary>
        /// MouseExited aliases the handler's properties, completing the enter, move and exit trio.
        /// </summary>
        public static readonly BindableProperty MouseExitedCommandProperty = CALVINEX.Gestures.GestureHandler.MouseExitedCommandProperty;
        public static readonly BindableProperty MouseExitedCommandParameterProperty = CALVINEX.Gestures.GestureHandler.MouseExitedCommandParameterProperty;
        /// <summary>
        /// Shares MouseEventArgs with MouseEntered and MouseMoved, so one method can track hover
        /// state across all three.
        /// </summary>
        public event EventHandler<CALVINEX.Gestures.MouseEventArgs> MouseExited
        {
            add
            {

                //Adds value to Mouseexited
                this.GestureHandler.MouseExited += value;

                OnPropertyChanged(nameof(MouseExited));

            }
            remove
            {

                 //removes value from Mouseexited
                this.GestureHandler.MouseExited -= value;

                OnPropertyChanged(nameof(MouseExited));

            }
        }

        /// <summary>
        /// Bindable wrapper over the handler-defined MouseExited command property.
        /// </summary>
        public ICommand MouseExitedCommand
        {
            get { return (ICommand)GetValue(MouseExitedCommandProperty); }
            set
            {
                SetValue(MouseExitedCommandProperty, value);
            }
        }

        public object MouseExitedCommandParameter
        {
            get { return GetValue(MouseExitedCommandParameterProperty); }
            set
            {
                SetValue(MouseExitedCommandParameterProperty, value);
            }
        }
        #endregion
        #region ScrollWheelChanged
        /// <summary>
        /// ScrollWheelChanged aliases the handler's properties, using the same sharing scheme as
        /// every gesture above.
        /// </summary>
        public static readonly BindableProperty ScrollWheelChangedCommandProperty = CALVINEX.Gestures.GestureHandler.ScrollWheelChangedCommandProperty;
        public static readonly BindableProperty ScrollWheelChangedCommandParameterProperty = CALVINEX.Gestures.GestureHandler.ScrollWheelChangedCommandParameterProperty;
        /// <summary>
        /// ScrollWheelChanged is the only event here that takes ScrollWheelEventArgs.
        /// </summary>
        public event EventHandler<CALVINEX.Gestures.ScrollWheelEventArgs> ScrollWheelChanged
        {
            add
            {

                //Adds value to ScrollWheelchanged
                this.GestureHandler.ScrollWheelChanged += value;

                // Raised after forwarding, like every other accessor on this page, so
                // PropertyChanged listeners see every subscription change for all the gestures.
                OnPropertyChanged(nameof(ScrollWheelChanged));

            }
            remove
            {

                 //removes value from ScrollWheelchanged
                this.GestureHandler.ScrollWheelChanged -= value;

                OnPropertyChanged(nameof(ScrollWheelChanged));

            }
        }

        /// <summary>
        /// Last of the bindable command wrappers; it stores its value on this page under the
        /// handler's key, like the others.
        /// </summary>
        public ICommand ScrollWheelChangedCommand
        {
            get { return (ICommand)GetValue(ScrollWheelChangedCommandProperty); }
            set
            {
                SetValue(ScrollWheelChangedCommandProperty, value);
            }
        }

        /// <summary>
        /// Parameter paired with ScrollWheelChangedCommand; any object, including null, is
        /// accepted.
        /// </summary>
        public object ScrollWheelChangedCommandParameter
        {
            get { return GetValue(ScrollWheelChangedCommandParameterProperty); }
            set
            {
                SetValue(ScrollWheelChangedCommandParameterProperty, value);
            }
        }
        #endregion
    }
}
