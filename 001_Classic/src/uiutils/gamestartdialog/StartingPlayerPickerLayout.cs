/*
 * Holds one button that shows the starting player's truncated name, or a fixed text when no player
 * is set, and keeps the id for callers to read. Init builds the button; UpdateButton later changes
 * id and subtitle together.
 */
using System;
using System.Linq;
using TalreLia.pages;
using TalreLia.uiutils.GameStartDialog;

namespace Classic.uiutils.gamestartdialog
{
    public class StartingPlayerPickerLayout : CustomPickerLayout
    {
        /// <summary>
        /// First() throws on an empty Children, so this works only after Init has added the button.
        /// </summary>
        private CustomPickerButton PickerButton => (CustomPickerButton)Children.First();

        public string StartingPlayerId { get; private set; }

        public override int ChildrenNumber => 1;

        public void Init(EventHandler clicked, string startingPlayerId, bool isLocked)
        {
            Reset();

            StartingPlayerId = startingPlayerId;

            var button = new CustomPickerButton(
                clickedEvent: clicked,
                title: "Premier joueur",
                subtitle: GetStartingPlayerText(startingPlayerId),
                maxTitleLinesNumber: 1,
                maxSubtitleLinesNumber: 1,
                reColor: false,
                boldIfChecked: true,
                showLockIcon: false);
            // Starts unchecked; only the locked state comes from the caller.
            button.Update(false, isLocked);
            Children.Add(button);
        }

        private static string GetStartingPlayerText(string startingPlayerId)
        {
            // A null id maps to the fixed text; any other id is looked up through the current
            // client.
            if (startingPlayerId != null)
            {
                var player = BasePage.CurrentClient.GetGenericOnlinePlayerFromId(startingPlayerId);

                return player.TruncatedName;
            }
            else
            {
                return "Aléatoire";
            }
        }

        public void UpdateButton(string startingPlayerId)
        {
            StartingPlayerId = startingPlayerId;

            PickerButton.UpdateSubtitle(GetStartingPlayerText(startingPlayerId));
        }
    }
}
