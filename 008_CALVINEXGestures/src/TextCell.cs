/*
 * Adds this library's gesture events and bindable commands to a standard MAUI text cell by routing
 * them to one GestureHandler that is created on first use. Each of the eighteen gestures gets
 * three members: an event whose add and remove go straight to the handler's event of the same
 * name, an ICommand property, and an object parameter property. The two properties store their
 * values in this cell's own bindable store, under keys defined statically on the GestureHandler
 * type. The static fields at the end publish those same keys under this class, so bindings and
 * styles can name them through TextCell. Apart from those bindable values, the only state this
 * class keeps is the handler reference.
 */
using System;
using System.Windows.Input;

namespace CALVINEX.Gestures;

/// <summary>
/// Deriving from the MAUI TextCell keeps its own text and detail behaviour untouched. The gesture
/// members here only add to it and override nothing except by name hiding in the static fields.
/// </summary>
public class TextCell : Microsoft.Maui.Controls.TextCell, IGestureAwareControl
{
	/// <summary>
	/// Stays null until the GestureHandler getter first runs. Only that getter assigns it, and it
	/// never replaces an existing instance.
	/// </summary>
	private GestureHandler gestureHandler;
	/// <summary>
	/// The null-coalescing assignment builds the handler on first read, passing this cell to it,
	/// and returns that same instance on every later read. Subscribing to or unsubscribing from any
	/// event below reads this property, so the first such call is what creates the handler. Reading
	/// or setting a command property does not create it.
	/// </summary>
	public GestureHandler GestureHandler => gestureHandler ??= new GestureHandler(this);


	/// <summary>
	/// The delegate is stored on the handler's Down event, not on this cell, so removing it must
	/// also go through here. After every add or remove, OnPropertyChanged is raised with the
	/// event's name, which tells any PropertyChanged listener that the subscribers for this gesture
	/// changed. Down and Up share DownUpEventArgs.
	/// </summary>
	public event EventHandler<DownUpEventArgs> Down { add { GestureHandler.Down += value; OnPropertyChanged(nameof(Down)); } remove { GestureHandler.Down -= value; OnPropertyChanged(nameof(Down)); } }
	/// <summary>
	/// Reads and writes this cell's bindable value under the static DownCommandProperty key of the
	/// GestureHandler type. Because that member is static, the name resolves to the type rather
	/// than to the instance property of the same name, so the handler is not created. The cast
	/// throws on read if a non-ICommand was stored. With nothing set, it returns the key's declared
	/// default.
	/// </summary>
	public ICommand DownCommand { get => (ICommand)GetValue(GestureHandler.DownCommandProperty); set => SetValue(GestureHandler.DownCommandProperty, value); }
	/// <summary>
	/// The parameter is stored as a plain object next to its command and is never cast. Every
	/// Command and CommandParameter pair below repeats this pattern with its own gesture's keys.
	/// </summary>
	public object DownCommandParameter { get => GetValue(GestureHandler.DownCommandParameterProperty); set => SetValue(GestureHandler.DownCommandParameterProperty, value); }
	/// <summary>
	/// Up mirrors Down: same DownUpEventArgs and the same PropertyChanged notification on each add
	/// or remove.
	/// </summary>
	public event EventHandler<DownUpEventArgs> Up { add { GestureHandler.Up += value; OnPropertyChanged(nameof(Up)); } remove { GestureHandler.Up -= value; OnPropertyChanged(nameof(Up)); } }
	public ICommand UpCommand { get => (ICommand)GetValue(GestureHandler.UpCommandProperty); set => SetValue(GestureHandler.UpCommandProperty, value); }
	public object UpCommandParameter { get => GetValue(GestureHandler.UpCommandParameterProperty); set => SetValue(GestureHandler.UpCommandParameterProperty, value); }
	/// <summary>
	/// Tapping, Tapped and DoubleTapped all carry TapEventArgs, so one handler method can be
	/// attached to any of the three.
	/// </summary>
	public event EventHandler<TapEventArgs> Tapping { add { GestureHandler.Tapping += value; OnPropertyChanged(nameof(Tapping)); } remove { GestureHandler.Tapping -= value; OnPropertyChanged(nameof(Tapping)); } }
	public ICommand TappingCommand { get => (ICommand)GetValue(GestureHandler.TappingCommandProperty); set => SetValue(GestureHandler.TappingCommandProperty, value); }
	public object TappingCommandParameter { get => GetValue(GestureHandler.TappingCommandParameterProperty); set => SetValue(GestureHandler.TappingCommandParameterProperty, value); }
	public event EventHandler<TapEventArgs> Tapped { add { GestureHandler.Tapped += value; OnPropertyChanged(nameof(Tapped)); } remove { GestureHandler.Tapped -= value; OnPropertyChanged(nameof(Tapped)); } }
	public ICommand TappedCommand { get => (ICommand)GetValue(GestureHandler.TappedCommandProperty); set => SetValue(GestureHandler.TappedCommandProperty, value); }
	public object TappedCommandParameter { get => GetValue(GestureHandler.TappedCommandParameterProperty); set => SetValue(GestureHandler.TappedCommandParameterProperty, value); }
	/// <summary>
	/// DoubleTapped has its own pair of keys, separate from Tapped, so binding one command does not
	/// set the other.
	/// </summary>
	public event EventHandler<TapEventArgs> DoubleTapped { add { GestureHandler.DoubleTapped += value; OnPropertyChanged(nameof(DoubleTapped)); } remove { GestureHandler.DoubleTapped -= value; OnPropertyChanged(nameof(DoubleTapped)); } }
	public ICommand DoubleTappedCommand { get => (ICommand)GetValue(GestureHandler.DoubleTappedCommandProperty); set => SetValue(GestureHandler.DoubleTappedCommandProperty, value); }
	public object DoubleTappedCommandParameter { get => GetValue(GestureHandler.DoubleTappedCommandParameterProperty); set => SetValue(GestureHandler.DoubleTappedCommandParameterProperty, value); }
	/// <summary>
	/// LongPressing and LongPressed share LongPressEventArgs, following the same in-progress and
	/// finished naming as pinch, pan and rotate.
	/// </summary>
	public event EventHandler<LongPressEventArgs> LongPressing { add { GestureHandler.LongPressing += value; OnPropertyChanged(nameof(LongPressing)); } remove { GestureHandler.LongPressing -= value; OnPropertyChanged(nameof(LongPressing)); } }
	public ICommand LongPressingCommand { get => (ICommand)GetValue(GestureHandler.LongPressingCommandProperty); set => SetValue(GestureHandler.LongPressingCommandProperty, value); }
	public object LongPressingCommandParameter { get => GetValue(GestureHandler.LongPressingCommandParameterProperty); set => SetValue(GestureHandler.LongPressingCommandParameterProperty, value); }
	public event EventHandler<LongPressEventArgs> LongPressed { add { GestureHandler.LongPressed += value; OnPropertyChanged(nameof(LongPressed)); } remove { GestureHandler.LongPressed -= value; OnPropertyChanged(nameof(LongPressed)); } }
	public ICommand LongPressedCommand { get => (ICommand)GetValue(GestureHandler.LongPressedCommandProperty); set => SetValue(GestureHandler.LongPressedCommandProperty, value); }
	public object LongPressedCommandParameter { get => GetValue(GestureHandler.LongPressedCommandParameterProperty); set => SetValue(GestureHandler.LongPressedCommandParameterProperty, value); }
	/// <summary>
	/// Pinching and Pinched both use PinchEventArgs, so a single method can handle both the ongoing
	/// and final notifications.
	/// </summary>
	public event EventHandler<PinchEventArgs> Pinching { add { GestureHandler.Pinching += value; OnPropertyChanged(nameof(Pinching)); } remove { GestureHandler.Pinching -= value; OnPropertyChanged(nameof(Pinching)); } }
	public ICommand PinchingCommand { get => (ICommand)GetValue(GestureHandler.PinchingCommandProperty); set => SetValue(GestureHandler.PinchingCommandProperty, value); }
	public object PinchingCommandParameter { get => GetValue(GestureHandler.PinchingCommandParameterProperty); set => SetValue(GestureHandler.PinchingCommandParameterProperty, value); }
	public event EventHandler<PinchEventArgs> Pinched { add { GestureHandler.Pinched += value; OnPropertyChanged(nameof(Pinched)); } remove { GestureHandler.Pinched -= value; OnPropertyChanged(nameof(Pinched)); } }
	public ICommand PinchedCommand { get => (ICommand)GetValue(GestureHandler.PinchedCommandProperty); set => SetValue(GestureHandler.PinchedCommandProperty, value); }
	public object PinchedCommandParameter { get => GetValue(GestureHandler.PinchedCommandParameterProperty); set => SetValue(GestureHandler.PinchedCommandParameterProperty, value); }
	/// <summary>
	/// Panning and Panned share PanEventArgs, the same way the pinch pair does.
	/// </summary>
	public event EventHandler<PanEventArgs> Panning { add { GestureHandler.Panning += value; OnPropertyChanged(nameof(Panning)); } remove { GestureHandler.Panning -= value; OnPropertyChanged(nameof(Panning)); } }
	public ICommand PanningCommand { get => (ICommand)GetValue(GestureHandler.PanningCommandProperty); set => SetValue(GestureHandler.PanningCommandProperty, value); }
	public object PanningCommandParameter { get => GetValue(GestureHandler.PanningCommandParameterProperty); set => SetValue(GestureHandler.PanningCommandParameterProperty, value); }
	public event EventHandler<PanEventArgs> Panned { add { GestureHandler.Panned += value; OnPropertyChanged(nameof(Panned)); } remove { GestureHandler.Panned -= value; OnPropertyChanged(nameof(Panned)); } }
	public ICommand PannedCommand { get => (ICommand)GetValue(GestureHandler.PannedCommandProperty); set => SetValue(GestureHandler.PannedCommandProperty, value); }
	public object PannedCommandParameter { get => GetValue(GestureHandler.PannedCommandParameterProperty); set => SetValue(GestureHandler.PannedCommandParameterProperty, value); }
	/// <summary>
	/// Swiped has no in-progress partner, unlike pinch, pan, rotate and long press, which each pair
	/// an -ing event with an -ed event.
	/// </summary>
	public event EventHandler<SwipeEventArgs> Swiped { add { GestureHandler.Swiped += value; OnPropertyChanged(nameof(Swiped)); } remove { GestureHandler.Swiped -= value; OnPropertyChanged(nameof(Swiped)); } }
	public ICommand SwipedCommand { get => (ICommand)GetValue(GestureHandler.SwipedCommandProperty); set => SetValue(GestureHandler.SwipedCommandProperty, value); }
	public object SwipedCommandParameter { get => GetValue(GestureHandler.SwipedCommandParameterProperty); set => SetValue(GestureHandler.SwipedCommandParameterProperty, value); }
	/// <summary>
	/// Rotating and Rotated share RotateEventArgs.
	/// </summary>
	public event EventHandler<RotateEventArgs> Rotating { add { GestureHandler.Rotating += value; OnPropertyChanged(nameof(Rotating)); } remove { GestureHandler.Rotating -= value; OnPropertyChanged(nameof(Rotating)); } }
	public ICommand RotatingCommand { get => (ICommand)GetValue(GestureHandler.RotatingCommandProperty); set => SetValue(GestureHandler.RotatingCommandProperty, value); }
	public object RotatingCommandParameter { get => GetValue(GestureHandler.RotatingCommandParameterProperty); set => SetValue(GestureHandler.RotatingCommandParameterProperty, value); }
	public event EventHandler<RotateEventArgs> Rotated { add { GestureHandler.Rotated += value; OnPropertyChanged(nameof(Rotated)); } remove { GestureHandler.Rotated -= value; OnPropertyChanged(nameof(Rotated)); } }
	public ICommand RotatedCommand { get => (ICommand)GetValue(GestureHandler.RotatedCommandProperty); set => SetValue(GestureHandler.RotatedCommandProperty, value); }
	public object RotatedCommandParameter { get => GetValue(GestureHandler.RotatedCommandParameterProperty); set => SetValue(GestureHandler.RotatedCommandParameterProperty, value); }
	/// <summary>
	/// MouseEntered, MouseMoved and MouseExited all carry MouseEventArgs, so one method can track
	/// the pointer across all three.
	/// </summary>
	public event EventHandler<MouseEventArgs> MouseEntered { add { GestureHandler.MouseEntered += value; OnPropertyChanged(nameof(MouseEntered)); } remove { GestureHandler.MouseEntered -= value; OnPropertyChanged(nameof(MouseEntered)); } }
	public ICommand MouseEnteredCommand { get => (ICommand)GetValue(GestureHandler.MouseEnteredCommandProperty); set => SetValue(GestureHandler.MouseEnteredCommandProperty, value); }
	public object MouseEnteredCommandParameter { get => GetValue(GestureHandler.MouseEnteredCommandParameterProperty); set => SetValue(GestureHandler.MouseEnteredCommandParameterProperty, value); }
	public event EventHandler<MouseEventArgs> MouseMoved { add { GestureHandler.MouseMoved += value; OnPropertyChanged(nameof(MouseMoved)); } remove { GestureHandler.MouseMoved -= value; OnPropertyChanged(nameof(MouseMoved)); } }
	public ICommand MouseMovedCommand { get => (ICommand)GetValue(GestureHandler.MouseMovedCommandProperty); set => SetValue(GestureHandler.MouseMovedCommandProperty, value); }
	public object MouseMovedCommandParameter { get => GetValue(GestureHandler.MouseMovedCommandParameterProperty); set => SetValue(GestureHandler.MouseMovedCommandParameterProperty, value); }
	public event EventHandler<MouseEventArgs> MouseExited { add { GestureHandler.MouseExited += value; OnPropertyChanged(nameof(MouseExited)); } remove { GestureHandler.MouseExited -= value; OnPropertyChanged(nameof(MouseExited)); } }
	public ICommand MouseExitedCommand { get => (ICommand)GetValue(GestureHandler.MouseExitedCommandProperty); set => SetValue(GestureHandler.MouseExitedCommandProperty, value); }
	public object MouseExitedCommandParameter { get => GetValue(GestureHandler.MouseExitedCommandParameterProperty); set => SetValue(GestureHandler.MouseExitedCommandParameterProperty, value); }
	/// <summary>
	/// ScrollWheelChanged, with ScrollWheelEventArgs, is the last of the eighteen gestures. Like
	/// the others, each subscription change raises PropertyChanged under its own name.
	/// </summary>
	public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged { add { GestureHandler.ScrollWheelChanged += value; OnPropertyChanged(nameof(ScrollWheelChanged)); } remove { GestureHandler.ScrollWheelChanged -= value; OnPropertyChanged(nameof(ScrollWheelChanged)); } }
	public ICommand ScrollWheelChangedCommand { get => (ICommand)GetValue(GestureHandler.ScrollWheelChangedCommandProperty); set => SetValue(GestureHandler.ScrollWheelChangedCommandProperty, value); }
	public object ScrollWheelChangedCommandParameter { get => GetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty); set => SetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty, value); }
	/// <summary>
	/// The new modifier hides any inherited member of the same name. It republishes
	/// GestureHandler's key under this class. The field holds a reference to the same
	/// BindableProperty object, so a value set through TextCell.DownCommandProperty is exactly what
	/// DownCommand reads. Reading GestureHandler's static members here means that type is
	/// initialized before these fields get their values.
	/// </summary>
	public new static readonly Microsoft.Maui.Controls.BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;
	/// <summary>
	/// The parameter key likewise points at the same object as the handler's, so bindings through
	/// either name reach one stored value per cell.
	/// </summary>
	public new static readonly Microsoft.Maui.Controls.BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;
	/// <summary>
	/// Every field from here on follows the same pattern. XAML and bindings locate a bindable
	/// property by the accessor's name plus the Property suffix, so each field's name must stay in
	/// step with its accessor above.
	/// </summary>
	public new static readonly Microsoft.Maui.Controls.BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;
	/// <summary>
	/// The three mouse keys, like the touch keys, are shared objects. Setting one on this cell
	/// changes only this cell's stored value, not other controls using the same key.
	/// </summary>
	public new static readonly Microsoft.Maui.Controls.BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;
	/// <summary>
	/// The scroll wheel pair closes the list. Adding a gesture needs a matching event, two
	/// accessors and two fields here, all pointing at GestureHandler members of the same names.
	/// </summary>
	public new static readonly Microsoft.Maui.Controls.BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;
	public new static readonly Microsoft.Maui.Controls.BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;
}
