/*
 * Abstract titled dialog that always shows the quit cross. Subclasses implement Update to refresh
 * from a moves history and may keep it in MovesHistory.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using View = Microsoft.Maui.Controls.View;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

using TalreLia.uiutils;

namespace TalreLia.dialogs;

public abstract partial class BaseRoadMapDialog : BaseDialogWithTitle
{

    /// <summary>
    /// Passes true for addCrossToQuit, and cancelable keeps its default of true.
    /// </summary>
    protected BaseRoadMapDialog(string title, string dialogId):
        base(title, dialogId, true, LeftOrRight.DEFAULT)
    {
        InitializeComponent();
    }
    protected IMovesHistory? MovesHistory { get; set; }
    public abstract void Update(IMovesHistory movesHistory);
}
