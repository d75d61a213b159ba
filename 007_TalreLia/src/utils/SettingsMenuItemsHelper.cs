/*
 * Maps each SettingsMenuItem to its French label and to the names of its left and right images for
 * the settings menu. The tutorial label depends on the board page: it says "Quitter" (leave) while
 * ImportantBubblesStillToDisplay is true and "Refaire" (redo) otherwise. An item no case handles
 * triggers AssertTool.ShouldNotBeCalled and yields null. Only OPTIONS has a right image, an arrow,
 * and every other item gets null.
 */
#region

using TalreLia.pages;
using TalreLia.tools;

#endregion

namespace TalreLia.utils;

public static class SettingsMenuItemsHelper {
    public static string GetDisplayName(BoardPage boardPage, SettingsMenuItem settingsMenuItem) {
        switch (settingsMenuItem) {
            case SettingsMenuItem.FOLLOW_TUTO:
                return (boardPage.ImportantBubblesStillToDisplay ? "Quitter" : "Refaire") + " le tutoriel";
            case SettingsMenuItem.SHOW_SHORTCUTS:
                return "Raccourcis clavier";
            case SettingsMenuItem.RATE_APP:
                return "Noter l'application";
            case SettingsMenuItem.CONTACT_HELP_CENTER:
                return "Contacter le support";
            case SettingsMenuItem.ABOUT:
                return "À propos";
            case SettingsMenuItem.RESET_HIGH_SCORES:
                return "Supprimer les records";
            case SettingsMenuItem.OPTIONS:
                return "Options...";
        }

        // Reached only for a value not listed above, for example a newly added enum member.
        AssertTool.ShouldNotBeCalled();
        return null;
    }

    public static string GetLeftIconImageSourceName(SettingsMenuItem settingsMenuItem) {
        switch (settingsMenuItem) {
            case SettingsMenuItem.FOLLOW_TUTO:
                return "tuto_icon";
            case SettingsMenuItem.SHOW_SHORTCUTS:
                return "shortcut_icon";
            case SettingsMenuItem.RATE_APP:
                return "rate_icon";
            case SettingsMenuItem.CONTACT_HELP_CENTER:
                return "help_center_icon";
            case SettingsMenuItem.ABOUT:
                return "about_button_background";
            case SettingsMenuItem.RESET_HIGH_SCORES:
                return "trash_icon";
            case SettingsMenuItem.OPTIONS:
                return "options_icon";
        }

        AssertTool.ShouldNotBeCalled();
        return null;
    }

    /// <summary>
    /// A null result means the item shows no right-hand image.
    /// </summary>
    public static string GetRightImageSourceName(SettingsMenuItem settingsMenuItem) {
        return settingsMenuItem switch {
            SettingsMenuItem.OPTIONS => "settings_right_arrow_icon",
            _ => null
        };
    }
}
