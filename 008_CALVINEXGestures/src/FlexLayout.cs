/*
 * Adds gesture and pointer input to the MAUI FlexLayout by handing it off to a GestureHandler that
 * is built on demand with this layout as its argument. For each of eighteen gestures it exposes an
 * event, an ICommand property and an object parameter property. Event subscriptions are forwarded
 * to the handler, which creates it on first use, and each add or remove then raises
 * PropertyChanged under the event's name. Command and parameter values live on the layout itself,
 * in BindableProperty slots that are the same objects GestureHandler declares statically, so
 * reading or writing them never creates the handler. The constructor also attaches LoadedHelper's
 * static Loaded and Unloaded handlers.
 */
using System;
using System.Windows.Input;

namespace CALVINEX.Gestures
{
    /// <summary>
    /// Inside the CALVINEX.Gestures namespace the plain name FlexLayout resolves to this class, so
    /// the base type is fully qualified to reach the MAUI layout rather than the class itself. The
    /// same applies to the BindableProperty type, which is spelled out on every field. Code in this
    /// namespace that wants the stock MAUI FlexLayout must also qualify it.
    /// </summary>
    public class FlexLayout : Microsoft.Maui.Controls.FlexLayout, IGestureAwareControl
    {
        /// <summary>
        /// Construction does no gesture work. The handler stays unset until an event accessor or
        /// the GestureHandler property is first used.
        /// </summary>
        public FlexLayout()
        {
            // Element_Loaded and Element_Unloaded are static methods, so one pair of methods
            // serves every instance of this class. They are attached before any caller can
            // subscribe to a gesture.
            this.Loaded += LoadedHelper.Element_Loaded;
            // Neither subscription is removed anywhere in this class, so both stay attached for
            // the layout's whole life.
            this.Unloaded += LoadedHelper.Element_Unloaded;
        }

        /// <summary>
        /// This stays null until the first read of GestureHandler. Once set it is never cleared or
        /// replaced here, so each layout holds at most one handler.
        /// </summary>
        private GestureHandler gestureHandler;
        /// <summary>
        /// The null-coalescing assignment stores the new handler and returns it in one expression,
        /// passing this layout to its constructor. For example, adding a Tapped handler and later a
        /// Swiped handler builds the handler on the first add and reuses it on the second, so both
        /// events share one instance.
        /// </summary>
        public GestureHandler GestureHandler => gestureHandler ?? (gestureHandler = new GestureHandler(this));

        /// <summary>
        /// Here the name GestureHandler is both this class's property and that property's type, and
        /// a static initializer allows only the type reading. Each field is therefore the same
        /// BindableProperty object declared on GestureHandler, not a new registration, and a value
        /// set through either class's field lands in the same slot on this layout. XAML finds a
        /// bindable property through the static field named after it with a Property suffix, which
        /// is why each wrapper below has its alias in this list.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;
        public static readonly Microsoft.Maui.Controls.BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;
        /// <summary>
        /// The list ends with the scroll wheel pair. Its thirty-six fields match the eighteen
        /// groups below one for one, with each group supplying a command field and a parameter
        /// field.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;

        /// <summary>
        /// The custom accessors keep no delegate list on the layout. The handler's own Down event
        /// holds the subscribers, so this class cannot raise Down itself.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Down
        {
            add
            {
                // Reading this.GestureHandler is what builds the handler on the first
                // subscription. A layout that never subscribes to any event and never reads the
                // property keeps none.
                this.GestureHandler.Down += value;
                // The notification comes after the forwarding call, so a PropertyChanged listener
                // that inspects the handler already sees the new subscriber. The name passed is
                // the event's name, because the layout has no property called Down.
                OnPropertyChanged(nameof(Down));
            }
            remove
            {
                // Removal goes through the same lazy property, so removing from a layout that
                // never had a subscriber still creates the handler first.
                this.GestureHandler.Down -= value;
                // This is raised on every removal, even when value was never added or is null.
                // Nothing here checks whether the handler's subscriber list actually changed.
                OnPropertyChanged(nameof(Down));
            }
        }

        /// <summary>
        /// Unlike the event, this wrapper works only on the layout's own bindable store. Below,
        /// GestureHandler names the type, so getting or setting the command leaves the lazy handler
        /// untouched.
        /// </summary>
        public ICommand DownCommand
        {
            // A stored null comes back as null. A stored value that is not an ICommand makes this
            // cast throw InvalidCastException instead of returning null.
            get => (ICommand)GetValue(GestureHandler.DownCommandProperty);
            // SetValue writes to the layout's own slot, the same one a XAML binding on DownCommand
            // targets, and the layout reports a property change when the value differs.
            set => SetValue(GestureHandler.DownCommandProperty, value);
        }

        /// <summary>
        /// The value is returned uncast as object, so any value, including null, passes through
        /// unchanged.
        /// </summary>
        public object DownCommandParameter
        {
            get => GetValue(GestureHandler.DownCommandParameterProperty);
            set => SetValue(GestureHandler.DownCommandParameterProperty, value);
        }

        /// <summary>
        /// Up repeats the Down pattern exactly and uses the same DownUpEventArgs type, so a single
        /// method with that signature can be subscribed to both.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Up
        {
            add
            {
                // As with Down, this is where the handler is built if Up is the first event anyone
                // subscribes to.
                this.GestureHandler.Up += value;
                OnPropertyChanged(nameof(Up));
            }
            remove
            {
                this.GestureHandler.Up -= value;
                OnPropertyChanged(nameof(Up));
            }
        }

        /// <summary>
        /// This is stored in its own slot, apart from DownCommand, so setting one does not change
        /// the other.
        /// </summary>
        public ICommand UpCommand
        {
            get => (ICommand)GetValue(GestureHandler.UpCommandProperty);
            set => SetValue(GestureHandler.UpCommandProperty, value);
        }

        public object UpCommandParameter
        {
            get => GetValue(GestureHandler.UpCommandParameterProperty);
            set => SetValue(GestureHandler.UpCommandParameterProperty, value);
        }

        /// <summary>
        /// Tapping, Tapped and DoubleTapped all carry TapEventArgs, so one method with that
        /// signature can be attached to any of the three.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapping
        {
            add
            {
                this.GestureHandler.Tapping += value;
                // The notification name "Tapping" comes from nameof, so renaming the event renames
                // the string with it.
                OnPropertyChanged(nameof(Tapping));
            }
            remove
            {
                this.GestureHandler.Tapping -= value;
                OnPropertyChanged(nameof(Tapping));
            }
        }

        /// <summary>
        /// Like every command wrapper here, this reads the slot declared on GestureHandler, so the
        /// value can be set through either class's field and read back here.
        /// </summary>
        public ICommand TappingCommand
        {
            get => (ICommand)GetValue(GestureHandler.TappingCommandProperty);
            set => SetValue(GestureHandler.TappingCommandProperty, value);
        }

        public object TappingCommandParameter
        {
            get => GetValue(GestureHandler.TappingCommandParameterProperty);
            set => SetValue(GestureHandler.TappingCommandParameterProperty, value);
        }

        public event EventHandler<TapEventArgs> Tapped
        {
            add
            {
                // This forwards only to the handler's Tapped event. Subscribing here adds nothing
                // to Tapping.
                this.GestureHandler.Tapped += value;
                OnPropertyChanged(nameof(Tapped));
            }
            remove
            {
                this.GestureHandler.Tapped -= value;
                OnPropertyChanged(nameof(Tapped));
            }
        }

        public ICommand TappedCommand
        {
            get => (ICommand)GetValue(GestureHandler.TappedCommandProperty);
            set => SetValue(GestureHandler.TappedCommandProperty, value);
        }

        public object TappedCommandParameter
        {
            get => GetValue(GestureHandler.TappedCommandParameterProperty);
            set => SetValue(GestureHandler.TappedCommandParameterProperty, value);
        }

        /// <summary>
        /// DoubleTapped forwards to its own event on the handler. Subscribing here does not add
        /// anything to Tapped or Tapping.
        /// </summary>
        public event EventHandler<TapEventArgs> DoubleTapped
        {
            add
            {
                this.GestureHandler.DoubleTapped += value;
                OnPropertyChanged(nameof(DoubleTapped));
            }
            remove
            {
                this.GestureHandler.DoubleTapped -= value;
                OnPropertyChanged(nameof(DoubleTapped));
            }
        }

        public ICommand DoubleTappedCommand
        {
            get => (ICommand)GetValue(GestureHandler.DoubleTappedCommandProperty);
            set => SetValue(GestureHandler.DoubleTappedCommandProperty, value);
        }

        public object DoubleTappedCommandParameter
        {
            get => GetValue(GestureHandler.DoubleTappedCommandParameterProperty);
            set => SetValue(GestureHandler.DoubleTappedCommandParameterProperty, value);
        }

        /// <summary>
        /// LongPressing and LongPressed share LongPressEventArgs. Like every event in this class,
        /// each add and remove ends with a PropertyChanged call named after the event.
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressing
        {
            add
            {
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
        /// This slot is separate from LongPressedCommand, so the in-progress and finished long
        /// press can be bound to different commands.
        /// </summary>
        public ICommand LongPressingCommand
        {
            get => (ICommand)GetValue(GestureHandler.LongPressingCommandProperty);
            set => SetValue(GestureHandler.LongPressingCommandProperty, value);
        }

        public object LongPressingCommandParameter
        {
            get => GetValue(GestureHandler.LongPressingCommandParameterProperty);
            set => SetValue(GestureHandler.LongPressingCommandParameterProperty, value);
        }

        public event EventHandler<LongPressEventArgs> LongPressed
        {
            add
            {
                this.GestureHandler.LongPressed += value;
                OnPropertyChanged(nameof(LongPressed));
            }
            remove
            {
                this.GestureHandler.LongPressed -= value;
                OnPropertyChanged(nameof(LongPressed));
            }
        }

        public ICommand LongPressedCommand
        {
            get => (ICommand)GetValue(GestureHandler.LongPressedCommandProperty);
            set => SetValue(GestureHandler.LongPressedCommandProperty, value);
        }

        public object LongPressedCommandParameter
        {
            get => GetValue(GestureHandler.LongPressedCommandParameterProperty);
            set => SetValue(GestureHandler.LongPressedCommandParameterProperty, value);
        }

        /// <summary>
        /// Pinching and Pinched share PinchEventArgs and follow the same order: forward first, then
        /// notify.
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinching
        {
            add
            {
                this.GestureHandler.Pinching += value;
                OnPropertyChanged(nameof(Pinching));
            }
            remove
            {
                this.GestureHandler.Pinching -= value;
                OnPropertyChanged(nameof(Pinching));
            }
        }

        public ICommand PinchingCommand
        {
            get => (ICommand)GetValue(GestureHandler.PinchingCommandProperty);
            set => SetValue(GestureHandler.PinchingCommandProperty, value);
        }

        public object PinchingCommandParameter
        {
            get => GetValue(GestureHandler.PinchingCommandParameterProperty);
            set => SetValue(GestureHandler.PinchingCommandParameterProperty, value);
        }

        public event EventHandler<PinchEventArgs> Pinched
        {
            add
            {
                this.GestureHandler.Pinched += value;
                OnPropertyChanged(nameof(Pinched));
            }
            remove
            {
                this.GestureHandler.Pinched -= value;
                OnPropertyChanged(nameof(Pinched));
            }
        }

        public ICommand PinchedCommand
        {
            get => (ICommand)GetValue(GestureHandler.PinchedCommandProperty);
            set => SetValue(GestureHandler.PinchedCommandProperty, value);
        }

        public object PinchedCommandParameter
        {
            get => GetValue(GestureHandler.PinchedCommandParameterProperty);
            set => SetValue(GestureHandler.PinchedCommandParameterProperty, value);
        }

        /// <summary>
        /// Panning and Panned share PanEventArgs. The handler is created here too if panning is the
        /// first event subscribed.
        /// </summary>
        public event EventHandler<PanEventArgs> Panning
        {
            add
            {
                this.GestureHandler.Panning += value;
                OnPropertyChanged(nameof(Panning));
            }
            remove
            {
                this.GestureHandler.Panning -= value;
                OnPropertyChanged(nameof(Panning));
            }
        }

        public ICommand PanningCommand
        {
            get => (ICommand)GetValue(GestureHandler.PanningCommandProperty);
            set => SetValue(GestureHandler.PanningCommandProperty, value);
        }

        public object PanningCommandParameter
        {
            get => GetValue(GestureHandler.PanningCommandParameterProperty);
            set => SetValue(GestureHandler.PanningCommandParameterProperty, value);
        }

        public event EventHandler<PanEventArgs> Panned
        {
            add
            {
                this.GestureHandler.Panned += value;
                OnPropertyChanged(nameof(Panned));
            }
            remove
            {
                this.GestureHandler.Panned -= value;
                OnPropertyChanged(nameof(Panned));
            }
        }

        public ICommand PannedCommand
        {
            get => (ICommand)GetValue(GestureHandler.PannedCommandProperty);
            set => SetValue(GestureHandler.PannedCommandProperty, value);
        }

        public object PannedCommandParameter
        {
            get => GetValue(GestureHandler.PannedCommandParameterProperty);
            set => SetValue(GestureHandler.PannedCommandParameterProperty, value);
        }

        /// <summary>
        /// Swiped is the only event here that uses SwipeEventArgs.
        /// </summary>
        public event EventHandler<SwipeEventArgs> Swiped
        {
            add
            {
                this.GestureHandler.Swiped += value;
                OnPropertyChanged(nameof(Swiped));
            }
            remove
            {
                this.GestureHandler.Swiped -= value;
                OnPropertyChanged(nameof(Swiped));
            }
        }

        public ICommand SwipedCommand
        {
            get => (ICommand)GetValue(GestureHandler.SwipedCommandProperty);
            set => SetValue(GestureHandler.SwipedCommandProperty, value);
        }

        public object SwipedCommandParameter
        {
            get => GetValue(GestureHandler.SwipedCommandParameterProperty);
            set => SetValue(GestureHandler.SwipedCommandParameterProperty, value);
        }

        /// <summary>
        /// Rotating and Rotated share RotateEventArgs and forward to the handler's events of the
        /// same names.
        /// </summary>
        public event EventHandler<RotateEventArgs> Rotating
        {
            add
            {
                this.GestureHandler.Rotating += value;
                OnPropertyChanged(nameof(Rotating));
            }
            remove
            {
                this.GestureHandler.Rotating -= value;
                OnPropertyChanged(nameof(Rotating));
            }
        }

        public ICommand RotatingCommand
        {
            get => (ICommand)GetValue(GestureHandler.RotatingCommandProperty);
            set => SetValue(GestureHandler.RotatingCommandProperty, value);
        }

        public object RotatingCommandParameter
        {
            get => GetValue(GestureHandler.RotatingCommandParameterProperty);
            set => SetValue(GestureHandler.RotatingCommandParameterProperty, value);
        }

        public event EventHandler<RotateEventArgs> Rotated
        {
            add
            {
                this.GestureHandler.Rotated += value;
                OnPropertyChanged(nameof(Rotated));
            }
            remove
            {
                this.GestureHandler.Rotated -= value;
                OnPropertyChanged(nameof(Rotated));
            }
        }

        public ICommand RotatedCommand
        {
            get => (ICommand)GetValue(GestureHandler.RotatedCommandProperty);
            set => SetValue(GestureHandler.RotatedCommandProperty, value);
        }

        public object RotatedCommandParameter
        {
            get => GetValue(GestureHandler.RotatedCommandParameterProperty);
            set => SetValue(GestureHandler.RotatedCommandParameterProperty, value);
        }

        /// <summary>
        /// The three mouse events share MouseEventArgs, so a single method can be attached to
        /// entering, moving and leaving. They are forwarded like the touch gestures, with no extra
        /// filtering here.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseEntered
        {
            add
            {
                this.GestureHandler.MouseEntered += value;
                OnPropertyChanged(nameof(MouseEntered));
            }
            remove
            {
                this.GestureHandler.MouseEntered -= value;
                OnPropertyChanged(nameof(MouseEntered));
            }
        }

        public ICommand MouseEnteredCommand
        {
            get => (ICommand)GetValue(GestureHandler.MouseEnteredCommandProperty);
            set => SetValue(GestureHandler.MouseEnteredCommandProperty, value);
        }

        public object MouseEnteredCommandParameter
        {
            get => GetValue(GestureHandler.MouseEnteredCommandParameterProperty);
            set => SetValue(GestureHandler.MouseEnteredCommandParameterProperty, value);
        }

        public event EventHandler<MouseEventArgs> MouseMoved
        {
            add
            {
                this.GestureHandler.MouseMoved += value;
                OnPropertyChanged(nameof(MouseMoved));
            }
            remove
            {
                this.GestureHandler.MouseMoved -= value;
                OnPropertyChanged(nameof(MouseMoved));
            }
        }

        public ICommand MouseMovedCommand
        {
            get => (ICommand)GetValue(GestureHandler.MouseMovedCommandProperty);
            set => SetValue(GestureHandler.MouseMovedCommandProperty, value);
        }

        public object MouseMovedCommandParameter
        {
            get => GetValue(GestureHandler.MouseMovedCommandParameterProperty);
            set => SetValue(GestureHandler.MouseMovedCommandParameterProperty, value);
        }

        public event EventHandler<MouseEventArgs> MouseExited
        {
            add
            {
                this.GestureHandler.MouseExited += value;
                OnPropertyChanged(nameof(MouseExited));
            }
            remove
            {
                this.GestureHandler.MouseExited -= value;
                OnPropertyChanged(nameof(MouseExited));
            }
        }

        public ICommand MouseExitedCommand
        {
            get => (ICommand)GetValue(GestureHandler.MouseExitedCommandProperty);
            set => SetValue(GestureHandler.MouseExitedCommandProperty, value);
        }

        public object MouseExitedCommandParameter
        {
            get => GetValue(GestureHandler.MouseExitedCommandParameterProperty);
            set => SetValue(GestureHandler.MouseExitedCommandParameterProperty, value);
        }

        /// <summary>
        /// In this last gesture group, ScrollWheelEventArgs is used by this event alone.
        /// </summary>
        public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
        {
            add
            {
                // Subscribing builds the handler if this is the first event used, the same as
                // every other accessor above.
                this.GestureHandler.ScrollWheelChanged += value;
                OnPropertyChanged(nameof(ScrollWheelChanged));
            }
            remove
            {
                this.GestureHandler.ScrollWheelChanged -= value;
                // The notification follows the removal whether or not value was ever subscribed.
                OnPropertyChanged(nameof(ScrollWheelChanged));
            }
        }

        /// <summary>
        /// Like the other command wrappers, this goes through GetValue and SetValue on the layout
        /// and never reads the handler instance.
        /// </summary>
        public ICommand ScrollWheelChangedCommand
        {
            get => (ICommand)GetValue(GestureHandler.ScrollWheelChangedCommandProperty);
            set => SetValue(GestureHandler.ScrollWheelChangedCommandProperty, value);
        }

        public object ScrollWheelChangedCommandParameter
        {
            get => GetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty);
            // This writes the parameter slot declared on GestureHandler. Nothing here checks the
            // value, so any object, including null, is stored.
            set => SetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty, value);
        }
    }
}
