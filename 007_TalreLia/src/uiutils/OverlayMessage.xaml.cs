/*
 * Shows a temporary message that fills a given AbsoluteLayout and removes itself after 4000 ms
 * unless dismissed sooner. Show adds the view to the layout and schedules Dismiss through
 * DelayTool with this instance's cancellation source. Dismiss cancels that source, clears
 * BasePage.OverlayMessage and detaches the view from its parent. A click runs the optional action,
 * then dismisses. On WPF the view starts hidden and becomes visible on its first size change.
 */
using System;
using System.Threading;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Microsoft.Maui.Layouts;

namespace TalreLia.uiutils
{
    // To use it : new OverlayMessage(PARENT_LAYOUT, MESSAGE, ACTION).Show();
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverlayMessage : GridButton
    {
        private AbsoluteLayout ParentLayout { get; }
        private CancellationTokenSource MessageCancellationToken { get; }
        public string Message { get; }
        
        public OverlayMessage(AbsoluteLayout parentLayout, string message, Action clickAction = null) : base(true, true, null, null, true, 0)
        {
            InitializeComponent();
            ParentLayout = parentLayout;
            Message = message;
            InitLayout(clickAction);
            MessageCancellationToken = new CancellationTokenSource();
            if (PlatformTool.IsWpf)
            {
                IsVisible = false;
            }
        }

        public void Show()
        {
            ParentLayout.Add(this);
            // With all flags set every bound is proportional, so (0, 0, 1, 1) covers the whole
            // parent.
            AbsoluteLayout.SetLayoutBounds(this, new Rect(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(this, AbsoluteLayoutFlags.All);
            // Wpf case : do not display it if it is not fully loaded
            if (PlatformTool.IsWpf)
            {
                SizeChanged += DisplayMessage;
            }
            // The delayed Dismiss gets the same token that Dismiss itself cancels.
            DelayTool.DelayUiThreadAction(4000, Dismiss, MessageCancellationToken);
        }

        public void Dismiss()
        {
            MessageCancellationToken.Cancel();
            try
            {
                if (PlatformDependant.CurrentPage != null)
                {
                    // The page reference is cleared only when a current page exists; any exception
                    // here is swallowed, so the view is still removed from its parent afterwards.
                    BasePage.OverlayMessage = null;
                }
            }
            catch (Exception)
            {
                // ignored
            }
            (Parent as AbsoluteLayout)?.Children.Remove(this);
        }

        private void InitLayout(Action clickAction)
        {
            HeightRequest = 60;
            // Takes the smaller of 400 and the screen width in dp minus 20; for example, a 360 dp
            // screen gives 340.
            WidthRequest = Math.Min(400, ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Width) - 20);
            TextLabelVar.Text = Message;
            TextLabelVar.FontSize = BasePage.ScreenTool.IsTinyScreen() ? 17 : 19;
            if (clickAction != null)
            {
                // Clicks are wired only when an action is given, and the action runs before the
                // message is dismissed.
                Clicked += (sender, args) =>
                {
                    clickAction.Invoke();
                    Dismiss();
                };
            }
        }

        private void DisplayMessage(object sender, EventArgs e)
        {
            IsVisible = true;
            // Unsubscribes itself, so only the first size change makes the view visible.
            SizeChanged -= DisplayMessage;
        }
    }
}
