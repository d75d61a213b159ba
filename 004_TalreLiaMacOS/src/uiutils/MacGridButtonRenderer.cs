/*
 * Gives a GridButton mouse handling on macOS. The renderer keeps one TrackingView child sized to
 * the element. It replaces that child on every element change and tracking-area refresh once the
 * element has a positive size. TrackingView registers enter and exit tracking through
 * MacMouseHandler and hands each mouse event, together with the GridButton, to that handler.
 */
using AppKit;
using CoreGraphics;
using TalreLia.MacOS.uiutils;
using TalreLia.MacOS.utils;
using TalreLia.uiutils;
using Foundation;
using Xamarin.Forms;
using Xamarin.Forms.Platform.MacOS;

namespace TalreLia.MacOS.uiutils
{
    public class MacGridButtonRenderer : ViewRenderer
    {
        private TrackingView TrackingView { get; set; }

        private GridButton Model { get; set; }
        
        protected override void OnElementChanged(ElementChangedEventArgs<View> e)
        {
            base.OnElementChanged(e);
            Model = (GridButton)e.NewElement;
            UpdateTrackingView();
        }
        
        public override void UpdateTrackingAreas()
        {
            base.UpdateTrackingAreas();
            UpdateTrackingView();
        }

        private void UpdateTrackingView()
        {
            // Skipped until layout gives a positive size; the old view is removed first so
            // repeated refreshes do not stack views.
            if (Model != null && Model.Width > 0 && Model.Height > 0)
            {
                TrackingView?.RemoveFromSuperview();
                TrackingView = new TrackingView(Model, new CGRect(0,0, Model.Width, Model.Height));
                NativeView.AddSubview(TrackingView);
            }
        }
    }
        
        /// <summary>
        /// Holds the GridButton and a handler created for its bounds at construction; the handler
        /// is fixed for the view's lifetime, so a new size needs a new TrackingView.
        /// </summary>
        public class TrackingView : NSView
        {
            private MacMouseHandler MacMouseHandler { get; }
            private GridButton Model { get; }

            public TrackingView(GridButton model, CGRect frame) : base(frame)
            {
                Model = model;
                MacMouseHandler = MacMouseHandler.CreateTrackingArea(this, Model.Width, Model.Height, null,
                                                                     NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveAlways);
            }
            
            public override void MouseEntered(NSEvent theEvent)
            {
                base.MouseEntered(theEvent);
                MacMouseHandler.MouseEntered(theEvent, Model);
            }

            public override void MouseDown(NSEvent theEvent)
            {
                base.MouseDown(theEvent);
                MacMouseHandler.MouseDown(theEvent, Model);
            }

            public override void MouseUp(NSEvent theEvent)
            {
                base.MouseUp(theEvent);
                // Both left and right releases pass along the button's TriggerOnlyIfClickedDown
                // setting.
                MacMouseHandler.MouseUp(theEvent, Model, Model.TriggerOnlyIfClickedDown);
            }

            public override void RightMouseDown(NSEvent theEvent)
            {
                base.RightMouseDown(theEvent);
                MacMouseHandler.OnMouseRightButtonDown(theEvent, Model);
            }

            public override void RightMouseUp(NSEvent theEvent)
            {
                base.RightMouseUp(theEvent);
                MacMouseHandler.OnMouseRightButtonUp(theEvent, Model, Model.TriggerOnlyIfClickedDown);
            }

            public override void MouseExited(NSEvent theEvent)
            {
                // Unlike the other overrides, this one does not call the base handler before
                // forwarding.
                MacMouseHandler.MouseExited(theEvent, Model);
            }
        }
    }
