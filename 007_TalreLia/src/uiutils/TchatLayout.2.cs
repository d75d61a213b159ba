/*
 * Holds the Mac entry focus flag that ForceUnfocus reads, with a private write-only setter.
 */
using TalreLia.connection.clientserver;
using TalreLia.uiutils.loading;
using TalreLia.utils;
using TalreLia.data;
using TalreLia.pages;

namespace TalreLia.uiutils;

public partial class TchatLayout : CustomStackLayout
{   
    private bool isMacEntryFocused;

    private bool IsMacEntryFocused {
        set => isMacEntryFocused = value;
    }
}
