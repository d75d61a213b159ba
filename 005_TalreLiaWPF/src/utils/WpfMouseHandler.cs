/*
 * Maps mouse events on a native element onto an IButton model. The model tracks hover and pressed
 * state, fires a click on left release, and fires an alternative click on right release when that
 * is enabled. Action runs after each state change, and any refresh is its job. Handlers are
 * attached in the constructor and never removed. Preview events are used, so they fire before
 * child elements handle the input.
 */
using System.Windows;
using System.Windows.Input;
using TalreLia.uiutils;

namespace TalreLia.WPF.utils
{
    public sealed class WpfMouseHandler
    {
        private IButton Model { get; }
        private System.Action Action { get; }

        public WpfMouseHandler(IInputElement nativeElement, IButton model, System.Action action = null)
        {
            Model = model;
            Action = action;
            nativeElement.MouseEnter += OnMouseEnter;
            nativeElement.MouseLeave += OnMouseLeave;
            nativeElement.PreviewMouseLeftButtonDown += OnMouseLeftButtonDown;
            nativeElement.PreviewMouseLeftButtonUp += OnMouseLeftButtonUp;
            nativeElement.PreviewMouseRightButtonDown += OnMouseRightButtonDown;
            nativeElement.PreviewMouseRightButtonUp += OnMouseRightButtonUp;
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            Model.IsMouseOver = true;
            Action?.Invoke();
        }

        /// <summary>
        /// A disabled button never enters the clicked state, so its later release sends no click.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Model.IsButtonEnabled)
            {
                Model.IsClicked = true;
                Action?.Invoke();                
            }
        }

        /// <summary>
        /// A click is sent only if the press began on this element and was not cancelled by leaving
        /// it. Action runs either way.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Model.IsClicked)
            {
                Model.IsClicked = false;
                Model.SendClicked();               
            }
            Action?.Invoke();
        }

        private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Model.IsButtonEnabled && Model.IsAlternativeClickEnabled)
            {
                Model.IsClicked = true;
                Action?.Invoke();                
            }
        }

        /// <summary>
        /// IsAlternativeClickEnabled is checked at both press and release, so turning it off
        /// mid-press suppresses the alternative click.
        /// </summary>
        private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Model.IsClicked && Model.IsAlternativeClickEnabled)
            {
                Model.IsClicked = false;
                Model.SendAlternativeClicked();                
            }
            Action?.Invoke();
        }

        /// <summary>
        /// Leaving the element cancels any pending press, so releasing elsewhere produces no click.
        /// </summary>
        private void OnMouseLeave(object sender, MouseEventArgs mouseEventArgs)
        {
            Model.IsClicked = false;
            Model.IsMouseOver = false;
            Action?.Invoke();
        }
    }
}
