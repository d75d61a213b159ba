/*
 * Loads topping tournament games through a fresh ToppingTournamentGameStorer, which reads a
 * database row, not a file.
 */
using TalreLia.pages;

namespace TalreLia.save;

public class LoadToppingTournamentGameTask(
    ILoadingGamePage loadingGamePage
) : LoadToppingGameTask<ToppingTournamentGameStorer, ToppingTournamentGameStorage>(loadingGamePage)
{
    // Override
    protected override ToppingTournamentGameStorer CreateGameStorer() => new();
}
