namespace CALVINEX.Gestures
{
    using System;
    using System.Linq;
    using System.Windows.Input;
    using Microsoft.Maui;
#if (NETSTANDARD || !PLATFORM) || (NET6_0_OR_GREATER && WINDOWS)
    using Microsoft.Maui.Controls;
#endif

    /// <summary>
    /// Implements IGestureAwareControl for obtaining all Gesture events.
    /// </summary>
    public class ScrollView : Microsoft.Maui.Controls.ScrollView, IGestureAwareControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScrollView"/> class.
        /// </summary>
        public ScrollView()
        {
            this.Loaded += LoadedHelper.Element_Loaded;
            this.Unloaded += LoadedHelper.Element_Unloaded;
        }

        /// <summary>
        /// Identifies the DownCommand dependency property.
        /// </summary>
        public static readonly BindableProperty DownCommandProperty = GestureHandler.DownCommandProperty;

        /// <summary>
        /// Identifies the DownCommandParameter dependency property.
        /// </summary>
        public static readonly BindableProperty DownCommandParameterProperty = GestureHandler.DownCommandParameterProperty;

        /// <summary>
        /// Identifies the UpCommand dependency property.
        /// </summary>
        public static readonly BindableProperty UpCommandProperty = GestureHandler.UpCommandProperty;

        /// <summary>
        /// Identifies the UpCommandParameter dependency property.
        /// </summary>
        public static readonly BindableProperty UpCommandParameterProperty = GestureHandler.UpCommandParameterProperty;

        /// <summary>
        /// Identifies the TappingCommand dependency property.
        /// </summary>
        public static readonly BindableProperty TappingCommandProperty = GestureHandler.TappingCommandProperty;

        /// <summary>
        /// Identifies the TappingCommandParameter dependency property.
        /// </summary>
        public static readonly BindableProperty TappingCommandParameterProperty = GestureHandler.TappingCommandParameterProperty;

        /// <summary>
        /// Identifies the TappedCommand dependency property.
        /// </summary>
        public static readonly BindableProperty TappedCommandProperty = GestureHandler.TappedCommandProperty;

        /// <summary>
        /// Identifies the TappedCommandParameter dependency property.
        /// </summary>
        public static readonly BindableProperty TappedCommandParameterProperty = GestureHandler.TappedCommandParameterProperty;

        /// <summary>
        /// Identifies the DoubleTappedCommand dependency property.
        /// </summary>
        public static readonly BindableProperty DoubleTappedCommandProperty = GestureHandler.DoubleTappedCommandProperty;

        /// <summary>
        /// Identifies the DoubleTappedCommandParameter dependency property.
        /// </summary>
        public static readonly BindableProperty DoubleTappedCommandParameterProperty = GestureHandler.DoubleTappedCommandParameterProperty;

        /// <summary>
        /// Identifies the LongPressingCommand dependency property.
        /// </summary>
        public static readonly BindableProperty LongPressingCommandProperty = GestureHandler.LongPressingCommandProperty;

        /// <summary>
        /// Identifies the LongPressingCommandParameter dependency property.
        /// </summary>
        public static readonly BindableProperty LongPressingCommandParameterProperty = GestureHandler.LongPressingCommandParameterProperty;

        /// <summary>
        /// Identifies the LongPressedCommand dependency property.
        /// </summary>
        public static readonly BindableProperty LongPressedCommandProperty = GestureHandler.LongPressedCommandProperty;

        /// <summary>
        /// Identifies the LongPressedCommandParameter dependency property.
        /// </summary>
        public static readonly BindableProperty LongPressedCommandParameterProperty = GestureHandler.LongPressedCommandParameterProperty;

        /// <summary>
        /// Identifies the PinchingCommand dependency property.
        /// </summary>
        public static readonly BindableProperty PinchingCommandProperty = GestureHandler.PinchingCommandProperty;

        /// <summary>
        /// Identifies the PinchingCommandParameter dependency property.
        /// </summary>
        public static readonly BindableProperty PinchingCommandParameterProperty = GestureHandler.PinchingCommandParameterProperty;

        /// <summary>
        /// Identifies the PinchedCommand dependency property.
        /// </summary>
        public static readonly BindableProperty PinchedCommandProperty = GestureHandler.PinchedCommandProperty;

        /// <summary>
        /// Identifies the PinchedCommandParameter dependency property.
        /// </summary>
        public static readonly BindableProperty PinchedCommandParameterProperty = GestureHandler.PinchedCommandParameterProperty;

        /// <summary>
        /// Identifies the PanningCommand dependency property.
        /// </summary>
        public static readonly BindableProperty PanningCommandProperty = GestureHandler.PanningCommandProperty;

        /// <summary>
        /// Identifies the PanningCommandParameter dependency property.
        /// </summary>
        public static readonly BindableProperty PanningCommandParameterProperty = GestureHandler.PanningCommandParameterProperty;

        /// <summary>
        /// Identifies the PannedCommand dependency property.
        /// </summary>
        public static readonly BindableProperty PannedCommandProperty = GestureHandler.PannedCommandProperty;

        /// <summary>
        /// Identifies the PannedCommandParameter dependency property.
        /// </summary>
        public static readonly BindableProperty PannedCommandParameterProperty = GestureHandler.PannedCommandParameterProperty;

        /// <summary>
        /// Identifies the SwipedCommand dependency property.
        /// </summary>
        public static readonly BindableProperty SwipedCommandProperty = GestureHandler.SwipedCommandProperty;

        /// <summary>
        /// Identifies the SwipedCommandParameter dependency property.
        /// </summary>
        public static readonly BindableProperty SwipedCommandParameterProperty = GestureHandler.SwipedCommandParameterProperty;

        /// <summary>
        /// Identifies the RotatingCommand dependency property.
        /// </summary>
        public static readonly BindableProperty RotatingCommandProperty = GestureHandler.RotatingCommandProperty;

        /// <summary>
        /// Identifies the RotatingCommandParameter dependency property.
        /// </summary>
        public static readonly BindableProperty RotatingCommandParameterProperty = GestureHandler.RotatingCommandParameterProperty;

        /// <summary>
        /// Identifies the RotatedCommand dependency property.
        /// </summary>
        public static readonly BindableProperty RotatedCommandProperty = GestureHandler.RotatedCommandProperty;

        /// <summary>
        /// Identifies the RotatedCommandParameter dependency property.
        /// </summary>
        public static readonly BindableProperty RotatedCommandParameterProperty = GestureHandler.RotatedCommandParameterProperty;

        /// <summary>
        /// Identifies the MouseEnteredCommand dependency property.
        /// </summary>
        public static readonly BindableProperty MouseEnteredCommandProperty = GestureHandler.MouseEnteredCommandProperty;

        /// <summary>
        /// Identifies the MouseEnteredCommandParameter dependency property.
        /// </summary>
        public static readonly BindableProperty MouseEnteredCommandParameterProperty = GestureHandler.MouseEnteredCommandParameterProperty;

        /// <summary>
        /// Identifies the MouseMovedCommand dependency property.
        /// </summary>
        public static readonly BindableProperty MouseMovedCommandProperty = GestureHandler.MouseMovedCommandProperty;

        /// <summary>
        /// Identifies the MouseMovedCommandParameter dependency property.
        /// </summary>
        public static readonly BindableProperty MouseMovedCommandParameterProperty = GestureHandler.MouseMovedCommandParameterProperty;

        /// <summary>
        /// Identifies the MouseExitedCommand dependency property.
        /// </summary>
        public static readonly BindableProperty MouseExitedCommandProperty = GestureHandler.MouseExitedCommandProperty;

        /// <summary>
        /// Identifies the MouseExitedCommandParameter dependency property.
        /// </summary>
        public static readonly BindableProperty MouseExitedCommandParameterProperty = GestureHandler.MouseExitedCommandParameterProperty;

        /// <summary>
        /// Identifies the ScrollWheelChangedCommand dependency property.
        /// </summary>
        public static readonly BindableProperty ScrollWheelChangedCommandProperty = GestureHandler.ScrollWheelChangedCommandProperty;

        /// <summary>
        /// Identifies the ScrollWheelChangedCommandParameter dependency property.
        /// </summary>
        public static readonly BindableProperty ScrollWheelChangedCommandParameterProperty = GestureHandler.ScrollWheelChangedCommandParameterProperty;

        private GestureHandler gestureHandler;

        /// <summary>
        /// Gets the GestureHandler instance for the element. This API supports Gesture infrastructure and is not intended to be called directly from your code.
        /// </summary>
        /// <value>The GestureHandler.</value>
        public GestureHandler GestureHandler
        {
            get
            {
                return this.gestureHandler ?? (this.gestureHandler = new GestureHandler(this));
            }
        }

        #region Down

        /// <summary>
        /// Occurs when the element or control is pressed.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Down
        {
            add
            {
                this.GestureHandler.Down += value; this.OnPropertyChanged(nameof(this.Down));
            }

            remove
            {
                this.GestureHandler.Down -= value; this.OnPropertyChanged(nameof(this.Down));
            }
        }

        /// <summary>
        /// Gets or sets the DownCommand.
        /// </summary>
        /// <value>The DownCommand.</value>
        public ICommand DownCommand
        {
            get { return (ICommand)this.GetValue(GestureHandler.DownCommandProperty); }
            set { this.SetValue(GestureHandler.DownCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the DownCommandParameter.
        /// </summary>
        /// <value>The DownCommandParameter.</value>
        public object DownCommandParameter
        {
            get { return this.GetValue(GestureHandler.DownCommandParameterProperty); }
            set { this.SetValue(GestureHandler.DownCommandParameterProperty, value); }
        }
        #endregion

        #region Up

        /// <summary>
        /// Occurs when the element or control is released.
        /// </summary>
        public event EventHandler<DownUpEventArgs> Up
        {
            add
            {
                this.GestureHandler.Up += value; this.OnPropertyChanged(nameof(this.Up));
            }

            remove
            {
                this.GestureHandler.Up -= value; this.OnPropertyChanged(nameof(this.Up));
            }
        }

        /// <summary>
        /// Gets or sets the UpCommand.
        /// </summary>
        /// <value>The UpCommand.</value>
        public ICommand UpCommand
        {
            get { return (ICommand)this.GetValue(GestureHandler.UpCommandProperty); }
            set { this.SetValue(GestureHandler.UpCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the UpCommandParameter.
        /// </summary>
        /// <value>The UpCommandParameter.</value>
        public object UpCommandParameter
        {
            get { return this.GetValue(GestureHandler.UpCommandParameterProperty); }
            set { this.SetValue(GestureHandler.UpCommandParameterProperty, value); }
        }
        #endregion

        #region Tapping

        /// <summary>
        /// Occurs when the element or control is Tapping.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapping
        {
            add
            {
                this.GestureHandler.Tapping += value; this.OnPropertyChanged(nameof(this.Tapping));
            }

            remove
            {
                this.GestureHandler.Tapping -= value; this.OnPropertyChanged(nameof(this.Tapping));
            }
        }

        /// <summary>
        /// Gets or sets the TappingCommand.
        /// </summary>
        /// <value>The TappingCommand.</value>
        public ICommand TappingCommand
        {
            get { return (ICommand)this.GetValue(GestureHandler.TappingCommandProperty); }
            set { this.SetValue(GestureHandler.TappingCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the TappingCommandParameter.
        /// </summary>
        /// <value>The TappingCommandParameter.</value>
        public object TappingCommandParameter
        {
            get { return this.GetValue(GestureHandler.TappingCommandParameterProperty); }
            set { this.SetValue(GestureHandler.TappingCommandParameterProperty, value); }
        }
        #endregion

        #region Tapped

        /// <summary>
        /// Occurs when the element or control is Tapped.
        /// </summary>
        public event EventHandler<TapEventArgs> Tapped
        {
            add
            {
                this.GestureHandler.Tapped += value; this.OnPropertyChanged(nameof(this.Tapped));
            }

            remove
            {
                this.GestureHandler.Tapped -= value; this.OnPropertyChanged(nameof(this.Tapped));
            }
        }

        /// <summary>
        /// Gets or sets the TappedCommand.
        /// </summary>
        /// <value>The TappedCommand.</value>
        public ICommand TappedCommand
        {
            get { return (ICommand)this.GetValue(GestureHandler.TappedCommandProperty); }
            set { this.SetValue(GestureHandler.TappedCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the TappedCommandParameter.
        /// </summary>
        /// <value>The TappedCommandParameter.</value>
        public object TappedCommandParameter
        {
            get { return this.GetValue(GestureHandler.TappedCommandParameterProperty); }
            set { this.SetValue(GestureHandler.TappedCommandParameterProperty, value); }
        }
        #endregion

        #region DoubleTapped

        /// <summary>
        /// Occurs when the element or control is DoubleTapped.
        /// </summary>
        public event EventHandler<TapEventArgs> DoubleTapped
        {
            add
            {
                this.GestureHandler.DoubleTapped += value; this.OnPropertyChanged(nameof(this.DoubleTapped));
            }

            remove
            {
                this.GestureHandler.DoubleTapped -= value; this.OnPropertyChanged(nameof(this.DoubleTapped));
            }
        }

        /// <summary>
        /// Gets or sets the DoubleTappedCommand.
        /// </summary>
        /// <value>The DoubleTappedCommand.</value>
        public ICommand DoubleTappedCommand
        {
            get { return (ICommand)this.GetValue(GestureHandler.DoubleTappedCommandProperty); }
            set { this.SetValue(GestureHandler.DoubleTappedCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the DoubleTappedCommandParameter.
        /// </summary>
        /// <value>The DoubleTappedCommandParameter.</value>
        public object DoubleTappedCommandParameter
        {
            get { return this.GetValue(GestureHandler.DoubleTappedCommandParameterProperty); }
            set { this.SetValue(GestureHandler.DoubleTappedCommandParameterProperty, value); }
        }
        #endregion

        #region LongPressing

        /// <summary>
        /// Occurs when the element or control is LongPressing.
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressing
        {
            add
            {
                this.GestureHandler.LongPressing += value; this.OnPropertyChanged(nameof(this.LongPressing));
            }

            remove
            {
                this.GestureHandler.LongPressing -= value; this.OnPropertyChanged(nameof(this.LongPressing));
            }
        }

        /// <summary>
        /// Gets or sets the LongPressingCommand.
        /// </summary>
        /// <value>The LongPressingCommand.</value>
        public ICommand LongPressingCommand
        {
            get { return (ICommand)this.GetValue(GestureHandler.LongPressingCommandProperty); }
            set { this.SetValue(GestureHandler.LongPressingCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the LongPressingCommandParameter.
        /// </summary>
        /// <value>The LongPressingCommandParameter.</value>
        public object LongPressingCommandParameter
        {
            get { return this.GetValue(GestureHandler.LongPressingCommandParameterProperty); }
            set { this.SetValue(GestureHandler.LongPressingCommandParameterProperty, value); }
        }
        #endregion

        #region LongPressed

        /// <summary>
        /// Occurs when the element or control is LongPressed.
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPressed
        {
            add
            {
                this.GestureHandler.LongPressed += value; this.OnPropertyChanged(nameof(this.LongPressed));
            }

            remove
            {
                this.GestureHandler.LongPressed -= value; this.OnPropertyChanged(nameof(this.LongPressed));
            }
        }

        /// <summary>
        /// Gets or sets the LongPressedCommand.
        /// </summary>
        /// <value>The LongPressedCommand.</value>
        public ICommand LongPressedCommand
        {
            get { return (ICommand)this.GetValue(GestureHandler.LongPressedCommandProperty); }
            set { this.SetValue(GestureHandler.LongPressedCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the LongPressedCommandParameter.
        /// </summary>
        /// <value>The LongPressedCommandParameter.</value>
        public object LongPressedCommandParameter
        {
            get { return this.GetValue(GestureHandler.LongPressedCommandParameterProperty); }
            set { this.SetValue(GestureHandler.LongPressedCommandParameterProperty, value); }
        }
        #endregion

        #region Pinching

        /// <summary>
        /// Occurs when the element or control is Pinching.
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinching
        {
            add
            {
                this.GestureHandler.Pinching += value; this.OnPropertyChanged(nameof(this.Pinching));
            }

            remove
            {
                this.GestureHandler.Pinching -= value; this.OnPropertyChanged(nameof(this.Pinching));
            }
        }

        /// <summary>
        /// Gets or sets the PinchingCommand.
        /// </summary>
        /// <value>The PinchingCommand.</value>
        public ICommand PinchingCommand
        {
            get { return (ICommand)this.GetValue(GestureHandler.PinchingCommandProperty); }
            set { this.SetValue(GestureHandler.PinchingCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the PinchingCommandParameter.
        /// </summary>
        /// <value>The PinchingCommandParameter.</value>
        public object PinchingCommandParameter
        {
            get { return this.GetValue(GestureHandler.PinchingCommandParameterProperty); }
            set { this.SetValue(GestureHandler.PinchingCommandParameterProperty, value); }
        }
        #endregion

        #region Pinched

        /// <summary>
        /// Occurs when the element or control is Pinched.
        /// </summary>
        public event EventHandler<PinchEventArgs> Pinched
        {
            add
            {
                this.GestureHandler.Pinched += value; this.OnPropertyChanged(nameof(this.Pinched));
            }

            remove
            {
                this.GestureHandler.Pinched -= value; this.OnPropertyChanged(nameof(this.Pinched));
            }
        }

        /// <summary>
        /// Gets or sets the PinchedCommand.
        /// </summary>
        /// <value>The PinchedCommand.</value>
        public ICommand PinchedCommand
        {
            get { return (ICommand)this.GetValue(GestureHandler.PinchedCommandProperty); }
            set { this.SetValue(GestureHandler.PinchedCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the PinchedCommandParameter.
        /// </summary>
        /// <value>The PinchedCommandParameter.</value>
        public object PinchedCommandParameter
        {
            get { return this.GetValue(GestureHandler.PinchedCommandParameterProperty); }
            set { this.SetValue(GestureHandler.PinchedCommandParameterProperty, value); }
        }
        #endregion

        #region Panning

        /// <summary>
        /// Occurs when the element or control is Panning.
        /// </summary>
        public event EventHandler<PanEventArgs> Panning
        {
            add
            {
                this.GestureHandler.Panning += value; this.OnPropertyChanged(nameof(this.Panning));
            }

            remove
            {
                this.GestureHandler.Panning -= value; this.OnPropertyChanged(nameof(this.Panning));
            }
        }

        /// <summary>
        /// Gets or sets the PanningCommand.
        /// </summary>
        /// <value>The PanningCommand.</value>
        public ICommand PanningCommand
        {
            get { return (ICommand)this.GetValue(GestureHandler.PanningCommandProperty); }
            set { this.SetValue(GestureHandler.PanningCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the PanningCommandParameter.
        /// </summary>
        /// <value>The PanningCommandParameter.</value>
        public object PanningCommandParameter
        {
            get { return this.GetValue(GestureHandler.PanningCommandParameterProperty); }
            set { this.SetValue(GestureHandler.PanningCommandParameterProperty, value); }
        }
        #endregion

        #region Panned

        /// <summary>
        /// Occurs when the element or control is Panned.
        /// </summary>
        public event EventHandler<PanEventArgs> Panned
        {
            add
            {
                this.GestureHandler.Panned += value; this.OnPropertyChanged(nameof(this.Panned));
            }

            remove
            {
                this.GestureHandler.Panned -= value; this.OnPropertyChanged(nameof(this.Panned));
            }
        }

        /// <summary>
        /// Gets or sets the PannedCommand.
        /// </summary>
        /// <value>The PannedCommand.</value>
        public ICommand PannedCommand
        {
            get { return (ICommand)this.GetValue(GestureHandler.PannedCommandProperty); }
            set { this.SetValue(GestureHandler.PannedCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the PannedCommandParameter.
        /// </summary>
        /// <value>The PannedCommandParameter.</value>
        public object PannedCommandParameter
        {
            get { return this.GetValue(GestureHandler.PannedCommandParameterProperty); }
            set { this.SetValue(GestureHandler.PannedCommandParameterProperty, value); }
        }
        #endregion

        #region Swiped

        /// <summary>
        /// Occurs when the element or control is Swiped.
        /// </summary>
        public event EventHandler<SwipeEventArgs> Swiped
        {
            add
            {
                this.GestureHandler.Swiped += value; this.OnPropertyChanged(nameof(this.Swiped));
            }

            remove
            {
                this.GestureHandler.Swiped -= value; this.OnPropertyChanged(nameof(this.Swiped));
            }
        }

        /// <summary>
        /// Gets or sets the SwipedCommand.
        /// </summary>
        /// <value>The SwipedCommand.</value>
        public ICommand SwipedCommand
        {
            get { return (ICommand)this.GetValue(GestureHandler.SwipedCommandProperty); }
            set { this.SetValue(GestureHandler.SwipedCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the SwipedCommandParameter.
        /// </summary>
        /// <value>The SwipedCommandParameter.</value>
        public object SwipedCommandParameter
        {
            get { return this.GetValue(GestureHandler.SwipedCommandParameterProperty); }
            set { this.SetValue(GestureHandler.SwipedCommandParameterProperty, value); }
        }
        #endregion

        #region Rotating

        /// <summary>
        /// Occurs when the element or control is Rotating.
        /// </summary>
        public event EventHandler<RotateEventArgs> Rotating
        {
            add
            {
                this.GestureHandler.Rotating += value; this.OnPropertyChanged(nameof(this.Rotating));
            }

            remove
            {
                this.GestureHandler.Rotating -= value; this.OnPropertyChanged(nameof(this.Rotating));
            }
        }

        /// <summary>
        /// Gets or sets the RotatingCommand.
        /// </summary>
        /// <value>The RotatingCommand.</value>
        public ICommand RotatingCommand
        {
            get { return (ICommand)this.GetValue(GestureHandler.RotatingCommandProperty); }
            set { this.SetValue(GestureHandler.RotatingCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the RotatingCommandParameter.
        /// </summary>
        /// <value>The RotatingCommandParameter.</value>
        public object RotatingCommandParameter
        {
            get { return this.GetValue(GestureHandler.RotatingCommandParameterProperty); }
            set { this.SetValue(GestureHandler.RotatingCommandParameterProperty, value); }
        }
        #endregion

        #region Rotated

        /// <summary>
        /// Occurs when the element or control is Rotated.
        /// </summary>
        public event EventHandler<RotateEventArgs> Rotated
        {
            add
            {
                this.GestureHandler.Rotated += value; this.OnPropertyChanged(nameof(this.Rotated));
            }

            remove
            {
                this.GestureHandler.Rotated -= value; this.OnPropertyChanged(nameof(this.Rotated));
            }
        }

        /// <summary>
        /// Gets or sets the RotatedCommand.
        /// </summary>
        /// <value>The RotatedCommand.</value>
        public ICommand RotatedCommand
        {
            get { return (ICommand)this.GetValue(GestureHandler.RotatedCommandProperty); }
            set { this.SetValue(GestureHandler.RotatedCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the RotatedCommandParameter.
        /// </summary>
        /// <value>The RotatedCommandParameter.</value>
        public object RotatedCommandParameter
        {
            get { return this.GetValue(GestureHandler.RotatedCommandParameterProperty); }
            set { this.SetValue(GestureHandler.RotatedCommandParameterProperty, value); }
        }
        #endregion

        #region MouseEntered

        /// <summary>
        /// Occurs when the element or control is MouseEntered.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseEntered
        {
            add
            {
                this.GestureHandler.MouseEntered += value; this.OnPropertyChanged(nameof(this.MouseEntered));
            }

            remove
            {
                this.GestureHandler.MouseEntered -= value; this.OnPropertyChanged(nameof(this.MouseEntered));
            }
        }

        /// <summary>
        /// Gets or sets the MouseEnteredCommand.
        /// </summary>
        /// <value>The MouseEnteredCommand.</value>
        public ICommand MouseEnteredCommand
        {
            get { return (ICommand)this.GetValue(GestureHandler.MouseEnteredCommandProperty); }
            set { this.SetValue(GestureHandler.MouseEnteredCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the MouseEnteredCommandParameter.
        /// </summary>
        /// <value>The MouseEnteredCommandParameter.</value>
        public object MouseEnteredCommandParameter
        {
            get { return this.GetValue(GestureHandler.MouseEnteredCommandParameterProperty); }
            set { this.SetValue(GestureHandler.MouseEnteredCommandParameterProperty, value); }
        }
        #endregion

        #region MouseMoved

        /// <summary>
        /// Occurs when the element or control is MouseMoved.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseMoved
        {
            add
            {
                this.GestureHandler.MouseMoved += value; this.OnPropertyChanged(nameof(this.MouseMoved));
            }

            remove
            {
                this.GestureHandler.MouseMoved -= value; this.OnPropertyChanged(nameof(this.MouseMoved));
            }
        }

        /// <summary>
        /// Gets or sets the MouseMovedCommand.
        /// </summary>
        /// <value>The MouseMovedCommand.</value>
        public ICommand MouseMovedCommand
        {
            get { return (ICommand)this.GetValue(GestureHandler.MouseMovedCommandProperty); }
            set { this.SetValue(GestureHandler.MouseMovedCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the MouseMovedCommandParameter.
        /// </summary>
        /// <value>The MouseMovedCommandParameter.</value>
        public object MouseMovedCommandParameter
        {
            get { return this.GetValue(GestureHandler.MouseMovedCommandParameterProperty); }
            set { this.SetValue(GestureHandler.MouseMovedCommandParameterProperty, value); }
        }
        #endregion

        #region MouseExited

        /// <summary>
        /// Occurs when the element or control is MouseExited.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseExited
        {
            add
            {
                this.GestureHandler.MouseExited += value; this.OnPropertyChanged(nameof(this.MouseExited));
            }

            remove
            {
                this.GestureHandler.MouseExited -= value; this.OnPropertyChanged(nameof(this.MouseExited));
            }
        }

        /// <summary>
        /// Gets or sets the MouseExitedCommand.
        /// </summary>
        /// <value>The MouseExitedCommand.</value>
        public ICommand MouseExitedCommand
        {
            get { return (ICommand)this.GetValue(GestureHandler.MouseExitedCommandProperty); }
            set { this.SetValue(GestureHandler.MouseExitedCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the MouseExitedCommandParameter.
        /// </summary>
        /// <value>The MouseExitedCommandParameter.</value>
        public object MouseExitedCommandParameter
        {
            get { return this.GetValue(GestureHandler.MouseExitedCommandParameterProperty); }
            set { this.SetValue(GestureHandler.MouseExitedCommandParameterProperty, value); }
        }

        #endregion

        #region ScrollWheelChanged

        /// <summary>
        /// Occurs when the ScrollWheel of the element or control is changed (by mouse, touchpad etc.).
        /// </summary>
        public event EventHandler<ScrollWheelEventArgs> ScrollWheelChanged
        {
            add
            {
                this.GestureHandler.ScrollWheelChanged += value; this.OnPropertyChanged(nameof(this.ScrollWheelChanged));
            }

            remove
            {
                this.GestureHandler.ScrollWheelChanged -= value; this.OnPropertyChanged(nameof(this.ScrollWheelChanged));
            }
        }

        /// <summary>
        /// Gets or sets the ScrollWheelChangedCommand.
        /// </summary>
        /// <value>The ScrollWheelChangedCommand.</value>
        public ICommand ScrollWheelChangedCommand
        {
            get { return (ICommand)this.GetValue(GestureHandler.ScrollWheelChangedCommandProperty); }
            set { this.SetValue(GestureHandler.ScrollWheelChangedCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ScrollWheelChangedCommandParameter.
        /// </summary>
        /// <value>The ScrollWheelChangedCommandParameter.</value>
        public object ScrollWheelChangedCommandParameter
        {
            get { return this.GetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty); }
            set { this.SetValue(GestureHandler.ScrollWheelChangedCommandParameterProperty, value); }
        }
        #endregion
    }
}
