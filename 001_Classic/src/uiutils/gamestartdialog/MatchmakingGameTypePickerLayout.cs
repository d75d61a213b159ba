/*
 * Builds one picker button per MatchmakingGameType value and keeps their checked states in line
 * with a selected type. Init must run before Update or CurrentSelectedType, since both index
 * Children by the same enum position Init used when adding the buttons.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TalreLia.uiutils.GameStartDialog;
using TalreLia.connection.clientserver;

namespace Classic.uiutils.gamestartdialog
{
    public class MatchmakingGameTypePickerLayout : CustomPickerLayout
    {
        /// <summary>
        /// Maps the selected child back to its game type by position, so children must stay in enum
        /// order. With nothing selected it falls back to NORMAL, the type the dialog starts on.
        /// </summary>
        public MatchmakingGameType CurrentSelectedType
        {
            get
            {
                var childIndex = GetSelectedChildIndex();
                if (childIndex > -1)
                {
                    var displayedGameModeValues = GetDisplayedGameModeValues();
                    return displayedGameModeValues[childIndex];
                }
                else {
                    return MatchmakingGameType.NORMAL;
                }
            }
        }

        public void Init(EventHandler clicked, MatchmakingGameType baseSelectedGameType)
        {
            Reset();

            List<MatchmakingGameType> gameModeValues = GetDisplayedGameModeValues();

            var count = gameModeValues.Count;
            var atLeastOneButtonWasChecked = false;

            for (int i = 0; i < count; i++)
            {
                var gameMode = gameModeValues[i];

                var button = new CustomPickerButton(
                    clickedEvent: clicked,
                    title: MatchmakingGameTypeHelper.GetDisplayName(gameMode),
                    maxSubtitleLinesNumber: 1,
                    reColor: false,
                    boldIfChecked: false,
                    showLockIcon: false);

                // Only a button whose value equals baseSelectedGameType starts checked; a selected
                // value outside the enum leaves all unchecked.
                atLeastOneButtonWasChecked = UpdateButtonState(button, baseSelectedGameType, gameMode) || atLeastOneButtonWasChecked;

                Add(button);
            }
        }

        public void Update(MatchmakingGameType baseSelectedGameType, bool isLocked)
        {
            var childIndex = 0;
            var atLeastOneButtonWasChecked = false;

            // Pairs each enum value with the child at the same index, so Children must hold
            // exactly Init's buttons in this order or the cast or index fails.
            foreach (var gameMode in GetDisplayedGameModeValues())
            {
                // When isLocked is true, forceCheck is true and every button is checked whatever
                // the selection; when false, null lets the comparison decide.
                atLeastOneButtonWasChecked = UpdateButtonState((CustomPickerButton)Children[childIndex], baseSelectedGameType, gameMode, forceCheck: isLocked ? true : (bool?)null) || atLeastOneButtonWasChecked;

                childIndex++;
            }
        }

        public override int ChildrenNumber => GetDisplayedGameModeValues().Count;

        /// <summary>
        /// Rebuilt on each call, ordered by underlying enum value, and shared by Init, Update,
        /// ChildrenNumber and CurrentSelectedType.
        /// </summary>
        private static List<MatchmakingGameType> GetDisplayedGameModeValues() => Enum.GetValues(typeof(MatchmakingGameType)).Cast<MatchmakingGameType>().ToList();

        /// <summary>
        /// A non-null forceCheck overrides the equality test; the button is always left unlocked,
        /// and the applied checked state is returned.
        /// </summary>
        private static bool UpdateButtonState(CustomPickerButton button, MatchmakingGameType selectedGameType, MatchmakingGameType buttonGameType, bool? forceCheck = null)
        {
            var isChecked = forceCheck ?? (selectedGameType == buttonGameType);

            button.Update(isChecked: isChecked, isLocked: false);

            return isChecked;
        }
    }
}
