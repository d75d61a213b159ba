using TalreLia.tools;
using TalreLia.uiutils.drawing;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System;
using System.Collections.Generic;

namespace TalreLia.uiutils;

/// <summary>
/// Grid button with white background
/// 
/// Methods, Events and Properties of this class are made on this way to be used by _3rdparty classes like GestureDelegator
/// </summary>
public class GridButton : Grid, IButton
{
    #region members

    /// <summary>
    /// True if the button is clicked (touch / mouse is pressed)
    /// </summary>
    private bool isClicked;

    /// <summary>
    /// True if the button has mouse the button (this is only available on Desktop platforms)
    /// </summary>
    private bool isMouseOver;

    #endregion

    /// <summary>
    /// These plain method-style accessors expose Width and Height to callers that go through
    /// IButton.
    /// </summary>
    public double GetWidth => Width;
    public double GetHeight => Height;

    protected WhiteBorderedBackground BackgroundView { get; private set; }

    public event EventHandler Clicked;
    public event EventHandler AlternativeClicked;

    #region constructors

    /// <summary>
    /// The default button has no background view.
    /// </summary>
    public GridButton() : this(false, true)
    {
    }

    /// <summary>
    /// The updateAspect callback is only hooked up on desktop, where the mouse handlers invoke it.
    /// </summary>
    public GridButton(Action updateAspect) : this(false, true, null, null, true, 0, updateAspect)
    {
    }

    /// <summary>
    /// Constructor for button (several parameters can be overriden to change juste details of white background color, clicked color, borders drawing, etc.)
    /// </summary>
    /// <param name="hasWhiteBackground">Is there a white background on the button</param>
    /// <param name="alwaysWhite">Only white is displayed as background color. Ignored if hasWhiteBackground is false</param>
    /// <param name="backgroundColor">Overriden background color</param>
    /// <param name="clickedColor">Overriden color when clicked</param>
    /// <param name="drawBorder">Should the button also draws a border around</param>
    protected GridButton(bool hasWhiteBackground, bool alwaysWhite, Color backgroundColor = null, Color clickedColor = null, bool drawBorder = true, double radius = 0, Action updateAspect = null)
    {
        // Without a white background, BackgroundView stays null. UpdateBackgroundColor then does
        // nothing.
        if (hasWhiteBackground)
        {
            HandleBackgroundView(alwaysWhite, backgroundColor, clickedColor, drawBorder, radius);
        }
        // Click handling is set up after the background is inserted. On desktop, any existing
        // gesture recognizers are replaced.
        InitClickDetection(this, this, updateAspect);
    }
    #endregion

    private void HandleBackgroundView(bool alwaysWhite, Color backgroundColor = null, Color clickedColor = null, bool drawBorder = true, double radius = 0)
    {
        BackgroundView = new WhiteBorderedBackground(this, alwaysWhite, backgroundColor, clickedColor, drawBorder, radius);
        // Inserted at index 0 so that it is drawn behind any children added later.
        Insert(0, BackgroundView);
    }

    /// <summary>
    /// Updates the background color of the btn depending on parameters
    /// </summary>
    /// <param name="backgroundColor">The background color to display</param>
    /// <param name="clickedColor">The background color to display when clicked</param>
    public void UpdateBackgroundColor(Color backgroundColor, Color clickedColor = null)
    {
        // Has no effect when the button was built without a background.
        BackgroundView?.UpdateBackgroundColor(backgroundColor, clickedColor);
    }

    #region interface IButton

    /// <summary>
    /// This button has been clicked down (touch / mouse is pressed)
    /// </summary>
    /// <remarks>
    /// IsClicked is triggered when the button is touched down but Clicked event triggers only when the touch (or mouse) is touched up.
    /// However, as this is done on the main thread, it's OK to send our own Clicked event
    /// </remarks>
    public bool IsClicked
    {
        get => isClicked;
        set
        {
            // Setting the same value raises no change event and does not call the virtual hook.
            if (isClicked == value)
            {
                return;
            }

            isClicked = value;
            // The subclass hook runs before PropertyChanged, so listeners see any state the hook
            // has updated.
            IsClickedValueUpdated();
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// This desktop button has mouse over it. This is relevant only for desktop platform.
    /// </summary>
    public bool IsMouseOver
    {
        get => isMouseOver;
        set
        {
            if (isMouseOver == value)
            {
                return;
            }

            isMouseOver = value;
            IsMouseOverValueUpdated();
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Set the state to enabled or disabled
    /// </summary>
    public bool IsButtonEnabled
    {
        get => IsEnabled;
        set
        {
            // IsEnabled is the underlying MAUI property. This wrapper adds the hook call and a
            // change event for this property name.
            if (IsEnabled == value)
            {
                return;
            }

            IsEnabled = value;
            IsEnabledValueUpdated();
            OnPropertyChanged();
        }
    }


    /// <summary>
    /// Sends clicked event
    /// </summary>
    public void SendClicked()
    {
        Clicked?.Invoke(this, EventArgs.Empty);
    }

    #endregion
    
    /// <summary>
    /// Configures the clickable events for this button
    /// </summary>
    /// <param name="element">The element for which we want configure the touch events</param>
    /// <param name="gridButton">The grid button which will receive all the events</param>
    /// <param name="updateAspect">Method invoked when a desktop mouse event occurs so as you can update the view</param>
    private static void InitClickDetection(GridButton element, GridButton gridButton, Action updateAspect = null)
    {
        // On mobile, nothing is registered here, so mobile touch events must reach this button
        // from elsewhere, for example through TouchExited, which is public.
        if (!PlatformTool.IsMobile)
        {
            InitDesktopClickDetection(element, gridButton, updateAspect);
        }
    }

    /// <summary>
    /// Uses "standard" click event which is fired just after tap gesture ended
    /// </summary>
    /// <param name="element">The element for which we want configure the touch events</param>
    /// <param name="gridButton">The grid button which will receive all the events</param>
    /// <param name="updateAspect">Method invoked when a desktop mouse event occurs so as you can update the view</param>
    private static void InitDesktopClickDetection(GridButton element, View gridButton, Action updateAspect = null)
    {
        var gestureRecognizers = new List<GestureRecognizer>();

        // Enable mouse hover handling
        var pointerGestureRecognizer = new PointerGestureRecognizer();
        // Entering only sets hover state. A press must come before a tap will count as a click.
        pointerGestureRecognizer.PointerEntered += (_, _) =>
        {
            element.IsMouseOver = true;
            updateAspect?.Invoke();
        };
        pointerGestureRecognizer.PointerPressed += (_, _) =>
        {
            MainTouchDown(element, updateAspect);
        };
        pointerGestureRecognizer.PointerExited += (_, _) =>
        {
            // Leaving the button clears both the pressed and the hover state, so releasing the
            // mouse outside the button does not send Clicked.
            TouchExited(element, updateAspect);
        };
        gestureRecognizers.Add(pointerGestureRecognizer);

        // Enable also standard clicks from mouse
        // These two gesture recognizers are used to detect clicks on desktop
        var tapGestureRecognizerMainBtnClick = new TapGestureRecognizer
        {
            Buttons = ButtonsMask.Primary
        };
        // The primary tap sends Clicked only if PointerPressed has already set IsClicked.
        tapGestureRecognizerMainBtnClick.Tapped += (_, _) => { MainTouchClicked(element, updateAspect); };

        var tapGestureRecognizerAlternativeBtnClick = new TapGestureRecognizer
        {
            Buttons = ButtonsMask.Secondary
        };
        // The secondary tap uses the same pressed state. Without an earlier press, no alternative
        // click is sent.
        tapGestureRecognizerAlternativeBtnClick.Tapped += (_, _) => { AlternativeTouchClicked(element, updateAspect); };

        gestureRecognizers.Add(tapGestureRecognizerMainBtnClick);
        gestureRecognizers.Add(tapGestureRecognizerAlternativeBtnClick);

        // Register the touch effect on the view
        gridButton.GestureRecognizers.Clear();
        foreach (var r in gestureRecognizers) 
        {
            gridButton.GestureRecognizers.Add(r);
        }
    }
  
    /// <summary>
    /// The button has been touched down
    /// </summary>
    /// <param name="element">Button which has been touched</param>
    /// <param name="updateAspect">Method used to update defined aspect</param>
    private static void MainTouchDown(GridButton element, Action updateAspect)
    {
        // A disabled button never becomes pressed, so its later taps send nothing.
        if (element.IsButtonEnabled)
        {
            element.IsClicked = true;
            updateAspect?.Invoke();
        }       
    }

    /// <summary>
    /// This is called when a finger is moved down
    /// </summary>
    private static void MainTouchMoved(GridButton element, Action updateAspect, double xInView, double yInView)
    {
        if (!element.IsClicked)
        {
            return;
        }

        var w = element.Width;
        var h = element.Height;
        // Coordinates are relative to the button. Any point outside 0 to Width or 0 to Height
        // cancels the press.
        if (xInView < 0 || yInView < 0 || xInView > w || yInView > h)
        {
            TouchExited(element, updateAspect);
        }
    }
    
    /// <summary>
    /// Removes IsClicked state
    /// </summary>
    /// <remarks>
    /// This is not private because it's called from GestureDelegator class
    /// </remarks>
    /// <param name="element">What element we want to touch exit</param>
    /// <param name="updateAspect">Method used to update defined aspect</param>
    public static void TouchExited(GridButton element, Action updateAspect)
    {
        // Clears the press before the hover state, and updates the view only once, after both are
        // cleared.
        element.IsClicked = false;
        element.IsMouseOver = false;
        updateAspect?.Invoke();
    }

    /// <summary>
    /// This is called when a finger is up and whe the button must trigger Clicked event from main button (i.e: button which triggers action when it's clicked)
    /// </summary>
    /// <param name="element">Element which has been clicked</param>
    /// <param name="updateAspect">Method used to update defined aspect</param>
    private static void MainTouchClicked(GridButton element, Action updateAspect)
    {
        // The press is cleared before Clicked is raised, so handlers already see the button as not
        // pressed.
        if (element.IsClicked)
        {
            element.IsClicked = false;
            element.SendClicked();
            updateAspect?.Invoke();
        }
    }

    /// <summary>
    /// This is called when a finger is up and whe the button must trigger Clicked event from alternative button (i.e: construction buttons for board tiles)
    /// </summary>
    /// <param name="element">Element which has been clicked</param>
    /// <param name="updateAspect">Method used to update defined aspect</param>
    private static void AlternativeTouchClicked(IButton element, Action updateAspect)
    {
        if (element.IsClicked)
        {
            // Both the pressed-state check and the reset go through IButton, so this works for any
            // IButton and not only GridButton.
            element.IsClicked = false;
            element.SendAlternativeClicked();
            updateAspect?.Invoke();
        }
    }

    
    public void SendAlternativeClicked()
    {
        AlternativeClicked?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// True only while at least one handler is attached to AlternativeClicked.
    /// </summary>
    public bool IsAlternativeClickEnabled => AlternativeClicked != null;

    /// <summary>
    /// Does ths button only trigger touch gesture when it's clicked down before. This must be true for most of the buttons 
    /// except for UI which needs a touch gesture direct on their own element e.g: tile on puzzle window 
    /// </summary>
    public virtual bool TriggerOnlyIfClickedDown => true;

    /// <summary>
    /// These hooks are empty in this class. Subclasses override them to change their look when the
    /// state changes.
    /// </summary>
    protected virtual void IsClickedValueUpdated()
    {
    }

    protected virtual void IsMouseOverValueUpdated()
    {
    }

    protected virtual void IsEnabledValueUpdated()
    {
    }
}
