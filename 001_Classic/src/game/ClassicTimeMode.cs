/*
 * Lists the legacy time modes; the Obsolete attribute makes each use raise a warning that points
 * to ClassicTimeSettings.
 */
using System;

namespace Classic.game
{
    [Obsolete("ClassicTimeMode is deprecated, use ClassicTimeSettings instead.")]
    public enum ClassicTimeMode
    {
        STANDARD,
        OFFICIAL,
        FAST,
        NO_CHRONO
    }
}
