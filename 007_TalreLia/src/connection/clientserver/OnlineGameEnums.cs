namespace TalreLia.connection.clientserver;

// QUELQUES ENUMS UTILES AUX FONCTIONS DE RègLAGE DE LA PARTIE ONLINE

public enum BattlePointAttributionRule { ONLY_IF_TOP_FOUND, HALF_POINTS_FOR_BEST_QUICK_SUB_TOP }

/// <summary>
/// Enum member names cannot start with a digit, hence the leading underscores.
/// </summary>
public enum BattlePointsAmountRule { _1_POINT, _1_POINT_THEN_2 }

/// <summary>
/// What a room is asking its players about the game's future (cancel, adjourn), sent on join.
/// </summary>
public enum AskingOnlineGameFutureState { NONE, ASKING_CANCEL, ASKING_ADJOURN }

/// <summary>
/// How a player enters a room: FIRST_PLAYER is the creator (room master), SECOND_PLAYER an invited
/// opponent, RECONNECTED a player coming back to a game in progress.
/// </summary>
public enum JoiningRoomPlayerState { DEFAULT, FIRST_PLAYER, SECOND_PLAYER, SPECTATOR, RECONNECTED }

/// <summary>
/// The two teams; the value as a string is the team id ("1" blue, "2" red).
/// </summary>
public enum TeamPosition { LEFT = 1, BOTTOM = 2 }

/// <summary>
/// Whether a played word can still be, or has been, contested (the backup's "conteste" field).
/// </summary>
public enum ContestState { CANT_BE_CONTESTED, CAN_BE_CONTESTED, CONTESTED, NOT_CONTESTED }
