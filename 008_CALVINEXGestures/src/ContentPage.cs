/*
 * Provides a page type that exposes the gesture events, command properties and command-parameter
 * properties defined by GestureHandler as if they were its own members. Each event's add and
 * remove accessors forward the subscription to one GestureHandler, which the page creates on first
 * use and passes itself to, and then raise PropertyChanged under the event's name. Each command
 * and parameter property reuses a BindableProperty object from the GestureHandler type and stores
 * its value on this page through GetValue and SetValue. Reading or setting these properties never
 * creates the handler; only subscribing to or unsubscribing from an event does. The constructor
 * attaches LoadedHelper's static handlers to the page's Loaded and Unloaded events.
 */
using System;
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace CALVINEX.Gestures
{
	/// <summary>
	/// The class has the same name as the MAUI page it extends, so the base type is written with
	/// its full namespace. Unqualified uses of ContentPage inside CALVINEX.Gestures resolve to this
	/// class.
	/// </summary>
	public class ContentPage : Microsoft.Maui.Controls.ContentPage, IGestureAwareControl
	{
		/// <summary>
		/// No gesture setup happens here. The constructor only subscribes to the lifecycle events,
		/// and the GestureHandler waits until an event accessor first needs it.
		/// </summary>
		public ContentPage ()
		{
			// The handlers are static methods on LoadedHelper, so the page is passed to them only
			// as the event sender and the subscription holds no other instance state.
			Loaded += LoadedHelper.Element_Loaded;
			Unloaded += LoadedHelper.Element_Unloaded;
		}

		/// <summary>
		/// Stays null until the GestureHandler property is first read. Only that getter assigns it.
		/// </summary>
		GestureHandler? gestureHandler;
		/// <summary>
		/// Every event accessor below reads this property, so the first subscription to any gesture
		/// event creates the handler. Every later subscription reuses the same instance.
		/// </summary>
		public GestureHandler GestureHandler
		{
			get
			{
				// The null-coalescing assignment creates the handler once, passes it this page,
				// and returns the stored instance on every later read.
				return gestureHandler ??= new GestureHandler(this);
			}
		}

		/// <summary>
		/// This accessor pattern repeats for every event in the class. Handlers are stored on the
		/// GestureHandler rather than on the page, so the page keeps no delegate list of its own.
		/// </summary>
		public event EventHandler<Gestures.DownUpEventArgs> Down
		{
			add
			{
				// The handler is added before the notification below, so code that reacts to the
				// PropertyChanged event already sees the new subscription on the GestureHandler.
				GestureHandler.Down += value;
				// PropertyChanged is raised under the event's name, not a bindable property's
				// name, and it fires on every add whether or not the handler was already
				// subscribed.
				OnPropertyChanged (nameof (Down));
			}
			remove
			{
				// Removing a delegate that was never added leaves the handler's list unchanged,
				// but the notification on the next line is still raised.
				GestureHandler.Down -= value;
				OnPropertyChanged(nameof(Down));
			}
		}

		/// <summary>
		/// Inside the class, GestureHandler.X names a static member of the GestureHandler type, not
		/// the lazily created instance. This field is therefore the same BindableProperty object
		/// the handler type defines. Exposing it under the name DownCommandProperty lets MAUI's
		/// lookup by member name plus "Property" find it on this page.
		/// </summary>
		public static readonly Microsoft.Maui.Controls.BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;
		public System.Windows.Input.ICommand? DownCommand
		{
			// The value is read from this page's own property store, so the handler does not need
			// to exist. The cast assumes the stored value is null or an ICommand, and any other
			// type fails with an InvalidCastException.
			get => (System.Windows.Input.ICommand?)GetValue (GestureHandler.DownCommandProperty);
			// SetValue writes to this page, and any bindings or property-changed callbacks
			// registered on the shared BindableProperty run against the page. The GestureHandler
			// instance is not created or touched here.
			set => SetValue (GestureHandler.DownCommandProperty, value);
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;
		/// <summary>
		/// Unlike the command getters, this one returns the stored object without a cast, so it
		/// accepts a value of any type, including null.
		/// </summary>
		public object? DownCommandParameter
		{
			get => GetValue (GestureHandler.DownCommandParameterProperty);
			set => SetValue (GestureHandler.DownCommandParameterProperty, value);
		}

		/// <summary>
		/// Up follows the same forwarding and notification order as Down and takes the same
		/// DownUpEventArgs type.
		/// </summary>
		public event EventHandler<Gestures.DownUpEventArgs> Up
		{
			add
			{
				GestureHandler.Up += value;
				OnPropertyChanged (nameof (Up));
			}
			remove
			{
				GestureHandler.Up -= value;
				OnPropertyChanged (nameof (Up));
			}
		}

		/// <summary>
		/// The Up command and parameter fields alias the GestureHandler type's static properties,
		/// just as the Down fields do.
		/// </summary>
		public static readonly Microsoft.Maui.Controls.BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;
		public System.Windows.Input.ICommand? UpCommand
		{
			get => (System.Windows.Input.ICommand?)GetValue (GestureHandler.UpCommandProperty);
			set => SetValue (GestureHandler.UpCommandProperty, value);
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;
		public object? UpCommandParameter
		{
			get => GetValue (GestureHandler.UpCommandParameterProperty);
			set => SetValue (GestureHandler.UpCommandParameterProperty, value);
		}

		/// <summary>
		/// Tapping, Tapped and DoubleTapped all use TapEventArgs. Each one has its own command and
		/// parameter properties, so binding one of them leaves the other two unset.
		/// </summary>
		public event EventHandler<Gestures.TapEventArgs> Tapping
		{
			add
			{
				GestureHandler.Tapping += value;
				OnPropertyChanged (nameof (Tapping));
			}
			remove
			{
				GestureHandler.Tapping -= value;
				OnPropertyChanged (nameof (Tapping));
			}
		}

		/// <summary>
		/// The field takes its value when the class's static fields are initialized, so it refers
		/// to the BindableProperty object GestureHandler holds at that time.
		/// </summary>
		public static readonly Microsoft.Maui.Controls.BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;
		public System.Windows.Input.ICommand? TappingCommand
		{
			get => (System.Windows.Input.ICommand?)GetValue (GestureHandler.TappingCommandProperty);
			set => SetValue (GestureHandler.TappingCommandProperty, value);
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;
		public object? TappingCommandParameter
		{
			get => GetValue (GestureHandler.TappingCommandParameterProperty);
			set => SetValue (GestureHandler.TappingCommandParameterProperty, value);
		}

		/// <summary>
		/// Tapped is forwarded to a separate event on the handler from Tapping, so subscribing to
		/// one does not subscribe to the other.
		/// </summary>
		public event EventHandler<Gestures.TapEventArgs> Tapped
		{
			add
			{
				GestureHandler.Tapped += value;
				OnPropertyChanged (nameof (Tapped));
			}
			remove
			{
				GestureHandler.Tapped -= value;
				OnPropertyChanged (nameof (Tapped));
			}
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;
		public System.Windows.Input.ICommand? TappedCommand
		{
			get => (System.Windows.Input.ICommand?)GetValue (GestureHandler.TappedCommandProperty);
			set => SetValue (GestureHandler.TappedCommandProperty, value);
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;
		public object? TappedCommandParameter
		{
			get => GetValue (GestureHandler.TappedCommandParameterProperty);
			set => SetValue (GestureHandler.TappedCommandParameterProperty, value);
		}

		/// <summary>
		/// DoubleTapped keeps its own subscription list on the handler, separate from Tapped, even
		/// though both use TapEventArgs.
		/// </summary>
		public event EventHandler<Gestures.TapEventArgs> DoubleTapped
		{
			add
			{
				GestureHandler.DoubleTapped += value;
				OnPropertyChanged (nameof (DoubleTapped));
			}
			remove
			{
				GestureHandler.DoubleTapped -= value;
				OnPropertyChanged (nameof (DoubleTapped));
			}
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;
		public System.Windows.Input.ICommand? DoubleTappedCommand
		{
			get => (System.Windows.Input.ICommand?)GetValue (GestureHandler.DoubleTappedCommandProperty);
			set => SetValue (GestureHandler.DoubleTappedCommandProperty, value);
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;
		public object? DoubleTappedCommandParameter
		{
			get => GetValue (GestureHandler.DoubleTappedCommandParameterProperty);
			set => SetValue (GestureHandler.DoubleTappedCommandParameterProperty, value);
		}

		/// <summary>
		/// LongPressing and LongPressed share LongPressEventArgs but are separate events on the
		/// handler, each with its own command pair below.
		/// </summary>
		public event EventHandler<Gestures.LongPressEventArgs> LongPressing
		{
			add
			{
				GestureHandler.LongPressing += value;
				OnPropertyChanged (nameof (LongPressing));
			}
			remove
			{
				GestureHandler.LongPressing -= value;
				OnPropertyChanged (nameof (LongPressing));
			}
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;
		public System.Windows.Input.ICommand? LongPressingCommand
		{
			get => (System.Windows.Input.ICommand?)GetValue (GestureHandler.LongPressingCommandProperty);
			set => SetValue (GestureHandler.LongPressingCommandProperty, value);
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;
		public object? LongPressingCommandParameter
		{
			get => GetValue (GestureHandler.LongPressingCommandParameterProperty);
			set => SetValue (GestureHandler.LongPressingCommandParameterProperty, value);
		}

		/// <summary>
		/// Same forwarding pattern as LongPressing. The notification uses the name "LongPressed",
		/// so a listener can tell which of the two events changed.
		/// </summary>
		public event EventHandler<Gestures.LongPressEventArgs> LongPressed
		{
			add
			{
				GestureHandler.LongPressed += value;
				OnPropertyChanged (nameof (LongPressed));
			}
			remove
			{
				GestureHandler.LongPressed -= value;
				OnPropertyChanged (nameof (LongPressed));
			}
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;
		public System.Windows.Input.ICommand? LongPressedCommand
		{
			get => (System.Windows.Input.ICommand?)GetValue (GestureHandler.LongPressedCommandProperty);
			set => SetValue (GestureHandler.LongPressedCommandProperty, value);
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;
		public object? LongPressedCommandParameter
		{
			get => GetValue (GestureHandler.LongPressedCommandParameterProperty);
			set => SetValue (GestureHandler.LongPressedCommandParameterProperty, value);
		}

		/// <summary>
		/// Pinching and Pinched both carry PinchEventArgs and forward to separate events on the
		/// handler.
		/// </summary>
		public event EventHandler<Gestures.PinchEventArgs> Pinching
		{
			add
			{
				GestureHandler.Pinching += value;
				OnPropertyChanged (nameof (Pinching));
			}
			remove
			{
				GestureHandler.Pinching -= value;
				OnPropertyChanged (nameof (Pinching));
			}
		}

		/// <summary>
		/// The getter and setter go to the page's property store, so a binding on PinchingCommand
		/// works even when no Pinching handler has been attached and the handler has not been
		/// created.
		/// </summary>
		public static readonly Microsoft.Maui.Controls.BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;
		public System.Windows.Input.ICommand? PinchingCommand
		{
			get => (System.Windows.Input.ICommand?)GetValue (GestureHandler.PinchingCommandProperty);
			set => SetValue (GestureHandler.PinchingCommandProperty, value);
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;
		public object? PinchingCommandParameter
		{
			get => GetValue (GestureHandler.PinchingCommandParameterProperty);
			set => SetValue (GestureHandler.PinchingCommandParameterProperty, value);
		}

		/// <summary>
		/// Pinched follows the same order as the other events: the handler's list is updated first,
		/// then PropertyChanged is raised.
		/// </summary>
		public event EventHandler<Gestures.PinchEventArgs> Pinched
		{
			add
			{
				GestureHandler.Pinched += value;
				OnPropertyChanged (nameof (Pinched));
			}
			remove
			{
				GestureHandler.Pinched -= value;
				OnPropertyChanged (nameof (Pinched));
			}
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;
		public System.Windows.Input.ICommand? PinchedCommand
		{
			get => (System.Windows.Input.ICommand?)GetValue (GestureHandler.PinchedCommandProperty);
			set => SetValue (GestureHandler.PinchedCommandProperty, value);
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;
		public object? PinchedCommandParameter
		{
			get => GetValue (GestureHandler.PinchedCommandParameterProperty);
			set => SetValue (GestureHandler.PinchedCommandParameterProperty, value);
		}

		/// <summary>
		/// Panning and Panned both take PanEventArgs and forward to separate events on the handler.
		/// </summary>
		public event EventHandler<Gestures.PanEventArgs> Panning
		{
			add
			{
				GestureHandler.Panning += value;
				OnPropertyChanged (nameof (Panning));
			}
			remove
			{
				GestureHandler.Panning -= value;
				OnPropertyChanged (nameof (Panning));
			}
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;
		public System.Windows.Input.ICommand? PanningCommand
		{
			get => (System.Windows.Input.ICommand?)GetValue (GestureHandler.PanningCommandProperty);
			set => SetValue (GestureHandler.PanningCommandProperty, value);
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;
		public object? PanningCommandParameter
		{
			get => GetValue (GestureHandler.PanningCommandParameterProperty);
			set => SetValue (GestureHandler.PanningCommandParameterProperty, value);
		}

		/// <summary>
		/// Panned is separate from Panning on the handler, and each has its own command and
		/// parameter properties.
		/// </summary>
		public event EventHandler<Gestures.PanEventArgs> Panned
		{
			add
			{
				GestureHandler.Panned += value;
				OnPropertyChanged (nameof (Panned));
			}
			remove
			{
				GestureHandler.Panned -= value;
				OnPropertyChanged (nameof (Panned));
			}
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;
		public System.Windows.Input.ICommand? PannedCommand
		{
			get => (System.Windows.Input.ICommand?)GetValue (GestureHandler.PannedCommandProperty);
			set => SetValue (GestureHandler.PannedCommandProperty, value);
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;
		public object? PannedCommandParameter
		{
			get => GetValue (GestureHandler.PannedCommandParameterProperty);
			set => SetValue (GestureHandler.PannedCommandParameterProperty, value);
		}

		/// <summary>
		/// Swiped is the only event in the class that uses SwipeEventArgs. Its command and
		/// parameter pair follows the same aliasing scheme as the others.
		/// </summary>
		public event EventHandler<Gestures.SwipeEventArgs> Swiped
		{
			add
			{
				GestureHandler.Swiped += value;
				OnPropertyChanged (nameof (Swiped));
			}
			remove
			{
				GestureHandler.Swiped -= value;
				OnPropertyChanged (nameof (Swiped));
			}
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;
		public System.Windows.Input.ICommand? SwipedCommand
		{
			get => (System.Windows.Input.ICommand?)GetValue (GestureHandler.SwipedCommandProperty);
			set => SetValue (GestureHandler.SwipedCommandProperty, value);
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;
		public object? SwipedCommandParameter
		{
			get => GetValue (GestureHandler.SwipedCommandParameterProperty);
			set => SetValue (GestureHandler.SwipedCommandParameterProperty, value);
		}

		/// <summary>
		/// Rotating and Rotated both use RotateEventArgs and forward to separate events on the
		/// handler.
		/// </summary>
		public event EventHandler<Gestures.RotateEventArgs> Rotating
		{
			add
			{
				GestureHandler.Rotating += value;
				OnPropertyChanged (nameof (Rotating));
			}
			remove
			{
				GestureHandler.Rotating -= value;
				OnPropertyChanged (nameof (Rotating));
			}
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;
		public System.Windows.Input.ICommand? RotatingCommand
		{
			get => (System.Windows.Input.ICommand?)GetValue (GestureHandler.RotatingCommandProperty);
			set => SetValue (GestureHandler.RotatingCommandProperty, value);
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;
		public object? RotatingCommandParameter
		{
			get => GetValue (GestureHandler.RotatingCommandParameterProperty);
			set => SetValue (GestureHandler.RotatingCommandParameterProperty, value);
		}

		/// <summary>
		/// Removing a Rotated handler raises the notification just as adding one does, so listeners
		/// see both changes.
		/// </summary>
		public event EventHandler<Gestures.RotateEventArgs> Rotated
		{
			add
			{
				GestureHandler.Rotated += value;
				OnPropertyChanged (nameof (Rotated));
			}
			remove
			{
				GestureHandler.Rotated -= value;
				OnPropertyChanged (nameof (Rotated));
			}
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;
		public System.Windows.Input.ICommand? RotatedCommand
		{
			get => (System.Windows.Input.ICommand?)GetValue (GestureHandler.RotatedCommandProperty);
			set => SetValue (GestureHandler.RotatedCommandProperty, value);
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;
		public object? RotatedCommandParameter
		{
			get => GetValue (GestureHandler.RotatedCommandParameterProperty);
			set => SetValue (GestureHandler.RotatedCommandParameterProperty, value);
		}

		/// <summary>
		/// The three mouse events share Gestures.MouseEventArgs. The namespace prefix names the
		/// gesture library's type explicitly.
		/// </summary>
		public event EventHandler<Gestures.MouseEventArgs> MouseEntered
		{
			add
			{
				GestureHandler.MouseEntered += value;
				OnPropertyChanged (nameof (MouseEntered));
			}
			remove
			{
				GestureHandler.MouseEntered -= value;
				OnPropertyChanged (nameof (MouseEntered));
			}
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;
		public System.Windows.Input.ICommand? MouseEnteredCommand
		{
			get => (System.Windows.Input.ICommand?)GetValue (GestureHandler.MouseEnteredCommandProperty);
			set => SetValue (GestureHandler.MouseEnteredCommandProperty, value);
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;
		public object? MouseEnteredCommandParameter
		{
			get => GetValue (GestureHandler.MouseEnteredCommandParameterProperty);
			set => SetValue (GestureHandler.MouseEnteredCommandParameterProperty, value);
		}

		/// <summary>
		/// MouseMoved follows the same lazy creation rule: the handler is created the first time
		/// any handler is attached here, if no other event has created it already.
		/// </summary>
		public event EventHandler<Gestures.MouseEventArgs> MouseMoved
		{
			add
			{
				GestureHandler.MouseMoved += value;
				OnPropertyChanged (nameof (MouseMoved));
			}
			remove
			{
				GestureHandler.MouseMoved -= value;
				OnPropertyChanged (nameof (MouseMoved));
			}
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;
		public System.Windows.Input.ICommand? MouseMovedCommand
		{
			get => (System.Windows.Input.ICommand?)GetValue (GestureHandler.MouseMovedCommandProperty);
			set => SetValue (GestureHandler.MouseMovedCommandProperty, value);
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;
		public object? MouseMovedCommandParameter
		{
			get => GetValue (GestureHandler.MouseMovedCommandParameterProperty);
			set => SetValue (GestureHandler.MouseMovedCommandParameterProperty, value);
		}

		/// <summary>
		/// MouseExited keeps its own subscriber list on the handler, separate from MouseEntered and
		/// MouseMoved.
		/// </summary>
		public event EventHandler<Gestures.MouseEventArgs> MouseExited
		{
			add
			{
				GestureHandler.MouseExited += value;
				OnPropertyChanged (nameof (MouseExited));
			}
			remove
			{
				GestureHandler.MouseExited -= value;
				OnPropertyChanged (nameof (MouseExited));
			}
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;
		public System.Windows.Input.ICommand? MouseExitedCommand
		{
			get => (System.Windows.Input.ICommand?)GetValue (GestureHandler.MouseExitedCommandProperty);
			set => SetValue (GestureHandler.MouseExitedCommandProperty, value);
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;
		public object? MouseExitedCommandParameter
		{
			get => GetValue (GestureHandler.MouseExitedCommandParameterProperty);
			set => SetValue (GestureHandler.MouseExitedCommandParameterProperty, value);
		}

		/// <summary>
		/// ScrollWheelChanged uses ScrollWheelEventArgs. Its name ends in "Changed", but it is an
		/// ordinary forwarded event like the others, not a bindable property notification.
		/// </summary>
		public event EventHandler<Gestures.ScrollWheelEventArgs> ScrollWheelChanged
		{
			add
			{
				GestureHandler.ScrollWheelChanged += value;
				OnPropertyChanged (nameof (ScrollWheelChanged));
			}
			remove
			{
				GestureHandler.ScrollWheelChanged -= value;
				OnPropertyChanged (nameof (ScrollWheelChanged));
			}
		}

		/// <summary>
		/// As with every command field here, this one is an alias of the GestureHandler type's
		/// static BindableProperty, not a new registration.
		/// </summary>
		public static readonly Microsoft.Maui.Controls.BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;
		public System.Windows.Input.ICommand? ScrollWheelChangedCommand
		{
			get => (System.Windows.Input.ICommand?)GetValue (GestureHandler.ScrollWheelChangedCommandProperty);
			set => SetValue (GestureHandler.ScrollWheelChangedCommandProperty, value);
		}

		public static readonly Microsoft.Maui.Controls.BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;
		public object? ScrollWheelChangedCommandParameter
		{
			// This is the last parameter property. Like the others, it stores its value on this
			// page through the shared BindableProperty and returns it uncast.
			get => GetValue (GestureHandler.ScrollWheelChangedCommandParameterProperty);
			set => SetValue (GestureHandler.ScrollWheelChangedCommandParameterProperty, value);
		}
	}
}
