/*
 * Extension method that turns each of the four PenaltyType values into a lowercase label. Any
 * other value throws ArgumentOutOfRangeException instead of returning a default.
 */
using System;

namespace TalreLia.ToppingTournament;
using TalreLia.ToppingTournament;

public static class PenaltyTypeHelper
{
    public static string GetLabel(this PenaltyType penaltyType)
    {
        switch (penaltyType)
        {
            case PenaltyType.ABANDON:
                return "abandon";
            case PenaltyType.OVERTIME:
                return "depassement";
            case PenaltyType.HELP:
                return "aide";
            case PenaltyType.ZERO:
                return "zero";
            default:
                throw new ArgumentOutOfRangeException(nameof(penaltyType), penaltyType, null);
        }
    }
}
