/*
 * Builds and maintains a row of picker buttons, one per vocabulary level except T4YEARS. Init
 * creates them in list order and Update later restyles them by position, so Init must run before
 * Update or the selection getter. A button's child index plus one is cast to the VocLevel value it
 * stands for.
 */
namespace TalreLia.uiutils.GameStartDialog;

using Microsoft.Maui.Controls;
using utils;

public class VocLevelPickerLayout : CustomPickerLayout
{
    public VocLevel CurrentSelectedVocLevel
    {
        get
        {
            // A negative index means no button is selected; for example, index 2 yields
            // (VocLevel)3.
            var vocLevelRadioIndex = this.GetSelectedChildIndex();
            if (vocLevelRadioIndex > -1)
            {
                return (VocLevel)(vocLevelRadioIndex + 1);
            }
            Logger.Log("current_voc_level_not_found");
            // When nothing is selected, the miss is logged and ADULT is returned, so callers
            // always get a level.
            return VocLevel.ADULT;
        }
    }

    public void Init(EventHandler clicked, VocLevel baseSelectedVocLevel, bool isLocked)
    {
        // Reset runs before the buttons are added, so children are rebuilt in the same order as
        // GetDisplayedVocLevelValues.
        this.Reset();
        foreach (var vocLevel in GetDisplayedVocLevelValues())
        {
            var button = new CustomPickerButton(clicked,
                VocLevelHelper.GetDisplayName(vocLevel, false), 1);
            UpdateButtonState(button, baseSelectedVocLevel, vocLevel, isLocked);
            this.Add(button);
        }
    }

    public void Update(VocLevel baseSelectedVocLevel, bool isLocked)
    {
        var childIndex = 0;
        foreach (var vocLevel in GetDisplayedVocLevelValues())
        {
            // Children are matched to levels purely by position, so both lists must have the same
            // length and order as when Init ran.
            UpdateButtonState((CustomPickerButton)this.Children[childIndex], baseSelectedVocLevel, vocLevel, isLocked);
            childIndex++;
        }
    }

    public override int ChildrenNumber => GetDisplayedVocLevelValues().Length;

    private static VocLevel[] GetDisplayedVocLevelValues()
    {
        // T4YEARS is never offered, so ChildrenNumber, Update and the index mapping all share
        // this filtered list.
        return VocLevelHelper.GetValuesWithout(new[] { VocLevel.T4YEARS });
    }

    private static bool UpdateButtonState(CustomPickerButton button, VocLevel selectedVocLevel, VocLevel vocLevel, bool isLocked, bool? forceCheck = null)
    {
        // A non-null forceCheck overrides the comparison; otherwise a button is checked only when
        // its level equals the selected one.
        var isChecked = forceCheck ?? (selectedVocLevel == vocLevel);
        button.Update(isChecked, isLocked);
        return isChecked;
    }
    
    public View? GetButtonFromVocLevel(VocLevel vocLevel)
    {
        var vocLevelInt = (int)vocLevel;
        // Level values 1..N map to child N-1, for example value 3 to Children[2]; 0 or anything
        // above the displayed count gives null.
        return vocLevelInt > 0 && vocLevelInt <= GetDisplayedVocLevelValues().Length ? (View)this.Children[vocLevelInt - 1] : null;
    }
}
