/*
 * Adds gesture events and command properties to the MAUI Border and marks the class as
 * IGestureAwareControl. Each event's add and remove accessors pass the subscription to one
 * GestureHandler, which is built lazily for this instance. They then call OnPropertyChanged, which
 * through CallerMemberName raises PropertyChanged with the event's name. Each gesture also has a
 * command property and a command-parameter property. Their BindableProperty objects are taken from
 * the GestureHandler type's static fields, while their values are held on this Border through
 * GetValue and SetValue. The constructor attaches static LoadedHelper handlers to Loaded and
 * Unloaded, so every instance is wired to them from creation.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;

namespace CALVINEX.Gestures
{
    /// <summary>
    /// Members come in eighteen groups, one per gesture, and each group has the same shape: an
    /// event forwarded to the handler, a command property and a command-parameter property. Adding
    /// a gesture means repeating that shape and exposing matching static properties on
    /// GestureHandler.
    /// </summary>
    public class Border : Microsoft.Maui.Controls.Border, IGestureAwareControl
    {
        /// <summary>
        /// Backing field for the GestureHandler property. It stays null until that property is
        /// first read, and nothing else in this class assigns it, so one handler serves every event
        /// for the life of the control.
        /// </summary>
        private GestureHandler gestureHandler;


        public Border()
        {
            // The two LoadedHelper methods are static, so every Border subscribes the same
            // delegates. The sender they receive is what identifies which control raised Loaded or
            // Unloaded.
            Loaded += LoadedHelper.Element_Loaded;
            Unloaded += LoadedHelper.Element_Unloaded;
        }

        /// <summary>
        /// The null-coalescing assignment creates the handler on the first read and returns the
        /// stored one after that. Passing this links the handler to this control. Every event
        /// accessor below reads this property, so the first subscription to any gesture is enough
        /// to create the handler.
        /// </summary>
        public GestureHandler GestureHandler =>
            gestureHandler ?? (gestureHandler = new GestureHandler(this));
        public event EventHandler<DownUpEventArgs> Down
        {
            // The delegate goes onto GestureHandler.Down, and then OnPropertyChanged() runs with
            // no argument. CallerMemberName fills in "Down", so listeners see a PropertyChanged
            // for the event name. The remove accessor raises the same notification even when the
            // delegate was never added.
            add { GestureHandler.Down += value; OnPropertyChanged(); }
            remove { GestureHandler.Down -= value; OnPropertyChanged(); }
        }
        /// <summary>
        /// This field reuses the static BindableProperty declared on the GestureHandler type
        /// instead of registering a new one. As a result, bindings or styles that target either
        /// class's field address the same key.
        /// </summary>
        public static readonly BindableProperty DownCommandProperty =
            GestureHandler.DownCommandProperty;
        /// <summary>
        /// GetValue and SetValue store the command on this Border, not on the handler object. The
        /// cast returns null when the stored value is null.
        /// </summary>
        public ICommand DownCommand
        {
            get { return (ICommand)GetValue(DownCommandProperty); }
            set { SetValue(DownCommandProperty, value); }
        }

        /// <summary>
        /// This holds the value meant to accompany DownCommand. The getter's cast to object never
        /// fails, whatever type was stored.
        /// </summary>
        public static readonly BindableProperty DownCommandParameterProperty =
            GestureHandler.DownCommandParameterProperty;
        public object DownCommandParameter
        {
            get { return (object)GetValue(DownCommandParameterProperty); }
            set { SetValue(DownCommandParameterProperty, value); }
        }


        /// <summary>
        /// Up uses DownUpEventArgs, the same argument type as Down. The handler therefore gives
        /// both events the same kind of data, and one method of that signature can subscribe to
        /// both.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Up
        {
            add { GestureHandler.Up += value; OnPropertyChanged(); }
            remove { GestureHandler.Up -= value; OnPropertyChanged(); }
        }
        /// <summary>
        /// Like DownCommandProperty, this field aliases the GestureHandler type's static property,
        /// so the stored value is keyed identically on both classes.
        /// </summary>
        public static readonly BindableProperty UpCommandProperty =
            GestureHandler.UpCommandProperty;
        public ICommand UpCommand
        {
            get { return (ICommand)GetValue(UpCommandProperty); }
            set { SetValue(UpCommandProperty, value); }
        }

        public static readonly BindableProperty UpCommandParameterProperty =
            GestureHandler.UpCommandParameterProperty;
        public object UpCommandParameter
        {
            get { return (object)GetValue(UpCommandParameterProperty); }
            set { SetValue(UpCommandParameterProperty, value); }
        }


        /// <summary>
        /// Tapping, Tapped and DoubleTapped all carry TapEventArgs. A delegate written for one of
        /// them can therefore be attached to any of the three.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapping
        {
            add { GestureHandler.Tapping += value; OnPropertyChanged(); }
            remove { GestureHandler.Tapping -= value; OnPropertyChanged(); }
        }
        /// <summary>
        /// Aliasing the handler type's property means a value set in XAML on this Border uses the
        /// same BindableProperty that GestureHandler declares.
        /// </summary>
        public static readonly BindableProperty TappingCommandProperty =
            GestureHandler.TappingCommandProperty;
        public ICommand TappingCommand
        {
            get { return (ICommand)GetValue(TappingCommandProperty); }
            set { SetValue(TappingCommandProperty, value); }
        }

        public static readonly BindableProperty TappingCommandParameterProperty =
            GestureHandler.TappingCommandParameterProperty;
        /// <summary>
        /// Setting this to null stores null. The getter then returns null with no exception,
        /// because the cast is to object.
        /// </summary>
        public object TappingCommandParameter
        {
            get { return (object)GetValue(TappingCommandParameterProperty); }
            set { SetValue(TappingCommandParameterProperty, value); }
        }


        public event EventHandler<TapEventArgs> Tapped
        {
            // Subscribing goes through the lazy GestureHandler property, so attaching only Tapped
            // still creates the handler.
            add { GestureHandler.Tapped += value; OnPropertyChanged(); }
            remove { GestureHandler.Tapped -= value; OnPropertyChanged(); }
        }
        public static readonly BindableProperty TappedCommandProperty =
            GestureHandler.TappedCommandProperty;
        public ICommand TappedCommand
        {
            get { return (ICommand)GetValue(TappedCommandProperty); }
            set { SetValue(TappedCommandProperty, value); }
        }

        public static readonly BindableProperty TappedCommandParameterProperty =
            GestureHandler.TappedCommandParameterProperty;
        /// <summary>
        /// This property holds the value paired with TappedCommand and is kept on this Border under
        /// the key shared with GestureHandler.
        /// </summary>
        public object TappedCommandParameter
        {
            get { return (object)GetValue(TappedCommandParameterProperty); }
            set { SetValue(TappedCommandParameterProperty, value); }
        }


        public event EventHandler<TapEventArgs> DoubleTapped
        {
            // The accessor pattern is the same as Tapped, but the notification is named
            // "DoubleTapped", because CallerMemberName takes the event's name, not the accessor's.
            add { GestureHandler.DoubleTapped += value; OnPropertyChanged(); }
            remove { GestureHandler.DoubleTapped -= value; OnPropertyChanged(); }
        }
        public static readonly BindableProperty DoubleTappedCommandProperty =
            GestureHandler.DoubleTappedCommandProperty;
        public ICommand DoubleTappedCommand
        {
            get { return (ICommand)GetValue(DoubleTappedCommandProperty); }
            set { SetValue(DoubleTappedCommandProperty, value); }
        }

        public static readonly BindableProperty DoubleTappedCommandParameterProperty =
            GestureHandler.DoubleTappedCommandParameterProperty;
        public object DoubleTappedCommandParameter
        {
            get { return (object)GetValue(DoubleTappedCommandParameterProperty); }
            set { SetValue(DoubleTappedCommandParameterProperty, value); }
        }


        /// <summary>
        /// LongPressing and LongPressed share LongPressEventArgs. A delegate written for one of
        /// them can therefore be attached to either.
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressing
        {
            add { GestureHandler.LongPressing += value; OnPropertyChanged(); }
            remove { GestureHandler.LongPressing -= value; OnPropertyChanged(); }
        }
        public static readonly BindableProperty LongPressingCommandProperty =
            GestureHandler.LongPressingCommandProperty;
        /// <summary>
        /// If the stored value is not an ICommand, the explicit cast in this getter throws
        /// InvalidCastException when the value is read.
        /// </summary>
        public ICommand LongPressingCommand
        {
            get { return (ICommand)GetValue(LongPressingCommandProperty); }
            set { SetValue(LongPressingCommandProperty, value); }
        }

        public static readonly BindableProperty LongPressingCommandParameterProperty =
            GestureHandler.LongPressingCommandParameterProperty;
        public object LongPressingCommandParameter
        {
            get { return (object)GetValue(LongPressingCommandParameterProperty); }
            set { SetValue(LongPressingCommandParameterProperty, value); }
        }


        public event EventHandler<LongPressEventArgs> LongPressed
        {
            // The add accessor and then OnPropertyChanged run in that order. A PropertyChanged
            // listener therefore sees the subscription already in place on the handler.
            add { GestureHandler.LongPressed += value; OnPropertyChanged(); }
            remove { GestureHandler.LongPressed -= value; OnPropertyChanged(); }
        }
        public static readonly BindableProperty LongPressedCommandProperty =
            GestureHandler.LongPressedCommandProperty;
        public ICommand LongPressedCommand
        {
            get { return (ICommand)GetValue(LongPressedCommandProperty); }
            set { SetValue(LongPressedCommandProperty, value); }
        }

        public static readonly BindableProperty LongPressedCommandParameterProperty =
            GestureHandler.LongPressedCommandParameterProperty;
        public object LongPressedCommandParameter
        {
            get { return (object)GetValue(LongPressedCommandParameterProperty); }
            set { SetValue(LongPressedCommandParameterProperty, value); }
        }


        /// <summary>
        /// Pinching and Pinched both use PinchEventArgs and forward to the handler in the same way
        /// as the other pairs.
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinching
        {
            add { GestureHandler.Pinching += value; OnPropertyChanged(); }
            remove { GestureHandler.Pinching -= value; OnPropertyChanged(); }
        }
        public static readonly BindableProperty PinchingCommandProperty =
            GestureHandler.PinchingCommandProperty;
        public ICommand PinchingCommand
        {
            get { return (ICommand)GetValue(PinchingCommandProperty); }
            set { SetValue(PinchingCommandProperty, value); }
        }

        public static readonly BindableProperty PinchingCommandParameterProperty =
            GestureHandler.PinchingCommandParameterProperty;
        /// <summary>
        /// This property holds the value paired with PinchingCommand and is stored under the key
        /// shared with GestureHandler.
        /// </summary>
        public object PinchingCommandParameter
        {
            get { return (object)GetValue(PinchingCommandParameterProperty); }
            set { SetValue(PinchingCommandParameterProperty, value); }
        }


        public event EventHandler<PinchEventArgs> Pinched
        {
            // Removing a delegate here calls GestureHandler.Pinched -= value and then raises a
            // "Pinched" notification, whether or not the delegate was ever attached.
            add { GestureHandler.Pinched += value; OnPropertyChanged(); }
            remove { GestureHandler.Pinched -= value; OnPropertyChanged(); }
        }
        public static readonly BindableProperty PinchedCommandProperty =
            GestureHandler.PinchedCommandProperty;
        public ICommand PinchedCommand
        {
            get { return (ICommand)GetValue(PinchedCommandProperty); }
            set { SetValue(PinchedCommandProperty, value); }
        }

        public static readonly BindableProperty PinchedCommandParameterProperty =
            GestureHandler.PinchedCommandParameterProperty;
        public object PinchedCommandParameter
        {
            get { return (object)GetValue(PinchedCommandParameterProperty); }
            set { SetValue(PinchedCommandParameterProperty, value); }
        }


        /// <summary>
        /// Panning and Panned share PanEventArgs. Each still raises its own notification name
        /// through CallerMemberName.
        /// </summary>
        public event EventHandler<PanEventArgs> Panning
        {
            add { GestureHandler.Panning += value; OnPropertyChanged(); }
            remove { GestureHandler.Panning -= value; OnPropertyChanged(); }
        }
        public static readonly BindableProperty PanningCommandProperty =
            GestureHandler.PanningCommandProperty;
        public ICommand PanningCommand
        {
            get { return (ICommand)GetValue(PanningCommandProperty); }
            set { SetValue(PanningCommandProperty, value); }
        }

        public static readonly BindableProperty PanningCommandParameterProperty =
            GestureHandler.PanningCommandParameterProperty;
        public object PanningCommandParameter
        {
            get { return (object)GetValue(PanningCommandParameterProperty); }
            set { SetValue(PanningCommandParameterProperty, value); }
        }


        public event EventHandler<PanEventArgs> Panned
        {
            add { GestureHandler.Panned += value; OnPropertyChanged(); }
            remove { GestureHandler.Panned -= value; OnPropertyChanged(); }
        }
        /// <summary>
        /// Because this field and GestureHandler.PannedCommandProperty are the same object,
        /// clearing the value on this Border clears the one value stored under that key.
        /// </summary>
        public static readonly BindableProperty PannedCommandProperty =
            GestureHandler.PannedCommandProperty;
        public ICommand PannedCommand
        {
            get { return (ICommand)GetValue(PannedCommandProperty); }
            set { SetValue(PannedCommandProperty, value); }
        }

        public static readonly BindableProperty PannedCommandParameterProperty =
            GestureHandler.PannedCommandParameterProperty;
        public object PannedCommandParameter
        {
            get { return (object)GetValue(PannedCommandParameterProperty); }
            set { SetValue(PannedCommandParameterProperty, value); }
        }


        /// <summary>
        /// Swiped stands alone with SwipeEventArgs. No other event in this class carries that
        /// argument type.
        /// </summary>
        public event EventHandler<SwipeEventArgs> Swiped
        {
            add { GestureHandler.Swiped += value; OnPropertyChanged(); }
            remove { GestureHandler.Swiped -= value; OnPropertyChanged(); }
        }
        public static readonly BindableProperty SwipedCommandProperty =
            GestureHandler.SwipedCommandProperty;
        /// <summary>
        /// The command is stored as a bindable value on this Border and can be bound like any other
        /// BindableProperty.
        /// </summary>
        public ICommand SwipedCommand
        {
            get { return (ICommand)GetValue(SwipedCommandProperty); }
            set { SetValue(SwipedCommandProperty, value); }
        }

        public static readonly BindableProperty SwipedCommandParameterProperty =
            GestureHandler.SwipedCommandParameterProperty;
        public object SwipedCommandParameter
        {
            get { return (object)GetValue(SwipedCommandParameterProperty); }
            set { SetValue(SwipedCommandParameterProperty, value); }
        }


        /// <summary>
        /// Rotating and Rotated share RotateEventArgs and follow the same forwarding pattern as the
        /// other pairs.
        /// </summary>
        public event EventHandler<RotateEventArgs> Rotating
        {
            add { GestureHandler.Rotating += value; OnPropertyChanged(); }
            remove { GestureHandler.Rotating -= value; OnPropertyChanged(); }
        }
        public static readonly BindableProperty RotatingCommandProperty =
            GestureHandler.RotatingCommandProperty;
        public ICommand RotatingCommand
        {
            get { return (ICommand)GetValue(RotatingCommandProperty); }
            set { SetValue(RotatingCommandProperty, value); }
        }

        public static readonly BindableProperty RotatingCommandParameterProperty =
            GestureHandler.RotatingCommandParameterProperty;
        public object RotatingCommandParameter
        {
            get { return (object)GetValue(RotatingCommandParameterProperty); }
            set { SetValue(RotatingCommandParameterProperty, value); }
        }


        public event EventHandler<RotateEventArgs> Rotated
        {
            // The notification raised here is named "Rotated". A listener that filters on event
            // names can tell it apart from "Rotating".
            add { GestureHandler.Rotated += value; OnPropertyChanged(); }
            remove { GestureHandler.Rotated -= value; OnPropertyChanged(); }
        }
        public static readonly BindableProperty RotatedCommandProperty =
            GestureHandler.RotatedCommandProperty;
        public ICommand RotatedCommand
        {
            get { return (ICommand)GetValue(RotatedCommandProperty); }
            set { SetValue(RotatedCommandProperty, value); }
        }

        public static readonly BindableProperty RotatedCommandParameterProperty =
            GestureHandler.RotatedCommandParameterProperty;
        public object RotatedCommandParameter
        {
            get { return (object)GetValue(RotatedCommandParameterProperty); }
            set { SetValue(RotatedCommandParameterProperty, value); }
        }


        /// <summary>
        /// MouseEntered, MouseMoved and MouseExited all use MouseEventArgs. One method with that
        /// signature can handle all three.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseEntered
        {
            add { GestureHandler.MouseEntered += value; OnPropertyChanged(); }
            remove { GestureHandler.MouseEntered -= value; OnPropertyChanged(); }
        }
        public static readonly BindableProperty MouseEnteredCommandProperty =
            GestureHandler.MouseEnteredCommandProperty;
        /// <summary>
        /// Like the other command properties, this only stores and returns a value on this Border.
        /// </summary>
        public ICommand MouseEnteredCommand
        {
            get { return (ICommand)GetValue(MouseEnteredCommandProperty); }
            set { SetValue(MouseEnteredCommandProperty, value); }
        }

        public static readonly BindableProperty MouseEnteredCommandParameterProperty =
            GestureHandler.MouseEnteredCommandParameterProperty;
        public object MouseEnteredCommandParameter
        {
            get { return (object)GetValue(MouseEnteredCommandParameterProperty); }
            set { SetValue(MouseEnteredCommandParameterProperty, value); }
        }


        public event EventHandler<MouseEventArgs> MouseMoved
        {
            // Every added delegate lives on the shared handler. Subscribing to the three mouse
            // events still creates only one GestureHandler.
            add { GestureHandler.MouseMoved += value; OnPropertyChanged(); }
            remove { GestureHandler.MouseMoved -= value; OnPropertyChanged(); }
        }
        public static readonly BindableProperty MouseMovedCommandProperty =
            GestureHandler.MouseMovedCommandProperty;
        public ICommand MouseMovedCommand
        {
            get { return (ICommand)GetValue(MouseMovedCommandProperty); }
            set { SetValue(MouseMovedCommandProperty, value); }
        }

        public static readonly BindableProperty MouseMovedCommandParameterProperty =
            GestureHandler.MouseMovedCommandParameterProperty;
        public object MouseMovedCommandParameter
        {
            get { return (object)GetValue(MouseMovedCommandParameterProperty); }
            set { SetValue(MouseMovedCommandParameterProperty, value); }
        }


        public event EventHandler<MouseEventArgs> MouseExited
        {
            // The pattern is the same as the other mouse events, but PropertyChanged carries
            // "MouseExited".
            add { GestureHandler.MouseExited += value; OnPropertyChanged(); }
            remove { GestureHandler.MouseExited -= value; OnPropertyChanged(); }
        }
        public static readonly BindableProperty MouseExitedCommandProperty =
            GestureHandler.MouseExitedCommandProperty;
        public ICommand MouseExitedCommand
        {
            get { return (ICommand)GetValue(MouseExitedCommandProperty); }
            set { SetValue(MouseExitedCommandProperty, value); }
        }

        public static readonly BindableProperty MouseExitedCommandParameterProperty =
            GestureHandler.MouseExitedCommandParameterProperty;
        public object MouseExitedCommandParameter
        {
            get { return (object)GetValue(MouseExitedCommandParameterProperty); }
            set { SetValue(MouseExitedCommandParameterProperty, value); }
        }


        /// <summary>
        /// ScrollWheelChanged is the only event with ScrollWheelEventArgs and is the last group of
        /// event, command and parameter.
        /// </summary>
        public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
        {
            add { GestureHandler.ScrollWheelChanged += value; OnPropertyChanged(); }
            remove { GestureHandler.ScrollWheelChanged -= value; OnPropertyChanged(); }
        }
        public static readonly BindableProperty ScrollWheelChangedCommandProperty =
            GestureHandler.ScrollWheelChangedCommandProperty;
        /// <summary>
        /// This property is keyed by the GestureHandler type's ScrollWheelChangedCommandProperty,
        /// so the value set on this Border is stored under that shared key.
        /// </summary>
        public ICommand ScrollWheelChangedCommand
        {
            get { return (ICommand)GetValue(ScrollWheelChangedCommandProperty); }
            set { SetValue(ScrollWheelChangedCommandProperty, value); }
        }

        public static readonly BindableProperty ScrollWheelChangedCommandParameterProperty =
            GestureHandler.ScrollWheelChangedCommandParameterProperty;
        /// <summary>
        /// This holds the value paired with ScrollWheelChangedCommand. Like every parameter
        /// property here, it accepts and returns any object, including null.
        /// </summary>
        public object ScrollWheelChangedCommandParameter
        {
            get { return (object)GetValue(ScrollWheelChangedCommandParameterProperty); }
            set { SetValue(ScrollWheelChangedCommandParameterProperty, value); }
        }

    }
};
