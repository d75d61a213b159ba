/*
 * Extends the MAUI search bar with gesture and mouse input by handing every gesture event to one
 * GestureHandler owned by the control. The handler is created lazily on first use of the
 * GestureHandler property, and any event subscription triggers that. Each add or remove forwards
 * the delegate to the handler's matching event and then raises PropertyChanged with the event's
 * name. Each command and command-parameter property reads and writes through a BindableProperty
 * taken from GestureHandler's static fields, so values are stored on this control and can be
 * data-bound. The constructor also attaches the Loaded and Unloaded events to handlers in
 * LoadedHelper.
 */
using System.Windows.Input;
using System.ComponentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using System;

namespace CALVINEX.Gestures
{
    /// <summary>
    /// 輸入框
    /// </summary>
    public class SearchBar : Microsoft.Maui.Controls.SearchBar, IGestureAwareControl
	{
		/// <summary>
		/// Backing store for the lazily created handler; it stays null until the GestureHandler
		/// getter is first read, and none of the command or parameter properties read it.
		/// </summary>
		private GestureHandler gestureHandler;

		/// <summary>
		/// Only wires lifecycle events; the gesture handler is not built here, so a search bar that
		/// never has a gesture event subscribed never creates one in this class.
		/// </summary>
		public SearchBar()
		{
			// The helper's handler gets this control as the sender, so one shared handler method
			// can serve every control that subscribes it.
			this.Loaded += LoadedHelper.Element_Loaded;
			// Subscribed together with Loaded so that whatever LoadedHelper does on load has a
			// matching call when the control leaves the visual tree.
			this.Unloaded += LoadedHelper.Element_Unloaded;

		}
        /// <summary>
        /// 手勢處理器
        /// </summary>
        public GestureHandler GestureHandler
		{
			// Every event accessor below goes through this getter rather than the field, so the
			// first subscription to any gesture event is what creates the handler.
			get
			{
				// The null-coalescing assignment builds the handler once, passing this control,
				// and returns that same instance on every later read; all events then share one
				// handler and one set of subscriptions.
				return gestureHandler ?? (gestureHandler = new GestureHandler(this));
			}
		}
		#region Events And Commands

		/// <summary>
		/// 按下
		/// </summary>
		public event EventHandler<DownUpEventArgs> Down
		{
			// Adding a delegate goes through the GestureHandler getter, so the handler exists
			// after the first subscription even if the delegate is later removed.
			add
			{
				// The delegate is stored on the handler's event, not on this class, so the handler
				// decides when it is raised.
				GestureHandler.Down += value;
				// Raised after the forward, so a listener to PropertyChanged that checks for
				// "Down" sees the subscription already in place; the name is the event's, not that
				// of a bindable property.
				this.OnPropertyChanged(nameof(Down));
			}
			// Removal mirrors add: forward first, then notify with the same name.
			remove
			{
				// The notification below runs on every removal, even when the delegate was never
				// subscribed.
				GestureHandler.Down -= value;
				// Listeners learn of both additions and removals under one name, so they can
				// re-check the subscription state either way.
				this.OnPropertyChanged(nameof(Down));
			}
		}

		/// <summary>
		/// 按下命令
		/// </summary>
		public ICommand DownCommand
		{
			// The stored value is cast to ICommand; the key is the shared DownCommandProperty
			// field, so each control instance keeps its own value under it.
			get { return (ICommand)GetValue(DownCommandProperty); }
			// Setting this does not touch the gesture handler in this class; a command can be
			// assigned before any event is subscribed.
			set { SetValue(DownCommandProperty, value); }
		}

		/// <summary>
		/// 按下命令參數
		/// </summary>
		public object DownCommandParameter
		{
			// Parameters stay typed as object and are returned as stored, with no cast.
			get { return GetValue(DownCommandParameterProperty); }
			// Stored on this control under the key shared with GestureHandler, next to
			// DownCommand.
			set { SetValue(DownCommandParameterProperty, value); }
		}

		/// <summary>
		/// 抬起
		/// </summary>
		public event EventHandler<DownUpEventArgs> Up
		{
			add
			{
				// Same forwarding pattern as Down: the delegate goes to the handler's Up event and
				// also creates the handler if needed.
				GestureHandler.Up += value;
				// The notification carries "Up", keeping one name per event so listeners can tell
				// which subscription changed.
				this.OnPropertyChanged(nameof(Up));
			}
			remove
			{
				GestureHandler.Up -= value;
				this.OnPropertyChanged(nameof(Up));
			}
		}

		/// <summary>
		/// 抬起命令
		/// </summary>
		public ICommand UpCommand
		{
			// Command value for the Up gesture, read under the key taken from
			// GestureHandler.UpCommandProperty.
			get { return (ICommand)GetValue(UpCommandProperty); }
			set { SetValue(UpCommandProperty, value); }
		}

		/// <summary>
		/// 抬起命令參數
		/// </summary>
		public object UpCommandParameter
		{
			get { return GetValue(UpCommandParameterProperty); }
			set { SetValue(UpCommandParameterProperty, value); }
		}

		/// <summary>
		/// 輕碰
		/// </summary>
		public event EventHandler<TapEventArgs> Tapping
		{
			add
			{
				// Tapping handlers take TapEventArgs, the same argument type as Tapped and
				// DoubleTapped, so one method can be subscribed to all three.
				GestureHandler.Tapping += value;
				// Notifies under "Tapping", a separate name from "Tapped" even though both events
				// share an argument type.
				this.OnPropertyChanged(nameof(Tapping));
			}
			remove
			{
				GestureHandler.Tapping -= value;
				this.OnPropertyChanged(nameof(Tapping));
			}
		}

		/// <summary>
		/// 輕碰命令
		/// </summary>
		public ICommand TappingCommand
		{
			// Cast from the stored object; assigning a value that is not an ICommand would fail at
			// this cast when read, not when set, unless the BindableProperty definition checks the
			// type.
			get { return (ICommand)GetValue(TappingCommandProperty); }
			set { SetValue(TappingCommandProperty, value); }
		}

		/// <summary>
		/// 輕碰命令參數
		/// </summary>
		public object TappingCommandParameter
		{
			get { return GetValue(TappingCommandParameterProperty); }
			set { SetValue(TappingCommandParameterProperty, value); }
		}

		/// <summary>
		/// 輕點
		/// </summary>
		public event EventHandler<TapEventArgs> Tapped
		{
			add
			{
				// Forwarded to the handler's Tapped event; the order in which Tapping, Tapped and
				// DoubleTapped fire is decided by the handler.
				GestureHandler.Tapped += value;
				this.OnPropertyChanged(nameof(Tapped));
			}
			remove
			{
				GestureHandler.Tapped -= value;
				this.OnPropertyChanged(nameof(Tapped));
			}
		}

		/// <summary>
		/// 輕點命令
		/// </summary>
		public ICommand TappedCommand
		{
			// Command value for Tapped, kept separate from TappingCommand, so each can be bound to
			// a different command.
			get { return (ICommand)GetValue(TappedCommandProperty); }
			set { SetValue(TappedCommandProperty, value); }
		}

		/// <summary>
		/// 輕點命令參數
		/// </summary>
		public object TappedCommandParameter
		{
			get { return GetValue(TappedCommandParameterProperty); }
			set { SetValue(TappedCommandParameterProperty, value); }
		}

		/// <summary>
		/// 雙輕點
		/// </summary>
		public event EventHandler<TapEventArgs> DoubleTapped
		{
			add
			{
				// DoubleTapped shares the handler instance with Tapped, so both sets of
				// subscribers are served by the same handler.
				GestureHandler.DoubleTapped += value;
				this.OnPropertyChanged(nameof(DoubleTapped));
			}
			remove
			{
				GestureHandler.DoubleTapped -= value;
				this.OnPropertyChanged(nameof(DoubleTapped));
			}
		}

		/// <summary>
		/// 雙輕點命令
		/// </summary>
		public ICommand DoubleTappedCommand
		{
			// Read from the shared DoubleTappedCommandProperty key; a value bound here stays on
			// this control only.
			get { return (ICommand)GetValue(DoubleTappedCommandProperty); }
			set { SetValue(DoubleTappedCommandProperty, value); }
		}

		/// <summary>
		/// 雙輕點命令參數
		/// </summary>
		public object DoubleTappedCommandParameter
		{
			get { return GetValue(DoubleTappedCommandParameterProperty); }
			set { SetValue(DoubleTappedCommandParameterProperty, value); }
		}

		/// <summary>
		/// 長按中
		/// </summary>
		public event EventHandler<LongPressEventArgs> LongPressing
		{
			add
			{
				// LongPressing handlers receive LongPressEventArgs, shared with LongPressed.
				GestureHandler.LongPressing += value;
				this.OnPropertyChanged(nameof(LongPressing));
			}
			remove
			{
				GestureHandler.LongPressing -= value;
				this.OnPropertyChanged(nameof(LongPressing));
			}
		}

		/// <summary>
		/// 長按中命令
		/// </summary>
		public ICommand LongPressingCommand
		{
			// The command for the ongoing long press is stored apart from LongPressedCommand.
			get { return (ICommand)GetValue(LongPressingCommandProperty); }
			set { SetValue(LongPressingCommandProperty, value); }
		}

		/// <summary>
		/// 長按中命令參數
		/// </summary>
		public object LongPressingCommandParameter
		{
			get { return GetValue(LongPressingCommandParameterProperty); }
			set { SetValue(LongPressingCommandParameterProperty, value); }
		}

		/// <summary>
		/// 長按
		/// </summary>
		public event EventHandler<LongPressEventArgs> LongPressed
		{
			add
			{
				// Forwarded to the handler's LongPressed event; PropertyChanged follows with the
				// event name.
				GestureHandler.LongPressed += value;
				this.OnPropertyChanged(nameof(LongPressed));
			}
			remove
			{
				GestureHandler.LongPressed -= value;
				this.OnPropertyChanged(nameof(LongPressed));
			}
		}

		/// <summary>
		/// 長按命令
		/// </summary>
		public ICommand LongPressedCommand
		{
			// Cast to ICommand from the value stored under the shared key for LongPressed.
			get { return (ICommand)GetValue(LongPressedCommandProperty); }
			set { SetValue(LongPressedCommandProperty, value); }
		}

		/// <summary>
		/// 長按命令參數
		/// </summary>
		public object LongPressedCommandParameter
		{
			get { return GetValue(LongPressedCommandParameterProperty); }
			set { SetValue(LongPressedCommandParameterProperty, value); }
		}

		/// <summary>
		/// 夾捏中
		/// </summary>
		public event EventHandler<PinchEventArgs> Pinching
		{
			add
			{
				// Pinching and Pinched both use PinchEventArgs; each add creates the handler if it
				// is not there yet.
				GestureHandler.Pinching += value;
				this.OnPropertyChanged(nameof(Pinching));
			}
			remove
			{
				GestureHandler.Pinching -= value;
				this.OnPropertyChanged(nameof(Pinching));
			}
		}

		/// <summary>
		/// 夾捏中命令
		/// </summary>
		public ICommand PinchingCommand
		{
			// Command value for Pinching; its key field is documented in this class with a
			// different Chinese word from the event, but it is the same
			// GestureHandler.PinchingCommandProperty.
			get { return (ICommand)GetValue(PinchingCommandProperty); }
			set { SetValue(PinchingCommandProperty, value); }
		}

		/// <summary>
		/// 夾捏中命令參數
		/// </summary>
		public object PinchingCommandParameter
		{
			get { return GetValue(PinchingCommandParameterProperty); }
			set { SetValue(PinchingCommandParameterProperty, value); }
		}

		/// <summary>
		/// 夾捏
		/// </summary>
		public event EventHandler<PinchEventArgs> Pinched
		{
			add
			{
				// Forwarded like the others; the notification name is "Pinched".
				GestureHandler.Pinched += value;
				this.OnPropertyChanged(nameof(Pinched));
			}
			remove
			{
				GestureHandler.Pinched -= value;
				this.OnPropertyChanged(nameof(Pinched));
			}
		}

		/// <summary>
		/// 夾捏命令
		/// </summary>
		public ICommand PinchedCommand
		{
			// Read under the key copied from GestureHandler.PinchedCommandProperty.
			get { return (ICommand)GetValue(PinchedCommandProperty); }
			set { SetValue(PinchedCommandProperty, value); }
		}

		/// <summary>
		/// 夾捏命令參數
		/// </summary>
		public object PinchedCommandParameter
		{
			get { return GetValue(PinchedCommandParameterProperty); }
			set { SetValue(PinchedCommandParameterProperty, value); }
		}

		/// <summary>
		/// 拖拽中
		/// </summary>
		public event EventHandler<PanEventArgs> Panning
		{
			add
			{
				// Panning and Panned share PanEventArgs, so one handler method can take both.
				GestureHandler.Panning += value;
				this.OnPropertyChanged(nameof(Panning));
			}
			remove
			{
				GestureHandler.Panning -= value;
				this.OnPropertyChanged(nameof(Panning));
			}
		}

		/// <summary>
		/// 拖拽中命令
		/// </summary>
		public ICommand PanningCommand
		{
			// Command value for Panning, stored on this control.
			get { return (ICommand)GetValue(PanningCommandProperty); }
			set { SetValue(PanningCommandProperty, value); }
		}

		/// <summary>
		/// 拖拽中命令參數
		/// </summary>
		public object PanningCommandParameter
		{
			get { return GetValue(PanningCommandParameterProperty); }
			set { SetValue(PanningCommandParameterProperty, value); }
		}

		/// <summary>
		/// 拖拽
		/// </summary>
		public event EventHandler<PanEventArgs> Panned
		{
			add
			{
				// Subscribing to Panned also creates the handler if no other gesture event has
				// done so yet.
				GestureHandler.Panned += value;
				this.OnPropertyChanged(nameof(Panned));
			}
			remove
			{
				GestureHandler.Panned -= value;
				this.OnPropertyChanged(nameof(Panned));
			}
		}

		/// <summary>
		/// 拖拽命令
		/// </summary>
		public ICommand PannedCommand
		{
			// Cast to ICommand from the value under the shared PannedCommandProperty key.
			get { return (ICommand)GetValue(PannedCommandProperty); }
			set { SetValue(PannedCommandProperty, value); }
		}

		/// <summary>
		/// 拖拽命令參數
		/// </summary>
		public object PannedCommandParameter
		{
			get { return GetValue(PannedCommandParameterProperty); }
			set { SetValue(PannedCommandParameterProperty, value); }
		}

		/// <summary>
		/// 滑動
		/// </summary>
		public event EventHandler<SwipeEventArgs> Swiped
		{
			add
			{
				// Swiped has no ongoing counterpart here; its handlers take SwipeEventArgs.
				GestureHandler.Swiped += value;
				this.OnPropertyChanged(nameof(Swiped));
			}
			remove
			{
				GestureHandler.Swiped -= value;
				this.OnPropertyChanged(nameof(Swiped));
			}
		}

		/// <summary>
		/// 滑動命令
		/// </summary>
		public ICommand SwipedCommand
		{
			// Command value for Swiped, read under the key from
			// GestureHandler.SwipedCommandProperty.
			get { return (ICommand)GetValue(SwipedCommandProperty); }
			set { SetValue(SwipedCommandProperty, value); }
		}

		/// <summary>
		/// 滑動命令參數
		/// </summary>
		public object SwipedCommandParameter
		{
			get { return GetValue(SwipedCommandParameterProperty); }
			set { SetValue(SwipedCommandParameterProperty, value); }
		}

		/// <summary>
		/// 旋轉中
		/// </summary>
		public event EventHandler<RotateEventArgs> Rotating
		{
			add
			{
				// Rotating and Rotated share RotateEventArgs and follow the same
				// forward-then-notify order.
				GestureHandler.Rotating += value;
				this.OnPropertyChanged(nameof(Rotating));
			}
			remove
			{
				GestureHandler.Rotating -= value;
				this.OnPropertyChanged(nameof(Rotating));
			}
		}

		/// <summary>
		/// 旋轉中命令
		/// </summary>
		public ICommand RotatingCommand
		{
			// Command value for Rotating, kept apart from RotatedCommand.
			get { return (ICommand)GetValue(RotatingCommandProperty); }
			set { SetValue(RotatingCommandProperty, value); }
		}

		/// <summary>
		/// 旋轉中命令參數
		/// </summary>
		public object RotatingCommandParameter
		{
			get { return GetValue(RotatingCommandParameterProperty); }
			set { SetValue(RotatingCommandParameterProperty, value); }
		}

		/// <summary>
		/// 旋轉
		/// </summary>
		public event EventHandler<RotateEventArgs> Rotated
		{
			add
			{
				// Forwarded to the handler's Rotated event; removal below mirrors this.
				GestureHandler.Rotated += value;
				this.OnPropertyChanged(nameof(Rotated));
			}
			remove
			{
				GestureHandler.Rotated -= value;
				this.OnPropertyChanged(nameof(Rotated));
			}
		}

		/// <summary>
		/// 旋轉命令
		/// </summary>
		public ICommand RotatedCommand
		{
			// Cast from the stored value under the key shared with GestureHandler.
			get { return (ICommand)GetValue(RotatedCommandProperty); }
			set { SetValue(RotatedCommandProperty, value); }
		}

		/// <summary>
		/// 旋轉命令參數
		/// </summary>
		public object RotatedCommandParameter
		{
			get { return GetValue(RotatedCommandParameterProperty); }
			set { SetValue(RotatedCommandParameterProperty, value); }
		}

		/// <summary>
		/// 滑鼠進入
		/// </summary>
		public event EventHandler<MouseEventArgs> MouseEntered
		{
			add
			{
				// The mouse events take MouseEventArgs, shared by MouseEntered, MouseMoved and
				// MouseExited, so one method can serve all three.
				GestureHandler.MouseEntered += value;
				this.OnPropertyChanged(nameof(MouseEntered));
			}
			remove
			{
				GestureHandler.MouseEntered -= value;
				this.OnPropertyChanged(nameof(MouseEntered));
			}
		}

		/// <summary>
		/// 滑鼠進入命令
		/// </summary>
		public ICommand MouseEnteredCommand
		{
			// Command value for MouseEntered, stored per control under the shared key.
			get { return (ICommand)GetValue(MouseEnteredCommandProperty); }
			set { SetValue(MouseEnteredCommandProperty, value); }
		}

		/// <summary>
		/// 滑鼠進入命令參數
		/// </summary>
		public object MouseEnteredCommandParameter
		{
			get { return GetValue(MouseEnteredCommandParameterProperty); }
			set { SetValue(MouseEnteredCommandParameterProperty, value); }
		}

		/// <summary>
		/// 滑鼠移動
		/// </summary>
		public event EventHandler<MouseEventArgs> MouseMoved
		{
			add
			{
				// MouseMoved is forwarded like the gesture events; how often it fires is up to the
				// handler.
				GestureHandler.MouseMoved += value;
				this.OnPropertyChanged(nameof(MouseMoved));
			}
			remove
			{
				GestureHandler.MouseMoved -= value;
				this.OnPropertyChanged(nameof(MouseMoved));
			}
		}

		/// <summary>
		/// 滑鼠移動命令
		/// </summary>
		public ICommand MouseMovedCommand
		{
			// Command value for MouseMoved; binding it does not subscribe to the event itself.
			get { return (ICommand)GetValue(MouseMovedCommandProperty); }
			set { SetValue(MouseMovedCommandProperty, value); }
		}

		/// <summary>
		/// 滑鼠移動命令參數
		/// </summary>
		public object MouseMovedCommandParameter
		{
			get { return GetValue(MouseMovedCommandParameterProperty); }
			set { SetValue(MouseMovedCommandParameterProperty, value); }
		}

		/// <summary>
		/// 滑鼠離開
		/// </summary>
		public event EventHandler<MouseEventArgs> MouseExited
		{
			add
			{
				// Forwarded to the handler's MouseExited event and then announced as
				// "MouseExited".
				GestureHandler.MouseExited += value;
				this.OnPropertyChanged(nameof(MouseExited));
			}
			remove
			{
				GestureHandler.MouseExited -= value;
				this.OnPropertyChanged(nameof(MouseExited));
			}
		}

		/// <summary>
		/// 滑鼠離開命令
		/// </summary>
		public ICommand MouseExitedCommand
		{
			// Cast to ICommand from the value under the key copied from GestureHandler.
			get { return (ICommand)GetValue(MouseExitedCommandProperty); }
			set { SetValue(MouseExitedCommandProperty, value); }
		}

		/// <summary>
		/// 滑鼠離開命令參數
		/// </summary>
		public object MouseExitedCommandParameter
		{
			get { return GetValue(MouseExitedCommandParameterProperty); }
			set { SetValue(MouseExitedCommandParameterProperty, value); }
		}

		/// <summary>
		/// 滾輪事件
		/// </summary>
		public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
		{
			add
			{
				// The wheel event takes ScrollWheelEventArgs and is the last event forwarded to
				// the same handler instance.
				GestureHandler.ScrollWheelChanged += value;
				this.OnPropertyChanged(nameof(ScrollWheelChanged));
			}
			remove
			{
				GestureHandler.ScrollWheelChanged -= value;
				this.OnPropertyChanged(nameof(ScrollWheelChanged));
			}
		}

		/// <summary>
		/// 滾輪事件命令
		/// </summary>
		public ICommand ScrollWheelChangedCommand
		{
			// Command value for the wheel event, read under ScrollWheelChangedCommandProperty like
			// every other command here.
			get { return (ICommand)GetValue(ScrollWheelChangedCommandProperty); }
			set { SetValue(ScrollWheelChangedCommandProperty, value); }
		}

		/// <summary>
		/// 滾輪事件命令參數
		/// </summary>
		public object ScrollWheelChangedCommandParameter
		{
			// As with every parameter property, the object is returned as stored, and its key
			// field is shared with GestureHandler rather than registered in this class.
			get { return GetValue(ScrollWheelChangedCommandParameterProperty); }
			set { SetValue(ScrollWheelChangedCommandParameterProperty, value); }
		}
		#endregion

		#region Bindable Propertys

		/// <summary>
		/// 按下命令繫結
		/// </summary>
		public static readonly BindableProperty DownCommandProperty = CALVINEX.Gestures.GestureHandler.DownCommandProperty;

		/// <summary>
		/// 按下命令參數繫結
		/// </summary>
		public static readonly BindableProperty DownCommandParameterProperty = CALVINEX.Gestures.GestureHandler.DownCommandParameterProperty;

		/// <summary>
		/// 抬起命令繫結
		/// </summary>
		public static readonly BindableProperty UpCommandProperty = CALVINEX.Gestures.GestureHandler.UpCommandProperty;

		/// <summary>
		/// 抬起命令參數繫結
		/// </summary>
		public static readonly BindableProperty UpCommandParameterProperty = CALVINEX.Gestures.GestureHandler.UpCommandParameterProperty;

		/// <summary>
		/// 輕碰命令繫結
		/// </summary>
		public static readonly BindableProperty TappingCommandProperty = CALVINEX.Gestures.GestureHandler.TappingCommandProperty;

		/// <summary>
		/// 輕碰命令參數繫結
		/// </summary>
		public static readonly BindableProperty TappingCommandParameterProperty = CALVINEX.Gestures.GestureHandler.TappingCommandParameterProperty;

		/// <summary>
		/// 輕點命令繫結
		/// </summary>
		public static readonly BindableProperty TappedCommandProperty = CALVINEX.Gestures.GestureHandler.TappedCommandProperty;

		/// <summary>
		/// 輕點命令參數繫結
		/// </summary>
		public static readonly BindableProperty TappedCommandParameterProperty = CALVINEX.Gestures.GestureHandler.TappedCommandParameterProperty;

		/// <summary>
		/// 雙輕點命令繫結
		/// </summary>
		public static readonly BindableProperty DoubleTappedCommandProperty = CALVINEX.Gestures.GestureHandler.DoubleTappedCommandProperty;

		/// <summary>
		/// 雙輕點命令參數繫結
		/// </summary>
		public static readonly BindableProperty DoubleTappedCommandParameterProperty = CALVINEX.Gestures.GestureHandler.DoubleTappedCommandParameterProperty;

		/// <summary>
		/// 長按中命令繫結
		/// </summary>
		public static readonly BindableProperty LongPressingCommandProperty = CALVINEX.Gestures.GestureHandler.LongPressingCommandProperty;

		/// <summary>
		/// 長按中命令參數繫結
		/// </summary>
		public static readonly BindableProperty LongPressingCommandParameterProperty = CALVINEX.Gestures.GestureHandler.LongPressingCommandParameterProperty;

		/// <summary>
		/// 長按命令繫結
		/// </summary>
		public static readonly BindableProperty LongPressedCommandProperty = CALVINEX.Gestures.GestureHandler.LongPressedCommandProperty;

		/// <summary>
		/// 長按命令參數繫結
		/// </summary>
		public static readonly BindableProperty LongPressedCommandParameterProperty = CALVINEX.Gestures.GestureHandler.LongPressedCommandParameterProperty;

		/// <summary>
		/// 捏住中命令繫結
		/// </summary>
		public static readonly BindableProperty PinchingCommandProperty = CALVINEX.Gestures.GestureHandler.PinchingCommandProperty;

		/// <summary>
		/// 捏住中命令參數繫結
		/// </summary>
		public static readonly BindableProperty PinchingCommandParameterProperty = CALVINEX.Gestures.GestureHandler.PinchingCommandParameterProperty;

		/// <summary>
		/// 捏住命令繫結
		/// </summary>
		public static readonly BindableProperty PinchedCommandProperty = CALVINEX.Gestures.GestureHandler.PinchedCommandProperty;

		/// <summary>
		/// 捏住命令參數繫結
		/// </summary>
		public static readonly BindableProperty PinchedCommandParameterProperty = CALVINEX.Gestures.GestureHandler.PinchedCommandParameterProperty;

		/// <summary>
		/// 拖拽中命令繫結
		/// </summary>
		public static readonly BindableProperty PanningCommandProperty = CALVINEX.Gestures.GestureHandler.PanningCommandProperty;

		/// <summary>
		/// 拖拽中命令參數繫結
		/// </summary>
		public static readonly BindableProperty PanningCommandParameterProperty = CALVINEX.Gestures.GestureHandler.PanningCommandParameterProperty;

		/// <summary>
		/// 拖拽命令繫結
		/// </summary>
		public static readonly BindableProperty PannedCommandProperty = CALVINEX.Gestures.GestureHandler.PannedCommandProperty;

		/// <summary>
		/// 拖拽命令參數繫結
		/// </summary>
		public static readonly BindableProperty PannedCommandParameterProperty = CALVINEX.Gestures.GestureHandler.PannedCommandParameterProperty;

		/// <summary>
		/// 滑動命令繫結
		/// </summary>
		public static readonly BindableProperty SwipedCommandProperty = CALVINEX.Gestures.GestureHandler.SwipedCommandProperty;

		/// <summary>
		/// 滑動命令參數繫結
		/// </summary>
		public static readonly BindableProperty SwipedCommandParameterProperty = CALVINEX.Gestures.GestureHandler.SwipedCommandParameterProperty;

		/// <summary>
		/// 旋轉中命令繫結
		/// </summary>
		public static readonly BindableProperty RotatingCommandProperty = CALVINEX.Gestures.GestureHandler.RotatingCommandProperty;

		/// <summary>
		/// 旋轉中命令參數繫結
		/// </summary>
		public static readonly BindableProperty RotatingCommandParameterProperty = CALVINEX.Gestures.GestureHandler.RotatingCommandParameterProperty;

		/// <summary>
		/// 旋轉命令繫結
		/// </summary>
		public static readonly BindableProperty RotatedCommandProperty = CALVINEX.Gestures.GestureHandler.RotatedCommandProperty;

		/// <summary>
		/// 旋轉命令參數繫結
		/// </summary>
		public static readonly BindableProperty RotatedCommandParameterProperty = CALVINEX.Gestures.GestureHandler.RotatedCommandParameterProperty;

		/// <summary>
		/// 滑鼠進入命令繫結
		/// </summary>
		public static readonly BindableProperty MouseEnteredCommandProperty = CALVINEX.Gestures.GestureHandler.MouseEnteredCommandProperty;

		/// <summary>
		/// 滑鼠進入命令參數繫結
		/// </summary>
		public static readonly BindableProperty MouseEnteredCommandParameterProperty = CALVINEX.Gestures.GestureHandler.MouseEnteredCommandParameterProperty;

		/// <summary>
		/// 滑鼠移動命令繫結
		/// </summary>
		public static readonly BindableProperty MouseMovedCommandProperty = CALVINEX.Gestures.GestureHandler.MouseMovedCommandProperty;

		/// <summary>
		/// 滑鼠移動命令參數繫結
		/// </summary>
		public static readonly BindableProperty MouseMovedCommandParameterProperty = CALVINEX.Gestures.GestureHandler.MouseMovedCommandParameterProperty;

		/// <summary>
		/// 滑鼠離開命令繫結
		/// </summary>
		public static readonly BindableProperty MouseExitedCommandProperty = CALVINEX.Gestures.GestureHandler.MouseExitedCommandProperty;

		/// <summary>
		/// 滑鼠離開命令參數繫結
		/// </summary>
		public static readonly BindableProperty MouseExitedCommandParameterProperty = CALVINEX.Gestures.GestureHandler.MouseExitedCommandParameterProperty;

		/// <summary>
		/// 滾輪事件繫結
		/// </summary>
		public static readonly BindableProperty ScrollWheelChangedCommandProperty = CALVINEX.Gestures.GestureHandler.ScrollWheelChangedCommandProperty;

		/// <summary>
		/// 滾輪事件命令參數繫結
		/// </summary>
		public static readonly BindableProperty ScrollWheelChangedCommandParameterProperty = CALVINEX.Gestures.GestureHandler.ScrollWheelChangedCommandParameterProperty;
		#endregion
	}


}
