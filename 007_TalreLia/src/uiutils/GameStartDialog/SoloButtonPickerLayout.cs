/*
 * Base for rows holding exactly one toggle button. Init clears the row, adds a button that fills
 * it, applies the check and lock state, and turns radio mode off so that clicking the checked
 * button unchecks it.
 */
namespace TalreLia.uiutils.GameStartDialog
{
    public abstract class SoloButtonPickerLayout : CustomPickerLayout
    {
        public bool IsOverallChecked => GetButtonAt(0).IsOverallChecked;

        protected void Init(EventHandler clicked, string text, int maxTitleLinesNumber, 
            bool baseSetChecked, bool baseSetLocked, string subtitle = null, bool reColor = false, bool boldIfChecked = false)
        {
            Reset();

            CustomPickerButton onePointButton = new CustomPickerButton(clicked, text, subtitle, maxTitleLinesNumber, 1, reColor, boldIfChecked)
            {
                HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand,
                VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand
            };
            // Update runs before the button joins the row, so it starts in the requested state.
            onePointButton.Update(baseSetChecked, baseSetLocked);
            Children.Add(onePointButton);

            IsRadioButtonMode = false;
        }

        public void Update(bool setChecked, bool setLocked)
        {
            ((CustomPickerButton)ButtonView).Update(setChecked, setLocked);
        }

        /// <summary>
        /// Changes only the enabled state. The lock-checked value from the last Update stays, and
        /// IsOverallChecked reports it while the button is disabled.
        /// </summary>
        public void Enable(bool enable)
        {
            ((CustomPickerButton)ButtonView).IsButtonEnabled = enable;
        }

        public Microsoft.Maui.Controls.View ButtonView => (Microsoft.Maui.Controls.View)Children[0];

        public override int ChildrenNumber => 1;
    }
}
