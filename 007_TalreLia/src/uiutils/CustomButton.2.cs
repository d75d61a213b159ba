/*
 * Button whose IsButtonEnabled also dims it to 0.3 opacity when disabled.
 */
namespace TalreLia.uiutils;

public abstract partial class CustomButton : Button {
    public bool IsButtonEnabled {
        set {
            IsEnabled = value;
            Opacity = value ? 1 : 0.3;
        }
    }
}
