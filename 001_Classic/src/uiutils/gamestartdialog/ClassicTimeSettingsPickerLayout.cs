/*
 * Time-mode picker for classic games. It holds one button for every ClassicTimeMode except
 * NO_CHRONO, then a last "Personnalisé" button for a custom time. Init rebuilds the buttons and
 * marks the one matching the base selection, and CurrentSelectedTimeSettings maps the selected
 * child index back to settings. On mobile the custom button is a plain picker button; on other
 * platforms it holds a text entry, and the focus, enable and read helpers act on that entry.
 */
using TalreLia.game;
using TalreLia.tools;
using TalreLia.uiutils.GameStartDialog;
using System;
using Classic.game;
using Classic.tools;
using TalreLia.utils;
using Microsoft.Maui.Controls;

namespace Classic.uiutils.gamestartdialog
{
	public class ClassicTimeSettingsPickerLayout : TimeSettingsPickerLayout
    {
	    public override TimeSettings CurrentSelectedTimeSettings
	    {
		    get
		    {
			    // An index of -1 means nothing is selected: this is logged and the classic default
			    // is returned. An index at or past the preset count is the custom button, which
			    // returns null here instead of settings.
			    var selectedChildIndex = GetSelectedChildIndex();
			    if (selectedChildIndex > -1)
			    {
				    if (selectedChildIndex >= DisplayedTimeModeValues.Length)
				    {
					    return null;
				    }

				    return ClassicTimeSettings.ConvertFromTimeMode(DisplayedTimeModeValues[selectedChildIndex]);
			    }

			    Logger.Log("Error : current selected time settings not found");
			    return ClassicTimeSettings.DefaultValue;
		    }
	    }

	    /// <summary>
	    /// One child per preset plus the custom button.
	    /// </summary>
	    public override int ChildrenNumber => DisplayedTimeModeValues.Length + 1;

	    public new static ClassicTimeMode[] DisplayedTimeModeValues => ClassicTimeModeHelper.GetValuesWithout(ClassicTimeMode.NO_CHRONO);

	    public override void UpdateCustomButtonText(TimeSettings customTimeSettings)
	    {
		    CustomTimeSettingsButton.UpdateSubtitle(GetDisplayValue(customTimeSettings));
	    }

	    private static string GetDisplayValue(TimeSettings timeSettings)
	    {
		    // Time is divided by 60 and truncated, so 150 gives "2 min.".
		    return ((int) (timeSettings.Time/60)) + " min.";
	    }

        public override void Init(EventHandler clicked, TimeSettings baseSelectedTimeSettings, TimeSettings customTimeSettings, ChronoOptions baseSelectedChronoOptions, ChronoOptions customChronoOptions, bool isLocked)
        {
            Reset();

            var hasSelectedButton = false;
            for (var i = 0; i < DisplayedTimeModeValues.Length; i++)
            {
	            var displayedTimeSettings = ClassicTimeSettings.ConvertFromTimeMode(DisplayedTimeModeValues[i]);
	            var displayedChronoOptions = ChronoOptions.BuildDefaultFromTimeSettings(displayedTimeSettings);
	            
				var button = new CustomPickerButton(clicked, displayedTimeSettings.Abbreviation, displayedTimeSettings.DisplayExplanation, GetMaxTitleLinesNumber(displayedTimeSettings), 1, false, false, false, true);
				// UpdateButtonState is called before the OR, so every preset button is updated
				// even after a match has been found.
				hasSelectedButton = UpdateButtonState(button, baseSelectedTimeSettings, displayedTimeSettings, baseSelectedChronoOptions, displayedChronoOptions, isLocked, null) || hasSelectedButton;
				AddButton(button, i);
			}

			var customButton = PlatformTool.IsMobile ? new CustomPickerButton(clicked, "Personnalisé", GetDisplayValue(customTimeSettings), 1, 1, false, false, false, true) : new CustomEditTextPickerButton(clicked, "Personnalisé", customTimeSettings, 1, 1);
			// If a preset already matched, false is forced for the custom button; otherwise null
			// lets UpdateButtonState decide.
			UpdateButtonState(customButton, baseSelectedTimeSettings, customTimeSettings, baseSelectedChronoOptions, customChronoOptions, isLocked, hasSelectedButton ? false : (bool?)null);
			AddButton(customButton, DisplayedTimeModeValues.Length);
        }

        public void SetCustomTimeEntryUnfocusCallback(Action unfocusCustomTimeEntryAction)
        {
	        ((CustomEditTextPickerButton) CustomTimeSettingsButton).SetEntryUnfocusCallback((sender, e) => { unfocusCustomTimeEntryAction(); });
        }

        /// <summary>
        /// Relies on preset i sitting at child index i, and compares with Equals(..., false).
        /// Custom settings that match no preset give null.
        /// </summary>
        public View GetButtonFromTimeSettings(ClassicTimeSettings timeSettings)
        {
	        for (var i = 0; i < DisplayedTimeModeValues.Length; i++)
	        {
		        if (ClassicTimeSettings.ConvertFromTimeMode(DisplayedTimeModeValues[i]).Equals(timeSettings, false))
		        {
			        return (View)Children[i];
		        }
	        }

	        return null;
        }
        
        public void FocusCustomTimeButtonEntry()
        {
	        if (!PlatformTool.IsMobile)
	        {
		        ((CustomEditTextPickerButton) CustomTimeSettingsButton).FocusEntry();
	        }

	        // Update(true, true) runs on every platform, including mobile, where there is no entry
	        // to focus.
	        CustomTimeSettingsButton.Update(true, true);
        }
        
        public void UnfocusCustomTimeButtonEntry()
        {
	        if (!PlatformTool.IsMobile)
	        {
		        ((CustomEditTextPickerButton) CustomTimeSettingsButton).UnfocusEntry();
	        }
        }

        /// <summary>
        /// Clears both flags that Update takes on the custom button.
        /// </summary>
        public void UnlockCustomButton()
        {
	        CustomTimeSettingsButton.Update(false, false);
        }
        
        public void EnableEntry(bool enable)
        {
	        if (!PlatformTool.IsMobile)
	        {
		        ((CustomEditTextPickerButton) CustomTimeSettingsButton).EnableEntry(enable);
	        }
        }

        /// <summary>
        /// Casts without a check, so this is valid only where the custom button is the entry
        /// variant, which is off mobile.
        /// </summary>
        public int? GetCustomEnteredTimeMin()
        {
	        return ((CustomEditTextPickerButton) CustomTimeSettingsButton).GetEnteredTimeMin();
        }
    }
}
