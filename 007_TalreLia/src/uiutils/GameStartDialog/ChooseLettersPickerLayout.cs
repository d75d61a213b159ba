/*
 * Offers two picker buttons, automatic draws at index 0 and manual draws at index 1. Init and
 * Update select exactly one of them, the one whose value equals the boolean they are given, and
 * ShouldSelectedLetters reads the choice back from the selected index.
 */
using TalreLia.tools;

namespace TalreLia.uiutils.GameStartDialog;

public class ChooseLettersPickerLayout : CustomPickerLayout
{
    public void Init(EventHandler clicked, bool baseShouldSelectLetters, bool baseIsLocked)
    {
        Reset();

        CustomPickerButton autoButton = new(clicked, "Tirages\nautomatiques", 2);
        CustomPickerButton manualButton = new(clicked, "Tirages\nmanuels", 2);
        UpdateButtonState(autoButton, baseShouldSelectLetters, false, baseIsLocked);
        UpdateButtonState(manualButton, baseShouldSelectLetters, true, baseIsLocked);
        Add(autoButton);
        Add(manualButton);
    }

    private static bool UpdateButtonState(CustomPickerButton button, bool baseShouldSelectLetters, bool shouldSelectLetters, bool isLocked)
    {
        // A button is selected when its own value equals the base: with baseShouldSelectLetters
        // true, manual (true) is selected and auto (false) is not.
        bool isSelected = baseShouldSelectLetters == shouldSelectLetters;
        button.Update(isSelected, isLocked);
        return isSelected;
    }

    public void Update(bool baseShouldSelectLetters, bool isLocked)
    {
        // Relies on Init having added the buttons in auto-then-manual order.
        CustomPickerButton autoButton = (CustomPickerButton)Children[0];
        CustomPickerButton manualButton = (CustomPickerButton)Children[1];
        UpdateButtonState(autoButton, baseShouldSelectLetters, false, isLocked);
        UpdateButtonState(manualButton, baseShouldSelectLetters, true, isLocked);
    }

    public void SelectAutoButton()
    {
        CustomPickerButton autoButton = (CustomPickerButton)Children[0];
        OnClick(autoButton, false);
    }

    public bool ShouldSelectedLetters
    {
        get
        {
            switch (GetSelectedChildIndex())
            {
                case 0:
                    return false;
                case 1:
                    return true;
                // Any other index reaches the assertion and then reports automatic draws.
                default:
                    AssertTool.ShouldNotBeCalled();
                    return false;
            }
        }
    }

    public override int ChildrenNumber => 2;
}
