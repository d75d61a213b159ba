/*
 * Obsolete chrono speeds, running from normal to blitz, plus an option with no chrono.
 */
using TalreLia.board;
using TalreLia.utils;
using System;

namespace TalreLia.game
{

    [Obsolete("TimeModeHelper is deprecated, use TimeSettings instead.")]
    public enum TimeMode
    {
        NORMAL, HALF_FAST, FAST, BLITZ, NO_CHRONO
    }
}
