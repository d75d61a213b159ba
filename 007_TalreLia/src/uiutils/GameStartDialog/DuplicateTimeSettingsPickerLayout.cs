/*
 * Builds the time-settings row: one button per displayed time mode, leaving out NoChrono and Fast,
 * followed by a custom-settings button. Init checks the button whose settings and default chrono
 * options match the given selection, and falls back to the first button when none match.
 * CurrentSelectedTimeSettings and GetButtonFromTimeSettings rely on the buttons following the
 * order of GetDisplayedTimeModeValues.
 */
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.uiutils.GameStartDialog
{
    public class DuplicateTimeSettingsPickerLayout : TimeSettingsPickerLayout
    {
        public override TimeSettings CurrentSelectedTimeSettings
        {
            get
            {
                int selectedChildIndex = GetSelectedChildIndex();
                if (selectedChildIndex > -1)
                {
                    // The index just past the displayed modes is the custom button, so null here
                    // means the custom button is checked.
                    if (selectedChildIndex >= GetDisplayedTimeModeValues().Length)
                    {
                        return null;
                    }

                    return DuplicateTimeSettings.ConvertFromTimeMode(GetDisplayedTimeModeValues()[selectedChildIndex]);
                }

                // When no button is checked, this is logged and the default settings are returned.
                Logger.Log("current_selected_time_settings_not_found");
                return DuplicateTimeSettings.DefaultValue;
            }
        }

        public static BaseTimeMode[] GetDisplayedTimeModeValues()
        {
            return TimeModeHelper.GetValuesWithout(BaseTimeMode.NoChrono, BaseTimeMode.Fast);
        }

        public override void Init(EventHandler clicked, TimeSettings baseSelectedTimeSettings, TimeSettings customTimeSettings,
            ChronoOptions baseSelectedChronoOptions, ChronoOptions customChronoOptions, bool isLocked)
        {
            Reset();
            bool gotChecked = false;
            foreach (BaseTimeMode timeMode in GetDisplayedTimeModeValues())
            {
                DuplicateTimeSettings timeSettings = DuplicateTimeSettings.ConvertFromTimeMode(timeMode);
                ChronoOptions chronoOptions = ChronoOptions.BuildDefaultFromTimeSettings(timeSettings);
                // The title is the abbreviation and the subtitle the explanation. On a phone in
                // portrait, the title may wrap.
                CustomPickerButton buttonView = new CustomPickerButton(clicked, timeSettings.Abbreviation,
                    timeSettings.DisplayExplanation, GetMaxTitleLinesNumber(timeSettings));

                gotChecked = UpdateButtonState(buttonView, baseSelectedTimeSettings, timeSettings, baseSelectedChronoOptions, chronoOptions, isLocked) || gotChecked;
                Add(buttonView);
            }

            CustomPickerButton customButton = new CustomPickerButton(clicked,
                PlatformTool.IsPhone ? "Perso." : "Personnalisé", customTimeSettings.DisplayName, 1);
            // Forced unchecked when a standard button already matched; otherwise compared like the
            // others.
            gotChecked = UpdateButtonState(customButton, baseSelectedTimeSettings, customTimeSettings,
                baseSelectedChronoOptions, customChronoOptions, isLocked, gotChecked ? false : null) || gotChecked;

            Add(customButton);

            // When nothing matched, the first mode is checked and keeps the requested lock state.
            if (!gotChecked)
            {
                GetButtonAt(0).Update(true, isLocked);
            }
        }

        public override int ChildrenNumber => GetDisplayedTimeModeValues().Length + 1;

        public Microsoft.Maui.Controls.View GetButtonFromTimeSettings(DuplicateTimeSettings timeSettings, ChronoOptions chronoOptions)
        {
            BaseTimeMode[] availableValues = GetDisplayedTimeModeValues();
            for (int i = 0; i < availableValues.Length; i++)
            {
                DuplicateTimeSettings currTimeSettings = DuplicateTimeSettings.ConvertFromTimeMode(availableValues[i]);
                ChronoOptions currChronoOptions = ChronoOptions.BuildDefaultFromTimeSettings(currTimeSettings);
                // Only default chrono options can match, and the custom button is not searched, so
                // custom values give null.
                if (currTimeSettings.Equals(timeSettings, false) && currChronoOptions.Equals(chronoOptions))
                {
                    return (Microsoft.Maui.Controls.View)Children[i];
                }
            }

            return null;
        }
    }
}
