/*
 * Base for a horizontal row of CustomPickerButton choices that subclasses fill through their own
 * Init after Reset. OnClick keeps the checks consistent, either as radio buttons where the checked
 * one stays checked, or as a toggle when IsRadioButtonMode is off. UpdateButtonsSize collects the
 * smallest fitting title and subtitle sizes from every button, and ApplyFontSize then gives that
 * pair to all of them, so the row shares one size. Every child must be a CustomPickerButton,
 * because the lookups cast.
 */
using TalreLia.utils;

namespace TalreLia.uiutils.GameStartDialog
{
    public abstract class CustomPickerLayout : Microsoft.Maui.Controls.HorizontalStackLayout
    {
        /// <summary>
        /// When true, clicking a checked button keeps it checked; when false, the click unchecks
        /// it.
        /// </summary>
        protected bool IsRadioButtonMode { get; set; } = true;

        public abstract int ChildrenNumber { get; }

        /// <summary>
        /// Removes all buttons so that a following Init starts from an empty row.
        /// </summary>
        protected void Reset()
        {
            Clear();
        }

        public void SetUnchecked(int checkedButtonIndex)
        {
            GetButtonAt(checkedButtonIndex).IsChecked = false;
        }

        public void SetChecked(int checkedButtonIndex)
        {
            GetButtonAt(checkedButtonIndex).IsChecked = true;
        }

        protected void AddButton(CustomPickerButton button, int buttonIndex)
        {
            Insert(buttonIndex, button);
        }

        protected CustomPickerButton GetButtonAt(int buttonIndex)
        {
            return (CustomPickerButton)Children[buttonIndex];
        }

        /// <summary>
        /// An unchecked button becomes checked and every other button unchecked. With
        /// forceIfLocked, Update is used so the lock-checked state follows as well, and each button
        /// is given the clicked button's current lock state.
        /// </summary>
        public void OnClick(Microsoft.Maui.Controls.View view, bool forceIfLocked = false)
        {
            CustomPickerButton clickedButton = (CustomPickerButton)view;
            if (!clickedButton.IsChecked)
            {
                if (forceIfLocked)
                {
                    clickedButton.Update(true, !clickedButton.IsButtonEnabled);
                }
                else
                {
                    clickedButton.IsChecked = true;
                }

                for (int i = 0; i < Children.Count; i++)
                {
                    CustomPickerButton childButton = GetButtonAt(i);
                    if (childButton != view)
                    {
                        if (forceIfLocked)
                        {
                            childButton.Update(false, !clickedButton.IsButtonEnabled);
                        }
                        else
                        {
                            childButton.IsChecked = false;
                        }
                    }
                }
            }
            else if (!IsRadioButtonMode)
            {
                if (forceIfLocked)
                {
                    clickedButton.Update(false, !clickedButton.IsButtonEnabled);
                }
                else
                {
                    clickedButton.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Returns the index of the first checked button, or -1 when none is checked.
        /// </summary>
        protected int GetSelectedChildIndex()
        {
            for (int i = 0; i < Children.Count; i++)
            {
                if (((CustomPickerButton)Children[i]).IsChecked)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Example: titles fitting at 17, 16 and 15.5 give 15.5 for the whole row. Buttons without
        /// a subtitle return double.MaxValue, so they do not pull the subtitle size down.
        /// </summary>
        public Pair<double, double> UpdateButtonsSize(int width)
        {
            double titleButtonsUpdatedFontSize = double.MaxValue;
            double subtitleButtonsUpdatedFontSize = double.MaxValue;
            foreach (Microsoft.Maui.Controls.View view in Children)
            {
                Pair<double, double> updatedTextSize = ((CustomPickerButton)view).UpdateSize(width);
                titleButtonsUpdatedFontSize = Math.Min(updatedTextSize.first, titleButtonsUpdatedFontSize);
                subtitleButtonsUpdatedFontSize = Math.Min(updatedTextSize.second, subtitleButtonsUpdatedFontSize);
            }
            return new Pair<double, double>(titleButtonsUpdatedFontSize, subtitleButtonsUpdatedFontSize);
        }

        public void ApplyFontSize(double titleFontSize, double subtitleFontSize)
        {
            foreach (Microsoft.Maui.Controls.View view in Children)
            {
                ((CustomPickerButton)view).SetFontSize(titleFontSize, subtitleFontSize);
            }
        }
    }
}
