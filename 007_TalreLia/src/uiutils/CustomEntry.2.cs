/*
 * Entry base that, on keyboard return, drops focus first and then runs the optional return action,
 * skipping it if none was set.
 */
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Graphics;

namespace TalreLia.uiutils;

public abstract partial class CustomEntry : Entry
{
    private Action? returnButtonAction;

    public CustomEntry() {}

    protected CustomEntry(Color? backgroundColor = null) {
    }
    
    public Action ReturnButtonAction {
        set => returnButtonAction = value;
    }

    public void KeyboardReturnButtonClicked() {
        Unfocus();
        returnButtonAction?.Invoke();
    }
}
