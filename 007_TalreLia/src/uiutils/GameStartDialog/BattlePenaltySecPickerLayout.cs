/*
 * Shows one penalty-time picker button whose state follows the authorized-zeros setting: when that
 * setting is -1, Update shows the no-penalty text and locks the button; otherwise it shows the
 * stored seconds.
 */
namespace TalreLia.uiutils.GameStartDialog;

public class BattlePenaltySecPickerLayout : CustomPickerLayout
{
    private CustomPickerButton PickerButton => (CustomPickerButton)Children.First();

    public int CurrentPenaltySec { get; private set; }

    public void Init(EventHandler clicked, int authorizedZeros, int penaltySec, bool isLocked)
    {
        Reset();

        CurrentPenaltySec = penaltySec;
        CustomPickerButton button = new(clicked, "Temps de pénalité", GetPenaltySecText(penaltySec), 1);
        Children.Add(button);
        Update(authorizedZeros, penaltySec, isLocked);
    }
    
    /// <summary>
    /// Zero or negative gives the no-penalty text, and 10 gives "10 s.".
    /// </summary>
    private static string GetPenaltySecText(int penaltySec) => penaltySec <= 0 ? "Pas de pénalité" : penaltySec + " s.";

    public void UpdateButton(int penaltySec)
    {
        CurrentPenaltySec = penaltySec;
        PickerButton.UpdateSubtitle(GetPenaltySecText(penaltySec));
    }

    private void SetLocked(bool locked)
    {
        PickerButton.Update(false, locked);
    }

    public void Update(int authorizedZeros, int penaltySec, bool forceLock = false)
    {
        if (authorizedZeros == -1)
        {
            // CurrentPenaltySec is left as it was, so the earlier seconds come back once the zeros
            // setting is no longer -1.
            PickerButton.UpdateSubtitle(GetPenaltySecText(0));
        }
        else
        {
            UpdateButton(penaltySec);
        }
        SetLocked(forceLock || authorizedZeros == -1);
    }

    public override int ChildrenNumber => 1;
}
