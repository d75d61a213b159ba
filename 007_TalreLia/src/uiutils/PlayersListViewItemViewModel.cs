/*
 * Exposes a tournament player to bindings as a display name (last name, a space, then first name),
 * a license number and a ranking. Change notifications for all three are raised when a different
 * player is assigned or when PlayerUpdated is called.
 */
using TalreLia.ToppingTournament;

namespace TalreLia.uiutils;

public class PlayersListViewItemViewModel : ObservableProperty
{
    private TournamentPlayer player;

    public string Name => Player.LastName + " " + Player.FirstName;
    public string LicenseNumber => Player.LicenseNumber;
    public string Ranking => Player.Ranking;

    public TournamentPlayer Player
    {
        get => player;

        set
        {
            // Assigning an equal player raises nothing, and because value is dereferenced,
            // assigning null throws.
            if (value.Equals(player)) { return; }
            player = value;
            PlayerUpdated();
        }
    }

    /// <summary>
    /// Call this after changing the current player in place, because the setter ignores equal
    /// values.
    /// </summary>
    public void PlayerUpdated()
    {
        OnPropertyChanged("Name");
        OnPropertyChanged("LicenseNumber");
        OnPropertyChanged("Ranking");
    }
}
