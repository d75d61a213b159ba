/*
 * An empty subclass of CustomListView that adds no behavior of its own and gives player lists a
 * distinct type.
 */
namespace TalreLia.uiutils;

public class PlayersListView : CustomListView
{
    public PlayersListView() { }
}
