/*
 * Turns native mouse events over the board into board touches. The renderer attaches a
 * BoardTrackingView sized to the element and rebuilds it on each tracking-area refresh. That
 * subview receives clicks, moves and drags and forwards them to the renderer's private handlers.
 * Each handler converts the window location into top-left-based board coordinates and calls
 * BoardPage. A press starts a gesture only when BoardPage.OnBoardClickDown returns true; the
 * result is kept in the static IsClicking flag, and moves, release and exit are passed on only
 * while that flag is set.
 */
using AppKit;
using CoreGraphics;
using TalreLia.board;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Foundation;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Platform.MacOS;

namespace TalreLia.MacOS.uiutils
{
    public class MacBoardClickableViewRenderer : ViewRenderer
    {
        /// <summary>
        /// Casts whatever page is current, so these handlers assume the board page is showing while
        /// events arrive.
        /// </summary>
        private static BoardPage BoardPage => (BoardPage)BasePage.PlatformDependant.CurrentPage;
        private BoardTrackingView TrackingView { get; set; }
        /// <summary>
        /// Static, so one gesture state is shared by every instance of this renderer.
        /// </summary>
        private static bool IsClicking { get; set; }
        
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
            // Waits until layout gives the element a positive size, then swaps out the previous
            // tracking view so only one is attached at a time.
            if (Model != null && Model.Width > 0 && Model.Height > 0)
            {
                TrackingView?.RemoveFromSuperview();
                TrackingView = new BoardTrackingView(this, new CGRect(0,0, Model.Width, Model.Height));
                TrackingView.Init();
                NativeView.AddSubview(TrackingView);
            }
        }
        
        private class BoardTrackingView : NSView
        {
            private MacBoardClickableViewRenderer Parent { get; }

            public BoardTrackingView(MacBoardClickableViewRenderer parent, CGRect frame): base(frame)
            {
                Parent = parent;
            }

            public void Init()
            {
                // The tracked rectangle starts one point in from the frame origin on both axes.
                var area = new CGRect(Frame.X + 1, Frame.Y + 1, Frame.Width - 1, Frame.Height - 1);
                AddTrackingArea(new NSTrackingArea(area, NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.MouseMoved | NSTrackingAreaOptions.ActiveAlways, this, null));
            }

            public override void MouseEntered(NSEvent theEvent)
            {
                base.MouseEntered(theEvent);
            }

            public override void MouseDown(NSEvent theEvent)
            {
                base.MouseDown(theEvent);
                Parent.OnClickDown(theEvent);
            }

            public override void MouseUp(NSEvent theEvent)
            {
                base.MouseUp(theEvent);
                Parent.OnClickUp(theEvent);
            }

            public override void MouseExited(NSEvent theEvent)
            {
                // The base handler runs only when no click is in progress on the main layout, but
                // the board is always told of the exit.
                if (!MacMainLayoutRenderer.IsClicking)
                    base.MouseExited(theEvent);
                Parent.MouseLeave(theEvent);
            }
            
            public override void MouseMoved (NSEvent theEvent)
            {
                base.MouseMoved(theEvent);
                Parent.MouseMove(theEvent);
            }
            
            public override void MouseDragged (NSEvent theEvent)
            {
                base.MouseDragged(theEvent);
                Parent.MouseMove(theEvent);
            }

            public override void RightMouseDown(NSEvent theEvent)
            {
                base.RightMouseDown(theEvent);
                Parent.MouseRightButtonDown(theEvent);
            }

            public override void RightMouseUp(NSEvent theEvent)
            {
                base.RightMouseUp(theEvent);
                Parent.MouseRightButtonUp(theEvent);
            }
        }

        private void MouseMove(NSEvent e)
        {
            // Moves, including drags, are forwarded only during a gesture that the board accepted.
            if (IsClicking)
            {
                var point = GetLocationInView(e.LocationInWindow, NativeView);
                BoardPage.TouchableBoardTileView.OnTouch(point.X, point.Y, TouchableTileView.TouchAction.Move);
            }
        }

        private void MouseRightButtonDown(NSEvent e)
        {
            // With the vertical-word option off, a right press is ignored here, and the release
            // then triggers OnBoardRightClick instead.
            if (BoardPage.IsRightClickForVerticalWordEnabled)
                OnClickDown(e, true);
        }

        private void OnClickDown(NSEvent e, bool isRightClick = false)
        {
	        var point = GetLocationInView(e.LocationInWindow, NativeView);
	        IsClicking = BoardPage.OnBoardClickDown(point.X, point.Y, isRightClick);
		}

        private void MouseRightButtonUp(NSEvent e)
        {
            if (BoardPage.IsRightClickForVerticalWordEnabled)
                OnClickUp(e, true);
            else
                BoardPage.OnBoardRightClick();
        }

		private void OnClickUp(NSEvent e, bool isRightClick = false)
        {
            if (IsClicking)
            {
	            var point = GetLocationInView(e.LocationInWindow, NativeView);
	            // The release direction tells the board which way the word runs: Down for a
	            // right-button gesture, Right for a left one.
	            BoardPage.TouchableBoardTileView.OnTouch(point.X, point.Y, TouchableTileView.TouchAction.Up, isRightClick ? DirectionHelper.Direction.Down : DirectionHelper.Direction.Right);
			    IsClicking = false;
            }
        }

        private void MouseLeave(NSEvent e)
        {
            // Leaving the view ends the gesture with an Out touch and clears the flag, so a later
            // release does nothing.
            if (IsClicking)
            {
	            var point = GetLocationInView(e.LocationInWindow, NativeView);
	            BoardPage.TouchableBoardTileView.OnTouch(point.X, point.Y, TouchableTileView.TouchAction.Out);
                IsClicking = false;
            }
        }

        /// <summary>
        /// Adds up the frame origins of the view and all its superviews to get its offset in the
        /// window, then flips Y using the board side length. Example: board side 600, offset (30,
        /// 100) and window point (130, 650) give (100, 600 + 100 - 650 = 50).
        /// </summary>
        private static SKPoint GetLocationInView(CGPoint locationInWindow, NSView nativeView)
        {
            var absoluteCoords = new SKPoint((float)nativeView.Frame.X, (float)nativeView.Frame.Y);
            var parent = nativeView;
            while (parent.Superview != null)
            {
                parent = parent.Superview;
                absoluteCoords += new SKPoint((float)parent.Frame.X, (float)parent.Frame.Y);
            }

            var locationY = LayoutTool.GetBoardSide(BoardPage, false) + absoluteCoords.Y - locationInWindow.Y;
            return new SKPoint((float) (locationInWindow.X - absoluteCoords.X), (float)locationY);
        }
    }
}
