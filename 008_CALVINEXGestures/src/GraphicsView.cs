using System;

using Microsoft.Maui.Controls;

using MGraphicsView = Microsoft.Maui.Controls.GraphicsView;

namespace CALVINEX.Gestures
{
    /// <summary>
    /// Represents a gesture aware <see cref="MGraphicsView"/>.
    /// </summary>
    public class GraphicsView : MGraphicsView, IGestureAwareControl
    {
        /// <summary>
        /// Creates a new instance of <see cref="CALVINEX.Gestures.GraphicsView"/>.
        /// </summary>
        public GraphicsView()
        {
            // Static handlers shared by all instances, attached once per control. The Loaded and
            // Unloaded work for this control is done in LoadedHelper rather than here.
            Loaded += LoadedHelper.Element_Loaded;
            Unloaded += LoadedHelper.Element_Unloaded;
        }

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="DownCommand"/>.
        /// </summary>
        public static readonly BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="DownCommandParameter"/>.
        /// </summary>
        public static readonly BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="UpCommand"/>.
        /// </summary>
        public static readonly BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="UpCommandParameter"/>.
        /// </summary>
        public static readonly BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="TappingCommand"/>.
        /// </summary>
        public static readonly BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="TappingCommandParameter"/>.
        /// </summary>
        public static readonly BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="TappedCommand"/>.
        /// </summary>
        public static readonly BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="TappedCommandParameter"/>.
        /// </summary>
        public static readonly BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="DoubleTappedCommand"/>.
        /// </summary>
        public static readonly BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="DoubleTappedCommandParameter"/>.
        /// </summary>
        public static readonly BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="LongPressingCommand"/>.
        /// </summary>
        public static readonly BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="LongPressingCommandParameter"/>.
        /// </summary>
        public static readonly BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="LongPressedCommand"/>.
        /// </summary>
        public static readonly BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="LongPressedCommandParameter"/>.
        /// </summary>
        public static readonly BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="PinchingCommand"/>.
        /// </summary>
        public static readonly BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="PinchingCommandParameter"/>.
        /// </summary>
        public static readonly BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="PinchedCommand"/>.
        /// </summary>
        public static readonly BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="PinchedCommandParameter"/>.
        /// </summary>
        public static readonly BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="PanningCommand"/>.
        /// </summary>
        public static readonly BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="PanningCommandParameter"/>.
        /// </summary>
        public static readonly BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="PannedCommand"/>.
        /// </summary>
        public static readonly BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="PannedCommandParameter"/>.
        /// </summary>
        public static readonly BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="SwipedCommand"/>.
        /// </summary>
        public static readonly BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="SwipedCommandParameter"/>.
        /// </summary>
        public static readonly BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="RotatingCommand"/>.
        /// </summary>
        public static readonly BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="RotatingCommandParameter"/>.
        /// </summary>
        public static readonly BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="RotatedCommand"/>.
        /// </summary>
        public static readonly BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="RotatedCommandParameter"/>.
        /// </summary>
        public static readonly BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="MouseEnteredCommand"/>.
        /// </summary>
        public static readonly BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="MouseEnteredCommandParameter"/>.
        /// </summary>
        public static readonly BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="MouseMovedCommand"/>.
        /// </summary>
        public static readonly BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="MouseMovedCommandParameter"/>.
        /// </summary>
        public static readonly BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="MouseExitedCommand"/>.
        /// </summary>
        public static readonly BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="MouseExitedCommandParameter"/>.
        /// </summary>
        public static readonly BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="ScrollWheelChangedCommand"/>.
        /// </summary>
        public static readonly BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;

        /// <summary>
        /// <see cref="BindableProperty"/> for <see cref="ScrollWheelChangedCommandParameter"/>.
        /// </summary>
        public static readonly BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;

        /// <summary>
        /// Created on first access through GestureHandler and then reused, so every event accessor
        /// below shares one handler. It stays null until something subscribes to an event or reads
        /// the property.
        /// </summary>
        private GestureHandler gestureHandler;

        /// <summary>
        /// Get's the active gesture handler.
        /// </summary>
        public GestureHandler GestureHandler => gestureHandler ?? (gestureHandler = new GestureHandler(this));

        #region Down/Up event handler

        /// <summary>
        /// Occurs when the pointer is pressed.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Down
        {
            // Subscribers are stored on the GestureHandler, not on this control. Adding the first
            // handler to any gesture event therefore also creates the handler.
            add
            {
                GestureHandler.Down += value;

                // Raises PropertyChanged under the event's name after every subscribe, so code
                // that watches property changes can react when the set of listeners changes.
                OnPropertyChanged(nameof(Down));
            }
            // Removal goes to the same GestureHandler instance. Because the property creates the
            // handler on demand, removing before any add still creates it.
            remove
            {
                GestureHandler.Down -= value;

                // Raised on every remove, even when the delegate was never subscribed and nothing
                // changed.
                OnPropertyChanged(nameof(Down));
            }
        }

        /// <summary>
        /// Value of <see cref="DownCommandProperty"/> property.
        /// </summary>
        public System.Windows.Input.ICommand DownCommand
        {
            // Reads through GestureHandler.DownCommandProperty, which is the same object as
            // DownCommandProperty above. The value is stored on this control, so bindings set here
            // are seen by the handler through that property.
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.DownCommandProperty);
            set => SetValue(GestureHandler.DownCommandProperty, value);
        }

        /// <summary>
        /// Value of <see cref="DownCommandParameterProperty"/> property.
        /// </summary>
        public object DownCommandParameter
        {
            // The parameter is kept apart from the command and read through the shared
            // GestureHandler property, like the command itself.
            get => GetValue(GestureHandler.DownCommandParameterProperty);
            set => SetValue(GestureHandler.DownCommandParameterProperty, value);
        }

        /// <summary>
        /// Occurs when a gesture's recognition state changes to Up.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Up
        {
            // Up uses the same forwarding pattern as Down. Handlers live on GestureHandler and a
            // change notification is raised after each add.
            add
            {
                GestureHandler.Up += value;

                OnPropertyChanged(nameof(Up));
            }
            remove
            {
                // Removing through GestureHandler keeps add and remove on the same handler
                // instance.
                GestureHandler.Up -= value;

                OnPropertyChanged(nameof(Up));
            }
        }

        /// <summary>
        /// Value of <see cref="UpCommandProperty"/> property.
        /// </summary>
        public System.Windows.Input.ICommand UpCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.UpCommandProperty);
            set => SetValue(GestureHandler.UpCommandProperty, value);
        }

        /// <summary>
        /// Value of <see cref="UpCommandParameterProperty"/> property.
        /// </summary>
        public object UpCommandParameter
        {
            get => GetValue(GestureHandler.UpCommandParameterProperty);
            set => SetValue(GestureHandler.UpCommandParameterProperty, value);
        }

        #endregion Down/Up event handler

        #region Tap event handler

        /// <summary>
        /// Occurs when a gesture's recognition state changes to Tapping.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapping
        {
            add
            {
                // Tapping, Tapped and DoubleTapped all take TapEventArgs but are separate events
                // on the handler. A delegate added to one is not called for the others.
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
        /// Value of <see cref="TappingCommandProperty"/> property.
        /// </summary>
        public System.Windows.Input.ICommand TappingCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.TappingCommandProperty);
            set => SetValue(GestureHandler.TappingCommandProperty, value);
        }

        /// <summary>
        /// Value of <see cref="TappingCommandParameterProperty"/> property.
        /// </summary>
        public object TappingCommandParameter
        {
            get => GetValue(GestureHandler.TappingCommandParameterProperty);
            set => SetValue(GestureHandler.TappingCommandParameterProperty, value);
        }

        /// <summary>
        /// Occurs when a gesture's recognition state changes to Tapped.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapped
        {
            add
            {
                GestureHandler.Tapped += value;

                // Each event raises its own name, so a watcher sees which gesture's subscribers
                // changed.
                OnPropertyChanged(nameof(Tapped));
            }
            remove
            {
                GestureHandler.Tapped -= value;

                OnPropertyChanged(nameof(Tapped));
            }
        }

        /// <summary>
        /// Value of <see cref="TappedCommandProperty"/> property.
        /// </summary>
        public System.Windows.Input.ICommand TappedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.TappedCommandProperty);
            set => SetValue(GestureHandler.TappedCommandProperty, value);
        }

        /// <summary>
        /// Value of <see cref="TappedCommandParameterProperty"/> property.
        /// </summary>
        public object TappedCommandParameter
        {
            get => GetValue(GestureHandler.TappedCommandParameterProperty);
            set => SetValue(GestureHandler.TappedCommandParameterProperty, value);
        }

        /// <summary>
        /// Occurs when a gesture's recognition state changes to DoubleTapped.
        /// </summary>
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

        /// <summary>
        /// Value of <see cref="DoubleTappedCommandProperty"/> property.
        /// </summary>
        public System.Windows.Input.ICommand DoubleTappedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.DoubleTappedCommandProperty);
            set => SetValue(GestureHandler.DoubleTappedCommandProperty, value);
        }

        /// <summary>
        /// Value of <see cref="DoubleTappedCommandParameterProperty"/> property.
        /// </summary>
        public object DoubleTappedCommandParameter
        {
            get => GetValue(GestureHandler.DoubleTappedCommandParameterProperty);
            set => SetValue(GestureHandler.DoubleTappedCommandParameterProperty, value);
        }

        #endregion Tap event handler

        #region LongPress event handler

        /// <summary>
        /// Occurs when a gesture's recognition state changes to LongPressing.
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressing
        {
            add
            {
                // LongPressing and LongPressed are forwarded separately. Subscribing to one has no
                // effect on the other.
                GestureHandler.LongPressing += value;

                OnPropertyChanged(nameof(LongPressing));
            }
            remove
            {
                GestureHandler.LongPressing -= value;

                OnPropertyChanged(nameof(LongPressing));
            }
        }

        /// <summary>
        /// Value of <see cref="LongPressingCommandProperty"/> property.
        /// </summary>
        public System.Windows.Input.ICommand LongPressingCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.LongPressingCommandProperty);
            set => SetValue(GestureHandler.LongPressingCommandProperty, value);
        }

        /// <summary>
        /// Value of <see cref="LongPressingCommandParameterProperty"/> property.
        /// </summary>
        public object LongPressingCommandParameter
        {
            get => GetValue(GestureHandler.LongPressingCommandParameterProperty);
            set => SetValue(GestureHandler.LongPressingCommandParameterProperty, value);
        }

        /// <summary>
        /// Occurs when a gesture's recognition state changes to LongPressed.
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

        /// <summary>
        /// Value of <see cref="LongPressedCommandProperty"/> property.
        /// </summary>
        public System.Windows.Input.ICommand LongPressedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.LongPressedCommandProperty);
            set => SetValue(GestureHandler.LongPressedCommandProperty, value);
        }

        /// <summary>
        /// Value of <see cref="LongPressedCommandParameterProperty"/> property.
        /// </summary>
        public object LongPressedCommandParameter
        {
            get => GetValue(GestureHandler.LongPressedCommandParameterProperty);
            set => SetValue(GestureHandler.LongPressedCommandParameterProperty, value);
        }

        #endregion LongPress event handler

        #region Pinch event handler

        /// <summary>
        /// Occurs when a gesture's recognition state changes to Pinching.
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinching
        {
            add
            {
                // Pinching and Pinched share PinchEventArgs. Only the event name passed to
                // OnPropertyChanged tells them apart.
                GestureHandler.Pinching += value;

                OnPropertyChanged(nameof(Pinching));
            }
            remove
            {
                GestureHandler.Pinching -= value;

                OnPropertyChanged(nameof(Pinching));
            }
        }

        /// <summary>
        /// Value of <see cref="PinchingCommandProperty"/> property.
        /// </summary>
        public System.Windows.Input.ICommand PinchingCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.PinchingCommandProperty);
            set => SetValue(GestureHandler.PinchingCommandProperty, value);
        }

        /// <summary>
        /// Value of <see cref="PinchingCommandParameterProperty"/> property.
        /// </summary>
        public object PinchingCommandParameter
        {
            get => GetValue(GestureHandler.PinchingCommandParameterProperty);
            set => SetValue(GestureHandler.PinchingCommandParameterProperty, value);
        }

        /// <summary>
        /// Occurs when a gesture's recognition state changes to Pinched.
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

        /// <summary>
        /// Value of <see cref="PinchedCommandProperty"/> property.
        /// </summary>
        public System.Windows.Input.ICommand PinchedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.PinchedCommandProperty);
            set => SetValue(GestureHandler.PinchedCommandProperty, value);
        }

        /// <summary>
        /// Value of <see cref="PinchedCommandParameterProperty"/> property.
        /// </summary>
        public object PinchedCommandParameter
        {
            get => GetValue(GestureHandler.PinchedCommandParameterProperty);
            set => SetValue(GestureHandler.PinchedCommandParameterProperty, value);
        }

        #endregion Pinch event handler

        #region Pan event handler

        /// <summary>
        /// Occurs when a gesture's recognition state changes to Panning.
        /// </summary>
        public event EventHandler<PanEventArgs> Panning
        {
            add
            {
                // Panning and Panned follow the same ongoing and finished pairing as the pinch
                // events.
                GestureHandler.Panning += value;

                OnPropertyChanged(nameof(Panning));
            }
            remove
            {
                GestureHandler.Panning -= value;

                OnPropertyChanged(nameof(Panning));
            }
        }

        /// <summary>
        /// Value of <see cref="PanningCommandProperty"/> property.
        /// </summary>
        public System.Windows.Input.ICommand PanningCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.PanningCommandProperty);
            set => SetValue(GestureHandler.PanningCommandProperty, value);
        }

        /// <summary>
        /// Value of <see cref="PanningCommandParameterProperty"/> property.
        /// </summary>
        public object PanningCommandParameter
        {
            get => GetValue(GestureHandler.PanningCommandParameterProperty);
            set => SetValue(GestureHandler.PanningCommandParameterProperty, value);
        }

        /// <summary>
        /// Occurs when a gesture's recognition state changes to Panned.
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

        /// <summary>
        /// Value of <see cref="PannedCommandProperty"/> property.
        /// </summary>
        public System.Windows.Input.ICommand PannedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.PannedCommandProperty);
            set => SetValue(GestureHandler.PannedCommandProperty, value);
        }

        /// <summary>
        /// Value of <see cref="PannedCommandParameterProperty"/> property.
        /// </summary>
        public object PannedCommandParameter
        {
            get => GetValue(GestureHandler.PannedCommandParameterProperty);
            set => SetValue(GestureHandler.PannedCommandParameterProperty, value);
        }

        #endregion Pan event handler

        #region Swipe event handler

        /// <summary>
        /// Occurs when a gesture's recognition state changes to Swiped.
        /// </summary>
        public event EventHandler<SwipeEventArgs> Swiped
        {
            add
            {
                // Swiped has a single event and no ongoing counterpart in this control.
                GestureHandler.Swiped += value;

                OnPropertyChanged(nameof(Swiped));
            }
            remove
            {
                GestureHandler.Swiped -= value;

                OnPropertyChanged(nameof(Swiped));
            }
        }

        /// <summary>
        /// Value of <see cref="SwipedCommandProperty"/> property.
        /// </summary>
        public System.Windows.Input.ICommand SwipedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.SwipedCommandProperty);
            set => SetValue(GestureHandler.SwipedCommandProperty, value);
        }

        /// <summary>
        /// Value of <see cref="SwipedCommandParameterProperty"/> property.
        /// </summary>
        public object SwipedCommandParameter
        {
            get => GetValue(GestureHandler.SwipedCommandParameterProperty);
            set => SetValue(GestureHandler.SwipedCommandParameterProperty, value);
        }

        #endregion Swipe event handler

        #region Rotate event handler

        /// <summary>
        /// Occurs when a gesture's recognition state changes to Rotating.
        /// </summary>
        public event EventHandler<RotateEventArgs> Rotating
        {
            add
            {
                // Rotating and Rotated are forwarded to separate handler events, like the other
                // gesture pairs.
                GestureHandler.Rotating += value;

                OnPropertyChanged(nameof(Rotating));
            }
            remove
            {
                GestureHandler.Rotating -= value;

                OnPropertyChanged(nameof(Rotating));
            }
        }

        /// <summary>
        /// Value of <see cref="RotatingCommandProperty"/> property.
        /// </summary>
        public System.Windows.Input.ICommand RotatingCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.RotatingCommandProperty);
            set => SetValue(GestureHandler.RotatingCommandProperty, value);
        }

        /// <summary>
        /// Value of <see cref="RotatingCommandParameterProperty"/> property.
        /// </summary>
        public object RotatingCommandParameter
        {
            get => GetValue(GestureHandler.RotatingCommandParameterProperty);
            set => SetValue(GestureHandler.RotatingCommandParameterProperty, value);
        }

        /// <summary>
        /// Occurs when a gesture's recognition state changes to Rotated.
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

        /// <summary>
        /// Value of <see cref="RotatedCommandProperty"/> property.
        /// </summary>
        public System.Windows.Input.ICommand RotatedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.RotatedCommandProperty);
            set => SetValue(GestureHandler.RotatedCommandProperty, value);
        }

        /// <summary>
        /// Value of <see cref="RotatedCommandParameterProperty"/> property.
        /// </summary>
        public object RotatedCommandParameter
        {
            get => GetValue(GestureHandler.RotatedCommandParameterProperty);
            set => SetValue(GestureHandler.RotatedCommandParameterProperty, value);
        }

        #endregion Rotate event handler

        #region MouseEntered event handler

        /// <summary>
        /// Occurs when a mouse has entered a control boundary.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseEntered
        {
            add
            {
                // The mouse events use MouseEventArgs and go through the same GestureHandler as
                // the touch gestures.
                GestureHandler.MouseEntered += value;

                OnPropertyChanged(nameof(MouseEntered));
            }
            remove
            {
                GestureHandler.MouseEntered -= value;

                OnPropertyChanged(nameof(MouseEntered));
            }
        }

        /// <summary>
        /// Value of <see cref="MouseEnteredCommandProperty"/> property.
        /// </summary>
        public System.Windows.Input.ICommand MouseEnteredCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.MouseEnteredCommandProperty);
            set => SetValue(GestureHandler.MouseEnteredCommandProperty, value);
        }

        /// <summary>
        /// Value of <see cref="MouseEnteredCommandParameterProperty"/> property.
        /// </summary>
        public object MouseEnteredCommandParameter
        {
            get => GetValue(GestureHandler.MouseEnteredCommandParameterProperty);
            set => SetValue(GestureHandler.MouseEnteredCommandParameterProperty, value);
        }

        #endregion MouseEntered event handler

        #region MouseMoved event handler

        /// <summary>
        /// Occurs when a mouse moved.
        /// </summary>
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

        /// <summary>
        /// Value of <see cref="MouseMovedCommandProperty"/> property.
        /// </summary>
        public System.Windows.Input.ICommand MouseMovedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.MouseMovedCommandProperty);
            set => SetValue(GestureHandler.MouseMovedCommandProperty, value);
        }

        /// <summary>
        /// Value of <see cref="MouseMovedCommandParameterProperty"/> property.
        /// </summary>
        public object MouseMovedCommandParameter
        {
            get => GetValue(GestureHandler.MouseMovedCommandParameterProperty);
            set => SetValue(GestureHandler.MouseMovedCommandParameterProperty, value);
        }

        #endregion MouseMoved event handler

        #region MouseExited event handler

        /// <summary>
        /// Occurs when a mouse has exited a control boundary.
        /// </summary>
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

        /// <summary>
        /// Value of <see cref="MouseExitedCommandProperty"/> property.
        /// </summary>
        public System.Windows.Input.ICommand MouseExitedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.MouseExitedCommandProperty);
            set => SetValue(GestureHandler.MouseExitedCommandProperty, value);
        }

        /// <summary>
        /// Value of <see cref="MouseExitedCommandParameterProperty"/> property.
        /// </summary>
        public object MouseExitedCommandParameter
        {
            get => GetValue(GestureHandler.MouseExitedCommandParameterProperty);
            set => SetValue(GestureHandler.MouseExitedCommandParameterProperty, value);
        }

        #endregion MouseExited event handler

        #region ScrollWheelChanged event handler

        /// <summary>
        /// Occurs when the mouse wheel moved.
        /// </summary>
        public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
        {
            add
            {
                // ScrollWheelChanged is forwarded and notified like the gesture events, with
                // ScrollWheelEventArgs.
                GestureHandler.ScrollWheelChanged += value;

                OnPropertyChanged(nameof(ScrollWheelChanged));
            }
            remove
            {
                GestureHandler.ScrollWheelChanged -= value;

                OnPropertyChanged(nameof(ScrollWheelChanged));
            }
        }

        /// <summary>
        /// Value of <see cref="ScrollWheelChangedCommandProperty"/> property.
        /// </summary>
        public System.Windows.Input.ICommand ScrollWheelChangedCommand
        {
            // Like every command property here, this uses the GestureHandler's BindableProperty
            // instead of the static field on this class. Both refer to the same property, so
            // either can be used in bindings.
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.ScrollWheelChangedCommandProperty);
            set => SetValue(GestureHandler.ScrollWheelChangedCommandProperty, value);
        }

        /// <summary>
        /// Value of <see cref="ScrollWheelChangedCommandParameterProperty"/> property.
        /// </summary>
        public object ScrollWheelChangedCommandParameter
        {
            get => GetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty);
            set => SetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty, value);
        }

        #endregion ScrollWheelChanged event handler
    }
}
