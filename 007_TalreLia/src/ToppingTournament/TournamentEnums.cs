/*
 * Enumerations for tournament penalties, a player's role in a synchronized game, and the
 * tournament game mode.
 */
namespace TalreLia.ToppingTournament;

public enum PenaltyType { ABANDON, OVERTIME, HELP, ZERO }

public enum SynchronizedGameRole { PLAYER, ARBITER, SPECTATOR, NONE }

public enum TournamentGameMode { TOPPING, DUPLICATE, NONE }
