/*
 * Shared base for time-settings rows. Subclasses build the buttons in Init, with the
 * custom-settings button last and the first button as the fallback choice.
 */
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Microsoft.Maui.Controls;

namespace TalreLia.uiutils.GameStartDialog
{
	public abstract class TimeSettingsPickerLayout : CustomPickerLayout
	{
		public abstract TimeSettings CurrentSelectedTimeSettings { get; }

		public bool IsCustomTimeSettingsButtonChecked => CustomTimeSettingsButton.IsOverallChecked;

        public CustomPickerButton CustomTimeSettingsButton => (CustomPickerButton)Children.Last();

		public CustomPickerButton FirstButton => (CustomPickerButton)Children.First();

		public abstract void Init(EventHandler clicked, TimeSettings baseSelectedTimeSettings,
			TimeSettings customTimeSettings, ChronoOptions baseSelectedChronoOptions,
			ChronoOptions customChronoOptions, bool isLocked);

        public virtual void UpdateCustomButtonText(TimeSettings customTimeSettings)
		{
			CustomTimeSettingsButton.UpdateSubtitle(customTimeSettings.DisplayName);
		}

		protected static int GetMaxTitleLinesNumber(TimeSettings timeSettings)
        {
            // Uses one title line in landscape or off phones. A phone in portrait uses the mode's
            // own line count.
            return BasePage.ScreenTool.IsLandscape() || !PlatformTool.IsPhone ? 1 : timeSettings.TimeModeMaxLinesNumber;
        }

        protected static bool UpdateButtonState(CustomPickerButton button, TimeSettings selectedTimeSettings,
                TimeSettings buttonTimeSettings, ChronoOptions selectedChronoOptions, ChronoOptions buttonChronoOptions,
                bool isLocked, bool? forceCheck = null)
        {
            // ?? binds looser than &&, so a given forceCheck decides outright. Otherwise both the
            // settings and the chrono options must be equal.
            bool isChecked = forceCheck ?? selectedTimeSettings.Equals(buttonTimeSettings, false) && selectedChronoOptions.Equals(buttonChronoOptions);
            button.Update(isChecked, isLocked);
            return isChecked;
        }
    }
}
