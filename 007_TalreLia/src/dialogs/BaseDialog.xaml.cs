/*
 * Abstract grid-based base for modal dialogs. The constructor stores the id, runs the overridable
 * Init hook, builds the XAML, optionally shows the close cross and then registers the instance
 * with Setup.es; Dismiss unregisters it. Show only adds the dialog to a caller-supplied grid.
 * Tapping outside dismisses only after SetCancelable(true), and the keyboard, size and
 * configuration hooks are empty virtuals for subclasses.
 */
using System.Runtime.CompilerServices;
using TalreLia.pages;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public abstract partial class BaseDialog : Grid, IResizableModal
{
    protected bool IsCancelable { get; private set; }

    protected bool IsClicking
    {
        set => isClicking = value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected BaseDialog(string dialogId, bool addCrossToQuit = false,
        LeftOrRight displayToTheLeftOrRight = LeftOrRight.DEFAULT)
    {

        DID = dialogId;

        // Init runs before InitializeComponent and before any derived constructor body, so an
        // override cannot rely on XAML-named elements or derived fields yet.
        Init();

        InitializeComponent();

        if (addCrossToQuit)
            CloseDialogImageButtonVar.IsVisible = true;

        Setup.es.EnregistrerModale(this);

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void OnSizeUpdated(double width, double height)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DialogMainScrollViewOnScrolled(object? sender, ScrolledEventArgs e)
    {
        // For example, content 1400 high in a 700 viewport gives a ratio of 2: at ScrollY 14 the
        // right side is 1, so isScrolling is true; at ScrollY 42 it is 3, so it is false.
        isScrolling = !((dialogMainScrollView.ContentSize.Height / dialogMainScrollView.Height) <
                        (e.ScrollY / 14.0));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static BaseDialog()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void GetGridButtonsChildren(Layout layout)
    {
        // Walks the layout tree depth-first, disabling every Button found at any depth and passing
        // each nested Layout to HandleScrolledView before recursing into it.
        foreach (var child in layout.Children)
        {
            if (child is Button button && child is not ImageButton)
            {
                button.IsEnabled = false;
            }

            switch (child)
            {
                case Layout childLayout:
                    HandleScrolledView(childLayout);
                    GetGridButtonsChildren(childLayout);
                    break;
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void HandleScrolledView(IView view)
    {
        // Anything that is not an enabled ScrollView is left unchanged; otherwise its current
        // rendered height is pinned as its requested height.
        if (view is not ScrollView { IsEnabled: true } scrollView)
        {
            return;
        }

        var availableHeight = scrollView.Height;

        scrollView.HeightRequest = availableHeight;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void Init(BasePage? basePage = null)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void AdjustSize()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void Show(Grid mainLayout)
    {
        mainLayout.Children.Add(this);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ClickOutsideDialog(object? sender, EventArgs e)
    {
        // IsCancelable starts false, so outside taps do nothing until a subclass calls
        // SetCancelable(true).
        if (IsCancelable)
        {
            Dismiss();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void Dismiss(BasePage? page = null)
    {
        // The base version only unregisters; it does not remove the dialog from the grid that Show
        // added it to.
        Setup.es.DesenregistrerModale(this);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void SetCancelable(bool cancelable)
    {
        IsCancelable = cancelable;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected static void ShowToast(string message)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CloseDialogImageButtonVar_OnClicked(object? sender, EventArgs e)
    {
        // ClickOnCross is empty here, so the cross has no effect unless a subclass overrides it.
        ClickOnCross();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void ClickOnCross()
    {
    }

    #region Keyboard

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void EnterKeyPressed()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void SpaceKeyPressed()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void BackspaceKeyPressed()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void InterrogationPointEntered()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void EscapeKeyPressed()
    {
    }

    #endregion
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void OnConfigurationChanged()
    {
        
    }
}
