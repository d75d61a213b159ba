/*
 * Turns mouse input on the board's letter grid into board page calls. A press asks the board page
 * whether a drag starts, and only then are moves, releases and leaving the control passed to the
 * touchable tile view as touch actions. A left release passes Direction.Right, and an enabled
 * right release passes Direction.Down. With right-click word entry off, a right release becomes a
 * plain right click on the board page instead.
 */
using System.Windows;
using System.Windows.Input;
using TalreLia.board;
using TalreLia.pages;
using TalreLia.uiutils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;

namespace TalreLia.WPF.uiutils
{
    public class WpfBoardLettersGridViewRenderer : LayoutRenderer
    {
        /// <summary>
        /// Casts the platform's current page on every read, so these handlers need a BoardPage to
        /// be current; any other page type makes the cast throw.
        /// </summary>
        private static BoardPage BoardPage => (BoardPage)BasePage.PlatformDependant.CurrentPage;
        
        /// <summary>
        /// True between a press the board page accepted and the matching release or leave; it is
        /// static, so every instance of this renderer shares one drag state.
        /// </summary>
        private static bool IsClicking { get; set; }

        protected override void OnElementChanged(ElementChangedEventArgs<Layout> e)
        {
            base.OnElementChanged(e);

            var nativeElement = Control;

            // Preview events reach this control before its children, so tiles inside the grid
            // cannot swallow the press before it is seen here.
            nativeElement.PreviewMouseLeftButtonDown += MouseLeftButtonDown;
            nativeElement.PreviewMouseLeftButtonUp += MouseLeftButtonUp;
            nativeElement.PreviewMouseMove += MouseMove;
            nativeElement.PreviewMouseRightButtonDown += MouseRightButtonDown;
            nativeElement.PreviewMouseRightButtonUp += MouseRightButtonUp;
            nativeElement.MouseLeave += MouseLeave;
        }

        private void MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OnClickDown(e, false);
        }

        private void MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnClickUp(e, true);
        }

        private void MouseMove(object sender, MouseEventArgs e)
        {
            if (IsClicking)
            {
                var point = e.GetPosition(Control);
                BoardPage.TouchableBoardTileView.OnTouch((float)point.X, (float)point.Y, TouchableTileView.TouchAction.Move);
            }
        }

        private void MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (BoardPage.IsRightClickForVerticalWordEnabled)
                OnClickDown(e, true);
        }

        private void OnClickDown(MouseButtonEventArgs e, bool isRightClick)
        {
            var point = e.GetPosition(Control);
            // The board page decides whether a drag begins; a false result makes every later move,
            // release and leave be ignored until the next accepted press.
            IsClicking = BoardPage.OnBoardClickDown(point.X, point.Y, isRightClick);
        }

        private void MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (BoardPage.IsRightClickForVerticalWordEnabled)
                OnClickUp(e, false);
            else
                BoardPage.OnBoardRightClick();
        }

        private void OnClickUp(MouseButtonEventArgs e, bool isLeftClick)
        {
            if (IsClicking)
            {
                var point = e.GetPosition(Control);
                BoardPage.TouchableBoardTileView.OnTouch((float)point.X, (float)point.Y, TouchableTileView.TouchAction.Up, isLeftClick ? DirectionHelper.Direction.Right : DirectionHelper.Direction.Down);
                IsClicking = false;
            }
        }

        private void MouseLeave(object sender, MouseEventArgs e)
        {
            if (IsClicking)
            {
                var point = e.GetPosition(Control);
                BoardPage.TouchableBoardTileView.OnTouch((float)point.X, (float)point.Y, TouchableTileView.TouchAction.Leave);
                IsClicking = false;
            }
        }
    }
}
