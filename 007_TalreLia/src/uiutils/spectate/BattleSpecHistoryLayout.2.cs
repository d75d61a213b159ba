/*
 * Spectator history grid specialized for BattleRoundResult: the base class's public Update casts
 * the result and reaches this override with the round number, the typed result and string-keyed
 * points.
 */
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.templates;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System.Diagnostics.CodeAnalysis;

namespace TalreLia.uiutils.spectate;

public class BattleSpecHistoryLayout : BaseSpecHistoryLayout<BattleRoundResult>
{
    protected override void Update([NotNull] int roundNum, [NotNull] BattleRoundResult roundResult,
                                   Dictionary<string, float> roundPoints)
    {
    }
}
