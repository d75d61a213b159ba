/*
 * Makes a MAUI AbsoluteLayout report touch and mouse gestures by handing every gesture event and
 * its command settings to a GestureHandler tied to this layout. Nothing in this class builds that
 * handler until an event accessor or some other caller reads the GestureHandler property. Each of
 * the eighteen gestures appears as a trio: an event whose accessors forward to the handler's event
 * of the same name and then raise PropertyChanged with the event's name, a Command bindable
 * property, and a CommandParameter bindable property. The bindable properties reuse the
 * BindableProperty objects declared on GestureHandler, so values are stored in this layout's own
 * property store under keys the handler also declares. The constructor routes Loaded and Unloaded
 * to static LoadedHelper methods, so load-time work happens outside this class.
 */
namespace CALVINEX.Gestures
{
    /// <summary>
    /// Derives from the stock MAUI AbsoluteLayout, so child positioning and layout behave as in the
    /// base class; this class adds only gesture plumbing and implements IGestureAwareControl.
    /// </summary>
    public class AbsoluteLayout : Microsoft.Maui.Controls.AbsoluteLayout, IGestureAwareControl
    {
        /// <summary>
        /// Backing field for the lazily created handler; it stays null until the GestureHandler
        /// getter first runs, and from then on it holds that single instance for the layout's
        /// lifetime.
        /// </summary>
        GestureHandler gestureHandler;

        /// <summary>
        /// The only constructor; it does no gesture setup itself, so creating a layout costs
        /// nothing until gestures are used.
        /// </summary>
        public AbsoluteLayout()
        {
            // The handlers are static methods shared by every instance, so they can only tell
            // layouts apart through the sender argument the framework passes, which here is this
            // layout.
            this.Loaded += LoadedHelper.Element_Loaded;
            // Paired with the Loaded hook above; both are attached once per instance in the
            // constructor, and nothing in this class detaches them.
            this.Unloaded += LoadedHelper.Element_Unloaded;
        }

        /// <summary>
        /// Lazy creation with the null-coalescing assignment: the first read creates the handler
        /// with this layout as its argument and stores it, and later reads return the same object.
        /// Every event add and remove below goes through this getter, so even removing a handler
        /// before any add creates the GestureHandler.
        /// </summary>
        public GestureHandler GestureHandler => gestureHandler ?? (gestureHandler = new GestureHandler(this));

        /// <summary>
        /// Custom add and remove accessors keep no delegate list here; the subscription lives on
        /// GestureHandler's own Down event, so raising it is entirely up to the handler.
        /// </summary>
        public new event System.EventHandler<DownUpEventArgs> Down
        {
            add
            {
                GestureHandler.Down += value;

                // The notification runs after the forwarding, so a PropertyChanged listener that
                // looks at the handler already sees the changed subscription. It fires on every
                // add, including a repeated add of the same delegate.
                OnPropertyChanged(nameof(Down));
            }
            remove
            {
                // Removal also goes through the lazy getter, then raises the same property-changed
                // notification as add, whether or not the delegate was subscribed.
                GestureHandler.Down -= value;

                OnPropertyChanged(nameof(Down));
            }
        }

        /// <summary>
        /// The field is assigned the very BindableProperty object GestureHandler declares rather
        /// than a new registration, so a binding or style that names DownCommandProperty on this
        /// layout and one that names it on GestureHandler use the same key.
        /// </summary>
        public static readonly new Microsoft.Maui.Controls.BindableProperty
            DownCommandProperty = GestureHandler.DownCommandProperty;
        public System.Windows.Input.ICommand
            DownCommand
        {
            // The getter casts whatever is stored; a stored null gives null, while a value that is
            // not an ICommand makes the cast throw InvalidCastException.
            get => (System.Windows.Input.ICommand)GetValue(DownCommandProperty);
            // SetValue stores the command on this layout, not on the handler, so the handler can
            // only see it by reading the layout's values under the shared key.
            set => SetValue(DownCommandProperty, value);
        }

        /// <summary>
        /// The parameter property uses the same shared-key scheme as its command, so a parameter
        /// set here goes into this layout's store under GestureHandler's key.
        /// </summary>
        public static readonly new Microsoft.Maui.Controls.BindableProperty
            DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;
        public object
            DownCommandParameter
        {
            // No cast is applied, so any object, including null, comes back as it was stored.
            get => GetValue(DownCommandParameterProperty);
            set => SetValue(DownCommandParameterProperty, value);
        }

        /// <summary>
        /// Up uses the same DownUpEventArgs type as Down, so one handler method can be attached to
        /// both events.
        /// </summary>
        public new event System.EventHandler<DownUpEventArgs> Up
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
        /// As with every command property here, the static field copies GestureHandler's key at
        /// type initialization, so this class adds no registration of its own.
        /// </summary>
        public static readonly new Microsoft.Maui.Controls.BindableProperty
            UpCommandProperty = GestureHandler.UpCommandProperty;
        public System.Windows.Input.ICommand
            UpCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(UpCommandProperty);
            set => SetValue(UpCommandProperty, value);
        }

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;
        public object
            UpCommandParameter
        {
            get => GetValue(UpCommandParameterProperty);
            set => SetValue(UpCommandParameterProperty, value);
        }

        /// <summary>
        /// Tapping, Tapped and DoubleTapped all carry TapEventArgs; they differ only in which of
        /// the handler's events the delegate is attached to.
        /// </summary>
        public new event System.EventHandler<TapEventArgs> Tapping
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
        /// Bindable like the others, so it can be set from XAML or bound to a view model command.
        /// </summary>
        public static readonly new Microsoft.Maui.Controls.BindableProperty
            TappingCommandProperty = GestureHandler.TappingCommandProperty;
        public System.Windows.Input.ICommand
            TappingCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(TappingCommandProperty);
            set => SetValue(TappingCommandProperty, value);
        }

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;
        public object
            TappingCommandParameter
        {
            get => GetValue(TappingCommandParameterProperty);
            set => SetValue(TappingCommandParameterProperty, value);
        }

        /// <summary>
        /// Forwards to GestureHandler.Tapped, a separate event from Tapping; a delegate attached
        /// here does not receive Tapping notifications.
        /// </summary>
        public new event System.EventHandler<TapEventArgs> Tapped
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

        /// <summary>
        /// Shares the key declared on GestureHandler, as every command property in this class does.
        /// </summary>
        public static readonly new Microsoft.Maui.Controls.BindableProperty
            TappedCommandProperty = GestureHandler.TappedCommandProperty;
        public System.Windows.Input.ICommand
            TappedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(TappedCommandProperty);
            set => SetValue(TappedCommandProperty, value);
        }

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;
        public object
            TappedCommandParameter
        {
            get => GetValue(TappedCommandParameterProperty);
            set => SetValue(TappedCommandParameterProperty, value);
        }

        /// <summary>
        /// Same forwarding and notification pattern; DoubleTapped has no matching -ing event in
        /// this class.
        /// </summary>
        public new event System.EventHandler<TapEventArgs> DoubleTapped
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
        /// Stored per layout under the shared key, so two layouts can hold different double-tap
        /// commands.
        /// </summary>
        public static readonly new Microsoft.Maui.Controls.BindableProperty
            DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;
        public System.Windows.Input.ICommand
            DoubleTappedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(DoubleTappedCommandProperty);
            set => SetValue(DoubleTappedCommandProperty, value);
        }

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;
        public object
            DoubleTappedCommandParameter
        {
            get => GetValue(DoubleTappedCommandParameterProperty);
            set => SetValue(DoubleTappedCommandParameterProperty, value);
        }

        /// <summary>
        /// LongPressing and LongPressed both use LongPressEventArgs and forward to separate events
        /// on the handler.
        /// </summary>
        public new event System.EventHandler<LongPressEventArgs> LongPressing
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

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;
        public System.Windows.Input.ICommand
            LongPressingCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(LongPressingCommandProperty);
            set => SetValue(LongPressingCommandProperty, value);
        }

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;
        public object
            LongPressingCommandParameter
        {
            get => GetValue(LongPressingCommandParameterProperty);
            set => SetValue(LongPressingCommandParameterProperty, value);
        }

        /// <summary>
        /// Attaching here also forces creation of the handler if no other gesture member has
        /// touched it yet.
        /// </summary>
        public new event System.EventHandler<LongPressEventArgs> LongPressed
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
        /// Same cast rule as the other command getters: anything other than null or an ICommand
        /// makes the getter throw.
        /// </summary>
        public static readonly new Microsoft.Maui.Controls.BindableProperty
            LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;
        public System.Windows.Input.ICommand
            LongPressedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(LongPressedCommandProperty);
            set => SetValue(LongPressedCommandProperty, value);
        }

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;
        public object
            LongPressedCommandParameter
        {
            get => GetValue(LongPressedCommandParameterProperty);
            set => SetValue(LongPressedCommandParameterProperty, value);
        }

        /// <summary>
        /// Pinching and Pinched carry PinchEventArgs; each add and remove raises PropertyChanged
        /// named after the event itself, not after its command property.
        /// </summary>
        public new event System.EventHandler<PinchEventArgs> Pinching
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

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            PinchingCommandProperty = GestureHandler.PinchingCommandProperty;
        public System.Windows.Input.ICommand
            PinchingCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(PinchingCommandProperty);
            set => SetValue(PinchingCommandProperty, value);
        }

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;
        public object
            PinchingCommandParameter
        {
            get => GetValue(PinchingCommandParameterProperty);
            set => SetValue(PinchingCommandParameterProperty, value);
        }

        /// <summary>
        /// Forwarded to GestureHandler.Pinched with the same notify-after-change order as every
        /// event here.
        /// </summary>
        public new event System.EventHandler<PinchEventArgs> Pinched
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

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            PinchedCommandProperty = GestureHandler.PinchedCommandProperty;
        public System.Windows.Input.ICommand
            PinchedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(PinchedCommandProperty);
            set => SetValue(PinchedCommandProperty, value);
        }

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;
        public object
            PinchedCommandParameter
        {
            get => GetValue(PinchedCommandParameterProperty);
            set => SetValue(PinchedCommandParameterProperty, value);
        }

        /// <summary>
        /// Panning and Panned carry PanEventArgs and forward to two separate events on the handler.
        /// </summary>
        public new event System.EventHandler<PanEventArgs> Panning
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

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            PanningCommandProperty = GestureHandler.PanningCommandProperty;
        public System.Windows.Input.ICommand
            PanningCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(PanningCommandProperty);
            set => SetValue(PanningCommandProperty, value);
        }

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;
        /// <summary>
        /// Unlike the other parameter properties, this one carries the new modifier; its storage
        /// and retrieval are otherwise identical.
        /// </summary>
        public new object
            PanningCommandParameter
        {
            get => GetValue(PanningCommandParameterProperty);
            set => SetValue(PanningCommandParameterProperty, value);
        }

        /// <summary>
        /// Same pattern, using GestureHandler.Panned.
        /// </summary>
        public new event System.EventHandler<PanEventArgs> Panned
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

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            PannedCommandProperty = GestureHandler.PannedCommandProperty;
        public System.Windows.Input.ICommand
            PannedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(PannedCommandProperty);
            set => SetValue(PannedCommandProperty, value);
        }

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;
        public object
            PannedCommandParameter
        {
            get => GetValue(PannedCommandParameterProperty);
            set => SetValue(PannedCommandParameterProperty, value);
        }

        /// <summary>
        /// Swiped is the only gesture event using SwipeEventArgs, and it has no -ing counterpart in
        /// this class.
        /// </summary>
        public new event System.EventHandler<SwipeEventArgs> Swiped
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

        /// <summary>
        /// Uses the shared key declared on GestureHandler like every other command field.
        /// </summary>
        public static readonly new Microsoft.Maui.Controls.BindableProperty
            SwipedCommandProperty = GestureHandler.SwipedCommandProperty;
        public System.Windows.Input.ICommand
            SwipedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(SwipedCommandProperty);
            set => SetValue(SwipedCommandProperty, value);
        }

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;
        public object
            SwipedCommandParameter
        {
            get => GetValue(SwipedCommandParameterProperty);
            set => SetValue(SwipedCommandParameterProperty, value);
        }

        /// <summary>
        /// Rotating and Rotated carry RotateEventArgs and forward to separate events on the
        /// handler.
        /// </summary>
        public new event System.EventHandler<RotateEventArgs> Rotating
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

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            RotatingCommandProperty = GestureHandler.RotatingCommandProperty;
        public System.Windows.Input.ICommand
            RotatingCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(RotatingCommandProperty);
            set => SetValue(RotatingCommandProperty, value);
        }

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;
        public object
            RotatingCommandParameter
        {
            get => GetValue(RotatingCommandParameterProperty);
            set => SetValue(RotatingCommandParameterProperty, value);
        }

        /// <summary>
        /// Same forwarding and notification pattern, using GestureHandler.Rotated.
        /// </summary>
        public new event System.EventHandler<RotateEventArgs> Rotated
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

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            RotatedCommandProperty = GestureHandler.RotatedCommandProperty;
        public System.Windows.Input.ICommand
            RotatedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(RotatedCommandProperty);
            set => SetValue(RotatedCommandProperty, value);
        }

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;
        public object
            RotatedCommandParameter
        {
            get => GetValue(RotatedCommandParameterProperty);
            set => SetValue(RotatedCommandParameterProperty, value);
        }

        /// <summary>
        /// MouseEntered, MouseMoved and MouseExited all use MouseEventArgs; each forwards to its
        /// own event on the handler.
        /// </summary>
        public new event System.EventHandler<MouseEventArgs> MouseEntered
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

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;
        public System.Windows.Input.ICommand
            MouseEnteredCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(MouseEnteredCommandProperty);
            set => SetValue(MouseEnteredCommandProperty, value);
        }

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;
        public object
            MouseEnteredCommandParameter
        {
            get => GetValue(MouseEnteredCommandParameterProperty);
            set => SetValue(MouseEnteredCommandParameterProperty, value);
        }

        /// <summary>
        /// Follows the same accessor pattern; removing a delegate raises the same notification as
        /// adding one.
        /// </summary>
        public new event System.EventHandler<MouseEventArgs> MouseMoved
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
        /// Stored on this layout under the key GestureHandler declares, as with every command here.
        /// </summary>
        public static readonly new Microsoft.Maui.Controls.BindableProperty
            MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;
        public System.Windows.Input.ICommand
            MouseMovedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(MouseMovedCommandProperty);
            set => SetValue(MouseMovedCommandProperty, value);
        }

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;
        public object
            MouseMovedCommandParameter
        {
            get => GetValue(MouseMovedCommandParameterProperty);
            set => SetValue(MouseMovedCommandParameterProperty, value);
        }

        /// <summary>
        /// Same pattern, forwarding to GestureHandler.MouseExited.
        /// </summary>
        public new event System.EventHandler<MouseEventArgs> MouseExited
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

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;
        public System.Windows.Input.ICommand
            MouseExitedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(MouseExitedCommandProperty);
            set => SetValue(MouseExitedCommandProperty, value);
        }

        public static readonly new Microsoft.Maui.Controls.BindableProperty
            MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;
        public object
            MouseExitedCommandParameter
        {
            get => GetValue(MouseExitedCommandParameterProperty);
            set => SetValue(MouseExitedCommandParameterProperty, value);
        }

        /// <summary>
        /// The last trio; ScrollWheelChanged is the only event using ScrollWheelEventArgs and
        /// follows the same forward-then-notify order.
        /// </summary>
        public new event System.EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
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

        /// <summary>
        /// Same shared-key command property as the others; the getter applies the same ICommand
        /// cast.
        /// </summary>
        public static readonly new Microsoft.Maui.Controls.BindableProperty
            ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;
        public System.Windows.Input.ICommand
            ScrollWheelChangedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(ScrollWheelChangedCommandProperty);
            set => SetValue(ScrollWheelChangedCommandProperty, value);
        }

        /// <summary>
        /// Parameter for the scroll-wheel command, returned uncast and stored under
        /// GestureHandler's key like every other parameter here.
        /// </summary>
        public static readonly new Microsoft.Maui.Controls.BindableProperty
            ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;
        public object
            ScrollWheelChangedCommandParameter
        {
            get => GetValue(ScrollWheelChangedCommandParameterProperty);
            set => SetValue(ScrollWheelChangedCommandParameterProperty, value);
        }
    }
}
