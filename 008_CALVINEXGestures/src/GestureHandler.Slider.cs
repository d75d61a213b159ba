/*
 * Extends the MAUI slider so that, besides its normal value behaviour, it exposes gesture and
 * mouse events and a bindable command plus parameter for each of them. Every event accessor hands
 * the subscription to a GestureHandler that the slider creates lazily for itself, and then raises
 * PropertyChanged under the event's name. Every command and parameter property keeps its value in
 * the slider's own bindable store, keyed by a BindableProperty object that GestureHandler already
 * defines and that this class only re-exposes. The constructor wires the slider's Loaded and
 * Unloaded events to LoadedHelper before any gesture member is used.
 */
using System;
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace CALVINEX.Gestures
{
    /// <summary>
    /// Derives from the MAUI Slider instead of wrapping one, so range, value and thumb handling are
    /// inherited unchanged and the gesture members sit beside them on the same object.
    /// </summary>
    public class Slider : Microsoft.Maui.Controls.Slider, IGestureAwareControl
    {
        #region Public - Fields
        #region Public - Fields - GestureHandler
        /// <summary>
        /// The handler is built on the first read and cached in gestureHandler, so every later
        /// read, including each event add or remove below, returns the same instance bound to this
        /// slider. No handler exists until something reads this property.
        /// </summary>
        public GestureHandler GestureHandler
        {
            // The ?? with an assignment inside creates the handler only when the field is still
            // null and stores it in the same expression, so two reads in a row give back one
            // object rather than two.
            get { return this.gestureHandler ?? (this.gestureHandler = new GestureHandler(this)); }
        }
        /// <summary>
        /// Backing field for the lazy getter. It stays null until the first read and is not
        /// assigned anywhere else in this class afterwards.
        /// </summary>
        private GestureHandler gestureHandler;
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// Gives each new slider the same LoadedHelper wiring. The slider needs no arguments, so
        /// XAML can create it directly.
        /// </summary>
        public Slider()
        {
            // These subscriptions are made once per instance and are not removed in this class.
            // MAUI raises Loaded and Unloaded each time the element enters or leaves the visual
            // tree, so the LoadedHelper handlers can see that more than once for one slider.
            this.Loaded += LoadedHelper.Element_Loaded;
            this.Unloaded += LoadedHelper.Element_Unloaded;
        }
        #endregion

        #region Event registrations
        #region Down
        /// <summary>
        /// Adding or removing a Down handler goes straight to the handler's own Down event, so
        /// subscribers are stored there and not on the slider, and the first subscription forces
        /// the handler to be created. A PropertyChanged notice named after the event follows each
        /// change, letting observers react to a changed subscriber list.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Down
        {
            add
            {
                // The subscription is in place before the notice below is raised, so a listener
                // that looks at the handler during PropertyChanged already sees the new delegate.
                this.GestureHandler.Down += value;
                this.OnPropertyChanged(nameof(Down));
            }
            remove
            {
                // Removing a delegate that was never added changes nothing on a C# event, yet the
                // notice below is still raised, so observers cannot treat a Down notice as proof
                // that the subscriber list changed.
                this.GestureHandler.Down -= value;
                this.OnPropertyChanged(nameof(Down));
            }
        }
        #endregion

        #region DownCommand
        /// <summary>
        /// The value is kept in the slider's bindable store under the key shared with
        /// GestureHandler, so a binding set on the slider's DownCommand is what that key returns
        /// for this control. The cast gives null when the stored value is null and throws
        /// InvalidCastException if something other than an ICommand was stored.
        /// </summary>
        public ICommand DownCommand
        {
            get { return (ICommand)this.GetValue(DownCommandProperty); }
            set { this.SetValue(DownCommandProperty, value); }
        }
        #endregion

        #region DownCommandParameter
        /// <summary>
        /// Returned as stored, with no cast, so any object, including null, is allowed as the Down
        /// parameter.
        /// </summary>
        public object DownCommandParameter
        {
            get { return this.GetValue(DownCommandParameterProperty); }
            set { this.SetValue(DownCommandParameterProperty, value); }
        }
        #endregion

        #region Up
        /// <summary>
        /// Up uses the same DownUpEventArgs type as Down, so one handler method with that signature
        /// can be attached to both. The forwarding and the notice after it work exactly as for
        /// Down.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Up
        {
            add
            {
                this.GestureHandler.Up += value;
                this.OnPropertyChanged(nameof(Up));
            }
            remove
            {
                this.GestureHandler.Up -= value;
                this.OnPropertyChanged(nameof(Up));
            }
        }
        #endregion

        #region UpCommand
        /// <summary>
        /// Up has its own key, separate from Down, so binding one command leaves the other
        /// untouched.
        /// </summary>
        public ICommand UpCommand
        {
            get { return (ICommand)this.GetValue(UpCommandProperty); }
            set { this.SetValue(UpCommandProperty, value); }
        }
        #endregion

        #region UpCommandParameter
        public object UpCommandParameter
        {
            get { return this.GetValue(UpCommandParameterProperty); }
            set { this.SetValue(UpCommandParameterProperty, value); }
        }
        #endregion

        #region Tapping
        /// <summary>
        /// Tapping and Tapped are two separate events on the handler. This slider forwards each one
        /// on its own and adds no ordering or link between them.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapping
        {
            add
            {
                this.GestureHandler.Tapping += value;
                this.OnPropertyChanged(nameof(Tapping));
            }
            remove
            {
                this.GestureHandler.Tapping -= value;
                this.OnPropertyChanged(nameof(Tapping));
            }
        }
        #endregion

        #region TappingCommand
        /// <summary>
        /// The same cast rule holds here and for every command getter below: null passes through,
        /// and any other non-ICommand value makes the read throw.
        /// </summary>
        public ICommand TappingCommand
        {
            get { return (ICommand)this.GetValue(TappingCommandProperty); }
            set { this.SetValue(TappingCommandProperty, value); }
        }
        #endregion

        #region TappingCommandParameter
        public object TappingCommandParameter
        {
            get { return this.GetValue(TappingCommandParameterProperty); }
            set { this.SetValue(TappingCommandParameterProperty, value); }
        }
        #endregion

        #region Tapped
        /// <summary>
        /// Tapped shares TapEventArgs with Tapping and DoubleTapped, so one tap handler method fits
        /// all three events.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapped
        {
            add
            {
                this.GestureHandler.Tapped += value;
                this.OnPropertyChanged(nameof(Tapped));
            }
            remove
            {
                this.GestureHandler.Tapped -= value;
                this.OnPropertyChanged(nameof(Tapped));
            }
        }
        #endregion

        #region TappedCommand
        public ICommand TappedCommand
        {
            get { return (ICommand)this.GetValue(TappedCommandProperty); }
            set { this.SetValue(TappedCommandProperty, value); }
        }
        #endregion

        #region TappedCommandParameter
        public object TappedCommandParameter
        {
            get { return this.GetValue(TappedCommandParameterProperty); }
            set { this.SetValue(TappedCommandParameterProperty, value); }
        }
        #endregion

        #region DoubleTapped
        /// <summary>
        /// DoubleTapped forwards to its own handler event, separate from Tapped. Whether a double
        /// tap also raises Tapped is up to GestureHandler, not this slider.
        /// </summary>
        public event EventHandler<TapEventArgs> DoubleTapped
        {
            add
            {
                this.GestureHandler.DoubleTapped += value;
                this.OnPropertyChanged(nameof(DoubleTapped));
            }
            remove
            {
                this.GestureHandler.DoubleTapped -= value;
                this.OnPropertyChanged(nameof(DoubleTapped));
            }
        }
        #endregion

        #region DoubleTappedCommand
        public ICommand DoubleTappedCommand
        {
            get { return (ICommand)this.GetValue(DoubleTappedCommandProperty); }
            set { this.SetValue(DoubleTappedCommandProperty, value); }
        }
        #endregion

        #region DoubleTappedCommandParameter
        public object DoubleTappedCommandParameter
        {
            get { return this.GetValue(DoubleTappedCommandParameterProperty); }
            set { this.SetValue(DoubleTappedCommandParameterProperty, value); }
        }
        #endregion

        #region LongPressing
        /// <summary>
        /// LongPressing and LongPressed both take LongPressEventArgs and are forwarded separately,
        /// like the tap pair above.
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressing
        {
            add
            {
                this.GestureHandler.LongPressing += value;
                this.OnPropertyChanged(nameof(LongPressing));
            }
            remove
            {
                this.GestureHandler.LongPressing -= value;
                this.OnPropertyChanged(nameof(LongPressing));
            }
        }
        #endregion

        #region LongPressingCommand
        public ICommand LongPressingCommand
        {
            get { return (ICommand)this.GetValue(LongPressingCommandProperty); }
            set { this.SetValue(LongPressingCommandProperty, value); }
        }
        #endregion

        #region LongPressingCommandParameter
        public object LongPressingCommandParameter
        {
            get { return this.GetValue(LongPressingCommandParameterProperty); }
            set { this.SetValue(LongPressingCommandParameterProperty, value); }
        }
        #endregion

        #region LongPressed
        /// <summary>
        /// As with every event here, the notice carries the event's name, not a property name, so
        /// an observer filtering on PropertyName must compare against "LongPressed".
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressed
        {
            add
            {
                this.GestureHandler.LongPressed += value;
                this.OnPropertyChanged(nameof(LongPressed));
            }
            remove
            {
                this.GestureHandler.LongPressed -= value;
                this.OnPropertyChanged(nameof(LongPressed));
            }
        }
        #endregion

        #region LongPressedCommand
        public ICommand LongPressedCommand
        {
            get { return (ICommand)this.GetValue(LongPressedCommandProperty); }
            set { this.SetValue(LongPressedCommandProperty, value); }
        }
        #endregion

        #region LongPressedCommandParameter
        public object LongPressedCommandParameter
        {
            get { return this.GetValue(LongPressedCommandParameterProperty); }
            set { this.SetValue(LongPressedCommandParameterProperty, value); }
        }
        #endregion

        #region Pinching
        /// <summary>
        /// Pinching and Pinched both use PinchEventArgs. Subscribing to either one is enough to
        /// create the handler through the lazy getter.
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinching
        {
            add
            {
                this.GestureHandler.Pinching += value;
                this.OnPropertyChanged(nameof(Pinching));
            }
            remove
            {
                this.GestureHandler.Pinching -= value;
                this.OnPropertyChanged(nameof(Pinching));
            }
        }
        #endregion

        #region PinchingCommand
        public ICommand PinchingCommand
        {
            get { return (ICommand)this.GetValue(PinchingCommandProperty); }
            set { this.SetValue(PinchingCommandProperty, value); }
        }
        #endregion

        #region PinchingCommandParameter
        public object PinchingCommandParameter
        {
            get { return this.GetValue(PinchingCommandParameterProperty); }
            set { this.SetValue(PinchingCommandParameterProperty, value); }
        }
        #endregion

        #region Pinched
        /// <summary>
        /// The handler is read again for the remove, so removing a Pinched delegate before anything
        /// was added still creates a GestureHandler.
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinched
        {
            add
            {
                this.GestureHandler.Pinched += value;
                this.OnPropertyChanged(nameof(Pinched));
            }
            remove
            {
                this.GestureHandler.Pinched -= value;
                this.OnPropertyChanged(nameof(Pinched));
            }
        }
        #endregion

        #region PinchedCommand
        public ICommand PinchedCommand
        {
            get { return (ICommand)this.GetValue(PinchedCommandProperty); }
            set { this.SetValue(PinchedCommandProperty, value); }
        }
        #endregion

        #region PinchedCommandParameter
        public object PinchedCommandParameter
        {
            get { return this.GetValue(PinchedCommandParameterProperty); }
            set { this.SetValue(PinchedCommandParameterProperty, value); }
        }
        #endregion

        #region Panning
        /// <summary>
        /// Panning and Panned both use PanEventArgs and are forwarded independently to the matching
        /// handler events.
        /// </summary>
        public event EventHandler<PanEventArgs> Panning
        {
            add
            {
                this.GestureHandler.Panning += value;
                this.OnPropertyChanged(nameof(Panning));
            }
            remove
            {
                this.GestureHandler.Panning -= value;
                this.OnPropertyChanged(nameof(Panning));
            }
        }
        #endregion

        #region PanningCommand
        public ICommand PanningCommand
        {
            get { return (ICommand)this.GetValue(PanningCommandProperty); }
            set { this.SetValue(PanningCommandProperty, value); }
        }
        #endregion

        #region PanningCommandParameter
        public object PanningCommandParameter
        {
            get { return this.GetValue(PanningCommandParameterProperty); }
            set { this.SetValue(PanningCommandParameterProperty, value); }
        }
        #endregion

        #region Panned
        /// <summary>
        /// Panned repeats the add-then-notify order used by every event in this class.
        /// </summary>
        public event EventHandler<PanEventArgs> Panned
        {
            add
            {
                this.GestureHandler.Panned += value;
                this.OnPropertyChanged(nameof(Panned));
            }
            remove
            {
                this.GestureHandler.Panned -= value;
                this.OnPropertyChanged(nameof(Panned));
            }
        }
        #endregion

        #region PannedCommand
        public ICommand PannedCommand
        {
            get { return (ICommand)this.GetValue(PannedCommandProperty); }
            set { this.SetValue(PannedCommandProperty, value); }
        }
        #endregion

        #region PannedCommandParameter
        public object PannedCommandParameter
        {
            get { return this.GetValue(PannedCommandParameterProperty); }
            set { this.SetValue(PannedCommandParameterProperty, value); }
        }
        #endregion

        #region Swiped
        /// <summary>
        /// Swiped has no matching in-progress event in this class, only this completed one with
        /// SwipeEventArgs, plus its command and parameter.
        /// </summary>
        public event EventHandler<SwipeEventArgs> Swiped
        {
            add
            {
                this.GestureHandler.Swiped += value;
                this.OnPropertyChanged(nameof(Swiped));
            }
            remove
            {
                this.GestureHandler.Swiped -= value;
                this.OnPropertyChanged(nameof(Swiped));
            }
        }
        #endregion

        #region SwipedCommand
        /// <summary>
        /// Like the other commands, SwipedCommand can be set from XAML because a static
        /// SwipedCommandProperty field exists on this type.
        /// </summary>
        public ICommand SwipedCommand
        {
            get { return (ICommand)this.GetValue(SwipedCommandProperty); }
            set { this.SetValue(SwipedCommandProperty, value); }
        }
        #endregion

        #region SwipedCommandParameter
        public object SwipedCommandParameter
        {
            get { return this.GetValue(SwipedCommandParameterProperty); }
            set { this.SetValue(SwipedCommandParameterProperty, value); }
        }
        #endregion

        #region Rotating
        /// <summary>
        /// Rotating and Rotated both use RotateEventArgs and follow the same forwarding and notice
        /// pattern as the pinch and pan pairs.
        /// </summary>
        public event EventHandler<RotateEventArgs> Rotating
        {
            add
            {
                this.GestureHandler.Rotating += value;
                this.OnPropertyChanged(nameof(Rotating));
            }
            remove
            {
                this.GestureHandler.Rotating -= value;
                this.OnPropertyChanged(nameof(Rotating));
            }
        }
        #endregion

        #region RotatingCommand
        public ICommand RotatingCommand
        {
            get { return (ICommand)this.GetValue(RotatingCommandProperty); }
            set { this.SetValue(RotatingCommandProperty, value); }
        }
        #endregion

        #region RotatingCommandParameter
        public object RotatingCommandParameter
        {
            get { return this.GetValue(RotatingCommandParameterProperty); }
            set { this.SetValue(RotatingCommandParameterProperty, value); }
        }
        #endregion

        #region Rotated
        public event EventHandler<RotateEventArgs> Rotated
        {
            add
            {
                this.GestureHandler.Rotated += value;
                this.OnPropertyChanged(nameof(Rotated));
            }
            remove
            {
                this.GestureHandler.Rotated -= value;
                this.OnPropertyChanged(nameof(Rotated));
            }
        }
        #endregion

        #region RotatedCommand
        public ICommand RotatedCommand
        {
            get { return (ICommand)this.GetValue(RotatedCommandProperty); }
            set { this.SetValue(RotatedCommandProperty, value); }
        }
        #endregion

        #region RotatedCommandParameter
        public object RotatedCommandParameter
        {
            get { return this.GetValue(RotatedCommandParameterProperty); }
            set { this.SetValue(RotatedCommandParameterProperty, value); }
        }
        #endregion

        #region MouseEntered
        /// <summary>
        /// MouseEntered, MouseMoved and MouseExited all use MouseEventArgs, so one pointer handler
        /// method can serve all three events.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseEntered
        {
            add
            {
                this.GestureHandler.MouseEntered += value;
                this.OnPropertyChanged(nameof(MouseEntered));
            }
            remove
            {
                this.GestureHandler.MouseEntered -= value;
                this.OnPropertyChanged(nameof(MouseEntered));
            }
        }
        #endregion

        #region MouseEnteredCommand
        public ICommand MouseEnteredCommand
        {
            get { return (ICommand)this.GetValue(MouseEnteredCommandProperty); }
            set { this.SetValue(MouseEnteredCommandProperty, value); }
        }
        #endregion

        #region MouseEnteredCommandParameter
        public object MouseEnteredCommandParameter
        {
            get { return this.GetValue(MouseEnteredCommandParameterProperty); }
            set { this.SetValue(MouseEnteredCommandParameterProperty, value); }
        }
        #endregion

        #region MouseMoved
        /// <summary>
        /// MouseMoved is forwarded like the others. How often it fires is decided by
        /// GestureHandler, not by this accessor.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseMoved
        {
            add
            {
                this.GestureHandler.MouseMoved += value;
                this.OnPropertyChanged(nameof(MouseMoved));
            }
            remove
            {
                this.GestureHandler.MouseMoved -= value;
                this.OnPropertyChanged(nameof(MouseMoved));
            }
        }
        #endregion

        #region MouseMovedCommand
        public ICommand MouseMovedCommand
        {
            get { return (ICommand)this.GetValue(MouseMovedCommandProperty); }
            set { this.SetValue(MouseMovedCommandProperty, value); }
        }
        #endregion

        #region MouseMovedCommandParameter
        public object MouseMovedCommandParameter
        {
            get { return this.GetValue(MouseMovedCommandParameterProperty); }
            set { this.SetValue(MouseMovedCommandParameterProperty, value); }
        }
        #endregion

        #region MouseExited
        /// <summary>
        /// MouseExited completes the three mouse events. Each is forwarded to its own handler
        /// event, and each raises its own notice.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseExited
        {
            add
            {
                this.GestureHandler.MouseExited += value;
                this.OnPropertyChanged(nameof(MouseExited));
            }
            remove
            {
                this.GestureHandler.MouseExited -= value;
                this.OnPropertyChanged(nameof(MouseExited));
            }
        }
        #endregion

        #region MouseExitedCommand
        public ICommand MouseExitedCommand
        {
            get { return (ICommand)this.GetValue(MouseExitedCommandProperty); }
            set { this.SetValue(MouseExitedCommandProperty, value); }
        }
        #endregion

        #region MouseExitedCommandParameter
        public object MouseExitedCommandParameter
        {
            get { return this.GetValue(MouseExitedCommandParameterProperty); }
            set { this.SetValue(MouseExitedCommandParameterProperty, value); }
        }
        #endregion

        #region ScrollWheelChanged
        /// <summary>
        /// ScrollWheelChanged uses ScrollWheelEventArgs and is the last forwarded event. Its
        /// accessors add nothing beyond the shared pattern.
        /// </summary>
        public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
        {
            add
            {
                this.GestureHandler.ScrollWheelChanged += value;
                this.OnPropertyChanged(nameof(ScrollWheelChanged));
            }
            remove
            {
                this.GestureHandler.ScrollWheelChanged -= value;
                this.OnPropertyChanged(nameof(ScrollWheelChanged));
            }
        }
        #endregion

        #region ScrollWheelChangedCommand
        /// <summary>
        /// Read and written through the shared ScrollWheelChangedCommandProperty key, like every
        /// command above.
        /// </summary>
        public ICommand ScrollWheelChangedCommand
        {
            get { return (ICommand)this.GetValue(ScrollWheelChangedCommandProperty); }
            set { this.SetValue(ScrollWheelChangedCommandProperty, value); }
        }
        #endregion

        #region ScrollWheelChangedCommandParameter
        /// <summary>
        /// As with every parameter property, the value is returned uncast, so any object or null is
        /// accepted.
        /// </summary>
        public object ScrollWheelChangedCommandParameter
        {
            get { return this.GetValue(ScrollWheelChangedCommandParameterProperty); }
            set { this.SetValue(ScrollWheelChangedCommandParameterProperty, value); }
        }
        #endregion
        #endregion

        #region BindableProperty assignments
        /// <summary>
        /// None of these static fields registers a new property. Each holds the BindableProperty
        /// object GestureHandler already created, so the slider and the handler use one key per
        /// command or parameter. Naming each field as the property name plus a Property suffix
        /// follows the MAUI convention that lets XAML and bindings find DownCommand and the rest on
        /// this type.
        /// </summary>
        public static readonly BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;
        /// <summary>
        /// Parameter keys are aliased the same way as command keys, so a command and its parameter
        /// stored on the slider can both be read back through GestureHandler's fields.
        /// </summary>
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
        /// <summary>
        /// The pairs follow the order of the events above, one command key and one parameter key
        /// per event.
        /// </summary>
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
        /// The last of 36 aliases, two for each of the 18 forwarded events. A new event needs its
        /// accessor, both properties and both aliases added together, or XAML cannot bind its
        /// command on this type.
        /// </summary>
        public static readonly BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;
        public static readonly BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;
        #endregion
    }
}
