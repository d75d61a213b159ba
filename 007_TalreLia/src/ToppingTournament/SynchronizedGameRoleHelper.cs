/*
 * Converts SynchronizedGameRole to and from one-letter API codes and to display labels. Parse maps
 * "A" and "S" to arbiter and spectator, and anything else, null included, to player. ToApiRole
 * returns "J" for player, so all three roles round-trip.
 */
using System;
using TalreLia.tools;

namespace TalreLia.ToppingTournament;

public static class SynchronizedGameRoleHelper
{
    public static SynchronizedGameRole Parse(string role)
    {
        return role switch
        {
            "A" => SynchronizedGameRole.ARBITER,
            "S" => SynchronizedGameRole.SPECTATOR,
            _ => SynchronizedGameRole.PLAYER
        };
    }

    public static string ToApiRole(SynchronizedGameRole role)
    {
        return role switch
        {
            SynchronizedGameRole.ARBITER => "A",
            SynchronizedGameRole.SPECTATOR => "S",
            _ => "J"
        };
    }

    public static string GetRoleStr(this SynchronizedGameRole role)
    {
        return role switch
        {
            SynchronizedGameRole.PLAYER => "joueur",
            SynchronizedGameRole.ARBITER => "arbitre",
            SynchronizedGameRole.SPECTATOR => PlatformTool.IsMobile ? "spec." : "spectateur",
            _ => throw new ArgumentOutOfRangeException(nameof(role), role, null)
        };
    }
}
