namespace TalreLia.connection.clientserver;

// QUELQUES ENUMS UTILES AUX FONCTIONS DE RègLAGE DE LA PARTIE ONLINE

public enum BattlePointAttributionRule { ONLY_IF_TOP_FOUND, HALF_POINTS_FOR_BEST_QUICK_SUB_TOP }

/// <summary>
/// Enum member names cannot start with a digit, hence the leading underscores.
/// </summary>
public enum BattlePointsAmountRule { _1_POINT, _1_POINT_THEN_2 }
