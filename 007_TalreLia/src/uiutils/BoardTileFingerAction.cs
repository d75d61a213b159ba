namespace TalreLia.uiutils;

/// <summary>
/// How a finger gesture on a board square ended, as reported to BoardPage.BoardCaseClicked.
/// </summary>
public enum BoardTileFingerAction
{
    VALID,
    DIDNT_MOVE,
    TAKE_BACK,
    CANCELLED,
    NONE
}
