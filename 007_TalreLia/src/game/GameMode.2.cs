/*
 * Explicit values 0 to 2 fix the integer stored for each obsolete mode.
 */
using TalreLia.utils;
using System;

namespace TalreLia.game
{
    [Obsolete("GameMode is deprecated, use GameSettings instead.")]
    public enum GameMode
    {
        NORMAL = 0,
        _7_ON_8 = 1,
        _7_AND_8 = 2
    }
}
