/*
 * Builds a single picker button whose subtitle shows the allowed number of zeros, and stores the
 * chosen value in CurrentAuthorizedZeros so callers can read it back after Init or UpdateButton.
 */
using TalreLia.tools;

namespace TalreLia.uiutils.GameStartDialog;

public class AuthorizedZerosPickerLayout : CustomPickerLayout
{
    public CustomPickerButton PickerButton => (CustomPickerButton)Children.First();

    public int CurrentAuthorizedZeros { get; private set; }

    public void Init(EventHandler clicked, int authorizedZeros, bool isLocked)
    {
        Reset();

        CurrentAuthorizedZeros = authorizedZeros;
        CustomPickerButton button = new(clicked, PlatformTool.IsPhone ? "Nb de 0 autor." : "Nombre de 0 autorisés", GetAuthorizedZerosText(authorizedZeros), 1);
        button.Update(false, isLocked);
        Children.Add(button);
    }
    
    /// <summary>
    /// Any value of -1 or below maps to the no-limit text: -1 gives "Pas de limite", and 3 gives
    /// "3".
    /// </summary>
    private static string GetAuthorizedZerosText(int authorizedZeros) => authorizedZeros <= -1 ? "Pas de limite" : authorizedZeros.ToString();

    public void UpdateButton(int authorizedZeros)
    {
        CurrentAuthorizedZeros = authorizedZeros;
        PickerButton.UpdateSubtitle(GetAuthorizedZerosText(authorizedZeros));
    }

    public override int ChildrenNumber => 1;
}
