namespace TalreLia.utils;

/// <summary>
/// Entries of the settings menu (labels and icons in SettingsMenuItemsHelper); DIVIDER is a separator line.
/// </summary>
public enum SettingsMenuItem {
    OPTIONS,
    FOLLOW_TUTO,
    SHOW_SHORTCUTS,
    RATE_APP,
    CONTACT_HELP_CENTER,
    ABOUT,
    RESET_HIGH_SCORES,
    DIVIDER
}
