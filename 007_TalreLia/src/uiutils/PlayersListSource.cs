/*
 * Turns a list of tournament players into an observable collection with one item view model per
 * player, in list order. Init runs only from the factory, so the collection holds a snapshot of
 * the list taken at creation.
 */
using System.Collections.ObjectModel;
using TalreLia.ToppingTournament;

namespace TalreLia.uiutils;

public class PlayersListSource : ObservableCollection<PlayersListViewItemViewModel>
{
    private PlayersListSource(List<TournamentPlayer> players)
    {
        Players = players;
    }

    private List<TournamentPlayer> Players { get; }

    /// <summary>
    /// NewInstance is the only way to create an instance because the constructor is private, and
    /// the collection is filled before it is returned.
    /// </summary>
    public static PlayersListSource NewInstance(List<TournamentPlayer> players)
    {
        var instance = new PlayersListSource(players);
        instance.Init();
        return instance;
    }

    private void Init()
    {
        foreach (var player in Players)
        {
            Add(new PlayersListViewItemViewModel() { Player = player });
        }
    }
}
