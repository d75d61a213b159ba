/*
 * Maps each MoreMenuItem to the image names shown beside it in a menu: a left icon for every
 * handled item, and a right image only for SETTINGS. Some icons depend on live state read at call
 * time: spectating on the client, and pause or round state on the current training page. Callers
 * must ask again after that state changes to get the matching icon.
 */
using TalreLia.pages;
using TalreLia.tools;

namespace TalreLia.utils
{
    public static class MoreMenuItemsHelper
    {
        /// <summary>
        /// Casts on every access. Only the pause and round-cancel cases read it, and they throw
        /// InvalidCastException if the current page is not a TrainingPage.
        /// </summary>
        private static TrainingPage TrainingPage => (TrainingPage)PlatformDependant.CurrentPage;

        /// 
        /// Get the left icon associated to the given menu item
        /// 
        /// The menu item we want the left icon of
        /// The image name of the left icon of the given menu item
        public static string GetLeftIconImageSourceName(MoreMenuItem moreMenuItem)
        {
            switch (moreMenuItem)
            {
                case MoreMenuItem.SETTINGS:
                    return "settings_wheel_icon";
                case MoreMenuItem.START_NEW_GAME:
                    return "restart_game_icon";
                case MoreMenuItem.SWITCH_TO_SPECTATOR:
                    // The icon shows the action that a click would take, stop or start spectating.
                    return BasePage.Client.IsSpectating ? "stop_spectate_icon" : "spectate_icon";
                case MoreMenuItem.QUIT_GAME:
                case MoreMenuItem.LEAVE_ROOM:
                    return "quit_game_icon";
                case MoreMenuItem.EXPORT_GAME_TO_PDF:
                    return "pdf_icon";
                case MoreMenuItem.RELIQUATE:
                    return "reliquate_icon";
                case MoreMenuItem.ROAD_MAP:
                    return "road_map_icon";
                case MoreMenuItem.PAUSE_RESUME_GAME:
                    return TrainingPage.IsGameInPause ? "play_icon" : "pause_icon";
                case MoreMenuItem.CHRONO_OPTIONS:
                    return "chrono_icon";
                case MoreMenuItem.CANCEL_CURRENT_OR_BACK_TO_PREVIOUS_ROUND:
                    // With no round running, this uses the same undo image as
                    // CANCEL_PREVIOUS_ROUND; during a round it uses the same icon as CANCEL_GAME.
                    return !TrainingPage.TrainingManager.IsRoundRunning ? "undo_button_background" : "cancel_current_round_icon";
                case MoreMenuItem.TOURNAMENT_GAME_RESULTS:
                    return "game_results_icon";
                case MoreMenuItem.CHOOSE_NARRATOR_VOICE:
                    return "voice_icon";
                case MoreMenuItem.TIME_BETWEEN_ROUNDS:
                case MoreMenuItem.DELAYED_GAMES:
                    return "chrono_icon";
                case MoreMenuItem.ABANDON_GAME:
                case MoreMenuItem.MAKE_OPPONENT_ABANDON_GAME:
                    return "forfeit_icon";
                case MoreMenuItem.CANCEL_GAME:
                    return "cancel_current_round_icon";
                case MoreMenuItem.ADJOURN_GAME:
                    return "pause_icon";
                case MoreMenuItem.CANCEL_PREVIOUS_ROUND:
                    return "undo_button_background";
            }

            // Reached only by items without a case above. After the assertion call null is
            // returned, so a new MoreMenuItem needs a case here.
            AssertTool.ShouldNotBeCalled();
            return null;
        }

        /// 
        /// Get the right image name
        /// 
        /// The menu item we want to image name of
        /// The image name of the right image
        public static string GetRightImageSourceName(MoreMenuItem moreMenuItem)
        {
            switch (moreMenuItem)
            {
                case MoreMenuItem.SETTINGS:
                    return "settings_right_arrow_icon";
            }
            // Every other item has no right image and gets null.
            return null;
        }
    }
}
