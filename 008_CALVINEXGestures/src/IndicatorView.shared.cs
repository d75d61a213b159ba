using Microsoft.Maui.Controls;
using System;
using System.Windows.Input;

namespace CALVINEX.Gestures
{
    /// <summary>
    /// Represents an IndicatorView which raises gesture events and commands.
    /// </summary>
    public class IndicatorView : Microsoft.Maui.Controls.IndicatorView, IGestureAwareControl
    {
        /// <summary>
        /// Creates a new instance of <see cref="IndicatorView"/>.
        /// </summary>
        public IndicatorView() : base()
        {
            // These are hooked in the constructor so that every instance, including one created
            // from XAML, reports Loaded and Unloaded to LoadedHelper before any gesture
            // subscription exists. The handlers are shared static methods, not per-instance
            // lambdas, so the same delegate reaches LoadedHelper for every control.
            Loaded += LoadedHelper.Element_Loaded;
            // This must stay paired with the Loaded subscription above, so whatever LoadedHelper
            // does on load has a matching unload path for this control.
            Unloaded += LoadedHelper.Element_Unloaded;
        }

        private GestureHandler gestureHandler;
        /// <summary>
        /// Gets the gestures
        /// </summary>
        public GestureHandler GestureHandler
        {
            // The handler is created on first access, not in the constructor, and receives this
            // control as its owner. A control that never has a gesture event subscribed never
            // builds a GestureHandler. Every event accessor below goes through this property, so
            // the first add or remove of any gesture event creates the handler. Later accesses
            // return the same instance, so all events share one handler.
            get => gestureHandler ?? (gestureHandler = new GestureHandler(this));
        }

        #region Down, Up

        /// <summary>
        /// Occurs when the user touches the mouse, or pen (down).
        /// </summary>
        public event EventHandler<DownUpEventArgs> Down
        {
            add
            {
                // The handler is subscribed first and the notification is raised afterwards. A
                // listener reacting to the change then sees the subscription already in place.
                // Reversing the two lines would report a change that has not happened yet.
                this.GestureHandler.Down += value;
                // The notification carries the event's name rather than a property's name.
                // Listeners can use it to learn that the set of Down subscribers changed. It is
                // raised on every add, even when the same delegate is added twice or the value is
                // null.
                OnPropertyChanged(nameof(Down));
            }
            remove
            {
                // Removal also goes through the GestureHandler property. If nothing was subscribed
                // before, this call still creates the handler.
                this.GestureHandler.Down -= value;
                // Raised after every removal, even when the delegate was not subscribed. Listeners
                // therefore cannot assume the subscriber count actually dropped.
                OnPropertyChanged(nameof(Down));
            }
        }

        /// <summary>
        /// Gets or sets the System.Windows.Input.ICommand to execute when the IElement receives an input that qualifies as a press.
        /// </summary>
        public System.Windows.Input.ICommand DownCommand
        {
            // Here GestureHandler names the type, not the property above, because
            // DownCommandProperty is a static member. Reading or writing a command therefore does
            // not create the handler instance. The value is stored in this control's own bindable
            // storage, so XAML bindings set here are visible to anything reading the same shared
            // BindableProperty on this control.
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.DownCommandProperty);
            set => SetValue(GestureHandler.DownCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the parameter to pass to the <see cref="DownCommand"/> property.
        /// </summary>
        public object DownCommandParameter
        {
            // The parameter is stored separately from the command. It may stay null, and it is
            // read independently of whether DownCommand is set.
            get => GetValue(GestureHandler.DownCommandParameterProperty);
            set => SetValue(GestureHandler.DownCommandParameterProperty, value);
        }

        /// <summary>
        /// Occurs when the user releases the mouse, or pen (up).
        /// </summary>
        public event EventHandler<DownUpEventArgs> Up
        {
            add
            {
                // Same order as Down: subscribe on the handler, then notify with the event name.
                this.GestureHandler.Up += value;
                OnPropertyChanged(nameof(Up));
            }
            remove
            {
                // Removing an Up handler leaves any Down subscription untouched. Each event is
                // forwarded to its own handler event.
                this.GestureHandler.Up -= value;
                OnPropertyChanged(nameof(Up));
            }
        }

        /// <summary>
        /// Gets or sets the System.Windows.Input.ICommand to execute when the IElement receives an input that qualifies as a release.
        /// </summary>
        public System.Windows.Input.ICommand UpCommand
        {
            // Static lookup on the GestureHandler type, so the getter works before any handler
            // instance exists and returns null until a command is assigned.
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.UpCommandProperty);
            set => SetValue(GestureHandler.UpCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the parameter to pass to the <see cref="UpCommand"/> property.
        /// </summary>
        public object UpCommandParameter
        {
            get => GetValue(GestureHandler.UpCommandParameterProperty);
            set => SetValue(GestureHandler.UpCommandParameterProperty, value);
        }
        #endregion

        #region Tapping, Tapped, DoubleTapped

        /// <summary>
        /// Occurs when the control is tapped or clicked.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapping
        {
            add
            {
                // Tapping and Tapped are separate handler events. Subscribing to one does not
                // subscribe to the other, although both share the lazily created handler.
                this.GestureHandler.Tapping += value;
                // Notified after the handler subscription, as with the other gesture events.
                OnPropertyChanged(nameof(Tapping));
            }
            remove
            {
                this.GestureHandler.Tapping -= value;
                OnPropertyChanged(nameof(Tapping));
            }
        }

        /// <summary>
        /// Gets or sets the System.Windows.Input.ICommand to execute when the IElement receives an input that qualifies as a tap.
        /// </summary>
        public System.Windows.Input.ICommand TappingCommand
        {
            // The stored value is cast to ICommand. Anything bound here must be an ICommand or
            // null, or the getter throws an InvalidCastException.
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.TappingCommandProperty);
            set => SetValue(GestureHandler.TappingCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the parameter to pass to the <see cref="TappingCommand"/> property.
        /// </summary>
        public object TappingCommandParameter
        {
            get => GetValue(GestureHandler.TappingCommandParameterProperty);
            set => SetValue(GestureHandler.TappingCommandParameterProperty, value);
        }
        /// <summary>
        /// Occurs when the control is tapped.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapped
        {
            add
            {
                // Forwarded to the handler's Tapped event. The notification below uses the name
                // Tapped, not Tapping, so listeners can tell the two apart.
                this.GestureHandler.Tapped += value;
                OnPropertyChanged(nameof(Tapped));
            }
            remove
            {
                this.GestureHandler.Tapped -= value;
                OnPropertyChanged(nameof(Tapped));
            }
        }

        /// <summary>
        /// Gets or sets the System.Windows.Input.ICommand to execute when the IElement receives an input that qualifies as a tap.
        /// </summary>
        public System.Windows.Input.ICommand TappedCommand
        {
            // Shares the same static-property pattern. Setting TappedCommand does not affect
            // TappingCommand, even though their summaries read alike.
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.TappedCommandProperty);
            set => SetValue(GestureHandler.TappedCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the parameter to pass to the <see cref="TappedCommand"/> property.
        /// </summary>
        public object TappedCommandParameter
        {
            get => GetValue(GestureHandler.TappedCommandParameterProperty);
            set => SetValue(GestureHandler.TappedCommandParameterProperty, value);
        }

        /// <summary>
        /// Occurs when the control is double tapped.
        /// </summary>
        public event EventHandler<TapEventArgs> DoubleTapped
        {
            add
            {
                // The DoubleTapped subscription is independent of Tapped, and this code does not
                // suppress one for the other.
                this.GestureHandler.DoubleTapped += value;
                OnPropertyChanged(nameof(DoubleTapped));
            }
            remove
            {
                this.GestureHandler.DoubleTapped -= value;
                OnPropertyChanged(nameof(DoubleTapped));
            }
        }

        /// <summary>
        /// Gets or sets the System.Windows.Input.ICommand to execute when the IElement receives an input that qualifies as a double tap.
        /// </summary>
        public System.Windows.Input.ICommand DoubleTappedCommand
        {
            // The cast requires an ICommand or null in the stored value.
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.DoubleTappedCommandProperty);
            set => SetValue(GestureHandler.DoubleTappedCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the parameter to pass to the <see cref="DoubleTappedCommand"/> property.
        /// </summary>
        public object DoubleTappedCommandParameter
        {
            get => GetValue(GestureHandler.DoubleTappedCommandParameterProperty);
            set => SetValue(GestureHandler.DoubleTappedCommandParameterProperty, value);
        }
        #endregion

        #region LongPressing, LongPressed
        /// <summary>
        /// Occurs when long press interaction.
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressing
        {
            add
            {
                // LongPressing and LongPressed forward to distinct handler events, each with its
                // own command and parameter pair below.
                this.GestureHandler.LongPressing += value;
                OnPropertyChanged(nameof(LongPressing));
            }

            remove
            {
                this.GestureHandler.LongPressing -= value;
                OnPropertyChanged(nameof(LongPressing));
            }
        }

        /// <summary>
        /// Gets or sets the System.Windows.Input.ICommand to execute when the IElement receives an input that qualifies as a long press.
        /// </summary>
        public System.Windows.Input.ICommand LongPressingCommand
        {
            // Resolved through the static BindableProperty, so assigning it from XAML before the
            // control loads does not create the handler.
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.LongPressingCommandProperty);
            set => SetValue(GestureHandler.LongPressingCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the parameter to pass to the <see cref="LongPressingCommand"/> property.
        /// </summary>
        public object LongPressingCommandParameter
        {
            get => GetValue(GestureHandler.LongPressingCommandParameterProperty);
            set => SetValue(GestureHandler.LongPressingCommandParameterProperty, value);
        }

        /// <summary>
        /// Occurs when long press interaction.
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressed
        {
            add
            {
                // Same add-then-notify order as the other accessors.
                this.GestureHandler.LongPressed += value;
                OnPropertyChanged(nameof(LongPressed));
            }

            remove
            {
                this.GestureHandler.LongPressed -= value;
                OnPropertyChanged(nameof(LongPressed));
            }
        }

        /// <summary>
        /// Gets or sets the System.Windows.Input.ICommand to execute when the IElement receives an input that qualifies as a long press.
        /// </summary>
        public System.Windows.Input.ICommand LongPressedCommand
        {
            // The same cast rule as the other command getters applies.
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.LongPressedCommandProperty);
            set => SetValue(GestureHandler.LongPressedCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the parameter to pass to the <see cref="LongPressedCommand"/> property.
        /// </summary>
        public object LongPressedCommandParameter
        {
            get => GetValue(GestureHandler.LongPressedCommandParameterProperty);
            set => SetValue(GestureHandler.LongPressedCommandParameterProperty, value);
        }
        #endregion

        #region Pinching, Pinched
        /// <summary>
        /// Occurs when pinching(performed repeatedly).
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinching
        {
            add
            {
                // Pinching is forwarded to the handler's Pinching event, so one subscription here
                // receives every Pinching notification the handler raises.
                this.GestureHandler.Pinching += value;
                OnPropertyChanged(nameof(Pinching));
            }
            remove
            {
                this.GestureHandler.Pinching -= value;
                OnPropertyChanged(nameof(Pinching));
            }
        }

        /// <summary>
        /// Gets or sets the System.Windows.Input.ICommand to execute when the IElement receives an input that qualifies as a pinching.
        /// </summary>
        public System.Windows.Input.ICommand PinchingCommand
        {
            // The command and its parameter are stored separately. A null parameter is passed as
            // stored.
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.PinchingCommandProperty);
            set => SetValue(GestureHandler.PinchingCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the parameter to pass to the <see cref="PinchingCommand"/> property.
        /// </summary>
        public object PinchingCommandParameter
        {
            get => GetValue(GestureHandler.PinchingCommandParameterProperty);
            set => SetValue(GestureHandler.PinchingCommandParameterProperty, value);
        }


        /// <summary>
        /// Occurs when pinching interaction is finished.
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinched
        {
            add
            {
                // Pinched is a separate subscription from Pinching. Subscribing only here does not
                // register a Pinching listener.
                this.GestureHandler.Pinched += value;
                OnPropertyChanged(nameof(Pinched));
            }
            remove
            {
                this.GestureHandler.Pinched -= value;
                OnPropertyChanged(nameof(Pinched));
            }
        }

        /// <summary>
        /// Gets or sets the System.Windows.Input.ICommand to execute when the IElement receives an input that qualifies as a pinching.
        /// </summary>
        public System.Windows.Input.ICommand PinchedCommand
        {
            // Static bindable property shared with GestureHandler and with the public field of the
            // same name at the bottom of this class.
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.PinchedCommandProperty);
            set => SetValue(GestureHandler.PinchedCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the parameter to pass to the <see cref="PinchedCommand"/> property.
        /// </summary>
        public object PinchedCommandParameter
        {
            get => GetValue(GestureHandler.PinchedCommandParameterProperty);
            set => SetValue(GestureHandler.PinchedCommandParameterProperty, value);
        }
        #endregion

        #region Panning, Panned

        /// <summary>
        /// Occurs when panning(performed repeatedly).
        /// </summary>
        public event EventHandler<PanEventArgs> Panning
        {
            add
            {
                // Panning forwards like the other repeated gestures, and every add is followed by
                // a notification.
                this.GestureHandler.Panning += value;
                OnPropertyChanged(nameof(Panning));
            }
            remove
            {
                this.GestureHandler.Panning -= value;
                OnPropertyChanged(nameof(Panning));
            }
        }

        /// <summary>
        /// Gets or sets the System.Windows.Input.ICommand to execute when the IElement receives an input that qualifies as a panning.
        /// </summary>
        public System.Windows.Input.ICommand PanningCommand
        {
            // Getter and setter use the same static property, so a value set through SetValue with
            // PanningCommandProperty is read back here.
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.PanningCommandProperty);
            set => SetValue(GestureHandler.PanningCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the parameter to pass to the <see cref="PanningCommand"/> property.
        /// </summary>
        public object PanningCommandParameter
        {
            get => GetValue(GestureHandler.PanningCommandParameterProperty);
            set => SetValue(GestureHandler.PanningCommandParameterProperty, value);
        }

        /// <summary>
        /// Occurs when panning interaction is finished.
        /// </summary>
        public event EventHandler<PanEventArgs> Panned
        {
            add
            {
                // Panned is independent of Panning. Removing one leaves the other subscribed.
                this.GestureHandler.Panned += value;
                OnPropertyChanged(nameof(Panned));
            }
            remove
            {
                this.GestureHandler.Panned -= value;
                OnPropertyChanged(nameof(Panned));
            }
        }

        /// <summary>
        /// Gets or sets the System.Windows.Input.ICommand to execute when the IElement receives an input that qualifies as a panning.
        /// </summary>
        public System.Windows.Input.ICommand PannedCommand
        {
            // The cast requires an ICommand or null in the stored value.
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.PannedCommandProperty);
            set => SetValue(GestureHandler.PannedCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the parameter to pass to the <see cref="PannedCommand"/> property.
        /// </summary>
        public object PannedCommandParameter
        {
            get => GetValue(GestureHandler.PannedCommandParameterProperty);
            set => SetValue(GestureHandler.PannedCommandParameterProperty, value);
        }
        #endregion

        #region Swiped
        /// <summary>
        /// Occurs when swipe interaction is detected.
        /// </summary>
        public event EventHandler<SwipeEventArgs> Swiped
        {
            add
            {
                // Swiped has no in-progress counterpart here. This is its only event accessor
                // pair.
                this.GestureHandler.Swiped += value;
                OnPropertyChanged(nameof(Swiped));
            }
            remove
            {
                this.GestureHandler.Swiped -= value;
                OnPropertyChanged(nameof(Swiped));
            }
        }

        /// <summary>
        /// Gets or sets the System.Windows.Input.ICommand to execute when the IElement receives an input that qualifies as a swipeing.
        /// </summary>
        public System.Windows.Input.ICommand SwipedCommand
        {
            // Stored under the shared static property, like the other commands.
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.SwipedCommandProperty);
            set => SetValue(GestureHandler.SwipedCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the parameter to pass to the <see cref="SwipedCommand"/> property.
        /// </summary>
        public object SwipedCommandParameter
        {
            get => GetValue(GestureHandler.SwipedCommandParameterProperty);
            set => SetValue(GestureHandler.SwipedCommandParameterProperty, value);
        }
        #endregion

        #region Rotating, Rotated

        /// <summary>
        /// Occurs when rotating(performed repeatedly).
        /// </summary>
        public event EventHandler<RotateEventArgs> Rotating
        {
            add
            {
                // Rotating is forwarded to the handler's event of the same name, and the
                // notification carries that name.
                this.GestureHandler.Rotating += value;
                OnPropertyChanged(nameof(Rotating));
            }
            remove
            {
                this.GestureHandler.Rotating -= value;
                OnPropertyChanged(nameof(Rotating));
            }
        }

        /// <summary>
        /// Gets or sets the System.Windows.Input.ICommand to execute when the IElement receives an input that qualifies as a rotating.
        /// </summary>
        public System.Windows.Input.ICommand RotatingCommand
        {
            // Reading this before any assignment returns the bindable property's default.
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.RotatingCommandProperty);
            set => SetValue(GestureHandler.RotatingCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the parameter to pass to the <see cref="RotatingCommand"/> property.
        /// </summary>
        public object RotatingCommandParameter
        {
            get => GetValue(GestureHandler.RotatingCommandParameterProperty);
            set => SetValue(GestureHandler.RotatingCommandParameterProperty, value);
        }

        /// <summary>
        /// Occurs when rotating interaction is finished.
        /// </summary>
        public event EventHandler<RotateEventArgs> Rotated
        {
            add
            {
                // Rotated is subscribed separately from Rotating.
                this.GestureHandler.Rotated += value;
                OnPropertyChanged(nameof(Rotated));
            }
            remove
            {
                this.GestureHandler.Rotated -= value;
                OnPropertyChanged(nameof(Rotated));
            }
        }

        /// <summary>
        /// Gets or sets the System.Windows.Input.ICommand to execute when the IElement receives an input that qualifies as a rotating.
        /// </summary>
        public System.Windows.Input.ICommand RotatedCommand
        {
            // The cast requires an ICommand or null in the stored value.
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.RotatedCommandProperty);
            set => SetValue(GestureHandler.RotatedCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the parameter to pass to the <see cref="RotatedCommand"/> property.
        /// </summary>
        public object RotatedCommandParameter
        {
            get => GetValue(GestureHandler.RotatedCommandParameterProperty);
            set => SetValue(GestureHandler.RotatedCommandParameterProperty, value);
        }
        #endregion

        #region MouseEntered, MouseMoved, MouseExited
        /// <summary>
        /// Occurs when the mouse moves into the UIElement.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseEntered
        {
            add
            {
                // The three pointer events below each forward to their own handler event, not to a
                // single combined one.
                this.GestureHandler.MouseEntered += value;
                OnPropertyChanged(nameof(MouseEntered));
            }
            remove
            {
                this.GestureHandler.MouseEntered -= value;
                OnPropertyChanged(nameof(MouseEntered));
            }
        }

        /// <summary>
        /// Gets or sets the System.Windows.Input.ICommand to execute when the IElement receives an input that qualifies as a pointer has entered the detection area of a IElement.
        /// </summary>
        public System.Windows.Input.ICommand MouseEnteredCommand
        {
            // Stored under the shared MouseEnteredCommandProperty, so the value can also be set
            // through that static field.
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.MouseEnteredCommandProperty);
            set => SetValue(GestureHandler.MouseEnteredCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the parameter to pass to the <see cref="MouseEnteredCommand"/> property.
        /// </summary>
        public object MouseEnteredCommandParameter
        {
            get => GetValue(GestureHandler.MouseEnteredCommandParameterProperty);
            set => SetValue(GestureHandler.MouseEnteredCommandParameterProperty, value);
        }


        /// <summary>
        /// Occurs when the mouse moved.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseMoved
        {
            add
            {
                // MouseMoved follows the same add-then-notify order.
                this.GestureHandler.MouseMoved += value;
                OnPropertyChanged(nameof(MouseMoved));
            }
            remove
            {
                this.GestureHandler.MouseMoved -= value;
                OnPropertyChanged(nameof(MouseMoved));
            }
        }

        /// <summary>
        /// Gets or sets the System.Windows.Input.ICommand to execute when the IElement receives an input that qualifies as a pointer has entered the detection area of a IElement.
        /// </summary>
        public System.Windows.Input.ICommand MouseMovedCommand
        {
            // Bound to MouseMovedCommandProperty, separate from the Entered and Exited commands
            // despite the shared summary text.
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.MouseMovedCommandProperty);
            set => SetValue(GestureHandler.MouseMovedCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the parameter to pass to the <see cref="MouseMovedCommand"/> property.
        /// </summary>
        public object MouseMovedCommandParameter
        {
            get => GetValue(GestureHandler.MouseMovedCommandParameterProperty);
            set => SetValue(GestureHandler.MouseMovedCommandParameterProperty, value);
        }

        /// <summary>
        /// Occurs when the mouse exits the IElement.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseExited
        {
            add
            {
                // MouseExited is independent of MouseEntered. Subscribing only one of them is
                // allowed.
                this.GestureHandler.MouseExited += value;
                OnPropertyChanged(nameof(MouseExited));
            }
            remove
            {
                this.GestureHandler.MouseExited -= value;
                OnPropertyChanged(nameof(MouseExited));
            }
        }

        /// <summary>
        /// Gets or sets the System.Windows.Input.ICommand to execute when the IElement receives an input that qualifies as a pointer has entered the detection area of a IElement.
        /// </summary>
        public System.Windows.Input.ICommand MouseExitedCommand
        {
            // Bound to MouseExitedCommandProperty, not to the entered property named in its
            // summary.
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.MouseExitedCommandProperty);
            set => SetValue(GestureHandler.MouseExitedCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the parameter to pass to the <see cref="MouseExitedCommand"/> property.
        /// </summary>
        public object MouseExitedCommandParameter
        {
            get => GetValue(GestureHandler.MouseExitedCommandParameterProperty);
            set => SetValue(GestureHandler.MouseExitedCommandParameterProperty, value);
        }
        #endregion

        #region ScrollWheelChanged
        /// <summary>
        /// Occurs when the the mouse wheel state changs.
        /// </summary>
        public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
        {
            add
            {
                // The wheel event forwards like the others, and the notification carries the event
                // name.
                this.GestureHandler.ScrollWheelChanged += value;
                OnPropertyChanged(nameof(ScrollWheelChanged));
            }
            remove
            {
                this.GestureHandler.ScrollWheelChanged -= value;
                OnPropertyChanged(nameof(ScrollWheelChanged));
            }
        }

        /// <summary>
        /// Gets or sets the System.Windows.Input.ICommand to execute when the IElement receives an input that qualifies as a pointer wheel change.
        /// </summary>
        public System.Windows.Input.ICommand ScrollWheelChangedCommand
        {
            // The cast requires an ICommand or null in the stored value.
            get => (System.Windows.Input.ICommand)GetValue(GestureHandler.ScrollWheelChangedCommandProperty);
            set => SetValue(GestureHandler.ScrollWheelChangedCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the parameter to pass to the <see cref="ScrollWheelChangedCommand"/> property.
        /// </summary>
        public object ScrollWheelChangedCommandParameter
        {
            // The parameter is read from its own bindable property and may stay null when only the
            // command is set.
            get => GetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty);
            set => SetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty, value);
        }
        #endregion



        /// <summary>
        /// Specifies the property for attached property DownCommandProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;
        /// <summary>
        /// Specifies the property for attached property DownCommandParameterProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;

        /// <summary>
        /// Specifies the property for attached property UpCommandProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;
        /// <summary>
        /// Specifies the property for attached property UpCommandParameterProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;

        /// <summary>
        /// Specifies the property for attached property TappingCommandProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;
        /// <summary>
        /// Specifies the property for attached property TappingCommandParameterProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;

        /// <summary>
        /// Specifies the property for attached property TappedCommandProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;
        /// <summary>
        /// Specifies the property for attached property TappedCommandParameterProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;

        /// <summary>
        /// Specifies the property for attached property DoubleTappedCommandProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;
        /// <summary>
        /// Specifies the property for attached property DoubleTappedCommandParameterProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;


        /// <summary>
        /// Specifies the property for attached property LongPressingCommandProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;
        /// <summary>
        /// Specifies the property for attached property LongPressingCommandParameterProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;

        /// <summary>
        /// Specifies the property for attached property LongPressedCommandProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;
        /// <summary>
        /// Specifies the property for attached property LongPressedCommandParameterProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;

        /// <summary>
        /// Specifies the property for attached property PinchingCommandProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;
        /// <summary>
        /// Specifies the property for attached property PinchingCommandParameterProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;

        /// <summary>
        /// Specifies the property for attached property PinchedCommandProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;
        /// <summary>
        /// Specifies the property for attached property PinchedCommandParameterProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;



        /// <summary>
        /// Specifies the property for attached property PanningCommandProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;
        /// <summary>
        /// Specifies the property for attached property PanningCommandParameterProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;

        /// <summary>
        /// Specifies the property for attached property PannedCommandProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;
        /// <summary>
        /// Specifies the property for attached property PannedCommandParameterProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;

        /// <summary>
        /// Specifies the property for attached property SwipedCommandProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;
        /// <summary>
        /// Specifies the property for attached property SwipedCommandParameterProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;

        /// <summary>
        /// Specifies the property for attached property RotatingCommandProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;
        /// <summary>
        /// Specifies the property for attached property RotatingCommandParameterProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;

        /// <summary>
        /// Specifies the property for attached property RotatedCommandProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;
        /// <summary>
        /// Specifies the property for attached property RotatedCommandParameterProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;


        /// <summary>
        /// Specifies the property for attached property MouseEnteredCommandProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;
        /// <summary>
        /// Specifies the property for attached property MouseEnteredCommandParameterProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;

        /// <summary>
        /// Specifies the property for attached property MouseMovedCommandProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;
        /// <summary>
        /// Specifies the property for attached property MouseMovedCommandParameterProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;

        /// <summary>
        /// Specifies the property for attached property MouseExitedCommandProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;
        /// <summary>
        /// Specifies the property for attached property MouseExitedCommandParameterProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;

        /// <summary>
        /// Specifies the property for attached property ScrollWheelChangedCommandProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;
        /// <summary>
        /// Specifies the property for attached property ScrollWheelChangedCommandParameterProperty of control IndicatorView. Provides XAML access to the attached property value.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;
    }
}
