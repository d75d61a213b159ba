/*
 * One button per topping mode with two-line titles, checked when it equals the given mode.
 * IsChecked is set directly, so the lock state is untouched. CurrentSelectedMode maps the checked
 * index straight into AllValues, since the buttons follow that order.
 */
using TalreLia.game;

namespace TalreLia.uiutils.GameStartDialog
{
    public class ToppingModePickerLayout : CustomPickerLayout
    {
        public ToppingMode CurrentSelectedMode => ToppingModeHelper.AllValues()[GetSelectedChildIndex()];

        public void Init(EventHandler clicked, ToppingMode baseSelectedToppingMode)
        {
            Reset();

            foreach (ToppingMode toppingMode in ToppingModeHelper.AllValues())
            {
                CustomPickerButton buttonView = new CustomPickerButton(clicked, ToppingModeHelper.GetDisplayName(toppingMode), 2)
                {
                    IsChecked = baseSelectedToppingMode == toppingMode
                };

                Add(buttonView);
            }
        }

        public override int ChildrenNumber => ToppingModeHelper.AllValues().Length;
    }
}
