/*
 * Routes mouse input over the main layout to the current page and to RightPanelResizeHandler. A
 * MainLayoutTrackingView child is rebuilt whenever the element gets a size or tracking areas
 * refresh. It watches moves, including drags, and forwards them with presses and releases to the
 * renderer. Locations are converted to layout coordinates with the origin at the top left. The
 * public static IsClicking flag records a held button; the board renderer also reads it, and page
 * moves are reported only while it is set.
 */
using AppKit;
using CoreGraphics;
using TalreLia.MacOS.uiutils;
using TalreLia.MacOS.utils;
using TalreLia.pages;
using TalreLia.uiutils;
using TalreLia.utils;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Platform.MacOS;
using Color = Xamarin.Forms.Color;

namespace TalreLia.MacOS.uiutils
{
    public class MacMainLayoutRenderer : ViewRenderer
    {
        private static BasePage BasePage => BasePage.PlatformDependant.CurrentPage;
        private MainLayoutTrackingView TrackingView { get; set; }
        /// <summary>
        /// Set by a left or right press, and cleared by either release or by leaving the layout.
        /// </summary>
        public static bool IsClicking { get; set; }
        
        /// <summary>
        /// Sums frame origins up the superview chain to get the view's window offset, then measures
        /// Y down from the top of the default resolution height. Example: height 800, offset (0, 0)
        /// and window point (50, 700) give (50, 100).
        /// </summary>
        private static SKPoint GetAbsolutePosition(CGPoint locationInWindow, NSView nativeView)
        {
            var absoluteCoords = new SKPoint((float)nativeView.Frame.X, (float)nativeView.Frame.Y);
            var parent = nativeView;
            while (parent.Superview != null)
            {
                parent = parent.Superview;
                absoluteCoords += new SKPoint((float)parent.Frame.X, (float)parent.Frame.Y);
            }

            var heightDpPx = BasePage.ScreenTool.GetDefaultResolutionPx().Height;
            var heightDpPxRelativeCoords = heightDpPx - absoluteCoords.Y - locationInWindow.Y;
            return new SKPoint((float)(locationInWindow.X - absoluteCoords.X), (float)heightDpPxRelativeCoords);
        }

        private View Model { get; set; }

        protected override void OnElementChanged(ElementChangedEventArgs<View> e)
        {
            base.OnElementChanged(e);
            Model = e.NewElement;
            UpdateTrackingView();
        }
        
        public override void UpdateTrackingAreas()
        {
            base.UpdateTrackingAreas();
            UpdateTrackingView();
        }
        
        private void UpdateTrackingView()
        {
            if (Model != null && Model.Width > 0 && Model.Height > 0)
            {
                TrackingView?.RemoveFromSuperview();
                TrackingView = new MainLayoutTrackingView(this, new CGRect(0,0, Model.Width, Model.Height));
                NativeView.AddSubview(TrackingView);
            }
        }

        public override void MouseDragged(NSEvent e)
        {
            base.MouseDragged(e);
            MouseMove(e);
        }
        
        public override void MouseMoved (NSEvent e)
        {
            base.MouseMoved(e);
            MouseMove(e);
        }

        private void MouseMove(NSEvent e)
        {
            base.MouseMoved(e);
            var point = GetAbsolutePosition(e.LocationInWindow, NativeView);
            // The resize handler sees every pointer X, pressed or not; the page sees moves only
            // during a click.
            RightPanelResizeHandler.OnMouseMove(point.X);
            if (IsClicking)
                BasePage.OnMouseMove(point.X, point.Y);
        }
        
        public override void MouseEntered(NSEvent e)
        {
            base.MouseEntered(e);
            var point = GetAbsolutePosition(e.LocationInWindow, NativeView);
            RightPanelResizeHandler.OnMouseMove(point.X);
        }
        
        public override void MouseExited(NSEvent e)
        {
            base.MouseExited(e);
            var point = GetAbsolutePosition(e.LocationInWindow, NativeView);
            RightPanelResizeHandler.OnMouseMove(point.X);
            // Leaving while pressed reports OnMouseLeave to the page and ends the click.
            if (IsClicking)
            {
                BasePage.OnMouseLeave(point.X, point.Y);
                IsClicking = false;
            }
        }

        public override void MouseDown(NSEvent e)
        {
            base.MouseDown(e);
            IsClicking = true;
            var point = GetAbsolutePosition(e.LocationInWindow, NativeView);
            RightPanelResizeHandler.OnMouseClickDown(point.X);
            BasePage.OnLeftClickDown(point.X, point.Y);
        }
        
        public override void RightMouseDown(NSEvent e)
        {
            base.RightMouseDown(e);
            // A right press starts a click like a left one and calls OnLeftClickDown, but does not
            // notify the resize handler.
            IsClicking = true;
            var point = GetAbsolutePosition(e.LocationInWindow, NativeView);
            BasePage.OnLeftClickDown(point.X, point.Y);
        }

        public override void MouseUp(NSEvent e)
        {
            base.MouseUp(e);
            IsClicking = false;
            var point = GetAbsolutePosition(e.LocationInWindow, NativeView);
            RightPanelResizeHandler.OnMouseClickUp(point.X);
            BasePage.OnLeftClickUp(point.X, point.Y);
        }

        public override void RightMouseUp(NSEvent e)
        {
            // A right release only clears the flag; the page gets no click-up.
            base.RightMouseUp(e);
            IsClicking = false;
        }
    }

    /// <summary>
    /// Its tracking area covers the frame and stays active during drags, and it forwards drag,
    /// move, press and release to the renderer's public overrides.
    /// </summary>
    public class MainLayoutTrackingView : NSView
    {
        private MacMainLayoutRenderer Parent { get; }

        public MainLayoutTrackingView(MacMainLayoutRenderer parent, CGRect frame): base(frame)
        {
            Parent = parent;
            MacMouseHandler.CreateTrackingArea(this, frame.Width, frame.Height, null, 
                NSTrackingAreaOptions.MouseMoved | NSTrackingAreaOptions.ActiveAlways | NSTrackingAreaOptions.EnabledDuringMouseDrag);
        }
        
        /// <summary>
        /// Drags go to the renderer's MouseMoved, which reaches the same MouseMove path as a plain
        /// move.
        /// </summary>
        public override void MouseDragged (NSEvent e)
        {
            base.MouseDragged(e);
            Parent.MouseMoved(e);
        }
        
        public override void MouseMoved (NSEvent e)
        {
            base.MouseMoved(e);
            Parent.MouseMoved(e);
        }
        
        public override void MouseDown (NSEvent e)
        {
            base.MouseDown(e);
            Parent.MouseDown(e);
        }
        
        public override void MouseUp (NSEvent e)
        {
            base.MouseUp(e);
            Parent.MouseUp(e);
        }
    }
}
