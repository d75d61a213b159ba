/*
 * Builds the game-settings row: one button per GameModeHelper.AllValuesAsGameSettings value,
 * followed by a custom button whose subtitle shows the custom settings' name and bonus text on two
 * lines. Init creates the buttons and Update re-applies check and lock state to the existing ones.
 * Both then disable the buttons listed in DisabledButtons by enum index.
 * CurrentSelectedGameSettings maps the checked index back through the same list, so the button
 * order must follow it.
 */
using CommunityToolkit.Maui.Alerts;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Microsoft.Maui.Controls;

namespace TalreLia.uiutils.GameStartDialog
{
    public class GameSettingsPickerLayout : CustomPickerLayout
	{
		/// <summary>
		/// The buttons in the order they are shown: BaseGameMode's Normal, _7_On_8 and _7_And_8,
		/// then the custom one, so a value is its button's index.
		/// </summary>
		public enum GameSettingsButtonType { NORMAL, CAN_NOT_PLAY_DIAG, BOTH, ORIGINAL }

		/// <summary>
		/// Kept from the last Init so that Update can disable the same buttons again.
		/// </summary>
		private IEnumerable<GameSettingsButtonType> DisabledButtons { get; set; } = Enumerable.Empty<GameSettingsButtonType>();

		public bool IsCustomGameSettingsButtonChecked => CustomGameSettingsButton.IsOverallChecked;

		/// <summary>
		/// Init adds the custom button last.
		/// </summary>
		public CustomPickerButton CustomGameSettingsButton => (CustomPickerButton)Children.Last();

        public GameSettings CurrentSelectedGameSettings
        {
            get
            {
				int selectedChildIndex = GetSelectedChildIndex();
				List<GameSettings> availableGameSettings = GetDisplayedGameSettingsValues().ToList();
                if (selectedChildIndex > -1)
				{
					if (selectedChildIndex >= availableGameSettings.Count)
					{
						// An index past the standard values is the custom button, which is
						// reported as null.
						return null;
					}

                    return availableGameSettings[selectedChildIndex];
                }

				Logger.Log("current_selected_game_settings_not_found");
                return GameSettings.DefaultValue;
            }
        }

        public void Init(EventHandler clicked, GameSettings baseSelectedGameSettings, GameSettings customGameSettings, bool isLocked,
            IEnumerable<GameSettingsButtonType> disabledButtons = null)
		{
			Reset();
			DisabledButtons = disabledButtons ?? Enumerable.Empty<GameSettingsButtonType>();
			bool gotChecked = false;
			foreach (GameSettings gameSettings in GetDisplayedGameSettingsValues())
			{
				// Standard buttons have a one-line title and no subtitle.
				CustomPickerButton buttonView = new CustomPickerButton(clicked, gameSettings.GetDisplayName(false, false), 1);

				gotChecked = UpdateButtonState(buttonView, baseSelectedGameSettings, gameSettings, isLocked) || gotChecked;
				Add(buttonView);
			}

            // Two subtitle lines hold the name and the bonus text. The -3 offset makes the
            // subtitle 3 smaller than the shared size from ApplyFontSize, so 15 becomes 12.
            CustomPickerButton customButton = new CustomPickerButton(clicked,
                PlatformTool.IsPhone ? "Perso." : "Personnalisé", customGameSettings.GetDisplayName(false, false) + "\n" + customGameSettings.BonusText, 1, 2)
            {
	            SubtitleFontSizeOffset = -3f
            };
            // Forced unchecked when a standard button matched; otherwise compared. If nothing
            // matched at all, the first button is checked below.
            gotChecked = UpdateButtonState(customButton, baseSelectedGameSettings, customGameSettings, isLocked, gotChecked ? false : null) || gotChecked;

            Add(customButton);

            if (!gotChecked)
            {
                GetButtonAt(0).Update(true, isLocked);
            }
            DisableButtons();
		}

		/// <summary>
		/// Init and Update unlock the buttons, so the disabled ones are disabled again after them.
		/// </summary>
		private void DisableButtons()
		{
			foreach (GameSettingsButtonType buttonType in DisabledButtons)
			{
				GetButtonAt((int)buttonType).IsButtonEnabled = false;
			}
		}

		public override int ChildrenNumber => GetDisplayedGameSettingsValues().Count() + 1;

		/// <summary>
		/// Needs the children built by Init, because it walks them by index. Unlike Init, it checks
		/// the custom button exactly when no standard one matched, so there is no fallback to the
		/// first button.
		/// </summary>
		public void Update(GameSettings baseSelectedGameSettings, GameSettings customGameSettings, bool isLocked)
		{
			int index = 0;
			bool gotChecked = false;
			foreach (GameSettings gameSettings in GetDisplayedGameSettingsValues())
			{
				gotChecked = UpdateButtonState((CustomPickerButton)Children[index], baseSelectedGameSettings, gameSettings, isLocked) || gotChecked;
				index++;
			}

			UpdateButtonState(CustomGameSettingsButton, baseSelectedGameSettings, customGameSettings, isLocked,
                !gotChecked);
			DisableButtons();
		}

		public static IEnumerable<GameSettings> GetDisplayedGameSettingsValues()
		{
			return GameModeHelper.AllValuesAsGameSettings();
		}

		public void UpdateCustomButtonText(GameSettings customGameSettings)
		{
			// Uses the same format as Init, so the subtitle keeps its two lines.
			CustomGameSettingsButton.UpdateSubtitle(customGameSettings.GetDisplayName(false, false) + "\n" + customGameSettings.BonusText);
        }

        private static bool UpdateButtonState(CustomPickerButton button, GameSettings selectedGameSettings,
            GameSettings buttonGameSettings, bool isLocked, bool? forceCheck = null)
        {
            // We have to compare BonusText too because we could have different bonus for the same mode (default)
            bool isChecked = forceCheck ?? selectedGameSettings.Equals(buttonGameSettings, true);
            button.Update(isChecked,  isLocked);
            return isChecked;
        }

        /// <summary>
        /// Only standard buttons are searched, and null comes back when no standard value matches.
        /// </summary>
        public Microsoft.Maui.Controls.View GetButtonFromGameSettings(GameSettings gameSettings)
        {
            List<GameSettings> availableValues = GetDisplayedGameSettingsValues().ToList();
            for (int i = 0; i < availableValues.Count; i++)
            {
                if (availableValues[i].Equals(gameSettings, true))
                {
                    return (Microsoft.Maui.Controls.View)Children[i];
                }
            }

            return null;
        }
    }
}
