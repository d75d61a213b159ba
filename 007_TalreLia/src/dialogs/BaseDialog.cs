/*
 * Provides the shared base for modal dialogs hosted as a Grid on the current page. A subclass
 * supplies its main layout and, optionally, its scroll view, title row and background through
 * virtual properties. The constructor records the id, the close-cross flag and the placement. Init
 * then applies the background, widens a backdrop column or row for the chosen placement and adds
 * the close cross. OnSizeUpdated resizes the layout and caps its height by the screen height. Show
 * adds the dialog to a host grid, and Dismiss removes it from that grid and from the page's stack
 * of displayed dialogs.
 */
using System.Linq;
using TalreLia.pages;
using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System.Diagnostics.CodeAnalysis;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.uiutils.drawing;
using TalreLia.utils;
using Thickness = Microsoft.Maui.Thickness;

namespace TalreLia.dialogs;


public abstract partial class BaseDialog : Grid, IResizableModal
{ 

	/// <summary>
	/// These margins are static and shared by every dialog; marginAroundDialog also enters the
	/// right-side column width computed in Init.
	/// </summary>
	public static Thickness buttonsGridMargin = new(0, 10, 0, 0);
	public static Thickness marginAroundDialog = new(5);
	public static Thickness titleLabelAbsoluteMargin = new(10, 0);
	public static Thickness titleLabelAndLayoutAbsoluteMargin = new(10,10,10,0);
	public const double TITLE_BUTTON_WIDTH = 40;
	public const double TITLE_LAYOUT_HEIGHT = 45;

	public enum LeftOrRight
	{
		/// <summary>
		/// DEFAULT is the only value Init leaves alone, so the column and row sizes from the XAML
		/// stay as they are.
		/// </summary>
		LEFT, DEFAULT, RIGHT, BOTTOM
	}
	
	/// <summary>
	/// Becomes false after SetCancelable(false), which makes a tap outside the dialog and the
	/// Escape key do nothing.
	/// </summary>
	protected bool IsCancelable { get; private set; } = true;

[SuppressMessage("Style", "IDE0290:Utiliser un constructeur principal", Justification = "<En attente>")]
	protected BaseDialog(string dialogId, bool addCrossToQuit = false, LeftOrRight displayToTheLeftOrRight = LeftOrRight.DEFAULT)
	{
		InitializeComponent();
        AddCrossToQuit = addCrossToQuit;
		DialogId = dialogId;
		DisplayToTheLeftOrRight = displayToTheLeftOrRight;
	}

	public string DialogId { get; }
	protected static BasePage BasePage => PlatformDependant.CurrentPage;
	protected bool AddCrossToQuit { get; }
	private LeftOrRight DisplayToTheLeftOrRight { get; }
    /// <summary>
    /// Guards the close cross against repeated taps; the cross handler sets it and nothing in this
    /// class clears it.
    /// </summary>
    protected bool IsClicking
    {
        get;
        set;
    }
    protected abstract Grid MainDialogLayout { get; }
    protected virtual DialogManager.DialogWidth DialogWidth => DialogManager.DialogWidth.NORMAL;
    protected virtual string DebugTitle => "";
    protected virtual string DebugText => "";

    // ReSharper disable once VirtualMemberNeverOverridden.Global
    protected virtual bool ShouldShowCrossToQuitButton => true;

    /// <summary>
    /// Takes the size the dialog should have. The rows are replaced by one row, Auto on Android so
    /// it fits its content and Star elsewhere so it fills the height, and the maximum height is the
    /// default screen height converted from pixels to dp.
    /// </summary>
    public virtual void OnSizeUpdated(double width, double height)
    {
        MainDialogLayout.WidthRequest = width;
        MainDialogLayout.HeightRequest = height;
        MainDialogLayout.MaximumHeightRequest = ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Height);
        MainDialogLayout.RowDefinitions.Clear();
        MainDialogLayout.RowDefinitions.Add(new RowDefinition(PlatformTool.IsAndroid
	        ? GridLength.Auto
	        : GridLength.Star));
        if (DialogMainScrollView != null)
        {
            // With the default ratio 0.75 and a screen 800 dp high, the scroll view stops growing
            // at 600 dp and scrolls beyond that.
            DialogMainScrollView.MaximumHeightRequest = ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Height) * DialogMaximumScrollViewHeightRatio;
            if (PlatformTool.IsIos)
            {
                // Only on iOS does scrolling release pressed buttons, by walking the scrolled
                // content.
                DialogMainScrollView.Scrolled += DialogMainScrollViewOnScrolled;
            }
        }

    }
    private void DialogMainScrollViewOnScrolled(object sender, ScrolledEventArgs e)
    {
        if (DialogMainScrollView.Content is View contentView)
        {
            HandleScrolledView(contentView);
        }
    }

    private static void GetGridButtonsChildren(Layout layout)
    {
        foreach (var child in layout.Children)
        {
            HandleScrolledView(child);
        }
    }

    /// <summary>
    /// Walks the view tree depth-first through StackLayout and Grid children and ends the touch of
    /// any GridButton still marked clicked; views of other types are not descended into.
    /// </summary>
    private static void HandleScrolledView(IView view)
    {
        switch (view)
        { 
            case GridButton gridButton:
                if (gridButton.IsClicked)
                {
                    GridButton.TouchExited(gridButton, null);
                }
                break;
            case StackLayout stackLayout:
                GetGridButtonsChildren(stackLayout);
                break;
            case Grid grid:
                GetGridButtonsChildren(grid);
                break;
        }
    }

    protected virtual double DialogMaximumScrollViewHeightRatio => 0.75;

	/// <summary>
	/// Reads MainDialogLayout and CrossToQuitLayout, and the constructor does not call it, so a
	/// subclass calls it once those layouts exist.
	/// </summary>
	protected virtual void Init(BasePage basePage = null)
	{
		// A dialog whose XAML draws no background of its own (Classic's) names its colour here.
		if (CustomBackgroundColor != null) MainDialogLayout.BackgroundColor = CustomBackgroundColor;
		// General padding made by adjusting columns width in case of over flow
		switch (DisplayToTheLeftOrRight)
		{
			case LeftOrRight.LEFT:
				ColumnDefinitions[0].Width = new GridLength(20);
				break;
			case LeftOrRight.RIGHT:
			{
				// Takes half the width left beside the board after the dialog and its margins: a
				// 1000 dp screen, a 600 dp board side and a 300 dp dialog with 10 dp of margins
				// give (1000 - 600 - 310) * 0.5 = 45. Any result under 20, negative included,
				// becomes 20.
				var widthToTheRight = (ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Width) - LayoutTool.GetContainerBoardSide() - (GetDialogWidth + marginAroundDialog.HorizontalThickness)) * 0.5;
				ColumnDefinitions[2].Width = new GridLength(Math.Max(20, widthToTheRight));
				break;
			}
			case LeftOrRight.BOTTOM:
				// Row 2 is the bottom backdrop strip; a fixed 20 dp pushes the dialog toward the
				// bottom edge.
				RowDefinitions[2].Height = new GridLength(20);
				break;
		}

		if (AddCrossToQuit)
        {
	        View closeDialogView;
            // When the cross is hidden, a transparent box of the same size takes its place so the
            // title row keeps its layout.
            if (ShouldShowCrossToQuitButton)
            {
	            var closeButton = new CustomImageGridButton(hasWhiteBackground: false, alwaysWhite: false, radius: MenuBackgroundViewDrawing.DialogBackgroundCornerRadius)
	            {
		            HorizontalOptions = LayoutOptions.EndAndExpand,
		            VerticalOptions = LayoutOptions.Start,
		            WidthRequest = TITLE_BUTTON_WIDTH,
		            HeightRequest = TITLE_LAYOUT_HEIGHT,
		            ImageSourceName = "close_button_background",
		            ImagePadding = 12
	            };
	            closeButton.Clicked += CloseDialogImageButtonVar_OnClicked;
	            closeDialogView = closeButton;
            }
            else
            {
	            closeDialogView = new BoxView
	            {
		            HorizontalOptions = LayoutOptions.EndAndExpand,
		            VerticalOptions = LayoutOptions.Start,
		            WidthRequest = TITLE_BUTTON_WIDTH,
		            HeightRequest = TITLE_LAYOUT_HEIGHT,
		            BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent
	            };
            }
            
            // Requires a subclass that overrides CrossToQuitLayout; the base property returns
            // null.
            // A title row written as a StackLayout (Classic's dialogs) takes the cross at its end.
            if (CrossToQuitStackLayout != null) CrossToQuitStackLayout.Add(closeDialogView);
            else CrossToQuitLayout.Add(closeDialogView, 1, 0);
        }
    }
    
	/// <summary>
	/// Width in dp for the DialogWidth category as DialogManager maps it; the right-side placement
	/// in Init depends on it.
	/// </summary>
	public virtual double GetDialogWidth => DialogManager.GetDialogWidth(DialogWidth);
    protected virtual void AdjustSize()
    {
        DialogManager.AdjustSizeByWidth(this, DialogWidth);
    }

    public virtual void Show(Grid mainLayout)
    {
        mainLayout.Add(this);
    }

    // ReSharper disable once UnusedParameter.Local
    private void ClickOutsideDialog(object sender, EventArgs e)
    {
	    if (IsCancelable) Dismiss();
    }
    /// <summary>
    /// Removes the dialog from its parent grid if it has one, then drops it from the displayed
    /// stack of the given page, or of the current page when none is given.
    /// </summary>
    public virtual void Dismiss(BasePage page = null)
    {
	    if (Parent is Grid m)
	    {
		    m.Children?.Remove(this);
	    }

	    var p = page ?? BasePage;

	    // Enumerating a Stack yields the top element first and a new Stack pushes its list in
	    // order, so the list is reversed to keep the top on top.
	    if (p.DisplayedDialogs.Any())
	    {
		    var tempList = p.DisplayedDialogs.Reverse().ToList();
		    // Remove drops only the first occurrence and leaves the list unchanged if the dialog
		    // is absent; with a stack of A (top), B, C, the list C, B, A becomes a stack with A on
		    // top again.
		    tempList.Remove(this);
		    p.DisplayedDialogs = new Stack<BaseDialog>(tempList);
	    }
    }

    /// <summary>
    /// The form the callers use with a tag naming where the dismissal comes from; the tag is not
    /// kept.
    /// </summary>
    public virtual void Dismiss(string stackTrace, BasePage page = null)
    {
        Dismiss(page);
    }

    protected void SetCancelable(bool cancelable)
    {
        IsCancelable = cancelable;
    }


    protected static void ShowToast(string message)
    {
	    BasePage.ShowToast(message, failure: false, lifting: false);
    }
    
    
    
    
    protected virtual ScrollView DialogMainScrollView => null;
    protected virtual Grid CrossToQuitLayout => null;
    protected virtual StackLayout CrossToQuitStackLayout => null;
    protected virtual Color CustomBackgroundColor => null;
    
    
    public virtual void EnterKeyPressed()
    {
        
    }

    public virtual void SpaceKeyPressed()
    {
        
    }

    public virtual void BackspaceKeyPressed()
    {
        
    }

    /// <summary>
    /// A second tap before IsClicking is cleared is ignored, so ClickOnCross runs only once.
    /// </summary>
    private void CloseDialogImageButtonVar_OnClicked(object sender, EventArgs e)
    {
        if (IsClicking) return;
        IsClicking = true;
        ClickOnCross();
    }

    /// <summary>
    /// Override this to act before or instead of closing; the base closes unconditionally and
    /// ignores IsCancelable.
    /// </summary>
    protected virtual void ClickOnCross()
    {
        Dismiss();
    }

    public virtual void InterrogationPointEntered()
    {
        
    }
    
    /// <summary>
    /// Behaves like a tap outside the dialog: it closes only a cancelable dialog.
    /// </summary>
    public virtual void EscapeKeyPressed()
    {
        if (IsCancelable) Dismiss();
    }

    /// <summary>
    /// Recomputes the size through DialogManager using the current DialogWidth category.
    /// </summary>
    public virtual void OnConfigurationChanged()
    {
        AdjustSize();
    }
}
