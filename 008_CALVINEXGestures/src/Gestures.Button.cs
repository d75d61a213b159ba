/*
 * Exposes gesture input on a MAUI button in two forms: plain .NET events, and bindable
 * command-plus-parameter pairs for each gesture kind that GestureHandler defines. Every event
 * accessor passes the delegate on to one GestureHandler, which is created lazily around this
 * button, and then raises PropertyChanged under the event's own name. Every command and parameter
 * property stores its value on this button under a BindableProperty instance taken from
 * GestureHandler's static fields, so both types reach those values through the same keys. The
 * constructor attaches LoadedHelper's shared Loaded and Unloaded handlers, and nothing here
 * detaches them.
 */
using System;

using Input = System.Windows.Input;

namespace CALVINEX.Gestures
{
    /// <summary>
    /// Represents a button control which raises gesture events
    /// </summary>
    public class Button : Microsoft.Maui.Controls.Button, IGestureAwareControl
    {
        /// <summary>
        /// Null until the GestureHandler getter first runs. After that it holds the single handler
        /// this button uses, because nothing in this class reassigns or clears it, so every event
        /// subscription lands on the same object.
        /// </summary>
        private GestureHandler gestureHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="Button"/> class
        /// </summary>
        public Button()
        {
            // Hooked in the constructor so that instances built from markup or from code are
            // subscribed before they can load. The targets are static methods shared by every
            // button, so inside them one button can be told from another only through the sender
            // argument.
            this.Loaded += LoadedHelper.Element_Loaded;
            // Paired with the Loaded hook above. This class never removes either subscription, so
            // both last as long as the button does.
            this.Unloaded += LoadedHelper.Element_Unloaded;
        }

        /// <summary>
        /// Gets the gesture handler
        /// </summary>
        public GestureHandler GestureHandler
        {
            get
            {
                // The null-coalescing assignment builds the handler on the first read and returns
                // the stored one on every later read. Example: subscribing to Down reads this
                // property and creates handler H; a later read of GestureHandler returns H, so
                // code using it finds the Down subscriber already attached.
                return this.gestureHandler ?? (this.gestureHandler = new GestureHandler(this));
            }
        }

        #region event Down

        /// <inheritdoc cref="GestureHandler.Down"/>
        public event EventHandler<DownUpEventArgs> Down
        {
            // Custom add and remove accessors are needed because the event keeps no storage here.
            // The delegate list lives only in GestureHandler.Down, and this class cannot raise
            // Down itself.
            add
            {
                // Going through the property rather than the field means the first Down
                // subscription creates the handler if nothing has created it yet.
                this.GestureHandler.Down += value;
                // Placed after the call to GestureHandler so that PropertyChanged listeners
                // already see the updated handler list. nameof(this.Down) is the string "Down", so
                // observers filter on it exactly as they would on a property name.
                this.OnPropertyChanged(nameof(this.Down));
            }
            remove
            {
                // Removal also reads the property, so unsubscribing from a button whose handler
                // was never created first creates one and then removes from it.
                this.GestureHandler.Down -= value;
                // Raised on every removal, whether or not the delegate was attached. Example:
                // adding two Down handlers and then removing one raises PropertyChanged named
                // "Down" three times, once per accessor call.
                this.OnPropertyChanged(nameof(this.Down));
            }
        }

        /// <summary>
        /// Identifies the <see cref="DownCommand"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;

        /// <inheritdoc cref="GestureHandler.DownCommand"/>
        public Input.ICommand DownCommand
        {
            get
            {
                // GetValue returns object, so the explicit cast is required. When nothing has been
                // set, the result is the default declared on GestureHandler.DownCommandProperty,
                // and a stored null casts to null.
                return (Input.ICommand)this.GetValue(DownCommandProperty);
            }
            set
            {
                // SetValue is this BindableObject's own method, so the command is held by the
                // button and not by the handler object; only the property key comes from
                // GestureHandler.
                this.SetValue(DownCommandProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="DownCommandParameter"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;

        /// <inheritdoc cref="GestureHandler.DownCommandParameter"/>
        public object DownCommandParameter
        {
            get
            {
                // No cast here: the parameter may be any object or null, and it is handed back
                // exactly as stored.
                return this.GetValue(DownCommandParameterProperty);
            }
            set
            {
                this.SetValue(DownCommandParameterProperty, value);
            }
        }

        #endregion event Down

        #region event Up

        /// <inheritdoc cref="GestureHandler.Up"/>
        public event EventHandler<DownUpEventArgs> Up
        {
            // Shares DownUpEventArgs with Down, so one method taking that argument type can be
            // attached to both events.
            add
            {
                this.GestureHandler.Up += value;
                // The notification carries only the name "Up", never the delegate or a count, so
                // an observer cannot learn from it how many handlers remain.
                this.OnPropertyChanged(nameof(this.Up));
            }
            remove
            {
                this.GestureHandler.Up -= value;
                this.OnPropertyChanged(nameof(this.Up));
            }
        }

        /// <summary>
        /// Identifies the <see cref="UpCommand"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;

        /// <inheritdoc cref="GestureHandler.UpCommand"/>
        public Input.ICommand UpCommand
        {
            get
            {
                // UpCommandProperty is the same instance that GestureHandler declares. A value set
                // through this property can therefore be read by any code calling GetValue on this
                // button with GestureHandler.UpCommandProperty, and the reverse also holds.
                return (Input.ICommand)this.GetValue(UpCommandProperty);
            }
            set
            {
                // Bindings write through UpCommandProperty directly rather than through this
                // setter. Logic added to these wrappers would therefore not run for bound values.
                this.SetValue(UpCommandProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="UpCommandParameter"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;

        /// <inheritdoc cref="GestureHandler.UpCommandParameter"/>
        public object UpCommandParameter
        {
            get
            {
                // Returns the raw stored object; turning it into whatever UpCommand expects is
                // left to the command.
                return this.GetValue(UpCommandParameterProperty);
            }
            set
            {
                this.SetValue(UpCommandParameterProperty, value);
            }
        }

        #endregion event Up

        #region event Tapping

        /// <inheritdoc cref="GestureHandler.Tapping"/>
        public event EventHandler<TapEventArgs> Tapping
        {
            // Tapping, Tapped and DoubleTapped all use TapEventArgs. Adding or removing a Tapping
            // handler raises PropertyChanged named "Tapping" only, never the name of a sibling
            // event.
            add
            {
                // If the add accessor of GestureHandler.Tapping throws, execution never reaches
                // the notification below, so observers are not told of a subscription that did not
                // happen.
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
        /// Identifies the <see cref="TappingCommand"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;

        /// <inheritdoc cref="GestureHandler.TappingCommand"/>
        public Input.ICommand TappingCommand
        {
            get
            {
                return (Input.ICommand)this.GetValue(TappingCommandProperty);
            }
            set
            {
                // Setting null stores null rather than restoring the default, so the getter then
                // returns null; ClearValue is the BindableObject call that returns the property to
                // its default.
                this.SetValue(TappingCommandProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="TappingCommandParameter"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;

        /// <inheritdoc cref="GestureHandler.TappingCommandParameter"/>
        public object TappingCommandParameter
        {
            get
            {
                // Reads from this button's own value store, so two buttons keep separate
                // TappingCommandParameter values even though both use the same static key.
                return this.GetValue(TappingCommandParameterProperty);
            }
            set
            {
                this.SetValue(TappingCommandParameterProperty, value);
            }
        }

        #endregion event Tapping

        #region event Tapped

        /// <inheritdoc cref="GestureHandler.Tapped"/>
        public event EventHandler<TapEventArgs> Tapped
        {
            // Because the event has custom accessors, C# gives this class no delegate to invoke.
            // Tapped can be raised only by code that holds GestureHandler's event.
            add
            {
                this.GestureHandler.Tapped += value;
                this.OnPropertyChanged(nameof(this.Tapped));
            }
            remove
            {
                this.GestureHandler.Tapped -= value;
                // Removing a handler that was never added still sends the "Tapped" notification,
                // so observers cannot treat the notification as proof that the handler list
                // changed.
                this.OnPropertyChanged(nameof(this.Tapped));
            }
        }

        /// <summary>
        /// Identifies the <see cref="TappedCommand"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;

        /// <inheritdoc cref="GestureHandler.TappedCommand"/>
        public Input.ICommand TappedCommand
        {
            get
            {
                return (Input.ICommand)this.GetValue(TappedCommandProperty);
            }
            set
            {
                this.SetValue(TappedCommandProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="TappedCommandParameter"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;

        /// <inheritdoc cref="GestureHandler.TappedCommandParameter"/>
        public object TappedCommandParameter
        {
            get
            {
                // Unlike the command getters, reading TappedCommandParameter cannot fail on type
                // grounds, because no cast is applied.
                return this.GetValue(TappedCommandParameterProperty);
            }
            set
            {
                this.SetValue(TappedCommandParameterProperty, value);
            }
        }

        #endregion event Tapped

        #region event DoubleTapped

        /// <inheritdoc cref="GestureHandler.DoubleTapped"/>
        public event EventHandler<TapEventArgs> DoubleTapped
        {
            // DoubleTapped takes the same TapEventArgs as the two tap events above, so one
            // TapEventArgs handler can serve all three.
            add
            {
                this.GestureHandler.DoubleTapped += value;
                this.OnPropertyChanged(nameof(this.DoubleTapped));
            }
            remove
            {
                this.GestureHandler.DoubleTapped -= value;
                // nameof is fixed at compile time, so renaming this event also changes the
                // notified string. Any observer comparing against the literal "DoubleTapped" would
                // need the same change.
                this.OnPropertyChanged(nameof(this.DoubleTapped));
            }
        }

        /// <summary>
        /// Identifies the <see cref="DoubleTappedCommand"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;

        /// <inheritdoc cref="GestureHandler.DoubleTappedCommand"/>
        public Input.ICommand DoubleTappedCommand
        {
            get
            {
                // The cast expects the stored value to be an ICommand or null. A value of any
                // other type under this key would throw InvalidCastException when read here.
                return (Input.ICommand)this.GetValue(DoubleTappedCommandProperty);
            }
            set
            {
                this.SetValue(DoubleTappedCommandProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="DoubleTappedCommandParameter"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;

        /// <inheritdoc cref="GestureHandler.DoubleTappedCommandParameter"/>
        public object DoubleTappedCommandParameter
        {
            get
            {
                return this.GetValue(DoubleTappedCommandParameterProperty);
            }
            set
            {
                this.SetValue(DoubleTappedCommandParameterProperty, value);
            }
        }

        #endregion event DoubleTapped

        #region event LongPressing

        /// <inheritdoc cref="GestureHandler.LongPressing"/>
        public event EventHandler<LongPressEventArgs> LongPressing
        {
            // LongPressing and LongPressed share LongPressEventArgs, so a single handler method
            // can be attached to both.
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

        /// <summary>
        /// Identifies the <see cref="LongPressingCommand"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;

        /// <inheritdoc cref="GestureHandler.LongPressingCommand"/>
        public Input.ICommand LongPressingCommand
        {
            get
            {
                // Only returns the stored command. This getter never checks CanExecute, so a
                // caller that invokes the command directly must check CanExecute itself.
                return (Input.ICommand)this.GetValue(LongPressingCommandProperty);
            }
            set
            {
                // The setter does no validation or null check; whatever is assigned is stored
                // under the shared key as it is.
                this.SetValue(LongPressingCommandProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="LongPressingCommandParameter"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;

        /// <inheritdoc cref="GestureHandler.LongPressingCommandParameter"/>
        public object LongPressingCommandParameter
        {
            get
            {
                return this.GetValue(LongPressingCommandParameterProperty);
            }
            set
            {
                this.SetValue(LongPressingCommandParameterProperty, value);
            }
        }

        #endregion event LongPressing

        #region event LongPressed

        /// <inheritdoc cref="GestureHandler.LongPressed"/>
        public event EventHandler<LongPressEventArgs> LongPressed
        {
            // Takes the same LongPressEventArgs as LongPressing. Subscribing here also creates the
            // gesture handler if no earlier member has done so.
            add
            {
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
        /// Identifies the <see cref="LongPressedCommand"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;

        /// <inheritdoc cref="GestureHandler.LongPressedCommand"/>
        public Input.ICommand LongPressedCommand
        {
            get
            {
                // Unlike the event accessors, reading this property never touches GestureHandler,
                // so it cannot cause the handler to be created.
                return (Input.ICommand)this.GetValue(LongPressedCommandProperty);
            }
            set
            {
                this.SetValue(LongPressedCommandProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="LongPressedCommandParameter"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;

        /// <inheritdoc cref="GestureHandler.LongPressedCommandParameter"/>
        public object LongPressedCommandParameter
        {
            get
            {
                return this.GetValue(LongPressedCommandParameterProperty);
            }
            set
            {
                // Setting a parameter likewise leaves the lazy handler alone. Within this class,
                // only the event accessors and the GestureHandler getter create it.
                this.SetValue(LongPressedCommandParameterProperty, value);
            }
        }

        #endregion event LongPressed

        #region event Pinching

        /// <inheritdoc cref="GestureHandler.Pinching"/>
        public event EventHandler<PinchEventArgs> Pinching
        {
            // Pinching and Pinched share PinchEventArgs. The subscriber delegate is held by the
            // gesture handler, so its target stays reachable for as long as that handler is
            // reachable.
            add
            {
                this.GestureHandler.Pinching += value;
                // OnPropertyChanged is virtual, so a subclass overriding it receives "Pinching"
                // and the other event names alongside ordinary property names. It should not
                // assume that each name belongs to a bindable property.
                this.OnPropertyChanged(nameof(this.Pinching));
            }
            remove
            {
                this.GestureHandler.Pinching -= value;
                this.OnPropertyChanged(nameof(this.Pinching));
            }
        }

        /// <summary>
        /// Identifies the <see cref="PinchingCommand"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;

        /// <inheritdoc cref="GestureHandler.PinchingCommand"/>
        public Input.ICommand PinchingCommand
        {
            get
            {
                // The key is copied from GestureHandler when this type's static fields initialise.
                // The first access to any static field here therefore also triggers
                // GestureHandler's static initialisation.
                return (Input.ICommand)this.GetValue(PinchingCommandProperty);
            }
            set
            {
                this.SetValue(PinchingCommandProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="PinchingCommandParameter"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;

        /// <inheritdoc cref="GestureHandler.PinchingCommandParameter"/>
        public object PinchingCommandParameter
        {
            get
            {
                return this.GetValue(PinchingCommandParameterProperty);
            }
            set
            {
                this.SetValue(PinchingCommandParameterProperty, value);
            }
        }

        #endregion event Pinching

        #region event Pinched

        /// <inheritdoc cref="GestureHandler.Pinched"/>
        public event EventHandler<PinchEventArgs> Pinched
        {
            // Shares PinchEventArgs with Pinching. Detaching a handler here affects only Pinched's
            // list, even if the same method is still attached to Pinching.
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
        /// Identifies the <see cref="PinchedCommand"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;

        /// <inheritdoc cref="GestureHandler.PinchedCommand"/>
        public Input.ICommand PinchedCommand
        {
            get
            {
                return (Input.ICommand)this.GetValue(PinchedCommandProperty);
            }
            set
            {
                // Nothing in this class calls the stored command. This setter only records it, and
                // invocation is left to whatever reads PinchedCommandProperty.
                this.SetValue(PinchedCommandProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="PinchedCommandParameter"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;

        /// <inheritdoc cref="GestureHandler.PinchedCommandParameter"/>
        public object PinchedCommandParameter
        {
            get
            {
                return this.GetValue(PinchedCommandParameterProperty);
            }
            set
            {
                this.SetValue(PinchedCommandParameterProperty, value);
            }
        }

        #endregion event Pinched

        #region event Panning

        /// <inheritdoc cref="GestureHandler.Panning"/>
        public event EventHandler<PanEventArgs> Panning
        {
            // Shares PanEventArgs with Panned. Adding the same delegate twice passes it on twice,
            // so with an ordinary multicast event it would run twice each time Panning is raised.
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
        /// Identifies the <see cref="PanningCommand"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;

        /// <inheritdoc cref="GestureHandler.PanningCommand"/>
        public Input.ICommand PanningCommand
        {
            get
            {
                return (Input.ICommand)this.GetValue(PanningCommandProperty);
            }
            set
            {
                // Assigning PanningCommand subscribes nothing to Panning. Commands and events stay
                // apart in this class, each with its own member.
                this.SetValue(PanningCommandProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="PanningCommandParameter"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;

        /// <inheritdoc cref="GestureHandler.PanningCommandParameter"/>
        public object PanningCommandParameter
        {
            get
            {
                return this.GetValue(PanningCommandParameterProperty);
            }
            set
            {
                this.SetValue(PanningCommandParameterProperty, value);
            }
        }

        #endregion event Panning

        #region event Panned

        /// <inheritdoc cref="GestureHandler.Panned"/>
        public event EventHandler<PanEventArgs> Panned
        {
            // Panned goes through the same lazily created handler as Panning, so both pan events
            // reach their listeners from one GestureHandler instance.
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
        /// Identifies the <see cref="PannedCommand"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;

        /// <inheritdoc cref="GestureHandler.PannedCommand"/>
        public Input.ICommand PannedCommand
        {
            get
            {
                // Returns the current bound or local value of PannedCommandProperty. The cast adds
                // no behaviour beyond the type conversion.
                return (Input.ICommand)this.GetValue(PannedCommandProperty);
            }
            set
            {
                this.SetValue(PannedCommandProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="PannedCommandParameter"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;

        /// <inheritdoc cref="GestureHandler.PannedCommandParameter"/>
        public object PannedCommandParameter
        {
            get
            {
                return this.GetValue(PannedCommandParameterProperty);
            }
            set
            {
                this.SetValue(PannedCommandParameterProperty, value);
            }
        }

        #endregion event Panned

        #region event Swiped

        /// <inheritdoc cref="GestureHandler.Swiped"/>
        public event EventHandler<SwipeEventArgs> Swiped
        {
            // SwipeEventArgs is used by this event alone in this class, so no other event here can
            // share a swipe handler.
            add
            {
                this.GestureHandler.Swiped += value;
                this.OnPropertyChanged(nameof(this.Swiped));
            }
            remove
            {
                this.GestureHandler.Swiped -= value;
                // Remove mirrors add line for line. Keeping the two accessors symmetric means that
                // each subscription change, in either direction, produces exactly one
                // notification.
                this.OnPropertyChanged(nameof(this.Swiped));
            }
        }

        /// <summary>
        /// Identifies the <see cref="SwipedCommand"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;

        /// <inheritdoc cref="GestureHandler.SwipedCommand"/>
        public Input.ICommand SwipedCommand
        {
            get
            {
                return (Input.ICommand)this.GetValue(SwipedCommandProperty);
            }
            set
            {
                this.SetValue(SwipedCommandProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="SwipedCommandParameter"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;

        /// <inheritdoc cref="GestureHandler.SwipedCommandParameter"/>
        public object SwipedCommandParameter
        {
            get
            {
                return this.GetValue(SwipedCommandParameterProperty);
            }
            set
            {
                // Overwrites any earlier SwipedCommandParameter on this button. There is one slot
                // per key per button, so the previous value is not kept.
                this.SetValue(SwipedCommandParameterProperty, value);
            }
        }

        #endregion event Swiped

        #region event Rotating

        /// <inheritdoc cref="GestureHandler.Rotating"/>
        public event EventHandler<RotateEventArgs> Rotating
        {
            // Shares RotateEventArgs with Rotated. A handler subscribed as a lambda cannot be
            // removed later unless the same delegate instance was kept, because removal passes a
            // delegate on and relies on delegate equality.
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
        /// Identifies the <see cref="RotatingCommand"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;

        /// <inheritdoc cref="GestureHandler.RotatingCommand"/>
        public Input.ICommand RotatingCommand
        {
            get
            {
                return (Input.ICommand)this.GetValue(RotatingCommandProperty);
            }
            set
            {
                this.SetValue(RotatingCommandProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="RotatingCommandParameter"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;

        /// <inheritdoc cref="GestureHandler.RotatingCommandParameter"/>
        public object RotatingCommandParameter
        {
            get
            {
                return this.GetValue(RotatingCommandParameterProperty);
            }
            set
            {
                this.SetValue(RotatingCommandParameterProperty, value);
            }
        }

        #endregion event Rotating

        #region event Rotated

        /// <inheritdoc cref="GestureHandler.Rotated"/>
        public event EventHandler<RotateEventArgs> Rotated
        {
            // Rotated follows the same order of passing on first and notifying second. An observer
            // for "Rotated" that reads GestureHandler therefore finds the new subscriber already
            // in place.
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

        /// <summary>
        /// Identifies the <see cref="RotatedCommand"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;

        /// <inheritdoc cref="GestureHandler.RotatedCommand"/>
        public Input.ICommand RotatedCommand
        {
            get
            {
                // The cast returns null when the stored value is null, so callers must null-check
                // before calling Execute on the result.
                return (Input.ICommand)this.GetValue(RotatedCommandProperty);
            }
            set
            {
                this.SetValue(RotatedCommandProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="RotatedCommandParameter"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;

        /// <inheritdoc cref="GestureHandler.RotatedCommandParameter"/>
        public object RotatedCommandParameter
        {
            get
            {
                return this.GetValue(RotatedCommandParameterProperty);
            }
            set
            {
                this.SetValue(RotatedCommandParameterProperty, value);
            }
        }

        #endregion event Rotated

        #region event MouseEntered

        /// <inheritdoc cref="GestureHandler.MouseEntered"/>
        public event EventHandler<MouseEventArgs> MouseEntered
        {
            // MouseEntered, MouseMoved and MouseExited all take MouseEventArgs, so one pointer
            // handler method can be attached to all three.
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
        /// Identifies the <see cref="MouseEnteredCommand"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;

        /// <inheritdoc cref="GestureHandler.MouseEnteredCommand"/>
        public Input.ICommand MouseEnteredCommand
        {
            get
            {
                // Stored per button and keyed by a shared static instance. Assigning
                // MouseEnteredCommand on one button leaves every other button's value unchanged.
                return (Input.ICommand)this.GetValue(MouseEnteredCommandProperty);
            }
            set
            {
                this.SetValue(MouseEnteredCommandProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="MouseEnteredCommandParameter"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;

        /// <inheritdoc cref="GestureHandler.MouseEnteredCommandParameter"/>
        public object MouseEnteredCommandParameter
        {
            get
            {
                return this.GetValue(MouseEnteredCommandParameterProperty);
            }
            set
            {
                this.SetValue(MouseEnteredCommandParameterProperty, value);
            }
        }

        #endregion event MouseEntered

        #region event MouseMoved

        /// <inheritdoc cref="GestureHandler.MouseMoved"/>
        public event EventHandler<MouseEventArgs> MouseMoved
        {
            // Each add or remove sends a notification. Example: attaching three MouseMoved
            // handlers in a loop sends three "MouseMoved" notifications in a row, one per add.
            add
            {
                this.GestureHandler.MouseMoved += value;
                this.OnPropertyChanged(nameof(this.MouseMoved));
            }
            remove
            {
                this.GestureHandler.MouseMoved -= value;
                this.OnPropertyChanged(nameof(this.MouseMoved));
            }
        }

        /// <summary>
        /// Identifies the <see cref="MouseMovedCommand"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;

        /// <inheritdoc cref="GestureHandler.MouseMovedCommand"/>
        public Input.ICommand MouseMovedCommand
        {
            get
            {
                return (Input.ICommand)this.GetValue(MouseMovedCommandProperty);
            }
            set
            {
                // Stores the command without invoking it or checking it; this setter never
                // consults CanExecute.
                this.SetValue(MouseMovedCommandProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="MouseMovedCommandParameter"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;

        /// <inheritdoc cref="GestureHandler.MouseMovedCommandParameter"/>
        public object MouseMovedCommandParameter
        {
            get
            {
                return this.GetValue(MouseMovedCommandParameterProperty);
            }
            set
            {
                this.SetValue(MouseMovedCommandParameterProperty, value);
            }
        }

        #endregion event MouseMoved

        #region event MouseExited

        /// <inheritdoc cref="GestureHandler.MouseExited"/>
        public event EventHandler<MouseEventArgs> MouseExited
        {
            // The third of the MouseEventArgs events. Its notification name, "MouseExited",
            // differs from the two above, so observers can tell which pointer event's handler list
            // changed.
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

        /// <summary>
        /// Identifies the <see cref="MouseExitedCommand"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;

        /// <inheritdoc cref="GestureHandler.MouseExitedCommand"/>
        public Input.ICommand MouseExitedCommand
        {
            get
            {
                return (Input.ICommand)this.GetValue(MouseExitedCommandProperty);
            }
            set
            {
                // Like the other command setters, this writes only to the button's value store.
                // The gesture handler is neither created nor informed by this assignment.
                this.SetValue(MouseExitedCommandProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="MouseExitedCommandParameter"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;

        /// <inheritdoc cref="GestureHandler.MouseExitedCommandParameter"/>
        public object MouseExitedCommandParameter
        {
            get
            {
                return this.GetValue(MouseExitedCommandParameterProperty);
            }
            set
            {
                this.SetValue(MouseExitedCommandParameterProperty, value);
            }
        }

        #endregion event MouseExited

        #region event ScrollWheelChanged

        /// <inheritdoc cref="GestureHandler.ScrollWheelChanged"/>
        public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
        {
            // ScrollWheelEventArgs is used only by this event here. It is the last event passed on
            // to the handler, and it follows the same pattern as all the others.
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

        /// <summary>
        /// Identifies the <see cref="ScrollWheelChangedCommand"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;

        /// <inheritdoc cref="GestureHandler.ScrollWheelChangedCommand"/>
        public Input.ICommand ScrollWheelChangedCommand
        {
            get
            {
                // Returns the ICommand held under ScrollWheelChangedCommandProperty on this
                // button, or null when null is stored.
                return (Input.ICommand)this.GetValue(ScrollWheelChangedCommandProperty);
            }
            set
            {
                this.SetValue(ScrollWheelChangedCommandProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="ScrollWheelChangedCommandParameter"/> bindable property
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;

        /// <inheritdoc cref="GestureHandler.ScrollWheelChangedCommandParameter"/>
        public object ScrollWheelChangedCommandParameter
        {
            get
            {
                return this.GetValue(ScrollWheelChangedCommandParameterProperty);
            }
            set
            {
                // Like every parameter setter, this writes straight to the button's value store
                // and never touches the gesture handler, so it can be called before the button is
                // loaded.
                this.SetValue(ScrollWheelChangedCommandParameterProperty, value);
            }
        }

        #endregion event ScrollWheelChanged
    }
}
